using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Clients.Ixtano.Models;
using FrontHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Extension;
using Ninject;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Helpers;
using UniversalCommunicatorPlugin.App.Models;
using UniversalCommunicatorPlugin.App.Wpf.Enums;
using Xunit;

namespace UniversalCommunicatorPlugin.Tests
{
	public class PluginTests : IClassFixture<PluginFixture>
	{
		private readonly PluginFixture _fixture;
		private readonly Host _host;

		public PluginTests(PluginFixture fixture)
		{
			_fixture = fixture;
			_host = fixture.Host;
		}

		/// <summary>
		/// ServiceProvider's container is static, so this resolves the converter from the same
		/// container the loaded plug-in uses.
		/// </summary>
		private static IOrderConverter Converter => ServiceProvider.Container.Get<IOrderConverter>();

		private IEnumerable<string> FiscalRequests => _fixture.Servers.Requests.Where(x => x.StartsWith("uc/"));

		private void Shift(bool open) => _fixture.Servers.OpenShifts[PluginFixture.FiscalTerminal] = open;

		/// <summary>The cashier's actions on the order; what the host printed</summary>
		private List<string> Run(Order order, params string[] actions)
		{
			// Clearing output and the request log first means assertions see only this run.
			_host.Order = order;
			_host.Output.Clear();
			_fixture.Servers.Requests.Clear();
			foreach (var action in actions)
				_host.Run(action);
			return _host.Output.ToList();
		}

		[Fact]
		public void Start_RegistersButtonsAndSubscriptions()
		{
			Assert.True(_host.MenuButtons.ContainsKey("Конфигурация Universal Communicator"));
			Assert.True(_host.OrderButtons.ContainsKey("Фискализация чека"));
			Assert.True(_host.Opening.HasObservers && _host.Closing.HasObservers && _host.Storned.HasObservers);
			// Exactly one cheque-printing subscriber, so each cheque is fiscalized by one handler.
			Assert.Single(_host.ChequePrinting);
		}

		[Fact]
		public void AcceptFiscalChequeToday_Rules()
		{
			var today = DateTime.Now.DayOfWeek;
			// The window runs from `from` to 24:00, so the time of day can never be after its end.
			List<FiscalTime> Window(DayOfWeek day, TimeSpan from) => new List<FiscalTime> { new FiscalTime { Day = day, From = from, To = TimeSpan.FromDays(1) } };
			Assert.True(IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(Window(today, TimeSpan.Zero)));
			// From 24:00: any time of day is below one day, so From <= now fails.
			Assert.False(IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(Window(today, TimeSpan.FromDays(1))));
			// The next weekday wraps, e.g. Saturday (6) + 1 gives Sunday (0).
			Assert.False(IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(Window((DayOfWeek)(((int)today + 1) % 7), TimeSpan.Zero)));
			// An empty list or null sets no limits.
			Assert.True(IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(new List<FiscalTime>()));
			Assert.True(IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(null));
		}

		[Fact]
		public void OrderConverter_MakesSaleThatFiscalServiceAccepts()
		{
			Shift(true);
			var request = Converter.GetSaleRequest(_fixture.NewOrder());
			Assert.Equal("305123456", request.CompanyInn);
			Assert.Equal(new[] { (2000, 9000000, 900000, "1515498"), (1000, 1500000, 0, "1500370") },
				request.SaleParams.Items.Select(x => (x.Amount, x.Price, x.Discount, x.Barcode)));
			Assert.Equal((5000000, 4600000), (request.SaleParams.ReceivedCash, request.SaleParams.ReceivedCard));
			Assert.NotNull(ServiceProvider.Container.Get<IUniversalCommunicatorClient>().Sale(request));
		}

