/*
 * Tests the output folder box: typed text, the Browse dialog, opening the folder on the desktop
 * and the output name template. TypeFolder sets the box text and then calls the key-down and leave
 * handlers, as a user typing and leaving the box would. The tests expect four things: an absolute
 * path is created and stored as LastOutputFolder in the registry, relative text is refused, the
 * stored folder comes back in a new window, and GetOutputFolder returns the box text with "2030"
 * appended.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using Microsoft.Win32;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class FolderTests
    {
        readonly string dir = Media.NewFolder();

        static void TypeFolder(Main main, string text)
        {
            Ui.Get<TextBox>(main, "folderTextBox").Text = text;
            Ui.Call(main, "OnOutputFolderKeyDown", main, new KeyEventArgs(Keys.A));
            Ui.Call(main, "OnOutputFolderLeave", main, EventArgs.Empty);
        }

        [Fact]
        public void TypedFolderIsCreatedAndKeptWhileRelativeTextFallsBack()
        {
            // Two levels below the temporary folder that do not exist yet, so the directory check
            // shows the folder was created.
            string folder = Path.Combine(dir, "new", "out");
            Ui.Fresh();
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                TypeFolder(main, folder);
                Assert.True(Directory.Exists(folder));
                Assert.Equal(folder, Registry.GetValue(@"HKEY_CURRENT_USER\Software\FreeVideoToApp", "LastOutputFolder", null));
                // Relative text is refused, and the box goes back to the last accepted folder.
                TypeFolder(main, "relative/dir");
                Assert.Equal(folder, Ui.Get<TextBox>(main, "folderTextBox").Text);
                main.Close();

                // A new window reads the stored folder back into the box.
                main = Ui.ShowMain();
                Assert.Equal(folder, Ui.Get<TextBox>(main, "folderTextBox").Text);
                Assert.Equal(folder + "2030", Ui.Call(main, "GetOutputFolder"));
                main.Close();
            });
        }

        [Fact]
        public void BrowsePutsTheChosenFolderInTheBoxAndOpenHandsItToTheDesktop()
        {
            string bin = Path.Combine(dir, "bin"), opened = Path.Combine(dir, "opened");
            Directory.CreateDirectory(bin);
            // A shell script named xdg-open writes its first argument into the file at opened, so
            // the test can read what the window asked the desktop to open.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            // The script must be executable to run when found through PATH.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // The old PATH is kept so that the finally block can restore it.
            string path = Environment.GetEnvironmentVariable("PATH");
            Ui.Fresh();
            try
            {
                // The script's folder goes first, so it is found before any other xdg-open.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                Ui.Run(() =>
                {
                    Main main = Ui.ShowMain();
                    // SelectedPath is set before Browse is clicked, so pressing OK in the dialog
                    // hands back this folder.
                    Ui.Get<FolderBrowserDialog>(main, "folderBrowser").SelectedPath = dir;
                    Ui.When(f => f.Text == "Browse For Folder", f => f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick());
                    Ui.Click(main, "IDB_OUTPUTPATH");
                    Assert.Equal(dir, Ui.Get<TextBox>(main, "folderTextBox").Text);

                    Ui.Get<Button>(main, "openFolderButton").Focus();
                    Ui.Settle();
                    Assert.Equal(dir + "2030", Ui.Call(main, "GetOutputFolder"));
                    Ui.Click(main, "openFolderButton");
                    // The script runs in another process, so the test pumps until the file holds
                    // text.
                    Ui.PumpUntil(() => File.Exists(opened) && File.ReadAllText(opened).Trim().Length > 0);
                    Assert.Equal(dir + "2030", File.ReadAllText(opened).Trim());
                    main.Close();
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ChosenNameTemplateNamesTheOutputsAndSameNamesStayApart()
        {
            // Both inputs have the base name song, in two folders and with two extensions, so with
            // the template both outputs would be song-out.mp3.
            string a = Media.Audio(Path.Combine(dir, "x"), "song.wav"), b = Media.Audio(dir, "song.mp3");
            Ui.Fresh();
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                TypeFolder(main, Path.Combine(dir, "out"));
                Media.AnswerFileDialog(a, b);
                Ui.Click(main, "IDB_ADDFILE");
                Ui.Click(main, "nameFormatButton");
                Form format = Application.OpenForms.OfType<DVDVideoSoft.DialogForms.NameFormatForm>().Single(f => f.Visible);
                // The template <name>-out puts each input's base name in front of -out.
                format.Controls[0].Controls.OfType<ComboBox>().Single().Text = "<name>-out";
                format.Controls[0].Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(x => x.Text == "OK").PerformClick();

                Media.Convert(main);
                // Backslashes become slashes first, so GetFileName splits these paths on this
                // platform.
                string[] outputs = Ui.Get<ListView>(main, "fileListView").Items.Cast<ListViewItem>().Select(i => Path.GetFileName(((ConversionItem)i.Tag).OutFileName.Replace('\\', '/'))).ToArray();
                // The clashing second output gets _1 before the extension.
                Assert.Equal(new[] { "song-out.mp3", "song-out_1.mp3" }, outputs);
                Assert.True(File.Exists(Path.Combine(dir, "out2030", "song-out_1.mp3")));
                main.Close();
            });
        }
    }
}
