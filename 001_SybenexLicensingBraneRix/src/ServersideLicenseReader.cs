/*
 * Loads a license adapter type from an assembly named in the app settings and converts it into an
 * AppLicense. The assembly file is looked up under the installation path read from registry
 * settings. Both cached fields are cleared in the finally block, so every GetLicense call loads
 * the assembly, creates the adapter and converts it again. Any failure reaches the caller as an
 * ApplicationException that holds the original as its inner exception.
 */
using System;
using System.Reflection;
using Sybenex.Runtime.Types;
using System.Configuration;
using System.Diagnostics;
using Sybenex.AppSettings;

namespace Sybenex.Licensing.BraneRix
{
    public class ServersideLicenseReader
    {

        private ILicenseAdapter objLicenseAdapter;
        private AppLicense objLicense;
        public ServersideLicenseReader()
        {
        }

        public AppLicense GetLicense()
        {
            try
            {
                if (objLicenseAdapter == null)
                {
                    string licenseAssemblyName = string.Empty;
                    string licenseClassName = string.Empty;

                    if (ConfigurationSettings.AppSettings["LICENSEASSEMBLYNAME"] != null)
                        licenseAssemblyName = ConfigurationSettings.AppSettings["LICENSEASSEMBLYNAME"].ToString();
                    if (ConfigurationSettings.AppSettings["LICENSEASSEMBLYTYPENAME"] != null)
                        licenseClassName = ConfigurationSettings.AppSettings["LICENSEASSEMBLYTYPENAME"].ToString();

                    // A missing or empty setting throws here, and the catch below wraps it like
                    // any other failure.
                    if (string.IsNullOrEmpty(licenseAssemblyName) || string.IsNullOrEmpty(licenseClassName))
                        throw new SelrevexLicenseException("Unable to read the license assembly name and class name from application configuration file. Failed to load license information");
                    // For example, installation path C:\App and assembly name Lic.dll give
                    // C:\App\Lic.dll.
                    objLicenseAdapter = CreateAssembly(GlobalSettings.RegistrySettings.InstallationPath +  @"\" + licenseAssemblyName, licenseClassName);
                }

                if(objLicense == null)
                    objLicense = LicenseConvertor.ToLicense(objLicenseAdapter);

                return objLicense;
            }
            catch (Exception exp)
            {
                throw new ApplicationException("Server side license reader failed to read installed license information. See inner exception for details.", exp);
            }
            finally
            {
                // Because both fields are reset here, the null checks above are true on every call
                // and nothing is reused between calls.
                objLicenseAdapter = null;
                objLicense = null;
            }
        }

        private ILicenseAdapter CreateAssembly(string assemblyPath, string typeName)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(assemblyPath);
                // GetType returns null when the type name is not found, so CreateInstance then
                // throws and the catch below reports it.
                Type type = assembly.GetType(typeName);
                return (ILicenseAdapter)Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                // The full exception text goes to the trace and into the new message, but the new
                // exception carries no inner exception.
                Trace.WriteLine(string.Format("Namespace :{0} - Class:{1} - Function{2} - Exception {3}", "Sybenex.Licensing.BraneRix", "ServersideLicenseReader", "CreateAssembly", ex.ToString()));
                throw new ApplicationException(string.Format("Namespace :{0} - Class:{1} - Function{2} - Exception {3}", "Sybenex.Licensing.BraneRix", "ServersideLicenseReader", "CreateAssembly", ex.ToString()));
            }
        }
    }
}
