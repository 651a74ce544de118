/*
 * Deserializes an XML string into a T with an XmlSerializer built for typeof(T), reading through a
 * StringReader that is disposed after the call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace UniversalCommunicatorPlugin.App.Extensions
{
	public static class XmlExtensions
	{
		public static T FromXml<T>(this String source)
			where T : class
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			using (StringReader textReader = new StringReader(source))
			{
				return (T)xmlSerializer.Deserialize(textReader);
			}
		}
	}
}
