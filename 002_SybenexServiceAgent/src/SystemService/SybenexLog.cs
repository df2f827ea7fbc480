/*
 * Sends LOG-service requests to the server and turns the server's answers into
 * OnSybenexLogCallback events. Initialize must run first: it finds or creates the ManageServer in
 * the shared runtime data collection, builds the logger and the AsyncQueue, then subscribes
 * ReceiveData for LOG answers. Each request method wraps its arguments in a RequestData and hands
 * back the server's request ID. ReceiveData only enqueues each answer; the queue passes it to
 * ReceiveEventThread, which maps it to SybenexLogData and raises the event inline or per handler,
 * depending on the IServiceCallBack service type. CleanUp undoes Initialize in reverse order.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent.Types;
using Sybenex.Utilities;

namespace Sybenex.ServiceAgent.SystemService
{
    #region SybenexLog
    /// <summary>
    /// Log requests to the server; each returns a request ID, and its answer arrives through
    /// OnSybenexLogCallback as SybenexLogData with that ID.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7E2A4D6-0C9F-4E31-8A57-6D3F1C2B9E80")]
    [ComSourceInterfaces(typeof(ISybenexLogCallback))]
    public class SybenexLog : ISybenexLog, IServiceCallBack
    {
        #region Private Variables

        private const string m_strClassName = "SybenexLog";

        /// <summary>
        /// Taken from the runtime data collection, so every user of that collection under the same
        /// key gets this same instance. Every request and the subscription go through it.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer;
        private IEnumRuntimeData mRuntimeDataCollection;
        private ISybenexLogger m_objLogger = null;
        /// <summary>
        /// Separates the server's callback from the handlers: ReceiveData adds each answer, and the
        /// queue hands every item to ReceiveEventThread.
        /// </summary>
        private AsyncQueue m_qAsyncData = null;
        private string m_strClientID = null;
        private string m_strClientName = null;
        private string m_strSchemaPath = null;
        /// <summary>
        /// Defaults to synchronous dispatch. It is set through IServiceCallBack.ServiceType and
        /// decides how ReceiveEventThread raises the event.
        /// </summary>
        SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.SYNCHRONOUS;

        #endregion

        #region ISybenexLog Members

        public event OnSybenexLogCallbackHandler OnSybenexLogCallback;

        public string ClientID
        {
            get { return m_strClientID; }
            set { m_strClientID = value; }
        }

        /// <summary>
        /// Reuses the ManageServer shared through the runtime data collection, creating and
        /// registering it when the lookup fails, and subscribes for the LOG answers.
        /// </summary>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, string strSchemaPath)
        {
            try
            {
                mRuntimeDataCollection = eRuntimeDataCollection;
                IRuntimeData objDataType = null;

                // Looks the manager up by ManageServer's full type name. On a miss, a new manager
                // is added under its own DataType key and then read back, so objDataType holds
                // whatever the collection stored under that key.
                if (mRuntimeDataCollection.GetData(typeof(ManageServer).FullName, ref objDataType) == TRESULT.TSR_FAILURE)
                {
                    m_objManageServer = new ManageServer();
                    mRuntimeDataCollection.AddData(((IRuntimeData)m_objManageServer).DataType, (IRuntimeData)m_objManageServer);
                    mRuntimeDataCollection.GetData(((IRuntimeData)m_objManageServer).DataType, ref objDataType);
                }

                // If nothing came back, a private manager that is not in the collection is used.
                // Otherwise the cast expects a ManageServer, and any other stored type throws
                // InvalidCastException into the catch.
                if (objDataType == null) m_objManageServer = new ManageServer();
                else m_objManageServer = (ManageServer)objDataType;

                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;

                // Until this line Log falls back to Trace, which is also where the catch below
                // writes if anything above throws.
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                Log("Initialize", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

                // The queue is there before the subscription can hand it data.
                m_qAsyncData = new AsyncQueue();
                m_qAsyncData.Initialise(new AsyncQueueDelegate(this.ReceiveEventThread), m_strClassName);

                // If the subscription fails, its code is returned, but the logger and queue stay
                // running until CleanUp stops them.
                TRESULT trResult = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.LOG, new OnSybenexCBHandler(ReceiveData));
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "Subscription to SybenexServer callback failed");
                    return trResult;
                }

                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                Log("Initialize", SYBENEX_LOG_TYPE.FATAL, "Initialization of SybenexLog failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Unsubscribes, stops the queue, then releases the logger.
        /// </summary>
        public TRESULT CleanUp()
        {
            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");

                // Each step checks for null, so CleanUp can follow a partial Initialize or run
                // twice. An unsubscribe failure is only logged, and teardown continues.
                if (m_objManageServer != null)
                {
                    if (m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.LOG) != TRESULT.TSR_SUCCESS)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.ERROR, "Unsubscribe from SybenexServer callback failed");
                    }
                    m_objManageServer = null;
                }

                mRuntimeDataCollection = null;

                if (m_qAsyncData != null)
                {
                    // The queue shuts down after the unsubscribe, so the server's callback no
                    // longer feeds it.
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }

                // The logger is released last so that the steps above can still log.
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }

                return TRESULT.TSR_SUCCESS;
            }
            catch (Exception ex)
            {
                // Writes to Trace because the logger may already be released.
                Trace.WriteLine("SybenexLog:CleanUp:" + ex.Message);
                return TRESULT.TSR_CLEANUP_FAILED;
            }
        }

        #region Request

        /// <summary>
        /// The server keeps the filter and sends this client the log records it takes.
        /// </summary>
        public TRESULT FilterLog(string strFilterXML, out long lRequestID)
        {
            // Out parameters need a value before the try, so lRequestID is 0 whenever the call
            // throws.
            lRequestID = 0;
            try
            {
                // Unlike the methods that go through Execute, a non-success code from
                // FilterCommand is returned without being logged.
                return m_objManageServer.FilterCommand(NewRequest(FUNCTION_TYPE.FilterLog, strFilterXML), out lRequestID);
            }
            catch (Exception ex)
            {
                Log("FilterLog", SYBENEX_LOG_TYPE.FATAL, "FilterLog function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        public TRESULT ResetFilter(out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                // The request carries no data, only the ResetFilter operation.
                return m_objManageServer.ResetFilterCommand(NewRequest(FUNCTION_TYPE.ResetFilter, null), out lRequestID);
            }
            catch (Exception ex)
            {
                Log("ResetFilter", SYBENEX_LOG_TYPE.FATAL, "ResetFilter function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        public TRESULT GetConnectedUsers(out long lRequestID)
        {
            return Execute(FUNCTION_TYPE.GetConnectedUsers, null, out lRequestID);
        }

        public TRESULT SetClientsLogLevel(string strXML, out long lRequestID)
        {
            return Execute(FUNCTION_TYPE.SetClientsLogLevel, strXML, out lRequestID);
        }

        public TRESULT GetLogData(string strQueryXML, out long lRequestID)
        {
            return Execute(FUNCTION_TYPE.GetLogData, strQueryXML, out lRequestID);
        }

        public TRESULT SendLogData(string strQueryXML, out long lRequestID)
        {
            return Execute(FUNCTION_TYPE.SendLogData, strQueryXML, out lRequestID);
        }

        public TRESULT SendAuditLogData(AuditLogInfoInterface objAuditLog, out long lRequestID)
        {
            lRequestID = 0;
            string strData = null;
            // A null record and a failed serialization both return SERIALIZE_FAILED with
            // lRequestID 0, and nothing is sent.
            if (objAuditLog == null || !SybenexXmlSerializeHelper.SerializeToXmlString(objAuditLog, ref strData))
            {
                Log("SendAuditLogData", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                return TRESULT.SERIALIZE_FAILED;
            }
            return Execute(FUNCTION_TYPE.SendAuditLogData, strData, out lRequestID);
        }

        #endregion Request

        /// <summary>
        /// A plain multicast add: subscribing the same delegate twice makes it run twice for each
        /// answer.
        /// </summary>
        [ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexLogCallbackHandler dlgLogCbHandler)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");
            OnSybenexLogCallback += dlgLogCbHandler;
            return TRESULT.TSR_SUCCESS;
        }

        /// <summary>
        /// Removing a delegate that was never added leaves the event unchanged and still returns
        /// success.
        /// </summary>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexLogCallbackHandler dlgLogCbHandler)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.VERBOSE, "ENTER");
            OnSybenexLogCallback -= dlgLogCbHandler;
            return TRESULT.TSR_SUCCESS;
        }

        #endregion

        #region IServiceCallBack

        /// <summary>
        /// An explicit interface property, so only code holding the object as IServiceCallBack can
        /// switch the mode. ReceiveEventThread reads the field for each answer, so a change applies
        /// from the next answer on.
        /// </summary>
        SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
        {
            get { return m_ServiceCallBack; }
            set { m_ServiceCallBack = value; }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Every request carries this client's ID and SESSION_TYPE.LOG; only the operation and the
        /// payload vary.
        /// </summary>
        private RequestData NewRequest(FUNCTION_TYPE enumFunctionType, string strData)
        {
            RequestData objRequestData = new RequestData();
            objRequestData.ClientID = m_strClientID;
            objRequestData.ServiceID = SESSION_TYPE.LOG;
            objRequestData.OperationName = enumFunctionType;
            objRequestData.Data = strData;
            return objRequestData;
        }

        /// <summary>
        /// Shared path for requests sent with ExecuteCommand. A non-success code is logged as ERROR
        /// and returned unchanged. An exception is logged as FATAL and becomes TSR_FAILURE, with
        /// lRequestID left at 0.
        /// </summary>
        private TRESULT Execute(FUNCTION_TYPE enumFunctionType, string strData, out long lRequestID)
        {
            lRequestID = 0;
            try
            {
                TRESULT trResult = m_objManageServer.ExecuteCommand(NewRequest(enumFunctionType, strData), out lRequestID);
                if (trResult != TRESULT.TSR_SUCCESS)
                {
                    Log(enumFunctionType.ToString(), SYBENEX_LOG_TYPE.ERROR, enumFunctionType + " execution failed");
                }
                return trResult;
            }
            catch (Exception ex)
            {
                Log(enumFunctionType.ToString(), SYBENEX_LOG_TYPE.FATAL, enumFunctionType + " function execution failed :: " + ex.Message);
                return TRESULT.TSR_FAILURE;
            }
        }

        /// <summary>
        /// Passed to SubscribeCB as the server callback; it only queues the data.
        /// </summary>
        public void ReceiveData(object obj, ResponseData objResponseData)
        {
            try
            {
                // Before Initialize or after CleanUp, m_qAsyncData is null. The resulting
                // NullReferenceException is only logged, so that answer is dropped.
                m_qAsyncData.EnqueueData(objResponseData);
            }
            catch (Exception e)
            {
                Log("ReceiveData", SYBENEX_LOG_TYPE.FATAL, "Queueing failed :: " + e.Message);
            }
        }

        /// <summary>
        /// Matches InvokeDelegate so that each handler can be started asynchronously with
        /// BeginInvoke.
        /// </summary>
        private delegate void AsyncFire(Delegate del, object[] args);

        private void ReceiveEventThread(object objAsynData)
        {
            try
            {
                // Every answer keeps its raw Data as LogInfo with type OTHERS. Only a
                // GetConnectedUsers answer is switched to CONNECTED_USERS and also gets a parsed
                // UserId array.
                ResponseData objResponseData = (ResponseData)objAsynData;

                SybenexLogData objLogData = new SybenexLogData();
                objLogData.SourceClientID = objResponseData.SourceClientID;
                objLogData.ClientID = objResponseData.ClientId;
                objLogData.Result = objResponseData.Result;
                objLogData.ExceptionMessage = objResponseData.ExceptionMessage;
                objLogData.RequestId = objResponseData.RequestId;
                objLogData.ServiceType = objResponseData.ServiceType;
                objLogData.FunctionType = objResponseData.OperationName;
                objLogData.LogInfo = objResponseData.Data;
                objLogData.LogCallbackType = SYBENEX_LOG.OTHERS;

                if (objResponseData.OperationName == FUNCTION_TYPE.GetConnectedUsers)
                {
                    objLogData.LogCallbackType = SYBENEX_LOG.CONNECTED_USERS;
                    if (objResponseData.Data != null)
                    {
                        // When the answer has no data, ConnectedUsers stays unset even though the
                        // type is CONNECTED_USERS.
                        objLogData.ConnectedUsers = (UserId[])SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(UserId[]));
                    }
                }

                // Copying the event into a local means a handler removed on another thread cannot
                // change the delegate between the null check and the call.
                OnSybenexLogCallbackHandler handler = OnSybenexLogCallback;
                if (handler != null)
                {
                    // In synchronous mode the handlers run in turn on this thread, so an exception
                    // from one skips the rest and lands in the catch below. In asynchronous mode
                    // each handler starts separately with the same argument array, so handlers may
                    // run at once on one shared SybenexLogData.
                    if (m_ServiceCallBack == SERVICE_CALLBACK_TYPE.SYNCHRONOUS)
                    {
                        handler(this, objLogData);
                    }
                    else
                    {
                        object[] objParams = new object[] { this, objLogData };
                        foreach (Delegate del in handler.GetInvocationList())
                        {
                            new AsyncFire(InvokeDelegate).BeginInvoke(del, objParams, null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexLog:ReceiveEventThread:" + ex.Message);
            }
        }

        /// <summary>
        /// Catches per handler, so one failing asynchronous handler does not stop the others.
        /// DynamicInvoke wraps a handler's exception in TargetInvocationException, so ex.Message is
        /// the wrapper's text.
        /// </summary>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexLog:InvokeDelegate:" + ex.Message);
            }
        }

        /// <summary>
        /// Falls back to Trace while the logger is absent, which is before Initialize creates it or
        /// after CleanUp. Any exception is swallowed so that logging never breaks the caller.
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
                    Trace.WriteLine("SybenexLog : " + strFnName + " : " + sybenexLogType + strLogMessage);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexLog : Log : " + ex.Message);
            }
        }
        #endregion
    }
    #endregion
}
