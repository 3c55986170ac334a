/*
 * Opens the keyboard test window as a dialog on the primary screen, attached to the front process,
 * and passes the caller's IViewManager to KeyboardTestViewModel.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api.UI;

namespace Plugin.App.Services
{
    public class ViewService : IViewService
    {
        private readonly IDialogService _dialogService;

        public ViewService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public void ShowKeyboardTestWindow(IViewManager viewManager)
        {
            // The NamedParameter name must match the view model's constructor parameter
            // "viewManager" exactly; renaming either side breaks the resolve.
            _dialogService.ShowDialog<KeyboardTestViewModel>(
                ProcessAttachingType.ToIikoFront,
                ScreenHelper.GetPrimaryScreen(),
                new NamedParameter("viewManager", viewManager));
        }
    }
}
