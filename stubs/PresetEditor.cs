// Stand-in for the maker's DVDVideoSoft.PresetEditor library (no registry serves it): a small form
// that edits a copy of a preset and adds it to, or replaces it in, the preset collection.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.DialogForms;

namespace DVDVideoSoft.PresetEditor
{
    public interface IPresetEditor
    {
        string SupportedFormatsKey { get; }
        string SupportedCodecsKey { get; }
        string VideoExtensionsKey { get; }
        string AppExtenderKey { get; }
        PresetCollection Presets { get; }
        void AdjustForm(SizeF baseSize);
        void SetIcon(Icon icon);
        void FillPresetCollection(PresetCollection presets);
        bool ShowModal(IWin32Window owner, PropsProvider props, Preset preset, out Preset newPreset);
    }

    public class PresetEditorForm : LocalizableForm, IPresetEditor
    {
        static readonly string[] AudioExtensions = { "mp3", "m4a", "ogg", "wav", "flac", "wma" };
        readonly TextBox nameBox = new TextBox();
        readonly TextBox descriptionBox = new TextBox();
        readonly ComboBox categoryBox = new ComboBox();
        readonly ComboBox extensionBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly NumericUpDown widthBox = new NumericUpDown { Maximum = 7680 };
        readonly NumericUpDown heightBox = new NumericUpDown { Maximum = 4320 };

        public PresetEditorForm()
        {
            TableLayoutPanel table = DialogLayout.Create(this, "Preset editor", 380);
            DialogLayout.AddRow(table, "Name:", nameBox);
            DialogLayout.AddRow(table, "Description:", descriptionBox);
            DialogLayout.AddRow(table, "Category:", categoryBox);
            DialogLayout.AddRow(table, "Format:", extensionBox);
            DialogLayout.AddRow(table, "Width:", widthBox);
            DialogLayout.AddRow(table, "Height:", heightBox);
            DialogLayout.AddButtons(this, table, "Save", "Cancel");
        }

        public string SupportedFormatsKey { get { return "SupportedFormats"; } }
        public string SupportedCodecsKey { get { return "SupportedCodecs"; } }
        public string VideoExtensionsKey { get { return "VideoExtensions"; } }
        public string AppExtenderKey { get { return "AppExtender"; } }

        /// <summary>The collection being edited; it holds the saved preset after ShowModal returns true.</summary>
        public PresetCollection Presets { get; private set; }

        public void AdjustForm(SizeF baseSize) { FormHelper.AdjustForm(this, baseSize); }

        public void SetIcon(Icon icon) { Icon = icon; }

        public void FillPresetCollection(PresetCollection presets) { Presets = presets.Clone(); }

        public bool ShowModal(IWin32Window owner, PropsProvider props, Preset preset, out Preset newPreset)
        {
            newPreset = null;
            Preset edited = preset.Clone();
            nameBox.Text = edited.Name;
            descriptionBox.Text = edited.Description;
            categoryBox.Items.Clear();
            categoryBox.Items.AddRange(Presets.Categories.ToArray());
            categoryBox.Text = edited.Category;
            string[] videoExtensions = props.Get(VideoExtensionsKey) as string[] ?? new string[0];
            extensionBox.Items.Clear();
            extensionBox.Items.AddRange(AudioExtensions.Concat(videoExtensions).Append(edited.Extension).Where(e => e != "").Distinct().ToArray());
            extensionBox.SelectedItem = edited.Extension;
            widthBox.Value = Math.Min(widthBox.Maximum, edited.VideoWidth);
            heightBox.Value = Math.Min(heightBox.Maximum, edited.VideoHeight);
            if (ShowDialog(owner) != DialogResult.OK || nameBox.Text.Trim() == "" || extensionBox.SelectedItem == null)
                return false;

            edited.Name = nameBox.Text.Trim();
            edited.Description = descriptionBox.Text;
            edited.Category = categoryBox.Text.Trim() == "" ? Presets.DefaultCategory : categoryBox.Text.Trim();
            edited.Extension = (string)extensionBox.SelectedItem;
            edited.VideoWidth = (int)widthBox.Value;
            edited.VideoHeight = (int)heightBox.Value;
            // A preset saved under its own name replaces it; under a new name it is added.
            int index = Presets.Presets.FindIndex(p => p.Name == edited.Name && p.Category == edited.Category);
            if (index >= 0)
                Presets.Presets[index] = edited;
            else
                Presets.Presets.Add(edited);
            newPreset = edited;
            return true;
        }
    }
}
