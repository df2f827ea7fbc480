/*
 * Builds device entries from a parsed feature list. GetSupportedDevices walks every key and treats
 * keys containing " - " as devices. It splits each one through GetDeviceInfo into category and
 * name, then appends an entry to the caller's list, adding a count when the key's value is all
 * digits.
 */
using System;
using System.Text.RegularExpressions;
using Sybenex.Runtime.Types;

namespace Sybenex.Licensing.BraneRix
{
    class FeatureParser
    {

        private struct FeatureParserConstants
        {
            public const string TypeDelimiter = " - ";
            /// <summary>
            /// Must equal the length of TypeDelimiter, because GetDeviceInfo uses it to skip past
            /// the delimiter.
            /// </summary>
            public const short DelimiterLength = 3;
        }
        /// <summary>
        /// Appends to the list it is given and returns that same list, so calls made for several
        /// certificates gather their devices into one list.
        /// </summary>
        public static DeviceListItems GetSupportedDevices(Features features, DeviceListItems ResultItems)
        {

            Regex regex = new Regex("^\\d+$");

            //Feature could be device as well. Find all devices and fill in the result list

            try
            {
                for (int iterator = 0; iterator < features.Keys.Count; ++iterator)
                {
                    string value = features.Keys[iterator];
                    string deviceCount = features.Values[iterator];

                    if (value.Contains(FeatureParserConstants.TypeDelimiter))
                    {
                        string typeInfo = string.Empty;
                        string nameInfo = string.Empty;

                        GetDeviceInfo(value, out nameInfo, out typeInfo);

                        // A value of "4" gives a count of 4. A non-digit or empty value, which
                        // Features stores for device names, gives an entry with no count. A digit
                        // string too large for Int32 makes Convert throw.
                        if (regex.Match(deviceCount).Success)
                        {
                            ResultItems.Add(new DeviceListItem(nameInfo, typeInfo, value, Convert.ToInt32(deviceCount)));
                        }
                        else
                        {
                            ResultItems.Add(new DeviceListItem(nameInfo, typeInfo, value));
                        }
                    }

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                regex = null;
            }
            return ResultItems;
        }

        public static void GetDeviceInfo(string value, out string deviceName, out string deviceCategory)
        {
            if (value.Contains(FeatureParserConstants.TypeDelimiter))
            {
                // Splits at the first delimiter and trims both parts, so "A - B - C" gives
                // category "A" and name "B - C".
                int indexOfDelimiter = value.IndexOf(FeatureParserConstants.TypeDelimiter);

                deviceName = value.Substring(indexOfDelimiter + FeatureParserConstants.DelimiterLength).Trim();
                deviceCategory = value.Substring(0, indexOfDelimiter).Trim();
            }
            else
            {
                deviceName = string.Empty;
                deviceCategory = string.Empty;
            }
        }
    }
}
