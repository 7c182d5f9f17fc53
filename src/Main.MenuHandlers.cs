using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using DVDVideoSoft.DialogForms;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        /// <summary>
        /// Adds the elapsed timer interval and closes the form once the limit is exceeded.
        /// </summary>
        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            // The sender is assumed to be a Windows Forms Timer; the interval in milliseconds is
            // added on each tick, so elapsedTicks holds the approximate total time since counting
            // began. With an interval of 500 and a limit of 3000, the form closes on the seventh
            // tick.
            elapsedTicks += (sender as System.Windows.Forms.Timer).Interval;
            if (elapsedTicks > tickLimit)
            {
                Close();
            }
        }

        /// <summary>
        /// Displays the Options dialog and applies the changed configuration.
        /// </summary>
        private void OnOptionsClick(object sender, EventArgs e)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("checking for iTunes");
            }
            // The property is stored as text, so any value other than empty, "false" or "0" counts
            // as enabled. Only in that case is the slower iTunes availability check run.
            string playlistEnabled = propman[iTunesPlaylistEnabled_PN];
            if (!string.IsNullOrEmpty(playlistEnabled) && playlistEnabled != "false" && playlistEnabled != "0")
            {
                optionsProps.Set(OptionsForm.ITunesInstalled_PN, IsITunesAvailable());
            }
            else
            {
                optionsProps.Set(OptionsForm.ITunesInstalled_PN, false);
            }
            // These values are copied into optionsProps before the dialog is built so it can show
            // the current theme, culture and version. An empty theme name is passed when no theme
            // loader exists.
            optionsProps.Set(Defs.PN.AvailableThemes.ToString(), availableThemes);
            optionsProps.Set(Defs.PN.VersionStr.ToString(),      versionStr);
            optionsProps.Set(Defs.PN.CurrentTheme.ToString(),    themeLoader != null ? themeLoader.Name : "");
            optionsProps.Set(Defs.PN.CurrentCulture.ToString(),  locMgr.CurrentCulture);

            CreateOptionsForm();
            if (Log.IsTraceEnabled)
            {
                Log.Trace("executing commands from AppExtender before configuration change");
            }
            // Extensions are notified before the dialog opens and again afterwards, whatever the
            // dialog result is, so every BeforeConfigurationChanged is followed by a
            // ConfigurationChanged.
            appExtender.DoAction(Defs.ACT.BeforeConfigurationChanged.ToString(),
                                 this,
                                 configProps,
                                 null);
            // The settings are written to the registry only when the dialog returns OK. A
            // cancelled dialog saves nothing, but the change notification below still fires.
            if (CreateOptionsForm().ShowModal(optionsProps) == DialogResult.OK)
            {
                ((IPropsSaveToHelper)optionsProps).SaveTo(new RegistryPropsWriter(appRegKey));
            }
            if (Log.IsTraceEnabled)
            {
                Log.Trace("executing commands from AppExtender on configuration change");
            }
            appExtender.DoAction(Defs.ACT.ConfigurationChanged.ToString(),
                                 this,
                                 configProps,
                                 null);
            if (Log.IsDebugEnabled)
            {
                Log.Debug("finished applying the options");
            }
        }

        /// <summary>
        /// Passes the current preset extension to the name format form.
        /// </summary>
        private void OnNameFormatClick(object sender, System.EventArgs e)
        {
            CreateNameFormatForm().Extension = GetPresetExtension();
            CreateNameFormatForm().Show(this);
        }

        /// <summary>
        /// Shows the tags dialog for the selected items and updates them when it is accepted.
        /// </summary>
        private void OnEditTagsClick(object sender, EventArgs e)
        {
            // The true argument is passed on to BuildConversionItems; the same list is handed to
            // the dialog and then used to update the tags, so any edits the dialog makes to it are
            // what get applied.
            IList<ConversionItem> items = BuildConversionItems(true);

            if (CreateTagsForm().ShowModal(this, items))
            {
                UpdateSelectedTags(items);
            }
        }

        /// <summary>
        /// Handles the opening of the list menu.
        /// </summary>
        private void OnListMenuOpening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Opens the program page in the default browser.
        /// </summary>
        private void OnHelpClick(object sender, EventArgs e)
        {
            Process process = new Process();

            process.StartInfo.WorkingDirectory = Functions.GetAppPath(appAsmName);

            StringBuilder sbUrl = new StringBuilder(Programs.CompanyRootUrl);

            // In debug mode the browser opens only the root URL. The program page path is appended
            // only when the mapped locale is supported.
            if (IsDebugMode == false)
            {
                string cultureName = LocaleUtils.GetDvsLocaleId(locMgr.CurrentCulture.Name, false);

                if (Utility.IsSupportedLocale(cultureName))
                {
                    sbUrl.Append(Programs.GetProgramPageUrlSubstring(Programs.ID.FreeDVDVideoConverter));
                }
            }

            process.StartInfo.FileName = sbUrl.ToString();
            StartProcessSafely(process);
        }

        /// <summary>
        /// Handles the Load menu item.
        /// </summary>
        private void OnLoadClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Selects all the items in the list view.
        /// </summary>
        private void OnSelectAllClick(object sender, EventArgs e)
        {
            foreach (ListViewItem item in fileListView.Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Selects the last item in the list view when nothing is selected.
        /// </summary>
        private void OnListMouseDown(object sender, MouseEventArgs e)
        {
            // A click on an empty selection picks the last item, so later handlers that read
            // SelectedIndices[0] have an entry to use. An empty list is left unchanged.
            if (fileListView.SelectedIndices.Count == 0 && fileListView.Items.Count > 0)
            {
                fileListView.SelectedIndices.Add(fileListView.Items.Count - 1);
            }
        }

        /// <summary>
        /// Stops the timer and updates the selection.
        /// </summary>
        private void OnSelectionTimerTick(object sender, EventArgs e)
        {
            selectionTimer.Stop();
            UpdateSelectionIndex();
        }

        /// <summary>
        /// Starts playing the selected file or stops playing.
        /// </summary>
        private void OnPlayClick(object sender, EventArgs e)
        {
            // This reads SelectedIndices[0] and expects at least one item to be selected. The
            // item's Text holds the input file path.
            string infile = fileListView.Items[fileListView.SelectedIndices[0]].Text;
            bool isAudio = !VideoDefs.IsVideoFormat(infile);
            if (isAudio)
            {
                // For audio files this handler acts as a toggle: if the file is already open, it
                // is closed and the menu returns to "&Play". For video files, any open file is
                // closed and the file is opened again.
                if (player.IsOpen)
                {
                    player.Close();
                    playMenuItem.Text = "&Play";
                    return;
                }
            }
            else if (player.IsOpen)
            {
                player.Close();
            }
            player.Open(infile);
            if (player.IsOpen)
            {
                player.Play(false);
                if (isAudio)
                {
                    playMenuItem.Text = "&Pause";
                }
            }
            else
            {
                // If opening the file fails, the menu is reset to "&Play" for both audio and
                // video.
                playMenuItem.Text = "&Play";
            }
        }

        /// <summary>
        /// Restarts the application.
        /// </summary>
        private void OnRestartClick(object sender, EventArgs e)
        {
            Restart(true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
