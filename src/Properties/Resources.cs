using System.Drawing;

namespace FreeVideoToApp.Properties
{
  /// <summary>The images of the program, embedded under their own names.</summary>
  internal static class Resources
  {
    internal static Icon FormIcon
    {
      get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("FormIcon.ico")); }
    }

    internal static Image Play
    {
      get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Play.png")); }
    }
  }
}
