/*
 * Exposes license management to COM callers by wrapping an SELREVEXLicenseManager. The constructor
 * configures the manager from ServerSettings, hooks its OnLog event, initializes it and loads
 * licenses. After that, ReadLicenseInfo reloads the installed certificates and refreshes the
 * shared license info, feature values and status; the LicenseInfo, IsAuthorized,
 * GetLicenseFeatures and ApplyLicense paths all run it. Most public methods turn failures into
 * TRESULT codes or a SybenexLicenseStatus instead of throwing. Several of them store their name in
 * mLogMethodName, which also tags the messages forwarded from the manager.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Licensing.BraneRix;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// COM object class for InitializeSELREVEXLicense mthods
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F8550283-2173-42f8-8809-8FF9CFEF899B")]
    [ComVisible(true)]
    public class SELREVEXLicenseAdapter : ILicenseAdapter
    {
        private const string ConstClassName = "SELREVEXLicenseAdapter";
        /// <summary>
        /// Holds the loaded certificates; the last certificate in its list is treated as the
        /// current license.
        /// </summary>
        private SELREVEXLicenseManager mSELREVEXLicenseManager = null;
        /// <summary>
        /// Created lazily by Log when the first message is written.
        /// </summary>
        private ISybenexLogger m_ISybenexLogger = null;
        /// <summary>
        /// Overwritten by GetTrialLicense, TerminateLicense, ApplyLicense, GetServerInfoFile and
        /// ReadLicenseInfo, and read by the OnLog handler. Manager messages therefore carry the
        /// name of whichever of these ran last.
        /// </summary>
        private string mLogMethodName = "SELREVEXLicenseAdapter";
        /// <summary>
        /// Replaced with a new object each time ReadLicenseInfo finds a certificate; a read that
        /// finds none leaves the previous object in place.
        /// </summary>
        private ILicenseInfoService mLicenseInfo = new LicenseInfo();
        /// <summary>
        /// Never replaced. ReadLicenseInfo overwrites its Cameras and Clients entries, so
        /// GetLicenseFeatures hands out the same object each time.
        /// </summary>
        private ILicenseFeatureService mLicenseFeatures = new LicenseFeatures();
        /// <summary>
        /// Stays LicenseNotAvailable until a read sets it. Failures during construction or reading
        /// turn it into InternalApplicationFailure or another specific status.
        /// </summary>
        private SybenexLicenseStatus mHasValidLicense = SybenexLicenseStatus.LicenseNotAvailable;

        /// <summary>
        /// Any exception during setup is caught and recorded as InternalApplicationFailure. The
        /// object is still created, and callers see that state until a later ReadLicenseInfo sets a
        /// new one.
        /// </summary>
        public SELREVEXLicenseAdapter()
        {
            string Method = "Constructor";
            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--");

                mSELREVEXLicenseManager = new SELREVEXLicenseManager();

                if (mSELREVEXLicenseManager != null)
                {
                    Log(Method, SYBENEX_LOG_TYPE.DEBUG, "SELREVEXLicenseManager has been successfully created");
                }
                else
                {
                    Log(Method, SYBENEX_LOG_TYPE.DEBUG, "SELREVEXLicenseManager has failed. The object is null.");
                }

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Setting usage file path=" + ServerSettings.UsageFilePath);
                mSELREVEXLicenseManager.UsageFilePath = ServerSettings.UsageFilePath;

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Reading proudct name, version from app.config file.");

                // A blank ProductName or ProductVersion setting is only logged, and the manager
                // keeps its own value.
                if (ServerSettings.ProductName.Trim().Length == 0)
                {
                    Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Product name is not set in app.config file. Please add/set ProductName=Value in the app.config.");
                }
                else
                {
                    mSELREVEXLicenseManager.ProductName = ServerSettings.ProductName;
                }

                if (ServerSettings.ProductVersion.Trim().Length == 0)
                {
                    Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Product version is not set in app.config file. Please add/set ProductVersion=Value in the app.config.");
                }
                else
                {
                    mSELREVEXLicenseManager.ProductVersion = ServerSettings.ProductVersion;
                }

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Proudct name=" + mSELREVEXLicenseManager.ProductName + "; Version=" + mSELREVEXLicenseManager.ProductVersion + "; Reading process completed.");

                // Subscribed before Initialize and LoadLicense so that messages raised by those
                // calls reach this class's logger.
                mSELREVEXLicenseManager.OnLog += new SELREVEXLicenseManager.LogHandler(mSELREVEXLicenseManager_OnLog);
                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Registered for OnLog Event");

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Initializing the SELREVEX License Manager class");

                mSELREVEXLicenseManager.Initialize();

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Initializing the SELREVEX License Manager class - completed");

                mSELREVEXLicenseManager.LoadLicense();

                // ReadLicenseInfo catches its own errors, so a failure here shows up in
                // mHasValidLicense rather than reaching the catch below.
                ReadLicenseInfo();

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");
            }
            catch (Exception ex)
            {
                mHasValidLicense = SybenexLicenseStatus.InternalApplicationFailure;
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.Message);
            }

        }
        /// <summary>
        /// Always empty for this adapter.
        /// </summary>
        string ILicenseAdapter.ServerID
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Each access reloads the licenses through ReadLicenseInfo before returning the info
        /// object, so reading this property costs a full read pass.
        /// </summary>
        public ILicenseInfo LicenseInfo
        {
            get
            {
                ReadLicenseInfo();
                return mLicenseInfo;
            }
        }

        /// <summary>
        /// Returns SS_FAILED only when the trial file or the output folder is missing, or when an
        /// exception occurs outside the install step. Errors from Initialize or InstallTrailLicense
        /// are logged and swallowed, and the method then still returns SS_SUCCESS. Installed
        /// licenses are not reread here, so the status changes on the next ReadLicenseInfo.
        /// </summary>
        public TRESULT GetTrialLicense(LimitedLicenseType licenseType, int maxValue)
        {
            mLogMethodName = "GetTrialLicense";
            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--123");

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "No active licenses are found. Trying to install the trail license.");

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Reading trail license file path.");
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Trail license file path=" + ServerSettings.TraialLicensePath);
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Trail license output file path=" + ServerSettings.InstallationPath);
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Validating trail license file path.");


                if (!System.IO.File.Exists(ServerSettings.TraialLicensePath))
                {
                    this.Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "Application unable to locate the license file from '" + ServerSettings.TraialLicensePath + "'.");

                    return TRESULT.SS_FAILED;
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Valid trail license path found.");

                if (!System.IO.Directory.Exists(ServerSettings.InstallationPath))
                {
                    this.Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "Application unable to locate the certificate output folder'" + ServerSettings.InstallationPath + "'.");
                    return TRESULT.SS_FAILED;
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Valid output folder for trail license path found.");

                try
                {
                    this.mSELREVEXLicenseManager.Initialize();
                    this.mSELREVEXLicenseManager.InstallTrailLicense(ServerSettings.TraialLicensePath, ServerSettings.InstallationPath);
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Trail license successfully installed.");
                }
                catch (SelrevexLicenseException ex)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error: " + ex.Message);

                    // Error code -4 is the only case given its own log entry, described as an
                    // already installed and expired trial. The method's result is the same as for
                    // any other install error.
                    if (ex.ErrorCode == -4)
                    {
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Trail license is already installed and expired. Continuing the application status as not licensed.");
                    }

                }
                catch (Exception ex)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error: " + ex.Message);

                    if (ex.InnerException != null)
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Inner exception details: " + ex.InnerException.Message);

                }
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Completed successfully--");

                return TRESULT.SS_SUCCESS;
            }
            catch (Exception ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.Message);

                return TRESULT.SS_FAILED;
            }

        }

        /// <summary>
        /// Returns the status left by ReadLicenseInfo. The catch only sees exceptions that escape
        /// that call, such as a failing logger, and reports InternalApplicationFailure for them.
        /// </summary>
        public SybenexLicenseStatus IsAuthorized()
        {
            string Method = "IsAuthorized";

            try
            {
                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "--Started--");

                ReadLicenseInfo();

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Reading currently installed license information - Completed");

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "Is authorized=" + mHasValidLicense.ToString());

                Log(Method, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");
            }
            catch (Exception ex)
            {
                Log(Method, SYBENEX_LOG_TYPE.ERROR, "Finding IsAuthorized failed. Setting isAuthorized=False. Error=" + ex.Message);
                this.mHasValidLicense = SybenexLicenseStatus.InternalApplicationFailure;
            }

            return this.mHasValidLicense;
        }
        /// <summary>
        /// There is no try block here, so an exception from logging reaches the caller. The
        /// returned object is the shared feature set that ReadLicenseInfo refreshes in place.
        /// </summary>
        public ILicenseFeature GetLicenseFeatures()
        {
            string Method = "GetLicenseFeatures";

            Log(Method, SYBENEX_LOG_TYPE.DEBUG, "--Started--");

            ReadLicenseInfo();

            Log(Method, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");

            return mLicenseFeatures;
        }

        /// <summary>
        /// The parameterless form always reports SS_NOT_IMPLEMENTED.
        /// </summary>
        public TRESULT TerminateLicense()
        {
            return TRESULT.SS_NOT_IMPLEMENTED;
        }

        /// <summary>
        /// Terminates the license in the last loaded certificate's installation folder and returns,
        /// as Base64, the termination file the manager writes. The out value stays empty on any
        /// failure.
        /// </summary>
        public TRESULT TerminateLicense(out string terminatedFileAsString)
        {
            terminatedFileAsString = string.Empty;
            string TerminatedFile = string.Empty;
            mLogMethodName = "TerminateLicense";
            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--");

                // Uses the certificate list from the most recent LoadLicense; this method does not
                // reload it.
                if (mSELREVEXLicenseManager.Certificates.Count == 0)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "No license certificate found to terminate.");
                    return TRESULT.SS_FAILED;
                }

                LicenseCertificate lc = mSELREVEXLicenseManager.Certificates[mSELREVEXLicenseManager.Certificates.Count - 1];
                string licenseFolderPath = lc.InstallationPath;

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "License termination process started. Certification path='" + licenseFolderPath + "'");
                mSELREVEXLicenseManager.TerminateLicense(licenseFolderPath, out TerminatedFile);

                terminatedFileAsString = Sybenex.Utilities.FileUtilities.GetFileAsBase64String(TerminatedFile);

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "License termination has been completed successfully");
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");

                return TRESULT.SS_SUCCESS;
            }
            catch (SelrevexLicenseException ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "License termination has been failed due to '" + ex.Message + "'");
                // Codes not listed become LICENSE_TERMINATE_FAILED. This includes int.MinValue,
                // the default of an exception built without a code.
                switch (ex.ErrorCode)
                {
                    case 0:
                        return TRESULT.LICENSE_TERMINATE_INVALID_TOKEN;
                    case -2:
                        return TRESULT.LICENSE_TERMINATE_NOT_SUPPORTED;
                    case -4:
                        return TRESULT.LICENSE_TERMINATE_EXPIRED;
                    case -6:
                        return TRESULT.LICENSE_SAVE_FILE_FAILED;
                    default:
                        return TRESULT.LICENSE_TERMINATE_FAILED;
                }
            }
            catch (Exception ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "License termination has been failed due to '" + ex.Message + "'");
                return TRESULT.SS_FAILED;
            }
        }

        /// <summary>
        /// Writes the incoming Base64 license to a freshly named file, has the manager install it
        /// into the installation folder, then rereads the licenses. Because ReadLicenseInfo catches
        /// its own errors, SS_SUCCESS means the install call succeeded, not that the resulting
        /// status is Ok.
        /// </summary>
        public TRESULT ApplyLicense(string base64string)
        {
            mLogMethodName = "ApplyLicense";

            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--");
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "SELREVEX License Manager - Install new license - Starts");
                string licenseFile = ServerSettings.GetRandomLicenseFileName();
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "SELREVEX License Manager - Install new license - Autogenerated output filename=" + licenseFile);
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "SELREVEX License Manager - Install new license - Saving incoming license to the output filename starts");

                Sybenex.Utilities.FileUtilities.SaveBase64StringAsFile(base64string, licenseFile);

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "SELREVEX License Manager - Install new license - Saving incoming license to the output filename completed");

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Starts installing new license from given path '" + licenseFile + "'");

                this.mSELREVEXLicenseManager.InstallLicense(licenseFile, ServerSettings.InstallationPath);

                this.ReadLicenseInfo();

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Completed installing new license");
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");

                return TRESULT.SS_SUCCESS;
            }
            catch (SelrevexLicenseException ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, ex.Message + "; COM API Error Code=" + ex.ErrorCode);

                // Unlisted codes, including int.MinValue from an exception raised without a code,
                // return SS_MISSING_DATA.
                switch (ex.ErrorCode)
                {
                    case 0:
                        return TRESULT.LICENSE_INVALID_TOKEN_KEY;
                    case -1:
                        return TRESULT.LICENSE_INVALID_TOKEN_STRING;
                    case -2:
                        return TRESULT.LICENSE_ALREADY_INSTALLED;
                    case -11:
                        return TRESULT.LICENSE_PATH_INCORRECT;
                    case -7:
                        return TRESULT.LICENSE_INVALID_PRODUCT;
                    case -10:
                        return TRESULT.LICENSE_NOT_AVAILABLE;
                    case -3:
                        return TRESULT.LICENSE_EXPIRED;
                    case -4:
                        return TRESULT.LICENSE_CORRUPTED;
                    default:
                        return TRESULT.SS_MISSING_DATA;
                }
            }
            catch (Exception ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, ex.Message);
                return TRESULT.SS_FAILED;
            }
        }

        /// <summary>
        /// Has the manager write a host-id file at a generated temporary path, returns its contents
        /// as Base64, then deletes the file. On failure the out value is empty and SS_FAILED is
        /// returned.
        /// </summary>
        public TRESULT GetServerInfoFile(out string strFileAsString)
        {
            mLogMethodName = "GetServerInfoFile";
            strFileAsString = string.Empty;

            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--");
                string tempHostIdFile = ServerSettings.GetRandomHostIdFileName();
                mSELREVEXLicenseManager.CreateHostIdFile(tempHostIdFile);

                strFileAsString = Sybenex.Utilities.FileUtilities.GetFileAsBase64String(tempHostIdFile);

                System.IO.File.Delete(tempHostIdFile);
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");

                return TRESULT.SS_SUCCESS;
            }
            catch (Exception ex)
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.Message);

                return TRESULT.SS_FAILED;
            }
        }

        /// <summary>
        /// Returns immediately without releasing anything.
        /// </summary>
        public void CleanUp()
        {
            return;
        }
        /// <summary>
        /// Creates and initializes the logger on first use under the class name. Any logging
        /// failure propagates to the caller, which is why the public methods' catch blocks can
        /// receive logging errors.
        /// </summary>
        private void Log(string strFunctionName, SYBENEX_LOG_TYPE sybenexLogType, string LogMessage)
        {
            try
            {
                if (m_ISybenexLogger == null)
                {
                    m_ISybenexLogger = new SybenexLogger();
                    m_ISybenexLogger.Initialize(ConstClassName);
                }
                m_ISybenexLogger.Log(strFunctionName, sybenexLogType, LogMessage);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards manager messages at DEBUG level, tagged with the current mLogMethodName.
        /// </summary>
        private void mSELREVEXLicenseManager_OnLog(object sender, LogEventArgs e)
        {
            Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, e.LogMessage);
        }

        /// <summary>
        /// Reloads the installed licenses and derives the status, license info and feature values
        /// from them. Only the last certificate in the manager's list is read, except that an
        /// upgrade license sums its counts over all certificates. Errors are turned into a status
        /// in the catch blocks.
        /// </summary>
        private void ReadLicenseInfo()
        {
            mLogMethodName = "ReadLicenseInfo";
            try
            {
                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Started--");

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Loading currently installed licenses");

                mSELREVEXLicenseManager.LoadLicense();

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Loading currently installed licenses completed");

                // With no certificates the method returns early with LicenseNotAvailable, and
                // mLicenseInfo and mLicenseFeatures keep what the previous read left in them.
                if (mSELREVEXLicenseManager.Certificates.Count == 0)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "No valid certificates found. Setting HasValidLicense=false");
                    mHasValidLicense = SybenexLicenseStatus.LicenseNotAvailable;
                    return;
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Valid Certificates found. Proceeding further");
                LicenseCertificate lc = mSELREVEXLicenseManager.Certificates[mSELREVEXLicenseManager.Certificates.Count - 1];
                mLicenseInfo = new LicenseInfo();

                // The certificate's type and mode strings must match exactly, including case. Any
                // other text is logged and maps to None.
                switch (lc.LicenseType)
                {
                    case "ByDate":
                        mLicenseInfo.LicenseType = LicenseType.ByDate;
                        break;
                    case "ByUse":
                        mLicenseInfo.LicenseType = LicenseType.ByUse;
                        break;
                    case "Permanent":
                        mLicenseInfo.LicenseType = LicenseType.Permanent;
                        break;
                    default:
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Unknown licensing type returned by the token string. Value=" + lc.LicenseType);
                        mLicenseInfo.LicenseType = LicenseType.None;
                        break;
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Loading currently installed licenses completed");

                switch (lc.LicenseMode)
                {
                    case "Demo":
                        mLicenseInfo.LicenseMethod = LicenseMethod.Demo;
                        break;
                    case "New":
                        mLicenseInfo.LicenseMethod = LicenseMethod.New;
                        break;
                    case "Upgrade":
                        mLicenseInfo.LicenseMethod = LicenseMethod.Upgrade;
                        break;
                    case "Supercede":
                        mLicenseInfo.LicenseMethod = LicenseMethod.Supercede;
                        break;
                    default:
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Unknown licensing method returned by the token string. Value=" + lc.LicenseMode);
                        mLicenseInfo.LicenseMethod = LicenseMethod.None;
                        break;
                }


                // ExpiryInfo must parse as a number under ServerSettings.FormatProvider, and a
                // null value converts to 0. Text that does not parse throws FormatException, which
                // the general catch turns into InternalApplicationFailure. A limit of 0 marks the
                // license as not available; any other value marks it Ok.
                mLicenseInfo.LicenseMaxLimit = Convert.ToDouble(lc.ExpiryInfo, ServerSettings.FormatProvider);

                mLicenseInfo.LicenseUsed = 0;

                if (mLicenseInfo.LicenseMaxLimit == 0)
                {
                    mHasValidLicense = SybenexLicenseStatus.LicenseNotAvailable;
                }
                else
                {
                    mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.Ok;
                }
                mLicenseInfo.VoucherNumber = lc.VoucherNumber;
                mLicenseInfo.VoucherNumber = lc.VoucherNumber;
                // Starts an empty device list for GetSupportedDevices to append to.
                mLicenseInfo.SupportedDevices = new DeviceListItems();

                // For an upgrade license every certificate contributes. Counts are summed, so
                // certificates with NoOfCameras "8" and "16" give 24 cameras, and their device
                // entries gather into one list. A missing feature key throws KeyNotFoundException
                // and a non-numeric count throws FormatException; both end in
                // InternalApplicationFailure.
                if (LicenseMethod.Upgrade == mLicenseInfo.LicenseMethod)
                {
                    int maximumCameras = 0;
                    int maximumClients = 0;
                    for (int iterator = 0; iterator < this.mSELREVEXLicenseManager.Certificates.Count; ++iterator)
                    {
                        LicenseCertificate certificate = mSELREVEXLicenseManager.Certificates[iterator];

                        maximumCameras += Convert.ToInt32(certificate.Features[FeatureMapping.GetFeatureKey(Enum_LicenseFeatures.Cameras)]);
                        maximumClients += Convert.ToInt32(certificate.Features[FeatureMapping.GetFeatureKey(Enum_LicenseFeatures.Clients)]);

                        mLicenseInfo.SupportedDevices = FeatureParser.GetSupportedDevices(certificate.Features, mLicenseInfo.SupportedDevices);


                    }

                    mLicenseFeatures[Enum_LicenseFeatures.Cameras] = maximumCameras.ToString();
                    mLicenseFeatures[Enum_LicenseFeatures.Clients] = maximumClients.ToString();

                    System.Diagnostics.Trace.WriteLine("License Type - Upgrade License ; Maximum Cameras " + maximumCameras.ToString() + " Maximum Clients = " + maximumClients.ToString());
                }
                else
                {
                    // Other license methods copy the last certificate's count strings unchanged. A
                    // missing key throws, but any text is accepted as the count.
                    mLicenseFeatures[Enum_LicenseFeatures.Cameras] = lc.Features[FeatureMapping.GetFeatureKey(Enum_LicenseFeatures.Cameras)];
                    mLicenseFeatures[Enum_LicenseFeatures.Clients] = lc.Features[FeatureMapping.GetFeatureKey(Enum_LicenseFeatures.Clients)];

                    System.Diagnostics.Trace.WriteLine("License Type - Supresede/New/Demo license ; Maximum Cameras " + mLicenseFeatures[Enum_LicenseFeatures.Cameras].ToString() + " Maximum Clients = " + mLicenseFeatures[Enum_LicenseFeatures.Clients].ToString());
                    mLicenseInfo.SupportedDevices = FeatureParser.GetSupportedDevices(lc.Features, mLicenseInfo.SupportedDevices);
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "Supported recorders: ");
                foreach (Sybenex.Runtime.Types.DeviceListItem deviceListItem in mLicenseInfo.SupportedDevices)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, " -- " + deviceListItem.DeviceName);
                }

                Log(mLogMethodName, SYBENEX_LOG_TYPE.DEBUG, "--Completed successfully--");
            }
            catch (SelrevexLicenseException hxe)
            {
                // Code 2 is logged as an expired license and also zeroes LicenseMaxLimit on the
                // current info object. Codes other than 2, 3 and 4 become
                // InternalApplicationFailure.
                switch (hxe.ErrorCode)
                {
                    case 3:
                        mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.DateTampered;
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Read License Failed--Returning licence State=DateTampered");
                        break;
                    case 4:
                        mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.InternalApplicationFailure;
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Read License Failed--Returning licence State=InternalApplicationError");
                        break;
                    case 2:
                        mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.LicenseNotAvailable;
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Read License Failed--Returning licence State=LicenseExpired");
                        mLicenseInfo.LicenseMaxLimit = 0;
                        break;
                    default:
                        mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.InternalApplicationFailure;
                        Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Read License Failed--Failed--Error=" + hxe.Message + "\n" + hxe.StackTrace);
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any other exception, including format and missing-key errors from the feature
                // lookups, is logged together with its inner exception and sets
                // InternalApplicationFailure.
                Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.Message + "\n" + ex.StackTrace);

                if (ex.InnerException != null)
                {
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.InnerException.Message);
                    Log(mLogMethodName, SYBENEX_LOG_TYPE.ERROR, "--Failed--Error=" + ex.InnerException.StackTrace);
                }
                mHasValidLicense = Sybenex.Runtime.Types.SybenexLicenseStatus.InternalApplicationFailure;
            }
        }
    }
}
