/*
 * Event handlers for the main window's file list: starting a conversion, adding files from an open
 * dialog, removing selected rows, reacting to selection changes, choosing an audio track,
 * refreshing row colours and saving the list to a text file. The handlers share fileListView, the
 * media player, listItemIndex and the conversionItems field. Each list change ends by raising the
 * ItemsChanged action on appExtender. Before a conversion, the OnMainAction action gets the first
 * chance to handle the request itself.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using Platform.Interop;


namespace FreeVideoToApp
{
    public sealed partial class Main: DvsMain
    {
        //
        //  Event handlers
        //

        //     Start conversion of the listed items.
        private void BeginConversion(object sender, EventArgs e)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace(Loader.GetString(3012));
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace(Loader.GetString(3058));
            }

            // The extender receives the selected preset and returns an object. Only a non-null
            // result that unboxes to true stops the handler here; null or false lets conversion go
            // ahead.
            object          objHandled      = appExtender.DoAction(
                                                Defs.ACT.OnMainAction.ToString(),
                                                this,
                                                GetSelectedPreset(),
                                                null);

            if (objHandled != null && (bool) objHandled)
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info(Loader.GetString(3136));
                }

                return;
            }

            // The output folder is created before any item is converted. CreateDirectory does
            // nothing when the folder already exists.
            Directory.CreateDirectory(GetOutputFolder());

            // A first display mode comes from the selection count: three selected rows give the
            // detailed view, one gives the simple view.
            if (fileListView.SelectedItems.Count > 1)
            {
                CreateProgressForm().DisplayMode = ProgressDisplayMode.ProgressDetailed;
            }
            else
            {
                CreateProgressForm().DisplayMode = ProgressDisplayMode.ProgressSimple;
            }

            // The built list stays in the field while this handler runs, and is reset to null once
            // the progress form has been shown.
            conversionItems = BuildConversionItems(false);

            StringBuilder           sbInfo = new              StringBuilder();

            if (Log.IsDebugEnabled)
            {
                Log.Debug(Loader.GetString(3256));
            }

            foreach (ConversionItem ci in conversionItems)
            {
                // One builder is reused, so it is emptied at the start of each pass to make each
                // debug line describe a single item.
                sbInfo.Remove(0, sbInfo.Length);
                sbInfo.AppendFormat(Loader.GetString(3334), ci.OutFileName);

                TrackSet    ts      = ci.TrackSet as TrackSet;

                // The track count is added only when TrackSet really is a TrackSet holding other
                // than one track. Three tracks print the count; one track, a null set or another
                // type prints nothing more.
                if (ts != null && ts.Tracks.Count != 1)
                {
                    sbInfo.AppendFormat(Loader.GetString(3348), ts.Tracks.Count);
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(sbInfo.ToString());
                }
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace(Loader.GetString(3378));
            }

            // The extender sees the finished list before conversion starts.
            appExtender.DoAction(
                Defs.ACT.OnCreateConversionItems.ToString(),
                this,
                conversionItems,
                null);

            // The mode is chosen again from the built list: two or more items give the detailed
            // view, zero or one the simple view.
            CreateProgressForm().DisplayMode = conversionItems.Count > 1
                ? ProgressDisplayMode.ProgressDetailed
                : ProgressDisplayMode.ProgressSimple;

            ConvertItems(conversionItems);
            CreateProgressForm().ShowProgressForm(GetOutputFolder());

            conversionItems = null;
        }

        //     Menu File -> Add
        private void AddFilesFromDialog(object sender, EventArgs e)
        {
            // Multiselect lets FileNames return several paths. RestoreDirectory puts the current
            // directory back after the dialog closes.
            addFileDialog.Multiselect       = true;
            addFileDialog.RestoreDirectory  = true;

            StringBuilder    sbRes           = new StringBuilder();

            if (addFileDialog.ShowDialog() == DialogResult.OK)
            {
                UseWaitCursor = true;
                Refresh();
                Cursor.Current = Cursors.WaitCursor;

                // The list is disabled while rows are added once the total would pass ten. For
                // example, four picks with eight rows already listed make twelve.
                if (addFileDialog.FileNames.Length > 10 ||
                    addFileDialog.FileNames.Length + fileListView.Items.Count > 10)
                {
                    fileListView.Enabled = false;
                }

                for (int i = 0; i < addFileDialog.FileNames.Length; i++)
                {
                    string strFileName = addFileDialog.FileNames[i];

                    // Each file is added on its own, so one failure does not stop the rest;
                    // failure text is gathered in sbRes for a single message afterwards.
                    try
                    {
                        AddFileToList(strFileName);
                    }
                    catch (FileAdditionException fae)
                    {
                        sbRes.AppendFormat(Loader.GetString(3478), Path.GetFileName(strFileName));

                        // A duplicate gets an extra note and is not logged. Every other
                        // FileAdditionException is written to the error log.
                        if (fae.ErrorType == FileAdditionException.ErrorTypeEnum.AlreadyExist)
                        {
                            sbRes.Append(Loader.GetString(3490));
                        }
                        else if (Log.IsErrorEnabled)
                        {
                            Log.Error(string.Concat(Loader.GetString(3538), fae.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        sbRes.AppendFormat(Loader.GetString(3588), Path.GetFileName(strFileName));

                        if (Log.IsErrorEnabled)
                        {
                            Log.Error(string.Concat(Loader.GetString(3600), strFileName,
                                                    Loader.GetString(3634), ex.ToString()));
                        }
                    }
                }
            }

            // The list is re-enabled on every path, including when the dialog was cancelled.
            fileListView.Enabled = true;

            // The last row is selected, focused and scrolled into view, which is the newest file
            // whenever any were added.
            if (fileListView.Items.Count > 0)
            {
                fileListView.SelectedItems.Clear();
                fileListView.Items[fileListView.Items.Count - 1].Selected = true;
                fileListView.Focus();
                fileListView.Items[fileListView.Items.Count - 1].Focused = true;
                fileListView.EnsureVisible(fileListView.Items.Count - 1);
                fileListHelper.Refresh();
            }

            Cursor.Current = Cursors.Default;
            UseWaitCursor = false;

            if (sbRes.Length > 0)
            {
                MessageBox.Show(
                    this,
                    string.Concat(Environment.NewLine, Loader.GetString(3644), sbRes.ToString()),
                    Loader.GetString(3652),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }

            if (Log.IsTraceEnabled)
            {
                Log.Trace(Loader.GetString(3670));
            }

            // ItemsChanged is raised even when the dialog was cancelled and nothing was added.
            appExtender.DoAction(
                Defs.ACT.ItemsChanged.ToString(),
                this,
                null,
                null);
        }

        //     Remember the selected list index.
        private void UpdateSelectionIndex()
        {
            // -1 stands for "no single selection", so both an empty selection and a multiple
            // selection leave it here.
            listItemIndex = -1;

            int iCount = fileListView.Items.Count;

            if (iCount != 0 && fileListView.SelectedItems.Count == 1)
            {
                listItemIndex = fileListView.SelectedItems[0].Index;
            }

            UpdateButtonStates();
        }

        //     Remove selected items from listview.
        private void RemoveSelectedItems(object sender, EventArgs e)
        {
            int iSelected = fileListView.SelectedItems.Count;

            // This return comes before BeginUpdate, so an empty selection never leaves the list
            // frozen without its EndUpdate.
            if (iSelected < 1)
            {
                return;
            }

            fileListView.BeginUpdate();

            // The first selected row's index is kept so a nearby row can be selected once removal
            // is done.
            int iIndex = fileListView.SelectedItems[0].Index;

            // SelectedItems shrinks after each Remove, so index 0 always holds the next row still
            // to go. The loop runs the original selection count.
            for (int i = 0; i < iSelected; i++)
            {
                // When the row being removed is the file open in the player, the Play
                // handler runs before the row goes away.
                if (string.Equals(player.FileName, fileListView.SelectedItems[0].Text))
                {
                    OnPlayClick(playMenuItem, new EventArgs());
                }

                fileListView.SelectedItems[0].Remove();
            }

            // A row that still holds keyboard focus is selected again. Otherwise the selection
            // falls back to the saved index.
            if (fileListView.Focused && fileListView.FocusedItem != null)
            {
                fileListView.FocusedItem.Selected = true;
                fileListView.FocusedItem.EnsureVisible();
            }
            else if (fileListView.Items.Count != 0)
            {
                // The saved index is clamped to the shorter list. With five rows, removing indices
                // 3 and 4 leaves three rows, so 3 becomes 2.
                if (iIndex >= fileListView.Items.Count)
                {
                    iIndex = fileListView.Items.Count - 1;
                }

                fileListView.Items[iIndex].Focused = true;
                fileListView.Items[iIndex].Selected = true;
            }

            fileListView.Focus();
            fileListView.EndUpdate();
            fileListHelper.Refresh();
            // Runs after EndUpdate, so the stored index and button states reflect the list as it
            // now stands.
            UpdateSelectionIndex();

            if (Log.IsTraceEnabled)
            {
                Log.Trace(Loader.GetString(3742));
            }

            appExtender.DoAction(
                Defs.ACT.ItemsChanged.ToString(),
                this,
                null,
                null);
        }

        //     List selection changed - refresh list and stop playback.
        private void OnListSelectionChanged(object sender, EventArgs e)
        {
            // Stop followed by Start restarts the interval from now, so a burst of selection
            // changes lets the timer elapse only after the last one.
            selectionTimer.Stop();
            selectionTimer.Start();

            fileListView.Refresh(false);

            // Any open playback is closed because the selection moved, and the menu icon goes back
            // to Play.
            if (player.IsOpen)
            {
                player.Close();
                playMenuItem.Image = Properties.Resources.Play;
            }
        }

        //     Menu audio track -> select.
        private void OnAudioTrackSelected(object sender, EventArgs e)
        {
            ConversionItem    ci      = GetSingleSelectedItem();

            // Nothing happens unless a single conversion item comes back.
            if (ci != null)
            {
                // The track id is the clicked entry's position among all items of the menu strip
                // that owns it.
                int             iTrackId        = (sender as ToolStripMenuItem).Owner.Items.IndexOf(sender as ToolStripMenuItem);
                ConversionInfo  info            = (ConversionInfo) ci.Info;

                // Only the first entry of the selected track list is written: the clicked item's
                // place in its menu, the audio tracks being listed in order.
                info.SelectedAudioTrackIds[0] = iTrackId;
                (sender as ToolStripMenuItem).Checked = true;
            }
        }

        //     Menu Refresh - grey the rows whose file is gone.
        private void OnRefreshListClick(object sender, EventArgs e)
        {
            // Every row is checked again, not just the selected ones.
            UpdateItemColors(fileListView.Items);
            fileListHelper.Refresh();
            UpdateSelectionIndex();
        }

        //     Save file list to a text file.
        private void SaveListToFile(object sender, EventArgs e)
        {
            // A cancelled dialog writes nothing.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            int                 iCount          = fileListView.Items.Count;
            StringBuilder       sbTrace         = new StringBuilder();

            for (int i = 0; i < iCount; i++)
            {
                // Each row's text is formatted once, in list order.
                sbTrace.AppendFormat(Loader.GetString(3814), fileListView.Items[i].Text);
            }

            // StreamWriter replaces any existing file at the chosen path and writes UTF-8 by
            // default.
            StreamWriter        swFile          = new StreamWriter(saveFileDialog.FileName);

            swFile.Write(sbTrace.ToString());
            swFile.Close();
        }
    }
}
