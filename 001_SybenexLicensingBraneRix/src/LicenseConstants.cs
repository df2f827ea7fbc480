namespace Sybenex.Licensing.BraneRix
{
    // Device and features license tokenizer helper constants
    internal class LicenseConstants
    {
        // Indidividual token details key path
        public struct TokenExtractorConstants
        {
            // Definition of the license token item parts
            // Item 1 - product codename and version - este v3.0.0.4
            // Item 2 - Ref file path and file name - C:\Logging Service\\Ref\\marathon_stg.mdr
            // Item 3 - Expiry type - by date or perptual
            // Item 4 - Date or time period of the license duration - Jan-2006,365days or 24hrs or unlimited
            // Item 5 - Devices - 4:analytics cameras - 50:IPcameras
            // Item 6 - Grace period - 24hrs for time expiry license, none otherwise
            // Item 7 - License mode - Demo,New or Upgrade

            // Token divider char
            public const char TokenDivider = '|';

            // Feature divider char
            public const char FeatureDivider = ';';

            // Device type and name divider char sequence
            public const string DeviceTypeNameDivider = " - ";

            /// <summary>
            /// Returns a new array on every call, so a caller changing it cannot affect other
            /// callers.
            /// </summary>
            public static char[] PrivilegeDivider
            {
                get { return new char[] { '=', '{', '}', ':' }; }
            }

            // Value key divider sequence
            public const string KeyValueDivider = "=";
        }

        #region Structures
        /// <summary>
        /// Types of expiry - perpetual or expiry by date (time limit)
        /// </summary>
        public struct ExpiryTypeConstants
        {
            public const string Permanent = "Permanent";
            public const string ByDate = "ByDate";
            public const string ByUsage = "ByUsage";
        }

        /// <summary>
        /// Company device license feature constants
        /// </summary>
        public struct FeatureConstants
        {
            // See License help file for more information on these values "License Driver - Feature Information.doc"
            public const string Recorder = "Recorder";
            public const string Switcher = "Switcher";
            public const string MaxCameras = "NoOfCameras";
            public const string MaxClients = "NoOfClients";
            public const string Analytics = "Analytics";
			
			//USAGE
			public const string AnalyticsBasePackage = "BasePackage - NoOfChannels";
			public const string AnalyticsStandardPackage = "StandardPackage - NoOfChannels";
			public const string AnalyticsPremiumPackage = "PremiumPackage - NoOfChannels";
			public const string AnalyticsPeopleCountingPackage = "PeopleCountingPackage - NoOfChannels";
			public const string AnalyticsSmartImpressionsPackage = "SmartImpressionsPackage - NoOfChannels";

            // Privilege feature
            public const string Privilege = "Privilege";
            public const string LicensePrivilege = "LicensePrivilege";
        }

        /// <summary>
        /// License mode constants Upgrade and New 
        /// </summary>
        public struct LicenseModeConstants
        {
            public const string Demo = "Demo";
            public const string NewLicense = "New";
            public const string Upgrade = "Upgrade";
            public const string Supercede = "Supercede";
        }

        /// <summary>
        /// Each item in the license token has a direct index value.
        /// </summary>
        public struct LicenseTokenFormatSimple
        {
            /// <summary>
            /// This names 8 items but only defines 6 indexes, and the certificate list parses 7
            /// fields per certificate, so the two formats differ.
            /// </summary>
            public const int ItemsCount = 8;

            public const int FilePath = 0;
            public const int ExpiryType = 1;
            public const int ExpiryInfo = 2;
            public const int Features = 3;
            public const int GracePeriod = 4;
            public const int LicenseMode = 5;
        }
        #endregion
    }
}
