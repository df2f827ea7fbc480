using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;

namespace Sybenex.Utilities
{
    /// <summary>
    /// XML (de)serialisation of the payloads the agent exchanges with the server.
    /// </summary>
    public class SybenexXmlSerializeHelper
    {
        /// <summary>
        /// Serialises by the object's runtime type; false on failure.
        /// </summary>
        public static bool SerializeToXmlString(object objData, ref string strXML)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(objData.GetType());
                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, objData);
                    strXML = writer.ToString();
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SybenexXmlSerializeHelper:SerializeToXmlString:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The object the XML holds, or null when it does not hold one of that type.
        /// </summary>
        public static object DeserializeXmlString(string strXML, Type type)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(type);
                using (StringReader reader = new StringReader(strXML))
                {
                    return serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SybenexXmlSerializeHelper:DeserializeXmlString:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// As DeserializeXmlString, for XML sent GZip-compressed in Base64.
        /// </summary>
        public static object DeserializeCompressedXmlString(string strCompressed, Type type)
        {
            try
            {
                using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(strCompressed)), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
                {
                    return DeserializeXmlString(reader.ReadToEnd(), type);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SybenexXmlSerializeHelper:DeserializeCompressedXmlString:" + ex.Message);
                return null;
            }
        }
    }
}
