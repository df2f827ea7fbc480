/*
 * Tests the licence adapter, token reader, certificate list, feature parser and convertor against
 * a licence engine that holds no licence. A static class points the SystemRoot environment
 * variable at a new temporary folder and creates its System32 subfolder. Each test class's
 * constructor touches that folder's path, so the static constructor runs before any licensing
 * call. Both classes are in the "Licensing" collection, so xUnit runs their tests one after
 * another and they do not race on the shared trial file and environment variable. The parsing
 * tests build token strings by hand and check each field against the AppLicense it produces.
 */
using System;
using System.IO;
using System.Text;
using Sybenex.Licensing;
using Sybenex.Licensing.BraneRix;
using Sybenex.Runtime.Types;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// The licence engine's folders: SystemRoot points at a folder of the tests' own before the
    /// licensing library first reads it.
    /// </summary>
    internal static class LicenseFolders
    {
        /// <summary>
        /// Different for each run because the folder name ends in a new GUID in "N" form (32 hex
        /// digits, no hyphens), so runs do not share a trial file.
        /// </summary>
        public static readonly string SystemRoot;

        static LicenseFolders()
        {
            // Config sections are read first, under the shared settings lock, so this thread does
            // not load the configuration at the same moment as another test thread.
            ServerProcess.LoadSettings();
            SystemRoot = Path.Combine(Path.GetTempPath(), "sybenex-systemroot-" + Guid.NewGuid().ToString("N"));
            // Only the folder is created here; the tests write and delete the trial file under it
            // themselves.
            Directory.CreateDirectory(Path.Combine(SystemRoot, "System32"));
            // The variable is set for the whole process, so every test in this process sees the
            // same folder.
            Environment.SetEnvironmentVariable("SystemRoot", SystemRoot);
        }

        /// <summary>
        /// The path is built again on each get. GetTrialLicense fails without this file and
        /// succeeds with it.
        /// </summary>
        public static string TrialFile
        {
            get { return Path.Combine(SystemRoot, "System32", ServerSettings.TrialLicenseFileName); }
        }
    }

    [Collection("Licensing")]
    public class LicenseAdapterTests
    {
        /// <summary>
        /// Reading SystemRoot forces the LicenseFolders static constructor to run before any test
        /// in this class calls the licensing library.
        /// </summary>
        public LicenseAdapterTests()
        {
            Assert.NotNull(LicenseFolders.SystemRoot);
        }

        [Fact]
        public void EngineWithoutLicenceReportsNoLicence()
        {
            // With no licence, the adapter reports no licence and empty info: type and method
            // None, limit 0. The Cameras feature is an empty string, not a missing key.
            SELREVEXLicenseAdapter adapter = new SELREVEXLicenseAdapter();

            Assert.Equal(SybenexLicenseStatus.LicenseNotAvailable, adapter.IsAuthorized());
            ILicenseInfo info = adapter.LicenseInfo;
            Assert.Equal(LicenseType.None, info.LicenseType);
            Assert.Equal(LicenseMethod.None, info.LicenseMethod);
            Assert.Equal(0, info.LicenseMaxLimit);
            Assert.Equal(string.Empty, adapter.GetLicenseFeatures()[Enum_LicenseFeatures.Cameras]);
        }

        [Fact]
        public void TrialLicenceNeedsItsFileAndIsRefused()
        {
            SELREVEXLicenseAdapter adapter = new SELREVEXLicenseAdapter();
            // File.Delete does not throw when the file is absent and its folder exists, so the
            // test starts without the file whatever an earlier test left behind.
            File.Delete(LicenseFolders.TrialFile);
            Assert.Equal(TRESULT.SS_FAILED, adapter.GetTrialLicense(LimitedLicenseType.ByDate, 30));

            File.WriteAllText(LicenseFolders.TrialFile, "trial");
            try
            {
                // Once the file exists, the trial request succeeds, yet IsAuthorized still reports
                // no licence.
                Assert.Equal(TRESULT.SS_SUCCESS, adapter.GetTrialLicense(LimitedLicenseType.ByDate, 30));
                Assert.Equal(SybenexLicenseStatus.LicenseNotAvailable, adapter.IsAuthorized());
            }
            finally
            {
                // The finally block removes the file so later tests in the collection see no trial
                // file.
                File.Delete(LicenseFolders.TrialFile);
            }
        }

        [Fact]
        public void AppliedCertificateIsRefusedByTheEngine()
        {
            SELREVEXLicenseAdapter adapter = new SELREVEXLicenseAdapter();
            // The certificate is passed as Base64 of its UTF-8 text. It decodes to an empty
            // element and is refused with LICENSE_INVALID_TOKEN_KEY, which leaves the adapter
            // unauthorised.
            string certificate = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Certificate/>"));

            Assert.Equal(TRESULT.LICENSE_INVALID_TOKEN_KEY, adapter.ApplyLicense(certificate));
            Assert.Equal(SybenexLicenseStatus.LicenseNotAvailable, adapter.IsAuthorized());
        }

        [Fact]
        public void NothingToTerminate()
        {
            SELREVEXLicenseAdapter adapter = new SELREVEXLicenseAdapter();
            string terminated;

            // The overload without a parameter reports not implemented. The one with an out
            // parameter reports failure and sets it to an empty string, not null.
            Assert.Equal(TRESULT.SS_NOT_IMPLEMENTED, adapter.TerminateLicense());
            Assert.Equal(TRESULT.SS_FAILED, adapter.TerminateLicense(out terminated));
            Assert.Equal(string.Empty, terminated);
        }

        [Fact]
        public void ServerInfoFileIsTheEnginesHostIdFile()
        {
            SELREVEXLicenseAdapter adapter = new SELREVEXLicenseAdapter();
            string hostIdFile;

            Assert.Equal(TRESULT.SS_SUCCESS, adapter.GetServerInfoFile(out hostIdFile));
            // The host id file comes back Base64 encoded, and decoded as UTF-8 it contains this
            // machine's name.
            Assert.Contains(Environment.MachineName, Encoding.UTF8.GetString(Convert.FromBase64String(hostIdFile)));
        }

        [Fact]
        public void LicenceFileReadingFailsWithoutALicence()
        {
            // Assert.Throws needs the exact type, so a missing file must surface as the licensing
            // exception and not as a file-system exception.
            Assert.Throws<SelrevexLicenseException>(() => SelrevexLicenseUtils.GetLicenseFromFile(Path.Combine(LicenseFolders.SystemRoot, "missing.hmc")));

            string file = Path.Combine(LicenseFolders.SystemRoot, "certificate.hmc");
            File.WriteAllText(file, "<Certificate/>");
            SelrevexLicenseException ex = Assert.Throws<SelrevexLicenseException>(() => SelrevexLicenseUtils.GetLicenseFromFile(file));
            // An empty certificate element yields an empty token, and the exception message says
            // so.
            Assert.Contains("Token string cannot be empty", ex.Message);
        }

        [Fact]
        public void ServerSideReaderLoadsTheConfiguredAdapter()
        {
            // The reader goes through whichever adapter the config names. With no licence, the
            // result matches the refused case checked in ConvertorMapsLicenceDetails.
            AppLicense license = new ServersideLicenseReader().GetLicense();

            // The engine refuses: a status the convertor does not list reads as TimeTamped.
            Assert.Equal(LicenseState.TimeTamped, license.Status);
            Assert.Equal(0, license.Devices.MaxCameras.Value);
            Assert.Empty(license.Devices.Recorders);
        }
    }

    /// <summary>
    /// The parsing behind the licence check, on token strings the tests make.
    /// </summary>
    [Collection("Licensing")]
    public class LicenseParsingTests
    {
        public LicenseParsingTests()
        {
            // As in the other class, this forces the folder setup to run first.
            Assert.NotNull(LicenseFolders.SystemRoot);
        }

        /// <summary>
        /// Entries are split on ';'. "Name=n" entries set counts, and "Category - Name" entries add
        /// a device or privilege. The Analytics entry names a package followed by its channel
        /// count.
        /// </summary>
        private const string Features = "NoOfCameras=16;NoOfClients=4;Recorder - NVR1;Switcher - Matrix;Analytics - BasePackage - NoOfChannels=2;LicensePrivilege - Export;Privilege - Playback";

        [Fact]
        public void TokenReaderFillsTheLicence()
        {
            // The token is split on '|' into path, expiry type, validity, features, a 0 field, the
            // mode and two more fields. For example, "ByDate" gives ExpiryType.ByDate, "1.5" gives
            // Validity 1.5 and "Upgrade" gives LicenseMode.Upgrade.
            AppLicense license = new LicenseTokenReader("path|ByDate|1.5|" + Features + "|0|Upgrade|a|b", LicenseTokenFormat.PathExpiryValidityFeature).AppLicense;

            Assert.Equal(ExpiryType.ByDate, license.ExpiryType);
            Assert.Equal(LicenseMode.Upgrade, license.LicenseMode);
            Assert.Equal(1.5, license.Validity);
            Assert.Equal(16, license.Devices.MaxCameras.Value);
            Assert.Equal(4, license.Devices.MaxClients.Value);
            Assert.Equal("NVR1", license.Devices.Recorders[0].DeviceName);
            Assert.Equal("Matrix", license.Devices.Switchers[0].DeviceName);
            Assert.Equal(2, license.VideoAnalytics.BasePackage.NumberOfChannels);
            Assert.Equal("Export", license.LicensePrivileges[0].PrivilegeName);
            Assert.Equal("Playback", license.Privileges[0].PrivilegeName);
        }

        [Fact]
        public void TokenReaderRejectsMalformedTokens()
        {
            // Three fields are too few for this format.
            Assert.Throws<SelrevexLicenseException>(() => new LicenseTokenReader("a|b|c", LicenseTokenFormat.PathExpiryValidityFeature));
            // An expiry type the reader does not know, here "Forever", throws.
            Assert.Throws<SelrevexLicenseException>(() => new LicenseTokenReader("p|Forever|1|x|0|New|a|b", LicenseTokenFormat.PathExpiryValidityFeature));
            // A mode the reader does not know, here "Old", throws as well.
            Assert.Throws<SelrevexLicenseException>(() => new LicenseTokenReader("p|ByDate|1|x|0|Old|a|b", LicenseTokenFormat.PathExpiryValidityFeature));
            // An unparsable validity does not throw; "soon" becomes 0.
            Assert.Equal(0, new LicenseTokenReader("p|Permanent|soon|x|0|New|a|b", LicenseTokenFormat.PathExpiryValidityFeature).AppLicense.Validity);
        }

        [Fact]
        public void CertificatesComeInSevens()
        {
            LicenseCertificates certificates = new LicenseCertificates();
            // Each certificate takes seven fields: voucher, path, expiry type, validity, features,
            // 0 and mode. This string holds fourteen, so Count is 2. Validity 30 leaves the first
            // certificate unexpired, and validity 0 marks the second expired.
            certificates.ExtractLicenseTokenInfo("V1|c:\\a.hmc|ByDate|30|NoOfCameras=8;Recorder - NVR1=1|0|New|V2|c:\\b.hmc|ByDate|0|NoOfCameras=16|0|Upgrade");

            Assert.Equal(2, certificates.Count);
            Assert.Equal("V1", certificates[0].VoucherNumber);
            Assert.False(certificates[0].IsExpired);
            Assert.True(certificates[1].IsExpired);
            // Each certificate keeps its own feature map, keyed by the text before '='.
            Assert.Equal("16", certificates[1].Features["NoOfCameras"]);

            // After extracting from a string of only three fields, HasValidLicense is false.
            certificates.ExtractLicenseTokenInfo("V1|path|ByDate");
            Assert.False(certificates.HasValidLicense());
        }

        [Fact]
        public void FeaturesListDevicesAndTheirCounts()
        {
            Features features = new Features();
            // The braced entries {1:CamA}{2:CamB} add CamA and CamB as keys of their own, and
            // "Devices" is kept as a key too.
            features.ExtractFeatureInfo("NoOfCameras=8;Recorder - NVR1=4;Switcher - Matrix;Devices={1:CamA}{2:CamB}");

            // Read through the key mapped to Cameras, the value is the text "8", not a number.
            Assert.Equal("8", features[FeatureMapping.GetFeatureKey(Enum_LicenseFeatures.Cameras)]);
            Assert.True(features.ContainsKey("CamA") && features.ContainsKey("CamB") && features.ContainsKey("Devices"));

            // Only the Recorder and Switcher entries become devices, so Count is 2. "Recorder -
            // NVR1=4" gives name NVR1 with count 4, and a switcher with no '=' gets count 0.
            DeviceListItems devices = FeatureParser.GetSupportedDevices(features, new DeviceListItems());
            Assert.Equal(2, devices.Count);
            DeviceListItem recorder = devices.Find(d => d.Category == "Recorder");
            Assert.Equal("NVR1", recorder.DeviceName);
            Assert.Equal(4, recorder.Count);
            Assert.Equal(0, devices.Find(d => d.Category == "Switcher").Count);
        }

        [Fact]
        public void ConvertorMapsLicenceDetails()
        {
            // The details below are traced through the convertor. Valid becomes
            // LicenseState.Valid, ByUsage becomes ExpiryType.ByTime and LicenseMaxLimit 10 becomes
            // Validity 10. The camera text "12" becomes 12, and the unparsable clients text "many"
            // becomes 0.
            SybenexLicenseDetails details = new SybenexLicenseDetails();
            details.IsAuthorized = SybenexLicenseStatus.Valid;
            details.Info.LicenseMethod = LicenseMethod.New;
            details.Info.LicenseType = LicenseType.ByUsage;
            details.Info.LicenseMaxLimit = 10;
            details.Info.SupportedDevices.Add(new DeviceListItem("NVR1", "Recorder", "Recorder - NVR1"));
            // An Analytics item named "PremiumPackage - NoOfChannels" with count 3 sets that
            // package's channel count to 3.
            details.Info.SupportedDevices.Add(new DeviceListItem("PremiumPackage - NoOfChannels", "Analytics", "t", 3));
            details.Features[Enum_LicenseFeatures.Cameras] = "12";
            details.Features[Enum_LicenseFeatures.Clients] = "many";

            AppLicense license = LicenseConvertor.ToLicense(details);
            Assert.Equal(LicenseState.Valid, license.Status);
            Assert.Equal(LicenseMode.New, license.LicenseMode);
            Assert.Equal(ExpiryType.ByTime, license.ExpiryType);
            Assert.Equal(10, license.Validity);
            Assert.Equal(12, license.Devices.MaxCameras.Value);
            Assert.Equal(0, license.Devices.MaxClients.Value);
            Assert.Equal("NVR1", license.Devices.Recorders[0].DeviceName);
            Assert.Equal(3, license.VideoAnalytics.PremiumPackage.NumberOfChannels);

            // With only the status changed, the whole result is emptied: zero cameras and no
            // recorders, even though the devices and features are still in the details.
            details.IsAuthorized = SybenexLicenseStatus.LicenseNotAvailable;
            license = LicenseConvertor.ToLicense(details);
            Assert.Equal(LicenseState.TimeTamped, license.Status);
            Assert.Equal(0, license.Devices.MaxCameras.Value);
            Assert.Empty(license.Devices.Recorders);
        }
    }
}