		[Fact]
		public void OrderConverter_Refusals()
		{
			var organizations = (JObject)_fixture.Servers.Data["organization"];
			var saved = organizations.DeepClone();
			var organization = organizations[Host.HostTerminalId];
			// A whole-day window on the weekday after today, so now is always outside it.
			var tomorrow = JArray.FromObject(new[] { new { Day = DateTime.Now.AddDays(1).DayOfWeek, From = "00:00:00", To = "23:59:59" } });
			try
			{
				var unknownProduct = _fixture.NewOrder();
				unknownProduct.Items[0].ProductId = Guid.NewGuid();
				Assert.Throws<ArgumentNullException>(() => Converter.GetSaleRequest(unknownProduct));

				// Only the dine-in window is moved, so the delivery order, checked against its own
				// windows, still converts.
				organization["DineInFiscalTimes"] = tomorrow;
				Assert.Throws<ArgumentException>(() => Converter.GetSaleRequest(_fixture.NewOrder()));
				Assert.NotNull(Converter.GetSaleRequest(_fixture.NewOrder(delivery: true)));

				organization["DeliveryFiscalTimes"] = tomorrow;
				// Dine-in windows are emptied, meaning no limit, so only the delivery window can
				// cause the refusal below.
				organization["DineInFiscalTimes"] = new JArray();
				Assert.Throws<ArgumentException>(() => Converter.GetSaleRequest(_fixture.NewOrder(delivery: true)));

				// With no organization for the host terminal, the client yields null and the
				// converter throws.
				organizations.Remove(Host.HostTerminalId);
				Assert.Throws<ArgumentNullException>(() => Converter.GetSaleRequest(_fixture.NewOrder()));
			}
			finally
			{
				// The whole object is replaced by the deep copy, which undoes the removal too.
				_fixture.Servers.Data["organization"] = saved;
			}
		}

		[Fact]
		public void CafeSession_OpensAndClosesFiscalShift()
		{
			Shift(false);
			var order = _fixture.NewOrder();
			Assert.Contains("notification: Смена успешно открыта", Run(order, "open"));
			Assert.True(_fixture.Servers.OpenShifts[PluginFixture.FiscalTerminal]);
			Assert.Contains("error: Произошел сбой при открытии смены", Run(order, "open"));
			Assert.Contains("notification: Смена успешно закрыта", Run(order, "close"));
			Assert.False(_fixture.Servers.OpenShifts[PluginFixture.FiscalTerminal]);
		}

		[Fact]
		public void Pay_AddsFiscalBlockAndExternalDataOnce()
		{
			Shift(true);
			var order = _fixture.NewOrder();
			var output = Run(order, "pay");
			// The sale answer stored in the order gives the receipt number and fiscal sign
			// expected in the printed block.
			var fiscalData = JsonConvert.DeserializeObject<SaleResponseInfo>(order.ExternalData["UniversalCommunicator"]);
			Assert.Contains(output, x => x.StartsWith("cheque block: <left>") && x.Contains($"№ {fiscalData.ReceiptSeq}") && x.Contains(fiscalData.FiscalSign));

			// A second pay finds the stored answer: no block and no fiscal request.
			Assert.Equal(new[] { "> pay", "cheque block: none" }, Run(order, "pay"));
			Assert.Empty(FiscalRequests);
		}

		[Fact]
		public void Pay_Refusals_GiveMessageAndNoBlock()
		{
			// the plug-in throws ArgumentNullException(message): the message stands as its parameter name
			void AssertRefused(List<string> output, string message)
			{
				// Output is the echoed action, then the error, then the missing block.
				Assert.Equal(new[] { "> pay", "cheque block: none" }, new[] { output[0], output[2] });
				Assert.Matches($"^error: (?s).*{message}", output[1]);
			}

			Shift(false);
			AssertRefused(Run(_fixture.NewOrder(), "pay"), "Не удалось получить фискальные данные");

			Shift(true);
			var unknownProduct = _fixture.NewOrder();
			// The second item of the sample order gets a product unknown to the menu service; the
			// message names that item.
			unknownProduct.Items[1].ProductId = Guid.NewGuid();
			AssertRefused(Run(unknownProduct, "pay"), "Не удалось получить данные для Кола 0,5 из сервиса Беллисимо");
			// The refusal comes before any fiscal request, and nothing is stored in the order.
			Assert.Empty(FiscalRequests);
			Assert.Empty(unknownProduct.ExternalData);
		}

