using System;
using System.IO;
using System.Collections.Generic;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// Wraps one licensing component instance for one product. Initialize must succeed before the
    /// other calls, since CreateHostIdFile, TerminateLicense and InstallTrailLicense use
    /// mLicenseManager without a null check.
    /// </summary>
    public class SELREVEXLicenseManager
    {
        #region Data Type Definitions
        public delegate void LogHandler(object sender, LogEventArgs e);

        // Definition of additional license constants
        private struct LicenseConstants
        {
            /// <summary>
            /// The three status strings below are compared against the trimmed token from
            /// GetLicenseTokenStringEx, so they must match the component's text exactly.
            /// </summary>
            public const string NoLicense = "NO_ACTIVE_LICENSES";
            public const string DateTampered = "DATE_TAMPERED";
            public const string NotInitialized = "NOT_INITIALIZED";
            public const string FileExtension = ".hmc";
            public const string FilePrefix = "Mmc-";
            /// <summary>
            /// Passed to SetDateCheckLapse, which the failure log below describes as taking hours
            /// in the range 0 to 8784.
            /// </summary>
            public const int DayLightSavingGracePeriod = 50;
        }

        /// <summary>
        /// Valid License Status codes
        /// </summary>
        public struct LicenseStatusCode
        {
            /// <summary>
            /// Passed as the code of SelrevexLicenseException from GetCertificates, so callers can
            /// tell an expired licence apart from date tampering or a missing initialization.
            /// </summary>
            public const int Valid = 1;
            public const int Expired = 2;
            public const int DateTampered = 3;
            public const int NotInitialized = 4;
        }
        #endregion

        #region Eventhandlers
        /// <summary>
        /// Raised synchronously on the calling thread for every progress message. A slow handler
        /// slows every licensing call.
        /// </summary>
        public event LogHandler OnLog;
        #endregion

        #region Members
        public Interop.LicenseComponent.ILicenseManager mLicenseManager;

        // Product name is the name of the application for ex. 'Logging Service', 'MDU' etc
        private string mProductName = string.Empty;

        // Product version is the application version - for ex. 3.0.0.0, 3.0.0.1 etc
        private string mProductVersion = string.Empty;

        // Usage file path 
        private string mUsageFilePath = string.Empty;

        // List of license certificates added to this application
        // Note: This is the combined expiry dates of all license certificates requested by this application.
        // For ex. if application X has requested a license to have 1000 cameras and 16 clients license is valid for 1 year and
        // 50 ip camera and 4 clients lives for 30 days then the expriy date column will have both the dates, 1 year 
        // and 30 days. Meaning expiry dates are separated by ";"
        private LicenseCertificates mCertificates;

        #endregion

        #region Public Properties
        public string ProductName
        {
            get { return mProductName; }
            // Trim throws on null, so these setters never accept null. Initialize later rejects
            // values that are empty after trimming.
            set { mProductName = value.Trim(); }
        }

        public string ProductVersion
        {
            get { return mProductVersion; }
            set { mProductVersion = value.Trim(); }
        }

        public string UsageFilePath
        {
            get { return mUsageFilePath; }
            set { mUsageFilePath = value.Trim(); }
        }

        public LicenseCertificates Certificates
        {
            get { return mCertificates; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SELREVEXLicenseManager()
        {
            mCertificates = new LicenseCertificates();
        }

        /// <summary>
        /// Load license certificates
        /// </summary>
        public void LoadLicense()
        {
            Log("Loading license information - Reading license certificates - Started");

            // Throws when the component reports no licences, tampering or no initialization. The
            // certificate list has already been cleared by then, so it stays empty after such a
            // failure.
            GetCertificates();

            Log("Loading license information - Reading license certificates - Completed");
        }


        /// <summary>
        /// Initialize SELREVEXLicenseManager - Interop Dll call to initiliaze license manager
        /// </summary>
        public void Initialize()
        {
            // Check if the license manager is previously initialized, if yes dis-ply, and re-initialize
            if (mLicenseManager != null)
            {
                // Dropping the reference lets a new component instance be created. Any cached
                // certificate state in the old instance is not reused.
                mLicenseManager = null;
            }

            Log("Initializing COM API license manager class");

            Log("Usage file path=" + mUsageFilePath + "; Product=" + mProductName + "; Version=" + mProductVersion);

            // STEP 1 Initialize the SELREVEX License API
            mLicenseManager = new Interop.LicenseComponent.LicenseManagerClass();

            // A constructor call never returns null in C#, so this branch only logs and throws in
            // theory.
            if (mLicenseManager == null)
            {
                Log("--Fail--Error creating COM license manager instance failed. Interop DLL returns null object");

                throw new SelrevexLicenseException("Error creating COM license manager instance failed. Interop DLL returns null object");
            }

            Log("COM license manager instance creation succeeded");

            // STEP 2 Validate the usage file path
            if (mUsageFilePath.Length == 0)
            {
                throw new SelrevexLicenseException("License manager initialization error: Usage file path cannot be empty. ");
            }

            // Check the target directory for usage file availability
            if (!Directory.Exists(mUsageFilePath))
            {
                throw new SelrevexLicenseException("License manager initialization error: Usage file path does not exists.");
            }

            Log("Valid usage file path found");

            // Set the license usage file only if all is well
            mLicenseManager.SetUsageFilePath(mUsageFilePath);

            // STEP 3 Initialize the license manager
            if (mProductName.Length == 0)
            {
                throw new SelrevexLicenseException("License manager initialization error: Product name cannot be empty. Product name is required to initialize the license manager.");
            }

            if (mProductVersion.Length == 0)
            {
                throw new SelrevexLicenseException("License manager initialization error: Product version cannot be empty. Product version is required to initialize the license manager.");
            }

            Log("Initializing license manager");

            // -1 is also the SetDateCheckLapse failure code. The starting value is overwritten
            // before it is tested.
            int result = -1;

            // Grace period for system time changes due to day light saving
            Log("Initializing license manager - Adding day light saving adjustment ");
            result = mLicenseManager.SetDateCheckLapse(LicenseConstants.DayLightSavingGracePeriod);
            Log("Initializing license manager - Adding day light saving adjustment completed" + result.ToString());

            // A failed grace period is only logged. Initialization goes on without the
            // daylight-saving allowance.
            if (result == -1)
            {
                Log("Initializing license manager - SetDateCheckLapse failed. Error: NumberOfHours is not in the range 0 to 8784 (Max. 1 year)");
            }

            // Every result outside the listed codes, including positive ones, counts as success.
            result = mLicenseManager.Initialize("Honeywell", mProductName, mProductVersion, "Sample", 1000, 2, 0);

            Log("Initializing license manager - Initialize() returned " + result.ToString());
            // Only -12 carries its API code into the exception. The other failures here use the
            // default code.
            switch (result)
            {
                case 0:
                    throw new SelrevexLicenseException("License manager initialization error: (API error 0) Cannot load active licenses");
                case -1:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -1) License for un-intended machine");
                case -2:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -2) Date has been tampered");
                case -3:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -3) Application entry is not made in the usage file during initial steps.");
                case -9:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -9) Problem in Creating instance of XML Dom");
                case -12: 
                    throw new SelrevexLicenseException("License manager initialization error: (API error -12) LicenseUsage File write error", -12);
                case -90:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -90) Passing the 6th parameter as 1 and giving a NULL Handle");
                case -98:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -98) Usage file format is not valid");
                case -99:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -99) No usage file or Read/Write permission not granted or Usage file corrupted");
                default:
                    break;
            }

            Log("License manager successfully initialized");
        }


        /// <summary>
        /// Get License Certificates
        /// </summary>
        private void GetCertificates()
        {
            // Clear the certificates
            mCertificates.Clear();

            Log("Reading the license installed.");

            if(mLicenseManager==null)
            {
                Log("--Fail--Get certificates failed due to null reference in mLicenseManager");
                return;
            }

            // Read all the license certificates available
            string licenseToken = mLicenseManager.GetLicenseTokenStringEx(3);
            // The component reports its status in the token string itself, so it is checked for
            // these sentinels before being parsed as certificate data.
            switch (licenseToken.Trim())
            {
                case LicenseConstants.DateTampered:
                    Log("Server machine system date time has been tampered. Adjust the system datetime to actuals will solve this problem.");
                    throw new SelrevexLicenseException("Server machine system date time has been tampered. Adjust the system datetime to actuals will solve this problem.", LicenseStatusCode.DateTampered);
                case LicenseConstants.NotInitialized:
                    Log("License API not initialized. Unable to retrieve the license information. Restarting the server service may solve this problem.");
                    throw new SelrevexLicenseException("License API not initialized. Unable to retrieve the license information. Restarting the server service may solve this problem.", LicenseStatusCode.NotInitialized);
                case LicenseConstants.NoLicense:
                    Log("No active licenses found.");
                    throw new SelrevexLicenseException("No active licenses found.", LicenseStatusCode.Expired);
                default:
                    break;
            }

            Log("Active license found. Reading license information.");

            mCertificates.ExtractLicenseTokenInfo(licenseToken);

            Log("Reading license information completed");
        }

        /// <summary>
        /// Create the host id file and save it at the specified location. Use the file in the 
        /// output path to send to SELREVEX Support Group to generate license for specific product
        /// for this machine 
        /// </summary>
        /// <param name="outputPath"></param>
        public void CreateHostIdFile(string outputPath)
        {
            // Not guarded against a null mLicenseManager, so this needs a successful Initialize
            // first.
            int result = mLicenseManager.GetHostId(outputPath);

            switch (result)
            {
                // Only 1 means success here, unlike the install calls, where any unlisted code
                // counts as success.
                case 1:
                    Log("Host file creation successful. File saved in " + outputPath.ToString());
                    break;
                case -1:
                    throw new SelrevexLicenseException("Creation of host file failed. Possible reasons (1.The input Host Id file name is wrong or the MSXml4.dll is not there in the System32 folder, 2.Wrong output folder.", -1);
                default:
                    throw new SelrevexLicenseException("Creation of host file failed. Unknown error code " + result.ToString());
            }
        }

        /// <summary>
        /// Install user inputed valid and active (non-expired) license certificate to the license path
        /// specified in license props file
        /// </summary>
        /// <param name="inputCertificateFilePath"></param>
        /// <param name="certificateStorageAreaPath"></param>
        public void InstallLicense(string inputCertificateFilePath, string certificateStorageAreaPath)
        {
            // Certificate detals, file name and path etc
            string outputFilePath;

            // Input certificate path
            string inputFilePath = inputCertificateFilePath;

            // Create the file name and append it to the output path. It must conform to the guideliness and 
            // should be named in the way the current manager expects  
            string filePrefix = LicenseConstants.FilePrefix;

            // Hardware License Certificate file extension has one and only recognized format .HMC 
            string fileExtension = LicenseConstants.FileExtension;
            // A new GUID per install gives each certificate a unique name. For example:
            // Mmc-0f8fad5b-d9cb-469f-a165-70867728950e.hmc.
            string fileName = filePrefix + Guid.NewGuid().ToString().ToLower() + fileExtension;

            if (certificateStorageAreaPath.LastIndexOf("\\") != certificateStorageAreaPath.Length - 1)
            {
                outputFilePath = certificateStorageAreaPath + "\\" + fileName;
            }
            else
            {
                outputFilePath = certificateStorageAreaPath + fileName;
            }

            Log("Installing certificate from user defined location.");

            Log("Input path=" + inputFilePath + "; Output path=" + outputFilePath + "; File name=" + fileName);

            // Reinitialize the license manager to remove the cached certificates if any
            Initialize();

            // STEP 1 Install the new license certificate
            int result = mLicenseManager.InstallCertificate(inputFilePath, outputFilePath);

            // Unlisted codes, including positive values other than 98, count as a successful
            // install.
            switch (result)
            {
                case -12:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -12) LicenseUsage File write error", -12);
                case -11:
                    throw new SelrevexLicenseException("Install license failed. License generation date greater than current date", -11);
                case -10:
                    throw new SelrevexLicenseException("Install license failed. Unintended machine", -10);
                case -9:
                    throw new SelrevexLicenseException("Install license failed. XML creation failed", -9);
                case -7:
                    throw new SelrevexLicenseException("Install license failed. The certificate content is not valid", -7);
                case -5:
                    throw new SelrevexLicenseException("Install license failed. License Deploy file path is not valid", -5);
                case -4:
                    throw new SelrevexLicenseException("Install license failed. License terminated/present already/expired", -4);
                case -3:
                    throw new SelrevexLicenseException("Install license failed. New/Upgrade incompatibility i.e. User trying to install a ‘New’ license over the existing active ‘New’ license or Trying to install the ‘upgrade’/ ’Supercede’ license when no active ‘New’ license exist.", -3);
                case -2:
                    throw new SelrevexLicenseException("Install license failed. Date tampered", -2);
                case -1:
                    throw new SelrevexLicenseException("Install license failed. Can't load license or Invalid certficate file path", -1);
                case 0:
                    throw new SelrevexLicenseException("Install license failed. Wrong application or invalid certificate", 0);
                case -99:
                    throw new SelrevexLicenseException("Install license failed. No usage file entry.", -99);
                case 98:
                    throw new SelrevexLicenseException("Install license failed. Check if the certificate is already present or LicenseUsagefile invalid or XMLDom Fails", 98);
                default:
                    Log("License certificate successfully installed");
                    break;
            }

            // Read the license information from the newly installed license
            Log("Loading license information from the newly installed license.");

            // Reloading also throws when the component still reports no active licences after the
            // install.
            LoadLicense();

            Log("Completed loading license information from the newly installed license.");
        }

        /// <summary>
        /// Install user inputed valid and active (non-expired) trail (expiry by date) license 
        /// certificate to the license path specified in license props file
        /// </summary>
        /// <param name="inputCertificateFilePath"></param>
        /// <param name="certificateStorageAreaPath"></param>
        public void InstallTrailLicense(string inputCertificateFilePath, string certificateStorageAreaPath)
        {
            // Certificate detals, file name and path etc
            string outputFilePath;

            // Input certificate path
            string inputFilePath = inputCertificateFilePath;

            // Create the file name and append it to the output path. It must conform to the guideliness and 
            // should be named in the way the current manager expects  
            string filePrefix = LicenseConstants.FilePrefix;

            // Hardware License Certificate file extension has one and only recognized format .HMC 
            string fileExtension = LicenseConstants.FileExtension;
            string fileName = filePrefix + Guid.NewGuid().ToString().ToLower() + fileExtension;

            if (certificateStorageAreaPath.LastIndexOf("\\") != certificateStorageAreaPath.Length - 1)
            {
                outputFilePath = certificateStorageAreaPath + "\\" + fileName;
            }
            else
            {
                outputFilePath = certificateStorageAreaPath + fileName;
            }

            Log("Installing trail certificate from user defined location.");

            Log("Input path=" + inputFilePath + "; Output path=" + outputFilePath + "; File name=" + fileName);

            Log("Checking whether the demo license is already exists in the output path");

            // If a demo license exists at the output path kill it
            if (File.Exists(outputFilePath))
            {
                // With a GUID file name this path is new each time, so the delete runs only on a
                // GUID collision.
                File.Delete(outputFilePath);
                Log("Application found that demo license already installed at '" + outputFilePath + "', deleted.");
            }

            Log("Checking whether the demo license is already exists in the output path - Completed");

            // STEP 1 Install the new license certificate
            int result = mLicenseManager.InstallExpirybyDateCertificate(inputFilePath, outputFilePath);

            switch (result)
            {
                case -12:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -12) LicenseUsage File write error", -12);

                case -11:
                    throw new SelrevexLicenseException("Install trail license failed. License generation date greater than current date", -11);
                case -10:
                    throw new SelrevexLicenseException("Install trail license failed. Unintended machine", -10);
                case -9:
                    throw new SelrevexLicenseException("Install trail license failed. XML creation failed", -9);
                case -7:
                    throw new SelrevexLicenseException("Install trail license failed. The certificate content is not valid", -7);
                case -5:
                    throw new SelrevexLicenseException("Install trail license failed. License Deploy file path is not valid", -5);
                case -4:
                    throw new SelrevexLicenseException("Install trail license failed. License terminated/present already/expired", -4);
                case -3:
                    throw new SelrevexLicenseException("Install trail license failed. New/Upgrade incompatibility i.e. User trying to install a ‘New’ license over the existing active ‘New’ license or Trying to install the ‘upgrade’/ ’Supercede’ license when no active ‘New’ license exist.", -3);
                case -2:
                    throw new SelrevexLicenseException("Install trail license failed. Date tampered", -2);
                case -1:
                    throw new SelrevexLicenseException("Install trail license failed. Can't load license or Invalid certficate file path", -1);
                case 0:
                    throw new SelrevexLicenseException("Install trail license failed. Wrong application or invalid certificate", 0);
                case -99:
                    throw new SelrevexLicenseException("Install trail license failed. No usage file entry.", -99);
                case 98:
                    throw new SelrevexLicenseException("Install trail license failed. Check if the certificate is already present or LicenseUsagefile invalid or XMLDom Fails", 98);
                // 99 is a failure only for expiry-by-date certificates. InstallLicense treats it
                // as success.
                case 99:
                    throw new SelrevexLicenseException("Install trail license failed. Cannot change the Expiry date", 99);
                default:
                    Log("Trail license certificate successfully installed");
                    break;
            }

            // Read the license information from the newly installed license
            Log("Loading trial license information from the newly installed license.");

            LoadLicense();

            Log("Completed loading trail license information from the newly installed license.");
        }


        /// <summary>
        /// Terminate the license. Terminated license file will be generated in the same folder as that 
        /// of the input license file.
        /// </summary>
        /// <param name="licenseFilePath">full path to the license certificate to be terminated</param>
        /// <param name="outputFilePath">full path to the generated termination file</param>
        public void TerminateLicense(string licenseFilePath, out string outputFilePath)
        {
            // Assigned up front because an out parameter must be set before any throw or return.
            outputFilePath = string.Empty;

            Log("Termination process started");

            // Reloads the installed certificates first. GetCertificates throws when none are
            // active, so the Count check below is reached only after an empty parse.
            GetCertificates();

            if (mCertificates.Count == 0)
            {
                throw new SelrevexLicenseException("License manager - Terminate licensing error: No certificates found to terminate");
            }

            string input = licenseFilePath.Trim();

            // Checks the untrimmed path, while the trimmed one is passed to the component.
            if (File.Exists(licenseFilePath) == false)
            {
                throw new SelrevexLicenseException("License manager - Terminate licensing error: Invalid certificate file path.");
            }

            // Holds the file name after the last backslash, despite the variable name. It is used
            // only in the log.
            string folderPath = input.Substring(input.LastIndexOf("\\") + 1);

            Log("Input=" + input + "; Filename=" + folderPath);

            // Create the output file name from the input file name
            Log("Output file name=" + outputFilePath);

            // Swaps every ".cert" occurrence in the path. A path without ".cert" gives an output
            // identical to the input file path.
            outputFilePath = input.Replace(".cert", ".term");

            int result = mLicenseManager.TerminateCertificate(input, outputFilePath);

            // Determine the result
            switch (result)
            {
                case -12:
                    throw new SelrevexLicenseException("License manager initialization error: (API error -12) LicenseUsage File write error", -12);
                case -9:
                    throw new SelrevexLicenseException("XML creation Fails", -9);
                case -7:
                    throw new SelrevexLicenseException("The certificate content is not valid", -7);
                case -6:
                    throw new SelrevexLicenseException("Cannot terminate the Demo License", -6);
                case -5:
                    throw new SelrevexLicenseException("The Termination File path is not valid or error in creating DOM pointer", -5);
                case -4:
                    throw new SelrevexLicenseException("License Already Terminated.", -4);
                case -2:
                    throw new SelrevexLicenseException("Can't term new license when upgrades exist", -2);
                case -1:
                    throw new SelrevexLicenseException("Can't load license or The Deploy File path is not valid", -1);
                case 0:
                    throw new SelrevexLicenseException("Wrong Application", 0);
                case -99:
                    throw new SelrevexLicenseException("Not Initialized", -99);
                default:
                    Log("Termination successful.");
                    break;
            }
        }

        /// <summary>
        /// Log messages
        /// </summary>
        /// <param name="message"></param>
        private void Log(string message)
        {
            LogEventArgs log = new LogEventArgs("[SELREVEXLicenseManager: " + (message) + "]");
            // Copying the delegate first keeps an unsubscribe on another thread from nulling it
            // between the check and the call.
            LogHandler handler = OnLog;
            if (handler != null)
            {
                handler(this, log);
            }
        }
    }
}
