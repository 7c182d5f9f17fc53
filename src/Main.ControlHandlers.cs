/*
 * Event handlers for the main window keep the output folder box valid and saved, and refill the
 * preset list when the category changes. They also add files from a drop or a text list file, move
 * selected rows of the file list, and run the preset editor. The output folder box uses its Tag as
 * an edited flag: the key-down handler sets it for any key but Tab, and the leave handler creates
 * and stores the folder only while the flag is set. Files go through AddFileToList, which reports
 * rejects by throwing FileAdditionException.
 */
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using static DVDVideoSoft.AppFxApi.Defs;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using System;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnOutputFolderLeave (object sender, EventArgs args)
		{
			string outputFolder = configProps.GetString (LastOutputFolder_PN);
			try
			{
				// Called only for its exception: if the text has invalid path characters it throws
				// ArgumentException, and the box goes back to the last saved folder with the
				// edited flag cleared.
				Path.IsPathRooted (folderTextBox.Text);
			}
			catch (ArgumentException e)
			{
				if (LocalizableForm.Log.IsErrorEnabled)
				{
					LocalizableForm.Log.Error ("Error when creating directory - " + e.Message + ". txbOutputFolder.Text is set to ");
				}
				folderTextBox.Text = outputFolder;
				folderTextBox.Tag = false;
				return;
			}
			// An empty or relative path is also replaced by the saved folder, and clearing Tag
			// makes the next check return before any directory is created.
			if (folderTextBox.Text == "" || !Path.IsPathRooted (folderTextBox.Text))
			{
				folderTextBox.Text = outputFolder;
				folderTextBox.Tag = false;
			}
			// A null Tag (never edited) or false means nothing was typed since the last save.
			if (folderTextBox.Tag == null || !(bool) folderTextBox.Tag)
			{
				return;
			}
			// If the folder is created, it becomes the saved folder in both the registry and the
			// config. If not, the profile directory is used when it exists, and focus goes back to
			// the box.
			if (FileUtils.CreateDirectoryWithAlternate (folderTextBox.Text, this.appPersonalProfileDir))
			{
				folderTextBox.Tag = false;
				registry.SetValueSafe (LastOutputFolder_PN, folderTextBox.Text);
				configProps.Set (LastOutputFolder_PN, folderTextBox.Text);
			}
			else
			{
				if (Directory.Exists (appPersonalProfileDir))
				{
					configProps.Set (LastOutputFolder_PN, appPersonalProfileDir);
					folderTextBox.Text = appPersonalProfileDir;
				}
				folderTextBox.Focus ();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnOutputFolderKeyDown (object sender, KeyEventArgs args)
		{
			// Tab only moves focus, so it does not mark the text as edited.
			if (args.KeyCode != Keys.Tab)
			{
				folderTextBox.Tag = true;
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnCategoryChanged (object sender, EventArgs args)
		{
			// SelectedIndex is -1 when nothing is selected, and that value is also what gets
			// stored.
			FillPresets ((sender as ComboBox).SelectedIndex);

			configProps.Set (LastCategoryIndex_PN, (sender as ComboBox).SelectedIndex);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnCheckButtonsState (object sender, EventArgs args)
		{
			if (LocalizableForm.Log.IsTraceEnabled)
			{
				LocalizableForm.Log.Trace ("For use only in the future (currently the application has only One Source Panel). ¬_¬");
			}
			appExtender.DoAction (ACT.CheckButtonsState.ToString (), null, null, null);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnEmptyHandler (object sender, EventArgs args)
		{
		}

		//file list

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnFilesDropped (object sender, DragEventArgs args)
		{
			string[] fileList = (string[]) args.Data.GetData (DataFormats.FileDrop);

			foreach (string fileName in fileList)
			{
				// This is a substring test against the dialog's filter string, so only extensions
				// listed there are accepted from a drop; an empty extension (a folder, say) is not.
				if (Path.HasExtension (fileName) && this.addFileDialog.Filter.Contains (Path.GetExtension (fileName).ToLower ()))
				{
					// A file already in the list, or one that cannot be opened, is skipped and
					// the rest of the drop goes on.
					try
					{
						AddFileToList (fileName);
					}
					catch (FileAdditionException)
					{
					}
				}
			}
			// Scrolls to the last row so appended files are in view; an empty list is skipped
			// because index -1 is invalid.
			if (fileListView.Items.Count > 0)
			{
				fileListView.EnsureVisible (fileListView.Items.Count - 1);
			}
			fileListHelper.ResetDragMode ();
			UpdateButtonStates ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnDragEnter (object sender, DragEventArgs args)
		{
			args.Effect = DragDropEffects.Copy;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnAddFromListFile (object sender, EventArgs args)
		{
			if (this.listFileDialog.ShowDialog (this) != DialogResult.OK)
			{
				return;
			}
			OnRefreshListClick (sender, args);

			StringBuilder errors = new StringBuilder ();
			System.IO.TextReader txtReader = new StreamReader (this.listFileDialog.FileName);
			string fileName = txtReader.ReadLine ();
			// Reading stops at the end of the file or at the first empty line, so lines after a
			// blank line are never added.
			while (!String.IsNullOrEmpty (fileName))
			{
				try
				{
					AddFileToList (fileName);
				}
				catch (FileAdditionException fileAdditionEx)
				{
					// Failures are collected and the rest of the list is still read; the message
					// box appears only if at least one file failed.
					errors.AppendFormat ("Drag&Drop_Error", Path.GetFileName (fileName));
					switch (fileAdditionEx.ErrorType)
					{
						case FileAdditionException.ErrorTypeEnum.AlreadyExist:
							errors.Append ("Drag&Drop_AlreadyExist");
							break;

						default:
							if (LocalizableForm.Log.IsErrorEnabled)
							{
								LocalizableForm.Log.Error ("Drag&Drop_Error" + fileAdditionEx.Message);
							}
							break;
					}
				}
				fileName = txtReader.ReadLine ();
			}
			txtReader.Close ();
			if (errors.Length > 0)
			{
				MessageBox.Show (Text + "Drag&Drop_Error" + errors.ToString (), Application.ProductName);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnMoveDownClick (object sender, EventArgs args)
		{
			fileListView.BeginUpdate ();
			int selectedCount = fileListView.SelectedIndices.Count;
			// If the last selected row is already the bottom row, the block cannot move. For
			// example, with 5 items and rows 1 and 4 selected, 4 > 3, so nothing moves.
			if (selectedCount != 0 && fileListView.SelectedIndices [selectedCount - 1] > fileListView.Items.Count - 2)
			{
				fileListView.Focus ();
				fileListView.EndUpdate ();
				return;
			}
			// Going from the bottom selection up lets adjacent rows move as a block: with rows 2
			// and 3 selected, row 3 moves to 4 first, then row 2 moves into 3.
			for (int i = selectedCount - 1; i >= 0; i--)
			{
				int selectedIndex = fileListView.SelectedIndices [i];
				// Clones are written because an item still owned by the list cannot be inserted
				// into it again.
				ListViewItem item = fileListView.Items [selectedIndex].Clone () as ListViewItem;
				fileListView.Items [selectedIndex] = fileListView.Items [selectedIndex + 1].Clone () as ListViewItem;
				fileListView.Items [selectedIndex + 1] = item;
				fileListView.Focus ();

				// The selection follows the moved item, so another click moves the same rows
				// again.
				fileListView.Items [selectedIndex].Selected = false;
				fileListView.Items [selectedIndex + 1].Focused = true;
				fileListView.Items [selectedIndex + 1].Selected = true;
				fileListView.Items [selectedIndex + 1].EnsureVisible ();
			}
			fileListView.EndUpdate ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnMoveUpClick (object sender, EventArgs args)
		{
			fileListView.BeginUpdate ();
			// If the first selected row is already at the top, nothing moves. Otherwise the rows
			// are taken in ascending order, so rows 1 and 2 become rows 0 and 1.
			if (fileListView.SelectedIndices.Count != 0 && fileListView.SelectedIndices [0] < 1)
			{
				fileListView.Focus ();
				fileListView.EndUpdate ();
				return;
			}
			foreach (int selectedIndex in fileListView.SelectedIndices)
			{
				ListViewItem item = fileListView.Items [selectedIndex].Clone () as ListViewItem;
				fileListView.Items [selectedIndex] = fileListView.Items [selectedIndex - 1].Clone () as ListViewItem;
				fileListView.Items [selectedIndex - 1] = item;
				fileListView.Focus ();

				fileListView.Items [selectedIndex].Selected = false;
				fileListView.Items [selectedIndex - 1].Focused = true;
				fileListView.Items [selectedIndex - 1].Selected = true;
				fileListView.Items [selectedIndex - 1].EnsureVisible ();
			}
			fileListView.EndUpdate ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnEditPreset (object sender, EventArgs args)
		{
			IPresetEditor presetEditor = CreatePresetEditor ();
			if (presetEditor == null)
			{
				return;
			}
			int selectedCategory = categoryBox.SelectedIndex;
			int selectedPresetIndex = presetComboBox.SelectedIndex;

			// Converter capabilities reach the editor through appPropsProvider under keys that the
			// editor supplies. The extender is added only when it is not the dummy and is not
			// already stored.
			appPropsProvider.Set (presetEditor.SupportedFormatsKey, CreateConverter ().SupportedVideoFormats);
			appPropsProvider.Set (presetEditor.SupportedCodecsKey, CreateConverter ().SupportedVideoCodecs);
			if (!(this.appExtender is DummyExtender) && !appPropsProvider.ContainsKey (presetEditor.AppExtenderKey))
			{
				appPropsProvider.Set (presetEditor.AppExtenderKey, appExtender);
			}
			appPropsProvider.Set (presetEditor.VideoExtensionsKey, CreateConverter ().VideoExtensions);
			presetEditor.FillPresetCollection (presets);

			// With no preset selected, the editor opens on a new default Preset.
			Preset newPreset = null, defaultPreset;
			if (presetComboBox.SelectedItem == null)
			{
				defaultPreset = new Preset ();
			}
			else
			{
				defaultPreset = ((presetComboBox.SelectedItem as CustomListItem <CustomListItemRow>).Object as Preset);
			}
			// On OK the edited collection replaces presets, is saved, and the category box is
			// rebuilt. The old category index is kept if it is still in range, otherwise 0. The
			// old preset index is restored only if it is above 0 and in range; otherwise the first
			// preset is chosen, or -1 for an empty list.
			if (presetEditor.ShowModal (this, this.appPropsProvider, defaultPreset, out newPreset))
			{
				presets = presetEditor.Presets;
				presets.Save ();
				FillPresets (categoryBox.SelectedIndex);

				categoryBox.Items.Clear ();
				foreach (string presetCategory in presets.Categories)
				{
					categoryBox.Items.Add (presetCategory);
				}
				if (selectedCategory >= categoryBox.Items.Count)
				{
					selectedCategory = 0;
				}
				ResetPresetList ();
				categoryBox.SelectedIndex = selectedCategory;

				if (selectedPresetIndex < presetComboBox.Items.Count && selectedPresetIndex > 0)
				{
					presetComboBox.SelectedIndex = selectedPresetIndex;
				}
				else
				{
					presetComboBox.SelectedIndex = presetComboBox.Items.Count > 0 ? 0 : -1;
				}
				presetComboBox.Refresh ();
				categoryBox.Refresh ();
			}

			// This runs even if the editor returns false, so any preset it hands back through out
			// is selected.
			if (newPreset != null)
			{
				SelectPresetInControls (newPreset);
			}
		}
	}
}
