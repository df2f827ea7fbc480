/*
 * Converts license data from one of two sources, an adapter interface or a license details object,
 * into a new AppLicense. Each ToLicense overload stores the license it is building in the static
 * mLicense field. It then calls SetLicenseValidity, SetLicenseFeatures and SetLicenseDeviceList,
 * which all write through that field. The field is cleared again on success and on failure, and
 * any exception inside is wrapped in the license exception with the original as inner exception.
 * The adapter overload always copies features and devices, while the details overload copies them
 * only when the status is valid.
 */
using System;
using Sybenex.Runtime.Types;
using Sybenex.Runtime.Utilities;

namespace Sybenex.Licensing.BraneRix
{
    public class LicenseConvertor
    {
        /// <summary>
        /// The license the private setters write into. It is non-null only while a ToLicense call
        /// runs, because both overloads assign it first and set it back to null before returning or
        /// rethrowing.
        /// </summary>
        private static AppLicense mLicense;

        /// <summary>
        /// Fills a new license from an adapter. Status, mode, expiry and validity are read from
        /// the adapter.
        /// </summary>
        public static AppLicense ToLicense(ILicenseAdapter value)
        {
            AppLicense license;

            license = new AppLicense();

            try
            {
                // Must be assigned before any setter runs, since the setters read and write only
                // this field.
                mLicense = license;
                // The adapter's authorization result, method, type and max limit become status,
                // mode, expiry type and Validity; LicenseMaxLimit is stored as Validity unchanged.
                SetLicenseValidity(value.IsAuthorized(), value.LicenseInfo.LicenseMethod, value.LicenseInfo.LicenseType, value.LicenseInfo.LicenseMaxLimit);

                // Features and devices are copied whatever status the adapter reported.
                SetLicenseFeatures(value.GetLicenseFeatures());
                SetLicenseDeviceList(value.LicenseInfo.SupportedDevices);

                mLicense = null;
            }
            catch (System.Exception e)
            {
                // Cleared before rethrowing, so a failed conversion leaves no partly filled
                // license in the static field.
                mLicense = null;
                throw new SelrevexLicenseException("AppLicense format conversion from type ILicenseAdapter" + " to type AppLicense failed. " + "Error=" + e.Message, e);
            }

            return license;
        }

        public static AppLicense ToLicense(SybenexLicenseDetails value)
        {
            AppLicense license;

            license = new AppLicense();

            try
            {
                mLicense = license;
                
                SetLicenseValidity(value.IsAuthorized, value.LicenseInfo.LicenseMethod, value.LicenseInfo.LicenseType, value.LicenseInfo.LicenseMaxLimit);
                // Only a valid status brings features and device lists across. For an expired,
                // corrupted or any other status, the result carries only status, mode, expiry type
                // and Validity, with its collections as a new AppLicense has them.
                if (value.IsAuthorized == SybenexLicenseStatus.Valid)
                {
                    SetLicenseFeatures(value.LicenseFeatures);
                    SetLicenseDeviceList(value.LicenseInfo.SupportedDevices);
                }

                mLicense = null;
            }
            catch (System.Exception e)
            {
                mLicense = null;
                throw new SelrevexLicenseException("AppLicense format conversion from type ILicenseAdapter" + " to type AppLicense failed. " + "Error=" + e.Message, e);
            }

            return license;
        }

        /// <summary>
        /// Maps the source enum values onto AppLicense's own enums and stores validity as given.
        /// </summary>
        private static void SetLicenseValidity(SybenexLicenseStatus status, LicenseMethod licenseMethod, LicenseType licenseType, double validity)
        {
            switch (status)
            {
                case SybenexLicenseStatus.Valid:
                    mLicense.Status = LicenseState.Valid;
                    break;
                case SybenexLicenseStatus.Expired:
                    mLicense.Status = LicenseState.Expired;
                    break;
                case SybenexLicenseStatus.Corrupted:
                    mLicense.Status = LicenseState.Corrupted;
                    break;
                case SybenexLicenseStatus.TimeTampered:
                    mLicense.Status = LicenseState.TimeTamped;
                    break;
                // Any status outside the four listed cases is reported as the time-tampered state.
                default:
                    mLicense.Status = LicenseState.TimeTamped;
                    break;
            }

            switch (licenseMethod)
            {
                case LicenseMethod.Demo:
                    mLicense.LicenseMode = LicenseMode.Demo;
                    break;
                case LicenseMethod.New:
                    mLicense.LicenseMode = LicenseMode.New;
                    break;
                case LicenseMethod.Upgrade:
                    mLicense.LicenseMode = LicenseMode.Upgrade;
                    break;
                case LicenseMethod.Supercede:
                    mLicense.LicenseMode = LicenseMode.Supercede;
                    break;
                // Methods not listed fall back to the unknown mode.
                default:
                    mLicense.LicenseMode = LicenseMode.Uknown;
                    break;
            }

            // There is no default branch, so a licenseType outside the four listed keeps whatever
            // ExpiryType the new AppLicense started with. ByUsage maps to ExpiryType.ByTime.
            switch (licenseType)
            {
                case LicenseType.ByDate:
                    mLicense.ExpiryType = ExpiryType.ByDate;
                    break;
                case LicenseType.ByUsage:
                    mLicense.ExpiryType = ExpiryType.ByTime;
                    break;
                case LicenseType.Permanent:
                    mLicense.ExpiryType = ExpiryType.Permanent;
                    break;
                case LicenseType.None:
                    mLicense.ExpiryType = ExpiryType.Uknown;
                    break;
            }
            mLicense.Validity = validity;
        }

