// Stand-in for the maker's DVDVideoSoft.Utils library (no registry serves it): file, text, locale
// and drawing helpers, the track set and the format definitions, with the members the program calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DVDVideoSoft.Utils
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }

    /// <summary>The tracks of one kind that an input file holds.</summary>
    public class TrackSet
    {
        public class BasicTrackInfo
        {
            public int Index;
            public string Codec;
        }

        public List<BasicTrackInfo> Tracks = new List<BasicTrackInfo>();
    }

    public static class VideoDefs
    {
        public enum DVSConverterError { INVALID_PRESET, CONVERSION_FAILED }

        public static readonly string[] VideoExtensions = { "avi", "mp4", "m4v", "mkv", "mov", "wmv", "flv", "webm", "mpg", "mpeg", "3gp", "ts", "vob" };
        static readonly string[] TaggableExtensions = { "mp3", "m4a", "mp4", "m4v", "ogg", "flac", "wma" };

        public static string AllVideoFormatsFileDialogFilter
        {
            get { return "Video files|" + string.Join(";", VideoExtensions.Select(e => "*." + e)) + "|All files|*.*"; }
        }

        public static bool IsVideoFormat(string fileName) { return VideoExtensions.Contains(Ext(fileName)); }

        public static bool IsTaggableFormat(string fileName) { return TaggableExtensions.Contains(Ext(fileName)); }

        static string Ext(string fileName) { return Path.GetExtension(fileName ?? "").TrimStart('.').ToLowerInvariant(); }
    }

    public static class FormattingFunctions
    {
        public static bool IsTrueValue(string value)
        {
            value = (value ?? "").Trim().ToLowerInvariant();
            return value == "true" || value == "1" || value == "yes" || value == "on";
        }

        public static bool IsFalseValue(string value)
        {
            value = (value ?? "").Trim().ToLowerInvariant();
            return value == "false" || value == "0" || value == "no" || value == "off";
        }
    }

    public static class FileUtils
    {
        /// <summary>Appends the first index that gives a name not yet on disk: "a.mp3" gives "a_1.mp3".</summary>
        public static string AppendIndexToFileName(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            string stem = Path.GetFileNameWithoutExtension(fileName), ext = Path.GetExtension(fileName);
            for (int i = 1; ; i++)
            {
                string name = stem + "_" + i + ext;
                string candidate = string.IsNullOrEmpty(dir) ? name : Path.Combine(dir, name);
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                    return candidate;
            }
        }

        /// <summary>Creates the folder; when it cannot be made, makes sure the alternate exists and returns false.</summary>
        public static bool CreateDirectoryWithAlternate(string path, string alternate)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                try { Directory.CreateDirectory(alternate); } catch (Exception) { }
                return false;
            }
        }

        public static string MakeSafeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        /// <summary>Hands the folder to the desktop's opener.</summary>
        public static void OpenDirectory(string path)
        {
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            Process.Start(new ProcessStartInfo(unix ? "xdg-open" : "explorer.exe", "\"" + path + "\"") { UseShellExecute = false });
        }
    }

    public static class Functions
    {
        public enum FinishSound { Success, Stopped }

        /// <summary>Plain stand-in: no sound device here, so the sound asked for is recorded and logged.</summary>
        public static void PlayFinishSound(FinishSound sound)
        {
            SoundsAsked.Add(sound);
            DVDVideoSoft.AppFx.LocalizableForm.Log.Info("Finish sound: " + sound);
        }

        public static readonly List<FinishSound> SoundsAsked = new List<FinishSound>();

        /// <summary>Plain stand-in: never powers the machine off; it records and logs the request.</summary>
        public static void Shutdown(bool force, bool allowCancel)
        {
            ShutdownRequests++;
            DVDVideoSoft.AppFx.LocalizableForm.Log.Info("Shutdown requested (force: " + force + ", cancellable: " + allowCancel + ")");
        }

        public static int ShutdownRequests { get; private set; }

        public static string GetAppPath(string asmName)
        {
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == asmName);
            string dir = Path.GetDirectoryName((asm ?? typeof(Functions).Assembly).Location);
            return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
        }
    }

    public static class Programs
    {
        public enum ID { FreeDVDVideoConverter }

        public const string CompanyRootUrl = "http://localhost/";

        /// <summary>"FreeVideoToApp" gives "Free Video To App".</summary>
        public static string GetHumanName(string asmName)
        {
            return Regex.Replace(asmName ?? "", "(?<=[a-z])(?=[A-Z])", " ");
        }

        public static string GetProgramPageUrlSubstring(string asmName)
        {
            return GetHumanName(asmName).ToLowerInvariant().Replace(' ', '-') + ".htm";
        }

        public static string GetProgramPageUrlSubstring(ID id)
        {
            return GetProgramPageUrlSubstring(id.ToString());
        }
    }

    public static class LocaleUtils
    {
        /// <summary>The language part of a culture name: "de-DE" gives "de".</summary>
        public static string GetDvsLocaleId(string cultureName, bool keepRegion)
        {
            if (string.IsNullOrEmpty(cultureName))
                return "en";
            return keepRegion ? cultureName : cultureName.Split('-')[0];
        }
    }

    public static class Utility
    {
        public static bool IsSupportedLocale(string localeId)
        {
            return DVDVideoSoft.AppFx.LocalizationManager.GetAvailableCultures().Contains(localeId);
        }
    }

    public static class GraphicsUtils
    {
        /// <summary>The part of the bitmap under the given rectangle, or null without a bitmap.</summary>
        public static Bitmap GetBitmapClip(Bitmap bitmap, int x, int y, int width, int height)
        {
            if (bitmap == null)
                return null;
            Rectangle rect = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(Point.Empty, bitmap.Size));
            return rect.Width > 0 && rect.Height > 0 ? bitmap.Clone(rect, bitmap.PixelFormat) : null;
        }
    }

    /// <summary>The start-up picture, shown until the main window is on screen.</summary>
    public class Splash : Form
    {
        public static Splash ShowSplash(string name, Bitmap image)
        {
            var splash = new Splash
            {
                Text = name,
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ShowInTaskbar = false,
                BackgroundImage = image,
                ClientSize = image.Size,
            };
            splash.Show();
            Application.DoEvents();
            return splash;
        }
    }
}
