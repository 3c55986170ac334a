// Stand-in for the front's API contract (Resto.Front.Api): the plug-in contract, the context the
// front fills in, and the services the plug-in calls, with only the members that it uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// What the front creates from the plug-in's assembly attribute and disposes on unload.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// Names the API version the plug-in is built for and the type the front starts it with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class PluginApiVersionAttribute : Attribute
    {
        public PluginApiVersionAttribute(string version)
        {
            Version = version;
        }

        public string Version { get; }
        public Type SdkFactory { get; set; }
    }

    /// <summary>
    /// The front's services, set by the front before it creates the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);
        IReadOnlyList<IOrder> GetOrders();
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        void AddPaymentItem(decimal sum, IPaymentItemAdditionalData additionalData, IPaymentType paymentType,
            IOrder order, ICredentials credentials);
        void PayOrder(IOrder order, bool printCheque, ICredentials credentials);
        IDisposable RegisterPaymentSystem(IPaymentProcessor processor, bool canProcessPaymentsInBackground,
            FiscalPaymentTypeGroup group);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<IReadOnlyList<IUser>> UserSessionChanged { get; }
        HandledEvent<(string Barcode, IOrder Order, IOperationService Operations, IViewManager ViewManager)> OrderEditBarcodeScanned { get; }
    }

    public interface IPluginIntegrationService
    {
        string ConfigsFolder { get; }
        string DataStorageFolder { get; }
        IDisposable AddPluginsMenuButton(string caption, Action<(IViewManager ViewManager, IReceiptPrinter Printer)> callback);
    }

    /// <summary>
    /// A front event whose subscribers may mark it handled: the first that returns true ends it.
    /// </summary>
    public sealed class HandledEvent<T>
    {
        private readonly List<Func<T, bool>> _handlers = new List<Func<T, bool>>();

        public IDisposable Subscribe(Func<T, bool> handler)
        {
            lock (_handlers) _handlers.Add(handler);
            return Disposable.Create(() => { lock (_handlers) _handlers.Remove(handler); });
        }

        public bool Raise(T args)
        {
            Func<T, bool>[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();
            return handlers.Any(handler => handler(args));
        }
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        public static IOrder GetOrderById(this IOperationService operations, Guid id)
        {
            return operations.GetOrders().Single(order => order.Id == id);
        }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>
        /// Returns the chosen position in the list, or a negative value when nothing is chosen.
        /// </summary>
        int ShowChooserPopup(string title, IReadOnlyList<string> items);
        string ShowKeyboard(string title, string initialText);
        bool CheckAdminPermission();
    }

    public interface IReceiptPrinter
    {
    }
}
