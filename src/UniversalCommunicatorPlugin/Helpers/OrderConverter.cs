using Clients.Ixtano.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	internal class OrderConverter : IOrderConverter
	{
		private readonly IMenuItemsClient _menu;
		private readonly IOrganizationClient _organization;

		public OrderConverter(IMenuItemsClient menu, IOrganizationClient organization)
		{
			_menu = menu;
			_organization = organization;
		}

		/// <summary>
		/// Only product items become sale items. A missing organization or menu product throws
		/// ArgumentNullException, and a time outside the allowed fiscal window throws
		/// ArgumentException.
		/// </summary>
		public SaleRequest GetSaleRequest(IOrder order)
		{
			var org = _organization.GetOrganization(PluginContext.Operations.GetHostTerminal().Id.ToString());
			if (org == null)
			{
				throw new ArgumentNullException($"Не удалось получить данные для организации из сервиса Беллисимо");
			}
			// Delivery orders are checked against delivery fiscal times, and all other orders
			// against dine-in times.
			if (order is IDeliveryOrder)
			{
				if (!IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(org.DeliveryFiscalTimes))
				{
					throw new ArgumentException("Фискализация не будет выполнена из-за временых ограничений");
				}
			}
			else if (!IxtanoAcceptFiscalDayHelper.AcceptFiscalChequeToday(org.DineInFiscalTimes))
			{
				throw new ArgumentException("Фискализация не будет выполнена из-за временых ограничений");
			}
			var request = new SaleRequest()
			{
				CompanyInn = org.Inn,
				CompanyName = org.Name,
				CompanyAddress = org.Address,
				SaleParams = new SaleParams()
			};
			request.SaleParams.Items = new List<SaleItem>();
			foreach (var item in order.Items)
			{
				if (item is IOrderProductItem product)
				{
					var menuItem = _menu.GetProduct(product.Product.Id);
					if (menuItem == null)
					{
						throw new ArgumentNullException($"Не удалось получить данные для {product.Product.Name} из сервиса Беллисимо");
					}
					// Amount is in thousandths and money in hundredths. For example, 1.5 units
					// costing 12.34 with ResultSum 10.00 give Amount 1500, Price 1234 and Discount
					// 234.
					var orderItem = new SaleItem()
					{
						Amount = (product.Amount * 1000).TryToInt32Parse(),
						Barcode = menuItem.PackageCode,
						Name = product.Product.Name,
						Price = (product.Cost * 100).TryToInt32Parse(),
						VatPercent = product.TaxPercent.TryToInt32Parse(),
						ClassCode = menuItem.Ikpu,
						Discount = ((product.Cost - product.ResultSum) * 100).TryToInt32Parse()
					};
					// VAT is taken from Price, which is before the discount.
					orderItem.Vat = orderItem.Price.GetPercent(orderItem.VatPercent).TryToInt32Parse();
					request.SaleParams.Items.Add(orderItem);
				}
			}
			// Only card-kind payments count as card, and every other kind counts as cash. For
			// example, 250.50 by card becomes 25050.
			request.SaleParams.ReceivedCard = (order.Payments.Where(x => x.Type.Kind == PaymentTypeKind.Card).Sum(x => x.Sum) * 100).TryToInt32Parse();
			request.SaleParams.ReceivedCash = (order.Payments.Where(x => x.Type.Kind != PaymentTypeKind.Card).Sum(x => x.Sum) * 100).TryToInt32Parse();

			return request;
		}
	}
}
