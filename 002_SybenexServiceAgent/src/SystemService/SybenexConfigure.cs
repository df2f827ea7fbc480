#region Using directives
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;
using Sybenex.Common.Types;
using Sybenex.ServiceAgent.SystemService;
using Sybenex.FoundationServiceAgent;
#endregion

namespace Sybenex.ServiceAgent.SystemService
{
    #region ServiceAgent SybenexConfigure
    /// <summary>
    /// This is a COM component which will offer services of System to its clients. The clients will use this component for accessing Device.
    /// </summary>
    [ComSourceInterfaces(typeof(ISybenexConfigCallback))]
    [Guid("0B9A8369-2FD8-406c-BF64-7811EE0DD3A0")]
    [ComVisible(true)]
    public class SybenexConfigure: ISybenexConfigure, IServiceCallBack
    {
        #region Implementation of Sybenex.Runtime.Types.IServiceCallBack interface
        /// <summary>
        /// Defaults to asynchronous. This class only stores the value and does not branch on it.
        /// </summary>
        private SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.ENUM_SERVICE_CALLBACK_ASYNCHRONOUS;
        SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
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

        /// <summary>
        /// Reads through the ManageServer, so it throws before Initialize and after CleanUp.
        /// </summary>
        public ConfigurationServiceAgent ConfigurationServiceAgent => m_objManageServer.ConfigurationServiceAgent;

        #region attributes

        private const string m_strClassName = "SybenexConfigure";
        private const string m_strColon = ":";
        // The following object is the ManageServer instance to make use of Core Service
        private ISybenexExecuteServer m_objManageServer;
        // The following object is the logger service object
        private ISybenexLogger m_objLogger;
        //The following object is the XML handler object
        private XMLHandler m_objXMLHandler;
        // The following object is the event object which will be used while firing call back function notification
        // to the client
        public event OnSybenexConfigCallbackHandler OnSybenexConfigCallback;

        //to cache the event as and when there is no client to receive the event
        private IEnumRuntimeData mRuntimeDataCollection;
        // The following event is the wait handle event object which is useful while handling synchronous call back
        // notification to the Client.
        private ManualResetEvent m_ConnectEventRaise;
        //Connect event
        private ManualResetEvent m_ConnectUpdateEventRaise;
        // The following flag specifies whether the control can execute asynchronouly or not
        private bool m_boolIsSynchronousCall;
        // The following flag specifies whether the control can execute asynchronouly or not
        private bool m_boolIsUpdateSynchronousCall;
        // The following variable would be used while passing the information received from the server to the client
        private SybenexConfigData m_objSybenexConfigData;
        // The same for the answer to a synchronous update
        private SybenexConfigData m_objSybenexUpdateConfigData;
        //creating an async queue object to hold the async operations
        private AsyncQueue m_qAsyncData;
        //this holds the time period in milliseconds within which update on server needs to be completed
        private int m_iServerDataFetchTimeout = 30000;
        //this holds the time period in milliseconds within which update on server needs to be completed
        private int m_iServerDataSaveTimeout = 300000;
        // The following string holds the client id used for synchronous call handling
        private string m_strClientID;
        //The following string holds client name
        private string m_strClientName;
        //The following int holds user id
        private int m_iUserID;
        //The following string holds schema path
        private string m_strSchemaPath;
        //synchronous call specific parameter
        private long m_lRequestID;
        //synchronous call specific parameter
        private long m_lUpdateRequestID;
        //holds whether the cleanup is called or not
        private bool m_boolIsCleanupCalled;
        
        //====================== Thread Synchronisation ============================
        // The following are some of the objects used for achieving thread synchroniztion
        // Critical Section object
        private object m_objCriticalSection = new object();
        //Critical Section Lock object for setdata
        private object m_objCriticalSectionForSetData = new object();
        /// <summary>
        /// CriticalSection lock object
        /// </summary>
        private object m_objCriticalSectionForServerCallBack = new object();
        #endregion

        #region Public Methods

        /// <summary>
        /// Requests take the current value when they are built. Initialize subscribes under the ID
        /// it is given, and CleanUp unsubscribes under whatever value is current at that time.
        /// </summary>
        public string ClientID
        {
            get { return m_strClientID; }
            set { m_strClientID = value; }
        }

        string ISybenexConfigure.ClientID
        {
            get { return m_strClientID; }
        }

