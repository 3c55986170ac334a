/*
 * Registers up to two plugin-menu buttons, chosen by compile-time flags in Constants, and handles
 * their clicks. The payment button lists orders whose status is at most Bill and lets the user
 * pick one. It then shows a JSON payment template in an on-screen keyboard for editing. Finally,
 * on a background task, it adds an external payment item holding the edited text and pays the
 * order. The other button passes the view manager to IViewService to open a test window. All
 * registrations share one CompositeDisposable, so disposing the handler releases them together.
 */
using System; 
using System.Linq; 
using System.Reactive.Disposables;
using System.Threading; 
using System.Threading.Tasks;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Serilog;

namespace Plugin.App.EventHandlers;

/// <summary>
/// Обработчик нажатия на кастомную кнопку в интерфейсе кассы
/// Обрабатывает события от кнопки и выполняет соответствующие действия
/// </summary>
[Precreation]
public sealed class PluginButtonHandler : IEventsHandler, IDisposable
{
    /// <summary>
    /// Collects the button registrations from the constructor so Dispose can release them in one
    /// call.
    /// </summary>
    private readonly CompositeDisposable _subscription;
    private readonly IOperationService _operations;
    private readonly IViewService _viewService;
    private readonly ILogger _logger;
    private readonly ICredentials _credentials;

    public PluginButtonHandler(IOperationService operations, IViewService viewService, ICredentials credentials, ILogger logger)
    {
        _operations = operations;
        _viewService = viewService;
        _credentials = credentials;
        _logger = logger;
        _subscription = new CompositeDisposable();
        // Both flags are false in Constants as shown, so neither button is registered until they
        // are changed.
        if (Constants.DejavooSilentPayEnabled) _subscription.Add(PluginContext.Integration.AddPluginsMenuButton("Dejavoo", DejavooSilentPay));
        if (Constants.KeyboardTestEnabled) _subscription.Add(PluginContext.Integration.AddPluginsMenuButton("Keyboard test", OnTestButtonCallBack));
    }

    /// <summary>
    /// Обратный вызов по нажатию на тестовую кнопку
    /// </summary>
    private void DejavooSilentPay((IViewManager ViewManager, IReceiptPrinter Printer) arg)
    {
        try
        {
            // Получаем заказы и выводим окно выбора заказа для платежа
            var activeOrders = _operations.GetOrders().Where(o => o.Status <= OrderStatus.Bill).ToList();
            // The option list is built from activeOrders in the same order, so the returned index
            // maps straight back to it. With three orders, the indexes run 0 to 2, and a negative
            // value means nothing was chosen.
            int selectedOrderIndex = arg.ViewManager.ShowChooserPopup("Выбери номер заказа", activeOrders.Select(x => x.Number.ToString()).ToList());
            if (selectedOrderIndex >= 0)
            {
                var selectedOrder = activeOrders[selectedOrderIndex];
                // Пример данных для выполнения оплаты, их можно изменить в Keyboard
                var paymentData = new
                {
                    RequestNumber = selectedOrder.ResultSum,
                    Amount = 2.0D,
                    TipAmount = 4.0D,
                    EcrRefNum = 5656,
                    CardType = "Mastercard",
                    TransType = "Credit",
                    GUID = Guid.NewGuid(),
                    USER = "1234",
                    AUTHKEY = "1234",
                    TPN = "1234",
                    TransDetail = new
                    {
                        InvNum = "z3testnew01"
                    }
                };
                // Whatever text the keyboard returns goes on unparsed as the payment item's custom
                // data.
                string resultJson = arg.ViewManager.ShowKeyboard(
                    "Можешь изменить данные в платеже",
                    Newtonsoft.Json.JsonConvert.SerializeObject(paymentData, Newtonsoft.Json.Formatting.Indented));

                // Запускаем оплату
                Task.Run(() =>
                {
                    try
                    {
                        Thread.Sleep(2000);
                        // Takes the first payment type whose payment system key matches the
                        // literal. FirstOrDefault yields null when none does.
                        var paymentType = _operations.GetPaymentTypes().FirstOrDefault(x => _operations.GetPaymentSystemKey(x) == "dejavoo_card_payment");
                        _operations.AddPaymentItem(selectedOrder.ResultSum, new ExternalPaymentItemAdditionalData { CustomData = resultJson }, paymentType, selectedOrder, _credentials);
                        // Refetches the order by Id after the payment item is added. PayOrder then
                        // receives this refetched order rather than the instance captured before
                        // the change.
                        selectedOrder = _operations.GetOrderById(selectedOrder.Id);
                        _logger.Information("Обновили заказ в коде и собираемся проводит оплату через PayOrder");
                        _operations.PayOrder(selectedOrder, true, _credentials);
                        _logger.Information("Заказ оплачен, мы вышли из метода PayOrder");

                    }
                    catch (Exception ex)
                    {
                        // Nothing awaits this task, so a failure here is only logged and never
                        // reaches the caller.
                        _logger.Error(ex, ex.Message);
                    }
                });
            }
        }
        catch (Exception ex)
        {
            // An error while listing orders or showing the popups is logged, and the click ends
            // without starting a payment.
            _logger.Error(ex, ex.Message);
        }
    }

    /// <summary>
    /// Обратный вызов по нажатию на тестовую кнопку
    /// </summary>
    private void OnTestButtonCallBack((IViewManager ViewManager, IReceiptPrinter Printer) arg)
    {
        try
        {
            _viewService.ShowKeyboardTestWindow(arg.ViewManager);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, ex.Message);
        }
    }

    public void Dispose()
    {
        // Disposing the composite removes every menu button added in the constructor.
        _subscription?.Dispose();
        GC.SuppressFinalize(this);
    }
}
