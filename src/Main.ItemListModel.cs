/*
 * Wraps property and event assignments on forms and controls passed as object, casting each to
 * Form or Control. It also nests ItemListModel, a layout adjuster for the main window. Init
 * records the starting widths and locations. Adjust and the public methods then reposition the
 * folder text box, clip the form background into the file list, resize the preset combo box and
 * narrow the first column. Init must run first, because every other member dereferences mainForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;

namespace FreeVideoToApp
{
  public sealed partial class Main : DvsMain
  {
    /// <summary>
    /// Each helper casts its arguments directly, so an object of the wrong type throws
    /// InvalidCastException.
    /// </summary>
    internal static void SetFormBorderStyle(object form, FormBorderStyle style)
    {
      ((Form)form).FormBorderStyle = style;
    }

    internal static void SetMaximizeBox(object form, bool value)
    {
      ((Form)form).MaximizeBox = value;
    }

    internal static void SetControlName(object control, object name)
    {
      ((Control)control).Name = (string)name;
    }

    internal static void AddActivatedHandler(object form, object handler)
    {
      ((Form)form).Activated += (EventHandler)handler;
    }

    internal static void AddLoadHandler(object form, object handler)
    {
      ((Form)form).Load += (EventHandler)handler;
    }

    internal static void ResumeControlLayout(object control, bool performLayout)
    {
      ((Control)control).ResumeLayout(performLayout);
    }

    /// <summary>
    /// Calls ResumeLayout immediately, exactly as ResumeControlLayout does.
    /// </summary>
    internal static void ResumeControlLayoutDeferred(object control, bool performLayout)
    {
      ((Control)control).ResumeLayout(performLayout);
    }

    internal static void PerformControlLayout(object control)
    {
      ((Control)control).PerformLayout();
    }

    private class ItemListModel : LayoutAdjusterBase
    {
      Main mainForm;
      /// <summary>
      /// The combo box's X captured on the first ArrangeControls call; zero means it has not been
      /// captured yet.
      /// </summary>
      int savedLeft;
      /// <summary>
      /// Starts false, so the first AdjustOnThemeChange(false) call re-clips nothing.
      /// </summary>
      bool lastThemeState;

      public override void Init(Form form)
      {
        base.Init(form);
        mainForm = this.form as Main;

        initialDimensions[mainForm.folderTextBox.Name] = mainForm.folderTextBox.Width;
        // Keyed by the column's ToString() text, the same key UpdateBackgroundImage reads back.
        initialDimensions[mainForm.fileListView.Columns[0].ToString()] = mainForm.fileListView.Columns[0].Width;
        initialLocations[mainForm.folderTextBox.Name] = mainForm.folderTextBox.Location;

        initialDimensions[mainForm.presetComboBox.Name] = mainForm.presetComboBox.Width;
      }

      public void AdjustFolderTextBox(bool themed)
      {
        // Shifts start from the location recorded in Init, so repeated calls never accumulate.
        // Themed, X=10 and width 200 become X=15 and width 195.
        Point location = initialLocations[mainForm.folderTextBox.Name];

        if (themed)
        {
          mainForm.folderTextBox.Location = new Point(location.X + 5, location.Y);
          mainForm.folderTextBox.Width = initialDimensions[mainForm.folderTextBox.Name] - 5;
        }
        else
        {
          mainForm.folderTextBox.Location = new Point(location.X, location.Y - 4);
          mainForm.folderTextBox.Width = initialDimensions[mainForm.folderTextBox.Name] + 4;
        }
        // Every folder adjustment is followed by the DPI adjustment.
        AdjustOnDpiChange();
      }

      protected override void AdjustOnThemeChange(bool themed)
      {
        if (themed != lastThemeState)
        {
          Point location = mainForm.fileListView.Location;
          if (themed)
          {
            // The list background is the form image clipped to the list's rectangle; the unthemed
            // branch clips 2 pixels further left.
            mainForm.fileListView.SetBackground(GraphicsUtils.GetBitmapClip((Bitmap)mainForm.BackgroundImage, location.X, location.Y, mainForm.fileListView.Width, mainForm.fileListView.Height));
          }
          else
          {
            mainForm.fileListView.SetBackground(GraphicsUtils.GetBitmapClip((Bitmap)mainForm.BackgroundImage, location.X - 2, location.Y, mainForm.fileListView.Width, mainForm.fileListView.Height));
            if (mainForm.BackgroundImage == null)
              mainForm.fileListView.Refresh();
          }
        }
        lastThemeState = themed;
      }

      protected override void AdjustOnDpiChange()
      {
        // Above 96 DPI the list bottom ends one pixel below categoryBox. With category top 100,
        // height 30 and list top 50, the list height is 81.
        if (mainForm.dpiX > 96f)
        {
          mainForm.fileListView.Height = mainForm.categoryBox.Top + mainForm.categoryBox.Height - mainForm.fileListView.Top + 1;
          mainForm.presetComboBox.PreciseHeight = 34;
        }
      }

      /// <summary>
      /// The themeChanged flag serves as the themed state for both the background and the folder
      /// box.
      /// </summary>
      public override void Adjust(bool themeChanged, bool dpiChanged)
      {
        mainForm.presetComboBox.OnSystemThemeChanged(mainForm.visualStylesEnabled);
        AdjustOnThemeChange(themeChanged);
        AdjustFolderTextBox(themeChanged);
      }

      public void UpdateBackgroundImage()
      {
        ListView.ListViewItemCollection items = mainForm.fileListView.Items;
        ColumnHeader firstColumn = mainForm.fileListView.Columns[0];

        if (items.Count > 0)
        {
          Rectangle rectangle = items[0].Bounds;
          // With 20-pixel rows, 10 items need 200 pixels, so a 180-pixel list turns the background
          // off and narrows column 0 by 22.
          if (rectangle.Height * items.Count > mainForm.fileListView.Height)
          {
            mainForm.fileListView.DrawBackgroundImage = false;
            firstColumn.Width = initialDimensions[firstColumn.ToString()] - 22;
            return;
          }
        }
        mainForm.fileListView.DrawBackgroundImage = true;
        firstColumn.Width = initialDimensions[firstColumn.ToString()];
      }

      public bool HideCategories
      {
        // Write-only; each assignment reruns ArrangeControls.
        set { ArrangeControls(value); }
      }

      public void Refresh()
      {
        UpdateBackgroundImage();
      }

      public void ResetDragMode()
      {
        UpdateBackgroundImage();
      }

      public void SetBorderless(bool borderless)
      {
        AdjustOnThemeChange(borderless);
      }

      public void SetBusy(bool busy)
      {
        mainForm.UseWaitCursor = busy;
      }

      public void ArrangeControls(bool hideCategory)
      {
        if (savedLeft == 0)
          savedLeft = mainForm.presetComboBox.Location.X;

        // Restoring the saved X while subtracting the offset from the width keeps the right edge
        // fixed. Saved 100, current 60 and width 300 give X 100 and width 260.
        int offset = savedLeft - mainForm.presetComboBox.Location.X;
        mainForm.presetComboBox.Location = new Point(savedLeft, mainForm.presetComboBox.Location.Y);
        mainForm.presetComboBox.Size = new Size(mainForm.presetComboBox.Size.Width - offset, mainForm.presetComboBox.Size.Height);

        // Records the width here if none was recorded earlier.
        if (initialDimensions[mainForm.presetComboBox.Name] == 0)
          initialDimensions[mainForm.presetComboBox.Name] = mainForm.presetComboBox.Width;

        if (!hideCategory)
          return;

        mainForm.categoryLabel.Visible = false;
        mainForm.categoryBox.Visible = false;
        // The combo box grows left to categoryBox's X. Width 260 at X 100 with the category at X
        // 20 becomes width 340 at X 20.
        mainForm.presetComboBox.Width = initialDimensions[mainForm.presetComboBox.Name] + (mainForm.presetComboBox.Location.X - mainForm.categoryBox.Location.X);
        mainForm.presetComboBox.Location = new Point(mainForm.categoryBox.Location.X, mainForm.presetComboBox.Location.Y);
      }
    }
  }
}
