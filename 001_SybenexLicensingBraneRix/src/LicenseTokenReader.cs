/*
 * Parses one '|'-separated license token string into a new AppLicense during construction, so a
 * reader built without an exception already holds the parsed license. Only the
 * PathExpiryValidityFeature format is accepted. The token is trimmed and split into exactly eight
 * trimmed fields. Zero-based fields 1, 5, 2 and 3 supply the expiry type, license mode, validity
 * and the ';'-separated device settings; the other fields are not read. Each device setting is
 * sent by prefix to a setter that fills limits, recorder and switcher lists, analytics packages or
 * one of two privilege lists.
 */
using System;

namespace Sybenex.Licensing.BraneRix
{
    /// <summary>
    /// Parses a '|'-separated license token into an AppLicense. Parsing runs in the constructor,
    /// and any format problem throws SelrevexLicenseException from it.
    /// </summary>
    public class LicenseTokenReader
    {
        /// <summary>
        /// Handler for handle the log events
        /// </summary>
        public delegate void LogHandler(object sender, LogEventArgs e);

        private AppLicense mLicense = null;
        private LicenseTokenFormat mLicenseTokenStringFormat;
        private string mLicenseToken = string.Empty;
        /// <summary>
        /// The trimmed '|' fields, filled by ValidateTokenSimple. ExtractLicenseTokenSimple indexes
        /// this array directly and relies on the eight-field check having run first.
        /// </summary>
        private string[] mLicenseItems = null;

        public event LogHandler OnLog;
        public LicenseTokenReader(string licenseTokenString, LicenseTokenFormat licenseTokenStringFormat)
        {
            Initialize(licenseTokenString, licenseTokenStringFormat, null);
        }

        /// <summary>
        /// Pass the handler here to see messages from parsing, because all parsing finishes before
        /// the constructor returns.
        /// </summary>
        public LicenseTokenReader(string licenseTokenString, LicenseTokenFormat licenseTokenStringFormat, LogHandler logHandler)
        {
            Initialize(licenseTokenString, licenseTokenStringFormat, logHandler);
        }

        private void Initialize(string licenseTokenString, LicenseTokenFormat licenseTokenStringFormat, LogHandler logHandler)
        {
            mLicense = new AppLicense();

            // A null token string fails here with NullReferenceException, before any format check.
            mLicenseToken = licenseTokenString.Trim();
            mLicenseTokenStringFormat = licenseTokenStringFormat;

            if (logHandler != null)
            {
                OnLog += logHandler;
            }

            ExtractLicenseToken();
        }

        public AppLicense AppLicense
        {
            get
            {
                return mLicense;
            }
        }

        private void ExtractLicenseToken()
        {
            switch (mLicenseTokenStringFormat)
            {
                case LicenseTokenFormat.PathExpiryValidityFeature:
                    ExtractLicenseTokenSimple();
                    break;

                default:
                    // Any other format value is refused, so the reader never returns with an
                    // unparsed license.
                    throw new SelrevexLicenseException("AppLicense token string format '" + mLicenseTokenStringFormat.ToString() + "' is not supported");
            }
        }

        private void ExtractLicenseTokenSimple()
        {
            //  ALM-165 means: "But at the transfer we need to be sure that a numeric string (Token String) is transfered in a numeric data type. 
            //  Such an action prevents the conversion between regional formats. If transfered data is lower than zero and in string type, 
            //  it was converted from numeric to string according to regional settings. So at the data transfer we need to reconvert 
            //  this data from string to numeric according to en-US culture"

            ValidateTokenSimple();

            // Index 1 is the expiry type and index 5 the license mode. Both throw on unrecognized
            // text; for example, "byDate" fails because matching is case-sensitive.
            mLicense.ExpiryType = GetExpiryType(mLicenseItems[1]);
            mLicense.LicenseMode = GetLicenseMode(mLicenseItems[5]);

            // Validity is field 2, parsed with the en-US number format, so "12.5" reads as 12.5 on
            // any machine. Blank text or a FormatException yields 0 rather than an error.
            string strValidty = mLicenseItems[2]; 
            if (strValidty.Trim().Length==0)
            {
                mLicense.Validity = 0;
            }
            else
            {
                try
                {
                    mLicense.Validity = System.Convert.ToDouble(strValidty, ServerSettings.FormatProvider);
                }
                catch (System.FormatException)
                {
                    mLicense.Validity = 0;
                }
            }

            // Field 3 holds all the device, analytics and privilege settings, separated by ';'.
            SetDeviceSettings(mLicenseItems[3]);
        }

