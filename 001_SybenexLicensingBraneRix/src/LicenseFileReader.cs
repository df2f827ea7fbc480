/*
 * Reads a license file's token string through the COM license manager from the
 * Interop.LicenseComponent assembly. All the work runs in the constructor: the optional log
 * handler is attached, the file's existence is checked, and the manager's view of the file is
 * trimmed and kept for the TokenString property. A missing file raises FileNotFoundException
 * before the COM object is created, and COM failures propagate out of the constructor.
 */
using System;
using System.IO;
using Interop.LicenseComponent;


namespace Sybenex.Licensing.BraneRix
{
    public class LicenseFileReader
    {
        /// <summary>
        /// Handler for handle the log events
        /// </summary>
        public delegate void LogHandler(object sender, LogEventArgs e);

        string mFilePath = null;
        string mTokenString = null;
        
        public event LogHandler OnLog;
        
        public string TokenString
        {
            get
            {
                return mTokenString;
            }
        }

        public LicenseFileReader(string filePath)
        {
            Initialize(filePath, null);
        }

        public LicenseFileReader(string filePath, LogHandler logHandler)
        {
            Initialize(filePath, logHandler);
        }

        private void Initialize(string filePath, LogHandler logHandler)
        {
            mFilePath = filePath;
         
            // Attached before Validate and ReadTokenString, so messages logged during construction
            // reach this handler; a handler added to OnLog afterwards misses them.
            if (logHandler != null)
            {
                OnLog += logHandler;
            }

            Validate();
            mTokenString = ReadTokenString();
        }

        private void Validate()
        {
            if (!System.IO.File.Exists(mFilePath))
            {
                throw new System.IO.FileNotFoundException("AppLicense File Reader could not find the file '" + mFilePath + "'", mFilePath);
            }
        }

        /// <summary>
        /// Creates a new license manager for each read and asks it for the file's license view. The
        /// result is trimmed, so surrounding whitespace never reaches TokenString.
        /// </summary>
        private string ReadTokenString()
        {
            string tokenString = string.Empty;
            ILicenseManager licenseManager = new LicenseManagerClass();

            try
            {
                if (licenseManager == null)
                {
                    Log("--Fail--Error creating COM AppLicense manager instance failed. Interop DLL returns null object");
                    throw new SelrevexLicenseException("Error creating COM AppLicense manager instance failed. Interop DLL returns null object");
                }

                Log("Reading AppLicense token string for the given file " + mFilePath);
                tokenString = licenseManager.GetLicenseView(mFilePath).Trim();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                licenseManager = null;
            }

            return tokenString;
        }

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise wraps the message in a bracketed
        /// prefix and raises OnLog synchronously, with this reader as sender.
        /// </summary>
        private void Log(string message)
        {
            if (OnLog == null)
            {
                return;
            }

            LogEventArgs args = new LogEventArgs("[SELREVEXLicenseManager: " + message + "]");

            OnLog(this, args);
        }
    }
}
