// Stand-in for the iikoFront API (Resto.Front.Api): only the contract that UniversalCommunicatorPlugin calls.
// iikoFront (here stubs/FrontHost) implements it and fills PluginContext before it creates the plug-in.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	public interface IFrontPlugin : IDisposable
	{
	}

	public static class PluginContext
	{
		public static IOperationService Operations { get; set; }
		public static INotificationService Notifications { get; set; }
		public static IPluginIntegrationService Integration { get; set; }
		public static ILicensingService Licensing { get; set; }
	}

	public interface IOperationService
	{
		void AddNotificationMessage(string message, string source, TimeSpan timeout);
		void AddErrorMessage(string message, string source, TimeSpan timeout);
		IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
		IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager viewManager, IOrder order, ICashRegisterInfo cashRegister)> callback, string iconGeometry);
		string TryGetOrderExternalDataByKey(IOrder order, string key);
		ITerminal GetHostTerminal();
		IOrder GetOrderById(Guid orderId);
		void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials);
		ICredentials GetCredentials();
		IReceiptPrinter TryGetReceiptChequePrinter();
	}

	public interface INotificationService
	{
		IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening { get; }
		IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; }
		IObservable<(IOrder order, Guid externalCarriedOutOperationId, IUser user)> OrderStorned { get; }
		ICashChequePrintingNotification CashChequePrinting { get; }
	}

	/// <summary>Печать кассового чека: подписчик возвращает дополнения к чеку заказа</summary>
	public interface ICashChequePrintingNotification
	{
		IDisposable Subscribe(Func<Guid, CashCheque> handler);
	}

	public interface IPluginIntegrationService
	{
		string GetConfigsDirectoryPath();
	}

	public interface ILicensingService
	{
	}

	public interface IReceiptPrinter
	{
		void Print(Document document);
	}
}

namespace Resto.Front.Api.UI
{
	public interface IViewManager
	{
		void ShowOkPopup(string title, string message);
	}
}

namespace Resto.Front.Api.Data.Common
{
	public interface ITerminal
	{
		Guid Id { get; }
	}
}

namespace Resto.Front.Api.Data.Security
{
	public interface ICredentials
	{
	}

	public interface IUser
	{
	}
}

namespace Resto.Front.Api.Data.Device
{
	public interface ICashRegisterInfo
	{
	}
}

namespace Resto.Front.Api.Data.Cheques
{
	public class CashCheque
	{
		public XElement BeforeCheque { get; set; }
		public XElement AfterCheque { get; set; }
	}
}

namespace Resto.Front.Api.Data.Print
{
	public class Document
	{
		public XElement Markup { get; set; }
	}
}

namespace Resto.Front.Api.Data.Payments
{
	public enum PaymentTypeKind
	{
		Cash,
		Card
	}

	public interface IPaymentType
	{
		PaymentTypeKind Kind { get; }
	}

	public interface IPayment
	{
		IPaymentType Type { get; }
		decimal Sum { get; }
	}
}

namespace Resto.Front.Api.Data.Orders
{
	public interface IOrder
	{
		Guid Id { get; }
		int Number { get; }
		IReadOnlyList<IOrderItem> Items { get; }
		IReadOnlyList<IPayment> Payments { get; }
	}

	public interface IDeliveryOrder : IOrder
	{
	}

	public interface IOrderItem
	{
	}

	public interface IOrderProductItem : IOrderItem
	{
		IProduct Product { get; }
		decimal Amount { get; }
		decimal Cost { get; }
		decimal ResultSum { get; }
		decimal TaxPercent { get; }
	}

	public interface IProduct
	{
		Guid Id { get; }
		string Name { get; }
	}
}
