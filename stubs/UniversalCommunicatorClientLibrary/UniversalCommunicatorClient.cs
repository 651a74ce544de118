// Stand-in for the maker's UniversalCommunicatorClientLibrary: the client of the Universal Communicator fiscal service
// (HTTP with JSON, the token in the Authorization header, the fiscal terminal of the config in every request).
using System;
using System.Collections.Generic;
using Stubs;
using UniversalCommunicatorClientLibrary.Interfaces;
using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorClientLibrary
{
	public interface IUniversalCommunicatorClient
	{
		bool OpenZReport();
		bool CloseZReport();
		/// <summary>null, когда продажа отклонена</summary>
		SaleResponseInfo Sale(SaleRequest request);
		bool Refund(RefundSaleRequest request);
		bool CheckAccess();
	}

	public class UniversalCommunicatorClient : IUniversalCommunicatorClient
	{
		private readonly Func<IUniversalCommutatorConfig> _config;

		public UniversalCommunicatorClient(Func<IUniversalCommutatorConfig> config)
		{
			_config = config;
		}

		public bool OpenZReport() => Send<object>("open", new object()) != null;

		public bool CloseZReport() => Send<object>("close", new object()) != null;

		public SaleResponseInfo Sale(SaleRequest request) => Send<SaleResponseInfo>("sale", request);

		public bool Refund(RefundSaleRequest request) => Send<object>("refund", request) != null;

		public bool CheckAccess() => Send<object>("", null) != null;

		private T Send<T>(string method, object body) where T : class
		{
			var config = _config();
			return JsonHttp.Send<T>(config.Address, config.Token, $"/{method}?terminal={Uri.EscapeDataString(config.TerminalId)}", body);
		}
	}
}

namespace UniversalCommunicatorClientLibrary.Interfaces
{
	public interface IUniversalCommutatorConfig
	{
		string Address { get; }
		string Token { get; }
		string TerminalId { get; }
	}
}

namespace UniversalCommunicatorClientLibrary.Models
{
	public class UniversalCommutatorConfig : IUniversalCommutatorConfig
	{
		public string Address { get; set; }
		public string Token { get; set; }
		public string TerminalId { get; set; }

		public static UniversalCommutatorConfig Default => new UniversalCommutatorConfig { Address = "", Token = "", TerminalId = "" };
	}

	public class SaleRequest
	{
		public string CompanyInn { get; set; }
		public string CompanyName { get; set; }
		public string CompanyAddress { get; set; }
		public string StaffName { get; set; }
		public string ExstraInfo { get; set; }
		public SaleParams SaleParams { get; set; }
	}

	public class SaleParams
	{
		public List<SaleItem> Items { get; set; }
		public int ReceivedCash { get; set; }
		public int ReceivedCard { get; set; }
	}

	/// <summary>Суммы в тийинах, количество в тысячных</summary>
	public class SaleItem
	{
		public string Name { get; set; }
		public string Barcode { get; set; }
		public string ClassCode { get; set; }
		public int Amount { get; set; }
		public int Price { get; set; }
		public int Discount { get; set; }
		public int VatPercent { get; set; }
		public int Vat { get; set; }
	}

	public class RefundSaleRequest : SaleRequest
	{
		public RefundInformation Information { get; set; }
	}

	/// <summary>Чек продажи, который возвращается</summary>
	public class RefundInformation
	{
		public string TerminalId { get; set; }
		public string ReceiptSeq { get; set; }
		public string FiscalSign { get; set; }
		/// <summary>yyyyMMddHHmmss</summary>
		public string DateTime { get; set; }
	}

	public class SaleResponseInfo : RefundInformation
	{
		public string QrCodeURL { get; set; }
	}
}
