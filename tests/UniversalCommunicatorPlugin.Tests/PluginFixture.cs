using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FrontHost;
using Newtonsoft.Json;
using Servers;

namespace UniversalCommunicatorPlugin.Tests
{
	/// <summary>
	/// The stand-in services on a free loopback port, the sample configs pointed at them in a temporary configs directory,
	/// and the plug-in loaded by FrontHost as the README's example loads it
	/// </summary>
	public class PluginFixture : IDisposable
	{
		public const string FiscalTerminal = "UZ191211501001";
		public readonly StandInServers Servers;
		public readonly Host Host;
		/// <summary>
		/// A fresh directory for each fixture; Dispose deletes it with everything in it.
		/// </summary>
		public readonly string Configs = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		public PluginFixture()
		{
			// Port 0 lets the system pick a free port; the listener is stopped at once so
			// HttpListener can bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Servers = new StandInServers(Sample("data.json"), $"http://127.0.0.1:{port}/");
			Servers.Start();
			// The sample configs name port 5180; rewriting them before Host.Load makes the plug-in
			// read addresses on the chosen port.
			foreach (var config in Directory.GetFiles(Sample(""), "*.xml"))
				File.WriteAllText(Path.Combine(Configs, Path.GetFileName(config)), File.ReadAllText(config).Replace(":5180/", $":{port}/"));
			Host = new Host(Configs);
			Host.Load();
		}

		public static string Sample(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample", name);

		/// <summary>
		/// A delivery order is deserialized straight into DeliveryOrder whatever the file says;
		/// Order.Read picks the type from IsDelivery.
		/// </summary>
		public Order NewOrder(bool delivery = false) => delivery
			? JsonConvert.DeserializeObject<DeliveryOrder>(File.ReadAllText(Sample("order.json")))
			: Order.Read(Sample("order.json"));

		public void Dispose() => Directory.Delete(Configs, true);
	}
}
