/*
 * Part of the main form that lazily builds and caches the conversion engine, the progress window,
 * the tags writer and the options, name-format and tags dialogs, sizing each to the main form and
 * registering it with the localization manager. Converter events arrive on a worker thread, and
 * the handlers marshal them to the UI thread with BeginInvoke or Invoke before touching controls.
 * They then update the progress dialog's lines and bars and the status text. CreateConverter also
 * creates the progress form and hooks its Shown event, so the converter starts sending
 * notifications once that form has been shown.
 */
using System;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Resources;

namespace FreeVideoToApp
{
  public sealed partial class Main : DvsMain
  {
    #region Private methods

    /// <summary>
    /// Creates converter
    /// </summary>
    private IAVConverter CreateConverter()
    {
      // The converter is built and its events subscribed only once; later calls reuse the
      // instance, so handlers are not attached twice.
      if (avConverter == null)
      {
        avConverter = new DVDVideoSoft.AVConverter.AVConverter(Log);
        // CreateTagsWriter returns null when the writer failed to initialize, and that null is
        // passed straight to Init.
        avConverter.Init(CreateTagsWriter(), sourcePath, false);
        avConverter.ProgressChanged += OnConversionProgressChanged;
        avConverter.Complete += OnConversionCompleted;
        avConverter.ItemProcessed += OnItemProcessed;
        avConverter.ProceedToNextItem += OnProceedToNextItem;
        // Building the progress form here guarantees it exists before any conversion; its Shown
        // event tells the converter the client is ready for notifications.
        CreateProgressForm().Shown += new EventHandler(avConverter.ClientIsReadyToReceiveNotifications);
      }
      // Runs on every call, so a changed output folder is applied before each conversion.
      avConverter.SetTempPath(GetOutputFolder());
      return avConverter;
    }
    
    /// <summary>
    /// Gets progress window
    /// </summary>
    /// <returns></returns>
    private FormProgress CreateProgressForm()
    {
      if (progressForm == null)
      {
        // CancelProcessing is the form's stop handler, so stopping from the progress window
        // cancels the conversion.
        progressForm = new FormProgress(new FormProgress.StopProgressHandler(CancelProcessing), this);
        progressForm.ShowProgressInCaption = false;
        FormHelper.AdjustForm(progressForm, GetBaseSize(this));
        locMgr.Add(progressForm);
      }
      return progressForm;
    }

    /// <summary>
    /// Returns media tag writer
    /// </summary>
    /// <returns></returns>
    private IMediaTagsWriter CreateTagsWriter()
    {
      if (tagsWriter == null)
      {
        tagsWriter = new MediaTagsWriter();
        tagsWriter.Init(sourcePath);
        if (tagsWriter.Initialized)
          tagsWriter.SetLogger(Log);
      }
      // Callers get null instead of an uninitialized writer; the failed writer stays cached, so
      // Init is not retried on later calls.
      return tagsWriter != null && tagsWriter.Initialized ? tagsWriter : null;
    }

    /// <summary>
    /// Returns preset editor
    /// </summary>
    /// <returns></returns>
    private IPresetEditor CreatePresetEditor()
    {
      // Unlike the other Create methods this one does not cache: each call fetches the editor
      // again and repeats the registrations below.
      presetEditor = propman.GetCodeObject(PresetEditor_PN) as IPresetEditor;
      if (presetEditor != null)
      {
        // The cast assumes the editor also implements ILocalizable.
        systemThemeChangedEvent += new SystemThemeChangedHandler((presetEditor as ILocalizable).OnSystemThemeChanged);
        locMgr.Add(presetEditor as ILocalizable);
        presetEditor.AdjustForm(GetBaseSize(this));
      }
      // The props provider and tooltip are created even when no editor was found.
      appPropsProvider = new PropsProvider(new RegistryPropsReader(appRegKey));
      toolTip = new ToolTip(components);
      return presetEditor;
    }

    /// <summary>
    /// Returns options form 
    /// </summary>
    /// <returns></returns>
    private OptionsForm CreateOptionsForm()
    {
      if (optionsForm == null)
      {
        optionsForm = new OptionsForm(this);
        FormHelper.AdjustForm(optionsForm, GetBaseSize(this));
        optionsForm.CultureChanged += ApplyCulture;
        optionsForm.AppThemeChanged += LoadTheme;

        optionsForm.CheckUpdatesClicked += OnCheckUpdatesClick;

        Log.Trace("Options form created");
        // Extensions get one chance to modify the options form, after its handlers are attached
        // and before it is registered for localization.
        appExtender.DoAction(Defs.ACT.ModifyOptionsForm.ToString(), optionsForm, null, null);
        locMgr.Add(optionsForm);
      }
      return optionsForm;
    }
    
    /// <summary>
    /// Returns name format form
    /// </summary>
    /// <returns></returns>
    private NameFormatForm CreateNameFormatForm()
    {
      if (nameFormatForm == null)
      {
        nameFormatForm = new NameFormatForm(fixNameTemplates, appRegKey, false);
        FormHelper.AdjustForm(nameFormatForm, GetBaseSize(this));
        locMgr.Add(nameFormatForm);
      }
      return nameFormatForm;
    }

    /// <summary>
    /// Returns tags editor form
    /// </summary>
    /// <returns></returns>
    private TagsForm CreateTagsForm()
    {
      if (tagsForm == null)
      {
        tagsForm = new TagsForm(Log);
        FormHelper.AdjustForm(tagsForm, GetBaseSize(this));
        locMgr.Add(tagsForm);
        // The tags props provider is created together with the form, so only on the first call.
        tagsPropsProvider = new PropsProvider(new RegistryPropsReader(appRegKey));
      }
      return tagsForm;
    }

