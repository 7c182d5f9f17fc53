/*
 * Drives the main window end to end. Each test lists real media files made by ffmpeg, presses
 * Convert, and then checks three things: the progress window's lines, the finish sound asked for,
 * and the produced files as ffprobe reports them. WithFiles builds a window with an output folder
 * typed in, a category chosen and files added through an answered file dialog. Output reads back a
 * row's output path and requires it to start with the typed folder plus "2030". All tests sit in
 * the "window" xUnit collection, so they do not run in parallel with the other window tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFxApi;
using Microsoft.Win32;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class ConvertTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own temporary
        /// folder here.
        /// </summary>
        readonly string dir = Media.NewFolder();

        /// <summary>The window with the files listed and a new output folder typed in.</summary>
        Main WithFiles(int category, params string[] files)
        {
            Ui.Fresh();
            Main main = Ui.ShowMain();
            Ui.Get<TextBox>(main, "folderTextBox").Text = Path.Combine(dir, "out");
            // After setting the text, the key-down and leave handlers are called by name, as
            // typing and leaving the box would. FolderTests shows that this pair creates the
            // folder and keeps it.
            Ui.Call(main, "OnOutputFolderKeyDown", main, new KeyEventArgs(Keys.A));
            Ui.Call(main, "OnOutputFolderLeave", main, EventArgs.Empty);
            Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex = category;
            // The dialog answer is set up before the add button click that opens the file dialog.
            Media.AnswerFileDialog(files);
            Ui.Click(main, "IDB_ADDFILE");
            return main;
        }

        /// <summary>The output of the list's row, which must be in the output folder.</summary>
        static string Output(Main main, int row)
        {
            // The row's Tag holds a ConversionItem, and its OutFileName is the path the conversion
            // writes.
            string file = ((ConversionItem)Ui.Get<ListView>(main, "fileListView").Items[row].Tag).OutFileName;
            Assert.StartsWith(Path.Combine(Ui.Get<TextBox>(main, "folderTextBox").Text + "2030", ""), file);
            return file;
        }

        [Fact]
        public void ConvertsEveryFileWithAnAudioAndThenAVideoPreset()
        {
            string a = Media.Audio(dir, "a.wav"), b = Media.Video(dir, "b.mp4");
            Ui.Run(() =>
            {
                Main main = WithFiles(0, a, b);
                // Counts the sounds asked for so far, so the comparison below sees only this run's
                // sounds. Single fails if the run asked for more than one.
                int sounds = Functions.SoundsAsked.Count;
                string[] lines = Media.Convert(main);
                // There is one line per input, in list order, followed by the success result text.
                Assert.Equal(new[] { a, b, CommonData.ConversionCompleteSuccessful }, lines);
                Assert.Equal(FinishSoundSuccess(), Functions.SoundsAsked.Skip(sounds).Single());
                // Category 0 with its default preset makes mp3 from both the audio and the video
                // input. ffprobe prints one codec name per stream, so each output holds a single
                // mp3 stream.
                Assert.Equal("mp3", Media.Probe(Output(main, 0), "-show_entries stream=codec_name"));
                Assert.Equal("mp3", Media.Probe(Output(main, 1), "-show_entries stream=codec_name"));

                // Switching to category 1 and its second preset makes avi outputs. Row 0's mp3 is
                // deleted and a file is written at the avi path it would get, so the second run
                // must leave that file alone.
                Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex = 1;
                Ui.Get<ComboBox>(main, "presetComboBox").SelectedIndex = 1;
                string kept = Path.ChangeExtension(Output(main, 0), "avi");
                File.Delete(Output(main, 0));
                File.WriteAllText(kept, "kept");
                Media.Convert(main);
                Assert.Equal("kept", File.ReadAllText(kept));
                // The expected size is the 320x240 that Media.Video gives the input. ffprobe's csv
                // output joins width and height with a comma.
                Assert.Equal("320,240", Media.Probe(Output(main, 1), "-select_streams v -show_entries stream=width,height"));
                // Row 0's output still probes as avi while the kept file keeps its text, so the
                // second run wrote under another name.
                Assert.Equal("avi", Media.Probe(Output(main, 0), "-show_entries format=format_name"));
                main.Close();
            });
        }

        /// <summary>
        /// Returns the value the finish sound is compared with.
        /// </summary>
        static Functions.FinishSound FinishSoundSuccess() { return Functions.FinishSound.Success; }

        [Fact]
        public void BrokenFilesGetAnErrorLineAndTheResultSaysSomeOrAllFailed()
        {
            string good = Media.Audio(dir, "good.wav"), bad = Media.Audio(dir, "bad.wav");
            Ui.Run(() =>
            {
                Main main = WithFiles(0, good, bad);
                // The file is overwritten after it was listed, so it passed the checks when added
                // but holds no media at convert time.
                File.WriteAllText(bad, "broken now");
                string[] lines = Media.Convert(main);
                // One good file and one broken file give the partial-failure result, and the good
                // file's output still exists.
                Assert.Equal(new[] { good, bad, CommonData.SomeFilesWereNotProcessed }, lines);
                Assert.True(File.Exists(Output(main, 0)));
                Assert.Equal(Functions.FinishSound.Stopped, Functions.SoundsAsked.Last());

                // With both inputs broken, the result changes to the all-failed text.
                File.WriteAllText(good, "broken too");
                Assert.Equal(new[] { good, bad, CommonData.ConversionFailed }, Media.Convert(main));
                main.Close();
            });
        }

        [Fact]
        public void StopEndsFfmpegClosesTheProgressWindowAndAnnouncesNothing()
        {
            // The file is 40 seconds long, so the conversion is still running when the button is
            // pressed.
            string longFile = Media.Video(dir, "long.mp4", 40);
            Ui.Run(() =>
            {
                Main main = WithFiles(1, longFile);
                int sounds = Functions.SoundsAsked.Count;
                Form progress = null;
                // The condition picks a progress window whose bar is above 1, so ffmpeg is
                // mid-run. The action keeps the form and presses the first button of its button
                // panel, which this test uses to stop.
                Ui.When(f => f is FormProgress && f.Controls.OfType<ProgressBar>().Any(p => p.Value > 1), f =>
                {
                    progress = f;
                    f.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First().PerformClick();
                });
                Ui.Click(main, "convertButton");
                Assert.NotNull(progress);
                // After the stop, the window is hidden, no ffmpeg process is left, no finish sound
                // was asked for and no output file remains.
                Assert.False(progress.Visible);
                Assert.Empty(Process.GetProcessesByName("ffmpeg"));
                Assert.Equal(sounds, Functions.SoundsAsked.Count);
                Assert.False(File.Exists(Output(main, 0)));
                main.Close();
            });
        }

        [Fact]
        public void WithTheShutdownOptionTheShutdownIsAskedAndTheWindowCloses()
        {
            string a = Media.Audio(dir, "a.wav");
            try
            {
                Ui.Run(() =>
                {
                    Main main = WithFiles(0, a);
                    main.Close();
                    // ConvertShutdown is set to 1 under the program's key between the two windows,
                    // so the second window opens with the shutdown option on.
                    Registry.CurrentUser.CreateSubKey(@"Software\FreeVideoToApp").SetValue("ConvertShutdown", 1);
                    main = Ui.ShowMain();
                    Media.AnswerFileDialog(a);
                    Ui.Click(main, "IDB_ADDFILE");
                    int requests = Functions.ShutdownRequests;
                    Ui.Click(main, "convertButton");
                    // With the option on, the finished conversion closes the window. The test
                    // pumps until it is disposed, then checks for exactly one more shutdown
                    // request.
                    Ui.PumpUntil(() => main.IsDisposed);
                    Assert.Equal(requests + 1, Functions.ShutdownRequests);
                    // The output keeps the input's base name with the mp3 extension, inside the
                    // typed folder plus "2030".
                    Assert.True(File.Exists(Path.Combine(dir, "out2030", "a.mp3")));
                });
            }
            finally
            {
                // Placed in finally, so it runs whether or not the assertions pass.
                Ui.Fresh();
            }
        }
    }
}
