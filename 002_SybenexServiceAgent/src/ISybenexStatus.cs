/*
 * COM-visible status contract: each query and reload operation works either system-wide or on a
 * device addressed by type group and number, and returns a TRESULT along with a request ID through
 * an out parameter.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [Guid("05F66BC1-E86A-423b-BEA4-DB9A315ADC7F")]
    public interface ISybenexStatus
    {
        #region Operation(s)
        TRESULT GetSystemStatus(out long lRequestID);
        /// <summary>
        /// GetStatusFromDevice and GetStatus have the same signature, so the caller chooses between
        /// them by name alone.
        /// </summary>
        TRESULT GetStatusFromDevice(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID);
        TRESULT GetStatus(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID);
        TRESULT SetStatus(string strXML, out long lRequestID);
        TRESULT Reload(out long lRequestID);
        TRESULT ReloadDevice(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID);
        
        /// <summary>
        /// Status callback registration uses managed delegates and is hidden from COM.
        /// </summary>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexStatusCallbackHandler dlgstatusHandler);

        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexStatusCallbackHandler dlgstatusHandler);

        #endregion

        #region Other Method(s)

        /// <summary>
        /// The controller boot operations are also hidden from COM, so COM clients cannot start a
        /// warm or cold boot through this interface.
        /// </summary>
        [ComVisible(false)]
        TRESULT DoControllerWarmBoot(out long lRequestID);

        [ComVisible(false)]
         TRESULT DoControllerColdBoot(out long lRequestID);

        #endregion
    }
}
