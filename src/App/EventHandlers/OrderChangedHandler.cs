/*
 * Reacts to order updates and user-session changes from the front API, with each reaction switched
 * on by its own Constants flag. The constructor builds one stream of updated orders, dropping
 * events other than Updated and keeping only the order entity. Up to four handlers subscribe to
 * that stream and one subscribes to UserSessionChanged, and every subscription goes into a
 * CompositeDisposable so Dispose ends them all together. The handlers log commodity marks, log a
 * tax-inclusive sum next to ResultSum, write external data into orders (retried with a Polly
 * policy for closed orders), and log user session states.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.EventHandlers
{
    [Precreation]
    public sealed class OrderChangedHandler : IEventsHandler
    {
        private readonly CompositeDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger;
        
        public OrderChangedHandler(INotificationService notificationService, IOperationService operationService,
            ICredentials credentials, ILogger logger)
        {
            _notificationService = notificationService;
            _operationService = operationService;
            _credentials = credentials;
            _logger = logger;
            
            _subscription = new CompositeDisposable();
            
            // Where and Select only describe the pipeline. Each Subscribe below attaches on its
            // own, so every enabled handler receives every updated order independently of the
            // others.
            var updatedOrders = _notificationService.OrderChanged.Where(
                args => args.EventType == EntityEventType.Updated).Select(args => args.Entity);
            if (Constants.ChestnyZnakTestsEnabled) _subscription.Add(updatedOrders.Subscribe(WhatIsCommodity));
            if (Constants.LogicTaxEnabled) _subscription.Add(updatedOrders.Subscribe(CalculateTax));
            // Only orders whose status is Closed when the update arrives reach
            // ChangeClosedOrderData. Open orders never go through the retry path.
            if (Constants.LogicExtDataToClosedOrderEnabled) _subscription.Add(updatedOrders.Where(order => order.Status == OrderStatus.Closed).Subscribe(ChangeClosedOrderData));
            if (Constants.SafeExternalDataTests) _subscription.Add(updatedOrders.Subscribe(SafeExtData));
            if (Constants.UserSessionChangedTests) _subscription.Add(_notificationService.UserSessionChanged.Subscribe(UserSessionChanged));
        }

        /// <summary>
        /// Writes once and logs a failure instead of throwing, so the subscription goes on.
        /// </summary>
        private void SafeExtData(IOrder order)
        {
            try
            {
                // This runs for every update of every order, so the same key and value are written
                // each time any order changes.
                _operationService.AddOrderExternalData("somekey", "somevalue", false, order, _credentials);
                _logger.Information("В заказ №{Number} записаны внешние данные", order.Number);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Logs one header line, then one line per user with the name and the open-session flag. An
        /// empty list produces only the header.
        /// </summary>
        private void UserSessionChanged(IReadOnlyList<IUser> list)
        {
            _logger.Information("Отработала смена UserSession");
            
            foreach (var user in list)
            {
                _logger.Information("UserName: {Name}, IsSessionOpen: {IsOpen}", user.Name, user.IsSessionOpen);
            }
        }
        
        private void ChangeClosedOrderData(IOrder order)
        {
            // WaitAndRetry(5, ...) allows the first attempt plus up to five retries, each after a
            // fixed 5-second wait that blocks the calling thread. A write that keeps failing is
            // therefore tried six times over about 25 seconds, and then the last exception is
            // rethrown out of Execute.
            Policy.Handle<Exception>().WaitAndRetry(5, _ => TimeSpan.FromSeconds(5),
                (ex, retryTime, retryCount, _) =>
                {
                    // The onRetry callback runs before each wait. It only chooses the log prefix
                    // (delivery order or not) and logs retry counts 1 through 5.
                    if (order is IDeliveryOrder)
                    {
                        _logger.Error(
                            "[ДОСТАВКА] [ПОПЫТКА {RC}] Не удалось записать в память заказа №{ON}, ex.GetType().Name: {ExName}, ex.Message: {ExMsg}",
                            retryCount, order.Number, ex.GetType().Name, ex.Message);
                    }
                    else
                    {
                        _logger.Error(
                            "[ЗАЛ] [ПОПЫТКА {RC}] Не удалось записать в память заказа №{ON}, ex.GetType().Name: {ExName}, ex.Message: {ExMsg}",
                            retryCount, order.Number, ex.GetType().Name, ex.Message);
                    }
                }).Execute(() =>
            {
                // The order is fetched again by Id on every attempt, so each try works on the
                // current state rather than the snapshot delivered with the notification.
                var reloadedOrder = _operationService.GetOrderById(order.Id);

                _operationService.AddOrderExternalData("somekey", "somevalue", false, reloadedOrder, _credentials);
                
                _logger.Information("в клоузед заказ упала вкуснятина");
            });
        }

        /// <summary>
        /// Walks every item and logs only product items whose CommodityMark is non-empty; compound
        /// and service items are skipped. If Product is null, the null-conditional logs the name as
        /// null.
        /// </summary>
        private void WhatIsCommodity(IOrder order)
        {
            foreach (var item in order.Items)
            {
                if (item is IOrderProductItem productItem)
                {
                    if (!string.IsNullOrEmpty(productItem.CommodityMark))
                    {
                        _logger.Information("Заказ №{Number}, продукт {Product}, productItem.CommodityMark {Mark}", order.Number,
                            productItem.Product?.Name, productItem.CommodityMark);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the order's own ResultSum and the sum from GetTaxResultSum side by side in one log
        /// line so the two can be compared.
        /// </summary>
        private void CalculateTax(IOrder order)
        {
            decimal orderResultSumTax = GetTaxResultSum(order);

            _logger.Information(
                "{OrderNumber}:{OrderId} Сумма заказа: {ResultSum} | Сумма заказа + налог на блюда: {ResultSumTax}",
                order.Number, order.Id, order.ResultSum, orderResultSumTax);
        }
        
        /// <summary>
        /// Only product items contribute. Each line is Price * Amount, and when TaxPercent is set
        /// and non-zero, itemSum / 100 * TaxPercent is added on top. Example: price 200, amount 3
        /// and tax 10 give 600 + 60 = 660 for that line. Compound and service items add nothing,
        /// and an order with no product items returns 0.
        /// </summary>
        private decimal GetTaxResultSum(IOrder order)
        {
            decimal resultSum = default;
            // itemSum is reassigned at the start of each product item, so no value carries over
            // from one item to the next.
            decimal itemSum = default;
            
            foreach (var item in order.Items)
            {
                if (item is IOrderCompoundItem orderCompound)
                {
                    var firstTax = orderCompound.PrimaryComponent.TaxPercent;
                    var secondTax = orderCompound.SecondaryComponent.TaxPercent;
                }
                
                if (item is IOrderServiceItem orderServiceItem)
                {
                    var tax = orderServiceItem.TaxPercent;
                }
                
                if (item is IOrderProductItem orderProduct)
                {
                    itemSum = orderProduct.Price * orderProduct.Amount;

                    // Null and zero tax are treated the same: the line adds only its price times
                    // amount.
                    if (orderProduct.TaxPercent is null || orderProduct.TaxPercent == 0)
                    {
                        _logger.Information("{OrderNumber}:{OrderId} - {Prod} не имеет налога, для блюда сумма: {Sum}", order.Number, order.Id, orderProduct.Product.Name, itemSum);
                    }
                    else
                    {
                        // The cast of the nullable percent is reached only after the null case has
                        // been handled above.
                        var vat = itemSum / 100 * (decimal) orderProduct.TaxPercent;

                        itemSum += vat;
                        
                        _logger.Information("{OrderNumber}:{OrderId} - {Prod} имеет налог {VPercent}, налог составил: {Vat}, для блюда сумма: {Sum}", order.Number, order.Id, orderProduct.Product.Name, orderProduct.TaxPercent, vat, itemSum);
                    }
                    
                    resultSum += itemSum;
                }
            }
            
            return resultSum;
        }

        public void Dispose()
        {
            // Ends every subscription added in the constructor, whichever flags were on.
            _subscription?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
