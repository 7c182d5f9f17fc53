// Stand-in for the maker's DVDVideoSoft.AppFx library (no registry serves it): the application
// frame that the main window derives from, with the members the program calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Microsoft.Win32;

namespace DVDVideoSoft.AppFx
{
    /// <summary>
    /// Sets up the main window's frame in the order a start needs. DvsMain's constructor reads the
    /// settings file beside the executable and opens the log under the roaming folder. It also
    /// opens the registry-backed props and culture, lists the themes and takes the screen DPI from
    /// a 1×1 bitmap. It then throws CaughtAndHandledException when the prerequisite or preset check
    /// fails; both checks return true unless a derived class overrides them. OnLoad applies the
    /// saved culture, then the saved theme, falling back to the first theme by name. A
    /// UserPreferenceChanged subscription compares RenderWithVisualStyles with the cached flag.
    /// OnFormClosed drops that subscription and writes only the config props that were set.
    /// </summary>
    public delegate void SystemThemeChangedHandler(bool visualStylesEnabled);

    public interface ILocalizable
    {
        void BeforeSetCulture();
        void SetCulture(string culture);
        void AfterSetCulture();
        void OnSystemThemeChanged(bool visualStylesEnabled);
    }

    public class LocalizableForm : Form, ILocalizable
    {
        static ILogWriter log = new LogWriter(null, LogWriter.Level.Error);

        public static ILogWriter Log
        {
            get { return log; }
            protected set { log = value; }
        }

        public virtual void BeforeSetCulture() { }
        public virtual void SetCulture(string culture) { }
        public virtual void AfterSetCulture() { }
        public virtual void OnSystemThemeChanged(bool visualStylesEnabled) { }
    }

    public static class FormHelper
    {
        /// <summary>Scales the form by the main window's DPI factor.</summary>
        public static void AdjustForm(Form form, SizeF baseSize)
        {
            if (baseSize.Width > 0 && baseSize.Height > 0 && baseSize != new SizeF(1f, 1f))
                form.Scale(baseSize);
        }
    }

    /// <summary>Keeps the designer's sizes and places so that layout changes never accumulate.</summary>
    public abstract class LayoutAdjusterBase
    {
        protected Form form;
        protected Dictionary<string, int> initialDimensions = new Dictionary<string, int>();
        protected Dictionary<string, Point> initialLocations = new Dictionary<string, Point>();

        public bool Initialized { get; private set; }

        public virtual void Init(Form form)
        {
            this.form = form;
            Initialized = true;
        }

        public abstract void Adjust(bool themeChanged, bool dpiChanged);
        protected abstract void AdjustOnThemeChange(bool themed);
        protected abstract void AdjustOnDpiChange();
    }

    /// <summary>The frame of the main window: settings, props, culture, theme and start-up checks.</summary>
    public class DvsMain : LocalizableForm
    {
        public const string PresetEditor_PN = "PresetEditor";
        public const string App_TagsEditingEnabled_EN = Controller.UI_EN + "TagsEditingEnabled";

        protected PropertyManager propman;
        protected LocalizationManager locMgr;
        protected ThemeLoader themeLoader;
        protected IAppExtender appExtender = new DummyExtender();
        protected PropsProvider configProps;
        protected PropsProvider optionsProps;
        protected RegistryHelper registry;
        protected string appRegKey;
        protected string appAsmName;
        protected string appRoamingDir;
        protected string appPersonalProfileDir;
        protected string sourcePath;
        protected string versionStr;
        protected string[] availableThemes;
        protected bool IsDebugMode;
        protected float dpiX = 96f;
        protected bool visualStylesEnabled;
        protected event SystemThemeChangedHandler systemThemeChangedEvent;
        /// <summary>Plain stand-in for the offer screen shown on closing: it is an ad, so this flag shows nothing.</summary>
        protected bool showOfferScreen;
        Splash splash;

