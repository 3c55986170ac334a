/*
 * Runs the plug-in end to end under xUnit, which builds a new instance of the class for each test,
 * so every field here belongs to one test. Each test calls Start to build a Front over a fresh
 * temporary folder and create the SdkFactory, then feeds it text commands. It checks the plug-in's
 * log file through Log and the front's printed output through _output. Answers to popups come line
 * by line from _answers through AnswerReader, which can first run one pending command. Dispose
 * disposes the plug-in if it is still set and deletes the folder.
 */
using System;
using System.IO;
using System.Threading;
using FrontHost;
using LazyCache;
using LazyCache.Providers;
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using Plugin.Sdk;
using Resto.Front.Api.Data.Orders;
using Microsoft.Extensions.Caching.Memory;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Starts the plug-in on the front stand-in, drives it with the front's commands and reads
    /// the plug-in's log.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// A Guid-named folder under the temp path keeps tests apart; Dispose deletes it with
        /// everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly StringWriter _output = new StringWriter();
        private Front _front;
        private SdkFactory _plugin;
        /// <summary>
        /// Start passes this to AnswerReader, whose StringReader base takes the string at that
        /// moment, so it must be set before Start; each line answers one popup in turn.
        /// </summary>
        private string _answers = "";
        /// <summary>
        /// Runs once, before the next popup answer is read, and is then cleared.
        /// </summary>
        private string _commandBeforeAnswer;

        [Fact]
        public void StartSubscribesHandlersAndDisposeUnsubscribesThem()
        {
            Start("order", "scan 1 4600000000");
            Assert.Contains("iiko-sdk-v8 0.4.1.0 started", Log());
            Assert.Contains("barcode: 4600000000", Log());

            // The field is nulled so that Dispose does not dispose the plug-in a second time; the
            // scan after it must no longer reach the log.
            _plugin.Dispose();
            _plugin = null;
            _front.Execute("scan 1 4600000001");

            Assert.DoesNotContain("4600000001", Log());
        }

        [Fact]
        public void ScannedBarcodeIsLoggedByKindAndNeverHandled()
        {
            // The last scan carries no barcode and is expected to log a null-reference error.
            Start("order", "scan 1 0104600000000021ab", "scan 1 0104600000000000", "scan 1 4600000000", "scan 1");

            Assert.Contains("(Точно честный знак) barcode: 0104600000000021ab", Log());
            Assert.Contains("(Возможно это честный знак) barcode: 0104600000000000", Log());
            Assert.Contains("] OnBarcodeScanned barcode: 4600000000", Log());
            Assert.Contains("[ERR] Object reference not set", Log());
            // Splitting on the phrase gives one more piece than its occurrences: 4 "handled:
            // False" lines give 5 pieces, so all four scans, the failing one included, report
            // unhandled.
            Assert.Equal(4, _output.ToString().Split(new[] { "Scan handled: False" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void MarkedItemIsLoggedOnOrderUpdate()
        {
            // An item command reads order, name, price, amount, tax, mark; here "-" fills the tax
            // so the mark can follow.
            Start("order", "item 1 Milk 100 1 - 0104600000000021ab", "item 1 Bread 50 1");

            Assert.Contains("Заказ №1, продукт Milk, productItem.CommodityMark 0104600000000021ab", Log());
            Assert.DoesNotContain("продукт Bread", Log());
        }

        [Fact]
        public void ConfigIsTheSavedOneElseTheBaseOneElseTheDefault()
        {
            Start();
            // With no config file present the default has DarkMode on.
            Assert.True(NewConfigService().Get().DarkMode);

            File.WriteAllText(Path.Combine(_front.ConfigsFolder, "base.iiko_sdk_v8_config.xml"),
                "<TestSdkConfig><DarkMode>false</DarkMode></TestSdkConfig>");
            // Each call builds a service with its own new MemoryCache, so a value cached by an
            // earlier service cannot hide the file just written.
            Assert.False(NewConfigService().Get().DarkMode);

            NewConfigService().Save(new TestSdkConfig { DarkMode = true });
            Assert.True(NewConfigService().Get().DarkMode);
        }

        [Fact]
        public void PaymentProcessorRefusedByTheLicenceIsLoggedAndTheStartGoesOn()
        {
            Start("order", "scan 1 4600000000");

            Assert.Contains("Payment processor TestPaymentProcessor wasn't registered.", Log());
            Assert.Contains("barcode: 4600000000", Log());
        }

        [Fact]
        public void OrderUpdateLogsTheSumWithTaxOnProducts()
        {
            // Tea 100 × 2 = 200 plus 10% tax = 20, and Bread 50 with "-" adds no tax: 250 in all,
            // 270 with tax.
            Start("order", "item 1 Tea 100 2 10", "item 1 Bread 50 1 -");

            Assert.Contains("Сумма заказа: 250 | Сумма заказа + налог на блюда: 270", Log());
        }

        [Fact]
        public void ExternalDataIsSavedOnUpdateAndWrittenWhenTheOrderCloses()
        {
            // "show 1" prints the order with its stored data to _output, not to the log.
            Start("order", "item 1 Tea 100 1", "show 1");
            Assert.Contains("data somekey = somevalue", _output.ToString());
            Assert.Contains("В заказ №1 записаны внешние данные", Log());
            Assert.DoesNotContain("в клоузед заказ упала вкуснятина", Log());

            _front.Execute("close 1");

            Assert.Contains("в клоузед заказ упала вкуснятина", Log());
        }

        [Fact]
        public void UserSessionChangeLogsTheUsers()
        {
            Start("session Cashier open");

            Assert.Contains("UserName: Cashier, IsSessionOpen: true", Log());
            Assert.Contains("UserName: Admin, IsSessionOpen: false", Log());
        }

        [Fact]
        public void DejavooButtonPaysTheChosenOrderInFullAndAnEmptyChoicePaysNone()
        {
            _answers = "\n2\n\n";
            Start("order", "item 1 Tea 100 2", "order", "item 2 Bread 50 1", "button Dejavoo", "show 1");
            Assert.Contains("Order 1: New, sum 200\n  item Tea 100 x 2, tax , mark \n  data", _output.ToString());

            // Order 1 closes while the chooser waits; order 2, as chosen, is still the one paid.
            _commandBeforeAnswer = "close 1";
            _front.Execute("button Dejavoo");
            // GetOrders()[1] is the second order created, order 2; polling stops at 100 × 100 ms =
            // 10 s, after which the assertions below report the failure.
            for (var i = 0; i < 100 && _front.GetOrders()[1].Status != OrderStatus.Closed; i++)
            {
                Thread.Sleep(100);
            }

            _front.Execute("show 2");
            Assert.Contains("Order 2: Closed, sum 50", _output.ToString());
            Assert.Contains("payment Card 50 {", _output.ToString());
            Assert.Contains("\"TransType\": \"Credit\"", _output.ToString());
        }

        [Fact]
        public void KeyboardTestButtonReachesTheViewService()
        {
            Start("button Keyboard test");

            Assert.Contains("ViewService.ShowKeyboardTestWindow", Log());
        }

        public void Dispose()
        {
            // The null check covers a test that disposed and nulled the plug-in itself.
            _plugin?.Dispose();
            Directory.Delete(_folder, true);
        }

        private void Start(params string[] commands)
        {
            // Each call replaces the front and the plug-in; commands run in the given order.
            _front = new Front(_folder, new AnswerReader(this), _output);
            _plugin = new SdkFactory();
            foreach (var command in commands)
            {
                _front.Execute(command);
            }
        }

        private TestSdkConfigurationService NewConfigService()
        {
            // The logger built here has no sinks configured, so this service writes nothing to the
            // plug-in's log file.
            return new TestSdkConfigurationService(_front,
                new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))),
                new LoggerConfiguration().CreateLogger());
        }

        /// <summary>
        /// Gives the answers to the front's popups; before the next one the front runs the given
        /// command, as another terminal would.
        /// </summary>
        private sealed class AnswerReader : StringReader
        {
            private readonly PluginTests _test;

            public AnswerReader(PluginTests test) : base(test._answers)
            {
                _test = test;
            }

            public override string ReadLine()
            {
                var command = _test._commandBeforeAnswer;
                _test._commandBeforeAnswer = null;
                // The command runs before the answer is handed back, so the front changes while
                // its popup is still open.
                if (command != null) _test._front.Execute(command);
                return base.ReadLine();
            }
        }

        private string Log()
        {
            // FileShare.ReadWrite lets the file open while the plug-in's logger may still hold it
            // for writing.
            using (var stream = new FileStream(Path.Combine(_front.DataStorageFolder, "iiko-sdk-v8.log"), FileMode.Open,
                       FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
