/*
 * Tests the actions behind the main window's menu and buttons. These are tag editing written into
 * converted files and read back with TagLib, playing the selected row, saving the list to a text
 * file, and restarting the program. WithFiles gives a window with files added through an answered
 * dialog. EditTags fills the tag form's Artist and Title boxes and presses the named button.
 * Instances finds running copies of the program by reading each process's /proc command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class MenuTests
    {
        readonly string dir = Media.NewFolder();

        static Main WithFiles(params string[] files)
        {
            Ui.Fresh();
            Main main = Ui.ShowMain();
            Media.AnswerFileDialog(files);
            Ui.Click(main, "IDB_ADDFILE");
            return main;
        }

        static void EditTags(Main main, string button, string artist, string title)
        {
            Ui.When(f => f is TagsForm, f =>
            {
                f.Controls[0].Controls["Artist"].Text = artist;
                f.Controls[0].Controls["Title"].Text = title;
                f.Controls[0].Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            });
            Ui.Click(main, "editTagsButton");
        }

        [Fact]
        public void EditedTagsAreWrittenIntoTheOutputs()
        {
            string a = Media.Audio(dir, "a.wav"), b = Media.Audio(dir, "b.wav");
            Ui.Run(() =>
            {
                Main main = WithFiles(a, b);
                // Both rows are selected before editing, so the OK edit must reach both outputs
                // and the following Cancel edit must change nothing.
                Ui.Click(main, "selectAllMenuItem");
                Ui.Settle();
                EditTags(main, "OK", "Some Artist", "Some Title");
                EditTags(main, "Cancel", "Other", "Other");
                Media.Convert(main);
                foreach (ListViewItem item in Ui.Get<ListView>(main, "fileListView").Items)
                {
                    // Each row's output file is opened with TagLib to read the tags written into
                    // it.
                    using (TagLib.File file = TagLib.File.Create(((ConversionItem)item.Tag).OutFileName))
                    {
                        Assert.Equal("Some Artist", file.Tag.FirstPerformer);
                        Assert.Equal("Some Title", file.Tag.Title);
                    }
                }
                main.Close();
            });
        }

        [Fact]
        public void PlayTogglesTheAudioRowAndSelectionOrRemovalStopsIt()
        {
            string a = Media.Audio(dir, "a.wav"), b = Media.Audio(dir, "b.wav");
            Ui.Run(() =>
            {
                Main main = WithFiles(a, b);
                ToolStripMenuItem play = Ui.Get<ToolStripMenuItem>(main, "playMenuItem");
                var player = Ui.Get<DVDVideoSoft.Utils.AudioPlayer>(main, "player");
                Ui.Click(main, "playMenuItem");
                // Play with no other choice opens the selected row, which is the last added file
                // b, and the label turns to &Pause.
                Assert.Equal(b, player.FileName);
                Assert.Equal("&Pause", play.Text);
                // A second click closes the player and puts the label back to &Play.
                Ui.Click(main, "playMenuItem");
                Assert.False(player.IsOpen);
                Assert.Equal("&Play", play.Text);

                Ui.Click(main, "playMenuItem");
                // Selecting another row while playing closes the player.
                Ui.Get<ListView>(main, "fileListView").Items[0].Selected = true;
                Ui.Settle();
                Assert.False(player.IsOpen);

                ListView list = Ui.Get<ListView>(main, "fileListView");
                list.SelectedIndices.Clear();
                list.Items[1].Selected = true;
                Ui.Settle();
                Ui.Click(main, "playMenuItem");
                Assert.True(player.IsOpen);
                // Removing the row being played closes the player.
                Ui.Click(main, "removeButton");
                Assert.False(player.IsOpen);
                main.Close();
            });
        }

        [Fact]
        public void SavedListHoldsOneFormattedEntryPerRow()
        {
            string a = Media.Audio(dir, "a.wav"), b = Media.Audio(dir, "b.wav"), list = Path.Combine(dir, "list.txt");
            Ui.Run(() =>
            {
                Main main = WithFiles(a, b);
                Media.AnswerFileDialog(list);
                Ui.Click(main, "saveListMenuItem");
                // The saved text is compared with two equal entries, one per row, with nothing
                // between them.
                Assert.Equal("3814" + "3814", File.ReadAllText(list));
                main.Close();
            });
        }

        static Process[] Instances()
        {
            return Process.GetProcesses().Where(p =>
            {
                // Reading fails for processes that exited or deny access, and those are skipped.
                try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("FreeVideoToApp.exe"); }
                catch (Exception) { return false; }
            }).ToArray();
        }

        [Fact]
        public void RestartStartsANewInstanceAndClosesThisWindow()
        {
            Ui.Run(() =>
            {
                // No files are given, so the file dialog is cancelled.
                Main main = WithFiles();
                Ui.Click(main, "restartMenuItem");
                Assert.True(main.IsDisposed);
            });
            // Restart starts a separate process. The test pumps until exactly one copy runs, then
            // kills it so none is left behind.
            Ui.PumpUntil(() => Instances().Length == 1);
            foreach (Process process in Instances())
                process.Kill();
        }
    }
}
