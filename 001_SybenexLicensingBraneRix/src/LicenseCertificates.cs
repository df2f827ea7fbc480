using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// List of license certificates, this class is created for ease of state update
    /// to other application classes
    /// </summary>
    public class LicenseCertificates : List<LicenseCertificate>
    {
        /// <summary>
        /// Populate the license certificate collection from the license token
        /// </summary>
        /// <param name="licenseToken"></param>
        public void ExtractLicenseTokenInfo(string licenseToken)
        {
            try
            {
                Clear();

                // A token with no divider is only traced. The list stays empty and nothing is
                // thrown.
                if (licenseToken.Contains(LicenseConstants.TokenExtractorConstants.TokenDivider.ToString()))
                {
                    // Create objects out of license token for the user 
                    string[] tokens = licenseToken.Split(LicenseConstants.TokenExtractorConstants.TokenDivider);

                    // Each certificate takes exactly 7 fields, so the field count must be a
                    // multiple of 7. For example, 14 fields give 2 certificates. A trailing
                    // divider adds an empty field and breaks the count.
                    if (tokens.Length > 0 && tokens.Length % 7 == 0)
                    {
                        // for each token
                        for (int i = 0; i < tokens.Length; i += 7)
                        {
                            LicenseCertificate certificate = new LicenseCertificate(
                                tokens[i], 
                                tokens[i + 1], 
                                tokens[i + 2],
                                tokens[i + 3], 
                                tokens[i + 4], 
                                tokens[i + 5], 
                                tokens[i + 6]
                            );

                            Add(certificate);
                        }
                    }
                    else
                    {
                        Trace.Write("SELREVEXLicenseManager.LicenseCertificates.ExtractLicenseTokenInfo: Invalid license token to extract. License token=" + licenseToken);
                    }
                }
                else
                {
                    Trace.Write("SELREVEXLicenseManager.LicenseCertificates.ExtractLicenseTokenInfo: Invalid license token to extract. License token=" + licenseToken);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Server:ExtractLicenseTokenInfo " + licenseToken.ToString() + " " + exc.Message);

                // A bad field in any certificate aborts the whole parse. Certificates added before
                // it stay in the list.
                throw exc;
            }
        }

        /// <summary>
        /// If there is atleast one valid license for any application in this system
        /// this function returns true
        /// </summary>
        /// <returns></returns>
        public bool HasValidLicense()
        {
            // Counts every parsed certificate, including ones flagged IsExpired.
            if (Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