		[Fact]
		public void Storno_RefundsFiscalizedOrderOnce()
		{
			Shift(true);
			var order = _fixture.NewOrder();
			Run(order, "pay");
			Assert.Contains("notification: Возврат успешно выполнен", Run(order, "storno"));
			// Storno sends one refund and no new sale.
			Assert.Equal(new[] { "uc/refund 200" }, FiscalRequests);

			Assert.Contains("error: Не удалось выполнить возврат, проверьте доступность ФР", Run(order, "storno"));

			// An order never fiscalized makes storno send no request at all.
			Assert.Equal(new[] { "> storno" }, Run(_fixture.NewOrder(), "storno"));
			Assert.Empty(_fixture.Servers.Requests);
		}

		[Fact]
		public void ManualButton_FiscalizesAndPrintsOnce()
		{
			Shift(true);
			var order = _fixture.NewOrder();
			// Without a receipt printer the manual button refuses before fiscalizing; the flag is
			// reset in finally so later tests get a printer.
			_host.NoReceiptPrinter = true;
			try
			{
				Assert.Matches("^error: (?s).*Не найден принтер чеков", Run(order, "manual")[1]);
				Assert.Empty(order.ExternalData);
				Assert.Empty(FiscalRequests);
			}
			finally
			{
				_host.NoReceiptPrinter = false;
			}
			var output = Run(order, "manual");
			Assert.Equal(new[] { "uc/sale 200" }, FiscalRequests);
			Assert.True(order.ExternalData.ContainsKey("UniversalCommunicator"));
			Assert.Single(output, x => x.StartsWith("printed: <left>") && x.Contains("Фискальная информация"));

			// A third press on a fiscalized order does nothing and sends no request.
			Assert.Equal(new[] { "> manual" }, Run(order, "manual"));
			Assert.Empty(_fixture.Servers.Requests);
		}

		[Fact]
		public void Settings_SavedConfigReachesNextPay()
		{
			Shift(true);
			var model = new ConfigurationModel(_host);
			var (address, token) = (model.UniversalCommunicatorAddress, model.UniversalCommunicatorToken);
			var tokens = _fixture.Servers.Data["Tokens"];
			try
			{
				tokens["uc"] = "new-token";
				// The shared HTTP call trims the trailing slash, so the changed address still
				// reaches the same service.
				model.UniversalCommunicatorAddress = address + "/";
				model.UniversalCommunicatorToken = "new-token";
				_host.Output.Clear();
				model.ConfigSave();
				Assert.Equal(new[] { "popup Настройки: Настройки сохранены" }, _host.Output);
				var saved = File.ReadAllText(Path.Combine(_fixture.Configs, "universalcommunicator_config.xml"));
				Assert.Contains($"<Address>{address}/</Address>", saved);
				Assert.Contains("<Token>new-token</Token>", saved);

				Run(_fixture.NewOrder(), "pay");
				Assert.Contains("uc/sale 200", FiscalRequests);
			}
			finally
			{
				tokens["uc"] = "uc-token";
				(model.UniversalCommunicatorAddress, model.UniversalCommunicatorToken) = (address, token);
				model.ConfigSave();
			}
		}

		[Fact]
		public void Settings_CheckAccessAndValidation()
		{
			// Only the menu token is wrong, so only the menu service denies access.
			var model = new ConfigurationModel(_host) { MenuToken = "wrong" };
			_host.Output.Clear();
			model.CheckAccess();
			Assert.Equal((AccessStatus.Denied, AccessStatus.Allowed, AccessStatus.Allowed),
				(model.AccessMenuItems, model.AccessOrganization, model.AccessUniversalCommunicator));
			Assert.Single(_host.Output, x => x.StartsWith("popup Проверка доступа:"));

			Assert.True(model.CanConfigSave());
			// An empty fiscal terminal id blocks saving.
			model.TerminalId = "";
			Assert.False(model.CanConfigSave());
		}
	}
}
