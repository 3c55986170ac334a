/*
 * Logs every barcode scanned while an order is being edited, sorting each scan into one of three
 * log messages by its leading characters. The constructor subscribes OnBarcodeScanned to the
 * notification service's OrderEditBarcodeScanned stream only when
 * Constants.ChestnyZnakTestsEnabled is set. Otherwise the held subscription is Disposable.Empty,
 * so Dispose behaves the same either way. Every path through the callback returns false, including
 * the one taken after an exception.
 */
using System;
using System.Reactive.Disposables;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.EventHandlers
{
    /// <summary>
    /// All wiring happens in the constructor, so the subscription lives from construction until
    /// Dispose.
    /// </summary>
    [Precreation]
    public sealed class BarcodeScanHandler : IEventsHandler
    {
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger;

        public BarcodeScanHandler(INotificationService notificationService, IOperationService operationService,
            ICredentials credentials, ILogger logger)
        {
            _notificationService = notificationService;
            _operationService = operationService;
            _credentials = credentials;
            _logger = logger;

            // Putting the chosen subscription, or Disposable.Empty, into a CompositeDisposable
            // lets Dispose release it without checking the flag again.
            _subscription = new CompositeDisposable
            {
                Constants.ChestnyZnakTestsEnabled
                    ? _notificationService.OrderEditBarcodeScanned.Subscribe(OnBarcodeScanned)
                    : Disposable.Empty
            };
        }
        
        private bool OnBarcodeScanned(
            (string Barcode, IOrder Order, IOperationService Operations, IViewManager ViewManager) arg)
        {
            try
            {
                // The first branch needs a leading "01" and a "21" anywhere in the string, so
                // "0121" matches it. A barcode that starts with "01" but has no "21" falls to the
                // second branch, and everything else gets the plain log line.
                if (arg.Barcode.StartsWith("01") && arg.Barcode.Contains("21"))
                {
                    _logger.Information("{Method} (Точно честный знак) barcode: {Bar}", nameof(OnBarcodeScanned), arg.Barcode);
                }
                else if (arg.Barcode.StartsWith("01"))
                {
                    _logger.Information("{Method} (Возможно это честный знак) barcode: {Bar}", nameof(OnBarcodeScanned), arg.Barcode);
                }
                else
                {
                    _logger.Information("{Method} barcode: {Bar}", nameof(OnBarcodeScanned), arg.Barcode);
                }
                
                return false;
            }
            catch (Exception ex)
            {
                // A null Barcode or a logging failure ends up here. The error is logged and the
                // same false result is returned, so the exception does not reach the notification
                // stream.
                _logger.Error(ex, ex.Message);
                
                return false;
            }
        }
        
        public void Dispose()
        {
            // After this, OnBarcodeScanned is no longer called for new scans.
            _subscription?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
