using System;
using System.IO;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// Handy utils functions
    /// </summary>
    public class SelrevexLicenseUtils
    {
        /// <summary>
        /// Retrieve license from a license certificate file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static AppLicense GetLicenseFromFile(string fileName)
        {
            AppLicense license;
            LicenseFileReader licenseFileReader;
            LicenseTokenReader licenseTokenizer;

            try
            {
                // The reader is built before the existence check, so its own failures on a missing
                // file also end up wrapped below.
                licenseFileReader = new LicenseFileReader(fileName);

                if (System.IO.File.Exists(fileName) == false)
                {
                    throw new System.IO.FileNotFoundException("Unable find the input file " + fileName);
                }

                licenseTokenizer = new LicenseTokenReader(licenseFileReader.TokenString, LicenseTokenFormat.PathExpiryValidityFeature);
                license = licenseTokenizer.AppLicense;
            }
            catch (Exception ex)
            {
                // Any failure, including the missing file, reaches the caller as
                // SelrevexLicenseException, with the original as the inner exception.
                throw new SelrevexLicenseException("Unable retreive license information before installing. Error=" + ex.Message, ex);
            }
            finally
            {
                licenseFileReader = null;
                licenseTokenizer = null;
            }

            // Never returns null. A token that yields no licence gives an empty AppLicense.
            if (license == null)
            {
                license = new AppLicense();
            }

            return license;
        }
    }
}
