/*
 * Converts objects to and from strings in two forms: binary formatter output encoded as Base64,
 * and XML text. Each pair is meant to round-trip. The binary pair works with any serializable
 * object, and the XML reader only returns types that implement IData.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
	public static class Serialize
	{
	#region XXX
		// 序列化指定对象
		public static string SerializeObjectBinary(object obj)
		{
			if (obj == null) return null;
			MemoryStream memoryStream = new MemoryStream();
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(memoryStream, obj);
			memoryStream.Position = 0;
			byte[] buffer = new byte[memoryStream.Length];
			memoryStream.Read(buffer, 0, buffer.Length);
			memoryStream.Close();
			return System.Convert.ToBase64String(buffer);
		}
		// 反序列化指定数据成为对象
		public static object DeserializeObjectBinary(string str)
		{
			if (string.IsNullOrEmpty(str)) return null;
			
			byte[] buffer = System.Convert.FromBase64String(str);
			
			MemoryStream memoryStream = new MemoryStream(buffer);
			memoryStream.Position = 0;
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			object obj = binaryFormatter.Deserialize(memoryStream);
			memoryStream.Close();
			return obj;
		}

        public static string SerializeObjectXml<T>(this T toSerialize)
        {
            // The serializer is built for the runtime type, not for T, so a call made with T as
            // object still writes the real type's members. A null argument throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
            StringWriter textWriter = new StringWriter();
            xmlSerializer.Serialize(textWriter, toSerialize);
            return textWriter.ToString();
        }

        public static T DeserializeObjectXml<T>(string str) where T : IData
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringReader reader = new StringReader(str);
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTD processing is refused and no resolver is set, so the reader loads no external
            // entities or documents.
            settings.ProhibitDtd = true;
            settings.XmlResolver = null;
            XmlReader xmlReader = XmlReader.Create(reader, settings);
            return (T)xmlSerializer.Deserialize(xmlReader);
        }
		#endregion
	}
}
