/*
 * Gathers string keys for the main window and a set of small static helpers that each take loosely
 * typed object arguments, cast them to a specific framework type such as Control, ListView,
 * ComboBox, StringBuilder, FileDialog or ItemListModel, and forward to one member of that type.
 * Almost every helper casts and forwards in a single step, so an argument of the wrong type fails
 * with InvalidCastException at the cast. Some helpers are meant to be used together, for example
 * measuring text with a control's Graphics and font and then setting a column width, or stepping
 * an enumerator with MoveNextEnumerator before reading GetEnumeratorCurrent.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Utils;
using DVDVideoSoft.PresetEditor;
using System.Reflection;


namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		#region CONST_DECLARATION

		/// <summary>
		/// Assigned once in the static constructor and readonly afterwards; three of the four are
		/// fixed literals, while this one is built from Controller.UI_EN.
		/// </summary>
		public static readonly string iTunesPlaylistEnabled_PN;
		public static readonly string LastOutputFolder_PN;
		public static readonly string LastPresetIndex_PN;
		public static readonly string LastCategoryIndex_PN;

		#endregion

		/// <summary>
		/// Runs before the first use of any static member of Main, so all four keys are set before
		/// use; if reading Controller.UI_EN throws here, every later access to Main fails with
		/// TypeInitializationException.
		/// </summary>
		static Main()
		{
			iTunesPlaylistEnabled_PN = Controller.UI_EN + "Tag.xml";
			LastOutputFolder_PN = "LastOutputFolder";
			LastPresetIndex_PN = "LastPresetIndex";
			LastCategoryIndex_PN = "LastCategoryIndex";
		}

		internal static void SetFormIcon(object form, object icon)
		{
			((Form)form).Icon = (Icon)icon;
		}

		internal static void SetControlText(object control, object text)
		{
			((Control)control).Text = (string)text;
		}

		internal static object GetFailedToLoadPresetsText()
		{
			return CommonData.FailedToLoadPresets;
		}

		internal static void SetControlTag(object control, object tag)
		{
			((Control)control).Tag = tag;
		}

		/// <summary>
		/// Uses the culture-sensitive EndsWith overload; a null suffix throws ArgumentNullException
		/// and a null text throws NullReferenceException.
		/// </summary>
		internal static bool EndsWithText(object text, object suffix)
		{
			return ((string)text).EndsWith((string)suffix);
		}

		/// <summary>
		/// string.Concat treats null as empty, so ConcatStrings(null, "a") returns "a" rather than
		/// throwing.
		/// </summary>
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		internal static object GetListViewColumns(object listView)
		{
			return ((ListView)listView).Columns;
		}

		internal static object GetColumnHeaderAt(object columns, int index)
		{
			// An index outside the column count throws ArgumentOutOfRangeException.
			return ((ListView.ColumnHeaderCollection)columns)[index];
		}

		internal static object CreateControlGraphics(object control)
		{
			// The returned Graphics holds a device context and should be released through
			// DisposeObject once measuring is done.
			return ((Control)control).CreateGraphics();
		}

		internal static object GetControlFont(object control)
		{
			return ((Control)control).Font;
		}

		internal static SizeF MeasureTextSize(object graphics, object text, object font)
		{
			// Returns fractional pixels, while SetColumnHeaderWidth takes an int, so a measured
			// width such as 83.4f must be converted, giving 83 when truncated.
			return ((Graphics)graphics).MeasureString((string)text, (Font)font);
		}

		/// <summary>
		/// WinForms treats -1 as fit to the longest item and -2 as fit to the header text, so
		/// negative values are not errors here.
		/// </summary>
		internal static void SetColumnHeaderWidth(object column, int width)
		{
			((ColumnHeader)column).Width = width;
		}

		internal static int GetControlWidth(object control)
		{
			return ((Control)control).Width;
		}

		internal static int GetColumnHeaderWidth(object column)
		{
			return ((ColumnHeader)column).Width;
		}

		internal static int GetListCount(object list)
		{
			// Accepts only List<string>; other string collections must go through
			// GetCollectionCount, which takes any ICollection<string>.
			return ((List<string>)list).Count;
		}

		internal static bool FileExists(object path)
		{
			// Returns false instead of throwing for null, empty or invalid paths, for directories
			// and when access is denied.
			return File.Exists((string)path);
		}

		internal static object GetListViewItems(object listView)
		{
			return ((ListView)listView).Items;
		}

		internal static int GetListViewItemCount(object items)
		{
			return ((ListView.ListViewItemCollection)items).Count;
		}

		internal static object GetListViewItemAt(object items, int index)
		{
			return ((ListView.ListViewItemCollection)items)[index];
		}

		internal static void SetItemSelected(object item, bool selected)
		{
			((ListViewItem)item).Selected = selected;
		}

		internal static void UpdateListBackground(object model)
		{
			((ItemListModel)model).UpdateBackgroundImage();
		}

		internal static int GetSelectedIndex(object listControl)
		{
			return ((ListControl)listControl).SelectedIndex;
		}

		internal static void AddFormShownHandler(object form, object handler)
		{
			((Form)form).Shown += (EventHandler)handler;
		}

		internal static object GetFormIcon(object form)
		{
			return ((Form)form).Icon;
		}

		internal static void AssignFormIcon(object form, object icon)
		{
			((Form)form).Icon = (Icon)icon;
		}

		internal static void SetPresetEditorIcon(object editor, object icon)
		{
			((IPresetEditor)editor).SetIcon((Icon)icon);
		}

		internal static object GetSelectedItems(object listView)
		{
			return ((ListView)listView).SelectedItems;
		}

		internal static object GetSelectedItemsEnumerator(object items)
		{
			// The enumerator starts before the first item, so MoveNextEnumerator must return true
			// before GetEnumeratorCurrent gives a valid item.
			return ((ListView.SelectedListViewItemCollection)items).GetEnumerator();
		}

		internal static object GetEnumeratorCurrent(object enumerator)
		{
			return ((IEnumerator)enumerator).Current;
		}

		internal static object GetItemTag(object item)
		{
			return ((ListViewItem)item).Tag;
		}

		internal static bool MoveNextEnumerator(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// Throws InvalidCastException when the object does not implement IDisposable.
		/// </summary>
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		internal static object GetProgressUserState(object args)
		{
			return ((ProgressChangedEventArgs)args).UserState;
		}

		internal static bool IsInvokeRequired(object control)
		{
			// True when called from a thread other than the one that created the control's handle;
			// in that case control members should be reached through InvokeControl.
			return ((Control)control).InvokeRequired;
		}

		internal static int GetProgressPercentage(object args)
		{
			return ((ProgressChangedEventArgs)args).ProgressPercentage;
		}

		internal static void SleepThread(int milliseconds)
		{
			// Blocks the calling thread; on the UI thread no messages are processed for the whole
			// interval.
			Thread.Sleep(milliseconds);
		}

		internal static object InvokeControl(object control, object method, object args)
		{
			// Runs the delegate on the control's thread and blocks until it returns, passing back
			// its return value; exceptions thrown by the delegate are rethrown to this caller.
			return ((Control)control).Invoke((Delegate)method, (object[])args);
		}

		/// <summary>
		/// The format gets only {0} and {1}. A {2} placeholder throws a FormatException. Returns
		/// the same builder, so calls can be chained.
		/// </summary>
		internal static object AppendFormatWithTwoArgs(object builder, object format, object arg0, object arg1)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0, arg1);
		}

		internal static object AppendFormatWithArgs(object builder, object format, object arg0)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0);
		}

		internal static bool IsCancelled(object args)
		{
			return ((AsyncCompletedEventArgs)args).Cancelled;
		}

		internal static object GetFileIsFailedText()
		{
			return CommonData.FileIsFailed;
		}

		internal static object GetConversionCompleteText()
		{
			return CommonData.ConversionCompleteSuccessful;
		}

		internal static object AppendText(object builder, object text)
		{
			return ((StringBuilder)builder).Append((string)text);
		}

		internal static object GetSomeFilesNotProcessedText()
		{
			return CommonData.SomeFilesWereNotProcessed;
		}

		internal static object GetConversionFailedText()
		{
			return CommonData.ConversionFailed;
		}

		internal static void SetTimerEnabled(object timer, bool enabled)
		{
			((System.Windows.Forms.Timer)timer).Enabled = enabled;
		}

		internal static object GetComboBoxItems(object comboBox)
		{
			return ((ComboBox)comboBox).Items;
		}

		internal static void ClearComboBoxItems(object items)
		{
			((ComboBox.ObjectCollection)items).Clear();
		}

		internal static object GetResourceString(object resourceManager, object name)
		{
			// Looks up the name for the current UI culture and returns null when no such resource
			// exists, which IsNullOrEmptyString can detect.
			return ((ResourceManager)resourceManager).GetString((string)name);
		}

		internal static bool IsNullOrEmptyString(object text)
		{
			return string.IsNullOrEmpty((string)text);
		}

		internal static int AddComboBoxItem(object items, object item)
		{
			// Returns the index of the new item, which can be passed straight to SetSelectedIndex.
			return ((ComboBox.ObjectCollection)items).Add(item);
		}

		internal static int GetComboBoxItemCount(object items)
		{
			return ((ComboBox.ObjectCollection)items).Count;
		}

		internal static void SetSelectedIndex(object listControl, int index)
		{
			((ListControl)listControl).SelectedIndex = index;
		}

		internal static int GetCollectionCount(object collection)
		{
			return ((ICollection<string>)collection).Count;
		}

		internal static bool AreStringsEqual(object first, object second)
		{
			// Ordinal comparison where two nulls are equal, unlike CompareStrings, which is
			// culture-sensitive.
			return (string)first == (string)second;
		}

		internal static void RefreshControl(object control)
		{
			((Control)control).Refresh();
		}

		internal static int IndexOfComboBoxItem(object items, object item)
		{
			// Returns -1 when the item is not in the collection.
			return ((ComboBox.ObjectCollection)items).IndexOf(item);
		}

		internal static object GetManifestResourceStream(object assembly, object name)
		{
			// Returns null when the assembly has no resource with that exact, case-sensitive name.
			return ((Assembly)assembly).GetManifestResourceStream((string)name);
		}

		internal static void SetButtonImage(object button, object image)
		{
			((ButtonBase)button).Image = (Image)image;
		}

		internal static void SetControlVisible(object control, bool visible)
		{
			((Control)control).Visible = visible;
		}

		internal static void SetFileDialogFilter(object dialog, object filter)
		{
			((FileDialog)dialog).Filter = (string)filter;
		}

		internal static object GetFileDialogFilter(object dialog)
		{
			return ((FileDialog)dialog).Filter;
		}

		internal static void AddSelectedIndexChangedHandler(object comboBox, object handler)
		{
			((ComboBox)comboBox).SelectedIndexChanged += (EventHandler)handler;
		}

		internal static bool IsControlVisible(object control)
		{
			return ((Control)control).Visible;
		}

		internal static object ConcatThreeStrings(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		internal static void CopyFile(object source, object destination)
		{
			// Does not overwrite, so an existing destination file throws IOException.
			File.Copy((string)source, (string)destination);
		}

		internal static object ConcatStringArray(object parts)
		{
			// A null array throws ArgumentNullException, while null elements count as empty.
			return string.Concat((string[])parts);
		}

		internal static object GetDirectoryName(object path)
		{
			// Returns null for a root path such as "C:\\".
			return Path.GetDirectoryName((string)path);
		}

		internal static object GetFileNameWithoutExtension(object path)
		{
			// For "C:\\v\\clip.mp4" this gives "clip", and GetFileExtension gives ".mp4", with the
			// dot included.
			return Path.GetFileNameWithoutExtension((string)path);
		}

		internal static object GetFileExtension(object path)
		{
			return Path.GetExtension((string)path);
		}

		internal static void MoveFile(object source, object destination)
		{
			// Throws IOException when the destination already exists.
			File.Move((string)source, (string)destination);
		}

		internal static object GetSelectedIndices(object listView)
		{
			return ((ListView)listView).SelectedIndices;
		}

		internal static int GetSelectedIndexCount(object indices)
		{
			return ((ListView.SelectedIndexCollection)indices).Count;
		}

		internal static void SetControlEnabled(object control, bool enabled)
		{
			((Control)control).Enabled = enabled;
		}

		internal static bool IsControlEnabled(object control)
		{
			return ((Control)control).Enabled;
		}

		internal static int GetSelectedItemCount(object items)
		{
			return ((ListView.SelectedListViewItemCollection)items).Count;
		}

		internal static object GetSelectedIndicesEnumerator(object indices)
		{
			return ((ListView.SelectedIndexCollection)indices).GetEnumerator();
		}

		internal static object GetControlText(object control)
		{
			return ((Control)control).Text;
		}

		internal static void SuspendControlLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		internal static void ResumeControlLayout(object control)
		{
			((Control)control).ResumeLayout();
		}

		internal static void SetCategoriesHidden(object model, bool value)
		{
			((ItemListModel)model).ArrangeControls(value);
		}

		internal static object GetConversionProgressText()
		{
			return CommonData.ConversionProgress;
		}

		internal static void RemoveSelectedIndexChangedHandler(object comboBox, object handler)
		{
			((ComboBox)comboBox).SelectedIndexChanged -= (EventHandler)handler;
		}

		internal static void SetListBusy(object model, bool busy)
		{
			((ItemListModel)model).SetBusy(busy);
		}

		internal static void SetListViewBorderStyle(object listView, BorderStyle style)
		{
			((ListView)listView).BorderStyle = style;
		}

		internal static void SetTextBoxBorderStyle(object textBox, BorderStyle style)
		{
			((TextBoxBase)textBox).BorderStyle = style;
		}

		internal static object GetComboBoxSelectedItem(object comboBox)
		{
			return ((ComboBox)comboBox).SelectedItem;
		}

		internal static object CombinePath(object first, object second)
		{
			// When the second path is rooted it wins, so combining "C:\\out" with "D:\\x" gives
			// "D:\\x".
			return Path.Combine((string)first, (string)second);
		}

		internal static object GetListViewItemsEnumerator(object items)
		{
			return ((ListView.ListViewItemCollection)items).GetEnumerator();
		}

		internal static object GetListViewItemText(object item)
		{
			return ((ListViewItem)item).Text;
		}

		internal static int CompareStrings(object first, object second, bool ignoreCase)
		{
			// Returns negative, zero or positive by culture-sensitive order, with ignoreCase
			// deciding whether "a" and "A" compare equal.
			return string.Compare((string)first, (string)second, ignoreCase);
		}

		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		internal static double PowerOf(double x, double y)
		{
			return Math.Pow(x, y);
		}

		internal static object SubstringOf(object text, int startIndex, int length)
		{
			// Throws ArgumentOutOfRangeException when startIndex plus length passes the end;
			// "abcdef" with 2 and 3 gives "cde".
			return ((string)text).Substring(startIndex, length);
		}

		internal static object AddListViewItem(object items, object text)
		{
			// Returns the new item so sub-items can be added; SubItems already holds the item text
			// at index 0, so the first AddSubItem call fills column 1.
			return ((ListView.ListViewItemCollection)items).Add((string)text);
		}

		internal static object GetListViewItemSubItems(object item)
		{
			return ((ListViewItem)item).SubItems;
		}

		internal static object AddSubItem(object subItems, object text)
		{
			return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
		}

		internal static int GetTrackCount(object tracks)
		{
			return ((ICollection<TrackSet.BasicTrackInfo>)tracks).Count;
		}

		internal static void ClearIntList(object list)
		{
			((List<int>)list).Clear();
		}

		internal static void SetItemTag(object item, object tag)
		{
			((ListViewItem)item).Tag = tag;
		}

		internal static int GetItemIndex(object item)
		{
			// Index is -1 when the item does not belong to a ListView.
			return ((ListViewItem)item).Index;
		}

		internal static object GetSelectedItemAt(object items, int index)
		{
			return ((ListView.SelectedListViewItemCollection)items)[index];
		}

		internal static DialogResult ShowCommonDialog(object dialog)
		{
			// Modal: blocks until the dialog closes and returns how it was closed.
			return ((CommonDialog)dialog).ShowDialog();
		}

		internal static object GetSelectedPath(object dialog)
		{
			return ((FolderBrowserDialog)dialog).SelectedPath;
		}

		internal static bool FocusControl(object control)
		{
			// Returns false when the control cannot take focus, for example while it is hidden or
			// disabled.
			return ((Control)control).Focus();
		}

		internal static object CreateDirectory(object path)
		{
			// Creates any missing parent folders and does nothing if the folder already exists,
			// returning its DirectoryInfo in both cases.
			return Directory.CreateDirectory((string)path);
		}
	}
}
