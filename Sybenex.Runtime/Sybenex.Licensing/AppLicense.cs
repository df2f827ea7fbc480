using System;
using System.Collections.Generic;

namespace Sybenex.Licensing
{
    /// <summary>
    /// State of a licence as the application sees it.
    /// </summary>
    public enum LicenseState
    {
        Valid = 0,
        Expired = 1,
        Corrupted = 2,
        TimeTamped = 3
    }

    /// <summary>
    /// How a licence was issued.
    /// </summary>
    public enum LicenseMode
    {
        Uknown = 0,
        Demo = 1,
        New = 2,
        Upgrade = 3,
        Supercede = 4
    }

    /// <summary>
    /// How a licence expires.
    /// </summary>
    public enum ExpiryType
    {
        Uknown = 0,
        ByDate = 1,
        ByTime = 2,
        Permanent = 3
    }

    /// <summary>
    /// A counted feature: its key in the token and its limit.
    /// </summary>
    [Serializable]
    public class LicenseLimit
    {
        public string Key = string.Empty;
        public int Value;
    }

    /// <summary>
    /// A licensed recorder.
    /// </summary>
    [Serializable]
    public class RecorderLicense
    {
        public string DeviceName;
        public string TokenString;
    }

    /// <summary>
    /// A licensed switcher.
    /// </summary>
    [Serializable]
    public class SwitcherLicense
    {
        public string DeviceName;
        public string TokenString;
    }

    /// <summary>
    /// A licensed privilege.
    /// </summary>
    [Serializable]
    public class PrivilegeLicense
    {
        public string PrivilegeName;
        public string TokenString;
    }

    /// <summary>
    /// A video analytics package and its channel count.
    /// </summary>
    [Serializable]
    public class AnalyticsPackageLicense
    {
        public int NumberOfChannels;
        public string TokenString;
    }

    /// <summary>
    /// The licensed devices and their limits.
    /// </summary>
    [Serializable]
    public class DevicesLicense
    {
        public LicenseLimit MaxCameras = new LicenseLimit();
        public LicenseLimit MaxClients = new LicenseLimit();
        public List<RecorderLicense> Recorders = new List<RecorderLicense>();
        public List<SwitcherLicense> Switchers = new List<SwitcherLicense>();
    }

    /// <summary>
    /// The licensed video analytics packages.
    /// </summary>
    [Serializable]
    public class VideoAnalyticsLicense
    {
        public AnalyticsPackageLicense BasePackage = new AnalyticsPackageLicense();
        public AnalyticsPackageLicense PeopleCountingPackage = new AnalyticsPackageLicense();
        public AnalyticsPackageLicense PremiumPackage = new AnalyticsPackageLicense();
        public AnalyticsPackageLicense SmartImpressionsPackage = new AnalyticsPackageLicense();
        public AnalyticsPackageLicense StandardPackage = new AnalyticsPackageLicense();
    }

    /// <summary>
    /// A licence as the application uses it.
    /// </summary>
    [Serializable]
    public class AppLicense
    {
        public LicenseState Status;
        public LicenseMode LicenseMode;
        public ExpiryType ExpiryType;
        public double Validity;
        public DevicesLicense Devices = new DevicesLicense();
        public VideoAnalyticsLicense VideoAnalytics = new VideoAnalyticsLicense();
        public List<PrivilegeLicense> Privileges = new List<PrivilegeLicense>();
        public List<PrivilegeLicense> LicensePrivileges = new List<PrivilegeLicense>();
    }

    /// <summary>
    /// Helpers for licence text.
    /// </summary>
    public static class LicenseUtils
    {
        /// <summary>
        /// True when the text is a whole number, optionally signed.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            int number;
            return int.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out number);
        }
    }
}