        /// <summary>
        /// "ByUsage" maps to ExpiryType.ByTime. There is no fallback, so this parser never produces
        /// the unknown expiry type.
        /// </summary>
        private ExpiryType GetExpiryType(string value)
        {
            switch (value)
            {
                case "ByDate":
                    return ExpiryType.ByDate;

                case "ByUsage":
                    return ExpiryType.ByTime;

                case "Permanent":
                    return ExpiryType.Permanent;
            }
            throw new SelrevexLicenseException("Unrecognizable expiry type. Given value is '" + value.ToString() + "'");
        }

        /// <summary>
        /// Exact, case-sensitive match on four names; anything else, including an empty field,
        /// throws.
        /// </summary>
        private LicenseMode GetLicenseMode(string value)
        {
            switch (value)
            {
                case "Demo":
                    return LicenseMode.Demo;

                case "New":
                    return LicenseMode.New;

                case "Upgrade":
                    return LicenseMode.Upgrade;

                case "Supercede":
                    return LicenseMode.Supercede;
            }
            throw new SelrevexLicenseException("Unrecognizable license mode. Given value is '" + value.ToString() + "'");
        }

        /// <summary>
        /// Each ';' piece is tested against the prefixes in order and handled by the first match;
        /// pieces that match none are skipped silently. Pieces are not trimmed first, so one with a
        /// leading space matches nothing. In the analytics examples below, trailing codes such as
        /// OBJ and BSC become separate pieces and are ignored. A repeated NoOfCameras or
        /// NoOfClients piece overwrites the earlier value.
        /// </summary>
        private void SetDeviceSettings(string value)
        {
            string[] tokens = value.Split(';');

            foreach (string token in tokens)
            {
                if (token.StartsWith("NoOfCameras"))
                {
                    SetMaxCameras(token);
                    continue;
                }

                if (token.StartsWith("NoOfClients"))
                {
                    SetMaxClients(token);
                    continue;
                }

                if (token.StartsWith("Recorder"))
                {
                    SetRecorders(token);
                    continue;
                }

                if (token.StartsWith("Switcher"))
                {
                    SetSwitchers(token);
                    continue;
                }

                if (token.StartsWith("Analytics"))
                {
                    /*
                     * VSR-734
                    Analytics - BasePackage - NoOfChannels = 2;OBJ;BSC;LIC
                    Analytics - PeopleCountingPackage - NoOfChannels = 2;ACU;CAL
                    Analytics - PremiumPackage - NoOfChannels = 2;OBJ;BSC;EDG;LIN;LIC
                    Analytics - SmartImpressionsPackage - NoOfChannels = 2; SMI
                    Analytics - StandardPackage - NoOfChannels = 2;OBJ;BSC
                    */
                    SetAnalytics(token);
                    continue;
                }

                // Pieces with this prefix go to LicensePrivileges, while pieces starting with
                // "Privilege" go to Privileges.
                if (token.StartsWith("LicensePrivilege"))
                {
                    SetLicensePrivilege(token);
                    continue;
                }

                if (token.StartsWith("Privilege"))
                {
                    SetPrivileges(token);
                    continue;
                }
            }
        }

