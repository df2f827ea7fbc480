/*
 * Holds one licensed device or package as plain public serialisable fields, plus a list type of
 * them. The three- and four-argument constructors fill all four fields; the three-argument one
 * sets Count to 0.
 */
using System;
using System.Collections.Generic;

namespace Sybenex.Runtime.Types
{
    /// <summary>
    /// One licensed device or package: "Category - Name" in the licence features.
    /// </summary>
    [Serializable]
    public class DeviceListItem
    {
        public string DeviceName;
        public string Category;
        public string TokenString;
        /// <summary>
        /// Stays 0 when the three-argument or parameterless constructor is used.
        /// </summary>
        public int Count;

        public DeviceListItem()
        {
        }

        public DeviceListItem(string deviceName, string category, string tokenString)
            : this(deviceName, category, tokenString, 0)
        {
        }

        public DeviceListItem(string deviceName, string category, string tokenString, int count)
        {
            DeviceName = deviceName;
            Category = category;
            TokenString = tokenString;
            Count = count;
        }
    }

    /// <summary>
    /// The licensed devices.
    /// </summary>
    [Serializable]
    public class DeviceListItems : List<DeviceListItem>
    {
    }
}
