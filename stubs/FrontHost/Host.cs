// Stand-in for iikoFront, the program that loads the plug-in: fills Resto.Front.Api.PluginContext with in-memory services,
// creates the IFrontPlugin class of UniversalCommunicatorPlugin.dll beside it, then plays the cashier on one order.
// Usage: FrontHost.exe <configs-dir> <order.json> <action>...   actions: open pay storno manual settings close
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace FrontHost
{
	public class Host : IOperationService, INotificationService, ICashChequePrintingNotification, IPluginIntegrationService,
		ILicensingService, IReceiptPrinter, IViewManager, ICredentials, ITerminal
	{
		public const string HostTerminalId = "5b0e7d3c-2f4a-4e61-9c8d-1a7f3e5b9c20";
		public readonly List<string> Output = new List<string>();
		public readonly Subject<(IReceiptPrinter, IViewManager)> Opening = new Subject<(IReceiptPrinter, IViewManager)>();
		public readonly Subject<(IReceiptPrinter, IViewManager)> Closing = new Subject<(IReceiptPrinter, IViewManager)>();
		public readonly Subject<(IOrder, Guid, IUser)> Storned = new Subject<(IOrder, Guid, IUser)>();
		public readonly List<Func<Guid, CashCheque>> ChequePrinting = new List<Func<Guid, CashCheque>>();
		public readonly Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> MenuButtons = new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();
		public readonly Dictionary<string, Action<(IViewManager, IOrder, ICashRegisterInfo)>> OrderButtons = new Dictionary<string, Action<(IViewManager, IOrder, ICashRegisterInfo)>>();
		private readonly string _configsDirectory;
		public Order Order;
		public bool NoReceiptPrinter;
		public IFrontPlugin Plugin;

		public Host(string configsDirectory)
		{
			_configsDirectory = configsDirectory;
			PluginContext.Operations = this;
			PluginContext.Notifications = this;
			PluginContext.Integration = this;
			PluginContext.Licensing = this;
		}

		public static void Main(string[] args)
		{
			var host = new Host(args[0]) { Order = Order.Read(args[1]) };
			host.Load();
			foreach (var action in args.Skip(2))
				host.Run(action);
			host.Call("unload", () => host.Plugin?.Dispose());
		}

		public void Load() => Call("load", () =>
		{
			Type[] types;
			try
			{
				types = Assembly.Load("UniversalCommunicatorPlugin").GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types; // без WPF (Mono) не загружается только тип окна
			}
			Plugin = (IFrontPlugin)Activator.CreateInstance(types.Single(x => x != null && x.IsPublic && typeof(IFrontPlugin).IsAssignableFrom(x)));
		});

		public void Run(string action) => Call(action, () =>
		{
			switch (action)
			{
				case "open": Opening.OnNext((this, this)); break;
				case "close": Closing.OnNext((this, this)); break;
				case "storno": Storned.OnNext((Order, Guid.NewGuid(), null)); break;
				case "manual": OrderButtons["Фискализация чека"]((this, Order, null)); break;
				case "settings": MenuButtons["Конфигурация Universal Communicator"]((this, this)); break;
				case "pay":
					foreach (var handler in ChequePrinting.ToList())
						Print("cheque block: " + (handler(Order.Id)?.AfterCheque?.ToString() ?? "none"));
					break;
				default: throw new ArgumentException("unknown action " + action);
			}
		});

		/// <summary>Runs a plug-in callback; an exception from it is printed and the host goes on</summary>
		private void Call(string what, Action action)
		{
			Print("> " + what);
			try
			{
				action();
			}
			catch (Exception e)
			{
				Print($"{what} failed: {e.GetBaseException().GetType().Name}: {e.GetBaseException().Message}");
			}
		}

		private void Print(string line)
		{
			Output.Add(line);
			Console.WriteLine(line);
		}

		private static IDisposable Add<T>(Dictionary<string, T> buttons, string caption, T callback)
		{
			buttons.Add(caption, callback);
			return Disposable.Create(() => buttons.Remove(caption));
		}

		public void AddNotificationMessage(string message, string source, TimeSpan timeout) => Print("notification: " + message);
		public void AddErrorMessage(string message, string source, TimeSpan timeout) => Print("error: " + message);
		public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback) => Add(MenuButtons, caption, callback);
		public IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IViewManager, IOrder, ICashRegisterInfo)> callback, string iconGeometry) =>
			Add(OrderButtons, caption, callback);
		public string TryGetOrderExternalDataByKey(IOrder order, string key) => ((Order)order).ExternalData.TryGetValue(key, out var data) ? data : null;
		public ITerminal GetHostTerminal() => this;
		public Guid Id => new Guid(HostTerminalId);
		public IOrder GetOrderById(Guid orderId) => Order.Id == orderId ? Order : throw new KeyNotFoundException("no order " + orderId);
		/// <summary>
		/// In this stub isPublic and credentials are ignored, and the value only goes into the
		/// in-memory order's dictionary and the output, unlike iikoFront, which stores the data
		/// with the order itself.
		/// </summary>
		public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials)
		{
			((Order)order).ExternalData[key] = value;
			Print($"order {order.Number} external data {key}: {value}");
		}
		public ICredentials GetCredentials() => this;
		public IReceiptPrinter TryGetReceiptChequePrinter() => NoReceiptPrinter ? null : this;
		/// <summary>
		/// Nothing reaches a printer here: the markup is only written as text to the console and
		/// Output, unlike iikoFront, which prints the document on the receipt printer.
		/// </summary>
		public void Print(Document document) => Print("printed: " + document.Markup);
		/// <summary>
		/// No window opens; the popup becomes one output line, unlike iikoFront, which shows it to
		/// the cashier on screen.
		/// </summary>
		public void ShowOkPopup(string title, string message) => Print($"popup {title}: {message}");
		public string GetConfigsDirectoryPath() => _configsDirectory;
		IObservable<(IReceiptPrinter printer, IViewManager viewManager)> INotificationService.CafeSessionOpening => Opening;
		IObservable<(IReceiptPrinter printer, IViewManager viewManager)> INotificationService.CafeSessionClosing => Closing;
		IObservable<(IOrder order, Guid externalCarriedOutOperationId, IUser user)> INotificationService.OrderStorned => Storned;
		public ICashChequePrintingNotification CashChequePrinting => this;
		public IDisposable Subscribe(Func<Guid, CashCheque> handler)
		{
			ChequePrinting.Add(handler);
			return Disposable.Create(() => ChequePrinting.Remove(handler));
		}
	}

	/// <summary>The closed order that the cashier works on, read from the order file</summary>
	public class Order : IOrder
	{
		public Guid Id { get; } = Guid.NewGuid();
		public int Number { get; set; }
		public bool IsDelivery { get; set; }
		public List<Item> Items { get; set; }
		public List<Payment> Payments { get; set; }
		public readonly Dictionary<string, string> ExternalData = new Dictionary<string, string>();
		IReadOnlyList<IOrderItem> IOrder.Items => Items;
		IReadOnlyList<IPayment> IOrder.Payments => Payments;

		public static Order Read(string path)
		{
			var json = File.ReadAllText(path);
			return JObject.Parse(json).Value<bool>("IsDelivery") ? JsonConvert.DeserializeObject<DeliveryOrder>(json) : JsonConvert.DeserializeObject<Order>(json);
		}
	}

	public class DeliveryOrder : Order, IDeliveryOrder
	{
	}

	public class Item : IOrderProductItem, IProduct
	{
		public Guid ProductId { get; set; }
		public string Name { get; set; }
		public decimal Amount { get; set; }
		public decimal Cost { get; set; }
		public decimal ResultSum { get; set; }
		public decimal TaxPercent { get; set; }
		public IProduct Product => this;
		Guid IProduct.Id => ProductId;
	}

	public class Payment : IPayment, IPaymentType
	{
		public PaymentTypeKind Kind { get; set; }
		public decimal Sum { get; set; }
		public IPaymentType Type => this;
	}
}
