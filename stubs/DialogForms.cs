// Stand-in for the maker's DVDVideoSoft.DialogForms library (no registry serves it): the error
// report, the name format and the tags dialogs, with the members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.DialogForms
{
    /// <summary>Builds the plain two-column dialogs of this library.</summary>
    internal static class DialogLayout
    {
        public static TableLayoutPanel Create(Form form, string title, int width)
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8), Width = width };
            form.Controls.Add(table);
            return table;
        }

        public static T AddRow<T>(TableLayoutPanel table, string label, T control) where T : Control
        {
            control.Width = 240;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }

        public static Button[] AddButtons(Form form, TableLayoutPanel table, params string[] texts)
        {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            table.Controls.Add(panel);
            table.SetColumnSpan(panel, 2);
            var buttons = texts.Select(t => new Button { Text = t }).ToArray();
            panel.Controls.AddRange(buttons);
            if (buttons.Length > 1)
            {
                buttons[0].DialogResult = DialogResult.OK;
                buttons[1].DialogResult = DialogResult.Cancel;
                form.AcceptButton = buttons[0];
                form.CancelButton = buttons[1];
            }
            return buttons;
        }
    }

    /// <summary>Tells why the program could not start. Sending is a plain stand-in: there is no report server.</summary>
    public class ErrorReportForm : Form
    {
        readonly Label status = new Label { AutoSize = true, MaximumSize = new Size(380, 0) };

        public ErrorReportForm(string programName, string message)
        {
            TableLayoutPanel table = DialogLayout.Create(this, programName, 400);
            var text = new Label { AutoSize = true, MaximumSize = new Size(380, 0), Text = programName + " could not start:" + Environment.NewLine + message };
            table.Controls.Add(text);
            table.SetColumnSpan(text, 2);
            table.Controls.Add(status);
            table.SetColumnSpan(status, 2);
            Button[] buttons = DialogLayout.AddButtons(this, table, "Close", "Send report");
            buttons[0].DialogResult = DialogResult.Cancel;
            buttons[1].DialogResult = DialogResult.None;
            CancelButton = buttons[0];
            buttons[1].Click += (s, e) => status.Text = "The report was not sent: there is no report server.";
        }

        public string ProgramPageUrlSubstring { get; set; }

        public DialogResult ShowModal(IWin32Window owner)
        {
            return ShowDialog(owner);
        }
    }

    /// <summary>Chooses the template that names the outputs; the choice is kept under the program's registry key.</summary>
    public class NameFormatForm : LocalizableForm
    {
        public const string NameTemplate_PN = "NameTemplate";
        public static readonly string[] Templates = { "<name>", "<name>_<date>", "<date>_<name>", "<name>_<time>" };

        readonly RegistryHelper registry;
        readonly bool previewExtension;
        readonly ComboBox templateBox;
        readonly Label preview = new Label { AutoSize = true };
        string template;

        public NameFormatForm(bool fixedTemplates, string regKey, bool previewExtension)
        {
            registry = new RegistryHelper(regKey);
            this.previewExtension = previewExtension;
            template = registry.GetValue(NameTemplate_PN) as string ?? Templates[0];
            TableLayoutPanel table = DialogLayout.Create(this, "Output name format", 380);
            templateBox = DialogLayout.AddRow(table, "Template:", new ComboBox { DropDownStyle = fixedTemplates ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown });
            templateBox.Items.AddRange(Templates);
            DialogLayout.AddRow(table, "Example:", preview);
            Button[] buttons = DialogLayout.AddButtons(this, table, "OK", "Cancel");
            buttons[0].Click += (s, e) => Accept();
            buttons[1].Click += (s, e) => Hide();
            templateBox.TextChanged += (s, e) => preview.Text = Apply(templateBox.Text, "video.avi", previewExtension);
        }

        public string Extension { get; set; }

        /// <summary>The output name that the chosen template gives for an input's file name.</summary>
        public string MakeName(string fileName, bool withExtension)
        {
            return Apply(template, fileName, withExtension);
        }

        string Apply(string nameTemplate, string fileName, bool withExtension)
        {
            DateTime now = DateTime.Now;
            string name = nameTemplate.Replace("<name>", System.IO.Path.GetFileNameWithoutExtension(fileName))
                                      .Replace("<date>", now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                                      .Replace("<time>", now.ToString("HH-mm-ss", CultureInfo.InvariantCulture));
            return withExtension && !string.IsNullOrEmpty(Extension) ? name + "." + Extension.TrimStart('.') : name;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                templateBox.Text = template;
        }

        void Accept()
        {
            if (templateBox.Text.Contains("<name>") || templateBox.Text.Contains("<date>") || templateBox.Text.Contains("<time>"))
            {
                template = templateBox.Text;
                registry.SetValueSafe(NameTemplate_PN, template);
            }
            Hide();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window is kept for the next time: closing only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }

    /// <summary>Edits the tags of the given items; values left as shown are not changed.</summary>
    public class TagsForm : LocalizableForm
    {
        static readonly string[] Names = { "Title", "Artist", "Album", "Year", "Track", "Genre", "Comment" };
        readonly ILogWriter log;
        readonly TextBox[] boxes;

        public TagsForm(ILogWriter log)
        {
            this.log = log;
            TableLayoutPanel table = DialogLayout.Create(this, "Tags", 380);
            boxes = Names.Select(n => DialogLayout.AddRow(table, n + ":", new TextBox { Name = n })).ToArray();
            DialogLayout.AddButtons(this, table, "OK", "Cancel");
        }

        static string Get(ConversionInfo info, int field)
        {
            switch (field)
            {
                case 0: return info.TagTitle;
                case 1: return info.TagArtist;
                case 2: return info.TagAlbum;
                case 3: return info.TagYear == 0 ? "" : info.TagYear.ToString(CultureInfo.InvariantCulture);
                case 4: return info.TagTrack == 0 ? "" : info.TagTrack.ToString(CultureInfo.InvariantCulture);
                case 5: return info.TagGenreName;
                default: return info.TagComment;
            }
        }

        static void Set(ConversionInfo info, int field, string value)
        {
            uint number;
            uint.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out number);
            switch (field)
            {
                case 0: info.TagTitle = value; break;
                case 1: info.TagArtist = value; break;
                case 2: info.TagAlbum = value; break;
                case 3: info.TagYear = number; break;
                case 4: info.TagTrack = number; break;
                case 5: info.TagGenreName = value; break;
                default: info.TagComment = value; break;
            }
        }

        /// <summary>Shows the values the items share; on OK each changed value goes into every item.</summary>
        public bool ShowModal(IWin32Window owner, IList<ConversionItem> items)
        {
            List<ConversionInfo> infos = items.Select(i => i.Info as ConversionInfo).Where(i => i != null).ToList();
            if (infos.Count == 0)
                return false;
            string[] shown = new string[boxes.Length];
            for (int f = 0; f < boxes.Length; f++)
            {
                List<string> values = infos.Select(i => Get(i, f) ?? "").Distinct().ToList();
                boxes[f].Text = shown[f] = values.Count == 1 ? values[0] : "";
            }
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            for (int f = 0; f < boxes.Length; f++)
                if (boxes[f].Text != shown[f])
                    foreach (ConversionInfo info in infos)
                        Set(info, f, boxes[f].Text);
            if (log.IsDebugEnabled)
                log.Debug("Tags edited for " + infos.Count + " item(s)");
            return true;
        }
    }
}
