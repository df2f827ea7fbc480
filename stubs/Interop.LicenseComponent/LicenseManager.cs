// Stand-in for the outside licence engine (the COM component Interop.LicenseComponent).
// It keeps its settings and answers from them, but it never grants a licence: Initialize
// succeeds, no certificate is ever accepted, no licence is ever active, and the licence view
// of a file is empty. GetHostId writes a host id file, which is no licence.
using System;
using System.IO;

namespace Interop.LicenseComponent
{
    /// <summary>
    /// The licence engine's calls, as the licensing library makes them.
    /// </summary>
    public interface ILicenseManager
    {
        void SetUsageFilePath(string usageFilePath);
        int SetDateCheckLapse(int numberOfHours);
        int Initialize(string company, string productName, string productVersion, string module, int maxUsers, int mode, int handle);
        string GetLicenseTokenStringEx(int format);
        int GetHostId(string outputFilePath);
        int InstallCertificate(string inputFilePath, string outputFilePath);
        int InstallExpirybyDateCertificate(string inputFilePath, string outputFilePath);
        int TerminateCertificate(string inputFilePath, string outputFilePath);
        string GetLicenseView(string filePath);
    }

    /// <summary>
    /// The refusing stand-in of the licence engine.
    /// </summary>
    public class LicenseManagerClass : ILicenseManager
    {
        private const int Success = 1;
        private const int CannotLoad = -1;
        private const int WrongApplication = 0;
        private const int NoUsageFile = -99;
        private string m_strUsageFilePath = string.Empty;
        private string m_strProduct = string.Empty;
        private bool m_bInitialized;

        public void SetUsageFilePath(string usageFilePath)
        {
            m_strUsageFilePath = usageFilePath ?? string.Empty;
        }

        /// <summary>
        /// Hours of clock change allowed, 0 to 8784; -1 outside that range.
        /// </summary>
        public int SetDateCheckLapse(int numberOfHours)
        {
            return (numberOfHours < 0 || numberOfHours > 8784) ? -1 : Success;
        }

        /// <summary>
        /// Succeeds when the usage folder exists; the product is remembered.
        /// </summary>
        public int Initialize(string company, string productName, string productVersion, string module, int maxUsers, int mode, int handle)
        {
            if (m_strUsageFilePath.Length == 0 || !Directory.Exists(m_strUsageFilePath))
            {
                return NoUsageFile;
            }
            m_strProduct = productName + " " + productVersion;
            m_bInitialized = true;
            return Success;
        }

        /// <summary>
        /// The engine's status text: it holds no active licence once initialised.
        /// </summary>
        public string GetLicenseTokenStringEx(int format)
        {
            return m_bInitialized ? "NO_ACTIVE_LICENSES" : "NOT_INITIALIZED";
        }

        /// <summary>
        /// Writes this machine's host id file; -1 when the output folder does not exist.
        /// </summary>
        public int GetHostId(string outputFilePath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(outputFilePath));
            if (!Directory.Exists(folder))
            {
                return CannotLoad;
            }
            File.WriteAllText(outputFilePath, "<HostId><Machine>" + Environment.MachineName + "</Machine><Product>" + m_strProduct + "</Product><Processors>" + Environment.ProcessorCount + "</Processors></HostId>");
            return Success;
        }

        /// <summary>
        /// -99 before Initialize, -1 for a missing file, else 0: no certificate is accepted.
        /// </summary>
        public int InstallCertificate(string inputFilePath, string outputFilePath)
        {
            return Refuse(inputFilePath);
        }

        public int InstallExpirybyDateCertificate(string inputFilePath, string outputFilePath)
        {
            return Refuse(inputFilePath);
        }

        public int TerminateCertificate(string inputFilePath, string outputFilePath)
        {
            return Refuse(inputFilePath);
        }

        /// <summary>
        /// The licence a certificate file holds: none.
        /// </summary>
        public string GetLicenseView(string filePath)
        {
            return string.Empty;
        }

        private int Refuse(string inputFilePath)
        {
            if (!m_bInitialized)
            {
                return NoUsageFile;
            }
            return File.Exists(inputFilePath) ? WrongApplication : CannotLoad;
        }
    }
}
