/*
 * Each SendExternalData pushed into AddData is written, non-public, under its key into the order
 * found by its id; the static constructor subscribes before AddData is first used.
 */
using System;
using System.Reactive.Subjects;
using UniversalCommunicatorPlugin.App.Models;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	internal static class AddExternalDataToOrderHelper
	{
		/// <summary>
		/// Внешние данные, которые записываются в заказ iiko
		/// </summary>
		public static readonly Subject<SendExternalData> AddData = new Subject<SendExternalData>();

		static AddExternalDataToOrderHelper()
		{
			AddData.Subscribe(data => PluginContext.Operations.AddOrderExternalData(data.Key, data.ExternalData, false,
				PluginContext.Operations.GetOrderById(data.Order), PluginContext.Credentials));
		}
	}
}
