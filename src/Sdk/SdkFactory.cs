using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using Autofac;
using LazyCache;
using Plugin.App.Extensions;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;

namespace Plugin.Sdk
{
    /// <summary>
    /// The plug-in's start: the front creates it from the assembly attribute and disposes it on
    /// unload.
    /// </summary>
    public sealed class SdkFactory : IFrontPlugin
    {
        private readonly CompositeDisposable _subscription = new CompositeDisposable();
        private readonly IContainer _container;
        private readonly ILogger _logger;

        public SdkFactory()
        {
            var assembly = typeof(SdkFactory).Assembly;
            var builder = new ContainerBuilder();

            builder.RegisterInstance(PluginContext.Operations);
            builder.RegisterInstance(PluginContext.Notifications);
            builder.RegisterInstance(PluginContext.Integration);
            builder.RegisterInstance<IAppCache>(new CachingService());
            builder.Register(c => new LoggerConfiguration()
                    .WriteTo.File(Path.Combine(PluginContext.Integration.DataStorageFolder,
                        c.Resolve<IGeneralConstantsService>().ProjectName + ".log"))
                    .CreateLogger())
                .As<ILogger>().SingleInstance();
            builder.Register(c => c.Resolve<IOperationService>()
                    .AuthenticateByPin(c.Resolve<IGeneralConstantsService>().IikoUserPin))
                .SingleInstance();

            // Services, view models and views, under their interfaces, themselves and an abstract
            // base such as BaseConfigurationService<T>. The scans load every type of the assembly,
            // so none may need WPF to load: WPF objects are kept in object fields.
            builder.RegisterAssemblyTypes(assembly)
                .Where(type => Regex.IsMatch(type.Namespace ?? "", @"\.(Services|ViewModels|Views)\b"))
                .AsImplementedInterfaces()
                .As(type => type.BaseType.IsAbstract ? new[] { type, type.BaseType } : new[] { type });

            builder.RegisterAssemblyTypes(assembly)
                .Where(type => type.IsDefined(typeof(PrecreationAttribute), false))
                .As<IEventsHandler>()
                .SingleInstance()
                .AutoActivate();

            builder.AddAndRegisterTestPaymentProcessor(assembly, _subscription);

            _container = builder.Build();
            _logger = _container.Resolve<ILogger>();

            // A payment processor registers with the front when it is resolved.
            foreach (var processorType in _container.ComponentRegistry.Registrations
                         .Select(registration => registration.Activator.LimitType)
                         .Where(typeof(IPaymentProcessor).IsAssignableFrom))
            {
                _container.Resolve(processorType);
            }

            var constants = _container.Resolve<IGeneralConstantsService>();
            _logger.Information("{Project} {Version} started", constants.ProjectName, constants.ReleaseVersion);
        }

        public void Dispose()
        {
            _logger.Information("Plugin stopped");
            // Releases the payment registrations, then the handlers' subscriptions and the log.
            _subscription.Dispose();
            _container.Dispose();
        }
    }
}
