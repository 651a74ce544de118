/*
 * Extension helpers used by the handlers to serialize objects to XML and JSON, to read JSON back,
 * and to make forgiving numeric conversions that fall back to zero instead of throwing. The JSON
 * helpers map null or empty input to null, which the handlers use to detect an order without
 * stored fiscal data.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace UniversalCommunicatorPlugin.App.Helpers
{
	public static class ObjectExtensions
	{
		public static String ToXml<T>(this T source)
			where T : class
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			using (StringWriter textWriter = new StringWriter())
			{
				xmlSerializer.Serialize(textWriter, source);
				return textWriter.ToString();
			}
		}

		public static String ToJson<T>(this T source, Formatting formatting = Formatting.None)
			where T : class
		{
			if (source == null)
			{
				return null;
			}
			
			return JsonConvert.SerializeObject(source, formatting);
		}

		public static T JsonToObject<T>(this String source)
			where T : class
		{
			if (String.IsNullOrEmpty(source))
			{
				return null;
			}
			return JsonConvert.DeserializeObject<T>(source);
		}

		/// <summary>
		/// Попытка парсинга в UInt64, при неудаче вернёт 0
		/// </summary>
		public static UInt64 TryToUlongParse(this Object src)
		{
			try
			{
				// Convert throws for text that is not a number and for negative or too-large
				// values. All such cases are logged and become 0, so a real 0 cannot be told apart
				// from a failed parse.
				return src != null ? Convert.ToUInt64(src, CultureInfo.CurrentCulture) : 0;
			}
			catch
			{
				Log.Error("Не удалось преобразовать {Value} в {Type}", src, "UInt64");
				return 0;
			}
		}
		
		/// <summary>
		/// Попытка парсинга в Int32, при неудаче вернёт 0
		/// </summary>
		public static Int32 TryToInt32Parse(this Object src)
		{
			try
			{
				if (src == null)
				{
					return 0;
				}
				// A failed TryParse leaves result at 0. With AllowDecimalPoint, a fractional part
				// made only of zeros is accepted, while any other fraction makes the parse fail
				// and gives 0.
				Int32.TryParse(src.ToString(), NumberStyles, CultureInfo.CurrentCulture, out var result);
				return result;
			}
			catch
			{
				Log.Error("Не удалось преобразовать {Value} в {Type}", src, "Int32");
				return 0;
			}
		}
		
		private static DateTimeStyles TimeStyles = DateTimeStyles.None;
		/// <summary>
		/// Accepts surrounding spaces, a sign on either side, a decimal point, group separators and
		/// a currency symbol, all read in the current culture.
		/// </summary>
		private static NumberStyles NumberStyles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
		                                          NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands
		                                          | NumberStyles.AllowCurrencySymbol;
		public static Decimal GetPercent(this Object value, Object PercentValue)
		{
			try
			{
				Decimal.TryParse(value.ToString(), NumberStyles, CultureInfo.CurrentCulture, out var dValue);
				Decimal.TryParse(PercentValue.ToString(), NumberStyles, CultureInfo.CurrentCulture, out var dPercentValue);

				// Any input that fails to parse counts as 0, and a null input throws inside the
				// try and returns zero. For example, value 200 and percent 15 give 200 * 15 / 100
				// = 30.
				return ((dValue * dPercentValue) / 100);
			}
			catch
			{
				return Decimal.Zero;
			}
		}

	}
}
