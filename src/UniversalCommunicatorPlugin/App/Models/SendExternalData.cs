using System;

namespace UniversalCommunicatorPlugin.App.Models
{
	/// <summary>
	/// Внешние данные для записи в заказ
	/// </summary>
	internal class SendExternalData
	{
		public string Key { get; set; }
		public string ExternalData { get; set; }
		public Guid Order { get; set; }
	}
}