        public DvsMain()
        {
            appAsmName = GetType().Assembly.GetName().Name;
            sourcePath = Functions.GetAppPath(appAsmName);
            propman = new PropertyManager(GetType().Assembly.Location + ".config", sourcePath);
            appRegKey = @"Software\" + appAsmName;
            appRoamingDir = UserDir(Environment.SpecialFolder.ApplicationData);
            appPersonalProfileDir = UserDir(Environment.SpecialFolder.Personal);
            Directory.CreateDirectory(appRoamingDir);
            LogWriter.Level level;
            Log = new LogWriter(appRoamingDir + appAsmName + ".log",
                                Enum.TryParse(propman["LogLevel"], true, out level) ? level : LogWriter.Level.Info);
            IsDebugMode = FormattingFunctions.IsTrueValue(propman["DebugMode"]);
            versionStr = GetType().Assembly.GetName().Version.ToString(3);
            registry = new RegistryHelper(appRegKey);
            configProps = new PropsProvider(new RegistryPropsReader(appRegKey));
            optionsProps = new PropsProvider(new RegistryPropsReader(appRegKey));
            locMgr = new LocalizationManager(registry);
            locMgr.Add(this);
            themeLoader = new ThemeLoader(sourcePath + "Themes");
            availableThemes = themeLoader.AvailableThemes;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
                dpiX = g.DpiX;
            visualStylesEnabled = Application.RenderWithVisualStyles;

            if (!CheckForPrerequisites())
                throw new CaughtAndHandledException("Prerequisites are missing");
            if (!LoadPresets())
            {
                MessageBox.Show(CommonData.FailedToLoadPresets, Programs.GetHumanName(appAsmName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new CaughtAndHandledException(CommonData.FailedToLoadPresets);
            }
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }

        string UserDir(Environment.SpecialFolder folder)
        {
            return Path.Combine(Environment.GetFolderPath(folder), appAsmName) + Path.DirectorySeparatorChar;
        }

        protected virtual bool CheckForPrerequisites() { return true; }

        protected virtual bool LoadPresets() { return true; }

        public void SetSplash(Splash splash)
        {
            this.splash = splash;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (splash != null)
                splash.Close();
            splash = null;
        }

        /// <summary>After the window's own Load handlers: the saved culture, then the saved theme.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            locMgr.ApplyCultureForAll(locMgr.CurrentCulture.Name);
            string theme = optionsProps.GetString(Defs.PN.CurrentTheme.ToString());
            if (!themeLoader.Load(theme) && availableThemes.Length > 0)
                themeLoader.Load(availableThemes[0]);
            SetTheme(true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
            try
            {
                configProps.SaveTo(new RegistryPropsWriter(appRegKey));
            }
            catch (Exception ex)
            {
                Log.Error("Cannot save the settings: " + ex.Message);
            }
            base.OnFormClosed(e);
        }

        void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            CheckVisualStyles();
        }

        /// <summary>Tells the window and the listeners when the system's visual styles were switched.</summary>
        protected void CheckVisualStyles()
        {
            bool enabled = Application.RenderWithVisualStyles;
            if (enabled == visualStylesEnabled)
                return;
            OnSystemThemeChanged(enabled);
            if (systemThemeChangedEvent != null)
                systemThemeChangedEvent(enabled);
        }

        public override void OnSystemThemeChanged(bool visualStylesEnabled)
        {
            this.visualStylesEnabled = visualStylesEnabled;
        }

        /// <summary>Applies the loaded theme's colours to the window.</summary>
        public virtual void SetTheme(bool createBackgrounds)
        {
            if (!themeLoader.Loaded)
                return;
            string back = themeLoader.GetProperty("BackColor"), fore = themeLoader.GetProperty("ForeColor");
            if (!string.IsNullOrEmpty(back))
                BackColor = ColorTranslator.FromHtml(back);
            if (!string.IsNullOrEmpty(fore))
                ForeColor = ColorTranslator.FromHtml(fore);
        }

        /// <summary>Plain stand-in for the update check: there is no update server to ask.</summary>
        protected void CheckForUpdates(bool silent)
        {
            Log.Info("Update check: there is no update server.");
            if (!silent)
                MessageBox.Show(this, "There is no update server, so no update was looked for.", GetAppTitleWithVersion(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public SizeF GetBaseSize(Form form)
        {
            return new SizeF(dpiX / 96f, dpiX / 96f);
        }

        public string GetAppTitleWithVersion()
        {
            return Programs.GetHumanName(appAsmName) + " " + versionStr;
        }

        public string StatusText
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Starts the program anew and closes this window.</summary>
        public void Restart(bool closeThis)
        {
            string exe = GetType().Assembly.Location;
            Process process = new Process();
            if (Type.GetType("Mono.Runtime") != null)
            {
                process.StartInfo.FileName = Process.GetCurrentProcess().MainModule.FileName;
                process.StartInfo.Arguments = "\"" + exe + "\"";
            }
            else
            {
                process.StartInfo.FileName = exe;
            }
            process.StartInfo.UseShellExecute = false;
            if (StartProcessSafely(process) && closeThis)
                Close();
        }

        public bool StartProcessSafely(Process process)
        {
            try
            {
                return process.Start();
            }
            catch (Exception ex)
            {
                Log.Error("Cannot start " + process.StartInfo.FileName + ": " + ex.Message);
                return false;
            }
        }
    }
}
