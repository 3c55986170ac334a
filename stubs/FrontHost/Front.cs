// Stand-in for the front: keeps orders, staff, payment types and folders, serves the API to the
// plug-in and runs typed commands. Its popups print their question and read the next input line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public sealed class Front : IOperationService, INotificationService, IPluginIntegrationService, IViewManager
    {
        public const string Help = "order | item N NAME PRICE AMOUNT [TAX|-] [MARK] | bill N | close N | scan N [BARCODE]"
                                   + " | session USER open|close | button CAPTION | show N | quit";

        private readonly object _sync = new object();
        private readonly List<Order> _orders = new List<Order>();
        private readonly List<User> _users = new List<User>
        {
            new User { Name = "Admin", Pin = "USER_PIN_PLACEHOLDER", IsAdmin = true },
            new User { Name = "Cashier", Pin = "1111" }
        };
        private readonly List<PaymentType> _paymentTypes = new List<PaymentType>
        {
            new PaymentType { Name = "Cash" },
            // As if another plug-in had registered its payment system under this key.
            new PaymentType { Name = "Card", Key = "dejavoo_card_payment" }
        };
        private readonly Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> _buttons =
            new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<IReadOnlyList<IUser>> _userSessionChanged = new Subject<IReadOnlyList<IUser>>();
        private readonly TextReader _input;
        private readonly TextWriter _output;

        public Front(string dataFolder, TextReader input, TextWriter output)
        {
            ConfigsFolder = Directory.CreateDirectory(Path.Combine(dataFolder, "configs")).FullName;
            DataStorageFolder = Directory.CreateDirectory(Path.Combine(dataFolder, "data")).FullName;
            _input = input;
            _output = output;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        public string ConfigsFolder { get; }
        public string DataStorageFolder { get; }
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;
        public IObservable<IReadOnlyList<IUser>> UserSessionChanged => _userSessionChanged;
        public HandledEvent<(string Barcode, IOrder Order, IOperationService Operations, IViewManager ViewManager)>
            OrderEditBarcodeScanned { get; } = new HandledEvent<(string, IOrder, IOperationService, IViewManager)>();

        /// <summary>
        /// Runs one command line; see Help.
        /// </summary>
        public void Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var order = words.Length > 1 ? _orders.FirstOrDefault(o => o.Number.ToString() == words[1]) : null;
            switch (words.FirstOrDefault())
            {
                case null:
                    return;
                case "order":
                    lock (_sync) _orders.Add(order = new Order { Number = _orders.Count + 1 });
                    _output.WriteLine($"Order {order.Number} created");
                    _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(EntityEventType.Created, order));
                    return;
                case "session":
                    var user = _users.Single(u => u.Name == words[1]);
                    user.IsSessionOpen = words[2] == "open";
                    _userSessionChanged.OnNext(_users.ToList());
                    return;
                case "button":
                    var caption = line.Substring(line.IndexOf("button", StringComparison.Ordinal) + 6).Trim();
                    // In this stub, menu button callbacks get a null receipt printer, whereas the
                    // real front passes a printer along with the view manager.
                    if (_buttons.TryGetValue(caption, out var callback)) callback((this, null));
                    else _output.WriteLine($"No button {caption}; the buttons: {string.Join(", ", _buttons.Keys)}");
                    return;
            }

            if (order == null)
            {
                _output.WriteLine($"No such command or order. Commands: {Help}");
                return;
            }

            switch (words[0])
            {
                case "item":
                    lock (_sync)
                    {
                        order.Items.Add(new ProductItem
                        {
                            Name = words[2],
                            Price = decimal.Parse(words[3], CultureInfo.InvariantCulture),
                            Amount = decimal.Parse(words[4], CultureInfo.InvariantCulture),
                            TaxPercent = words.Length > 5 && words[5] != "-"
                                ? decimal.Parse(words[5], CultureInfo.InvariantCulture)
                                : (decimal?) null,
                            CommodityMark = words.ElementAtOrDefault(6)
                        });
                    }

                    Changed(order, order.Status);
                    break;
                case "bill":
                    Changed(order, OrderStatus.Bill);
                    break;
                case "close":
                    AddPaymentItem(order.ResultSum - order.Payments.Sum(p => p.Sum), null, _paymentTypes[0], order, null);
                    PayOrder(order, true, null);
                    break;
                case "scan":
                    var handled = OrderEditBarcodeScanned.Raise((words.ElementAtOrDefault(2), order, this, this));
                    _output.WriteLine($"Scan handled: {handled}");
                    break;
                case "show":
                    _output.WriteLine($"Order {order.Number}: {order.Status}, sum {order.ResultSum}");
                    foreach (var item in order.Items.OfType<ProductItem>())
                    {
                        _output.WriteLine($"  item {item.Name} {item.Price} x {item.Amount}, tax {item.TaxPercent}, mark {item.CommodityMark}");
                    }

                    foreach (var payment in order.Payments)
                    {
                        _output.WriteLine($"  payment {payment.Type.Name} {payment.Sum} {payment.CustomData}");
                    }

                    foreach (var data in order.ExternalData)
                    {
                        _output.WriteLine($"  data {data.Key} = {data.Value}");
                    }

                    break;
                default:
                    _output.WriteLine($"No such command. Commands: {Help}");
                    break;
            }
        }

        public ICredentials AuthenticateByPin(string pin)
        {
            return _users.FirstOrDefault(u => u.Pin == pin) ?? throw new UnauthorizedAccessException("Unknown PIN");
        }

        public IReadOnlyList<IOrder> GetOrders()
        {
            lock (_sync) return _orders.ToList();
        }

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials)
        {
            lock (_sync) ((Order) order).ExternalData[key] = value;
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => _paymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType) paymentType).Key;

        public void AddPaymentItem(decimal sum, IPaymentItemAdditionalData additionalData, IPaymentType paymentType,
            IOrder order, ICredentials credentials)
        {
            lock (_sync)
            {
                var customData = (additionalData as ExternalPaymentItemAdditionalData)?.CustomData;
                ((Order) order).Payments.Add(((PaymentType) (paymentType ?? throw new ArgumentNullException(nameof(paymentType))), sum, customData));
            }
        }

        /// <summary>
        /// Closes the order once its payments cover its sum.
        /// </summary>
        public void PayOrder(IOrder order, bool printCheque, ICredentials credentials)
        {
            if (((Order) order).Payments.Sum(p => p.Sum) < order.ResultSum)
            {
                throw new InvalidOperationException($"Order {order.Number} is not paid in full");
            }

            // printCheque and credentials are ignored here, so the order closes with no cheque
            // printed; the real front prints one when printCheque is true.
            Changed((Order) order, OrderStatus.Closed);
        }

        /// <summary>
        /// The front holds no licence for the plug-in's module.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor processor, bool canProcessPaymentsInBackground,
            FiscalPaymentTypeGroup group)
        {
            // Every call throws, so this stub never registers a payment processor; the real front
            // registers it and returns a handle whose disposal ends the registration.
            throw new LicenseRestrictionException("No licence for the plug-in's module");
        }

        public IDisposable AddPluginsMenuButton(string caption, Action<(IViewManager ViewManager, IReceiptPrinter Printer)> callback)
        {
            _buttons.Add(caption, callback);
            return Disposable.Create(() => _buttons.Remove(caption));
        }

        public int ShowChooserPopup(string title, IReadOnlyList<string> items)
        {
            _output.WriteLine($"{title} (number, or empty for none): {string.Join(", ", items.Select((item, i) => $"{i + 1}. {item}"))}");
            // The choice comes from the next input line rather than a popup. With three items, "2"
            // gives 1, while empty, non-numeric or out-of-range input gives -1, meaning nothing
            // chosen.
            return int.TryParse(_input.ReadLine(), out var choice) && choice >= 1 && choice <= items.Count ? choice - 1 : -1;
        }

        public string ShowKeyboard(string title, string initialText)
        {
            _output.WriteLine($"{title} (empty keeps it):\n{initialText}");
            var text = _input.ReadLine();
            return string.IsNullOrEmpty(text) ? initialText : text;
        }

        public bool CheckAdminPermission()
        {
            _output.WriteLine("Administrator PIN:");
            var pin = _input.ReadLine();
            return _users.Any(u => u.IsAdmin && u.Pin == pin);
        }

        private void Changed(Order order, OrderStatus status)
        {
            lock (_sync) order.Status = status;
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(EntityEventType.Updated, order));
        }

        private sealed class Order : IOrder
        {
            public Guid Id { get; } = Guid.NewGuid();
            public int Number { get; set; }
            public OrderStatus Status { get; set; }
            public decimal ResultSum => Items.OfType<ProductItem>().Sum(item => item.Price * item.Amount);
            public List<IOrderItem> Items { get; } = new List<IOrderItem>();
            IReadOnlyList<IOrderItem> IOrder.Items => Items;
            public List<(PaymentType Type, decimal Sum, string CustomData)> Payments { get; } =
                new List<(PaymentType, decimal, string)>();
            public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
        }

        private sealed class ProductItem : IOrderProductItem, IProduct
        {
            public string Name { get; set; }
            public IProduct Product => this;
            public decimal Price { get; set; }
            public decimal Amount { get; set; }
            public decimal? TaxPercent { get; set; }
            public string CommodityMark { get; set; }
        }

        private sealed class User : IUser, ICredentials
        {
            public string Name { get; set; }
            public string Pin { get; set; }
            public bool IsAdmin { get; set; }
            public bool IsSessionOpen { get; set; }
        }

        private sealed class PaymentType : IPaymentType
        {
            public string Name { get; set; }
            public string Key { get; set; }
        }
    }
}