        /// <summary>
        /// Reads the camera and client limits from the feature set by enum key; "16" gives a limit
        /// of 16. An empty or non-numeric value leaves that limit unchanged. Parsing here uses the
        /// thread's current culture, since no format provider is passed. A value that IsNumeric
        /// accepts but ToInt32 cannot convert throws, and ToLicense wraps that exception.
        /// </summary>
        private static void SetLicenseFeatures(ILicenseFeature licenseFeatures)
        {
            try
            {
                string MaxCameras = licenseFeatures[Enum_LicenseFeatures.Cameras];
                if (MaxCameras.Length > 0 && LicenseUtils.IsNumeric(MaxCameras))
                {
                    mLicense.Devices.MaxCameras.Value = System.Convert.ToInt32(MaxCameras);
                }

                string MaxClients = licenseFeatures[Enum_LicenseFeatures.Clients];
                if (MaxClients.Length > 0 && LicenseUtils.IsNumeric(MaxClients))
                {
                    mLicense.Devices.MaxClients.Value = System.Convert.ToInt32(MaxClients);
                }
            }
            catch (System.Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Sorts each supported-device entry by its exact, case-sensitive Category text. Recorders
        /// and switchers are appended as new entries, privileges go to Privileges, and analytics
        /// entries set one of five packages. Unknown categories and unknown analytics names are
        /// skipped without error.
        /// </summary>
        private static void SetLicenseDeviceList(DeviceListItems supportedDevices)
        {
            for (int index = 0; index < supportedDevices.Count; index++)
            {
                switch (supportedDevices[index].Category)
                {
                    case "Recorder":
                        RecorderLicense recorderProperties = new RecorderLicense();
                        recorderProperties.DeviceName = supportedDevices[index].DeviceName;
                        recorderProperties.TokenString = supportedDevices[index].TokenString;
                        // Duplicate entries are kept, giving one RecorderLicense per source entry.
                        mLicense.Devices.Recorders.Add(recorderProperties);
                        recorderProperties = null;
                        break;
                    case "Switcher":
                        SwitcherLicense switcherProperties = new SwitcherLicense();
                        switcherProperties.DeviceName = supportedDevices[index].DeviceName;
                        switcherProperties.TokenString = supportedDevices[index].TokenString;
                        mLicense.Devices.Switchers.Add(switcherProperties);
                        switcherProperties = null;
                        break;
                    case "Analytics":

                        // Package names must match exactly, for example "BasePackage -
                        // NoOfChannels". The entry's Count becomes the channel count, and a later
                        // entry for the same package overwrites an earlier one.
                        switch (supportedDevices[index].DeviceName)
                        {
                            case "BasePackage - NoOfChannels":
                                mLicense.VideoAnalytics.BasePackage.NumberOfChannels = supportedDevices[index].Count;
                                mLicense.VideoAnalytics.BasePackage.TokenString = supportedDevices[index].TokenString;
                                break;

                            case "PeopleCountingPackage - NoOfChannels":
                                mLicense.VideoAnalytics.PeopleCountingPackage.NumberOfChannels = supportedDevices[index].Count;
                                mLicense.VideoAnalytics.PeopleCountingPackage.TokenString = supportedDevices[index].TokenString;
                                break;

                            case "PremiumPackage - NoOfChannels":
                                mLicense.VideoAnalytics.PremiumPackage.NumberOfChannels = supportedDevices[index].Count;
                                mLicense.VideoAnalytics.PremiumPackage.TokenString = supportedDevices[index].TokenString;
                                break;

                            case "SmartImpressionsPackage - NoOfChannels":
                                mLicense.VideoAnalytics.SmartImpressionsPackage.NumberOfChannels = supportedDevices[index].Count;
                                mLicense.VideoAnalytics.SmartImpressionsPackage.TokenString = supportedDevices[index].TokenString;
                                break;

                            case "StandardPackage - NoOfChannels":
                                mLicense.VideoAnalytics.StandardPackage.NumberOfChannels = supportedDevices[index].Count;
                                mLicense.VideoAnalytics.StandardPackage.TokenString = supportedDevices[index].TokenString;
                                break;
                        }
                        break;

                    case "Privilege":
                        PrivilegeLicense privilege = new PrivilegeLicense();
                        privilege.PrivilegeName = supportedDevices[index].DeviceName;
                        privilege.TokenString = supportedDevices[index].TokenString;
                        mLicense.Privileges.Add(privilege);
                        privilege = null;
                        break;
                }
            }
        }
    }
}
