// Stand-ins for the loader that hides the program's own strings and resource names. Nothing is
// decoded: each id is answered with its own key (its decimal digits), and every resource, setting
// and text keyed by a hidden name is keyed by that key.
namespace Platform.Interop
{
  internal static class Loader
  {
    internal static string GetString(int id)
    {
      return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  internal static class LoaderStartup
  {
    /// <summary>The loader's start-up hook: with nothing hidden to unpack, it has nothing to start.</summary>
    internal static void Initialize()
    {
    }
  }
}

namespace ResourceLookup
{
  internal static class ResourceNames
  {
    internal static string GetName(int id)
    {
      return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
