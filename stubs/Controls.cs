// Stand-in for the maker's DVDVideoSoft.Controls library (no registry serves it): the two-line
// preset box and the skinned file list, with the members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;

namespace DVDVideoSoft.Controls
{
    public static class GuiLib
    {
        /// <summary>One two-line item per preset: its name, then its description.</summary>
        public static List<CustomListItem<CustomListItemRow>> CreateCustomItemsList(IEnumerable<Preset> presets)
        {
            return presets.Select(p => new CustomListItem<CustomListItemRow>(p, new[] { new CustomListItemRow(p.Name), new CustomListItemRow(p.Description) })).ToList();
        }
    }

    /// <summary>A drop-down list whose items show two lines, each in its own font.</summary>
    public class DoubleCombo : ComboBox
    {
        public Font Line1Font { get; set; }
        public Font Line2Font { get; set; }
        public bool DynamicItemHeight { get; set; }

        public int PreciseHeight
        {
            get { return ItemHeight; }
            set { ItemHeight = value; }
        }

        public void SetItems(IEnumerable<CustomListItem<CustomListItemRow>> items)
        {
            BeginUpdate();
            Items.Clear();
            Items.AddRange(items.Cast<object>().ToArray());
            EndUpdate();
        }

        /// <summary>The index of the item that stands for the object, or -1.</summary>
        public int IndexOf(object obj)
        {
            for (int i = 0; i < Items.Count; i++)
                if ((Items[i] as CustomListItem<CustomListItemRow>)?.Object == obj)
                    return i;
            return -1;
        }

        public void AdjustTheme()
        {
            RefreshItems();
        }

        public void OnSystemThemeChanged(bool visualStylesEnabled)
        {
            AdjustTheme();
            Invalidate();
        }

        Font FontOf(int line)
        {
            return (line == 0 ? Line1Font : Line2Font) ?? Font;
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            if (DynamicItemHeight)
                e.ItemHeight = FontOf(0).Height + FontOf(1).Height + 4;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            e.DrawBackground();
            var item = e.Index >= 0 && e.Index < Items.Count ? Items[e.Index] as CustomListItem<CustomListItemRow> : null;
            if (item != null)
            {
                Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                float y = e.Bounds.Top + 1;
                // A box too low for both lines (the closed box) shows the first line alone.
                for (int line = 0; line < item.Rows.Count && line < 2 && (line == 0 || y + FontOf(line).Height <= e.Bounds.Bottom); line++)
                {
                    TextRenderer.DrawText(e.Graphics, item.Rows[line].Text, FontOf(line), new Point(e.Bounds.Left + 2, (int)y), color);
                    y += FontOf(line).Height;
                }
            }
            e.DrawFocusRectangle();
        }
    }

    /// <summary>A details list that may draw a clip of the window's background behind its rows.</summary>
    public class SkinListView : ListView
    {
        Bitmap background;
        bool drawBackgroundImage;

        public bool DrawBackgroundImage
        {
            get { return drawBackgroundImage; }
            set
            {
                drawBackgroundImage = value;
                BackgroundImage = value ? background : null;
            }
        }

        public void SetBackground(Bitmap bitmap)
        {
            background = bitmap;
            BackgroundImage = drawBackgroundImage ? background : null;
        }

        /// <summary>Redraws the list, and with eraseBackground its background as well.</summary>
        public void Refresh(bool eraseBackground)
        {
            if (eraseBackground)
                Invalidate();
            Refresh();
        }
    }
}
