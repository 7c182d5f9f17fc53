/*
 * Makes test media with the ffmpeg command line, reads properties back with ffprobe, and answers
 * file dialogs, message boxes and the progress window by finding their controls. AnswerFileDialog,
 * AnswerMessageBox and Convert each hand a condition and an action to Ui.When ahead of the step
 * that shows the form. Convert then pumps until its action has captured the progress lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FreeVideoToApp.Tests
{
    /// <summary>Media files made with ffmpeg, and answers to the dialogs that ask for files.</summary>
    internal static class Media
    {
        public static string NewFolder()
        {
            // The first 8 hex digits of a new GUID under the temp folder give each caller its own
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "fvta-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Ffmpeg(string dir, string name, string input)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // UseShellExecute false starts ffmpeg directly. -y overwrites an existing output and
            // -v error limits logging to errors. The output path is quoted so that spaces survive.
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + input + " \"" + path + "\"") { UseShellExecute = false }))
                p.WaitForExit();
            return path;
        }

        public static string Audio(string dir, string name, int seconds = 2)
        {
            // The lavfi sine source makes a 440 Hz tone lasting the given seconds.
            return Ffmpeg(dir, name, "-f lavfi -i sine=frequency=440:duration=" + seconds);
        }

        public static string Video(string dir, string name, int seconds = 2)
        {
            // A 320x240 test pattern at 25 frames per second plus a sine track. -shortest ends the
            // file at the shorter stream, and -pix_fmt yuv420p sets the pixel format.
            return Ffmpeg(dir, name, "-f lavfi -i testsrc=duration=" + seconds + ":size=320x240:rate=25 -f lavfi -i sine=duration=" + seconds + " -shortest -pix_fmt yuv420p");
        }

        public static string Broken(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            // Text behind a media extension, for inputs the window must refuse or fail on.
            File.WriteAllText(path, "no media in here");
            return path;
        }

        /// <summary>
        /// Matched by full type name, since the dialog form is a type nested inside CommonDialog.
        /// </summary>
        static bool IsFileDialog(Form f) { return f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm"; }

        /// <summary>Answers the next file dialog with the given files (OK), or cancels it when none are given.</summary>
        public static void AnswerFileDialog(params string[] paths)
        {
            Ui.When(IsFileDialog, form =>
            {
                if (paths.Length == 0)
                {
                    form.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
                    return;
                }
                // A single path goes in as it is; several are each quoted and joined with spaces.
                // The text goes into the last ComboBox whose type is exactly ComboBox, which skips
                // subclasses.
                form.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text =
                    paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(p => "\"" + p + "\""));
                // Either Open or Save is accepted, so one answer serves both open and save
                // dialogs.
                form.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            });
        }

        /// <summary>Closes the next message box and hands its text on.</summary>
        public static void AnswerMessageBox(Action<string> text)
        {
            Ui.When(f => f.GetType().Name == "MessageBoxForm", form =>
            {
                // The shown text is read from the private msgbox_text field before the form is
                // closed.
                text((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.Close();
            });
        }

        static string[] Lines(Form progress)
        {
            return progress.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>Presses Convert and hands on the progress window's lines once the work is done.</summary>
        public static string[] Convert(Main main)
        {
            string[] lines = null;
            // Only a progress window in Completed mode matches, so the lines are read after all
            // files are done.
            Ui.When(f => f is DVDVideoSoft.Controls.FormProgress && ((DVDVideoSoft.Controls.FormProgress)f).DisplayMode == DVDVideoSoft.Controls.ProgressDisplayMode.Completed, f =>
            {
                lines = Lines(f);
                // Presses the first button of the window's button panel to close it.
                f.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First().PerformClick();
            });
            Ui.Click(main, "convertButton");
            Ui.PumpUntil(() => lines != null);
            return lines;
        }

        public static string Probe(string path, string options)
        {
            // -of csv=p=0 prints only the values, comma-separated and without section names. Trim
            // drops the trailing newline.
            var info = new ProcessStartInfo("ffprobe", "-v error " + options + " -of csv=p=0 \"" + path + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
                return p.StandardOutput.ReadToEnd().Trim();
        }
    }
}
