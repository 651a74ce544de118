/*
 * Reacts to front notifications for cheque printing and order storno, and sends refunds to the
 * communicator for orders that were fiscalized through it. The constructor resolves the client and
 * converter from the container and subscribes both handlers, adding the subscriptions to the
 * caller's composite. OrderStorned relies on the sale response stored in the order's external
 * data. Without it no refund is attempted, and with it the response identifies the original
 * receipt. Disposing the handler disposes that whole composite.
 */
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Helpers;
using UniversalCommunicatorPlugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using System;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;
using UniversalCommunicatorClientLibrary;
using Ninject;

namespace UniversalCommunicatorPlugin.App.Handlers
{
	internal partial class PrintChequeHandler : IDisposable
	{
		private bool disposedValue;
		/// <summary>
		/// Shared with the caller rather than created here, so disposing this handler also disposes
		/// any items other code added to it.
		/// </summary>
		private readonly CompositeDisposable _disposable;
		private readonly ILogger _logger;
		private readonly IUniversalCommunicatorClient _client;
		private readonly IOrderConverter _orderConverter;

		public PrintChequeHandler(CompositeDisposable disposables, ILogger logger)
		{
			_disposable = disposables;
			_logger = logger;
			_client = PluginContext.Container.Get<IUniversalCommunicatorClient>();
			_orderConverter = PluginContext.Container.Get<IOrderConverter>();
			PluginContext.Notifications.CashChequePrinting.Subscribe(AddFiscallInformation).DisposeWith(_disposable);
			PluginContext.Notifications.OrderStorned.Subscribe(OrderStorned).DisposeWith(_disposable);
		}

		private void OrderStorned((IOrder order, Guid externalCarriedOutOperationId, IUser) obj)
		{
			try
			{
				var fiscalData = PluginContext.Operations.TryGetOrderExternalDataByKey(obj.order, "UniversalCommunicator").JsonToObject<SaleResponseInfo>();
				if (fiscalData == null)
				{
					return;
				}
				// The refund reuses the company, staff and sale parameters from a sale request
				// rebuilt from the current order. The original receipt is identified only by the
				// date, fiscal sign, receipt sequence and terminal taken from the stored response.
				var saleRequest = _orderConverter.GetSaleRequest(obj.order);
				var request = new RefundSaleRequest()
				{
					CompanyAddress = saleRequest.CompanyAddress,
					CompanyInn = saleRequest.CompanyInn,
					CompanyName = saleRequest.CompanyName,
					ExstraInfo = saleRequest.ExstraInfo,
					SaleParams = saleRequest.SaleParams,
					StaffName = saleRequest.StaffName,
					Information = new RefundInformation()
					{
						DateTime = fiscalData.DateTime,
						FiscalSign = fiscalData.FiscalSign,
						ReceiptSeq = fiscalData.ReceiptSeq,
						TerminalId = fiscalData.TerminalId
					}
				};
				// A false result is shown as an error asking to check the fiscal register, for two
				// minutes; success is shown for 15 seconds.
				if (_client.Refund(request))
				{
					PluginContext.Operations.AddNotificationMessage("Возврат успешно выполнен", nameof(UniversalCommunicatorPlugin), TimeSpan.FromSeconds(15));
				}
				else
				{
					PluginContext.Operations.AddErrorMessage("Не удалось выполнить возврат, проверьте доступность ФР", nameof(UniversalCommunicatorPlugin), TimeSpan.FromMinutes(2));
				}
			}
			catch (ArgumentNullException e)
			{
				// Only ArgumentNullException is handled here, by showing and logging it; other
				// exceptions leave the notification handler.
				PluginContext.Operations.AddErrorMessage(e.Message, nameof(UniversalCommunicatorPlugin), TimeSpan.FromMinutes(2));
				_logger.Error(e, "process fiscalization return exception");
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls, or the finalizer running after Dispose, do
			// nothing.
			if (!disposedValue)
			{
				if (disposing)
				{
					_disposable?.Dispose();
				}
				disposedValue = true;
			}
		}
		~PrintChequeHandler()
		{
			// From the finalizer the managed composite is left alone, since it may already have
			// been finalized.
			Dispose(disposing: false);
		}
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
