using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// The host screen of a dialog's view model; View is the dialog's window.
    /// </summary>
    public class AppRouterScreen : IScreen
    {
        // Kept as object: a field of a WPF type would stop the type loading where WPF is missing.
        private object _view;

        public RoutingState Router { get; } = new RoutingState();

        public Window View
        {
            get => (Window) _view;
            set => _view = value;
        }
    }
}
