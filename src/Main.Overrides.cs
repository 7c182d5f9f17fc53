/*
 * Overrides the form's base hooks for presets, prerequisites, culture and theme, and keeps the
 * button states and output folder in step with the file list. A theme change runs LoadTheme, then
 * SetTheme, then RefreshBorderStyle, and the extender is told afterwards. A culture change is
 * expected to run BeforeSetCulture, then SetCulture, then AfterSetCulture, because the first
 * suspends layout and hides controls and only the last shows them again and resumes layout. The
 * extender gets each change through DoAction once the form has been updated.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using Platform.Interop;

namespace FreeVideoToApp 
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Labels show when the theme is not loaded or its property is null or empty; only a value
		/// FormattingFunctions treats as false hides them. With adjustLayout true, the list helper
		/// is adjusted before the change and refreshed after it.
		/// </summary>
		private void RefreshBorderStyle(bool adjustLayout)
		{
			string showLabels = null;
			if (adjustLayout) {
				fileListHelper.Adjust(themeLoader.IsBorderless, adjustLayout);
			}
			if (themeLoader.Loaded) {
				showLabels = themeLoader.GetProperty(Loader.GetString(1780));
			}
			outputFolderLabel.Visible = string.IsNullOrEmpty(showLabels) || !FormattingFunctions.IsFalseValue(showLabels);
			filesLabel.Visible = outputFolderLabel.Visible;
			if (adjustLayout) {
				fileListHelper.Refresh();
			}
		}

		/// <summary>
		/// Builds a new PresetCollection on every call. If the roaming profile is missing, the
		/// default file from the app path is copied there first, and a failed copy is logged and
		/// returns false.
		/// </summary>
		override protected bool LoadPresets()
		{
			presets = new PresetCollection();
			string fileName = GetProfileXmlFileName();
			string profilePath = string.Concat(appRoamingDir, Loader.GetString(1834), fileName);
			string defaultPath = string.Concat(propman[Defs.PN.AppPath.ToString()], fileName);
			if (!File.Exists(profilePath)) {
				try {
					File.Copy(defaultPath, profilePath);
				} catch {
					if (Log.IsErrorEnabled) {
						Log.Error(string.Concat(Loader.GetString(1840), defaultPath, Loader.GetString(1884), profilePath, Loader.GetString(1892)));
					}
					return false;
				}
			}
			try {
				presets.Load(profilePath);
			} catch (Exception) {
				// A file that fails to load is moved to an indexed backup name and loading runs
				// once more. presetLoadRetried stays set, so a second failure returns false
				// instead of recursing again.
				if (!presetLoadRetried) {
					presetLoadRetried = true;
					string backupPath = string.Concat(Path.GetDirectoryName(profilePath), Loader.GetString(1898), Path.GetFileNameWithoutExtension(profilePath), Loader.GetString(1904), Path.GetExtension(profilePath));
					backupPath = FileUtils.AppendIndexToFileName(backupPath);
					File.Move(profilePath, backupPath);
					return LoadPresets();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// With a real extender, the Tags button state is left to the extender's CheckButtonsState
		/// action.
		/// </summary>
		private void UpdateButtonStates()
		{
			removeButton.Enabled = fileListView.SelectedIndices.Count > 0;
			if (!(appExtender is DummyExtender)) {
				if (Log.IsTraceEnabled) {
					Log.Trace(Loader.GetString(1936));
				}
				appExtender.DoAction(Defs.ACT.CheckButtonsState.ToString(), null, null, null);
			} else {
				// Without a real extender, the Tags button simply follows the remove button; otherwise
				// the extender decides button states.
				editTagsButton.Enabled = removeButton.Enabled;
			}
			convertButton.Enabled = fileListView.Items.Count > 0;
			moveDownButton.Enabled = fileListView.Items.Count > 1 && fileListView.SelectedItems.Count == 1;
			moveUpButton.Enabled = moveDownButton.Enabled;
			// This replaces the value set above: move down needs a selection, at least two rows,
			// and no selected last row. For example, with 3 rows, selecting {1} enables it, but
			// selecting {0,2} disables it because row 2 is last.
			moveDownButton.Enabled = fileListView.SelectedIndices.Count != 0 && fileListView.Items.Count > 1;
			foreach (int index in fileListView.SelectedIndices) {
				if (index != fileListView.Items.Count - 1) {
					continue;
				}
				moveDownButton.Enabled = false;
			}
			// Move up follows the same rule against the first row, overriding the single-selection
			// value assigned above.
			moveUpButton.Enabled = fileListView.SelectedIndices.Count != 0 && fileListView.Items.Count > 1;
			foreach (int index in fileListView.SelectedIndices) {
				if (index != 0) {
					continue;
				}
				moveUpButton.Enabled = false;
			}
		}

		/// <summary>
		/// Falls back to the personal profile folder when there is no config or the saved folder is
		/// empty.
		/// </summary>
		private string GetOutputFolder()
		{
			if (configProps == null || string.IsNullOrEmpty(configProps.GetString(LastOutputFolder_PN))) {
				return appPersonalProfileDir;
			}
			// The separator is added only when the saved folder does not already end with one,
			// avoiding a doubled separator.
			string lastOutputFolder = configProps.GetString(LastOutputFolder_PN);
			return string.Concat(lastOutputFolder, lastOutputFolder.EndsWith(Loader.GetString(2024)) ? "" : Loader.GetString(2030));
		}

		private void ApplyCulture(string culture)
		{
			if (Log.IsTraceEnabled) {
				Log.Trace(string.Concat(Loader.GetString(2036), culture));
			}
			locMgr.ApplyCultureForAll(culture);
			locMgr.WriteCurrentCulture();
			if (Log.IsTraceEnabled) {
				Log.Trace(Loader.GetString(2102));
			}
			appExtender.DoAction(Defs.ACT.OnCultureChanged.ToString(), this, null, null);
		}

		private void LoadTheme(string themeName)
		{
			if (Log.IsTraceEnabled) {
				Log.Trace(string.Concat(Loader.GetString(2188), themeName));
			}
			themeLoader.Load(themeName);
			SetTheme(true);
			if (Log.IsTraceEnabled) {
				Log.Trace(Loader.GetString(2260));
			}
			appExtender.DoAction(Defs.ACT.OnAppThemeChanged.ToString(), this, themeLoader, null);
		}

		private void OnCheckUpdatesClick(object sender, System.EventArgs args)
		{
			CheckForUpdates(false);
		}

		/// <summary>
		/// Cancels through the converter that CreateConverter returns, then tells the extender.
		/// </summary>
		private void CancelProcessing()
		{
			CreateConverter().Cancel();
			if (Log.IsTraceEnabled) {
				Log.Trace(Loader.GetString(2348));
			}
			appExtender.DoAction(Defs.ACT.OnProcessingCancelled.ToString(), this, null, null);
		}

		/// <summary>
		/// When the converter is missing this throws ModuleMissingException instead of returning
		/// false, so any value it returns is true.
		/// </summary>
		override protected bool CheckForPrerequisites()
		{
			bool available = VideoFunctions.CheckForAVConverter();
			if (!available) {
				throw new ModuleMissingException(Loader.GetString(2444));
			}
			return available;
		}

		/// <summary>
		/// Layout stays suspended and these controls stay hidden until AfterSetCulture runs.
		/// </summary>
		public override void BeforeSetCulture()
		{
			SuspendLayout();
			foreach (Control control in GetCultureSensitiveControls()) {
				control.Visible = false;
			}
		}

		public override void AfterSetCulture()
		{
			foreach (Control control in GetCultureSensitiveControls()) {
				control.Visible = true;
			}
			ResumeLayout();
		}

		public override void SetCulture(string culture)
		{
			if (Log.IsTraceEnabled) {
				Log.Trace(string.Concat(Loader.GetString(2470), culture));
			}
			Text = GetAppTitleWithVersion();
			if (fileListHelper.Initialized) {
				// Categories are hidden only when there is exactly one category and it equals this
				// localized string.
				fileListHelper.HideCategories = presets.Categories.Count == 1 && presets.Categories[0].Equals(Loader.GetString(2508));
			}
			CreateProgressForm().SetCaptionBase(Application.ProductName, true);
			// The handler is detached while ReloadCategories fills the box, so the refill does not
			// raise OnCategoryChanged. It is attached again afterwards.
			categoryBox.SelectedIndexChanged -= new System.EventHandler(OnCategoryChanged);
			ReloadCategories();
			categoryBox.SelectedIndexChanged += new System.EventHandler(OnCategoryChanged);
			if (fileListHelper.Initialized) {
				fileListHelper.SetBorderless(themeLoader.IsBorderless);
			}
			if (Log.IsTraceEnabled) {
				Log.Trace(Loader.GetString(2514));
			}
			appExtender.DoAction(Defs.ACT.OnCultureChanged.ToString(), this, null, null);
			// Raises the selection handler again so selection-dependent UI is updated for the new
			// culture. This happens only when the list has items.
			if (fileListView.Items.Count > 0) {
				OnListSelectionChanged(fileListView, new System.EventArgs());
			}
		}

		/// <summary>
		/// Does nothing when no theme is loaded. Border styles and the list helper are set before
		/// base.SetTheme, and RefreshBorderStyle(true) then adjusts and refreshes the list again.
		/// </summary>
		public override void SetTheme(bool createBackgrounds)
		{
			if (!themeLoader.Loaded) return;
			fileListView.BorderStyle = (themeLoader.IsBorderless ? BorderStyle.None : BorderStyle.Fixed3D);
			folderTextBox.BorderStyle = (themeLoader.IsBorderless ? BorderStyle.None : BorderStyle.Fixed3D);
			if (fileListHelper.Initialized) {
				fileListHelper.Adjust(themeLoader.IsBorderless, true);
			}
			base.SetTheme(createBackgrounds);
			RefreshBorderStyle(true);
		}
	}
}
