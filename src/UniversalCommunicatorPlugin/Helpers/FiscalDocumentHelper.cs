/*
 * Builds a printable Document from a sale's fiscal response and its order: a heading, five
 * left/right pairs and a QR code, appended in print order under a root "left" element.
 */
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Print;
using System;
using System.Globalization;
using System.Xml.Linq;
using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	internal static class FiscalDocumentHelper
	{
		/// <summary>
		/// Документ с фискальной информацией продажи: для принтера и для кассового чека
		/// </summary>
		public static Document GetFiscalDocument(this SaleResponseInfo fiscalData, IOrder order)
		{
			var document = new Document()
			{
				Markup = new XElement("left")
			};
			document.Markup.Add(new XElement("left", "Фискальная информация"));
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Номер версии ВК"), new XAttribute("right", order.Number)));
			// XAttribute throws ArgumentNullException for a null value, so TerminalId and
			// FiscalSign must be set; a null QrCodeURL only leaves the qrcode element empty.
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Серийный номер ФМ"), new XAttribute("right", fiscalData.TerminalId)));
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Номер чека"), new XAttribute("right", $"№ {fiscalData.ReceiptSeq}")));
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Фискальный признак"), new XAttribute("right", fiscalData.FiscalSign)));
			// DateTime must be exactly fourteen digits in yyyyMMddHHmmss order and is reprinted as
			// day.month.year with 24-hour time; any other shape makes ParseExact throw
			// FormatException.
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Дата и время"), new XAttribute("right", DateTime.ParseExact(fiscalData.DateTime, "yyyyMMddHHmmss", CultureInfo.CurrentCulture).ToString("dd.MM.yyyy HH:mm:ss"))));
			document.Markup.Add(new XElement("qrcode", fiscalData.QrCodeURL));
			return document;
		}
	}
}
