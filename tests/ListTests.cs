/*
 * Tests the file list: adding files through the file dialog, by drag and drop and from a list
 * file, then removing, moving and selecting rows. Rows gives each row's text, which is the input's
 * full path, and Selected gives the selected indices. WithFiles opens the window and adds files
 * through an answered dialog. Real ffmpeg files are used where a row must appear and plain text
 * files where the window must refuse them; message boxes are answered and their text captured for
 * comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class ListTests
    {
        readonly string dir = Media.NewFolder();

        static string[] Rows(Main main)
        {
            return Ui.Get<ListView>(main, "fileListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static int[] Selected(Main main)
        {
            return Ui.Get<ListView>(main, "fileListView").SelectedIndices.Cast<int>().ToArray();
        }

        static Main WithFiles(params string[] files)
        {
            Main main = Ui.ShowMain();
            Media.AnswerFileDialog(files);
            Ui.Click(main, "IDB_ADDFILE");
            return main;
        }

        [Fact]
        public void AddFilesGivesOneRowEachAndRefusesDuplicatesAndNonMedia()
        {
            // Lengths of 2 and 3 seconds make the duration column differ between the rows. c.mp3
            // is text behind a media extension.
            string a = Media.Audio(dir, "a.mp3", 2), b = Media.Video(dir, "b.mp4", 3), text = Media.Broken(dir, "c.mp3");
            Ui.Run(() =>
            {
                Main main = WithFiles(a, b);
                ListView list = Ui.Get<ListView>(main, "fileListView");
                Assert.Equal(new[] { a, b }, Rows(main));
                // Column 1 shows each duration as hh:mm:ss.
                Assert.Equal(new[] { "00:00:02", "00:00:03" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                // After adding, only the last added row is selected.
                Assert.Equal(new[] { 1 }, Selected(main));
                Assert.Equal(b, ((ConversionItem)list.Items[1].Tag).FileName);

                string message = null;
                // Adds a listed file again together with the text file: neither gets a row, and
                // one message box reports them. The test pumps until the message answer has run.
                Media.AnswerFileDialog(a, text);
                Media.AnswerMessageBox(m => message = m);
                Ui.Click(main, "addFilesMenuItem");
                Ui.PumpUntil(() => message != null);
                Assert.Equal(new[] { a, b }, Rows(main));
                // The message is compared as one exact string that starts with a new line.
                Assert.Equal(Environment.NewLine + "3644" + "3478" + "3490" + "3478", message);
                main.Close();
            });
        }

        [Fact]
        public void DroppedFilesAreAddedWhenTheFilterHoldsTheirExtensionAndDuplicatesAreSkipped()
        {
            // bare is a valid mp3 copied to a name without an extension. other has the mka
            // extension.
            string a = Media.Audio(dir, "a.mp3"), other = Media.Audio(dir, "a.mka"), b = Media.Audio(dir, "b.mp3"), bare = Path.Combine(dir, "bare");
            File.Copy(a, bare);
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                var data = new DataObject(DataFormats.FileDrop, new[] { a, other });
                // The drop handler is called directly with a FileDrop payload of full paths.
                Ui.Call(main, "OnFilesDropped", main, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                // Only a.mp3 gets a row, so mka is not among the accepted extensions.
                Assert.Equal(new[] { a }, Rows(main));

                // The second drop holds a listed file, an extension-less file, a folder and a new
                // mp3. Only the new mp3 is added, after the existing row.
                data = new DataObject(DataFormats.FileDrop, new[] { a, bare, dir, b });
                Ui.Call(main, "OnFilesDropped", main, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(new[] { a, b }, Rows(main));
                main.Close();
            });
        }

        [Fact]
        public void AddFromListFileStopsAtTheFirstEmptyLineAndCollectsErrors()
        {
            string a = Media.Audio(dir, "a.mp3"), b = Media.Audio(dir, "b.wav"), bad = Media.Broken(dir, "bad.mp3"), c = Media.Audio(dir, "c.mp3");
            string listFile = Path.Combine(dir, "list.txt");
            // The empty line lies between b and c, so c is never read.
            File.WriteAllLines(listFile, new[] { a, bad, b, "", c });
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                string message = null;
                Media.AnswerFileDialog(listFile);
                Media.AnswerMessageBox(m => message = m);
                Ui.Click(main, "addFromListMenuItem");
                Ui.PumpUntil(() => message != null);
                // The broken file is refused and reading stops at the empty line, which leaves a
                // and b.
                Assert.Equal(new[] { a, b }, Rows(main));
                // The message is the window title followed by two copies of the error text.
                Assert.Equal(main.Text + "Drag&Drop_Error" + "Drag&Drop_Error", message);
                main.Close();
            });
        }

        [Fact]
        public void RemoveTakesTheSelectedRowsAndSelectsTheNext()
        {
            string[] files = { Media.Audio(dir, "a.mp3"), Media.Audio(dir, "b.mp3"), Media.Audio(dir, "c.mp3") };
            Ui.Run(() =>
            {
                Main main = WithFiles(files);
                ListView list = Ui.Get<ListView>(main, "fileListView");
                // Clearing first leaves row 1 as the only selected row.
                list.SelectedIndices.Clear();
                list.Items[1].Selected = true;
                Ui.Settle();
                Ui.Click(main, "removeButton");
                Assert.Equal(new[] { files[0], files[2] }, Rows(main));
                // After the middle row is removed, the row that moved into its index is selected.
                Assert.Equal(new[] { 1 }, Selected(main));

                list.SelectedIndices.Clear();
                // Remove with nothing selected must leave the list's private updating flag false.
                // The add below then checks that the list still takes a new row.
                Ui.Click(main, "removeMenuItem");
                Assert.False(Ui.Get<bool>(list, "updating"));
                Media.AnswerFileDialog(files[1]);
                // files[1] was removed, so adding it again is no duplicate and the list is back to
                // three rows.
                Ui.Click(main, "IDB_ADDFILE");
                Assert.Equal(3, list.Items.Count);
                main.Close();
            });
        }

        [Fact]
        public void MoveUpAndDownKeepTheItemsAndStopAtTheEnds()
        {
            string[] files = { Media.Audio(dir, "a.mp3"), Media.Audio(dir, "b.mp3"), Media.Audio(dir, "c.mp3") };
            Ui.Run(() =>
            {
                Main main = WithFiles(files);
                ListView list = Ui.Get<ListView>(main, "fileListView");
                Button up = Ui.Get<Button>(main, "moveUpButton"), down = Ui.Get<Button>(main, "moveDownButton");
                // The last added row is selected, so only moving up is enabled.
                Assert.True(up.Enabled);
                Assert.False(down.Enabled);
                Ui.Click(main, "moveUpButton");
                // Row 2 moves to row 1, and its Tag moves with its text.
                Assert.Equal(new[] { files[0], files[2], files[1] }, Rows(main));
                Assert.Equal(files[2], ((ConversionItem)list.Items[1].Tag).FileName);
                Assert.Equal(new[] { 1 }, Selected(main));

                list.SelectedIndices.Clear();
                list.Items[0].Selected = true;
                Ui.Settle();
                // With the first row selected, moving up is disabled.
                Assert.False(up.Enabled);
                Ui.Click(main, "moveDownButton");
                // Order before: a, c, b. Moving row 0 down gives c, a, b.
                Assert.Equal(new[] { files[2], files[0], files[1] }, Rows(main));
                Assert.Equal(files[0], ((ConversionItem)list.Items[1].Tag).FileName);
                main.Close();
            });
        }

        [Fact]
        public void SelectAllSelectsEveryRow()
        {
            string[] files = { Media.Audio(dir, "a.mp3"), Media.Audio(dir, "b.mp3") };
            Ui.Run(() =>
            {
                Main main = WithFiles(files);
                Ui.Click(main, "selectAllMenuItem");
                Assert.Equal(new[] { 0, 1 }, Selected(main));
                main.Close();
            });
        }
    }
}
