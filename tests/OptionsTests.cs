/*
 * Tests the preset editor and the options dialog from the main window. Fields returns the controls
 * of a form's first container without the labels, in order, so tests reach inputs by index. Press
 * clicks a named button in that container's button panel, and Selected reads the Name of the
 * Preset behind the preset box's selected item. Options hands the change and the button to Ui.When
 * before clicking optionsButton. AssertLook checks the category names and border styles that the
 * language and theme options change.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using Microsoft.Win32;
using Xunit;

namespace FreeVideoToApp.Tests
{
    [Collection("window")]
    public class OptionsTests
    {
        readonly string dir = Media.NewFolder();

        static Control[] Fields(Form form)
        {
            return form.Controls[0].Controls.Cast<Control>().Where(c => !(c is Label)).ToArray();
        }

        static void Press(Form form, string text)
        {
            form.Controls[0].Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        static string Selected(Main main)
        {
            return ((Preset)((CustomListItem<CustomListItemRow>)Ui.Get<ComboBox>(main, "presetComboBox").SelectedItem).Object).Name;
        }

        [Fact]
        public void EditedPresetIsSavedSelectedKeptAndUsedForConversion()
        {
            string video = Media.Video(dir, "v.mp4");
            Ui.Fresh();
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex = 1;
                // Cancel after renaming must leave both the selected preset and the presets file
                // unchanged.
                Ui.When(f => f is PresetEditorForm, f => { Fields(f)[0].Text = "Changed"; Press(f, "Cancel"); });
                Ui.Click(main, "editPresetButton");
                Assert.Equal("MP4 640x360", Selected(main));
                Assert.DoesNotContain("Changed", File.ReadAllText(Ui.RoamingDir + "1834Presets.xml"));

                string shownName = null;
                Ui.When(f => f is PresetEditorForm, f =>
                {
                    Control[] fields = Fields(f);
                    // Records the name the editor opens with, which must be the selected preset's.
                    shownName = fields[0].Text;
                    // Field 0 is the name; fields 4 and 5 take the width and height.
                    fields[0].Text = "MP4 480x270";
                    ((NumericUpDown)fields[4]).Value = 480;
                    ((NumericUpDown)fields[5]).Value = 270;
                    Press(f, "Save");
                });
                Ui.Click(main, "editPresetButton");
                Assert.Equal("MP4 640x360", shownName);
                // Save selects the new preset and writes it into the presets file.
                Assert.Equal("MP4 480x270", Selected(main));
                Assert.Contains("MP4 480x270", File.ReadAllText(Ui.RoamingDir + "1834Presets.xml"));
                main.Close();

                main = Ui.ShowMain();
                Ui.Get<ComboBox>(main, "categoryBox").SelectedIndex = 1;
                // In a new window the saved preset sits at index 2 of category 1.
                Ui.Get<ComboBox>(main, "presetComboBox").SelectedIndex = 2;
                Assert.Equal("MP4 480x270", Selected(main));
                Media.AnswerFileDialog(video);
                Ui.Click(main, "IDB_ADDFILE");
                Media.Convert(main);
                string output = ((ConversionItem)Ui.Get<ListView>(main, "fileListView").Items[0].Tag).OutFileName;
                // The conversion uses the saved 480x270 size.
                Assert.Equal("480,270", Media.Probe(output, "-select_streams v -show_entries stream=width,height"));
                main.Close();
            });
        }

        static void Options(Main main, Action<Control[]> change, string button)
        {
            Ui.When(f => f is OptionsForm, f => { change(Fields(f)); Press(f, button); });
            Ui.Click(main, "optionsButton");
        }

        static void AssertLook(Main main, string[] categories, BorderStyle border)
        {
            Assert.Equal(categories, Ui.Get<ComboBox>(main, "categoryBox").Items.Cast<string>());
            Assert.Equal(border, Ui.Get<ListView>(main, "fileListView").BorderStyle);
            Assert.Equal(border, Ui.Get<TextBox>(main, "folderTextBox").BorderStyle);
        }

        [Fact]
        public void OptionsChangeLanguageThemeAndShutdownAtOnceAndAfterARestart()
        {
            Ui.Fresh();
            Ui.Run(() =>
            {
                Main main = Ui.ShowMain();
                AssertLook(main, new[] { "Audio", "Video" }, BorderStyle.Fixed3D);
                // Cancel discards the language, theme and shutdown changes. The look stays the
                // same and no ConvertShutdown value is written.
                Options(main, f => { ((ComboBox)f[0]).SelectedIndex = 1; ((ComboBox)f[1]).SelectedItem = "Flat"; ((CheckBox)f[2]).Checked = true; }, "Cancel");
                AssertLook(main, new[] { "Audio", "Video" }, BorderStyle.Fixed3D);
                Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\Software\FreeVideoToApp", OptionsForm.ConvertShutdown_PN, null));

                string message = null;
                Media.AnswerMessageBox(m => message = m);
                // Field 4 is pressed, its message box is answered, and the text is kept for
                // comparison.
                Options(main, f => { ((Button)f[4]).PerformClick(); }, "Cancel");
                Assert.Equal("There is no update server, so no update was looked for.", message);

                // OK applies at once: Russian category names, no borders on the list and the box,
                // and ConvertShutdown stored as 1.
                Options(main, f => { ((ComboBox)f[0]).SelectedIndex = 1; ((ComboBox)f[1]).SelectedItem = "Flat"; ((CheckBox)f[2]).Checked = true; }, "OK");
                AssertLook(main, new[] { "Аудио", "Видео" }, BorderStyle.None);
                Assert.Equal(1, Registry.GetValue(@"HKEY_CURRENT_USER\Software\FreeVideoToApp", OptionsForm.ConvertShutdown_PN, null));
                main.Close();

                main = Ui.ShowMain();
                // A new window keeps the language and theme chosen before.
                AssertLook(main, new[] { "Аудио", "Видео" }, BorderStyle.None);
                main.Close();
            });
            Ui.Fresh();
        }
    }
}
