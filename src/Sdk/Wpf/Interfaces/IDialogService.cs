using System.Windows;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;

namespace Plugin.Sdk.Wpf.Interfaces
{
    /// <summary>
    /// Shows the plug-in's modal windows.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Resolves the view model with the parameters and shows its view on the screen.
        /// </summary>
        void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters)
            where TViewModel : class;

        void ShowNotification(string title, string message, string buttonText);
    }
}
