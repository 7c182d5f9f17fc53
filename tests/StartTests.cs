/*
 * Tests that start the application through the launcher's StartupHelper, or build Main directly
 * with Ui.ShowMain, then check the first window, how the per-user preset copy is recovered, how
 * startup reports failures, and that the chosen category is remembered. Each test calls Ui.Fresh
 * first, so no registry value or per-user file from an earlier test carries over. All window work
 * runs inside Ui.Run on the shared window thread. Dialogs are answered through Ui.When, which is
 * set up before the startup call so that its timer is already polling when the form appears.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using Microsoft.Win32;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class StartTests
    {
        /// <summary>
        /// StartupHelper is looked up by name in Main's assembly so that Ui.Call can reach its
        /// non-public static methods.
        /// </summary>
        static readonly Type StartupHelper = typeof(Main).Assembly.GetType("Launcher.StartupHelper");

        /// <summary>
        /// Each preset item is reduced to its first two rows joined with a bar, e.g. "MP3|MP3
        /// audio", which is the form the expected arrays use.
        /// </summary>
        static string[] PresetNames(Main main)
        {
            return Ui.Get<ComboBox>(main, "presetComboBox").Items.Cast<CustomListItem<CustomListItemRow>>()
                     .Select(i => i.Rows[0].Text + "|" + i.Rows[1].Text).ToArray();
        }

        [Fact]
        public void StartOpensTheWindowWithThePresets()
        {
            Ui.Fresh();
            Main shown = null;
            Ui.Run(() =>
            {
                // The answer keeps the window and closes it, so the assertions below run after
                // Ui.Run returns and read the fields of that closed window.
                Ui.When(f => f is Main, f => { shown = (Main)f; f.Close(); });
                Ui.Call(StartupHelper, "StartApplication");
            });
            Main main = shown;
            Assert.NotNull(main);
            Assert.Equal("Convert", Ui.Get<Button>(main, "convertButton").Text);
            Assert.Equal(new Point(12, 68), Ui.Get<Control>(main, "fileListView").Location);
            // Category order matters: the index stored in the registry by the last test refers to
            // this list.
            Assert.Equal(new[] { "Audio", "Video" }, Ui.Get<ComboBox>(main, "categoryBox").Items.Cast<string>());
            Assert.Equal("Audio", Ui.Get<ComboBox>(main, "categoryBox").SelectedItem);
            Assert.Equal(new[] { "MP3|MP3 audio", "M4A|AAC audio in an MPEG-4 file", "WAV|Uncompressed audio" }, PresetNames(main));
            Assert.Equal(Ui.Get<string>(main, "appPersonalProfileDir"), Ui.Get<TextBox>(main, "folderTextBox").Text);
            // With no files in the list, every button that acts on a file starts disabled; the
            // button name is the assertion message.
            foreach (string button in new[] { "removeButton", "convertButton", "moveUpButton", "moveDownButton", "editTagsButton" })
                Assert.False(Ui.Get<Button>(main, button).Enabled, button);
            // Startup leaves a per-user copy of the presets in the roaming folder.
            Assert.True(File.Exists(Ui.RoamingDir + "1834Presets.xml"));
        }

        [Fact]
        public void UnreadableUserPresetsAreSetAsideAndTheDefaultsCopiedAgain()
        {
            Ui.Fresh();
            Directory.CreateDirectory(Ui.RoamingDir);
            // Content that is not XML makes the existing per-user preset file unreadable.
            File.WriteAllText(Ui.RoamingDir + "1834Presets.xml", "not xml");
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                // Three presets show that the defaults were loaded again instead of the broken
                // file.
                Assert.Equal(3, PresetNames(main).Length);
                main.Close();
            });
            // The set-aside file sits one level above the roaming folder, and Single holds only
            // because Ui.Fresh removed every FreeVideoToApp* file there.
            string setAside = Directory.GetFiles(Path.GetDirectoryName(Path.GetDirectoryName(Ui.RoamingDir)), "FreeVideoToApp*1904*").Single();
            Assert.Equal("not xml", File.ReadAllText(setAside));
            Assert.Equal(File.ReadAllText(Ui.AppDir + "Presets.xml"), File.ReadAllText(Ui.RoamingDir + "1834Presets.xml"));
        }

        [Fact]
        public void WithoutFfmpegTheErrorReportSaysWhy()
        {
            Ui.Fresh();
            string path = Environment.GetEnvironmentVariable("PATH");
            string report = null;
            try
            {
                // The process PATH is emptied; finally restores it even if the body throws, since
                // every later test shares this environment.
                Environment.SetEnvironmentVariable("PATH", "");
                Ui.Run(() =>
                {
                    Ui.When(f => f is DVDVideoSoft.DialogForms.ErrorReportForm, f =>
                    {
                        // The report text is every label on the form's first child control, one
                        // per line.
                        report = string.Join("\n", f.Controls[0].Controls.OfType<Label>().Select(l => l.Text));
                        f.Close();
                    });
                    Ui.Call(StartupHelper, "StartApplication");
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is Main);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            Assert.Contains("A required module is missing: 2444", report);
        }

        [Fact]
        public void WithoutPresetsToCopyTheStartStopsAndSaysSo()
        {
            Ui.Fresh();
            string message = null;
            // Moving the app's Presets.xml away leaves nothing to copy; finally moves it back so
            // later tests still start.
            File.Move(Ui.AppDir + "Presets.xml", Ui.AppDir + "Presets.xml.away");
            try
            {
                Ui.Run(() =>
                {
                    Media.AnswerMessageBox(m => message = m);
                    Ui.Call(StartupHelper, "StartApplication");
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is Main);
                });
            }
            finally
            {
                File.Move(Ui.AppDir + "Presets.xml.away", Ui.AppDir + "Presets.xml");
            }
            Assert.Equal(DVDVideoSoft.Resources.CommonData.FailedToLoadPresets, message);
        }

        [Fact]
        public void ChosenCategoryFillsThePresetsAndComesBackAfterARestart()
        {
            Ui.Fresh();
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                // Index 1 is "Video", so the preset list must change to the two video presets.
                Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex = 1;
                Assert.Equal(new[] { "MP4 640x360|MPEG-4 video, 640 x 360", "AVI 320x240|AVI video, 320 x 240" }, PresetNames(main));
                main.Close();
                // Closing the window stores the selected index under LastCategoryIndex.
                Assert.Equal(1, Registry.GetValue(@"HKEY_CURRENT_USER\Software\FreeVideoToApp", "LastCategoryIndex", null));

                // A second window reads that value back, as a restart would.
                main = Ui.ShowMain();
                Assert.Equal(1, Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex);
                Assert.Equal(2, PresetNames(main).Length);
                main.Close();
            });
        }
    }
}
