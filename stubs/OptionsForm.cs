// Stand-in for the maker's options dialog of DVDVideoSoft.DialogForms (no registry serves it):
// language, theme, shutdown and iTunes playlist options, stored in the props it is shown with.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;

namespace DVDVideoSoft.AppFx
{
    public class OptionsForm : LocalizableForm
    {
        public const string ConvertShutdown_PN = "ConvertShutdown";
        public const string SaveiTunesPlaylist_PN = "SaveiTunesPlaylist";
        public const string ITunesInstalled_PN = "ITunesInstalled";

        readonly Form owner;
        readonly ComboBox languageBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly ComboBox themeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly CheckBox shutdownBox = new CheckBox { Text = "Shut down the computer when the conversion is done", AutoSize = true };
        readonly CheckBox playlistBox = new CheckBox { Text = "Add the converted files to an iTunes playlist", AutoSize = true };
        readonly Label versionLabel = new Label { AutoSize = true };
        string[] cultures = new string[0];

        public event Action<string> CultureChanged;
        public event Action<string> AppThemeChanged;
        public event EventHandler<EventArgs> CheckUpdatesClicked;

        public OptionsForm(Form owner)
        {
            this.owner = owner;
            TableLayoutPanel table = DialogLayout.Create(this, "Options", 420);
            DialogLayout.AddRow(table, "Language:", languageBox);
            DialogLayout.AddRow(table, "Theme:", themeBox);
            DialogLayout.AddRow(table, "", shutdownBox);
            DialogLayout.AddRow(table, "", playlistBox);
            var updates = DialogLayout.AddRow(table, "Updates:", new Button { Text = "Check for updates" });
            DialogLayout.AddRow(table, "Version:", versionLabel);
            DialogLayout.AddButtons(this, table, "OK", "Cancel");
            updates.Click += (s, e) => CheckUpdatesClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the options held in the props; on OK stores the choices there and tells what changed.</summary>
        public DialogResult ShowModal(PropsProvider props)
        {
            cultures = LocalizationManager.GetAvailableCultures();
            languageBox.Items.Clear();
            languageBox.Items.AddRange(cultures.Select(c => (object)CultureInfo.GetCultureInfo(c).NativeName).ToArray());
            object current = props.Get(Defs.PN.CurrentCulture.ToString());
            string culture = current is CultureInfo ? ((CultureInfo)current).TwoLetterISOLanguageName : (current as string ?? "en");
            languageBox.SelectedIndex = Math.Max(0, Array.IndexOf(cultures, culture.Split('-')[0]));

            string[] themes = props.Get(Defs.PN.AvailableThemes.ToString()) as string[] ?? new string[0];
            string theme = props.GetString(Defs.PN.CurrentTheme.ToString()) ?? "";
            themeBox.Items.Clear();
            themeBox.Items.AddRange(themes);
            themeBox.SelectedIndex = Array.IndexOf(themes, theme);

            shutdownBox.Checked = props.Get(ConvertShutdown_PN, 0) == 1;
            playlistBox.Enabled = props.Get(ITunesInstalled_PN, false);
            playlistBox.Checked = playlistBox.Enabled && props.Get(SaveiTunesPlaylist_PN, 0) == 1;
            versionLabel.Text = props.GetString(Defs.PN.VersionStr.ToString());

            DialogResult result = ShowDialog(owner);
            if (result != DialogResult.OK)
                return result;
            props.Set(ConvertShutdown_PN, shutdownBox.Checked ? 1 : 0);
            props.Set(SaveiTunesPlaylist_PN, playlistBox.Checked ? 1 : 0);
            string newCulture = cultures[Math.Max(0, languageBox.SelectedIndex)];
            props.Set(Defs.PN.CurrentCulture.ToString(), newCulture);
            if (newCulture != culture)
                CultureChanged?.Invoke(newCulture);
            if (themeBox.SelectedItem != null && (string)themeBox.SelectedItem != theme)
            {
                props.Set(Defs.PN.CurrentTheme.ToString(), (string)themeBox.SelectedItem);
                AppThemeChanged?.Invoke((string)themeBox.SelectedItem);
            }
            return result;
        }
    }
}
