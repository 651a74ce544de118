using System;
using System.Collections.Generic;
using System.Linq;
using Clients.Ixtano.Models;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	internal static class IxtanoAcceptFiscalDayHelper
	{
		/// <summary>
		/// Попадает ли текущее время в окно фискализации сегодняшнего дня недели;
		/// пустой список окон ограничений не задаёт
		/// </summary>
		public static bool AcceptFiscalChequeToday(List<FiscalTime> times)
		{
			var now = DateTime.Now;
			return times == null || times.Count == 0
				|| times.Any(x => x.Day == now.DayOfWeek && x.From <= now.TimeOfDay && now.TimeOfDay <= x.To);
		}
	}
}
