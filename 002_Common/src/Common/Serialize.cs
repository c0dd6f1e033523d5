/*
 * Converts objects to and from text in two ways. One is binary serialization wrapped in Base64,
 * and the other is XML built with XmlSerializer.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common
{
	public static class Serialize
	{
		/// <summary>
		/// Null returns null. Otherwise the stream is rewound and copied out, then Base64-encoded.
		/// </summary>
		public static string SerializeObjectBinary(object obj)
		{
			if (obj == null)
				return null;
			MemoryStream memoryStream = new MemoryStream();
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(memoryStream, obj);
			memoryStream.Position = 0;
			byte[] bytes = new byte[memoryStream.Length];
			memoryStream.Read(bytes, 0, bytes.Length);
			memoryStream.Close ();
			return Convert.ToBase64String (bytes);
		}

		/// <summary>
		/// Null or empty input returns null. Any other input must be Base64 produced by
		/// SerializeObjectBinary.
		/// </summary>
		public static object DeserializeObjectBinary(string str)
		{
			if (string.IsNullOrEmpty (str))
				return null;
			byte[] bytes = Convert.FromBase64String(str);
			MemoryStream memoryStream = new MemoryStream(bytes);
			memoryStream.Position = 0;
			var formatter = new BinaryFormatter();
			var obj = formatter.Deserialize (memoryStream);
			memoryStream.Close ();
			return obj;
		}

		/// <summary>
		/// It uses the runtime type, so a derived object is written with its own members.
		/// </summary>
		public static string SerializeObjectXml<T>(this T toSerialize)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
			StringWriter textWriter = new StringWriter();
			xmlSerializer.Serialize(textWriter, toSerialize);
			return textWriter.ToString();
		}

		public static T DeserializeObjectXml<T>(string str) where T:IData
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			StringReader reader = new StringReader(str);
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no external resolver is set, so the reader fetches no outside
			// entities.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(reader, settings);
			return (T)serializer.Deserialize(xmlReader);
		}
	}
}
