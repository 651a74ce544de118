// Stand-in for the Universal Communicator fiscal service and the Ixtano (Bellissimo) menu and organization services:
// one HttpListener on a loopback prefix, base URLs <prefix>uc, <prefix>menu, <prefix>organization, tokens and data from a JSON file.
// The fiscal service is a device's gateway: here it keeps per terminal an open shift, a receipt counter and the receipts.
// Usage: Servers.exe <data.json> http://127.0.0.1:5180/
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class StandInServers
	{
		public readonly JObject Data;
		public readonly List<string> Requests = new List<string>();
		public readonly Dictionary<string, bool> OpenShifts = new Dictionary<string, bool>();
		private readonly Dictionary<string, int> _receiptSeqs = new Dictionary<string, int>();
		private readonly HashSet<string> _receipts = new HashSet<string>();
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _prefix;

		public StandInServers(string dataPath, string prefix)
		{
			Data = JObject.Parse(File.ReadAllText(dataPath));
			_prefix = prefix;
			_listener.Prefixes.Add(prefix);
		}

		public static void Main(string[] args)
		{
			new StandInServers(args[0], args[1]).Start();
			Console.WriteLine("listening on " + args[1]);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(() =>
			{
				while (true)
					Handle(_listener.GetContext());
			}) { IsBackground = true }.Start();
		}

		/// <summary>200 with the answer, or 400 when the token is wrong, the id unknown or the fiscal service refuses</summary>
		private void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var path = request.Url.AbsolutePath.Trim('/');
			var parts = path.Split('/');
			string answer;
			lock (this)
			{
				try
				{
					var body = new StreamReader(request.InputStream).ReadToEnd();
					answer = request.Headers["Authorization"] != (string)Data["Tokens"][parts[0]] ? null
						: parts.Length == 1 ? "{}"
						: parts[0] == "uc" ? Fiscal(parts[1], request.QueryString["terminal"], body)
						: Data[parts[0]][parts[1]]?.ToString();
				}
				catch (Exception)
				{
					answer = null;
				}
				Requests.Add($"{path} {(answer == null ? 400 : 200)}");
			}
			Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} {(answer == null ? 400 : 200)}");
			context.Response.StatusCode = answer == null ? 400 : 200;
			var bytes = Encoding.UTF8.GetBytes(answer ?? "");
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private string Fiscal(string method, string terminal, string body)
		{
			OpenShifts.TryGetValue(terminal, out var open);
			if (method == "open" || method == "close")
			{
				if (open == (method == "open"))
					return null;
				OpenShifts[terminal] = !open;
				return "{}";
			}
			var request = JObject.Parse(body);
			if (method == "refund")
			{
				var information = request["Information"];
				return _receipts.Remove($"{information["TerminalId"]}/{information["ReceiptSeq"]}/{information["FiscalSign"]}") ? "{}" : null;
			}
			var sale = request["SaleParams"];
			var sum = sale["Items"].Sum(x => (int)x["Price"] - (int)x["Discount"]);
			if (method != "sale" || !open || sum != (int)sale["ReceivedCash"] + (int)sale["ReceivedCard"])
				return null;
			_receiptSeqs.TryGetValue(terminal, out var seq);
			_receiptSeqs[terminal] = ++seq;
			var dateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
			var sign = ((uint)$"{terminal}/{seq}/{sum}/{dateTime}".GetHashCode()).ToString("D10");
			_receipts.Add($"{terminal}/{seq}/{sign}");
			return JsonConvert.SerializeObject(new
			{
				TerminalId = terminal,
				ReceiptSeq = seq.ToString(),
				FiscalSign = sign,
				DateTime = dateTime,
				QrCodeURL = $"{_prefix}uc/receipt?t={terminal}&r={seq}&s={sign}&c={dateTime}"
			});
		}
	}
}