        /// <summary>
        /// Expects the name followed by one separator character: "NoOfCameras=16" gives
        /// Substring(12) = "16" and a MaxCameras of 16. Empty or non-numeric text gives 0. A piece
        /// that is exactly "NoOfCameras" makes Substring throw; that sets 0, logs, and rethrows as
        /// the license exception.
        /// </summary>
        private void SetMaxCameras(string value)
        {
            try
            {
                // Key is set before parsing, so it is present even when the value ends up as 0.
                mLicense.Devices.MaxCameras.Key = "NoOfCameras";
                string strValue = value.Substring("NoOfCameras".Length + 1).Trim();
                
                if (strValue.Length > 0)
                {
                    if (LicenseUtils.IsNumeric(strValue))
                    {
                        /// ALM - 165 For convert Numeric Strings to Int in en-US culture
                        mLicense.Devices.MaxCameras.Value = System.Convert.ToInt32(strValue, ServerSettings.FormatProvider);
                    }
                    else
                    {
                        mLicense.Devices.MaxCameras.Value = 0;
                    }
                }
                else
                {
                    mLicense.Devices.MaxCameras.Value = 0;
                }
            }
            catch (System.Exception e)
            {
                mLicense.Devices.MaxCameras.Value = 0;
                Log("Finding maxiumum cameras setting from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding maxiumum cameras setting from AppLicense token string has failed. Error=" + e.Message, e);
            }
        }

        /// <summary>
        /// Follows the same rules as SetMaxCameras with the 11-character "NoOfClients" prefix:
        /// "NoOfClients=4" gives 4, empty or non-numeric text gives 0, and a bare name throws after
        /// logging.
        /// </summary>
        private void SetMaxClients(string value)
        {
            try
            {
                mLicense.Devices.MaxClients.Key = "NoOfClients";
                string strValue = value.Substring("NoOfClients".Length + 1).Trim();
                
                if (strValue.Length > 0)
                {
                    if (LicenseUtils.IsNumeric(strValue))
                    { 
                        /// ALM-165 For convert Numeric Strings to Int in en-US culture
                        mLicense.Devices.MaxClients.Value = System.Convert.ToInt32(strValue, ServerSettings.FormatProvider);
                    }
                    else
                    {
                        mLicense.Devices.MaxClients.Value = 0;
                    }
                }
                else
                {
                    mLicense.Devices.MaxClients.Value = 0;
                }
            }
            catch (System.Exception e)
            {
                mLicense.Devices.MaxClients.Value = 0;
                Log("Finding maxiumum clients setting from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding maxiumum clients setting from AppLicense token string has failed. Error=" + e.Message, e);
            }
        }

        /// <summary>
        /// Takes the text after "Recorder - " (8 + 3 = 11 characters) as the device name, so
        /// "Recorder - Main" gives "Main", and keeps the whole trimmed piece as TokenString. A
        /// piece of exactly 11 characters gives an empty name, stored as "{Unknown Recorder}" and
        /// logged. A shorter piece such as "Recorder" makes Substring throw, which is logged and
        /// rethrown. Each piece adds a new entry, so duplicates are kept.
        /// </summary>
        private void SetRecorders(string value)
        {
            RecorderLicense recorderProperties = new RecorderLicense();

            try
            {
                string recorderName = value.Substring("Recorder".Length + " - ".Length).Trim();
                if (recorderName.Length > 0)
                {
                    recorderProperties.DeviceName = recorderName;
                }
                else
                {
                    recorderProperties.DeviceName = "{Unknown Recorder}";
                    Log("A recorder with empty name found. Token item=" + value);
                }

                recorderProperties.TokenString = value.Trim();

                mLicense.Devices.Recorders.Add(recorderProperties);
            }
            catch (System.Exception e)
            {
                mLicense.Devices.MaxClients.Value = 0;
                Log("Finding AppLicense recorder information from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding AppLicense recorder information from AppLicense token string has failed. Error=" + e.Message, e);
            }
            finally
            {
                recorderProperties = null;
            }
        }

