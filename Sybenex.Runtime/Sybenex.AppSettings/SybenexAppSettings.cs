using System;
using System.Collections;
using System.Configuration;
using System.Globalization;

namespace Sybenex.AppSettings
{
    /// <summary>
    /// Reads the named key/value sections of the caller's config file
    /// (System.Configuration.DictionarySectionHandler sections).
    /// </summary>
    public static class SybenexAppSettings
    {
        /// <summary>
        /// The section's keys and values; a value that is a whole number comes back as a boxed
        /// Int32. False, with an empty table, when the section is missing.
        /// </summary>
        public static bool TryGetSection(string strSectionName, out Hashtable htSection)
        {
            htSection = new Hashtable();
            IDictionary section = ConfigurationManager.GetSection(strSectionName) as IDictionary;
            if (section == null)
            {
                return false;
            }
            foreach (DictionaryEntry entry in section)
            {
                int iValue;
                string strValue = entry.Value as string;
                htSection[entry.Key] = (strValue != null && int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue)) ? (object)iValue : entry.Value;
            }
            return true;
        }
    }
}
