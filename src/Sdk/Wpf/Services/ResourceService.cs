using System.Windows;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// The theme brushes that the plug-in's windows take their colours from.
    /// </summary>
    public abstract class ResourceService
    {
        // Kept as object: a field of a WPF type would stop the type loading where WPF is missing.
        private object _resources;

        public ResourceDictionary Resources => (ResourceDictionary) _resources;

        protected abstract bool IsDarkTheme { get; }

        /// <summary>
        /// Fills Resources with the brushes of the current theme.
        /// </summary>
        public void Load()
        {
            _resources = new ResourceDictionary
            {
                ["Background"] = IsDarkTheme ? Brushes.Black : Brushes.White,
                ["Foreground"] = IsDarkTheme ? Brushes.White : Brushes.Black
            };
        }
    }
}
