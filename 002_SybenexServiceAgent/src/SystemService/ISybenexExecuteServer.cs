using System;
using System.Linq;
using Sybenex.FoundationServiceAgent;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// Server execution contract; each command returns a request ID whose response goes to the
    /// callback registered for it.
    /// </summary>
    public interface ISybenexExecuteServer
    {
        /**
        * @method GetRequestID
        * Get Request ID from local available pool.
        * @retval  RequestID.
        */
        long GetRequestID();

        /**
         * @method FilterCommand
         * Execute the command on server and return the response to corresponding callback handler as well as regiestred all client.
         * @param objRequestData Object of RequestData.
         * @param lRequestID Out parameter stores its value for RequestID.
         */
        TRESULT FilterCommand(RequestData objRequestData, out long lRequestID);

        /**
         * @method ResetFilterCommand
         * Execute the command on server and return the response to corresponding callback handler as well as regiestred all client.
         * @param objRequestData Object of RequestData.
         * @param lRequestID Out parameter stores its value for RequestID.
         */
        TRESULT ResetFilterCommand(RequestData objRequestData, out long lRequestID);

        /**
         * @method ExecuteCommand
         * Execute command on server .
         * @param objRequestData Request Type Object - RequestData
         * @param lRequestID Out parameter stores its value for RequestID.
         */
        TRESULT ExecuteCommand(RequestData objRequestData, out long lRequestID);

        /**
         * @method SubscribeServerRoutingChangeCB
         * @Param1 strClientID.
         * @Param2 dlgCtrlCbHandler CallBack Handler.
         * This Method is used to register callback for SERVER ROUTING.
         */
        TRESULT SubscribeServerRoutingChangeCB(string strClientID, OnServerRoutingChangeCBHandler dlgCtrlCbHandler);


         /**
         * @method SubscribeCB
         * @Param1 strClientID.
         * @Param2 eSessionType Control Type e.g. SESSION_TYPE_CONTROL.
         * @Param3 dlgCtrlCbHandler CallBack Handler.
         * This Method is used to register callback for CONTROL.
         */
        TRESULT SubscribeCB(string strClientID, SESSION_TYPE eSessionType, OnSybenexCBHandler dlgCtrlCbHandler);

        /**
        * @method UnsubscribeCB
        * @Param1 strClientID.
        * @Param2 eSessionType Control Type e.g. SESSION_TYPE_CONTROL.
        * This Method is used to unregister callback for CONTROL.
        */
        TRESULT UnsubscribeCB(string strClientID, SESSION_TYPE eSessionType);

        #region public property methods

        /// <summary>
        /// Instance identity of this executor.
        /// </summary>
        long GetInstanceID();
        /// <summary>
        /// Exposes the configuration agent that the executor uses.
        /// </summary>
        ConfigurationServiceAgent ConfigurationServiceAgent
        {
            get;
        }

        #endregion

    }
}
