/*
 * Supplies static licensing settings that the static constructor gathers once. These are paths
 * under the Windows directory named by the SystemRoot environment variable, the product name and
 * version from the application's appSettings, and an en-US number format for culture-independent
 * parsing. It also builds unique temporary file names with specific extensions.
 */
using System;
using System.Globalization;
using System.Configuration;
using System.IO;

namespace Sybenex.Licensing.BraneRix
{
    internal class ServerSettings
    {
        public const string TrialLicenseFileName = "Mmtl-dbsk-ibnk.hmc";
        private static string mUsageFilePath = string.Empty;
        private static string mProductName = string.Empty;
        private static string mProductVersion = string.Empty;
        private static string mTrialLicensePath = string.Empty;
        private static string mInstallationPath = string.Empty;
        /// <summary>
        /// useUserOverride is false, so user changes to regional settings cannot alter this format.
        /// The token reader parses numbers with it, which makes '.' the decimal separator on every
        /// machine.
        /// </summary>
        private static NumberFormatInfo m_FormatProvider = new CultureInfo("en-US", false).NumberFormat;

        static ServerSettings()
        {
            mUsageFilePath = System.Environment.GetEnvironmentVariable("SystemRoot") + @"\System32";
            mInstallationPath = System.Environment.GetEnvironmentVariable("SystemRoot");
            // AppSettings.Get returns null for an absent key, and ProductName's Trim would then
            // throw NullReferenceException, so the ProductName setting must exist.
            mProductName = ConfigurationManager.AppSettings.Get("ProductName");
            mProductVersion = ConfigurationManager.AppSettings.Get("LicenseVersion");
            mTrialLicensePath = System.Environment.GetEnvironmentVariable("SystemRoot") + @"\System32\" + TrialLicenseFileName;
        }

        public static string TraialLicensePath
        {
            get
            {
                return mTrialLicensePath;
            }
        }

        public static string UsageFilePath
        {
            get
            {
                return mUsageFilePath;
            }
        }

        public static string InstallationPath
        {
            get
            {
                return mInstallationPath;
            }
        }

        public static string ProductName
        {
            get
            {
                return mProductName.Trim();
            }
        }

        public static string ProductVersion
        {
            get
            {
                return mProductVersion;
            }
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty, uniquely named .tmp file. Every ".tmp" in the
        /// returned path text becomes ".hid", so tmp1A2B.tmp becomes tmp1A2B.hid. The other two
        /// helpers do the same with ".cert" and ".term".
        /// </summary>
        public static string GetRandomHostIdFileName()
        {
            string fileName = Path.GetTempFileName();
            fileName = fileName.Replace(".tmp", ".hid");

            return fileName;
        }

        public static string GetRandomLicenseFileName()
        {
            string fileName = Path.GetTempFileName();
            fileName = fileName.Replace(".tmp", ".cert");

            return fileName;
        }

        public static string GetRandomTerminatedFileName()
        {
            string fileName = Path.GetTempFileName();
            fileName = fileName.Replace(".tmp", ".term");

            return fileName;
        }

        public static NumberFormatInfo FormatProvider
        {
            get
            {
                return m_FormatProvider;
            }
        }
    }
}
