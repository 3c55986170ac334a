using System.Windows;

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>
        /// The work area of the primary screen.
        /// </summary>
        public static Rect GetPrimaryScreen() => SystemParameters.WorkArea;
    }
}
