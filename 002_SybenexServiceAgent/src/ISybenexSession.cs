/*
 * COM-visible session contract: read-only properties describe the monitor, user and server, and
 * the operations cover setup and cleanup, connection from an XML string, lookup of a session
 * object by SESSION_TYPE, and privilege and layout data returned as DataSets.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [Guid("F4B3FB52-523D-4d10-8F65-5F3CD10C5598")]
    public interface ISybenexSession
    {
        string MonitorName  { get; }
        short MonitorNumber { get; }
        int UserID { get; }
        string PinNumber { get; }
        string UserClass { get; }
        string ServerVersion { get; }
        int LanguageID { get; }
        IEnumRuntimeData RuntimeDataCollection { get; set; }

        /// <summary>
        /// The collection is passed by ref, so an implementation may replace the caller's
        /// reference; RuntimeDataCollection offers a settable property of the same type.
        /// </summary>
        TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection);
        TRESULT CleanUp();
        TRESULT Connect(string strXML);
        TRESULT Disconnect();
        TRESULT GetObject(SESSION_TYPE eSessionType, out object objData);
        TRESULT GetUserPrivileges(out DataSet dsUserPrivilege);
        TRESULT GetLayoutSmartpartInfo(out DataSet dsLayoutInfo, out DataSet dsSmartpartInfo);

        /// <summary>
        /// Delegate subscriptions are excluded from COM, so only managed callers can register for
        /// server status changes.
        /// </summary>
        [ComVisible(false)]
        TRESULT SubscribeForServerStatusCallback(OnSybenexServerStatusCallbackHandler dlgServerStatusHldr);

        [ComVisible(false)]
        TRESULT UnSubscribeForServerStatusCallback(OnSybenexServerStatusCallbackHandler dlgServerStatusHldr);
    }
}
