// The HTTP call that the stand-in client libraries (UniversalCommunicatorClientLibrary, Clients.Ixtano) share.
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Stubs
{
	internal static class JsonHttp
	{
		/// <summary>GET address + path, or POST body as JSON; null when the service refuses or is unreachable</summary>
		public static string Send(string address, string token, string path, object body = null)
		{
			try
			{
				using (var client = new WebClient { Encoding = Encoding.UTF8 })
				{
					client.Headers[HttpRequestHeader.Authorization] = token;
					var url = address.TrimEnd('/') + path;
					return body == null ? client.DownloadString(url) : client.UploadString(url, JsonConvert.SerializeObject(body));
				}
			}
			catch (WebException)
			{
				return null;
			}
		}

		public static T Send<T>(string address, string token, string path, object body = null) where T : class =>
			Send(address, token, path, body) is string answer ? JsonConvert.DeserializeObject<T>(answer) : null;
	}
}
