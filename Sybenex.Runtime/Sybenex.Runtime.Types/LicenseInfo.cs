using System;
using System.Xml.Serialization;

namespace Sybenex.Runtime.Types
{
    /// <summary>
    /// Read-only view of the installed licence.
    /// </summary>
    public interface ILicenseInfo
    {
        LicenseType LicenseType { get; }
        LicenseMethod LicenseMethod { get; }
        double LicenseMaxLimit { get; }
        double LicenseUsed { get; }
        string VoucherNumber { get; }
        DeviceListItems SupportedDevices { get; }
        void CleanUp();
    }

    /// <summary>
    /// The licence info as the adapter fills it.
    /// </summary>
    public interface ILicenseInfoService : ILicenseInfo
    {
        new LicenseType LicenseType { get; set; }
        new LicenseMethod LicenseMethod { get; set; }
        new double LicenseMaxLimit { get; set; }
        new double LicenseUsed { get; set; }
        new string VoucherNumber { get; set; }
        new DeviceListItems SupportedDevices { get; set; }
    }

    /// <summary>
    /// Licence info, serialisable so the server can send it to the agent.
    /// </summary>
    [Serializable]
    public class LicenseInfo : ILicenseInfoService
    {
        public LicenseType LicenseType { get; set; }
        public LicenseMethod LicenseMethod { get; set; }
        public double LicenseMaxLimit { get; set; }
        public double LicenseUsed { get; set; }
        public string VoucherNumber { get; set; }
        public DeviceListItems SupportedDevices { get; set; } = new DeviceListItems();

        public void CleanUp()
        {
            SupportedDevices.Clear();
        }
    }

    /// <summary>
    /// Read-only view of the licensed feature limits.
    /// </summary>
    public interface ILicenseFeature
    {
        string this[Enum_LicenseFeatures feature] { get; }
        void CleanUp();
    }

    /// <summary>
    /// The feature limits as the adapter fills them.
    /// </summary>
    public interface ILicenseFeatureService : ILicenseFeature
    {
        new string this[Enum_LicenseFeatures feature] { get; set; }
    }

    /// <summary>
    /// Feature limits, one text value per feature, empty until set.
    /// </summary>
    [Serializable]
    public class LicenseFeatures : ILicenseFeatureService
    {
        /// <summary>
        /// Values indexed by Enum_LicenseFeatures; public so that it serialises.
        /// </summary>
        public string[] Values = new string[Enum.GetValues(typeof(Enum_LicenseFeatures)).Length];

        [XmlIgnore]
        public string this[Enum_LicenseFeatures feature]
        {
            get { return Values[(int)feature] ?? string.Empty; }
            set { Values[(int)feature] = value; }
        }

        public void CleanUp()
        {
            Array.Clear(Values, 0, Values.Length);
        }
    }

    /// <summary>
    /// What the server reports of its licence. The interface-typed members are backed by the
    /// concrete classes, which are the ones serialised.
    /// </summary>
    [Serializable]
    public class SybenexLicenseDetails
    {
        public SybenexLicenseStatus IsAuthorized;

        [XmlElement("LicenseInfo")]
        public LicenseInfo Info = new LicenseInfo();

        [XmlElement("LicenseFeatures")]
        public LicenseFeatures Features = new LicenseFeatures();

        [XmlIgnore]
        public ILicenseInfo LicenseInfo
        {
            get { return Info; }
        }

        [XmlIgnore]
        public ILicenseFeature LicenseFeatures
        {
            get { return Features; }
        }
    }

    /// <summary>
    /// A licence adapter over a licence engine.
    /// </summary>
    public interface ILicenseAdapter
    {
        string ServerID { get; }
        ILicenseInfo LicenseInfo { get; }
        TRESULT GetTrialLicense(LimitedLicenseType licenseType, int maxValue);
        SybenexLicenseStatus IsAuthorized();
        ILicenseFeature GetLicenseFeatures();
        TRESULT TerminateLicense();
        TRESULT TerminateLicense(out string terminatedFileAsString);
        TRESULT ApplyLicense(string base64string);
        TRESULT GetServerInfoFile(out string strFileAsString);
        void CleanUp();
    }
}
