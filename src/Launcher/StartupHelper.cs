/*
 * Starts the WinForms application by setting visual styles and text rendering, initializing the
 * loader, showing a splash from an embedded bitmap, then building the main form and passing it the
 * splash. Only a successfully built form is run with Application.Run.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Launcher
{
  internal static class StartupHelper
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void StartApplication()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Platform.Interop.LoaderStartup.Initialize();
      string name = Assembly.GetExecutingAssembly().GetName().Name;
      FreeVideoToApp.Main main = null;
      DVDVideoSoft.Utils.Splash splash = null;
      // Any failure to show the splash is swallowed, so splash stays null and startup continues
      // without it.
      try
      {
        splash = DVDVideoSoft.Utils.Splash.ShowSplash(name, new System.Drawing.Bitmap(typeof (FreeVideoToApp.Main).Assembly.GetManifestResourceStream(ResourceLookup.ResourceNames.GetName(8612))));
      }
      catch
      {
      }
      try
      {
        main = new FreeVideoToApp.Main();
        main.SetSplash(splash);
      }
      catch (DVDVideoSoft.AppFxApi.CaughtAndHandledException)
      {
        if (splash != null)
          splash.Close();
        main = null;
      }
      catch (Exception ex)
      {
        if (splash != null)
          splash.Close();
        // Any other exception opens a modal error report with the exception message.
        DVDVideoSoft.DialogForms.ErrorReportForm errorReportForm = new DVDVideoSoft.DialogForms.ErrorReportForm(DVDVideoSoft.Utils.Programs.GetHumanName(name), ex.Message);
        errorReportForm.ProgramPageUrlSubstring = DVDVideoSoft.Utils.Programs.GetProgramPageUrlSubstring(name);
        errorReportForm.Icon = FreeVideoToApp.Properties.Resources.FormIcon;
        errorReportForm.ShowModal(null);
      }
      if (main != null)
        Application.Run(main);
      else if (splash == null)
        return;
      else
        splash.Close();
    }
  }
}
