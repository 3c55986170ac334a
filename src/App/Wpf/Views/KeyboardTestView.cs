using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// The keyboard test form: an input for each text of the view model, the theme switch, Save
    /// and Close.
    /// </summary>
    public sealed class KeyboardTestView : IView<KeyboardTestViewModel>
    {
        public object CreateContent(KeyboardTestViewModel viewModel)
        {
            var panel = new StackPanel { Margin = new Thickness(10), Width = 320 };
            foreach (var property in new[]
                     {
                         "IikoInput1", "IikoInputPassword", "IikoInputLimited", "IikoInputPincode", "IikoInputDate",
                         "IikoInputPhoneNumber", "Input", "Password", "Limited", "Pincode", "Date", "PhoneNumber"
                     })
            {
                var input = new TextBox();
                input.SetBinding(TextBox.TextProperty, property);
                panel.Children.Add(new TextBlock { Text = property });
                panel.Children.Add(input);
            }

            var darkMode = new CheckBox { Content = "DarkMode", Margin = new Thickness(0, 10, 0, 0) };
            darkMode.SetBinding(ToggleButton.IsCheckedProperty, "DarkMode");
            panel.Children.Add(darkMode);
            foreach (var (caption, command) in new[] { ("Save", "SaveConfigCommand"), ("Close", "CloseCommand") })
            {
                var button = new Button { Content = caption, Margin = new Thickness(0, 10, 0, 0) };
                button.SetBinding(ButtonBase.CommandProperty, command);
                panel.Children.Add(button);
            }

            var content = new ScrollViewer { Content = panel };
            // The config is loaded when the window opens. The bindings read the view model once it
            // has loaded, since its properties raise no change notification without the weaver.
            content.Loaded += (sender, args) => viewModel.LoadConfigCommand.Execute()
                .Subscribe(_ => ((FrameworkElement) sender).Dispatcher.Invoke(() =>
                    ((FrameworkElement) sender).DataContext = viewModel));
            return content;
        }
    }
}
