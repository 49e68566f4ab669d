/*
 * Converts objects to and from XML with XmlSerializer. Deserialize first parses the text into an
 * XmlDocument with no resolver, then reads it through an XmlNodeReader. Serialize writes indented
 * UTF-8 without the default namespace declarations. Errors reach the caller unchanged.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;


namespace JaltaVan.Utility
{
    /// <summary>
    /// Serialize性公用方法
    /// </summary>
    public class SerializeUtils
    {
		public static T Deserialize<T>(string data)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(data);
				XmlSerializer ser = new XmlSerializer(typeof(T));
				return (T)ser.Deserialize(new XmlNodeReader(xmlDoc));
			}
			catch
			{
				throw;
			}
		}

        public static string Serialize<T>(T info)
        {
            try
            {
                
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer adding
                // xmlns:xsi and xmlns:xsd to the root.
                ns.Add("", "");
                XmlSerializer xz = new XmlSerializer(typeof(T));
           
                MemoryStream stream = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                // Without a BOM, Encoding.UTF8.GetString does not leave a leading U+FEFF character
                // in the returned string.
                settings.Encoding = new UTF8Encoding(false);
                settings.Indent = true;

                // Disposing the writer flushes it, which must happen before ToArray or the output
                // would be cut short.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    xz.Serialize(writer, info, ns);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
            catch
            {
                throw;
            }
        }
		
    }
}