        /// <summary>
        /// Prepares the Sybenex configuration component (creates handles to the configuration service agent)
        /// </summary>
        /// <param name="eRuntimeDataCollection"></param>
        /// <param name="strClientID"></param>
        /// <param name="strClientName"></param>
        /// <param name="iUserID"></param>
        /// <param name="strSchemaPath"></param>
        /// <param name="iServerDataFetchTimeout"></param>
        /// <param name="iServerDataSaveTimeout"></param>
        /// <returns></returns>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, int iUserID
            , string strSchemaPath,int iServerDataFetchTimeout,int iServerDataSaveTimeout)
        {
            try
            {
                mRuntimeDataCollection = eRuntimeDataCollection;
                //Getting handle for Core service to achieve following functionalities for data access component
                // a) call back facility from Server to Client of data access component
                // b) Service layer only allows to instantiate single instance of Core service
                // c) At the time of register Data access client is passed as an agument which is used for sending asynchorounous notifications back to client
                IRuntimeData objRuntimeData = null;
                // The ManageServer is shared through the runtime data collection. The first
                // component to initialize creates it, registers it under its DataType and reads it
                // back, and later components reuse the same instance.
                if (mRuntimeDataCollection.GetData("Sybenex.ServiceAgent.SystemService.ManageServer", ref objRuntimeData) == TRESULT.SRESULT_FAIL)
                {
                    m_objManageServer = new ManageServer();

                    mRuntimeDataCollection.AddData((m_objManageServer as IRuntimeData).DataType, (m_objManageServer as IRuntimeData));
                    mRuntimeDataCollection.GetData((m_objManageServer as IRuntimeData).DataType, ref objRuntimeData);
                }
                // If the lookup still gave nothing, this component uses a private ManageServer
                // that is not registered for others.
                if (null == objRuntimeData)
                {
                    m_objManageServer = new ManageServer();
                }
                else
                {
                    // Whatever is stored under that key must be the concrete ManageServer class.
                    // Otherwise the cast throws and Initialize returns SRESULT_NOT_INITIALIZED.
                    m_objManageServer = (ManageServer)objRuntimeData;
                }

                //initializing all the internal properties of the SybenexConfigure
                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_iUserID = iUserID;
                m_strSchemaPath = strSchemaPath;
                m_iServerDataFetchTimeout = iServerDataFetchTimeout;
                m_iServerDataSaveTimeout = iServerDataSaveTimeout;
                m_objLogger = null;
                //Initializing logger
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);
                Log("Initialize", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");

                // Loading schema, because it is used while serializing the cloud object(contains Sybenex XML tagged dataset list and plain dataset list)                                               
                m_objXMLHandler = new XMLHandler(XML_TYPE.ENUM_XML_TYPE_NORMAL, XML_PARSINGTYPE.ENUM_XML_PARSINGTYPE_DOM, strSchemaPath);
                TRESULT eTRESULT = m_objXMLHandler.LoadSchema(strSchemaPath);
                if (eTRESULT != TRESULT.SRESULT_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "XML Schema load failed");
                    // Returning here leaves no queue and no subscription, so no answers will be
                    // received. The ManageServer is already assigned, so requests can still be
                    // sent.
                    return eTRESULT;
                }
                //initialising the Async queue, before the subscription can hand it data
                m_qAsyncData = new AsyncQueue()
                {
                };
                m_qAsyncData.Initialise(ReceiveEventThread, m_strClassName);
                // The queue must exist before this call, because ReceiveData enqueues directly and
                // an answer may arrive as soon as the subscription is in place.
                eTRESULT = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION, ReceiveData);
                if (eTRESULT != TRESULT.SRESULT_SUCCESS)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Subscription to SybenexServer callback failed");
                    return eTRESULT;
                }
                //creating connect manualreset event
                m_ConnectEventRaise = new ManualResetEvent(false);
                m_ConnectUpdateEventRaise = new ManualResetEvent(false);
                //initializing syncronization members
                m_boolIsSynchronousCall = false;
                m_boolIsUpdateSynchronousCall = false;
                m_objSybenexConfigData = null;
                m_boolIsCleanupCalled = false;
                m_lRequestID = 0;
                m_lUpdateRequestID = 0;
                eTRESULT = TRESULT.SRESULT_SUCCESS;
                return eTRESULT;
            }
            catch (Exception e)
            {
                // Any exception, including a failed cast or a failed logger start, is reported as
                // SRESULT_NOT_INITIALIZED.
                Log("Initialize", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Initialization of SybenexConfigure failed :: " + e.Message);
                // All data access api will start returning error messages if the initialize fails for some reason
                return TRESULT.SRESULT_NOT_INITIALIZED;
            }
        }

        /// <summary>
        /// Order matters here. Unsubscribing first stops new answers, and the queue is shut down
        /// next, so no worker touches the events after they are closed. A failed unsubscribe is
        /// logged, cleanup still continues, and that failure code is returned.
        /// </summary>
        public TRESULT CleanUp()
        {
            TRESULT eTRESULT = TRESULT.SRESULT_SUCCESS;
            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
                if (m_objManageServer != null)
                {
                    eTRESULT = m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION);
                    if (eTRESULT != TRESULT.SRESULT_SUCCESS)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Unsubscribe from SybenexServer callback failed");
                    }
                    //we dont release managServer Handle here because it might be used by other modules(like PurgeDB,DisplayManager) as a static object
                    m_objManageServer = null;
                }
                //to exit all the async calls with no issue, to execute async calls, closing the log and releasing other objects, exit ASync calls
                m_boolIsCleanupCalled = true;
                m_objXMLHandler = null;
                mRuntimeDataCollection = null;
                //stopping the async queue and releasing the object
                if (m_qAsyncData != null)
                {
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }
                if (m_ConnectEventRaise != null)
                {
                    // Set wakes a caller blocked in a synchronous wait before the handle is
                    // closed, so it does not sit out the full timeout. That caller gets no answer
                    // data.
                    m_ConnectEventRaise.Set();
                    m_ConnectEventRaise.Close();
                    m_ConnectEventRaise = null;
                }
                if (m_ConnectUpdateEventRaise != null)
                {
                    m_ConnectUpdateEventRaise.Set();
                    m_ConnectUpdateEventRaise.Close();
                    m_ConnectUpdateEventRaise = null;
                }

                //de-initializing syncronization members
                m_boolIsSynchronousCall = false;
                m_boolIsUpdateSynchronousCall = false;
                m_objSybenexConfigData = null;
                m_objSybenexUpdateConfigData = null;
                //restoring all the internal properties of the SybenexConfigure to initial state
                m_strClientID = null;
                m_strClientName = null;
                m_iUserID = 0;
                m_strSchemaPath = null;
                m_lRequestID = 0;
                m_lUpdateRequestID = 0;
                // Initialize does not recreate these lock objects. After CleanUp, the synchronous
                // calls cannot be used again on this instance.
                m_objCriticalSection = null;
                m_objCriticalSectionForSetData = null;
                m_objCriticalSectionForServerCallBack = null;
                //Shutting down logger
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }
                return eTRESULT;
            }
            catch (System.Exception ex)
            {
                // The logger may already be gone at this point, so Trace is used instead.
                Trace.WriteLine("SybenexConfigure:CleanUp:" + ex.Message);
                return TRESULT.SRESULT_CLEANUP_ERROR;
            }
        }


        /// <summary>
        /// This function returns schema path
        /// </summary>
        /// <returns></returns>
        private string GetSchemaPath()
        {
            return m_strSchemaPath;
        }
        /// <summary>
        /// The request is asynchronous. Success only means the command was accepted, and the answer
        /// comes later through ReceiveEventThread with the returned lRequestID. The query array is
        /// the type as decimal text followed by the XML, for example { "12", strXML }. On any
        /// failure before ExecuteCommand, lRequestID stays 0.
        /// </summary>
        public TRESULT Add(long lType, // in specifies the configuration type to be fetched
            string strXML, // in specifies the XML of configuration to be added
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Add", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString(), strXML };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_ADD
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Add", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Add", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Add execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Add", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Add function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// Same request shape and asynchronous answer as Add, sent as CONFIG_UPDATE.
        /// </summary>
        public TRESULT Update(long lType, // in specifies the configuration type to be fetched
            string strXML, // in specifies the XML of configuration to be updated
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Update", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString(), strXML };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_UPDATE
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Update", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Update", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Update execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Update", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Update function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// Same request shape and asynchronous answer as Add, sent as CONFIG_DELETE.
        /// </summary>
        public TRESULT Delete(long lType, // in specifies the configuration type to be fetched
            string strXML, // in specifies the XML of configuration to be deleted
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Delete", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString(), strXML };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_DELETE
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Delete", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Delete", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Delete execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Delete", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Delete function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// Same request shape and asynchronous answer as Add, sent as CONFIG_QUERY.
        /// </summary>
        public TRESULT Query(long lType, // in specifies the configuration type to be fetched
            string strXML, // in specifies the query details to be executed against configuration
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Query", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString(), strXML };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_QUERY
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Query", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Query", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Query execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Query", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Query function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }
        
        /// <summary>
        /// This function is used to get Initial data for Client [Getdata is used for recieving the stored procedures, tables and views]
        /// </summary>
        /// <param name="enumCommandType">It is an enum type denoting whether the query type is stored procedure, text or tablename</param>
        /// <param name="strXML">The query string containing the command</param>
        /// <param name="lRequestID">Request id to be sent</param>
        /// <returns>The result of the GetData operation</returns>
        public TRESULT GetData(Sybenex.Common.Types.COMMANDTYPE enumCommandType, string strXML, out long lRequestID)
        {
            Log("GetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[3];
            lRequestID = 0;
            try
            {
                switch (enumCommandType)
                {
                    case Sybenex.Common.Types.COMMANDTYPE.ENUM_COMMANDTYPE_NONQUERY:
                        // With m_iUserID 7 this yields "exec GetMasterDeviceList '7' ; exec
                        // GetVideoSource '7' ; exec GetMonitorCommandLibrary;exec GetScanSequence
                        // ;exec GetImageClipsInfo".
                        objGetData.Query[0] = "exec GetMasterDeviceList '" + m_iUserID + "' ; " +
                                              "exec GetVideoSource '" + m_iUserID + "' ; " +
                                              "exec GetMonitorCommandLibrary " + "" +
                                              ";exec GetScanSequence " +
                                              ";exec GetImageClipsInfo";// Hard coded because the current implementation is not genric
                        break;

                    case Sybenex.Common.Types.COMMANDTYPE.ENUM_COMMANDTYPE_TEXT:
                        objGetData.Query[0] = strXML;
                        break;
                }
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_GETCHANNELSD7G
                };
                
                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("GetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("GetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "GetData execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("GetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "GetData function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
            finally
            {
                objData = null;
                objGetData = null;
            }
        }
                
       
        /// <summary>
        /// The filters are serialized on their own, not wrapped in Data, unlike the CRUD calls. The
        /// answer is decoded as ConfigImport in ReceiveEventThread.
        /// </summary>
        public TRESULT TDAImportConfiguration(ConfigImport importFilters,
            out long lRequestID)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Log("TDAImportConfiguration", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            try
            {
                //filling in request data
                objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_IMPORT;
                boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(importFilters, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("TDAImportConfiguration", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("TDAImportConfiguration", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "TDASearch execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("TDAImportConfiguration", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "TDASearch function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// The masters are serialized on their own, not wrapped in Data. The answer is decoded as
        /// Masters.
        /// </summary>
        public TRESULT TDASearch(
            ISybenexMasterData objMasters,
            out long lRequestID)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Log("Search", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            Data objData = new Data();
            lRequestID = 0;
            try
            {
                //filling in request data
                objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_SEARCH;
                boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objMasters, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Search", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Search", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "TDASearch execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Search", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "TDASearch function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// The masters are nested as a serialized string inside a ClipsArchive item, and that item
        /// is serialized again inside Data. The answer is decoded as Masters, like a search.
        /// </summary>
        public TRESULT ClipsArchive(Masters objMasters, OPERATION_TYPE enumOperationType, out long lRequestID)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Data objData = null;
            Sybenex.Runtime.Types.ClipsArchive objClipsArchive = null;
            Log("ClipsArchive", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            try
            {
                objData = new Data();
                objClipsArchive = new Sybenex.Runtime.Types.ClipsArchive();
                //filling in request data
                objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_CLIPSARCHIVE;
                //the masters are serialized first and carried as a string inside the archive item
                boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objMasters, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("ClipsArchive", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objClipsArchive.Masters = strObjData;
                objClipsArchive.Type = enumOperationType;
                objData.Item = objClipsArchive;
                // The first serialization has already been copied into the archive item, so the
                // string can be reused for the outer envelope.
                strObjData = "";
                boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("ClipsArchive", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("ClipsArchive", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "ClipsArchive execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("ClipsArchive", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "ClipsArchive function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
            finally
            {
                objData = null;
                objClipsArchive = null;
            }
        }

        /// <summary>
        /// When boolIsSyncCall is false, this behaves like GetData: the answer goes to the
        /// subscribers, and objSybenexConfigData stays null. Its NONQUERY batch runs only the first
        /// three procedures of the one in GetData.
        /// </summary>
        public TRESULT GetDataSync(Sybenex.Common.Types.COMMANDTYPE enumCommandType, string strQuery, bool boolIsSyncCall, out long lRequestID, out SybenexConfigData objSybenexConfigData)
        {
            // Only one request ID and one answer slot exist for non-DATA synchronous calls, so
            // GetDataSync calls are serialized. The wait at WaitOne happens inside this lock, so a
            // second caller can block for up to m_iServerDataFetchTimeout on top of its own wait.
            lock (m_objCriticalSection)
            {
                RequestData objRequestData = null;
                TRESULT eTRESULT;
                string strObjData = null;
                bool boolSerializeResult = false;
                long lRqstId = 0;
                Log("GetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
                Data objData = new Data();
                GetData objGetData = new GetData();
                objGetData.Query = new string[3];
                //setting the output parameters
                lRequestID = 0;
                objSybenexConfigData = null;
                try
                {
                    switch (enumCommandType)
                    {
                        case Sybenex.Common.Types.COMMANDTYPE.ENUM_COMMANDTYPE_NONQUERY:
                            // With m_iUserID 7 this yields "exec GetMasterDeviceList '7' ; exec
                            // GetVideoSource '7' ; exec GetMonitorCommandLibrary".
                            objGetData.Query[0] = "exec GetMasterDeviceList '" + m_iUserID + "' ; " +
                                              "exec GetVideoSource '" + m_iUserID + "' ; " +
                                              "exec GetMonitorCommandLibrary";
                            break;
                        case Sybenex.Common.Types.COMMANDTYPE.ENUM_COMMANDTYPE_TEXT:
                            objGetData.Query[0] = strQuery;
                            break;
                    }
                    objData.Item = objGetData;
                    //filling in request data
                    objRequestData = new RequestData();
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                    objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_GETCHANNELSD7G;

                    boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                    if (false == boolSerializeResult || strObjData == null)
                    {
                        Log("GetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        return TRESULT.SRESULT_INVALID_XML;
                    }
                    objRequestData.Data = strObjData;
                    // The answer is read under the same lock, so it finds the request ID and the
                    // flag set, and no earlier answer left the event set.
                    lock (m_objCriticalSectionForServerCallBack)
                    {
                        eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRqstId);
                        if (boolIsSyncCall && TRESULT.SRESULT_SUCCESS == eTRESULT)
                        {
                            //setting up variables so that event handle can recognize calls made for initialization
                            m_ConnectEventRaise.Reset();
                            m_lRequestID = lRqstId;
                            m_boolIsSynchronousCall = true;
                        }
                    }
                    // The server's request ID is returned even when ExecuteCommand failed.
                    lRequestID = lRqstId;
                    if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                    {
                        Log("GetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "GetDataSync execution failed");
                        return eTRESULT;
                    }
                    //checking for synchronous call
                    //assgin the return if the call is in async mode
                    if (boolIsSyncCall)
                    {
                        //wating for connect event
                        if (false == m_ConnectEventRaise.WaitOne(m_iServerDataFetchTimeout, false))
                        {
                            Log("GetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Server connection timeout");
                            m_boolIsSynchronousCall = false;
                            return TRESULT.SDESULT_NETWORK_ERROR;
                        }
                        else
                        {
                            // The answer is taken only after the receiver has cleared m_lRequestID
                            // and the flag, so the next request starts from a clean state once the
                            // event is reset.
                            m_ConnectEventRaise.Reset();
                            objSybenexConfigData = m_objSybenexConfigData;
                            //switching the format to binary setting for further remoting calls , since WCF client will be deserializing the data
                            objSybenexConfigData.DataSet.RemotingFormat = SerializationFormat.Binary;
                            // The instance ID returned to the caller comes from the ManageServer,
                            // not from the answer. The answer's own InstanceID is overwritten
                            // here.
                            objSybenexConfigData.InstanceID = m_objManageServer.GetInstanceID();
                            return TRESULT.SRESULT_SUCCESS;
                        }
                    }
                    return TRESULT.SRESULT_SUCCESS;
                }
                catch (System.Exception e)
                {
                    Log("GetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "GetDataSync function execution failed :: " + e.Message);
                    return TRESULT.SRESULT_FAIL;
                }
                finally
                {
                    objData = null;
                    objGetData = null;
                }
            }
        }

        /// <summary>
        /// Asynchronous update. The DATA answer reaches the subscribers unless a SetDataSync is
        /// waiting on the same request ID.
        /// </summary>
        public TRESULT SetData(UpdateData objUpdateData, out long lRequestID)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Data objData = new Data();
            long lRqstId = 0;
            Log("SetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            //setting the output parameters
            lRequestID = 0;
            try
            {
                //in case of local Update, the update data will be empty
                //we can avoid going to the database in such case
                //Also, we expect that master update will be expected at a time.
                //We will have to remove this checkpoint, If we expect concurrent updates from DataArchiveEngine and
                //DataAccess Component or some other component.
                if (objUpdateData.dsDeleted == null && objUpdateData.dsUpdate == null)
                {
                    return TRESULT.SRESULT_SUCCESS;
                }

                objData.Item = objUpdateData;
                //filling in request data
                objRequestData = new RequestData();
                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA;
                // The caller's instance ID is forwarded with the request.
                objRequestData.InstanceID = objUpdateData.InstanceID;

                boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("SetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRqstId);
                lRequestID = lRqstId;
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("SetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "SetData execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("SetData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "SetData function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
            finally
            {
                objData = null;
            }
        }

        /// <summary>
        /// The rows to save are passed as separate DataSets and travel on the request's DataSets,
        /// outside the serialized Data string. objUpdateData must not be null, or the call returns
        /// SRESULT_FAIL.
        /// </summary>
        public TRESULT SetDataSync(UpdateData objUpdateData, DataSet updateDataSet, DataSet deleteDataSet, out long lRequestID, out SybenexConfigData objSybenexConfigData)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Data objData = new Data();
            long lRqstId = 0;
            // The update answer slot is shared, so SetDataSync calls on both overloads are
            // serialized on this lock, including the wait of up to m_iServerDataSaveTimeout.
            lock (m_objCriticalSectionForSetData)
            {
                Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
                //setting the output parameters
                lRequestID = 0;
                objSybenexConfigData = null;
                try
                {

                    //in case of local Update, the update data will be empty, So no need to 
                    //connect to the database. checkpoint to return if the update data is empty
                    if (updateDataSet == null && deleteDataSet == null  )
                    { 
                        return TRESULT.SRESULT_SUCCESS;
                    }
                

                    objData.Item = objUpdateData;
                    //filling in request data
                    objRequestData = new RequestData();
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                    objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA;
                    objRequestData.InstanceID = objUpdateData.InstanceID;
                    if (updateDataSet != null)
                    {
                        // Merging into a new DataSet puts a copy of the caller's rows on the
                        // request, rather than the caller's own instance.
                        objRequestData.DataSets.UpdatedDataSet = new DataSet();
                        objRequestData.DataSets.UpdatedDataSet.Merge(updateDataSet);
                    }
                    if (deleteDataSet != null)
                    {
                        objRequestData.DataSets.DeletedDataSet = new DataSet();
                        objRequestData.DataSets.DeletedDataSet.Merge(deleteDataSet);
                    }

                    boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                    if (false == boolSerializeResult || strObjData == null)
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        return TRESULT.SRESULT_INVALID_XML;
                    }
                    objRequestData.Data = strObjData;

                    // As in GetDataSync, the answer is read under the same lock.
                    lock (m_objCriticalSectionForServerCallBack)
                    {
                        eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRqstId);
                        if (TRESULT.SRESULT_SUCCESS == eTRESULT)
                        {
                            //reseting connect event
                            m_ConnectUpdateEventRaise.Reset();
                            m_lUpdateRequestID = lRqstId;
                            m_boolIsUpdateSynchronousCall = true;
                        }
                    }
                    lRequestID = lRqstId;
                    if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "SetDataSync execution failed");
                        return eTRESULT;
                    }
                    //waiting for connect event for SERVER_DATABASE_CONNECT_MAX_WAIT_TIME_IN_MS time
                    if (false == m_ConnectUpdateEventRaise.WaitOne(m_iServerDataSaveTimeout, false))
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Server connection timeout");
                        m_boolIsUpdateSynchronousCall = false;
                        return TRESULT.SDESULT_NETWORK_ERROR;
                    }
                    else
                    {
                        //reseting the connect event
                        m_ConnectUpdateEventRaise.Reset();
                        // This is the SybenexConfigData built by ReceiveEventThread for the
                        // matching DATA answer.
                        objSybenexConfigData = m_objSybenexUpdateConfigData;
                        return TRESULT.SRESULT_SUCCESS;
                    }
                }
                catch (System.Exception e)
                {
                    Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "SetDataSync function execution failed :: " + e.Message);
                    return TRESULT.SRESULT_FAIL;
                }
                finally
                {
                    objData = null;
                }
            }
        }

        /// <summary>
        /// In this overload the rows are carried inside objUpdateData, in the serialized Data
        /// string.
        /// </summary>
        public TRESULT SetDataSync(UpdateData objUpdateData, out long lRequestID, out SybenexConfigData objSybenexConfigData)
        {
            RequestData objRequestData = null;
            TRESULT eTRESULT;
            string strObjData = null;
            bool boolSerializeResult = false;
            Data objData = new Data();
            long lRqstId = 0;
            lock (m_objCriticalSectionForSetData)
            {
                Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
                //setting the output parameters
                lRequestID = 0;
                objSybenexConfigData = null;
                try
                {

                    //in case of local Update, the update data will be empty, So no need to 
                    //connect to the database. checkpoint to return if the update data is empty
                    if (objUpdateData.dsDeleted == null && objUpdateData.dsUpdate == null)
                    {
                        return TRESULT.SRESULT_SUCCESS;
                    }


                    objData.Item = objUpdateData;
                    //filling in request data
                    objRequestData = new RequestData();
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION;
                    objRequestData.OperationName = FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA;
                    objRequestData.InstanceID = objUpdateData.InstanceID;
                    boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                    if (false == boolSerializeResult || strObjData == null)
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        return TRESULT.SRESULT_INVALID_XML;
                    }
                    objRequestData.Data = strObjData;
                    // As in GetDataSync, the answer is read under the same lock.
                    lock (m_objCriticalSectionForServerCallBack)
                    {
                        eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRqstId);
                        if (TRESULT.SRESULT_SUCCESS == eTRESULT)
                        {
                            //reseting connect event
                            m_ConnectUpdateEventRaise.Reset();
                            m_lUpdateRequestID = lRqstId;
                            m_boolIsUpdateSynchronousCall = true;
                        }
                    }
                    lRequestID = lRqstId;
                    if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "SetDataSync execution failed");
                        return eTRESULT;
                    }
                    //waiting for connect event for SERVER_DATABASE_CONNECT_MAX_WAIT_TIME_IN_MS time
                    if (false == m_ConnectUpdateEventRaise.WaitOne(m_iServerDataSaveTimeout, false))
                    {
                        Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Server connection timeout");
                        m_boolIsUpdateSynchronousCall = false;
                        return TRESULT.SDESULT_NETWORK_ERROR;
                    }
                    else
                    {
                        //reseting the connect event
                        m_ConnectUpdateEventRaise.Reset();
                        objSybenexConfigData = m_objSybenexUpdateConfigData;
                        return TRESULT.SRESULT_SUCCESS;
                    }
                }
                catch (System.Exception e)
                {
                    Log("SetDataSync", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "SetDataSync function execution failed :: " + e.Message);
                    return TRESULT.SRESULT_FAIL;
                }
                finally
                {
                    objData = null;
                }
            }
        }

     

        /// <summary>
        /// The query holds only the type as decimal text. Unlock, GetLockStatus, Register and
        /// UnRegister build the same one-element query. The answer arrives asynchronously.
        /// </summary>
        public TRESULT Lock(long lType, // in specifies the lock type to be fetched
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Lock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString() };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_LOCK
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Lock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Lock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Lock execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Lock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Lock function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        public TRESULT Unlock(long lType, // in specifies the unlock type to be fetched
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Unlock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString() };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_UNLOCK
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Unlock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Unlock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Unlock execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Unlock", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Unlock function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        public TRESULT GetLockStatus(long lType, // in specifies the configuration status type to be fetched
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("GetLockStatus", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString() };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_GET_LOCK_STATUS
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("GetLockStatus", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("GetLockStatus", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "GetLockStatus execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("GetLockStatus", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "GetLockStatus function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// Sends an empty query array. StopConfig does the same with CONFIG_STOP.
        /// </summary>
        public TRESULT StartConfig(
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("StartConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] {  };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_START
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("StartConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("StartConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "StartConfig execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("StartConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "StartConfig function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        public TRESULT StopConfig(
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("StopConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] {  };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_STOP
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("StopConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("StopConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "StopConfig execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("StopConfig", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "StopConfig function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }


        public TRESULT Register(long lType, // in specifies the configuration status type to be fetched
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("Register", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString() };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_REGISTER
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("Register", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("Register", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Register execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Register", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Register function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        public TRESULT UnRegister(long lType, // in specifies the configuration status type to be fetched
            out long lRequestID) // out Specifies the request ID which will be as a call back identifier
        {
            Log("UnRegister", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            lRequestID = 0;
            Data objData = new Data();
            GetData objGetData = new GetData();
            objGetData.Query = new string[] { lType.ToString() };
            try
            {
                objData.Item = objGetData;
                //filling in request data
                RequestData objRequestData = new RequestData
                {
                    ClientID = this.ClientID,
                    ServiceID = SESSION_TYPE.ENUM_SESSION_TYPE_CONFIGURATION,
                    OperationName = FUNCTION_TYPE.CONFIG_UNREGISTER
                };

                string strObjData = null;
                bool boolSerializeResult = Sybenex.Utilities.SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strObjData);
                if (false == boolSerializeResult || strObjData == null)
                {
                    Log("UnRegister", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                    return TRESULT.SRESULT_INVALID_XML;
                }
                objRequestData.Data = strObjData;
                //process data
                TRESULT eTRESULT = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);
                if (TRESULT.SRESULT_SUCCESS != eTRESULT)
                {
                    Log("UnRegister", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "UnRegister execution failed");
                    return eTRESULT;
                }
                return TRESULT.SRESULT_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("UnRegister", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "UnRegister function execution failed :: " + e.Message);
                return TRESULT.SRESULT_FAIL;
            }
        }

        /// <summary>
        /// This function is used to subscribe for the Data Access Callback
        /// This methods is used by COM Interface.
        /// Hence it cannot be called from any other internal functions.
        /// </summary>
        /// <param name="dlgConfigNotifyHldr">Event handler delegate for receiving notifications on call back</param>
        /// <returns>TRESULT value</returns>
        [ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexConfigCallbackHandler dlgConfigNotifyHldr)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            OnSybenexConfigCallback += dlgConfigNotifyHldr;
            return TRESULT.SRESULT_SUCCESS;
        }

        /// <summary>
        /// This function is used to un subscribe the Data Access Callback
        /// This methods is used by COM Interface.
        /// Hence it cannot be called from any other internal functions.
        /// </summary>
        /// <param name="dlgConfigNotifyHldr">Delegate to which the call back needs to be un subscribled</param>
        /// <returns>TRESULT value</returns>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexConfigCallbackHandler dlgConfigNotifyHldr)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            OnSybenexConfigCallback -= dlgConfigNotifyHldr;
            return TRESULT.SRESULT_SUCCESS;
        }
        #endregion


        #region Event Handling

        /// <summary>
        /// Registered with SubscribeCB in Initialize for the configuration session. The sender
        /// argument is not used.
        /// </summary>
        public void ReceiveData(object obj, ResponseData objResponseData)
        {
            Log("ReceiveData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
            //starting thread to queue the received event
            try
            {
                // This runs on the server's callback thread and only queues the answer. Decoding
                // and dispatch happen in ReceiveEventThread. After CleanUp the queue is null, so
                // the call throws and the exception is only logged.
                m_qAsyncData.EnqueueData(objResponseData);
               
            }
            catch (System.Exception e)
            {
                Log("ReceiveData", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_EXCEPTION, "Thread creation/start failed :: " + e.Message);
            }
        }

        /// <summary>
        /// Runs on the AsyncQueue worker for each answer that ReceiveData queued. It turns a
        /// ResponseData into a SybenexConfigData and hands it either to a waiting synchronous call
        /// or to the subscribers. Any exception is traced only, and that answer is dropped.
        /// </summary>
        private void ReceiveEventThread(object objAsynData)
        {
            ResponseData objResponseData = null;
            SybenexConfigData objSybenexConfigData = null;
            UpdateData objData = null;
            try
            {
                // This default is replaced only in the DATA branch, and only when the answer
                // carries data.
                objData = new UpdateData();
                //propagate this data
                objResponseData = (ResponseData)objAsynData;
                Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "ENTER");
               objSybenexConfigData = new SybenexConfigData
                              {
                                  SourceClientID = objResponseData.SourceClientID,
                                  ClientID = objResponseData.ClientId,
                                  Result = objResponseData.Result,
                                  ExceptionMessage = objResponseData.ExceptionMessage,
                                  RequestId = objResponseData.RequestId,
                                  InstanceID = objResponseData.InstanceId,
                                  ServiceType = objResponseData.ServiceType,
                                  FunctionType = objResponseData.OperationName
                              };
                // For DATA answers the Data string holds only the UpdateData envelope, used for
                // its configType. The rows travel separately in DataSets.UpdatedDataSet and
                // DeletedDataSet.
                if (objResponseData.OperationName == FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA)
                {
                    if(null != objResponseData.Data)
                    {
                        objData = (UpdateData)SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(UpdateData));
                        // When deserialization yields null, the DataSets and Entity are left
                        // unset, but the answer is still matched or fired below with only the
                        // header fields filled.
                        if (null == objData)
                        {
                            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        }
                        else
                        {
                            //assign dataSets
                            if (objResponseData.DataSets.UpdatedDataSet != null)
                            {
                                objSybenexConfigData.DataSet = objResponseData.DataSets.UpdatedDataSet;
                            }
                            if (objResponseData.DataSets.DeletedDataSet != null)
                            {
                                objSybenexConfigData.DeletedDataSet = objResponseData.DataSets.DeletedDataSet;
                            }                        
                            //assign data object
                            objSybenexConfigData.Entity = objData.configType;                           
                        }
                    }
       
                }
                else if (objResponseData.OperationName == FUNCTION_TYPE.ENUM_FUNCTION_TYPE_SEARCH || objResponseData.OperationName == FUNCTION_TYPE.ENUM_FUNCTION_TYPE_CLIPSARCHIVE)
                {
                    // Search and ClipsArchive answers are both decoded as Masters. If Data is
                    // null, Masters on the config data is left unassigned. If deserialization
                    // returns null, Masters is set to null.
                    Masters objReturnMasters = new Masters();
                    if (null != objResponseData.Data)
                    {
                        objReturnMasters = (Masters)SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(Masters));
                        if (null == objReturnMasters)
                        {
                            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        }
                        objSybenexConfigData.Masters = objReturnMasters;
                    }
                }
                else if (objResponseData.OperationName == FUNCTION_TYPE.ENUM_FUNCTION_TYPE_IMPORT)
                {
                    // If Data is null, ConfigImportData stays unassigned. A failed deserialization
                    // sets it to null.
                    ConfigImport objImportFilter = new ConfigImport();
                    if (null != objResponseData.Data)
                    {
                        objImportFilter = (ConfigImport)SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(ConfigImport));
                        if (null == objImportFilter)
                        {
                            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_ERROR, "Serialization failed");
                        }
                        objSybenexConfigData.ConfigImportData = objImportFilter;
                    }
                }
                else
                {
                    // Non-DATA answers such as GetData results carry either a ready DataSet or a
                    // compressed XML string. The ready DataSet is preferred, and the string is
                    // only decompressed when it is absent.
                    if (null != objResponseData.DataSet)
                        objSybenexConfigData.DataSet = objResponseData.DataSet;
                    else
                        objSybenexConfigData.DataSet = (DataSet)SybenexXmlSerializeHelper.DeserializeCompressedXmlString(objResponseData.Data, typeof(DataSet));
                }

                //Call back if sycronus call else async call
                // Taken with the lock that the synchronous calls set their request ID under.
                lock (m_objCriticalSectionForServerCallBack)
                {
                    // An answer is matched to a waiting synchronous call by three things at once:
                    // its operation type, the flag and the request ID. DATA answers can only
                    // satisfy a SetDataSync waiter, and every other type can only satisfy a
                    // GetDataSync waiter. Anything unmatched is fired to the subscribers,
                    // including a second copy of an answer already delivered, because the ID and
                    // flag are cleared on the first match.
                    if (objSybenexConfigData.FunctionType == FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA && m_boolIsUpdateSynchronousCall && m_lUpdateRequestID == objResponseData.RequestId)
                    {
                        //reseting request ID
                        m_lUpdateRequestID = 0;
                        //reseting connect event
                        m_objSybenexUpdateConfigData = objSybenexConfigData;
                        //reseting syncronus call flag
                        m_boolIsUpdateSynchronousCall = false;
                        m_ConnectUpdateEventRaise.Set();
                    }
                    else if (objSybenexConfigData.FunctionType != FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA && m_boolIsSynchronousCall && m_lRequestID == objResponseData.RequestId)
                    {
                        //reseting request ID
                        m_lRequestID = 0;
                        //reseting connect event
                        m_objSybenexConfigData = objSybenexConfigData;
                        //reseting syncronus call flag
                        m_boolIsSynchronousCall = false;
                        m_ConnectEventRaise.Set();
                    }
                    else
                    {
                    
                        //start thread to fire the event to client via callback event
                        if (OnSybenexConfigCallback != null)
                        {
                            //firing event asynchornously
                            //first get all the invocation list of delegates from multicast delegate
                            Delegate[] arrdelInvocationList = OnSybenexConfigCallback.GetInvocationList();
                            AsyncFire objFire;
                            object[] objParams = { this, objSybenexConfigData };
                            //call each delegates separately
                            foreach (Delegate del in arrdelInvocationList)
                            {
                                objFire = new AsyncFire(InvokeDelegate);
                                // No EndInvoke is called. Exceptions from a handler are caught and
                                // traced inside InvokeDelegate rather than surfacing here.
                                objFire.BeginInvoke(del, objParams, null, null);
                            }
                            Log("ReceiveEventThread", SYBENEX_LOG_TYPE.ENUM_LOG_TYPE_SIGNATURE, "Callback executing in Async call");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("SybenexConfigure:ReceiveEventThread:" + e.Message);
            }
            finally
            {
                objSybenexConfigData = null;
                objData = null;
            }
        }

        #endregion

        #region helper methods
        /// <summary>
        /// Exists so that InvokeDelegate can be started with BeginInvoke, which runs each
        /// subscriber off the queue thread.
        /// </summary>
        private delegate void AsyncFire(Delegate del, object[] args);


        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                // DynamicInvoke wraps an exception thrown by the handler in a
                // TargetInvocationException, so the traced message is the wrapper's.
                del.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SybenexConfigure:InvokeDelegate:" + e.Message);
            }
        }


        //This function logs the messages  onto the log file using Log Service
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                //checkpoint that should be placed until the framework initializes the logger.
                if (m_objLogger != null)
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                else
                    Trace.WriteLine(
                        "SybenexConfigure : " + strFnName + " : " + sybenexLogType + strLogMessage);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SybenexConfigure : Log : " + e.Message);
            }

        }
        #endregion

    }
    #endregion
}
