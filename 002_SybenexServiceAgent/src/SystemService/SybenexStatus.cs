/*
 * Exposes a device status service, to COM clients and .NET callers, on top of a shared
 * ManageServer. Each public request method builds a RequestData for SESSION_TYPE.STATUS_SERVICE
 * and passes it to ManageServer.ExecuteCommand, which returns a request id at once. The reply
 * comes back later through ReceiveData, which Initialize subscribes with the server under the
 * client id. ReceiveData puts the reply on an AsyncQueue, whose worker ReceiveEventThread turns it
 * into a SybenexStatusData and raises OnSybenexStatusCallback. That event runs synchronously or
 * one handler per asynchronous call, depending on the IServiceCallBack.ServiceType mode.
 * Initialize must succeed before any request method is used, and CleanUp releases the
 * subscription, the queue and the logger.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;
using Sybenex.Common.Types;
using Sybenex.ServiceAgent;

namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// COM sees this class under the fixed Guid, and ISybenexStatusCallback is declared as its
    /// event source, so COM clients can sink OnSybenexStatusCallback. Changing the Guid or the
    /// source interface breaks clients that are already registered against them.
    /// </summary>
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ISybenexStatusCallback))]
    [Guid("BABB2C79-9112-4bca-A3AF-0C07B0D363FC")]
    public class SybenexStatus : ISybenexStatus, IServiceCallBack
    {
        #region private variables

        /// <summary>
        /// Delivery mode for subscriber callbacks. It starts as synchronous and can only be changed
        /// through the explicit IServiceCallBack.ServiceType property. ReceiveEventThread reads it
        /// on every reply, so a change applies to the next reply it handles.
        /// </summary>
        private Sybenex.Runtime.Types.SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.SERVICECB_SYNC;
        /// <summary>
        /// Server that every request goes through. Initialize usually takes it from the runtime
        /// data collection, so other users of that collection share it. It is null before
        /// Initialize and after CleanUp, and then any request method throws inside its try block
        /// and returns FUNCTION_EXECUTION_FAILED.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer;
        /// <summary>
        /// Shared runtime data collection that was passed to Initialize. The ManageServer is looked
        /// up in it and, if missing, registered in it.
        /// </summary>
        private Sybenex.Runtime.Types.IEnumRuntimeData mRuntimeDataCollection;
        private ISybenexLogger m_objLogger;
        private XMLHandler m_objXMLHandler;
        private SybenexXmlSerializeHelper objXMLSerializer;
        private const string m_strClassName = "SybenexStatus";
        private const string m_strColon = ":";
		/// <summary>
		/// Hands replies from the server's callback thread to ReceiveEventThread, so subscriber
		/// code does not run inside the server's call into ReceiveData.
		/// </summary>
		private AsyncQueue m_qAsyncData;
        private bool m_boolIsCleanupCalled;
        
        #endregion

        #region public variables
        /// <summary>
        /// These are set by Initialize and cleared by CleanUp. m_strClientID is the key for both
        /// the server subscription and the ClientID stamped on every request.
        /// </summary>
        private string m_strClientID, m_strClientName, m_strSchemaPath;
        /// <summary>
        /// The setter lets a caller change the id after Initialize. New requests then carry the new
        /// id, but the subscription made under the old id stays in place, and CleanUp unsubscribes
        /// under whichever id is current at that time.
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
        #endregion

        /// <summary>
        /// Order matters here: find or create the server, then create the logger, load the schema,
        /// create the queue, and subscribe. If schema loading or subscription fails, the method
        /// returns that failure code, and the steps already done are not undone. Any exception is
        /// logged and reported as INITIALISE_FAILED.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT Initialize(ref Sybenex.Runtime.Types.IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, string strSchemaPath)
        {
            Sybenex.Runtime.Types.TRESULT trResult = TRESULT.SUCCESS;
            try
            {
                mRuntimeDataCollection = eRuntimeDataCollection;

                Sybenex.Runtime.Types.IRuntimeData irData = null;
                // The shared server is looked up under a fixed key. If the lookup fails, a new
                // ManageServer is registered under its own DataType and then read back, so later
                // Initialize calls on the same collection can find and reuse it.
                trResult = mRuntimeDataCollection.GetData("Sybenex.ServiceAgent.SystemService.ManageServer", ref irData);
                if (trResult == TRESULT.FAILED)
                {
                    m_objManageServer = new ManageServer();
                    mRuntimeDataCollection.AddData(((IRuntimeData)m_objManageServer).DataType, (IRuntimeData)m_objManageServer);
                    trResult = mRuntimeDataCollection.GetData(((IRuntimeData)m_objManageServer).DataType, ref irData);
                }
                // A null irData means neither the lookup nor the read-back produced an entry. In
                // that case a private ManageServer is used, and it is not added to the collection.
                if (null == irData)
                {
                    m_objManageServer = new ManageServer();
                }
                else
                {
                    // The cast requires the stored entry to be a ManageServer. Any other type
                    // throws InvalidCastException, which the catch turns into INITIALISE_FAILED.
                    m_objManageServer = (ManageServer)irData;
                }
                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;
                m_objLogger = null;
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);
                Log("Initialize", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

                // Creates the handler that SetStatus later uses for ValidateXML. If the schema
                // does not load, Initialize stops here, before the queue and the subscription
                // exist, so no replies can be delivered.
                m_objXMLHandler = new XMLHandler(XML_TYPE.XML_FILE, XML_PARSINGTYPE.SAX, strSchemaPath);
                trResult = m_objXMLHandler.LoadSchema(strSchemaPath);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "XML Schema load failed");
                    return trResult;
                }
                objXMLSerializer = new SybenexXmlSerializeHelper();

                // The queue is created before the subscription, so a reply that arrives at once
                // finds it.
                m_qAsyncData = new AsyncQueue();
                // ReceiveEventThread is the queue's worker, and every object passed to EnqueueData
                // reaches it. m_strClassName names the queue.
                m_qAsyncData.Initialise(new Utilities.AsyncQueueDelegate(ReceiveEventThread), m_strClassName);
                //********************** RegisterCallBack with bizlogic *****************
                trResult = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.STATUS_SERVICE, ReceiveData);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "Subscription to SybenexServer callback failed");
                    return trResult;
                }
                m_boolIsCleanupCalled = false;
                return Sybenex.Runtime.Types.TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                // An exception thrown before the logger is created still gets recorded, because
                // Log falls back to Trace when m_objLogger is null.
                Log("Initialize", SYBENEX_LOG_TYPE.FATAL, "Initialization of Status failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.INITIALISE_FAILED;
            }
        }

        /// <summary>
        /// Cleanup keeps going after a failed unsubscribe, which is only logged, and still returns
        /// SUCCESS. The logger is released last so that the earlier steps can still log. The catch
        /// writes to Trace directly and returns CLEANUP_FAILED.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT CleanUp()
        {
            Sybenex.Runtime.Types.TRESULT trResult = TRESULT.SUCCESS;
            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

                if (null != m_objManageServer)
                {
                    // The unsubscribe uses the current m_strClientID, so it has to run before that
                    // field is cleared further down.
                    trResult = m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.STATUS_SERVICE);
                    if (trResult != TRESULT.SUCCESS)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.ERROR, "Unsubscribe from SybenexServer callback failed");
                    }
                    // Once this is null, every request method throws on ExecuteCommand and returns
                    // FUNCTION_EXECUTION_FAILED until Initialize runs again.
                    m_objManageServer = null;
                }

                mRuntimeDataCollection = null;
                m_boolIsCleanupCalled = true;
               
                m_objXMLHandler = null;
                objXMLSerializer = null;

                #region Cleanup of threaded callbacks
                // The queue is shut down after the server subscription is removed. Any reply that
                // still arrives after m_qAsyncData is nulled makes ReceiveData throw, and that
                // exception is logged rather than raised.
                if (null != m_qAsyncData)
                {
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }
                #endregion

                m_strClientID = null;
                m_strClientName = null;
                m_strSchemaPath = null;
                // Skipped if Initialize never got as far as creating the logger. Later Log calls
                // then go to Trace.
                if (null != m_objLogger)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }
                return Sybenex.Runtime.Types.TRESULT.SUCCESS;
            }
            catch (Exception e)
            {
                // This uses Trace instead of Log because the logger may already have been cleaned
                // up when the exception occurs.
                System.Diagnostics.Trace.WriteLine("SybenexStatus:CleanUp:" + e.Message);
                return Sybenex.Runtime.Types.TRESULT.CLEANUP_FAILED;
            }
        }

        private string GetSchemaPath()
        {
            return m_strSchemaPath;
        }

        /// <summary>
        /// Wraps caller XML in a Data element in the Sybenex.Runtime.Types namespace, removing the
        /// caller's own XML declaration if it has one. For example, "&lt;?xml
        /// version=\"1.0\"?&gt;&lt;Status/&gt;" becomes the fixed declaration followed by "&lt;Data
        /// xmlns=\"Sybenex.Runtime.Types\"&gt;&lt;Status/&gt;&lt;/Data&gt;".
        /// </summary>
        private String FormDataXML(String strXML)
        {
            Log("FormDataXML", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            // The fixed declaration and the opening Data element are separated by one space.
            // Whatever followed the caller's declaration, including leading whitespace, is
            // appended after that space.
            String strDataXML = "<?xml version=\"1.0\" encoding=\"utf-8\"?> <Data xmlns=\"Sybenex.Runtime.Types\">";
            // A null strXML throws here, and SetStatus's catch turns that into
            // FUNCTION_EXECUTION_FAILED. Text without a leading declaration is appended unchanged.
            if (strXML.StartsWith("<?xml"))
            {
                int iIdx = strXML.IndexOf("?>");
                // IndexOf returns -1 when no "?>" is present. In that case the text is left
                // untouched, and its unterminated declaration ends up inside the Data element.
                if (iIdx > 0)
                {
                    // The 2 covers the "?>" terminator itself, so everything up to and including
                    // the end of the declaration is dropped, whatever its quotes and spaces.
                    strXML = strXML.Remove(0, iIdx + 2);
                }
            }

            // No escaping is done; the caller's markup is nested as raw text inside the Data
            // element.
            strDataXML += strXML + "</Data>";
            return strDataXML;
        }

        /// <summary>
        /// Asks the server for one device's status. The device group and number are sent as a
        /// serialized Status inside a Data element. The reply is handled asynchronously, and its
        /// DataSet reaches subscribers through ReceiveEventThread's status branch.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT GetStatus(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            Sybenex.Runtime.Types.TRESULT trResult = TRESULT.SUCCESS;
            String strData = "";
            bool boolIsSuccess = false;
            Sybenex.Runtime.Types.Data objData = new Sybenex.Runtime.Types.Data();
            Sybenex.Runtime.Types.Status objStatus = new Sybenex.Runtime.Types.Status();

            Log("GetStatus", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            // Assigned first so the out value is defined on every return path. It stays 0 whenever
            // no request reaches the server.
            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.GET_STATUS_ASYNC;
                objStatus.DeviceNumber = iDeviceNumber;
                objStatus.DeviceTypeGroup = iDeviceTypeGroup;
                objData.Item = objStatus;
                // The device payload is serialized before anything is sent. If serialization fails
                // or yields null, the method returns SERIALIZE_FAILED and no request goes out.
                boolIsSuccess = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData);

                // A failed or null serialization result stops the call here, and the request id
                // stays 0.
                if ((false == boolIsSuccess) || (null == strData))
                {
                    Log("GetStatus", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }

                objRequestData.Data = strData;

                // ExecuteCommand supplies the request id. A reply that comes back later carries a
                // RequestId in ResponseData, which ReceiveEventThread copies into
                // SybenexStatusData.
                trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("GetStatus", SYBENEX_LOG_TYPE.ERROR, "GetStatus execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetStatus", SYBENEX_LOG_TYPE.FATAL, "GetStatus function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
            finally
            {
                objData = null;
                objStatus = null;
            }
        }

        /// <summary>
        /// Has the same payload and error handling as GetStatus and differs only in the operation
        /// name. Its reply goes through the same DataSet branch in ReceiveEventThread.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT GetStatusFromDevice(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            Sybenex.Runtime.Types.TRESULT trResult = TRESULT.SUCCESS;
            String strData = "";
            bool boolIsSuccess = false;
            Sybenex.Runtime.Types.Data objData = new Sybenex.Runtime.Types.Data();
            Sybenex.Runtime.Types.Status objStatus = new Sybenex.Runtime.Types.Status();

            Log("GetStatusFromDevice", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();
                
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.GET_STATUS_FROM_DEVICE_ASYNC;
                objStatus.DeviceNumber = iDeviceNumber;
                objStatus.DeviceTypeGroup = iDeviceTypeGroup;
                objData.Item = objStatus;
                boolIsSuccess = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData);

                if ((false == boolIsSuccess) || (null == strData))
                {
                    Log("GetStatusFromDevice", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }

                objRequestData.Data = strData;

                trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("GetStatusFromDevice", SYBENEX_LOG_TYPE.ERROR, "GetStatusFromDevice execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetStatusFromDevice", SYBENEX_LOG_TYPE.FATAL, "GetStatusFromDevice function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
            finally
            {
                objData = null;
                objStatus = null;
            }
        }

        /// <summary>
        /// Sends a request with no Data payload, because a system-wide status needs no device
        /// selection. Its reply also comes back through the DataSet branch.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT GetSystemStatus(out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;

            Log("GetSystemStatus", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                // RequestData.Data is left unset here, unlike the device-level calls.
                objRequestData.OperationName = FUNCTION_TYPE.GET_SYSTEM_STATUS_ASYNC;

                Sybenex.Runtime.Types.TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("GetSystemStatus", SYBENEX_LOG_TYPE.ERROR, "GetSystemStatus execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("GetSystemStatus", SYBENEX_LOG_TYPE.FATAL, "GetSystemStatus function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }            
        }

        /// <summary>
        /// Sends caller-supplied status XML to the server. The XML is first validated against the
        /// schema that Initialize loaded, and is wrapped by FormDataXML only if validation
        /// succeeds. Invalid XML returns VALIDATING_XML_FAILED with the request id still 0.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT SetStatus(String strXML, out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;

            Log("SetStatus", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

				//validate the XML against the schema
               	Sybenex.Runtime.Types.TRESULT trValidate 
                    = m_objXMLHandler.ValidateXML(strXML);
                // Only SUCCESS from ValidateXML lets the request go ahead; any other code is
                // reported to the caller as VALIDATING_XML_FAILED.
                if (trValidate == TRESULT.SUCCESS)
                {
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                    objRequestData.OperationName = FUNCTION_TYPE.SET_STATUS_ASYNC;
                    // The caller's XML is wrapped in the runtime Data element, for example
                    // "<Status/>" becomes the fixed declaration followed by "<Data
                    // xmlns=\"Sybenex.Runtime.Types\"><Status/></Data>".
                    objRequestData.Data = FormDataXML(strXML);

                    Sybenex.Runtime.Types.TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                    if (trResult != TRESULT.SUCCESS)
                    {
                        Log("SetStatus", SYBENEX_LOG_TYPE.ERROR, "SetStatus execution failed");
                        return trResult;
                    }
                    return TRESULT.SUCCESS;
                }
                else
                {
                    Log("SetStatus", SYBENEX_LOG_TYPE.ERROR, "XML validation failed");
                    return TRESULT.VALIDATING_XML_FAILED;
                }
            }
            catch (Exception ex)
            {
                Log("SetStatus", SYBENEX_LOG_TYPE.FATAL, "SetStatus function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Sends a reload request with no payload. Its reply does not match any branch in
        /// ReceiveEventThread, so subscribers receive only the common reply fields.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT Reload(out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;

            Log("Reload", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.RELOAD_ASYNC;

                Sybenex.Runtime.Types.TRESULT trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("Reload", SYBENEX_LOG_TYPE.ERROR, "Reload execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("Reload", SYBENEX_LOG_TYPE.FATAL, "Reload function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Sends a reload request that carries a serialized device selection, built the same way as
        /// in GetStatus. As with Reload, subscribers receive only the common fields of the reply.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT ReloadDevice(int iDeviceTypeGroup, int iDeviceNumber, out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            Sybenex.Runtime.Types.TRESULT trResult = TRESULT.SUCCESS;
            String strData = "";
            bool boolIsSuccess = false;
            Sybenex.Runtime.Types.Data objData = new Sybenex.Runtime.Types.Data();
            Sybenex.Runtime.Types.Status objStatus = new Sybenex.Runtime.Types.Status();

            Log("ReloadDevice", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.RELOAD_ASYNC;
                objStatus.DeviceNumber = iDeviceNumber;
                objStatus.DeviceTypeGroup = iDeviceTypeGroup;
                objData.Item = objStatus;
                boolIsSuccess = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData);

                if ((false == boolIsSuccess) || (null == strData))
                {
                    Log("ReloadDevice", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }

                objRequestData.Data = strData;

                trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("ReloadDevice", SYBENEX_LOG_TYPE.ERROR, "ReloadDevice execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("ReloadDevice", SYBENEX_LOG_TYPE.FATAL, "ReloadDevice function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
            finally
            {
                objData = null;
                objStatus = null;
            }
        }
        #region CallBack interfaces
        /// <summary>
        /// Hidden from COM, so only .NET callers use these methods. COM clients attach to the same
        /// event through the ComSourceInterfaces declaration. Subscribing the same handler twice
        /// makes it run twice per reply.
        /// </summary>
        [ComVisible(false)]
        public Sybenex.Runtime.Types.TRESULT SubscribeCallback(OnSybenexStatusCallbackHandler dlgstatusHandler)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            // Handlers added here are read by ReceiveEventThread when the next reply is processed.
            OnSybenexStatusCallback += dlgstatusHandler;
            return Sybenex.Runtime.Types.TRESULT.SUCCESS;
        }

        [ComVisible(false)]
        public Sybenex.Runtime.Types.TRESULT UnsubscribeCallback(OnSybenexStatusCallbackHandler dlgstatusHandler)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            // Standard delegate removal takes out the last matching occurrence only. Removing a
            // handler that was never added leaves the event unchanged.
            OnSybenexStatusCallback -= dlgstatusHandler;
            return Sybenex.Runtime.Types.TRESULT.SUCCESS;
        }

        /// <summary>
        /// Raised from the queue's worker thread, never from the thread that called a request
        /// method. In async mode each handler runs on its own asynchronous call instead.
        /// </summary>
        public event OnSybenexStatusCallbackHandler OnSybenexStatusCallback;
       
        /// <summary>
        /// Sends a warm boot request whose payload is an empty Data element, because Item is null.
        /// The reply matches no branch in ReceiveEventThread, so subscribers receive only the
        /// common fields.
        /// </summary>
        [ComVisible(false)]
        public Sybenex.Runtime.Types.TRESULT DoControllerWarmBoot(out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            String strData = "";
            Sybenex.Runtime.Types.TRESULT trResult;
            bool boolIsSuccess = false;
            Sybenex.Runtime.Types.Data objData = new Sybenex.Runtime.Types.Data();

            Log("DoControllerWarmBoot", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.CONTROLLER_WARM_BOOT;
                // A null Item still produces a Data envelope, so the request carries serialized
                // data just like the device requests.
                objData.Item = null;
                boolIsSuccess = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData);

                if ((false == boolIsSuccess) || (null == strData))
                {
                    Log("DoControllerWarmBoot", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }

                objRequestData.Data = strData;

                trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("DoControllerWarmBoot", SYBENEX_LOG_TYPE.ERROR, "ControllerWarmBoot execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("DoControllerWarmBoot", SYBENEX_LOG_TYPE.FATAL, "ControllerWarmBoot function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Identical to DoControllerWarmBoot apart from the operation name CONTROLLER_COLD_BOOT.
        /// </summary>
        [ComVisible(false)]
        public Sybenex.Runtime.Types.TRESULT DoControllerColdBoot(out long lRequestID)
        {
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            String strData = "";
            Sybenex.Runtime.Types.TRESULT trResult;
            bool boolIsSuccess = false;
            Sybenex.Runtime.Types.Data objData = new Sybenex.Runtime.Types.Data();

            Log("DoControllerColdBoot", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new Sybenex.Runtime.Types.RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.STATUS_SERVICE;
                objRequestData.OperationName = FUNCTION_TYPE.CONTROLLER_COLD_BOOT;
                objData.Item = null;
                boolIsSuccess = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strData);

                if ((false == boolIsSuccess) || (null == strData))
                {
                    Log("DoControllerColdBoot", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
                    return TRESULT.SERIALIZE_FAILED;
                }

                objRequestData.Data = strData;

                trResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (trResult != TRESULT.SUCCESS)
                {
                    Log("DoControllerColdBoot", SYBENEX_LOG_TYPE.ERROR, "ControllerColdBoot execution failed");
                    return trResult;
                }
                return TRESULT.SUCCESS;
            }
            catch (Exception ex)
            {
                Log("DoControllerColdBoot", SYBENEX_LOG_TYPE.FATAL, "ControllerColdBoot function execution failed :: " + ex.Message);
                return TRESULT.FUNCTION_EXECUTION_FAILED;
            }
        }

        /// <summary>
        /// Server callback registered in Initialize. It only enqueues the reply, so the server's
        /// thread returns without waiting for subscriber code.
        /// </summary>
        public void ReceiveData(Object obj, Sybenex.Runtime.Types.ResponseData objResponseData)
        {
            try
            {
                // If m_qAsyncData is null, either before Initialize created it or after CleanUp
                // cleared it, this throws and the reply is dropped after being logged.
                m_qAsyncData.EnqueueData(objResponseData);
            }
            catch (Exception ex)
            {
				Log("ReceiveData", SYBENEX_LOG_TYPE.FATAL,
                    "Thread creation/start failed :: " + ex.Message);
            }
        }

        /// <summary>
        /// Queue worker for one server reply. It copies the common reply fields into a
        /// SybenexStatusData and attaches the payload that matches the operation. It then passes
        /// the result to subscribers. Exceptions are written to Trace and never reach the queue.
        /// </summary>
        private void ReceiveEventThread(object objAsynData)
        {
			Sybenex.Runtime.Types.ResponseData objResponseData = null;
			SybenexStatusData objStatusData = null;
            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.DEBUG, "ENTER");            
            try
            {
				// An argument that is not a ResponseData makes this cast throw, and the catch
				// below writes the failure to Trace.
				objResponseData = 
					(Sybenex.Runtime.Types.ResponseData)objAsynData;

				objStatusData = new SybenexStatusData();

				objStatusData.SourceClientID = objResponseData.SourceClientID;
				objStatusData.ClientID = objResponseData.ClientId;
				objStatusData.Result = objResponseData.Result;
				objStatusData.ExceptionMessage = objResponseData.ExceptionMessage;
                objStatusData.RequestId = objResponseData.RequestId;
                objStatusData.ServiceType = objResponseData.ServiceType;
                objStatusData.FunctionType = objResponseData.OperationName;

				// These three status operations carry their result in DataSet. STATUS_CALLBACK
				// carries XML in Data. Every other operation gets only the common fields copied
				// above.
				if(objResponseData.OperationName == FUNCTION_TYPE.GET_STATUS_ASYNC 
					|| objResponseData.OperationName == FUNCTION_TYPE.GET_SYSTEM_STATUS_ASYNC
					|| objResponseData.OperationName == FUNCTION_TYPE.GET_STATUS_FROM_DEVICE_ASYNC) 
				{
                    // If a status reply has a null DataSet, that is logged, but subscribers are
                    // still notified and see a null DataSet.
                    if (objResponseData.DataSet != null)
                    {
                        objStatusData.DataSet = (Sybenex.Common.Types.StatusUpdateDataSet) objResponseData.DataSet;
					}					
					else
					{
						Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ERROR, "Data is empty");
					}
				}
				else if(objResponseData.OperationName == FUNCTION_TYPE.STATUS_CALLBACK)
				{
					// Starting with an empty StatusEvent means subscribers receive a non-null
					// event even when the reply has no Data.
					objStatusData.StatusEvent = new Sybenex.Common.Types.StatusEvent();
					if(objResponseData.Data != null)
					{
						// The XML in Data is deserialized into a StatusEvent. A null result
						// replaces the empty default and triggers the early return below.
						objStatusData.StatusEvent = (Sybenex.Common.Types.StatusEvent)SybenexXmlSerializeHelper.DeserializeXmlString(
							objResponseData.Data, typeof(Sybenex.Common.Types.StatusEvent));

						// If deserialization fails, the method returns here and subscribers are
						// not notified of this reply at all.
						if (objStatusData.StatusEvent == null)
						{
							Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ERROR, "Serialization failed");
							return;
						}
					}
				}

                // With no subscribers, the built status data is discarded. The subscribers are read
                // once, so an unsubscribe meanwhile cannot leave a null handler.
                OnSybenexStatusCallbackHandler dlgHandler = OnSybenexStatusCallback;
                if (null != dlgHandler)
                {
                    // In sync mode the handlers run in order on the queue worker thread. If one
                    // throws, the remaining handlers are skipped and the exception goes to Trace.
                    if (m_ServiceCallBack == SERVICE_CALLBACK_TYPE.SERVICECB_SYNC)
                    {
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.DEBUG, "Callback executing in Sync call");
                        dlgHandler(this, objStatusData);
                    }
                    else
                    {
                        // Each handler gets its own asynchronous InvokeDelegate call, so a failure
                        // in one does not stop the others. All of them receive the same
                        // objStatusData instance.
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.DEBUG, "Callback executing in Async call");
                        // Polymorphically iterate over each invocation to achieve multicasting.
                        foreach(Delegate del in dlgHandler.GetInvocationList())
                        {
                            // Create an async fire instance.
                            AsyncFire asyncCaller = new AsyncFire(InvokeDelegate);
                            // Invoke the delegate
                            IAsyncResult ar = asyncCaller.BeginInvoke(
                                del, new object[] { this, objStatusData },
                                null, null);                    
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so one bad reply does not reach the queue worker.
                System.Diagnostics.Trace.WriteLine("SybenexStatus:ReceiveEventThread:" + ex.Message);
            }
        }
        #endregion

        #region Local functions
        
        //  Local delegate for async execution
        private delegate void AsyncFire(
            Delegate del, object[] args);

        /// <summary>
        /// Wraps one handler call so its exception is written to Trace instead of being lost on the
        /// asynchronous call. DynamicInvoke wraps a handler's exception in
        /// TargetInvocationException, so the traced message is that wrapper's message.
        /// </summary>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                // args holds this instance and the SybenexStatusData, in the order that
                // OnSybenexStatusCallbackHandler expects.
                del.DynamicInvoke(args);
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SybenexStatus:InvokeDelegate:" + ex.Message);
            }            
        }        

        /// <summary>
        /// Used by every method, including before Initialize creates the logger and after CleanUp
        /// releases it. In those cases output goes to Trace. Failures inside logging are caught so
        /// they never break the caller.
        /// </summary>
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                if (null != m_objLogger)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    // The log type and message are joined with no separator. For example,
                    // SetStatus's validation error without a logger writes "SybenexStatus :
                    // SetStatus : ERRORXML validation failed".
                    System.Diagnostics.Trace.WriteLine(
                        m_strClassName + " : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(m_strClassName + " : Log : " + ex.Message);
            }
        }
        
        #endregion

        #region IServiceCallBack Members

        /// <summary>
        /// An explicit implementation, so the mode can only be read or changed through an
        /// IServiceCallBack reference. Any value other than SERVICECB_SYNC makes ReceiveEventThread
        /// use asynchronous per-handler delivery.
        /// </summary>
        Sybenex.Runtime.Types.SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
        {
            get
            {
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
