using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Sybenex.Runtime.Types;

namespace Sybenex.Utilities
{
    /// <summary>
    /// What kind of XML a handler works on.
    /// </summary>
    public enum XML_TYPE
    {
        ENUM_XML_TYPE_NORMAL = 0,
        XML_TYPE_DOCUMENT = ENUM_XML_TYPE_NORMAL,
        SCHEMA = 1,
        XML_FILE = 2,
        XMLFILE = XML_FILE
    }

    /// <summary>
    /// How a handler reads XML.
    /// </summary>
    public enum XML_PARSINGTYPE
    {
        ENUM_XML_PARSINGTYPE_DOM = 0,
        XML_PARSINGTYPE_DOM = ENUM_XML_PARSINGTYPE_DOM,
        SAX = 1,
        SAXPARSER = SAX,
        DYNAMIC = 2
    }

    /// <summary>
    /// A document in the product's XML. Only held, never read.
    /// </summary>
    public class Xml
    {
    }

    /// <summary>
    /// Validates the payloads of the interface against its XSD.
    /// </summary>
    public class XMLHandler
    {
        private XmlSchemaSet m_schemaSet;

        /// <summary>
        /// Every kind and parsing of XML is validated the same way; the schema comes with LoadSchema.
        /// </summary>
        public XMLHandler(XML_TYPE xmlType, XML_PARSINGTYPE parsingType, string strSchemaPath)
        {
        }

        /// <summary>
        /// Loads and compiles the XSD; E_CONFIG_FILE when it is missing or invalid.
        /// </summary>
        public TRESULT LoadSchema(string strSchemaPath)
        {
            try
            {
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                using (XmlReader reader = XmlReader.Create(strSchemaPath))
                {
                    schemaSet.Add(null, reader);
                }
                schemaSet.Compile();
                m_schemaSet = schemaSet;
                return TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("XMLHandler:LoadSchema:" + ex.Message);
                return TRESULT.E_CONFIG_FILE;
            }
        }

        /// <summary>
        /// TR_OK when the XML is well formed and the schema takes it; a schema error or warning
        /// (such as an element the schema does not declare) gives INVALID_XML.
        /// </summary>
        public TRESULT ValidateXML(string strXML)
        {
            if (m_schemaSet == null || string.IsNullOrEmpty(strXML))
            {
                return TRESULT.INVALID_XML;
            }
            bool bValid = true;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = m_schemaSet;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (sender, e) => bValid = false;
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(strXML), settings))
                {
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException)
            {
                bValid = false;
            }
            return bValid ? TRESULT.TR_OK : TRESULT.INVALID_XML;
        }

        /// <summary>
        /// Turns a query XML into a query of the named table: Query[0] is the table, Query[1]
        /// the query XML whose elements are the conditions.
        /// </summary>
        public GetData FormXMLQuery(string strQueryXML, string strTableName)
        {
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { strTableName, strQueryXML };
            return objGetData;
        }
    }
}
