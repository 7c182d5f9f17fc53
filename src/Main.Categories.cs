/*
 * Finishes a background conversion run and keeps the category and preset pickers filled.
 * OnConversionCompleted counts the non-null error entries from the converter and uses that count
 * to pick the finish sound, log text and extender notifications. It then ends in one of three
 * ways: a system shutdown, a result line in the progress form, or closing through StartCloseTimer.
 * InitCategories fills categoryBox, hooks OnCategoryChanged and calls ReloadCategories to restore
 * a selection. FillPresets lists only the presets of one category, and category names appear as
 * localized text wherever a resource string exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using Platform.Interop;

namespace FreeVideoToApp
{
    public sealed partial class Main: DvsMain
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnConversionCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (Log.IsTraceEnabled)
                Log.Trace(Loader.GetString(1004));
            progressDialog.RemoveLastProcessString();
            Text = GetAppTitleWithVersion();

            if (IsConversionCancelled(e)) {
                CreateProgressForm().HideAndClear();
                showOfferScreen = false;
                return;
            }
            showOfferScreen = true;

            // Only non-null entries count as errors. For example, ErrorInfos holding null, an
            // entry and null gives errorCount 1.
            int errorCount = 0;
            foreach (BasicErrorInfo errorInfo in CreateConverter().ErrorInfos) {
                if (errorInfo != null)
                    errorCount++;
            }

            StringBuilder log = new StringBuilder();
            Functions.FinishSound sound;
            // errorCount cannot go below zero, so this branch is the zero-error case.
            if (errorCount <= 0) {
                sound = Functions.FinishSound.Success;
                log.Append(GetSuccessLogText());
                if (Log.IsInfoEnabled)
                    Log.Info(log.ToString());
            }
            else {
                sound = Functions.FinishSound.Stopped;
                log.AppendFormat(Loader.GetString(1050), errorCount.ToString(), GetErrorLogText());
                if (Log.IsErrorEnabled)
                    Log.Error(log.ToString());
            }
            Functions.PlayFinishSound(sound);

            if (Log.IsTraceEnabled)
                Log.Trace(Loader.GetString(1142));
            // The extender receives the selected preset's video size packed into a Point as
            // (width, height).
            appExtender.DoAction(Defs.ACT.OnAllItemsComplete.ToString(), null, new Point(GetSelectedPreset().VideoWidth, GetSelectedPreset().VideoHeight), null);
            if (Log.IsTraceEnabled)
                Log.Trace(Loader.GetString(1232));
            // PostConvert receives this form, the output folder and the error count, so it can
            // react to a partial failure.
            appExtender.DoAction(Defs.ACT.PostConvert.ToString(), this, GetOutputFolder(), errorCount);

            // When the stored shutdown option equals 1, the result lines are never shown. The
            // close timer is started with a limit of 50 right after the shutdown request.
            if (optionsProps.Get(OptionsForm.ConvertShutdown_PN, 0) == 1) {
                CreateProgressForm().HideAndClear();
                if (Log.IsTraceEnabled)
                    Log.Trace(Loader.GetString(1308));
                Functions.Shutdown(false, true);
                StartCloseTimer(50);
                return;
            }

            if (errorCount == 0) {
                CreateProgressForm().AddProcessString(new ProcessingString(ProcessingString.StringKind.Success));
            }
            else if (errorCount >= fileListView.Items.Count) {
                CreateProgressForm().AddProcessString(GetAllFailedText(), FormProgress.CommonIcons.Error, CreateProgressForm().GetColor(ProgressColorKind.Error));
            }
            else {
                CreateProgressForm().AddProcessString(GetSomeFailedText(), FormProgress.CommonIcons.Info, CreateProgressForm().GetColor(ProgressColorKind.Current));
            }
            CreateProgressForm().DisplayMode = ProgressDisplayMode.Completed;

            // This runs after the Completed display mode is set, so the progress form is hidden
            // and closing starts with a zero limit.
            if (closeOnComplete) {
                CreateProgressForm().HideAndClear();
                if (Log.IsTraceEnabled)
                    Log.Trace(Loader.GetString(1366));
                StartCloseTimer(0);
            }
            if (Log.IsTraceEnabled)
                Log.Trace(Loader.GetString(1418));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void StartCloseTimer(int limit) {
            // Re-invokes itself on the UI thread when called from the worker side, so the counters
            // and timer are always set on that thread.
            if (InvokeRequired) {
                Invoke(new VoidIntDelegate(StartCloseTimer), new object[] { limit });
                return;
            }
            elapsedTicks = 0;
            tickLimit = limit;
            closeTimer.Enabled = true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ReloadCategories() {
            // The selection is read before Clear, because clearing the items drops SelectedIndex
            // to -1.
            int index = categoryBox.SelectedIndex;
            categoryBox.Items.Clear();
            foreach (string category in presets.Categories) {
                string text = stringResources.GetString(category);
                categoryBox.Items.Add(string.IsNullOrEmpty(text) ? category : text);
            }
            // With no prior selection, as on first load, the stored LastCategoryIndex_PN is used.
            // Its fallback is the current SelectedIndex, which is -1 after Clear.
            if (index == -1)
                index = configProps.Get<int>(LastCategoryIndex_PN, categoryBox.SelectedIndex);
            // An out-of-range or -1 index selects the default category. If that name is not in the
            // box, IndexOfCategory returns -1 and nothing is selected.
            if (index < categoryBox.Items.Count && index != -1)
                categoryBox.SelectedIndex = index;
            else
                categoryBox.SelectedIndex = IndexOfCategory(presets.DefaultCategory);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void FillPresets(int categoryIndex) {
            // An index past the end falls back to category 0. An index of -1 leaves the preset
            // list untouched.
            if (categoryIndex >= presets.Categories.Count)
                categoryIndex = 0;
            if (categoryIndex == -1)
                return;

            // The previous preset is kept by position, not by identity. After a category switch
            // the same index is reused whenever it fits the new list.
            int selectedIndex = presetComboBox.SelectedIndex;
            IList<Preset> allPresets = presets.Presets;
            List<Preset> categoryPresets = new List<Preset>();
            string category = presets.Categories[categoryIndex];
            foreach (Preset preset in allPresets) {
                if (preset.Category == category)
                    categoryPresets.Add(preset);
            }
            presetComboBox.SetItems(GuiLib.CreateCustomItemsList(categoryPresets));

            if (selectedIndex < presetComboBox.Items.Count && selectedIndex != -1) {
                presetComboBox.SelectedIndex = selectedIndex;
            }
            else if (presetComboBox.Items.Count > 0) {
                // Without a usable old index, LastPresetIndex_PN is used if it is in range,
                // otherwise the first item. An empty list gets no selection.
                int lastIndex = configProps.Get<int>(LastPresetIndex_PN, 0);
                if (lastIndex != -1 && lastIndex < presetComboBox.Items.Count)
                    presetComboBox.SelectedIndex = lastIndex;
                else
                    presetComboBox.SelectedIndex = 0;
            }
            presetComboBox.Refresh();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private int IndexOfCategory(string category) {
            // Applies the same localized-text mapping as the fill loops, so raw category names
            // match the displayed items.
            string text = stringResources.GetString(category);
            if (!string.IsNullOrEmpty(text))
                category = text;
            return categoryBox.Items.IndexOf(category);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void SetupButtons() {
            // Any failure while loading the embedded images is swallowed, which leaves the buttons
            // without images.
            try {
                moveUpButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Loader.GetString(1464)));
                moveDownButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Loader.GetString(1530)));
                IDB_OUTPUTPATH.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Loader.GetString(1600)));
                editPresetButton.Image = new Bitmap(typeof(Main).Assembly.GetManifestResourceStream(Loader.GetString(1698)));
            } catch {
            }

            // The tag editing button stays visible only when the property holds a true value.
            if (!FormattingFunctions.IsTrueValue(propman[App_TagsEditingEnabled_EN]))
                editTagsButton.Visible = false;

            addFileDialog.Filter = GetInputFileFilter();
            // An empty filter from GetInputFileFilter falls back to the all-video-formats filter.
            if (string.IsNullOrEmpty(addFileDialog.Filter))
                addFileDialog.Filter = VideoDefs.AllVideoFormatsFileDialogFilter;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void InitCategories() {
            // visualStylesDisabled is true when the native IsThemeActive call returns 0.
            visualStylesDisabled = NativeMethods.IsThemeActive() == 0;
            categoryBox.Items.Clear();
            foreach (string category in presets.Categories) {
                string text = stringResources.GetString(category);
                categoryBox.Items.Add(string.IsNullOrEmpty(text) ? category : text);
            }
            // The handler is attached after the first fill, so the selection that ReloadCategories
            // then sets is what reaches OnCategoryChanged.
            categoryBox.SelectedIndexChanged += new EventHandler(OnCategoryChanged);
            ReloadCategories();
        }
    }

}
