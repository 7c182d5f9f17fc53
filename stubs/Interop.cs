// Stand-in for the Windows-only uxtheme.dll call (Mono has none): the answer comes from whether
// Windows Forms renders with visual styles.
using System.Windows.Forms;

namespace Platform.Interop
{
    public static class NativeMethods
    {
        /// <summary>Non-zero when visual styles are active.</summary>
        public static int IsThemeActive()
        {
            return Application.RenderWithVisualStyles ? 1 : 0;
        }
    }
}
