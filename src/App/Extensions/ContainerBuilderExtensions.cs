/*
 * Registers every IPaymentProcessor type in a given assembly with Autofac as a single instance.
 * When an instance is activated, it is registered as a payment system with the front API, and the
 * returned registration is added to the caller's CompositeDisposable, which ties its lifetime to
 * that composite. Registration failures are logged instead of thrown, so activation still
 * completes.
 */
using System;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.App.Extensions
{
    public static class ContainerBuilderExtensions
    {
        public static ContainerBuilder AddAndRegisterTestPaymentProcessor(this ContainerBuilder builder, Assembly assembly,
            CompositeDisposable subscription)
        {
            // Registration with the front happens only when a processor is first resolved, not
            // when the container is built. Because of SingleInstance, that happens once per
            // processor type in the container.
            builder.RegisterAssemblyTypes(assembly)
                .Where(type => typeof(IPaymentProcessor).IsAssignableFrom(type))
                .SingleInstance()
                .OnActivated(args =>
                {
                    var logger = args.Context.Resolve<ILogger>();
                    var processor = args.Instance as IPaymentProcessor;
                    try
                    {
                        // PluginContext is reached statically here, not through the container.
                        // Only the registration result is kept.
                        subscription.Add(PluginContext.Operations.RegisterPaymentSystem(processor, true,
                            FiscalPaymentTypeGroup.Default));
                        logger.Information("Payment processor {ProcessorName} was registered.",
                            processor.GetType().Name);
                    }
                    catch (LicenseRestrictionException ex)
                    {
                        // A license restriction is logged as information together with the
                        // exception. A PaymentSystemRegistrationException is logged as information
                        // without it, and any other exception is logged as an error. In every case
                        // the processor instance is still handed back by Autofac.
                        logger.Information(ex, "Payment processor {ProcessorName} wasn't registered.",
                            processor.GetType().Name);
                    }
                    catch (PaymentSystemRegistrationException)
                    {
                        logger.Information("Payment processor {ProcessorName} already registered.",
                            processor.GetType().Name);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, ex.Message);
                    }
                });

            return builder;
        }
    }
}
