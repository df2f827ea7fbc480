using System;
using Sybenex.Utilities;

namespace Sybenex.Common
{
    /// <summary>
    /// Settings shared by the product's parts.
    /// </summary>
    public class SybenexCommonSettings
    {
        /// <summary>How the event manager reads its XML.</summary>
        public XML_TYPE EventManagerXMLType = XML_TYPE.ENUM_XML_TYPE_NORMAL;
        public XML_PARSINGTYPE EventManagerParsingType = XML_PARSINGTYPE.ENUM_XML_PARSINGTYPE_DOM;
    }

    /// <summary>
    /// The product's shared settings and helpers.
    /// </summary>
    public static class SybenexCommonFunctions
    {
        public static readonly SybenexCommonSettings m_rSybenexCommonSettings = new SybenexCommonSettings();
    }
}