        /// <summary>
        /// Mirrors SetRecorders with the "Switcher - " prefix, also 11 characters, and the
        /// "{Unknown Switcher}" placeholder; entries go to Switchers.
        /// </summary>
        private void SetSwitchers(string value)
        {
            SwitcherLicense switcherProperties = new SwitcherLicense();

            try
            {
                string switcherName = value.Substring("Switcher".Length + " - ".Length).Trim();
                if (switcherName.Length > 0)
                {
                    switcherProperties.DeviceName = switcherName;
                }
                else
                {
                    switcherProperties.DeviceName = "{Unknown Switcher}";
                    Log("A Switcher with empty name found. Token item=" + value);
                }

                switcherProperties.TokenString = value.Trim();
                
                mLicense.Devices.Switchers.Add(switcherProperties);
            }
            catch (System.Exception e)
            {
                mLicense.Devices.MaxClients.Value = 0;
                Log("Finding AppLicense Switcher information from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding AppLicense Switcher information from AppLicense token string has failed. Error=" + e.Message, e);
            }
            finally
            {
                switcherProperties = null;
            }
        }

        /// <summary>
        /// Splits the piece at its first '='. The text from index 12 (after "Analytics - ") up to
        /// '=' is the package name, the text after '=' is the channel count, and everything before
        /// '=' is the TokenString. For "Analytics - BasePackage - NoOfChannels = 2", '=' is at
        /// index 39. The name is then "BasePackage - NoOfChannels", the count " 2" parses as 2, and
        /// TokenString keeps its trailing space.
        /// </summary>
        private void SetAnalytics(string value)
        {
            try
            {
                string tokenString;
                string DeviceName;
                string NumberOfChannels;
                int StartIndex = "Analytics".Length + " - ".Length;
                // With no '=', IndexOf returns -1 and the length goes negative, so Substring
                // throws and the piece is rethrown as the license exception.
                int lenght = (value.IndexOf("=") - StartIndex);
                int lastIndex = StartIndex + lenght + 1;

                DeviceName = value.Substring(StartIndex, lenght).Trim();
                NumberOfChannels = value.Substring(lastIndex);
                tokenString = value.Substring(0, lastIndex-1);

                if (DeviceName.Length > 0)
                {
                   // Package names not listed are ignored, and a later piece for the same package
                   // overwrites the earlier count and token. A non-numeric count throws instead of
                   // defaulting to 0.
                   switch(DeviceName)
                   {
                       case "BasePackage - NoOfChannels":
                            mLicense.VideoAnalytics.BasePackage.NumberOfChannels = System.Convert.ToInt32(NumberOfChannels, ServerSettings.FormatProvider);
                            mLicense.VideoAnalytics.BasePackage.TokenString = tokenString;
                            break;
                       case "PeopleCountingPackage - NoOfChannels":
                            mLicense.VideoAnalytics.PeopleCountingPackage.NumberOfChannels = System.Convert.ToInt32(NumberOfChannels, ServerSettings.FormatProvider);
                            mLicense.VideoAnalytics.PeopleCountingPackage.TokenString = tokenString;
                            break;
                       case "PremiumPackage - NoOfChannels":
                            mLicense.VideoAnalytics.PremiumPackage.NumberOfChannels = System.Convert.ToInt32(NumberOfChannels, ServerSettings.FormatProvider);
                            mLicense.VideoAnalytics.PremiumPackage.TokenString = tokenString;
                           break;
                       case "SmartImpressionsPackage - NoOfChannels":
                            mLicense.VideoAnalytics.SmartImpressionsPackage.NumberOfChannels = System.Convert.ToInt32(NumberOfChannels, ServerSettings.FormatProvider);
                            mLicense.VideoAnalytics.SmartImpressionsPackage.TokenString = tokenString;
                            break;
                       case "StandardPackage - NoOfChannels":
                            mLicense.VideoAnalytics.StandardPackage.NumberOfChannels = System.Convert.ToInt32(NumberOfChannels, ServerSettings.FormatProvider);
                            mLicense.VideoAnalytics.StandardPackage.TokenString = tokenString;
                            break;
                   }
                }
                else
                {
                    Log("A analytics token with empty name found. Token item=" + value);
                }

            }
            catch (System.Exception e)
            {
                Log("Finding AppLicense Switcher information from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding AppLicense Switcher information from AppLicense token string has failed. Error=" + e.Message, e);
            }
        }

