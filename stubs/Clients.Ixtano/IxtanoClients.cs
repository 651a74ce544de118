// Stand-in for the maker's Clients.Ixtano library: the clients of the Ixtano (Bellissimo) menu and organization services
// (HTTP with JSON, the token in the Authorization header).
using System;
using System.Collections.Generic;
using Clients.Ixtano.Interfaces;
using Clients.Ixtano.Models;
using Stubs;

namespace Clients.Ixtano.Interfaces
{
	public interface IIxtanoConfig
	{
		string MenuUrl { get; }
		string MenuToken { get; }
		string OrganizationUrl { get; }
		string OrganizationToken { get; }
	}

	public interface IMenuItemsClient
	{
		/// <summary>null, когда продукт в меню неизвестен</summary>
		MenuItem GetProduct(Guid productId);
		bool CheckAccess();
	}

	public interface IOrganizationClient
	{
		/// <summary>null, когда терминал неизвестен</summary>
		Organization GetOrganization(string terminalId);
		bool CheckAccess();
	}
}

namespace Clients.Ixtano.Clients
{
	public class MenuItemsClient : IMenuItemsClient
	{
		private readonly Func<IIxtanoConfig> _config;

		public MenuItemsClient(Func<IIxtanoConfig> config)
		{
			_config = config;
		}

		public MenuItem GetProduct(Guid productId) => Send<MenuItem>("/" + productId);

		public bool CheckAccess() => Send<object>("") != null;

		private T Send<T>(string path) where T : class
		{
			var config = _config();
			return JsonHttp.Send<T>(config.MenuUrl, config.MenuToken, path);
		}
	}

	public class OrganizationClient : IOrganizationClient
	{
		private readonly Func<IIxtanoConfig> _config;

		public OrganizationClient(Func<IIxtanoConfig> config)
		{
			_config = config;
		}

		public Organization GetOrganization(string terminalId) => Send<Organization>("/" + Uri.EscapeDataString(terminalId));

		public bool CheckAccess() => Send<object>("") != null;

		private T Send<T>(string path) where T : class
		{
			var config = _config();
			return JsonHttp.Send<T>(config.OrganizationUrl, config.OrganizationToken, path);
		}
	}
}

namespace Clients.Ixtano.Models
{
	public class IxtanoConfig : IIxtanoConfig
	{
		public string MenuUrl { get; set; }
		public string MenuToken { get; set; }
		public string OrganizationUrl { get; set; }
		public string OrganizationToken { get; set; }

		public static IxtanoConfig Default => new IxtanoConfig { MenuUrl = "", MenuToken = "", OrganizationUrl = "", OrganizationToken = "" };
	}

	public class MenuItem
	{
		public string PackageCode { get; set; }
		public string Ikpu { get; set; }
	}

	public class Organization
	{
		public string Inn { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public List<FiscalTime> DeliveryFiscalTimes { get; set; }
		public List<FiscalTime> DineInFiscalTimes { get; set; }
	}

	/// <summary>Окно фискализации: день недели и время суток с From по To</summary>
	public class FiscalTime
	{
		public DayOfWeek Day { get; set; }
		public TimeSpan From { get; set; }
		public TimeSpan To { get; set; }
	}
}
