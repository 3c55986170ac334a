/*
 * Sets a plug-in window's owner to the main window of the process it runs in, using
 * WindowInteropHelper with a raw window handle; any other attaching type leaves the owner unset.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Plugin.Sdk.Wpf.Enums;

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Sets the window's owner as the attaching type says.
        /// </summary>
        public static void AttachTo(this Window window, ProcessAttachingType attachingType)
        {
            if (attachingType == ProcessAttachingType.ToIikoFront)
            {
                new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;
            }
        }
    }
}
