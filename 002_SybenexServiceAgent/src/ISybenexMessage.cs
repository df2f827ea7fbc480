/*
 * COM-visible message contract: sending, querying, subscribing and unsubscribing each return a
 * TRESULT and hand back a request ID through an out parameter.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [Guid("379554FF-941D-495d-8E9A-A6C113F02CF6")]
    public interface ISybenexMessage
    {
        TRESULT SendSybenexMessage(string strMsgXML, out long lRequestID);
        TRESULT GetSybenexMessage(string strQueryXML, out long lRequestID);
        TRESULT SubscribeMessage(out long lRequestID);
        TRESULT UnsubscribeMessage(out long lRequestID);
        /// <summary>
        /// Delegate-based callback registration is hidden from COM, so COM clients see only the
        /// four request methods above.
        /// </summary>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexMessageCallbackHandler dlgMsgCbHandler);
        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexMessageCallbackHandler dlgMsgCbHandler);
    }
}
