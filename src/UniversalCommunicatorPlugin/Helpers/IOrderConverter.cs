/*
 * Contract for building a SaleRequest from an iiko order.
 */
using Resto.Front.Api.Data.Orders;
using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	internal interface IOrderConverter
	{
		SaleRequest GetSaleRequest(IOrder order);
	}
}
