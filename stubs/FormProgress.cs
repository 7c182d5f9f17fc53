// Stand-in for the maker's progress window of DVDVideoSoft.Controls (no registry serves it): a
// modal window with the lines of the work done, the item and total progress bars and a Stop button.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.Controls
{
    public enum ProgressColorKind { Current, Error, Success, Info }

    public enum ProgressDisplayMode { ProgressSimple, ProgressDetailed, Completed }

    /// <summary>One line of the progress window.</summary>
    public class ProcessingString
    {
        public enum StringKind { InProgress, Success }

        public ProcessingString(string text, Color color)
        {
            Text = text;
            Color = color;
        }

        public ProcessingString(StringKind kind)
        {
            Text = kind == StringKind.Success ? CommonData.ConversionCompleteSuccessful : CommonData.ConversionProgress;
            Color = kind == StringKind.Success ? Color.Green : SystemColors.GrayText;
            if (kind == StringKind.Success)
                Icon = FormProgress.CommonIcons.Success;
        }

        public ProcessingString(string text, FormProgress.CommonIcons icon, Color color) : this(text, color)
        {
            Icon = icon;
        }

        public string Text { get; private set; }
        public Color Color { get; private set; }
        public FormProgress.CommonIcons Icon { get; private set; }

        public override string ToString() { return Text; }
    }

    public class FormProgress : LocalizableForm
    {
        public delegate void StopProgressHandler();

        public enum CommonIcons { None, Error, Info, Success }

        readonly StopProgressHandler stopHandler;
        readonly Form owner;
        readonly ListBox lines = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false };
        readonly ProgressBar itemBar = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
        readonly ProgressBar totalBar = new ProgressBar { Dock = DockStyle.Top, Height = 18 };
        readonly Button stopButton = new Button { Text = "Stop", Width = 90 };
        readonly Button openButton = new Button { Text = "Open folder", Width = 90, Enabled = false };
        ProgressDisplayMode displayMode;
        string captionBase = "", folder;

        public FormProgress(StopProgressHandler stopHandler, Form owner)
        {
            this.stopHandler = stopHandler;
            this.owner = owner;
            Text = CommonData.ConversionProgress;
            ClientSize = new Size(460, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            lines.DrawItem += OnDrawLine;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(stopButton);
            buttons.Controls.Add(openButton);
            Controls.Add(lines);
            Controls.Add(totalBar);
            Controls.Add(itemBar);
            Controls.Add(buttons);
            stopButton.Click += OnStopClick;
            openButton.Click += (s, e) => FileUtils.OpenDirectory(folder);
        }

        public bool ShowProgressInCaption { get; set; }

        public ProgressDisplayMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                totalBar.Visible = value != ProgressDisplayMode.ProgressSimple;
                bool completed = value == ProgressDisplayMode.Completed;
                if (completed)
                    itemBar.Value = totalBar.Value = 100;
                stopButton.Text = completed ? "Close" : "Stop";
                openButton.Enabled = completed;
            }
        }

        public void SetCaptionBase(string caption, bool updateNow)
        {
            captionBase = caption;
            if (updateNow)
                Text = captionBase;
        }

        /// <summary>Shows the window modally until the work is done and the user closes it, or it is hidden.</summary>
        public void ShowProgressForm(string folder)
        {
            this.folder = folder;
            if (displayMode == ProgressDisplayMode.Completed)
                DisplayMode = ProgressDisplayMode.ProgressSimple;
            ShowDialog(owner);
        }

        public void HideAndClear()
        {
            lines.Items.Clear();
            if (Modal)
                DialogResult = DialogResult.Cancel;
            else
                Hide();
        }

        public Color GetColor(ProgressColorKind kind)
        {
            switch (kind)
            {
                case ProgressColorKind.Error: return Color.Red;
                case ProgressColorKind.Success: return Color.Green;
                case ProgressColorKind.Info: return Color.RoyalBlue;
                default: return SystemColors.WindowText;
            }
        }

        public void AddProcessString(ProcessingString line)
        {
            lines.Items.Add(line);
            lines.TopIndex = lines.Items.Count - 1;
        }

        public void AddProcessString(string text, CommonIcons icon, Color color)
        {
            AddProcessString(new ProcessingString(text, icon, color));
        }

        public void RemoveLastProcessString()
        {
            if (lines.Items.Count > 0)
                lines.Items.RemoveAt(lines.Items.Count - 1);
        }

        /// <summary>Safe to call from a worker thread.</summary>
        public void SetProgress(int value)
        {
            SetBar(itemBar, value);
        }

        /// <summary>Safe to call from a worker thread.</summary>
        public void SetTotalProgress(int value)
        {
            SetBar(totalBar, value);
            if (ShowProgressInCaption)
                SetCaption(value + "% - " + captionBase);
        }

        void SetBar(ProgressBar bar, int value)
        {
            if (bar.InvokeRequired)
                bar.BeginInvoke(new Action<ProgressBar, int>(SetBar), bar, value);
            else
                bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
        }

        void SetCaption(string text)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<string>(SetCaption), text);
            else
                Text = text;
        }

        void OnStopClick(object sender, EventArgs e)
        {
            if (displayMode == ProgressDisplayMode.Completed)
                HideAndClear();
            else
                stopHandler();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window while the work goes on stops it, as the Stop button does.
            if (e.CloseReason == CloseReason.UserClosing && displayMode != ProgressDisplayMode.Completed && lines.Items.Count > 0)
            {
                e.Cancel = true;
                stopHandler();
            }
            base.OnFormClosing(e);
        }

        void OnDrawLine(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= lines.Items.Count)
                return;
            var line = (ProcessingString)lines.Items[e.Index];
            int x = e.Bounds.Left + 2;
            Icon icon = line.Icon == CommonIcons.Error ? SystemIcons.Error : line.Icon == CommonIcons.Info ? SystemIcons.Information
                      : line.Icon == CommonIcons.Success ? SystemIcons.Asterisk : null;
            if (icon != null)
                e.Graphics.DrawIcon(icon, new Rectangle(x, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height));
            x += e.Bounds.Height + 2;
            TextRenderer.DrawText(e.Graphics, line.Text, e.Font, new Point(x, e.Bounds.Top), line.Color);
        }
    }
}
