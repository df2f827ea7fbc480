using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// Licence requests to the server; the answers arrive through the licence callback keyed
    /// by request ID, and the installed licence is cached from them.
    /// </summary>
    [Guid("3A7D5C19-6E2B-4F80-B1D4-9C0E8A2F7B45")]
    public interface ISybenexLicenseReceiver
    {
        string ClientID { get; set; }
        ILicenseFeature LicenseFeature { get; }
        ILicenseInfo LicenseInfo { get; }

        TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, string strSchemaPath);
        TRESULT CleanUp();
        TRESULT GetLanguageStrings(string cultureCode, out long lRequestID);
        TRESULT SetSiteKey(string siteKey, out long lRequestID);
        TRESULT RequestLicense(out long lRequestID);
        TRESULT RequestServerInfoFile(out long lRequestID);
        TRESULT RequestTerminateLicenseAndGetTerminatedFile(out long lRequestID);
        TRESULT RequestSiteCode(out long lRequestID);

        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexLicenseCallbackHandler dlgCbHandler);

        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexLicenseCallbackHandler dlgCbHandler);
    }
}
