/*
 * Starts the application through StartupHelper on an STA main thread.
 */
using System;

namespace Launcher
{
  internal static class Program
  {
    [STAThread]
    private static void Main()
    {
      StartupHelper.StartApplication();
    }
  }
}