        /// <summary>
        /// Splits the piece again on the configured privilege divider. For each part starting
        /// "LicensePrivilege", it takes the second '-' segment as the name, so "LicensePrivilege -
        /// Export" gives "Export". Only that segment is used, so a name containing '-' is cut at
        /// the first '-'. A part without a name is logged and skipped rather than thrown; named
        /// entries go to LicensePrivileges.
        /// </summary>
        private void SetLicensePrivilege(string value)
        {
            try
            {
                string[] privileges = value.Split(LicenseConstants.TokenExtractorConstants.PrivilegeDivider, StringSplitOptions.RemoveEmptyEntries);

                foreach (string token in privileges)
                {
                    if (token.StartsWith("LicensePrivilege"))
                    {
                        string[] item = token.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        PrivilegeLicense priv = new PrivilegeLicense(); 

                        // Get the privilege name here 
                        if (item != null && item.Length > 1 && item.GetValue(1) != null)
                        {
                            priv.PrivilegeName = item[1].Trim();
                        }
                        else
                        {
                            Log("A Privilege with empty name found. Token item=" + value);
                            continue;
                        }
                                      
                        priv.TokenString = token.Trim();

                        mLicense.LicensePrivileges.Add(priv);
                    }                  
                }
            }
            catch (System.Exception e)
            {
                Log("SetLicensePrivilege : inding AppLicense Privilege information from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("SetLicensePrivilege : Finding AppLicense Privilege information from AppLicense token string has failed. Error=" + e.Message, e);
            }
        }

        /// <summary>
        /// Parses the same way as SetLicensePrivilege, but for parts starting "Privilege", and adds
        /// the results to Privileges instead.
        /// </summary>
        private void SetPrivileges(string value)
        {
            try
            {
                string[] privileges = value.Split(LicenseConstants.TokenExtractorConstants.PrivilegeDivider, StringSplitOptions.RemoveEmptyEntries);

                foreach (string token in privileges)
                {
                    if (token.StartsWith("Privilege"))
                    {
                        string[] item = token.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        PrivilegeLicense priv = new PrivilegeLicense();
                        
                        // Get the privilege name here 
                        if (item != null && item.Length > 1 && item.GetValue(1) != null)
                        {
                            priv.PrivilegeName = item[1].Trim();
                        }
                        else
                        {
                            Log("A Privilege with empty name found. Token item=" + value);
                            continue;
                        }

                        priv.TokenString = token.Trim();
                        mLicense.Privileges.Add(priv);
                    }
                }
            }
            catch (System.Exception e)
            {
                Log("Finding AppLicense Privilege information from AppLicense token string has failed. Error=" + e.Message);
                throw new SelrevexLicenseException("Finding AppLicense Privilege information from AppLicense token string has failed. Error=" + e.Message, e);
            }
        }

        /// <summary>
        /// Rejects an empty token, then splits on '|' and trims each field before requiring exactly
        /// eight. Empty fields still count, so "a||c" has three fields and fails.
        /// </summary>
        private void ValidateTokenSimple()
        {
            if (mLicenseToken.Length == 0)
            {
                throw new SelrevexLicenseException("Token string cannot be empty");
            }

            mLicenseItems = mLicenseToken.Split('|');

            for (int index = 0; index < mLicenseItems.Length; index++)
            {
                mLicenseItems[index] = mLicenseItems[index].Trim();
            }

            if (mLicenseItems.Length != 8)
            {
                throw new SelrevexLicenseException("Unrecognizable token string");
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise raises OnLog synchronously with
        /// the message wrapped in a bracketed prefix.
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
