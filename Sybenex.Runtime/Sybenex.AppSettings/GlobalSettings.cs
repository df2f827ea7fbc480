using System;
using System.Configuration;
using System.ServiceModel;

namespace Sybenex.AppSettings
{
    /// <summary>
    /// Settings shared by every part of the product.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Where the product is installed.
        /// </summary>
        public static class RegistrySettings
        {
            /// <summary>
            /// The appSettings key InstallationPath, else the application's own folder.
            /// </summary>
            public static string InstallationPath
            {
                get
                {
                    string strPath = ConfigurationManager.AppSettings["InstallationPath"];
                    return string.IsNullOrEmpty(strPath) ? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') : strPath;
                }
            }
        }

        /// <summary>
        /// The WCF settings of the product's services.
        /// </summary>
        public static class WCFSettings
        {
            /// <summary>
            /// A net.tcp binding without transport security and with quotas big enough for the
            /// DataSets the services carry.
            /// </summary>
            public static NetTcpBinding GetNetTcpBinding
            {
                get
                {
                    NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                    binding.MaxReceivedMessageSize = int.MaxValue;
                    binding.MaxBufferSize = int.MaxValue;
                    binding.MaxBufferPoolSize = int.MaxValue;
                    binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                    binding.OpenTimeout = TimeSpan.FromSeconds(10);
                    binding.CloseTimeout = TimeSpan.FromSeconds(10);
                    binding.SendTimeout = TimeSpan.FromSeconds(10);
                    binding.ReceiveTimeout = TimeSpan.MaxValue;
                    return binding;
                }
            }
        }
    }
}
