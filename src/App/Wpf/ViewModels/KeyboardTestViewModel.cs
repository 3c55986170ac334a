/*
 * Backs a window for editing the keyboard test strings and the dark-mode flag. LoadConfigCommand
 * reads both stored configs and copies every field into the bound reactive properties on the
 * main-thread scheduler. SaveConfigCommand builds new config objects from those properties and
 * saves them on a background task, but only when ViewManager.CheckAdminPermission() returns true;
 * otherwise it shows a notification dialog. Closing the window after a save and showing the dialog
 * both go through the window's dispatcher. Exceptions from either command are logged through
 * ThrownExceptions subscriptions held in _disposables.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.UI;
using Serilog;
using Splat;

namespace Plugin.App.Wpf.ViewModels
{
    public class KeyboardTestViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly CompositeDisposable _disposables;
        private readonly ILogger _logger;
        private readonly BaseConfigurationService<KeyboardConfig> _configurationService;
        private readonly BaseConfigurationService<TestSdkConfig> _pluginConfigService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// These hold what the last LoadConfig read. SaveConfig does not use them and builds fresh
        /// objects from the properties instead.
        /// </summary>
        private KeyboardConfig _config;
        private TestSdkConfig _pluginConfig;


        /// <summary>
        /// IikoInput1 maps to KeyboardConfig.IikoInput. Every other property has the same name as
        /// the config field it is copied to and from.
        /// </summary>
        [Reactive]
        public string IikoInput1 { get; set; }
        [Reactive]
        public string IikoInputPassword { get; set; }
        [Reactive]
        public string IikoInputLimited { get; set; }
        [Reactive]
        public string IikoInputPincode { get; set; }
        [Reactive]
        public string IikoInputDate { get; set; }
        [Reactive]
        public string IikoInputPhoneNumber { get; set; }

        [Reactive] 
        public string Input { get; set; }
        [Reactive] 
        public string Password { get; set; }
        [Reactive] 
        public string Limited { get; set; }
        [Reactive] 
        public string Pincode { get; set; }
        [Reactive] 
        public string Date { get; set; }
        [Reactive] 
        public string PhoneNumber { get; set; }

        [Reactive]
        public bool DarkMode { get; set; }
        
        /// <summary>
        /// Requires HostScreen to be an AppRouterScreen with a View. SaveConfig uses this window
        /// dispatcher to get back onto the UI thread from its background task.
        /// </summary>
        public System.Windows.Threading.Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;

        public KeyboardTestViewModel(ILogger logger, BaseConfigurationService<KeyboardConfig> configurationService,
            BaseConfigurationService<TestSdkConfig> pluginConfigService, IScreen screen, IViewManager viewManager,
            IDialogService dialogService)
        {
            HostScreen = screen;
            _configurationService = configurationService;
            _pluginConfigService = pluginConfigService;
            ViewManager = viewManager;
            _dialogService = dialogService;
            _logger = logger;

            // CreateFromObservable calls LoadConfig or SaveConfig each time the command executes.
            // While a run is in progress, ReactiveUI keeps that command from executing again.
            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);

            // Subscribing to ThrownExceptions routes command errors to the log. Without a
            // subscriber, ReactiveUI would hand them to its default exception handler.
            _disposables = new CompositeDisposable
            {
                LoadConfigCommand.ThrownExceptions.Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                SaveConfigCommand.ThrownExceptions.Subscribe(ex => { _logger.Error(ex, ex.Message); })
            };
        }
        
        public string UrlPathSegment => "KeyboardTestView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        /// <summary>
        /// Closes the window through the host screen's view without saving anything.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create(
            (HostScreen as AppRouterScreen).View.Close);

        public IObservable<Unit> LoadConfig()
        {
            // The scheduler runs the whole copy on the UI thread, so the [Reactive] setters raise
            // change notifications where the bindings expect them. The configuration reads also
            // run there.
            return Observable.Start(() =>
            {
                _config = _configurationService.Get();
                IikoInput1 = _config.IikoInput;
                IikoInputPassword = _config.IikoInputPassword;
                IikoInputLimited = _config.IikoInputLimited;
                IikoInputPincode = _config.IikoInputPincode;
                IikoInputDate = _config.IikoInputDate;
                IikoInputPhoneNumber = _config.IikoInputPhoneNumber;
                
                Input = _config.Input;
                Password = _config.Password;
                Limited = _config.Limited;
                Pincode = _config.Pincode;
                Date = _config.Date;
                PhoneNumber = _config.PhoneNumber;

                // The plugin config is read after the keyboard config. If the first Get throws,
                // DarkMode keeps its previous value and the error surfaces through
                // ThrownExceptions.
                _pluginConfig = _pluginConfigService.Get();

                DarkMode = _pluginConfig.DarkMode;
            }, RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> SaveConfig()
        {
            // Task.Factory.StartNew moves the permission check and both saves onto a pool thread.
            // The main-thread scheduler given to StartAsync only decides where the completion is
            // delivered, not where the work runs.
            return Observable.StartAsync(() => System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // When this returns true, both configs are saved and the window closes. When it
                // returns false, nothing is saved and the window stays open.
                if (ViewManager.CheckAdminPermission())
                {
                    // The keyboard config is saved first. If that Save throws, the plugin config
                    // is not saved and the window does not close.
                    _configurationService.Save(new KeyboardConfig
                    {
                        IikoInput = IikoInput1,
                        IikoInputPassword = IikoInputPassword,
                        IikoInputLimited = IikoInputLimited,
                        IikoInputPincode = IikoInputPincode,
                        IikoInputDate = IikoInputDate,
                        IikoInputPhoneNumber = IikoInputPhoneNumber,
                        Input = Input,
                        Password = Password,
                        Limited = Limited,
                        Pincode = Pincode,
                        Date = Date,
                        PhoneNumber = PhoneNumber
                    });

                    _pluginConfigService.Save(new TestSdkConfig
                    {
                        DarkMode = DarkMode
                    });
                    
                    // Invoke is needed because this code runs on a pool thread; it blocks until
                    // the close has run on the window's thread.
                    Dispatcher.Invoke(() => (HostScreen as AppRouterScreen).View.Close());
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("Ошибка",
                            "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.",
                            "Назад");
                    });
                }
            }), RxApp.MainThreadScheduler);
        }
    }
}
