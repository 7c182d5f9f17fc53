/*
 * Sets up the main form and supplies the small pieces of text and list handling it needs. The
 * constructor builds the controls and binds an ItemListModel to the form. Load then sets the
 * title, buttons and categories and restores the last output folder. Button states are recomputed
 * at the end of Load and again whenever the form is activated. The remaining methods return fixed
 * names, grey rows whose input file is gone, and build the conversion log texts, where the error
 * text walks the converter's error list and maps each failure back to its file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        private delegate void VoidIntDelegate(int value);

        #region Private fields

        private IAVConverter avConverter;
        private FormProgress progressForm;
        private FormProgress progressDialog;
        private IMediaTagsWriter tagsWriter;
        private IPresetEditor presetEditor;
        private PropsProvider appPropsProvider;
        private PropsProvider tagsPropsProvider;
        private OptionsForm optionsForm;
        private NameFormatForm nameFormatForm;
        private TagsForm tagsForm;
        private IList<ConversionItem> conversionItems;
        private PresetCollection presets;
        private bool presetLoadRetried;
        private int elapsedTicks;
        private int tickLimit;
        /// <summary>
        /// Starts at -1, a value no list row index can take.
        /// </summary>
        private int listItemIndex = -1;
        private bool? itunesInstalled;
        private bool visualStylesDisabled;
        private ItemListModel fileListHelper;
        /// <summary>False lets the user type a name template of their own.</summary>
        private readonly bool fixNameTemplates = false;
        /// <summary>Plays the selected row's file (list menu).</summary>
        private readonly AudioPlayer player = new AudioPlayer();
        /// <summary>Milliseconds the worker waits at 100 percent before the UI update is queued.</summary>
        private readonly int finalProgressDelay = 100;
        /// <summary>Set, the window closes once a conversion has completed.</summary>
        private bool closeOnComplete;
        /// <summary>The program's own strings, such as the category names, in the UI culture.</summary>
        private readonly ResourceManager stringResources = new ResourceManager("FreeVideoToApp.Strings", typeof(Main).Assembly);

        #endregion

        /// <summary>
        /// InitializeComponent runs first because it creates all controls and components; the icon
        /// and the ItemListModel come after, so Init receives a form whose controls already exist.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            Icon = Properties.Resources.FormIcon;
            fileListHelper = new ItemListModel();
            fileListHelper.Init(this);
        }

        /// <summary>
        /// The title, buttons and categories are set before the folder box is filled, and
        /// UpdateButtonStates runs last so it sees the restored folder. A null or empty saved
        /// folder falls back to appPersonalProfileDir, e.g. when LastOutputFolder_PN holds no
        /// value.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            Text = GetAppTitleWithVersion();
            SetupButtons();
            InitCategories();
            string folder = configProps.GetString(LastOutputFolder_PN);
            folderTextBox.Text = string.IsNullOrEmpty(folder) ? appPersonalProfileDir : folder;
            UpdateButtonStates();
        }

        /// <summary>
        /// Recomputes the button states every time the form becomes active again, not only once at
        /// load.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// A fixed bare file name, with no directory part.
        /// </summary>
        private string GetProfileXmlFileName()
        {
            return "Presets.xml";
        }

        /// <summary>
        /// The filter text comes from propman under the key InputFileFilter, not from a literal
        /// here.
        /// </summary>
        private string GetInputFileFilter()
        {
            return propman["InputFileFilter"];
        }

        private Control[] GetCultureSensitiveControls()
        {
            return new Control[] { categoryBox, presetComboBox };
        }

        /// <summary>
        /// Only hands the list to ClearIntList; no selector control is changed here.
        /// </summary>
        private void UpdateTrackSelectors(List<int> selectedTrackIds)
        {
            ClearIntList(selectedTrackIds);
        }

        /// <summary>Rows whose input file is gone are greyed.</summary>
        private void UpdateItemColors(ListView.ListViewItemCollection items)
        {
            // Each row's Text is taken as its input path; rows whose file exists get the list's
            // own ForeColor back, so a row whose file reappears stops being grey.
            foreach (ListViewItem item in items)
            {
                item.ForeColor = FileExists(item.Text) ? fileListView.ForeColor : SystemColors.GrayText;
            }
        }

        /// <summary>
        /// Clears only the combo's items; nothing is added back here.
        /// </summary>
        private void ResetPresetList()
        {
            presetComboBox.Items.Clear();
        }

        private bool IsConversionCancelled(RunWorkerCompletedEventArgs e)
        {
            return IsCancelled(e);
        }

        /// <summary>
        /// The cast expects GetConversionCompleteText to return a string at run time; any other
        /// type throws InvalidCastException.
        /// </summary>
        private string GetSuccessLogText()
        {
            return (string)GetConversionCompleteText();
        }

        /// <summary>One line for each failed file.</summary>
        private string GetErrorLogText()
        {
            // All lines go into one StringBuilder; with three items where only item 1 failed, one
            // line is written: the failed-file text followed by conversionItems[1].FileName.
            StringBuilder text = new StringBuilder();
            foreach (BasicErrorInfo errorInfo in CreateConverter().ErrorInfos)
            {
                // Null entries are skipped, so only failed items produce a line.
                if (errorInfo != null)
                {
                    AppendText(text, GetFileIsFailedText());
                    // Without conversionItems the numeric Index is printed in place of a file
                    // name; when the list is set, Index must lie within it or the lookup throws.
                    text.AppendLine(conversionItems != null ? conversionItems[errorInfo.Index].FileName : errorInfo.Index.ToString());
                }
            }
            return text.ToString();
        }

        private string GetAllFailedText()
        {
            return (string)GetConversionFailedText();
        }

        private string GetSomeFailedText()
        {
            return (string)GetSomeFilesNotProcessedText();
        }
    }
}
