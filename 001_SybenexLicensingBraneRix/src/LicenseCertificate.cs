using System;


namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// Represent license certificate provided by the license server
    /// </summary>
    public class LicenseCertificate 
    {
        #region Members
        // Voucher number
        private string mVoucherNumber;

        // Installation path - where the client installed this product
        private string mInstallationPath;

        // Type of License
        private string mLicenseType;

        // Expiry device count, hours, or date
        private string mExpiryInfo;

        // Flag indicates whether the license has expiry or expired
        private bool mIsExpired;

        // Grace period for time based expiry license
        private string mGracePeriod;

        // License mode
        private string mLicenseMode;

        // Features
        private Features mFeatures;
        #endregion

        #region Properties
        public string VoucherNumber
        {
            get { return mVoucherNumber; }
        }

        public string LicenseMode
        {
            get { return mLicenseMode; }
        }

        public string GracePeriod
        {
            get { return mGracePeriod; }
        }

        public string InstallationPath
        {
            get { return mInstallationPath; }
        }

        public string LicenseType
        {
            get { return mLicenseType; }
        }

        public string ExpiryInfo
        {
            get { return mExpiryInfo; }
        }

        public bool IsExpired
        {
            get { return mIsExpired; }
        }

        public Features Features
        {
            get { return mFeatures; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="voucherNumber"></param>
        /// <param name="path"></param>
        /// <param name="type"></param>
        /// <param name="expiryInfo"></param>
        /// <param name="features"></param>
        /// <param name="gracePeriod"></param>
        /// <param name="licenseMode">New, Upgrade or Demo</param>
        public LicenseCertificate(string voucherNumber, string path, string type, string expiryInfo, string features, string gracePeriod, string licenseMode)
        {
            try
            {
                mVoucherNumber = voucherNumber;
                mInstallationPath = path;
                mLicenseType = type;
                // Trim throws on a null expiryInfo, licenseMode or gracePeriod.
                mExpiryInfo = expiryInfo.Trim();
                mLicenseMode = licenseMode.Trim();
                mGracePeriod = gracePeriod.Trim();

                // Indicate if a time expiry license is expired
                if (Convert.ToDouble(mExpiryInfo, ServerSettings.FormatProvider) == 0)
                {
                    mIsExpired = true;
                }

                // Extract features
                mFeatures = new Features();

                mFeatures.ExtractFeatureInfo(features);
            }
            catch (System.Exception exc)
            {
                // Rethrowing with "throw exc" resets the stack trace to this constructor.
                throw exc;
            }
        }
    }
}
