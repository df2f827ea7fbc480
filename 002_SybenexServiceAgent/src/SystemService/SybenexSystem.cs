/*
 * Acts as a COM-visible client of the server's system service on the DISTRIBUTION session, sending
 * requests and raising their answers as events. Initialize obtains a ManageServer shared through
 * the runtime data collection, creates the logger, loads the XML schema, sets up an AsyncQueue
 * whose delegate is ReceiveEventThread, and finally subscribes ReceiveData for server callbacks.
 * Each request method fills a RequestData, optionally with XML-serialized arguments, and passes it
 * to ExecuteCommand, which hands back a request id. Responses reach ReceiveData, are queued, and
 * are then turned into SybenexSystemData by ReceiveEventThread and raised on
 * OnSybenexSystemCallback, either synchronously or per listener through BeginInvoke, depending on
 * ServiceType. CleanUp unsubscribes, shuts down the queue and releases the logger, so Initialize
 * must run before any request and again after CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
// sybenex references
using Sybenex.Common.Enums;
using Sybenex.Common.Types;
using Sybenex.Runtime.Constants;
using Sybenex.Runtime.Types;
using Sybenex.Runtime.Types.Contracts;
using Sybenex.DataContracts.SybenexStorage.Logging;
using Sybenex.Utilities;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.SystemService
{
    #region ISybenexSystem : Interface
    /// <summary>
    /// Exposes the class to COM under a fixed GUID, and names ISybenexSystem as the source
    /// interface through which COM clients receive its events.
    /// </summary>
    [ComVisible(true)]
    [Guid("71CF6494-12ED-4f5d-8974-A69572C711AA")]
    [ComSourceInterfaces(typeof(ISybenexSystem))]
    public class SybenexSystem : ISybenexSystem, IServiceCallBack
    {
        #region Private Variables

        /// <summary>
        /// Passed as the logger's name in Initialize and as the queue's name when the AsyncQueue is
        /// initialised.
        /// </summary>
        private const string m_strClassName = "SybenexSystem";
		private const string m_strColon = ":";

        /// <summary>
        /// Shared server object taken from, or registered in, the runtime data collection. It is
        /// set to null by CleanUp, so a request made after CleanUp throws inside its try block and
        /// returns TSR_FAILURE.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer;
        /// <summary>
        /// Kept as the same collection object the caller passed by ref to Initialize; CleanUp only
        /// drops this reference and leaves the collection's contents alone.
        /// </summary>
        private IEnumRuntimeData mRuntimeDataCollection;
        private ISybenexLogger m_objLogger = null;
        private XMLHandler m_objXMLHandler = null;
        /// <summary>
        /// Set to true by CleanUp and back to false only at the end of a fully successful
        /// Initialize.
        /// </summary>
        private bool m_boolIsCleanupCalled = false;
        /// <summary>
        /// Decouples the server callback (ReceiveData enqueues) from listener dispatch (the queue
        /// hands each item to ReceiveEventThread).
        /// </summary>
        private AsyncQueue m_qAsyncData = null;

        // client id 
        private string m_strClientID = null;
        // client name
        private string m_strClientName = null;
        // schema path
        private string m_strSchemaPath = null;
        //Change of Service Behavior 
        SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.SYNCHRONOUS;

        #endregion

        #region ISybenexSystem Members

        /// <summary>
        /// Raised once per response received from the server, carrying a SybenexSystemData built
        /// from that response.
        /// </summary>
        public event OnSybenexSystemCallbackHandler OnSybenexSystemCallback;

        /// <summary>
        /// Stamped into every RequestData and used as the key for SubscribeCB and UnsubscribeCB, so
        /// changing it after Initialize makes CleanUp unsubscribe under the new id.
        /// </summary>
        public string ClientID
        {
            get { return m_strClientID; }
            set { m_strClientID = value; }
        }
        #endregion

        #region ISybenexSystem Methods

        /// <summary>
        /// Steps run in a fixed order: obtain the shared server, store the ids, create the logger,
        /// load the schema, create the queue, then subscribe. An early failure return leaves every
        /// earlier step's state in place, and CleanUp tolerates that partial state.
        /// </summary>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, string strSchemaPath)
        {
            try
            {
                mRuntimeDataCollection = eRuntimeDataCollection;
                IRuntimeData objDataType = null;

                // The manage server type will be created only once and passed down to
                // the service agents there after
                if (mRuntimeDataCollection.GetData(typeof(ManageServer).FullName, 
                    ref objDataType) == TRESULT.TSR_FAILURE)
                {
                    // Only the first instance that finds no ManageServer under its full type name
                    // creates one, registers it under its DataType and reads it back into
                    // objDataType. Later instances sharing the same collection take the existing
                    // object through the first GetData call instead.
                    m_objManageServer = new ManageServer();
                    mRuntimeDataCollection.AddData(((IRuntimeData)m_objManageServer).DataType,
                        (IRuntimeData)m_objManageServer);
                    mRuntimeDataCollection.GetData(((IRuntimeData)m_objManageServer).DataType,
                        ref objDataType);
                }

                // If objDataType is still null after the lookup, this instance falls back to a
                // private ManageServer that is not registered in the collection.
                if (objDataType == null) m_objManageServer = new ManageServer();
                else m_objManageServer = (ManageServer)objDataType;

                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;

                // Replaces any logger left by an earlier Initialize without calling Cleanup on it.
                m_objLogger = null;
                // create an instance of logger class
                m_objLogger = new SybenexLogger();

                //initialize logger
                m_objLogger.Initialize(m_strClassName);

                Log("Initialize", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

                // The XML handler is built for file input with SAX parsing on the same schema
                // path. If LoadSchema fails, the method returns before the queue or the
                // subscription exist, so no responses can arrive.
                m_objXMLHandler = new XMLHandler(XML_TYPE.XMLFILE, XML_PARSINGTYPE.SAXPARSER,strSchemaPath);
                // load schema
                TRESULT trResult = m_objXMLHandler.LoadSchema(strSchemaPath);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "XML Schema load failed");
                    return trResult;
                }

                // initialise the queue, before the subscription can hand it data
                m_qAsyncData = new AsyncQueue();
                // Every item later enqueued by ReceiveData is handed to ReceiveEventThread as a
                // plain object.
                m_qAsyncData.Initialise(new AsyncQueueDelegate(this.ReceiveEventThread), m_strClassName);

                // builde subscriber list for callback
                trResult = m_objManageServer.SubscribeCB(m_strClientID, 
                    SESSION_TYPE.DISTRIBUTION, new OnSybenexCBHandler(ReceiveData));
                // When the subscription fails, the queue created just above is left running until
                // CleanUp shuts it down.
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "Subscription to SybenexServer callback failed");
                    return trResult;
                }

                // Reached only when every step succeeded, so a failed Initialize leaves the flag
                // at its previous value.
                m_boolIsCleanupCalled = false;

                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception, including an invalid cast of a foreign object stored under the
                // ManageServer key, ends here as TSR_FAILURE.
                Log("Initialize", SYBENEX_LOG_TYPE.FATAL, "Initialization of SybenexSystem failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Unsubscribes before shutting the queue down, so no new callbacks enqueue into a queue
        /// that is being released. A failed unsubscribe is only logged, and the method still
        /// returns TSR_SUCCESS.
        /// </summary>
        public TRESULT CleanUp()
        {
            TRESULT result = TRESULT.TSR_SUCCESS;

            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

                if (m_objManageServer != null)
                {
                    // unsubscribe for callback
                    result = m_objManageServer.UnsubscribeCB(m_strClientID,SESSION_TYPE.DISTRIBUTION);
                    if (result != TRESULT.TSR_SUCCESS)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.ERROR, "Unsubscribe from SybenexServer callback failed");
                    }
                    // Drops this instance's reference only; the shared ManageServer stays
                    // registered in the runtime data collection for other users.
                    m_objManageServer = null;
                }

                mRuntimeDataCollection = null;

                m_boolIsCleanupCalled = true;

                // release XML Handler Object
                m_objXMLHandler = null;
                
                // release queue
                if (m_qAsyncData != null)
                {
                    // Shut down only after the unsubscribe above, so ReceiveData should no longer
                    // be called while the queue goes away.
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }

                m_strClientID = null;
                m_strClientName = null;
                m_strSchemaPath = null;

                // release logger
                if (m_objLogger != null)
                {
                    // Released last so the steps above can still log through it; after this, Log
                    // falls back to Trace output.
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }

                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                // Written straight to Trace because the logger may already have been released when
                // the exception occurs.
                Trace.WriteLine("SybenexSystem:CleanUp:" + ex.Message);
                return TRESULT.TSR_CLEANUP_FAILED;
            }
        }

        /// <summary>
        /// Returns the path given to Initialize, or null before Initialize and after CleanUp.
        /// </summary>
        private string GetSchemaPath()
        {
            return m_strSchemaPath;
        }

        #region Request

        /// <summary>
        /// Each request goes to the server's system service with its arguments as the payload;
        /// its answer arrives through OnSybenexSystemCallback with the same request id.
        /// </summary>
        public TRESULT GetStaticData(long lType, string strQueryXML, out long lRequestID)
        {
            // Stays zero on every path that returns before ExecuteCommand assigns a real id.
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.GET_STATIC_DATA;
                GetData objArguments = new GetData();
                // The argument list is two strings, the type in decimal text followed by the query
                // XML; for example lType 3 gives {"3", strQueryXML}.
                objArguments.Query = new string[] { lType.ToString(), strQueryXML };
                Data objData = new Data();
                objData.Item = objArguments;
                string strData = null;
                // The GetData arguments are wrapped in a Data object and serialized to one XML
                // string. If serialization fails, nothing is sent and SERIALIZE_FAILED is
                // returned.
                if (!SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData))
                {
                    Log("GetStaticData", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }
                objRequestData.Data = strData;

                // The id set here is the value the caller later matches against
                // SybenexSystemData.RequestId in OnSybenexSystemCallback.
                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("GetStaticData", SYBENEX_LOG_TYPE.ERROR, "GetStaticData execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetStaticData", SYBENEX_LOG_TYPE.FATAL, "GetStaticData function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Sends no payload; RequestData.Data is left unset because the operation takes no
        /// arguments.
        /// </summary>
        public TRESULT GetDeviceList(out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.GET_DEVICE_LIST;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("GetDeviceList", SYBENEX_LOG_TYPE.ERROR, "GetDeviceList execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetDeviceList", SYBENEX_LOG_TYPE.FATAL, "GetDeviceList function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Same request shape as GetStaticData, but the query holds a single element, the device
        /// type as text; for example 7 gives {"7"}.
        /// </summary>
        public TRESULT GetStatusList(long lDeviceType, out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.GET_STATUS_LIST;
                GetData objArguments = new GetData();
                objArguments.Query = new string[] { lDeviceType.ToString() };
                Data objData = new Data();
                objData.Item = objArguments;
                string strData = null;
                if (!SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData))
                {
                    Log("GetStatusList", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }
                objRequestData.Data = strData;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("GetStatusList", SYBENEX_LOG_TYPE.ERROR, "GetStatusList execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetStatusList", SYBENEX_LOG_TYPE.FATAL, "GetStatusList function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Identical to GetStatusList apart from the operation name and the log text.
        /// </summary>
        public TRESULT GetEventList(long lDeviceType, out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.GET_EVENT_LIST;
                GetData objArguments = new GetData();
                objArguments.Query = new string[] { lDeviceType.ToString() };
                Data objData = new Data();
                objData.Item = objArguments;
                string strData = null;
                if (!SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData))
                {
                    Log("GetEventList", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }
                objRequestData.Data = strData;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("GetEventList", SYBENEX_LOG_TYPE.ERROR, "GetEventList execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetEventList", SYBENEX_LOG_TYPE.FATAL, "GetEventList function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Identical to GetStatusList apart from the operation name GET_DEVICE_PROCEDURE_LIST and
        /// the log text.
        /// </summary>
        public TRESULT GetDeviceProcedureList(long lDeviceType, out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.GET_DEVICE_PROCEDURE_LIST;
                GetData objArguments = new GetData();
                objArguments.Query = new string[] { lDeviceType.ToString() };
                Data objData = new Data();
                objData.Item = objArguments;
                string strData = null;
                if (!SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData))
                {
                    Log("GetDeviceProcedureList", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }
                objRequestData.Data = strData;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("GetDeviceProcedureList", SYBENEX_LOG_TYPE.ERROR, "GetDeviceProcedureList execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetDeviceProcedureList", SYBENEX_LOG_TYPE.FATAL, "GetDeviceProcedureList function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Argument-less command like GetDeviceList; success here only means the command was
        /// submitted, and the outcome arrives later through the callback.
        /// </summary>
        public TRESULT ColdBoot(out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.SYSTEM_COLD_BOOT;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("ColdBoot", SYBENEX_LOG_TYPE.ERROR, "ColdBoot execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("ColdBoot", SYBENEX_LOG_TYPE.FATAL, "ColdBoot function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Same shape as ColdBoot with operation SYSTEM_WARM_BOOT.
        /// </summary>
        public TRESULT WarmBoot(out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                RequestData objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DISTRIBUTION;
                objRequestData.OperationName = FUNCTION_TYPE.SYSTEM_WARM_BOOT;

                TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("WarmBoot", SYBENEX_LOG_TYPE.ERROR, "WarmBoot execution failed");
                    return trResult;
                }
                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("WarmBoot", SYBENEX_LOG_TYPE.FATAL, "WarmBoot function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }
        #endregion Request

        /// <summary>
        /// Hidden from COM, so only managed callers attach delegates this way.
        /// </summary>
        [ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexSystemCallbackHandler dlgSysCbHandler)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

            // Uses standard multicast delegate rules: adding the same handler twice makes it run
            // twice per response, and each removal removes one occurrence.
            OnSybenexSystemCallback += dlgSysCbHandler;

            return TRESULT.TSR_SUCCESS;
        }

        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexSystemCallbackHandler dlgSysCbHandler)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

            OnSybenexSystemCallback -= dlgSysCbHandler;

            return TRESULT.TSR_SUCCESS;
        }

        #endregion

        #region IServiceCallBack

        /// <summary>
        /// Explicit implementation that selects how ReceiveEventThread dispatches. The value is
        /// read again for every response, so a change takes effect from the next one, and the
        /// default is SYNCHRONOUS.
        /// </summary>
        SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
        {
            get { return m_ServiceCallBack; }
            set { m_ServiceCallBack = value; }
        }
        
        #endregion


        #region Private Method

        /// <summary>
        /// Registered with the server in Initialize. It only enqueues, so the server's callback
        /// returns without running any listener. After CleanUp the queue is null, and the resulting
        /// exception is caught here.
        /// </summary>
        public void ReceiveData(object obj, ResponseData objResponseData)
        {
            Log("ReceiveData", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");
            
            try
            {
                // Queue data
                m_qAsyncData.EnqueueData(objResponseData);
            }
            catch (Exception e)
            {
                // Catches any failure of EnqueueData, not only thread problems, and drops that
                // response.
                Log("ReceiveData", SYBENEX_LOG_TYPE.FATAL, "Thread creation/start failed :: " + e.Message);
            }
        }

        /// <summary>
        /// Lets InvokeDelegate be started through BeginInvoke with a target listener and its
        /// argument array.
        /// </summary>
        private delegate void AsyncFire(Delegate del, object[] args);

        // this function will be executing in separate thread
        private void ReceiveEventThread(object objAsynData)
        {
            // Both start as null so the catch block can run even when the cast below fails on an
            // object that is not a ResponseData.
            ResponseData objResposeData = null;
            SybenexSystemData objTSData = null;

            try
            {
                Log("ReceiveEventThread", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

                objResposeData = (ResponseData)objAsynData;

                // Copies the response field by field; OperationName becomes FunctionType, and the
                // raw Data string is passed through unparsed as Reserved.
                objTSData = new SybenexSystemData();
                objTSData.SourceClientID = objResposeData.SourceClientID;
                objTSData.ClientID = objResposeData.ClientId;
                objTSData.Result = objResposeData.Result;
                objTSData.ExceptionMessage = objResposeData.ExceptionMessage;
                objTSData.RequestId = objResposeData.RequestId;
                objTSData.ServiceType = objResposeData.ServiceType;
                objTSData.FunctionType = objResposeData.OperationName;
                objTSData.Reserved = objResposeData.Data;
                
                // With no listeners attached, the response is dropped after conversion.
                if (OnSybenexSystemCallback != null)
                {
                    
                    // In synchronous mode listeners run one after another on this thread. An
                    // exception in one listener skips the rest and is only traced by the outer
                    // catch.
                    if(m_ServiceCallBack == SERVICE_CALLBACK_TYPE.SYNCHRONOUS)
                        
                    {Log("ReceiveEventThread",SYBENEX_LOG_TYPE.VERBOSE,"Callback executing in Sync call");
                        OnSybenexSystemCallback(this, objTSData);
                        
                    }
                    else
                    {Log("ReceiveEventThread",SYBENEX_LOG_TYPE.VERBOSE,"Callback executing in Async call");
                        // In asynchronous mode each listener gets its own BeginInvoke and shares
                        // the same args array and SybenexSystemData instance, so listeners see
                        // each other's changes. EndInvoke is never called; exceptions are caught
                        // inside InvokeDelegate.
                        Delegate[] dels = OnSybenexSystemCallback.GetInvocationList();
                        AsyncFire af;
                        object[] objParams = new object[]{this,objTSData};
                        foreach (Delegate del in dels)
                        {
                            af = new AsyncFire(InvokeDelegate);
                            af.BeginInvoke(del, objParams, null, null);
                        }
                    }
                    
                }
               
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexSystem:ReceiveEventThread:" + ex.Message);
            }
        }

        /// <summary>
        /// DynamicInvoke wraps a listener's exception in a TargetInvocationException, so the traced
        /// message is that wrapper's message rather than the listener's own.
        /// </summary>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexSystem:InvokeDelegate:" + ex.Message);
            }
        }

        /// <summary>
        /// Falls back to Trace whenever no logger exists, that is before Initialize creates it and
        /// after CleanUp. Type and message are joined without a separator, so a verbose "ENTER"
        /// traces as "SybenexSystem : Initialize : VERBOSEENTER".
        /// </summary>
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    Trace.WriteLine("SybenexSystem : " + strFnName + " : " + sybenexLogType + strLogMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from logging are swallowed here, so a logging failure never changes
                // the result of the calling method.
                Trace.WriteLine("SybenexSystem : Log : " + ex.Message);
            }
        }
        #endregion
    }
    #endregion
}
