using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Builds the windows only when one is shown, so nothing of WPF is touched at start.
    /// </summary>
    public sealed class DialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;

        public DialogService(ILifetimeScope scope)
        {
            _scope = scope;
        }

        /// <summary>
        /// Runs the window on a thread of its own, as WPF needs an STA thread whatever thread the
        /// front calls from, and returns when it closes. A failure there is rethrown to the caller.
        /// </summary>
        public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters)
            where TViewModel : class
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var routerScreen = new AppRouterScreen();
                    var viewModel = _scope.Resolve<TViewModel>(
                        parameters.Append(new TypedParameter(typeof(IScreen), routerScreen)));
                    var content = _scope.Resolve<IView<TViewModel>>().CreateContent(viewModel);
                    routerScreen.View = CreateWindow(content, attachingType, screen);
                    routerScreen.View.ShowDialog();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Called on a window's thread; the button closes the notification.
        /// </summary>
        public void ShowNotification(string title, string message, string buttonText)
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            panel.Children.Add(new Button { Content = buttonText, IsCancel = true, Margin = new Thickness(0, 10, 0, 0) });
            var window = CreateWindow(panel, ProcessAttachingType.ToIikoFront, ScreenHelper.GetPrimaryScreen());
            window.Title = title;
            window.ShowDialog();
        }

        private Window CreateWindow(object content, ProcessAttachingType attachingType, Rect screen)
        {
            var window = new Window
            {
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            window.Resources.MergedDictionaries.Add(_scope.Resolve<ResourceService>().Resources);
            window.SetResourceReference(Control.BackgroundProperty, "Background");
            window.SetResourceReference(Control.ForegroundProperty, "Foreground");
            // Centres the window on the screen once its size is known.
            window.Loaded += (sender, args) =>
            {
                var loaded = (Window) sender;
                loaded.Left = screen.Left + (screen.Width - loaded.ActualWidth) / 2;
                loaded.Top = screen.Top + (screen.Height - loaded.ActualHeight) / 2;
            };
            window.AttachTo(attachingType);
            return window;
        }
    }
}