    /// <summary>
    /// Checks whether multitagging all selected items is allowed or not
    /// </summary>
    /// <returns></returns>
    private bool HasNoTaggableItems()
    {
      // rv turns true once any selected item's output name has a taggable format, and the method
      // returns its negation; with two items where one is taggable it returns false, and with
      // nothing selected it returns true.
      bool rv = false;
      foreach (ListViewItem l in fileListView.SelectedItems)
      {
        // Assumes each selected item's Tag holds a ConversionItem.
        rv |= VideoDefs.IsTaggableFormat((l.Tag as ConversionItem).OutFileName);
      }
      return !rv;
    }
        #endregion

    #region Event handlers

    /// <summary>
    /// Handles event for system theme changed dynamically
    /// </summary>
    /// <param name="visualStylesEnabled"></param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    public override void OnSystemThemeChanged(bool visualStylesEnabled)
    {
      base.OnSystemThemeChanged(visualStylesEnabled);
      presetComboBox.AdjustTheme();
      RefreshBorderStyle(true);
      // Uses the instance field visualStylesEnabled rather than the parameter of the same name.
      visualStylesDisabled = !this.visualStylesEnabled;
      SetTheme(false);
    }
    
    /// <summary>
    /// Handles progress changed done
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private void OnConversionProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      ProgressState state;

      state = e.UserState as ProgressState;
      // On the worker thread the dialog bars are set directly (IsTotal picks the total bar, Value
      // is truncated to int), then the call is re-posted to the UI thread for the status text.
      if (InvokeRequired)
      {
        if (state.IsTotal)
          progressDialog.SetTotalProgress((int)state.Value);
        else
          progressDialog.SetProgress((int)state.Value);
        // At 100 percent the worker thread pauses for finalProgressDelay milliseconds before the UI
        // update is queued, so the final value can be drawn before completion handling follows.
        if (e.ProgressPercentage == 100)
          Thread.Sleep(finalProgressDelay);
        BeginInvoke(new EventHandler<ProgressChangedEventArgs>(OnConversionProgressChanged), new object[] { sender, e });
        return;
      }
      // On the UI thread only total progress changes the status, e.g. a value of 42 gives "42% - "
      // followed by the title with version.
      if (state.IsTotal)
      {
        StringBuilder text = new StringBuilder();
        text.AppendFormat("{0}% - {1}", state.Value, GetAppTitleWithVersion());
        StatusText = text.ToString();
      }
    }

    /// <summary>
    /// Handles convertion process for one item is complete
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private void OnItemProcessed(object sender, ItemProcessedEventArgs e)
    {
      BasicErrorInfo bei;
      StringBuilder errorMsg;
      MediaConvertionException exc;
      VideoDefs.DVSConverterError exceptionCode;

      if (InvokeRequired)//tryRun required since avConverter works in different thread and the method below is in GUI thread
      {
        BeginInvoke(new EventHandler<ItemProcessedEventArgs>(OnItemProcessed), new object[] { sender, e });
        return;
      }

      if (Log.IsTraceEnabled)
        Log.Trace("Calling convertesEnded");

      // The last argument is true when the item failed, that is when State carries a
      // BasicErrorInfo.
      appExtender.DoAction(Defs.ACT.OnItemComplete.ToString(), null, conversionItems[e.Index], !((e.State as BasicErrorInfo) == null));

      bei = e.State as BasicErrorInfo;
      if (bei != null)
      {
        // The two removals drop the current file line and the in-progress marker added by
        // OnProceedToNextItem; both are replaced below by an error-colored line and a new marker.
        progressDialog.RemoveLastProcessString();
        progressDialog.RemoveLastProcessString();
        errorMsg = new StringBuilder(conversionItems[e.Index].FileName);
        exc = bei.Exc as MediaConvertionException;
        if (exc != null)
        {
          exceptionCode = (VideoDefs.DVSConverterError)exc.Code;

          // Only an invalid-preset code adds a reason; any other error shows just the file name.
          if (exceptionCode == VideoDefs.DVSConverterError.INVALID_PRESET)
          {
            errorMsg.AppendFormat(" ({0})", "invalid preset");
          }
        }
        progressDialog.AddProcessString(new ProcessingString(errorMsg.ToString(), progressDialog.GetColor(ProgressColorKind.Error)));
        progressDialog.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
      }

      // This trace is written whether or not State was null.
      if (Log.IsTraceEnabled)
        Log.Trace("e.State is null");
    }    

    [MethodImplAttribute(MethodImplOptions.NoInlining)]
    private void OnProceedToNextItem(object sender, EventArgs<int> e)
    {
      if (InvokeRequired)//tryRun required since avConverter works in different thread and the method below is in GUI thread
      {
        // Synchronous Invoke makes the converter thread wait until the dialog shows the next item,
        // unlike the BeginInvoke calls in the other handlers.
        Invoke(new EventHandler<EventArgs<int>>(OnProceedToNextItem), new object[] { sender, e });
        return;
      }
      // Replaces the in-progress marker with the next file's name in the current color plus a
      // fresh marker, and resets the item bar to 1; OnItemProcessed removes exactly this pair when
      // the item fails.
      progressDialog.RemoveLastProcessString();
      progressDialog.SetProgress(1);
      progressDialog.AddProcessString(new ProcessingString(conversionItems[e.Value].FileName, progressDialog.GetColor(ProgressColorKind.Current)));
      progressDialog.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
    }

        #endregion
    }
}
