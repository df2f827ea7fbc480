/*
 * COM-visible system contract for static data, device, status, event and procedure lists, and cold
 * or warm boots; each request returns a TRESULT and a request ID through an out parameter.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [Guid("44AACDFA-1DCA-4be3-9917-742177AF7ACC")]
    public interface ISybenexSystem
    {
        #region Operation(s)
        /// <summary>
        /// lType selects the kind of static data, and strQueryXML carries the query as an XML
        /// string.
        /// </summary>
        TRESULT GetStaticData(long lType, string strQueryXML, out long lRequestID);
        TRESULT GetDeviceList(out long lRequestID);
        TRESULT GetStatusList(long lDeviceType, out long lRequestID);
        TRESULT GetEventList(long lDeviceType, out long lRequestID);
        TRESULT GetDeviceProcedureList(long lDeviceType, out long lRequestID);
        
        TRESULT ColdBoot(out long lRequestID);
        TRESULT WarmBoot(out long lRequestID);

        /// <summary>
        /// Delegate-based callback registration is not exposed to COM.
        /// </summary>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexSystemCallbackHandler dlgSysCbHandler);

        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexSystemCallbackHandler dlgSysCbHandler);
        #endregion
    }
}
