using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DVDVideoSoft.Controls;
using DVDVideoSoft.AppFx;
using Platform.Interop;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		/// <summary>
		/// Builds every control, then wires handlers and properties while layout is suspended.
		/// ResumeLayout and PerformLayout run last so the form lays out once, after all resources
		/// are applied. Controls.Add order sets z-order: earlier-added controls draw on top of
		/// later ones where they overlap. The attribute keeps the JIT from inlining this method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.addFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.listContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.editTagsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.saveListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addFromListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.playMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.extraMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.listFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.closeTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.editPresetButton = new System.Windows.Forms.Button();
			this.moveUpButton = new System.Windows.Forms.Button();
			this.moveDownButton = new System.Windows.Forms.Button();
			this.IDB_OUTPUTPATH = new System.Windows.Forms.Button();
			this.openFolderButton = new System.Windows.Forms.Button();
			this.selectionTimer = new System.Windows.Forms.Timer(this.components);
			this.filesLabel = new System.Windows.Forms.Label();
			this.categoryBox = new System.Windows.Forms.ComboBox();
			this.categoryLabel = new System.Windows.Forms.Label();
			this.outputFolderLabel = new System.Windows.Forms.Label();
			this.optionsButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.IDB_ADDFILE = new System.Windows.Forms.Button();
			this.convertButton = new System.Windows.Forms.Button();
			this.folderTextBox = new System.Windows.Forms.TextBox();
			this.editTagsButton = new System.Windows.Forms.Button();
			this.nameFormatButton = new System.Windows.Forms.Button();
			this.lblOutputPreset = new System.Windows.Forms.Label();
			this.presetComboBox = new DVDVideoSoft.Controls.DoubleCombo();
			this.fileListView = new DVDVideoSoft.Controls.SkinListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.listContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// addFileDialog
			// 
			this.addFileDialog.Multiselect = true;
			// 
			// listContextMenu
			// 
			this.listContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.addFilesMenuItem,
				this.toolStripSeparator1,
				this.selectAllMenuItem,
				this.removeMenuItem,
				this.refreshMenuItem,
				this.toolStripSeparator2,
				this.editTagsMenuItem,
				this.toolStripSeparator3,
				this.saveListMenuItem,
				this.addFromListMenuItem,
				this.toolStripSeparator4,
				this.playMenuItem,
				this.toolStripSeparator5,
				this.extraMenuItem,
				this.restartMenuItem,
				this.loadMenuItem});
			this.listContextMenu.Name = Loader.GetString(4478);
			resources.ApplyResources(this.listContextMenu, Loader.GetString(4514));
			this.listContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnListMenuOpening);
			// 
			// addFilesMenuItem
			// 
			this.addFilesMenuItem.Name = Loader.GetString(4550);
			resources.ApplyResources(this.addFilesMenuItem, Loader.GetString(4586));
			this.addFilesMenuItem.Click += new System.EventHandler(this.AddFilesFromDialog);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = Loader.GetString(4622);
			resources.ApplyResources(this.toolStripSeparator1, Loader.GetString(4664));
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Name = Loader.GetString(4706);
			resources.ApplyResources(this.selectAllMenuItem, Loader.GetString(4744));
			this.selectAllMenuItem.Click += new System.EventHandler(this.OnSelectAllClick);
			// 
			// removeMenuItem
			// 
			this.removeMenuItem.Name = Loader.GetString(4782);
			resources.ApplyResources(this.removeMenuItem, Loader.GetString(4814));
			this.removeMenuItem.Click += new System.EventHandler(this.RemoveSelectedItems);
			// 
			// refreshMenuItem
			// 
			this.refreshMenuItem.Name = Loader.GetString(4846);
			resources.ApplyResources(this.refreshMenuItem, Loader.GetString(4884));
			this.refreshMenuItem.Click += new System.EventHandler(this.OnRefreshListClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = Loader.GetString(4922);
			resources.ApplyResources(this.toolStripSeparator2, Loader.GetString(4964));
			// 
			// editTagsMenuItem
			// 
			this.editTagsMenuItem.Name = Loader.GetString(5006);
			resources.ApplyResources(this.editTagsMenuItem, Loader.GetString(5034));
			this.editTagsMenuItem.Click += new System.EventHandler(this.OnEditTagsClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = Loader.GetString(5062);
			resources.ApplyResources(this.toolStripSeparator3, Loader.GetString(5104));
			// 
			// saveListMenuItem
			// 
			this.saveListMenuItem.Name = Loader.GetString(5146);
			resources.ApplyResources(this.saveListMenuItem, Loader.GetString(5182));
			this.saveListMenuItem.Click += new System.EventHandler(this.SaveListToFile);
			// 
			// addFromListMenuItem
			// 
			this.addFromListMenuItem.Name = Loader.GetString(5218);
			resources.ApplyResources(this.addFromListMenuItem, Loader.GetString(5272));
			this.addFromListMenuItem.Click += new System.EventHandler(this.OnAddFromListFile);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = Loader.GetString(5326);
			resources.ApplyResources(this.toolStripSeparator4, Loader.GetString(5368));
			// 
			// playMenuItem
			// 
			this.playMenuItem.Name = Loader.GetString(5410);
			resources.ApplyResources(this.playMenuItem, Loader.GetString(5456));
			this.playMenuItem.Click += new System.EventHandler(this.OnPlayClick);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = Loader.GetString(5502);
			resources.ApplyResources(this.toolStripSeparator5, Loader.GetString(5578));
			// 
			// extraMenuItem
			// 
			this.extraMenuItem.Name = Loader.GetString(5654);
			resources.ApplyResources(this.extraMenuItem, Loader.GetString(5698));
			// 
			// restartMenuItem
			// 
			this.restartMenuItem.Name = Loader.GetString(5742);
			resources.ApplyResources(this.restartMenuItem, Loader.GetString(5806));
			this.restartMenuItem.Click += new System.EventHandler(this.OnRestartClick);
			// 
			// loadMenuItem
			// 
			this.loadMenuItem.Name = Loader.GetString(5870);
			resources.ApplyResources(this.loadMenuItem, Loader.GetString(5934));
			this.loadMenuItem.Click += new System.EventHandler(this.OnLoadClick);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = Loader.GetString(5998);
			resources.ApplyResources(this.saveFileDialog, Loader.GetString(6010));
			// 
			// listFileDialog
			// 
			resources.ApplyResources(this.listFileDialog, Loader.GetString(6050));
			// 
			// closeTimer
			// 
			this.closeTimer.Tick += new System.EventHandler(this.OnCloseTimerTick);
			// 
			// editPresetButton
			// 
			resources.ApplyResources(this.editPresetButton, Loader.GetString(6090));
			this.editPresetButton.Name = Loader.GetString(6130);
			this.toolTip.SetToolTip(this.editPresetButton, resources.GetString(Loader.GetString(6170)));
			this.editPresetButton.UseVisualStyleBackColor = true;
			this.editPresetButton.Click += new System.EventHandler(this.OnEditPreset);
			// 
			// moveUpButton
			// 
			resources.ApplyResources(this.moveUpButton, Loader.GetString(6226));
			this.moveUpButton.Name = Loader.GetString(6254);
			this.toolTip.SetToolTip(this.moveUpButton, resources.GetString(Loader.GetString(6282)));
			this.moveUpButton.UseVisualStyleBackColor = true;
			this.moveUpButton.Click += new System.EventHandler(this.OnMoveUpClick);
			// 
			// moveDownButton
			// 
			resources.ApplyResources(this.moveDownButton, Loader.GetString(6326));
			this.moveDownButton.Name = Loader.GetString(6358);
			this.toolTip.SetToolTip(this.moveDownButton, resources.GetString(Loader.GetString(6390)));
			this.moveDownButton.UseVisualStyleBackColor = true;
			this.moveDownButton.Click += new System.EventHandler(this.OnMoveDownClick);
			// 
			// IDB_OUTPUTPATH
			// 
			resources.ApplyResources(this.IDB_OUTPUTPATH, Loader.GetString(6438));
			this.IDB_OUTPUTPATH.Name = Loader.GetString(6466);
			this.toolTip.SetToolTip(this.IDB_OUTPUTPATH, resources.GetString(Loader.GetString(6494)));
			this.IDB_OUTPUTPATH.UseVisualStyleBackColor = true;
			this.IDB_OUTPUTPATH.Click += new System.EventHandler(this.OnBrowseFolderClick);
			// 
			// openFolderButton
			// 
			resources.ApplyResources(this.openFolderButton, Loader.GetString(6538));
			this.openFolderButton.Name = Loader.GetString(6566);
			this.toolTip.SetToolTip(this.openFolderButton, resources.GetString(Loader.GetString(6594)));
			this.openFolderButton.UseVisualStyleBackColor = true;
			this.openFolderButton.Click += new System.EventHandler(this.OnOpenOutputFolderClick);
			// 
			// selectionTimer
			// 
			this.selectionTimer.Tick += new System.EventHandler(this.OnSelectionTimerTick);
			// 
			// filesLabel
			// 
			this.filesLabel.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.filesLabel, Loader.GetString(6638));
			this.filesLabel.Name = Loader.GetString(6668);
			// 
			// categoryBox
			// 
			this.categoryBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.categoryBox, Loader.GetString(6698));
			this.categoryBox.FormattingEnabled = true;
			this.categoryBox.Name = Loader.GetString(6728);
			this.categoryBox.Text = "";
			this.categoryBox.SelectedIndexChanged += new System.EventHandler(this.OnCheckButtonsState);
			// 
			// categoryLabel
			// 
			resources.ApplyResources(this.categoryLabel, Loader.GetString(6758));
			this.categoryLabel.BackColor = System.Drawing.Color.Transparent;
			this.categoryLabel.Name = Loader.GetString(6788);
			// 
			// outputFolderLabel
			// 
			this.outputFolderLabel.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.outputFolderLabel, Loader.GetString(6818));
			this.outputFolderLabel.Name = Loader.GetString(6848);
			// 
			// optionsButton
			// 
			resources.ApplyResources(this.optionsButton, Loader.GetString(6878));
			this.optionsButton.Name = Loader.GetString(6908);
			this.optionsButton.UseVisualStyleBackColor = true;
			this.optionsButton.Click += new System.EventHandler(this.OnOptionsClick);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, Loader.GetString(6938));
			this.removeButton.Name = Loader.GetString(6966);
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.RemoveSelectedItems);
			// 
			// IDB_ADDFILE
			// 
			this.IDB_ADDFILE.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.IDB_ADDFILE, Loader.GetString(6994));
			this.IDB_ADDFILE.Name = Loader.GetString(7026);
			this.IDB_ADDFILE.UseVisualStyleBackColor = true;
			this.IDB_ADDFILE.Click += new System.EventHandler(this.AddFilesFromDialog);
			// 
			// convertButton
			// 
			resources.ApplyResources(this.convertButton, Loader.GetString(7058));
			this.convertButton.Name = Loader.GetString(7088);
			this.convertButton.UseVisualStyleBackColor = true;
			this.convertButton.Click += new System.EventHandler(this.BeginConversion);
			// 
			// folderTextBox
			// 
			this.folderTextBox.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.folderTextBox, Loader.GetString(7118));
			this.folderTextBox.Name = Loader.GetString(7154);
			this.folderTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnOutputFolderKeyDown);
			this.folderTextBox.Leave += new System.EventHandler(this.OnOutputFolderLeave);
			// 
			// editTagsButton
			// 
			resources.ApplyResources(this.editTagsButton, Loader.GetString(7190));
			this.editTagsButton.Name = Loader.GetString(7214);
			this.editTagsButton.UseVisualStyleBackColor = true;
			this.editTagsButton.Click += new System.EventHandler(this.OnEditTagsClick);
			// 
			// nameFormatButton
			// 
			resources.ApplyResources(this.nameFormatButton, Loader.GetString(7238));
			this.nameFormatButton.Name = Loader.GetString(7274);
			this.nameFormatButton.UseVisualStyleBackColor = true;
			this.nameFormatButton.Click += new System.EventHandler(this.OnNameFormatClick);
			// 
			// lblOutputPreset
			// 
			resources.ApplyResources(this.lblOutputPreset, Loader.GetString(7310));
			this.lblOutputPreset.BackColor = System.Drawing.Color.Transparent;
			this.lblOutputPreset.Name = Loader.GetString(7336);
			// 
			// presetComboBox
			// 
			this.presetComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.presetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.presetComboBox.DynamicItemHeight = true;
			resources.ApplyResources(this.presetComboBox, Loader.GetString(7362));
			this.presetComboBox.FormattingEnabled = true;
			this.presetComboBox.Line1Font = new System.Drawing.Font(Loader.GetString(7388), 8.1F);
			this.presetComboBox.Line2Font = new System.Drawing.Font(Loader.GetString(7404), 7.9F);
			this.presetComboBox.MaximumSize = new System.Drawing.Size(560, 0);
			this.presetComboBox.Name = Loader.GetString(7420);
			this.presetComboBox.PreciseHeight = 30;
			// 
			// fileListView
			// 
			this.fileListView.AllowDrop = true;
			this.fileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2});
			this.fileListView.ContextMenuStrip = this.listContextMenu;
			this.fileListView.DrawBackgroundImage = true;
			this.fileListView.FullRowSelect = true;
			this.fileListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.fileListView.HideSelection = false;
			resources.ApplyResources(this.fileListView, Loader.GetString(7446));
			this.fileListView.Name = Loader.GetString(7470);
			this.fileListView.UseCompatibleStateImageBehavior = false;
			this.fileListView.View = System.Windows.Forms.View.Details;
			this.fileListView.SelectedIndexChanged += new System.EventHandler(this.OnListSelectionChanged);
			this.fileListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnFilesDropped);
			this.fileListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.fileListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnListMouseDown);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, Loader.GetString(7494));
			// 
			// Main
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, Loader.GetString(7524));
			this.Controls.Add(this.filesLabel);
			this.Controls.Add(this.editPresetButton);
			this.Controls.Add(this.presetComboBox);
			this.Controls.Add(this.moveUpButton);
			this.Controls.Add(this.moveDownButton);
			this.Controls.Add(this.categoryBox);
			this.Controls.Add(this.categoryLabel);
			this.Controls.Add(this.outputFolderLabel);
			this.Controls.Add(this.optionsButton);
			this.Controls.Add(this.fileListView);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.IDB_ADDFILE);
			this.Controls.Add(this.convertButton);
			this.Controls.Add(this.folderTextBox);
			this.Controls.Add(this.editTagsButton);
			this.Controls.Add(this.IDB_OUTPUTPATH);
			this.Controls.Add(this.openFolderButton);
			this.Controls.Add(this.nameFormatButton);
			this.Controls.Add(this.lblOutputPreset);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = Loader.GetString(7538);
			this.Activated += new System.EventHandler(this.OnActivated);
			this.Load += new System.EventHandler(this.OnFormLoad);
			this.listContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Owns the context menu, both timers and the tooltip, so disposing this container disposes
		/// them too.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		private System.Windows.Forms.OpenFileDialog addFileDialog;
		private System.Windows.Forms.ContextMenuStrip listContextMenu;
		private System.Windows.Forms.ToolStripMenuItem addFilesMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem selectAllMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeMenuItem;
		private System.Windows.Forms.ToolStripMenuItem refreshMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem editTagsMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem saveListMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addFromListMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem playMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem extraMenuItem;
		private System.Windows.Forms.ToolStripMenuItem restartMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadMenuItem;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.OpenFileDialog listFileDialog;
		/// <summary>
		/// No Interval or Enabled is set here, so this timer starts disabled with the 100 ms
		/// default until code starts it.
		/// </summary>
		private System.Windows.Forms.Timer closeTimer;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button editPresetButton;
		private System.Windows.Forms.Button moveUpButton;
		private System.Windows.Forms.Button moveDownButton;
		private System.Windows.Forms.Button IDB_OUTPUTPATH;
		private System.Windows.Forms.Button openFolderButton;
		/// <summary>
		/// Same defaults as closeTimer: disabled, 100 ms, until started.
		/// </summary>
		private System.Windows.Forms.Timer selectionTimer;
		private System.Windows.Forms.Label filesLabel;
		private System.Windows.Forms.ComboBox categoryBox;
		private System.Windows.Forms.Label categoryLabel;
		private System.Windows.Forms.Label outputFolderLabel;
		private System.Windows.Forms.Button optionsButton;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button IDB_ADDFILE;
		private System.Windows.Forms.Button convertButton;
		private System.Windows.Forms.TextBox folderTextBox;
		private System.Windows.Forms.Button editTagsButton;
		private System.Windows.Forms.Button nameFormatButton;
		private System.Windows.Forms.Label lblOutputPreset;
		/// <summary>
		/// Owner-drawn with variable height and two line fonts. A MaximumSize height of 0 leaves
		/// the height unbounded while capping the width at 560.
		/// </summary>
		private DVDVideoSoft.Controls.DoubleCombo presetComboBox;
		private DVDVideoSoft.Controls.SkinListView fileListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
	}
}
