/*
 * Adds a button to the closed-order screen that fiscalizes the selected order on demand through
 * the communicator client and prints the resulting document. The constructor registers the button
 * and resolves the client and order converter from the container. SendFiscalData then checks for
 * earlier fiscal data, sends the sale, stores the response under the order's external-data key and
 * prints.
 */
using Resto.Front.Api;
using System;
using System.Reactive.Disposables;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Helpers;
using UniversalCommunicatorPlugin.App.Models;
using UniversalCommunicatorPlugin.App.Wpf.Views;
using Ninject;

namespace UniversalCommunicatorPlugin.App.Handlers
{
	internal class ManualSendSaleChequeHandler : IDisposable
	{
		private readonly IUniversalCommunicatorClient _client;
		private readonly IOrderConverter _orderConverter;

		public ManualSendSaleChequeHandler(CompositeDisposable disposables, Serilog.ILogger logger)
		{
			// The registration handle is added to the caller's composite, so its lifetime follows
			// that composite.
			PluginContext.Operations.AddButtonToClosedOrderScreen("Фискализация чека",
				SendFiscalData,
				"M 25,27L 25,17L 51,17L 51,27L 47,27L 47,21L 29,21L 29,27L 25,27 Z M 16,28L 60,28L 60,51L 52,51L 52,46L 55,46L 55,33L 21,33L 21,46L 24,46L 24,51L 16,51L 16,28 Z M 25,39L 28,39L 28,50L 35,50L 35,57L 48,57L 48,39L 51,39L 51,60L 33,60L 25,52L 25,39 Z ").DisposeWith(disposables);
			_client = PluginContext.Container.Get<IUniversalCommunicatorClient>();
			_orderConverter = PluginContext.Container.Get<IOrderConverter>();
		}

		public void Dispose()
		{
		}

		private void SendFiscalData((Resto.Front.Api.UI.IViewManager viewManager, Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.Data.Device.ICashRegisterInfo cashRegister) obj)
		{
			try
			{
				// A stored response under this key means the order was already fiscalized, so the
				// button does nothing for it; a null or empty value deserializes to null and lets
				// the sale go ahead.
				var existExtData = PluginContext.Operations.TryGetOrderExternalDataByKey(obj.order, "UniversalCommunicator").JsonToObject<SaleResponseInfo>();
				if (existExtData != null)
				{
					return;
				}
				// A missing printer or a missing sale response is raised as ArgumentNullException
				// so that its message reaches the catch below and is shown for two minutes; other
				// exception types are not caught here.
				var printer = PluginContext.Operations.TryGetReceiptChequePrinter() ?? throw new ArgumentNullException("Не найден принтер чеков");
				var fiscalData = _client.Sale(_orderConverter.GetSaleRequest(obj.order)) ?? throw new ArgumentNullException("Не удалось получить фискальные данные");

				var document = fiscalData.GetFiscalDocument(obj.order);
				// The response is published as JSON under the same key that is read above and by
				// the storno refund path, before the document is printed.
				AddExternalDataToOrderHelper.AddData.OnNext(new SendExternalData() { Key = "UniversalCommunicator", ExternalData = fiscalData.ToJson(), Order = obj.order.Id });
				printer.Print(document);
			}
			catch (ArgumentNullException e)
			{
				PluginContext.Operations.AddErrorMessage(e.Message, nameof(UniversalCommunicatorPlugin), TimeSpan.FromMinutes(2));
			}
		}
	}
}
