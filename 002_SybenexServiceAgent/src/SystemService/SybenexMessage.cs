/*
 * Lets a client send schema-checked XML messages and queries to a shared server object, and
 * delivers the server's responses back to subscribed handlers. Initialize must run first: it finds
 * or registers the ManageServer in the runtime data collection, creates the logger, loads the
 * schema, builds the async queue with ReceiveEventThread as its handler, and registers ReceiveData
 * with the server. Each request method stamps ClientID and an operation onto a RequestData and
 * returns the server's request ID. Responses go from ReceiveData into the queue, then to
 * ReceiveEventThread, which turns them into SybenexMessageData and raises OnSybenexMessageCallback
 * in sync or async mode. CleanUp undoes Initialize in reverse and drops every reference.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Sybenex.ServiceAgent.ServiceInterface;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;
using System.Xml.Schema;
using Sybenex.Common.Types;
using System.ServiceModel.Channels;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// Class to handle Message operations
    /// </summary>
    [ComSourceInterfaces(typeof(ISybenexLogCallback))]
    [ComVisible(true)]
    [Guid("F3EC8D9A-1152-4408-9E65-5B68F3E53BFC")]
    public class SybenexMessage : ISybenexMessage2, ISybenexMessage, IServiceCallBack
    {
        /// <summary>
        /// Name handed to the logger in Initialize, so log lines from this object are tagged with
        /// it.
        /// </summary>
        private const string m_strClassName = "SybenexMessage";
        private const string m_strColon = ":";
        /// <summary>
        /// Shared server that every request goes through. It is set in Initialize and nulled in
        /// CleanUp. Before Initialize or after CleanUp, a request hits a null reference, which the
        /// request method catches and turns into TRESULT_OBJECT_EXECUTION_FAILED.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer = null;
        private IEnumRuntimeData mRuntimeDataCollection = null;
        private ISybenexLogger m_objLogger = null;
        /// <summary>
        /// Holds the schema loaded in Initialize. It validates outgoing XML and builds query items.
        /// </summary>
        private XMLHandler m_objXMLHandler = null;
        private SybenexXmlSerializeHelper objXMLSerializer = null;
        /// <summary>
        /// Chooses how ReceiveEventThread fires handlers. It defaults to direct sequential calls
        /// and can be changed only through the explicit IServiceCallBack.ServiceType property.
        /// </summary>
        private SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.SERVICE_CALLBACK_TYPE_SYNC;//For each agent we need to have this member
        
        /// <summary>
        /// Raised from ReceiveEventThread with this object and a SybenexMessageData. .NET callers
        /// attach through SubscribeCallback; COM clients attach through the ISybenexLogCallback
        /// event source.
        /// </summary>
        public event OnSybenexMessageCallbackHandler OnSybenexMessageCallback;

        /// <summary>
        /// Separates the server's callback thread from handler invocation. It is created in
        /// Initialize before SubscribeCB and shut down in CleanUp.
        /// </summary>
        private AsyncQueue m_qAsyncData = null;

        private string m_strClientID = null;
        /// <summary>
        /// Client ID to be used while Service request or OnClientDead callback
        /// </summary>
        public string ClientID
        {
            get
            {
                return m_strClientID;
            }
            set
            {
                m_strClientID = value;
            }
        }

        private string m_strClientName = null;
        private string m_strSchemaPath = null;

        /// <summary>
        /// Set to false by a successful Initialize and to true by CleanUp.
        /// </summary>
        private bool m_boolIsCleanupCalled = false;

        /// <summary>
        /// Initialize the Message object
        /// </summary>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, String strSchemaPath)
        {
            // Any step that fails returns at once and leaves the fields set so far in place. Only
            // an exception is mapped to TRESULT_CREATION_FAILED.
            try
            {
                mRuntimeDataCollection = eRuntimeDataCollection;

                IRuntimeData irdMngServObj = null;

                // The lookup key is the type name string. When the lookup fails, a new
                // ManageServer is created and registered under its DataType, then read back. Later
                // agents sharing the same collection can then find that instance.
                if (mRuntimeDataCollection.GetData(typeof(ManageServer).ToString(), ref irdMngServObj) != TRESULT.TRESULT_SUCCESS)
                {
                    m_objManageServer = new Sybenex.ServiceAgent.SystemService.ManageServer();

                    mRuntimeDataCollection.AddData(((ManageServer)m_objManageServer).DataType, ((ManageServer)m_objManageServer));
                    mRuntimeDataCollection.GetData(((ManageServer)m_objManageServer).DataType, ref irdMngServObj);
                }

                // When nothing could be read back even after registering, a private ManageServer
                // is used and is not registered.
                if (irdMngServObj == null)
                {
                    m_objManageServer = new Sybenex.ServiceAgent.SystemService.ManageServer();
                }
                else
                {
                    // The stored object must implement ISybenexExecuteServer. Otherwise the cast
                    // throws, and the catch below returns TRESULT_CREATION_FAILED.
                    m_objManageServer = (ISybenexExecuteServer)irdMngServObj;
                }

                // These must be stored before SubscribeCB, which reads m_strClientID.
                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;

                // Clearing the logger first makes any Log call before the new logger exists fall
                // back to Trace.
                m_objLogger = null;
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                Log("Initialize", SYBENEX_LOG_TYPE.ENTER, "ENTER");
                m_objXMLHandler = new XMLHandler(XML_TYPE.XML_TYPE_DOCUMENT, XML_PARSINGTYPE.XML_PARSINGTYPE_DOM, strSchemaPath);
                // On failure the LoadSchema result is returned. The server reference is already
                // set, but no queue exists and no subscription was made.
                TRESULT enumTResult = m_objXMLHandler.LoadSchema(strSchemaPath);

                if (enumTResult != TRESULT.TRESULT_SUCCESS)
                {
                    // error
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR_LOG, "XML Schema load failed");
                    return enumTResult;
                }

                objXMLSerializer = new SybenexXmlSerializeHelper();

                // The queue is there before the subscription can hand it data.
                m_qAsyncData = new AsyncQueue();
                // ReceiveEventThread is given as the queue's handler, so queued responses reach
                // it.
                m_qAsyncData.Initialise(ReceiveEventThread, "SybenexLoggerManager");

                // ReceiveData is registered here. If this fails, the queue already created is kept
                // and not shut down.
                enumTResult = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.SESSION_TYPE_SYBENEX, ReceiveData);

                if (enumTResult != TRESULT.TRESULT_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR_LOG, "Subscription to SybenexServer callback failed");
                    return enumTResult;
                }

                // Resets the flag so an object reinitialised after CleanUp reads as live again.
                m_boolIsCleanupCalled = false;
                return TRESULT.TRESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("Initialize", SYBENEX_LOG_TYPE.FATAL, "Initialization of SybenexMessage failed :: " + ex.Message);
                return TRESULT.TRESULT_CREATION_FAILED;
            }
        }


        /// <summary>
        /// CleanUp all the resources
        /// </summary>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT CleanUp()
        {
            TRESULT enmTResult = TRESULT.TRESULT_SUCCESS;

            try
            {
                // Unsubscribes before shutting down the queue, so no new responses reach
                // ReceiveData. The method returns TRESULT_SUCCESS even when UnsubscribeCB fails. A
                // second call skips the server and queue steps because of the null checks.
                Log("CleanUp", SYBENEX_LOG_TYPE.ENTER, "ENTER");

                if (m_objManageServer != null)
                {
                    // Must come before m_strClientID is cleared below, because the server needs
                    // the ID used at subscription.
                    enmTResult = m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.SESSION_TYPE_SYBENEX);
                    if (enmTResult != TRESULT.TRESULT_SUCCESS)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.ERROR_LOG, "Unsubscribe from SybenexServer callback failed");
                    }
                    m_objManageServer = null;
                }
                
                mRuntimeDataCollection = null;
                
                m_boolIsCleanupCalled = true;

                m_objXMLHandler = null;
                objXMLSerializer = null;

                if (m_qAsyncData != null)
                {
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }

                m_strClientID = null;
                m_strClientName = null;
                m_strSchemaPath = null;

                // The logger is cleaned up last so the earlier Log calls still reach it. From here
                // on, Log falls back to Trace.
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }

                return TRESULT.TRESULT_SUCCESS;
            }
            catch (Exception e)
            {
                // Writes straight to Trace because the logger may already be gone.
                System.Diagnostics.Trace.WriteLine("SybenexMessage:CleanUp:" + e.Message);
                return TRESULT.TRESULT_FAILURE;
            }
        }

        /// <summary>
        /// Function to get the Schema path
        /// </summary>
        /// <returns>string containing Schema path</returns>
        private string GetSchemaPath()
        {
            return m_strSchemaPath;
        }

        /// <summary>
        /// Function to Form DataXML for sending information to the server
        /// </summary>
        /// <param name="strXML">string containing xml to send</param>
        /// <returns>string containing the Form Data xml</returns>
        private string FormDataXML(string strXML)
        {
            // Wraps the caller's XML in a namespaced Data element. An inner declaration is removed
            // because it cannot appear inside the element. Example: "<?xml
            // version=\"1.0\"?><Msg/>" has "?>" at index 19, so Remove(0, 21) leaves "<Msg/>". The
            // result is the new declaration followed by " <Data xmlns=...><Msg/></Data>".
            string strDataXML = "<?xml version=\"1.0\" encoding=\"utf-8\"?> <Data xmlns=\"Sybenex.Runtime.Types\">";
            Log("FormDataXML", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            // Only a declaration at the very first character is removed. Leading whitespace keeps
            // it in the output.
            if (strXML.StartsWith("<?xml"))
            {
                int iPos = strXML.IndexOf("?>");
                // IndexOf returns -1 when "?>" is absent, which leaves the string unchanged.
                if (iPos > 0)
                {
                    strXML = strXML.Remove(0, iPos + 2);
                }
            }
            strDataXML = strDataXML + strXML + "</Data>";

            return strDataXML;
        }

        /// <summary>
        /// Send the Message to Sybenex Server
        /// </summary>
        /// <param name="strXML">string containing the Message</param>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT SendSybenexMessage(string strXML, out long lRequestID)
        {
            RequestData objRequestMessage = null;
            Log("SendSybenexMessage", SYBENEX_LOG_TYPE.ENTER, "ENTER");

            // Keeps the out value at 0 on every path that returns before ExecuteCommand.
            lRequestID = 0;
            try
            {
                TRESULT enmTResult = TRESULT.TRESULT_SUCCESS;
                // Validated against the schema loaded in Initialize. The raw XML is then sent as a
                // string built by FormDataXML, not through the serializer.
                if (m_objXMLHandler.ValidateXML(strXML) == TRESULT.TRESULT_SUCCESS)
                {
                    // xml validation success
                    Data objMessage = new Data();

                    objRequestMessage = new RequestData();

                    objRequestMessage.ClientID = this.ClientID;
                    objRequestMessage.ServiceID = Sybenex.Runtime.Types.SESSION_TYPE.SESSION_TYPE_SYBENEX;
                    objRequestMessage.OperationName = Sybenex.Runtime.Types.FUNCTION_TYPE.FUNCTION_TYPE_SENDOPERATORMESSAGE;
                    objRequestMessage.Data = FormDataXML(strXML);

                    // The returned request ID is copied into RequestId of the matching response,
                    // so callers can match replies in their handler.
                    enmTResult = m_objManageServer.ExecuteCommand(objRequestMessage, out lRequestID);

                    if (enmTResult != TRESULT.TRESULT_SUCCESS)
                    {
                        Log("SendSybenexMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "SendSybenexMessage execution failed");
                        return enmTResult;
                    }

                    return TRESULT.TRESULT_SUCCESS;
                }
                else
                {
                    // xml validation failed
                    Log("SendSybenexMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "XML validation failed");
                    return TRESULT.TRESULT_XML_VALIDATION_FAILED;
                }

            }
            catch (Exception e)
            {
                Log("SendSybenexMessage", SYBENEX_LOG_TYPE.FATAL, "SendSybenexMessage function execution failed :: " + e.Message);
                return TRESULT.TRESULT_OBJECT_EXECUTION_FAILED;
            }

        }

        /// <summary>
        /// Get the SybenexMessage from SybenexServer
        /// </summary>
        /// <param name="strQueryXML">string containing Query xml</param>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT GetSybenexMessage(string strQueryXML, out long lRequestID)
        {
            RequestData objRequest = null;
            TRESULT enmTResult;
            Data queryData = null;
            bool bRetVal = false;
            string strSerializedResult = "";
            Log("GetSybenexMessage", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            // Unlike the send path, the query is turned into an item by FormXMLQuery. The whole
            // Data object is then serialized.
            lRequestID = 0;
            try
            {
                
                if (m_objXMLHandler.ValidateXML(strQueryXML) == TRESULT.TRESULT_SUCCESS)
                {
                    queryData = new Data();
                    objRequest = new RequestData();

                    objRequest.ClientID = ClientID;
                    objRequest.ServiceID = Sybenex.Runtime.Types.SESSION_TYPE.SESSION_TYPE_SYBENEX;
                    objRequest.OperationName = Sybenex.Runtime.Types.FUNCTION_TYPE.FUNCTION_TYPE_FETCHLOGMESSAGES;

                    queryData.Item = m_objXMLHandler.FormXMLQuery(strQueryXML, "LogMessages");
                    

                    // Serialization can fail by returning false or by leaving the string null.
                    // Both cases give TRESULT_SERIALIZATION_FAILED.
                    bRetVal = SybenexXmlSerializeHelper.SerializeToXmlString(queryData, ref strSerializedResult);

                    // Check for Serialization Status
                    if ((bRetVal != true) || (strSerializedResult == null))
                    {
                        Log("GetSybenexMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "Serialization failed");
                        return TRESULT.TRESULT_SERIALIZATION_FAILED;
                    }

                    objRequest.Data = strSerializedResult;

                    enmTResult = m_objManageServer.ExecuteCommand(objRequest, out lRequestID);

                    if (enmTResult != TRESULT.TRESULT_SUCCESS)
                    {
                        Log("GetSybenexMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "GetSybenexMessage execution failed");
                        return enmTResult;
                    }

                    return TRESULT.TRESULT_SUCCESS;
                }
                else
                {
                    // xml validation failed
                    Log("GetSybenexMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "XML validation failed");
                    return TRESULT.TRESULT_XML_VALIDATION_FAILED;
                }

            }
            catch (Exception e)
            {
                Log("GetSybenexMessage", SYBENEX_LOG_TYPE.FATAL, "GetSybenexMessage function failed :: " + e.Message);
                return TRESULT.TRESULT_OBJECT_EXECUTION_FAILED;
            }
            finally
            {
                queryData = null;
            }
        }

        /// <summary>
        /// Subscribe to receive messages from server
        /// </summary>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT SubscribeMessage(out long lRequestID)
        {
            RequestData objRequest = null;
            Log("SubscribeMessage", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            lRequestID = 0;
            try
            {
                // The request carries no Data, only client, service and operation. The caller gets
                // only the request ID back from this call.
                objRequest = new RequestData();

                objRequest.ClientID = ClientID;
                objRequest.ServiceID = Sybenex.Runtime.Types.SESSION_TYPE.SESSION_TYPE_SYBENEX;
                objRequest.OperationName = Sybenex.Runtime.Types.FUNCTION_TYPE.FUNCTION_TYPE_SUBSCRIBELOGMESSAGES;

                TRESULT enmTResult = m_objManageServer.ExecuteCommand(objRequest, out lRequestID);

                if (enmTResult != TRESULT.TRESULT_SUCCESS)
                {
                    Log("SubscribeMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "SubscribeMessage execution failed");
                    return enmTResult;
                }

                return TRESULT.TRESULT_SUCCESS;
            }
            catch (Exception e)
            {
                Log("SubscribeMessage", SYBENEX_LOG_TYPE.FATAL, "SubscribeMessage function failed :: " + e.Message);
                return TRESULT.TRESULT_OBJECT_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Unsubscribe from receiving message from Sybenex Server
        /// </summary>
        /// <returns>TRESULT indicating the result</returns>
        public TRESULT UnsubscribeMessage(out long lRequestID)
        {
            RequestData objRequest = null;
            Log("UnsubscribeMessage", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            lRequestID = 0;
            try
            {

                // This sends only an operation to the server. The ReceiveData registration made in
                // Initialize stays until CleanUp.
                objRequest = new RequestData();

                objRequest.ClientID = ClientID;
                objRequest.ServiceID = Sybenex.Runtime.Types.SESSION_TYPE.SESSION_TYPE_SYBENEX;
                objRequest.OperationName = Sybenex.Runtime.Types.FUNCTION_TYPE.FUNCTION_TYPE_UNSUBSCRIBELOGMESSAGES;

                TRESULT enmTResult = m_objManageServer.ExecuteCommand(objRequest, out lRequestID);

                if (enmTResult != TRESULT.TRESULT_SUCCESS)
                {
                    Log("UnsubscribeMessage", SYBENEX_LOG_TYPE.ERROR_LOG, "UnsubscribeMessage execution failed");
                    return enmTResult;
                }

                return TRESULT.TRESULT_SUCCESS;
            }
            catch (Exception e)
            {
                Log("UnsubscribeMessage", SYBENEX_LOG_TYPE.FATAL, "UnsubscribeMessage function failed :: " + e.Message);
                return TRESULT.TRESULT_OBJECT_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Subscribe callback
        /// </summary>
        /// <param name="dlgMCbHandler">delegate</param>
        /// <returns>TRESULT indicating the result</returns>
        [ComVisible(false)]
        public  TRESULT SubscribeCallback(OnSybenexMessageCallbackHandler dlgMCbHandler)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            // Adding the same delegate twice makes it fire twice per response. The attribute keeps
            // this method off the COM interface.
            OnSybenexMessageCallback += dlgMCbHandler;
            return TRESULT.TRESULT_SUCCESS;
        }

        /// <summary>
        /// Unsubscribe callback
        /// </summary>
        /// <param name="dlgMCbHandler">delegate to unsubscribe</param>
        /// <returns>TRESULT indicating the result</returns>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexMessageCallbackHandler dlgMCbHandler)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            // Removes one occurrence of the delegate. Removing a delegate that was never added has
            // no effect.
            OnSybenexMessageCallback -= dlgMCbHandler;
            return TRESULT.TRESULT_SUCCESS;
        }

        /// <summary>
        /// Callback for data received
        /// </summary>
        /// <param name="objResponseData">Response data received from the server</param>
        public void ReceiveData(object obj, ResponseData objResponseData)
        {

            Log("ReceiveData", SYBENEX_LOG_TYPE.ENTER, "ENTER");
            try
            {
                // Runs on the server's callback thread and only enqueues, so handlers run from the
                // queue rather than on this thread. After CleanUp the queue is null, so the
                // resulting exception is caught and logged.
                m_qAsyncData.EnqueueData(objResponseData);
            }
            catch (System.Exception e)
            {
                Log("ReceiveData", SYBENEX_LOG_TYPE.FATAL, "Thread creation/start failed :: " + e.Message);
            }
        }

        /// <summary>
        /// Receive Event Thread
        /// </summary>
        private void ReceiveEventThread(object objAsynData)
        {
            ResponseData objReceivedObjectResponse = null;
            SybenexMessageData objSybenexMessageData = null;

            try
            {
                Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENTER, "ENTER");
                // A queued item that is not a ResponseData throws here. It is traced, and no
                // handler fires.
                objReceivedObjectResponse = (ResponseData)objAsynData;

                // For Async mode, populate the Response event object and call the corresponding delegate for Sent and Received Events.
                objSybenexMessageData = new SybenexMessageData();

                objSybenexMessageData.SourceClientID = objReceivedObjectResponse.SourceClientID;
                objSybenexMessageData.ClientID = objReceivedObjectResponse.ClientId;
                objSybenexMessageData.Result = objReceivedObjectResponse.Result;
                objSybenexMessageData.ExceptionMessage = objReceivedObjectResponse.ExceptionMessage;
                objSybenexMessageData.RequestId = objReceivedObjectResponse.RequestId;
                objSybenexMessageData.ServiceType = objReceivedObjectResponse.ServiceType;
                objSybenexMessageData.FunctionType = objReceivedObjectResponse.OperationName;

                // Only operator-message responses are deserialized. With null Data, Message stays
                // an empty OperatorMessage. If deserialization yields null, Message is null and
                // Result becomes TRESULT_SERIALIZATION_FAILED, but handlers still fire.
                if (objReceivedObjectResponse.OperationName == FUNCTION_TYPE.FUNCTION_TYPE_SENDOPERATORMESSAGE)
                {
                    objSybenexMessageData.Message = new OperatorMessage();
                    if(objReceivedObjectResponse.Data!=null)
                    {
                        objSybenexMessageData.Message = (OperatorMessage)SybenexXmlSerializeHelper.DeserializeXmlString(objReceivedObjectResponse.Data, typeof(OperatorMessage));

                        if (objSybenexMessageData.Message == null)
                        {
                            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ERROR_LOG, "Serialization failed");
                            objSybenexMessageData.Result = TRESULT.TRESULT_SERIALIZATION_FAILED;
                        }
                    }
                }
                else
                {
                    // Every other operation passes the raw Data string through in Subject.
                    objSybenexMessageData.Subject = objReceivedObjectResponse.Data;
                }

                // The subscribers are read once, so an unsubscribe meanwhile cannot leave a null handler.
                OnSybenexMessageCallbackHandler dlgHandler = OnSybenexMessageCallback;
                if (dlgHandler != null)
                {
                    // In sync mode, handlers run one after another on the queue's thread. An
                    // exception in one handler skips the rest and is traced by the outer catch.
                    if (m_ServiceCallBack == SERVICE_CALLBACK_TYPE.SERVICE_CALLBACK_TYPE_SYNC)
                    {
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENTER, "Callback executing in Sync call");
                        dlgHandler(this, objSybenexMessageData);
                    }
                    else
                    {
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENTER, "Callback executing in Async call");
                        // In async mode, each subscriber is started separately through
                        // BeginInvoke. A failing handler is caught in InvokeDelegate and does not
                        // affect the others.
                        Delegate[] delegateArray = dlgHandler.GetInvocationList();
                        AsyncFire AsyncDelFire;
                        // All async calls share this one argument array, so every handler sees the
                        // same SybenexMessageData instance, including changes another handler
                        // makes to it.
                        object[] delArgs = new object[] { this, objSybenexMessageData };
                        foreach (Delegate del in delegateArray)
                        {
                            AsyncDelFire = new AsyncFire(InvokeDelegate);
                            AsyncDelFire.BeginInvoke(del, delArgs, null, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("SybenexMessage:ReceiveEventThread:" + e.Message);
            }
        }
        
        /// <summary>
        /// Its signature matches InvokeDelegate, so BeginInvoke can run that method for one target
        /// delegate at a time.
        /// </summary>
        private delegate void AsyncFire(Delegate del, Object[] args);

        /// <summary>
        /// Helper function to invoke delegate
        /// </summary>
        /// <param name="del">Delegate for each receiver</param>
        /// <param name="args">Argument to be passed to the delegate</param>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                // DynamicInvoke wraps a handler's exception in a TargetInvocationException, so the
                // traced message is the wrapper's message.
                del.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("SybenexMessage:InvokeDelegate:"+e.Message);
            }
        }

        /// <summary>
        /// Log function
        /// </summary>
        /// <param name="strFnName">string containing function name from where this method is called</param>
        /// <param name="sybenexLogType">SYBENEX_LOG_TYPE</param>
        /// <param name="strLogMessage">string containing message to be logged</param>
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                // The logger is null before Initialize, after CleanUp, and while Initialize has
                // not yet created it. In those cases the entry goes to Trace, with the log type
                // and message joined without a separator.
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("SybenexMessage : " + strFnName + " : " + sybenexLogType + strLogMessage);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("SybenexMessage : Log : " + e.Message);
            }
        }

        #region IServiceCallBack Members

        /// <summary>
        /// Service Callback mode of Callbacks
        /// </summary>
        SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
        {
            get
            {
                // Reachable only through an IServiceCallBack reference. A change takes effect from
                // the next response ReceiveEventThread handles.
                return m_ServiceCallBack;
            }
            set
            {
                m_ServiceCallBack = value;
            }
        }

        #endregion
    }
}
