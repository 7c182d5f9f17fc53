/*
 * Turns the files in the list view into conversion jobs and starts them. AddFileToList probes each
 * new file for its duration, first video track, audio tracks and tags, and stores a ConversionItem
 * in the list row's Tag. BuildConversionItems reads those tags back, either for the selected rows
 * or for all rows, and GenOutFileName gives each one an output path in the output folder that does
 * not clash. ConvertItems then decides whether iTunes direct conversion applies, opens the
 * progress form and hands the items and the selected preset to the converter. Smaller helpers
 * resolve the selected preset and its extension, select a preset across categories, and handle the
 * output folder buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using static DVDVideoSoft.AppFxApi.Defs;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        private void ConvertItems(IList<ConversionItem> items)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Begin conversion....");
            }

            // The lower-cased preset extension is compared with the MP3 extension, and later with
            // "m4a"; only these two outputs qualify for iTunes direct conversion.
            bool toMp3
                 = GetSelectedPreset().Extension.ToLower() == AudioFormat.GetFormatExt(AudioFormat.ID.MP3);

            // Direct conversion needs four things: iTunes is present, the option value is exactly
            // 1, the config flag is true, and the output is MP3 or M4A. An exception in either
            // probe leaves its flag false, which turns the feature off rather than stopping the
            // conversion.
            bool enableITunesDirectConvert = false;
            try
            {
                enableITunesDirectConvert = IsITunesAvailable()
                                            && optionsProps.GetInt(OptionsForm.SaveiTunesPlaylist_PN) == 1;
            }
            catch
            {
            }

            bool configAllows = false;
            try
            {
                configAllows = FormattingFunctions.IsTrueValue(propman[iTunesPlaylistEnabled_PN]);
            }
            catch
            {
            }

            enableITunesDirectConvert &= configAllows;
            enableITunesDirectConvert &= (toMp3 || GetSelectedPreset().Extension.ToLower() == "m4a");

            // The progress form is created and both bars are set to 1 before the converter starts
            // reporting.
            progressDialog = CreateProgressForm();
            progressDialog.SetProgress(1);
            progressDialog.SetTotalProgress(1);

            Preset p = GetSelectedPreset();
            if (Log.IsInfoEnabled)
            {
                Log.Info(string.Format("Preset: name == '{0}', desc == '{1}'", p.Name, p.Description));
            }
            CreateConverter().Convert(items, p, enableITunesDirectConvert);
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Conversion complete.");
            }
        }

        private Preset GetSelectedPreset()
        {
            // Returns null when nothing is selected, or when the selected row's Object is not a
            // Preset.
            return presetComboBox.SelectedItem == null
                       ? null
                       : (presetComboBox.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset;
        }

        private ConversionItem ApplyOutputFileName(ConversionItem itm)
        {
            // The name template gets only the input's file name, without its folder. The result is
            // made safe and placed in the current output folder, so every output lands in the same
            // directory.
            itm.OutFileName = Path.Combine(GetOutputFolder(), FileUtils.MakeSafeName(CreateNameFormatForm().MakeName(Path.GetFileName(itm.FileName), true)));
            return itm;
        }

        private ConversionItem GenOutFileName(int i, string Ext, bool bConvertSelected, List<string> addedNames)
        {
            ConversionItem itm;

            if (bConvertSelected)
            {
                itm = (ConversionItem)fileListView.SelectedItems[i].Tag;
            }
            else
            {
                itm = (ConversionItem)fileListView.Items[i].Tag;
            }

            ApplyOutputFileName(itm);

            // The extension is forced to the preset's extension before any existence check, so a
            // name template cannot change the output format and the check sees the real name.
            if (Path.GetExtension(itm.OutFileName).ToLower() != Ext.ToLower())
            {
                itm.OutFileName = Path.ChangeExtension(itm.OutFileName, Ext);
            }

            // An existing file on disk gets an index appended. This covers clashes with earlier
            // runs but not with names handed out in the current batch, which do not exist yet.
            if (File.Exists(itm.OutFileName))
            {
                itm.OutFileName = FileUtils.AppendIndexToFileName(itm.OutFileName);
            }

            string destName = Path.GetFileNameWithoutExtension(itm.OutFileName);
            // addedNames holds the base names already assigned in this batch. For example, two
            // inputs both named clip.avi from different folders both map to clip.mp3; the second
            // finds "clip" in addedNames and gets an indexed name.
            if (addedNames.Contains(destName))
            {
                // The path is rebuilt from directory, indexed base name and extension, using a
                // backslash as the separator.
                itm.OutFileName = Path.GetDirectoryName(itm.OutFileName) + @"\"
                                  + FileUtils.AppendIndexToFileName(destName) + Path.GetExtension(itm.OutFileName);
            }

            return itm;
        }

        private void UpdateSelectedTags(IList<ConversionItem> items)
        {
            for (int i = 0; i < fileListView.SelectedItems.Count; i++)
            {
                // Pairs items by position, so items must be in the same order as SelectedItems,
                // with at least as many entries.
                fileListView.SelectedItems[i].Tag = items[i];
            }
        }

        private IList<ConversionItem> BuildConversionItems(bool bConvertSelected)
        {
            List<ConversionItem> itm = new List<ConversionItem>();
            Preset currPreset = GetSelectedPreset();

            // Each name is added after its item is generated, so each item is checked only against
            // the items before it. itm[i] is always the item just added, because the list grows by
            // one per pass.
            List<string> addedNames = new List<string>();
            // Generate output file names
            if (bConvertSelected)
            {
                for (int i = 0; i < fileListView.SelectedItems.Count; i++)
                {
                    itm.Add(GenOutFileName(i, currPreset.Extension, bConvertSelected, addedNames));
                    addedNames.Add(Path.GetFileNameWithoutExtension(itm[i].OutFileName));
                }
            }
            else
            {
                for (int i = 0; i < fileListView.Items.Count; i++)
                {
                    itm.Add(GenOutFileName(i, currPreset.Extension, bConvertSelected, addedNames));
                    addedNames.Add(Path.GetFileNameWithoutExtension(itm[i].OutFileName));
                }
            }
            return itm;
        }

        public void AddFileToList(string fileName)
        {
            foreach (ListViewItem item in fileListView.Items)
            {
                // The comparison ignores case, so C:\A.avi and c:\a.AVI count as the same file. A
                // duplicate throws before the converter opens anything.
                if (string.Compare(item.Text, fileName, true) == 0)
                {
                    throw new FileAdditionException("", FileAdditionException.ErrorTypeEnum.AlreadyExist);
                }
            }

            CreateConverter().Open(fileName);

            double dur = avConverter.Duration;

            ConversionInfo conversionOptions = new ConversionInfo();

            // If the track index, duration or frame rate cannot be read, the failure is logged and
            // the ConversionInfo defaults are kept, so the file is still added.
            try
            {
                conversionOptions.SelectedVideoTrackId = CreateConverter().FirstVideoTrackIndex;
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Can't retrieve FirstVideoTrackIndex property: " + ex.Message);
                }
            }

            try
            {
                conversionOptions.Duration = CreateConverter().Duration;
                conversionOptions.OriginalFrameRate = CreateConverter().OriginalFrameRate;
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Can't retrieve Duration, OriginalFrameRate property: " + ex.Message);
                }
            }

            // A duration of -1 shows the unknown-duration text. Otherwise the seconds become ticks
            // and the first 8 characters of the TimeSpan text are kept. For example, 75.5 s gives
            // "00:01:15.5000000", which is shown as "00:01:15".
            string durationText = dur == -1 ? Resources.NestedIds.Str_UnknownDuration : new TimeSpan((long)(dur * TimeSpan.TicksPerSecond)).ToString().Substring(0, 8);

            // Create converted file item
            ListViewItem listItem = fileListView.Items.Add(fileName);
            listItem.SubItems.Add(durationText);

            // The name format form is given the current preset's extension, or "" when no preset
            // is selected.
            CreateNameFormatForm().Extension = GetPresetExtension();

            TrackSet ts = CreateConverter().GetAudioTracks() as TrackSet;

            // The audio track set is taken before Close, and only the returned set is used
            // afterwards.
            CreateConverter().Close();

            // When the file has audio tracks, the first selection slot points to track 0.
            // Otherwise UpdateTrackSelectors receives the selection array.
            if (ts.Tracks.Count > 0)
            {
                conversionOptions.SelectedAudioTrackIds[0] = 0;
            }
            else
            {
                UpdateTrackSelectors(conversionOptions.SelectedAudioTrackIds);
            }

            try
            {
                BasicInfo info = null;
                // Tags are read only when a tags writer exists and the file type is taggable. A
                // read failure is logged and the item keeps empty tags.
                if (CreateTagsWriter() != null && VideoDefs.IsTaggableFormat(fileName))
                {
                    info = (CreateTagsWriter() as IMediaTagsReader).Read(fileName);

                    if (info != null)
                    {
                        conversionOptions.TagAlbum = info.TagAlbum;
                        conversionOptions.TagArtist = info.TagArtist;
                        conversionOptions.TagArtWork = info.TagArtWork;
                        conversionOptions.TagComment = info.TagComment;
                        conversionOptions.TagGenreName = info.TagGenreName;
                        conversionOptions.TagTitle = info.TagTitle;
                        conversionOptions.TagTrack = info.TagTrack;
                        conversionOptions.TagYear = info.TagYear;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Can't retrieve tags from media file" + ex.Message);
                }
            }

            // The Tag holds the full path, the bare file name, the probed options and the audio
            // tracks. BuildConversionItems later reads this object back.
            listItem.Tag = new ConversionItem(fileName,
                                              Path.GetFileName(fileName),
                                              conversionOptions,
                                              ts);
            listItemIndex = listItem.Index;

            if (Log.IsTraceEnabled)
            {
                Log.Trace("File added to the list.");
            }

            // The extender is notified only after the row and its Tag are complete.
            appExtender.DoAction(ACT.AddItem.ToString(), this, null, null);
        }

        private bool IsITunesAvailable()
        {
            // itunesInstalled caches the probe result. It is set to false before the probe, so a
            // throwing probe leaves false cached and is never retried.
            if (null == itunesInstalled)
            {
                itunesInstalled = false;
                try
                {
                    itunesInstalled = iTunesHelper.IsITtunesInstalled;
                }
                catch
                {
                }
            }
            return (bool)itunesInstalled;
        }

        private string GetPresetExtension()
        {
            Preset pr = GetSelectedPreset();
            if (pr != null)
            {
                return pr.Extension;
            }
            return "";
        }

        private ConversionItem GetSingleSelectedItem()
        {
            if (fileListView.SelectedItems.Count == 1)
            {
                return (ConversionItem)fileListView.SelectedItems[0].Tag;
            }
            return null;
        }

        private void SelectPresetInControls(Preset p)
        {
            // If the preset is not in the current combo list, it is looked up in the full preset
            // list. If found there, its category is selected and the combo is searched again. A
            // preset missing from both lists returns without changing the selection.
            int i = presetComboBox.IndexOf(p);

            if (i == -1)
            {
                i = presets.Presets.IndexOf(p);
                if (i == -1)
                {
                    return;
                }
                categoryBox.SelectedIndex = IndexOfCategory(p.Category);
                i = presetComboBox.IndexOf(p);
            }

            presetComboBox.SelectedIndex = i;
        }

        /// <summary>
        /// Event handler - for output folder browse button. Shows 'Browse
        /// for Folder' dialog box and places the selected folder in the Output folder
        /// text box.
        /// </summary>
        /// <param name="sender"> Event sender </param>
        /// <param name="e"> Event parameters </param>
        private void OnBrowseFolderClick(object sender, EventArgs e)
        {
            if (folderBrowser.ShowDialog() == DialogResult.OK)
            {
                folderTextBox.Text = folderBrowser.SelectedPath;
                folderTextBox.Tag = true;
                folderTextBox.Focus();
            }
        }

        /// <summary>
        /// Event handler - for 'Open output folder' button.
        /// </summary>
        /// <param name="sender"> Event sender </param>
        /// <param name="e"> Event parameters </param>
        private void OnOpenOutputFolderClick(object sender, EventArgs e)
        {
            // This is the same folder that ApplyOutputFileName uses for output paths.
            string outDir = GetOutputFolder();

            FileUtils.OpenDirectory(outDir);
        }
    }
}
