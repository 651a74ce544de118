/*
 * Fiscalizes the order of a cash cheque being printed, once: the sale answer is queued for storage
 * in the order under key UniversalCommunicator and its fiscal document goes after the cheque.
 */
using Resto.Front.Api.Data.Cheques;
using System;
using UniversalCommunicatorClientLibrary.Models;
using UniversalCommunicatorPlugin.App.Helpers;
using UniversalCommunicatorPlugin.App.Models;

namespace UniversalCommunicatorPlugin.App.Handlers
{
	internal partial class PrintChequeHandler
	{
		/// <summary>
		/// Фискализирует заказ печатаемого кассового чека и добавляет в чек фискальную информацию
		/// </summary>
		private CashCheque AddFiscallInformation(Guid orderId)
		{
			var order = PluginContext.Operations.GetOrderById(orderId);
			// An order already holding a stored sale answer gets no second sale.
			if (PluginContext.Operations.TryGetOrderExternalDataByKey(order, "UniversalCommunicator").JsonToObject<SaleResponseInfo>() != null)
			{
				return null;
			}
			try
			{
				// A refused sale becomes ArgumentNullException, an ArgumentException, so the catch
				// shows its text and yields no cheque block.
				var fiscalData = _client.Sale(_orderConverter.GetSaleRequest(order)) ?? throw new ArgumentNullException("Не удалось получить фискальные данные");
				AddExternalDataToOrderHelper.AddData.OnNext(new SendExternalData() { Key = "UniversalCommunicator", ExternalData = fiscalData.ToJson(), Order = order.Id });
				return new CashCheque() { AfterCheque = fiscalData.GetFiscalDocument(order).Markup };
			}
			catch (ArgumentException e)
			{
				PluginContext.Operations.AddErrorMessage(e.Message, nameof(UniversalCommunicatorPlugin), TimeSpan.FromMinutes(2));
				_logger.Error(e, "process fiscalization exception");
				return null;
			}
		}
	}
}
