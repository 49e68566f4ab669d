/*
 * Maps objects to and from XML with XmlSerializer. Serialize writes a file as UTF-8 without a
 * byte-order mark. The two Deserialize overloads read from a file path or from an in-memory byte
 * array; AutoUpdateHelper uses the path form for the local config and the byte form for the
 * downloaded server config.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace JaltaVan.AutoUpdate
{
    public static class XMLConverter
    {
        /// <summary>
        /// Serialize the object to a xml file
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="obj">Object instance</param>
        /// <param name="xmlFile">xml file path</param>
        public static void Serialize<T>(T obj, string xmlFile)
        {
            StreamWriter writer = null;
            try
            {
                // Passing false omits the UTF-8 byte-order mark from the written file.
                System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding(false);
                writer = new StreamWriter(xmlFile, false, utf8);
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, obj);
                writer.Close();
            }
            finally
            {
                // Closes the writer when serialization throws as well; after a successful run the
                // second Close has no further effect.
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        ///  Deserialize the xml file to a object
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="xmlFile">xml file path</param>
        /// <returns></returns>
        public static T Deserialize<T>(string xmlFile)
        {
            T result = default(T);
            StreamReader reader = null;

            try
            {
                // A missing file is not an error: default(T) is returned, which is null for class
                // types such as AutoUpdateConfig, and callers must handle that.
                if (File.Exists(xmlFile))
                {
                    System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding(false);
                    reader = new StreamReader(xmlFile, utf8);
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    // Malformed XML throws InvalidOperationException out of this method after the
                    // reader is closed in finally.
                    result = (T)xs.Deserialize(reader);
                }

                return result;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            // The whole byte array is parsed as one document; a null array makes the MemoryStream
            // constructor throw.
            using (MemoryStream ms = new MemoryStream(data))
            {
                ms.Position = 0;
                XmlSerializer ser = new XmlSerializer(typeof(T));
                return (T)ser.Deserialize(ms);
            }
        }
    }
}
