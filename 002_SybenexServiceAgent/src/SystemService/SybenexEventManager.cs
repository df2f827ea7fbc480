/*
 * Connects client requests and server responses for a single client ID. Initialize finds or
 * registers a shared ManageServer in the runtime data collection, loads the XML schema, sets up an
 * AsyncQueue and subscribes ReceiveData for the data session. Each public request method builds a
 * RequestData carrying the client ID, DataSession, an operation name and an optional payload,
 * validating and wrapping XML input where it has any, then hands it to the server and gives back
 * the request ID. Responses come in through ReceiveData, pass through the queue to
 * ReceiveEventThread, and are turned into SybenexEventData for the OnSybenexEventCallback
 * handlers. Initialize must succeed before the other methods are used, and CleanUp undoes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Sybenex.Utilities;
using Sybenex.Common;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.DataContracts.SybenexStorage;

namespace Sybenex.ServiceAgent.SystemService
{
    // Dealing with Automation
    [Guid("10CDFC68-5F0E-4d09-A2E7-DA98028EF0C1")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ISybenexEventCallback))]
    public class SybenexEventManager : ISybenexEventManager, IServiceCallBack
    {
        /// <summary>
        /// Name given to the logger in Initialize and to the queue when it is set up.
        /// </summary>
        private const string m_strClassName = "SybenexEventManager";
        private const string m_strColon = ":";

        /// <summary>
        /// Server shared through the runtime data collection. Initialize sets it and CleanUp drops
        /// it, so request methods called outside that window throw, and the throw is turned into
        /// RUNTIME_ERROR.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer = null;
        /// <summary>
        /// Collection passed to Initialize. The ManageServer is looked up and registered here so
        /// other users of the same collection share one instance.
        /// </summary>
        private IEnumRuntimeData mRuntimeDataCollection = null;

        private ISybenexLogger m_objLogger = null;

        /// <summary>
        /// Built in Initialize from the schema path. It validates the XML passed to FilterEvents,
        /// RaiseExternalEvent, GetEventHistory and ActionOnEvent before anything is sent.
        /// </summary>
        private XMLHandler m_objXMLHandler = null;

        /// <summary>
        /// Cleanup function flag
        /// </summary>
        private Boolean m_boolIsCleanupCalled;

        /// <summary>
        /// Holds each ResponseData from ReceiveData until the queue hands it to ReceiveEventThread,
        /// the delegate given to it in Initialize.
        /// </summary>
        private AsyncQueue m_qAsyncData = null;

        /// <summary>
        /// Sent as ClientID in every request and used as the key for SubscribeCB and UnsubscribeCB.
        /// </summary>
        private String m_strClientID;
        private string m_strClientName;
        private string m_strSchemaPath;

        /// <summary>
        /// Raised by ReceiveEventThread once per processed response that has data, with a
        /// SybenexEventData built from it.
        /// </summary>
        public event OnSybenexEventCallbackHandler OnSybenexEventCallback;
        
        /// <summary>
        /// Setting this after Initialize changes the ID sent in later requests and the one CleanUp
        /// unsubscribes with, but the ID the subscription was made under stays as it was.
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

        /// <summary>
        /// Starts as Sync. ReceiveEventThread reads it to choose between calling all handlers in
        /// line and starting each handler on its own asynchronous call.
        /// </summary>
        private SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.Sync;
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

        /// <summary>
        /// This method initializes the event manager.
        /// It subscribes to the Sybenex Server's data reception callback function.
        /// </summary>
        /// <param name="eRuntimeDataCollection">IEnumRuntimeData</param>
        /// <returns>TRESULT</returns>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, String strClientID, string strClientName, string strSchemaPath)
        {
            try
            {
                // Kept because the ManageServer is shared through this collection.
                mRuntimeDataCollection = eRuntimeDataCollection;

                TRESULT enResult;
                IRuntimeData objRuntimeData = null;

                // S_FALSE means nothing is stored under the literal key. A new ManageServer is
                // then registered under its own DataType and read back, so objRuntimeData refers
                // to the stored instance.
                if (mRuntimeDataCollection.GetData("Sybenex.ServiceAgent.SystemService.ManageServer", ref objRuntimeData) == TRESULT.S_FALSE)
                {
                    m_objManageServer = new ManageServer();
                    mRuntimeDataCollection.AddData(((IRuntimeData)m_objManageServer).DataType, (IRuntimeData)m_objManageServer);
                    mRuntimeDataCollection.GetData(((IRuntimeData)m_objManageServer).DataType, ref objRuntimeData);
                }

                // If the lookup still gives null, a private ManageServer is used that is not added
                // to the collection.
                if (objRuntimeData == null)
                {
                    m_objManageServer = new ManageServer();
                }
                else
                {
                    // Casts to the concrete ManageServer. Any other stored type throws
                    // InvalidCastException, which is caught and returned as INIT_FAILED.
                    m_objManageServer = (ManageServer)objRuntimeData;
                }

                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;
                
                // The logger is created only after the server lookup. On a first call, a failure
                // before this point is written to Trace by Log.
                m_objLogger = null;
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                Log("Initialize", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

                // XML type and parsing type come from the shared common settings. The schema path
                // is given both here and to LoadSchema.
                m_objXMLHandler = new XMLHandler(SybenexCommonFunctions.m_rSybenexCommonSettings.EventManagerXMLType, SybenexCommonFunctions.m_rSybenexCommonSettings.EventManagerParsingType, strSchemaPath);

                enResult = m_objXMLHandler.LoadSchema(strSchemaPath);

                // On schema failure, the queue is not created and no subscription is made. The
                // server and logger stay set, so CleanUp can still be called.
                if (enResult != TRESULT.S_OK)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.LOG_ERROR, "XML Schema load failed");
                    return enResult;
                }

                // The queue is there before the subscription can hand it data.
                m_qAsyncData = new AsyncQueue();
                // ReceiveEventThread becomes the work routine the queue runs for each enqueued
                // response.
                m_qAsyncData.Initialise(new AsyncQueueDelegate(ReceiveEventThread), m_strClassName);

                // From here on the server delivers data-session responses for this client ID to
                // ReceiveData.
                enResult = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.DataSession, new OnSybenexCBHandler(ReceiveData));

                // On failure the queue is left initialised and the error is returned. CleanUp
                // shuts the queue down.
                if (enResult != TRESULT.S_OK)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.LOG_ERROR, "Subscription to SybenexServer callback failed");
                    return enResult;
                }

                // Cleared only after every step has succeeded. CleanUp sets it back to true.
                m_boolIsCleanupCalled = false;

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                // Covers a null collection, a bad cast and exceptions from the logger or XML
                // handler setup. All of them are reported as INIT_FAILED.
                Log("Initialize", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "Initialization of SybenexEventManager failed :: " + ex.Message);
                return TRESULT.INIT_FAILED;
            }
        }

        /// <summary>
        /// This method does the cleanup operation for the objects used.
        /// </summary>
        /// <returns>TRESULT</returns>
        public TRESULT CleanUp()
        {
            // Starts as S_OK and holds the unsubscribe result, but the try block always returns
            // S_OK.
            TRESULT enResult = TRESULT.S_OK;

            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

                // Unsubscribing comes before the queue shutdown, so the server stops calling
                // ReceiveData before the queue it writes into is torn down.
                if (m_objManageServer != null)
                {
                    enResult = m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.DataSession);

                    // A failed unsubscribe is only logged. Cleanup goes on and the method still
                    // returns S_OK.
                    if (enResult != TRESULT.S_OK)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.LOG_ERROR, "Unsubscribe from SybenexServer callback failed");
                    }

                    // Only this reference is dropped. The instance registered in the runtime data
                    // collection is left there.
                    m_objManageServer = null;
                }

                mRuntimeDataCollection = null;
                m_boolIsCleanupCalled = true;
                m_objXMLHandler = null;

                // Calling CleanUp a second time finds the server, queue and logger already null,
                // skips them and returns S_OK.
                if (m_qAsyncData != null)
                {
                    m_qAsyncData.Shutdown();
                    m_qAsyncData = null;
                }

                m_strClientID = null;
                m_strClientName = null;
                m_strSchemaPath = null;

                // The logger is released last so the calls above can still log through it. After
                // this, Log writes to Trace.
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                // Writes to Trace directly because the logger may already be half torn down.
                Trace.WriteLine("SybenexEventManager:CleanUp:" + ex.Message);

                return TRESULT.CLEANUP_FAILED;
            }
        }
        
        /// <summary>
        /// Returns the path set by Initialize, or null before it and after CleanUp.
        /// </summary>
        private String GetSchemaPath()
        {
            return m_strSchemaPath;
        }

        /// <summary>
        /// Wraps an XML fragment in a Data element in the Sybenex.Runtime.Types namespace. For
        /// example, &lt;?xml version="1.0"?&gt;&lt;Filter/&gt; has "?&gt;" at index 19, so 21
        /// characters are removed, leaving &lt;Filter/&gt;, which is placed between &lt;Data
        /// ...&gt; and &lt;/Data&gt; after a new declaration.
        /// </summary>
        private String FormDataXML(String strXML)
        {
            Log("FormDataXML", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");
     
            string strDataXML = "<?xml version=\"1.0\" encoding=\"utf-8\"?> <Data xmlns=\"Sybenex.Runtime.Types\">";
            // The match is case-sensitive and only at position 0, so a declaration preceded by
            // whitespace is kept. A null input throws here, which is why callers validate first.
            if (strXML.StartsWith("<?xml"))
            {
                int iLastIndex = strXML.IndexOf("?>");
                if (iLastIndex > 0)
                    strXML = strXML.Remove(0, iLastIndex + 2);
            }
            strDataXML = strDataXML + strXML + "</Data>";

            return strDataXML;
        }

        /// <summary>
        /// This method filters the events at EM.
        /// </summary>
        /// <param name="strFilterXML">String</param>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT FilterEvents(String strFilterXML, out Int64 lRequestID)
        {
            // lRequestID stays 0 when validation fails or something throws before the server call.
            // Otherwise it is whatever FilterCommand gives back.
            RequestData objRequestData = null;

            Log("FilterEvents", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                // Input that fails the schema gives INVALID_XML without contacting the server.
                if (m_objXMLHandler.ValidateXML(strFilterXML) == TRESULT.S_OK)
                {
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.DataSession;
                    objRequestData.OperationName = FUNCTION_TYPE.FilterEvent;
                    objRequestData.Data = FormDataXML(strFilterXML);

                    // Uses FilterCommand, not ExecuteCommand as most other operations here do.
                    TRESULT enResult = m_objManageServer.FilterCommand(objRequestData, out lRequestID);

                    if (enResult != TRESULT.S_OK)
                    {
                        Log("FilterEvents", SYBENEX_LOG_TYPE.LOG_ERROR, "FilterEvents execution failed");
                        return enResult;
                    }

                    return TRESULT.S_OK;
                }

                Log("FilterEvents", SYBENEX_LOG_TYPE.LOG_ERROR, "XML validation failed");

                return TRESULT.INVALID_XML;
            }
            catch (Exception ex)
            {
                Log("FilterEvents", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "FilterEvents function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method overrides the filter at EM.
        /// </summary>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT ResetFilter(out Int64 lRequestID)
        {
            // Sends no payload and skips validation. The server clears the filter through
            // ResetFilterCommand.
            RequestData objRequestData = null;

            Log("ResetFilter", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.ResetFilter;
                objRequestData.Data = null;

                TRESULT enResult = m_objManageServer.ResetFilterCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("ResetFilter", SYBENEX_LOG_TYPE.LOG_ERROR, "FilterEvents execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("ResetFilter", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "ResetFilter function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method raises an external event.
        /// </summary>
        /// <param name="strEventDetail">String</param>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT RaiseExternalEvent(String strEventDetail, out Int64 lRequestID)
        {
            // Follows the FilterEvents pattern (validate, wrap with FormDataXML, send) but goes
            // through ExecuteCommand.
            RequestData objRequestData = null;

            Log("RaiseExternalEvent", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                if (m_objXMLHandler.ValidateXML(strEventDetail) == TRESULT.S_OK)
                {
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.DataSession;
                    objRequestData.OperationName = FUNCTION_TYPE.RaiseExternalEvent;
                    objRequestData.Data = FormDataXML(strEventDetail);

                    TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                    if (enResult != TRESULT.S_OK)
                    {
                        Log("RaiseExternalEvent", SYBENEX_LOG_TYPE.LOG_ERROR, "ValidateXML execution operation failed");
                        return enResult;
                    }

                    return TRESULT.S_OK;
                }

                Log("RaiseExternalEvent", SYBENEX_LOG_TYPE.LOG_ERROR, "XML validation failed");

                return TRESULT.INVALID_XML;
            }
            catch (Exception ex)
            {
                Log("RaiseExternalEvent", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "ValidateXML function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method gets live alarms.
        /// </summary>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT GetLiveAlarms(out Int64 lRequestID)
        {
            // Sends no payload. ReceiveEventThread deserialises the response to this operation as
            // an EventData array.
            RequestData objRequestData = null;

            Log("GetLiveAlarms", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.GetLiveAlarms;
                objRequestData.Data = null;

                TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("GetLiveAlarms", SYBENEX_LOG_TYPE.LOG_ERROR, "GetLiveAlarms execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("GetLiveAlarms", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "GetLiveAlarms function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method subscribes live alarms.
        /// </summary>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT SubscribeLiveAlarms(out Int64 lRequestID)
        {
            // Sends no payload. The response is treated as a single EventData in
            // ReceiveEventThread's last branch.
            RequestData objRequestData = null;

            Log("SubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.SubscribeLiveAlarms;
                objRequestData.Data = null;

                TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("SubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_ERROR, "SubscribeLiveAlarms execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("SubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "SubscribeLiveAlarms function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method unsubscribes live alarms.
        /// </summary>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT UnsubscribeLiveAlarms(out Int64 lRequestID)
        {
            // Like SubscribeLiveAlarms, this has no payload, and the response goes through the
            // single-EventData branch.
            RequestData objRequestData = null;

            Log("UnsubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.UnsubscribeLiveAlarms;
                objRequestData.Data = null;

                TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("UnsubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_ERROR, "UnsubscribeLiveAlarms execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("UnsubscribeLiveAlarms", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "UnsubscribeLiveAlarms function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method gets events history.
        /// </summary>
        /// <param name="strQueryXML">String</param>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT GetEventHistory(String strQueryXML, out Int64 lRequestID)
        {
            // Unlike the other XML operations, the payload is not wrapped by FormDataXML. It is a
            // serialised Data whose GetData item carries the query and its parameters.
            RequestData objRequestData = null;
            String strQuery = null;
            TRESULT enResult;
            String strSerializedData = null;
            Boolean isSerializationSuccessful = false;

            Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            Data objData = new Data();
            GetData objGetData = new GetData();
            // One-element placeholder. It is replaced at the assignment below once the query has
            // been formed.
            objGetData.Query = new string[1];

            try
            {

                objRequestData = new RequestData();

                if (m_objXMLHandler.ValidateXML(strQueryXML) == TRESULT.S_OK)
                {
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.DataSession;
                    objRequestData.OperationName = FUNCTION_TYPE.GetEventHistory;

                    // The query's values travel as its parameters, after the query itself.
                    List<String> lstParameters = new List<String>();
                    // Builds the text against the EventHistory table. Each value is added to
                    // lstParameters in the same order as its @p name.
                    enResult = FormEventHistoryQuery("EventHistory", strQueryXML, lstParameters, out strQuery);

                    // A rejected field name or operator, or malformed XML, reaches here as
                    // DATA_SERIALIZATION_FAILED.
                    if (enResult != TRESULT.S_OK)
                    {
                        Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_ERROR, "Query forming failed");
                        return enResult;
                    }

                    // Putting the query first makes Query[0] the text and Query[k+1] the value of
                    // @pk. For example, query "... where  Severity> @p0 " with parameters ["3"]
                    // becomes Query ["... where  Severity> @p0 ", "3"].
                    lstParameters.Insert(0, strQuery);
                    objGetData.Query = lstParameters.ToArray();
                    objData.Item = objGetData;

                    isSerializationSuccessful = SybenexXmlSerializeHelper.SerializeToXmlString(objData, ref strSerializedData);

                    // A false result and a null string are both treated as failure, and the server
                    // is not called.
                    if (isSerializationSuccessful == false || strSerializedData == null)
                    {
                        Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_ERROR, "Serialization failed");
                        return TRESULT.DATA_SERIALIZATION_FAILED;
                    }
                    else
                    {
                        objRequestData.Data = strSerializedData;
                    }

                    enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                    if (enResult != TRESULT.S_OK)
                    {
                        Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_ERROR, "GetEventHistory execution failed");
                        return enResult;
                    }

                    return TRESULT.S_OK;
                }

                Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_ERROR, "XML validation failed");

                return TRESULT.INVALID_XML;
            }
            catch (Exception ex)
            {
                Log("GetEventHistory", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "GetEventHistory function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method forms query for getting event history. Each value becomes a parameter
        /// (@p0, @p1, ...) whose text is added to lstParameters; field names and operators are
        /// written into the query only when they are plain names and comparison operators.
        /// </summary>
        /// <param name="strTabName">String</param>
        /// <param name="strInputXML">String</param>
        /// <param name="lstParameters">List of String</param>
        /// <param name="strQuery">String</param>
        /// <returns>TRESULT</returns>
        private TRESULT FormEventHistoryQuery(String strTabName, String strInputXML, List<String> lstParameters, out String strQuery)
        {
            // Walks the root's child elements in order and adds text for each one. For
            // <outputFields><Severity/></outputFields><Severity
            // operator=">">3</Severity><and/><Source operator="=">X</Source>, the result is
            // "select Severity from EventHistory where  Severity> @p0  and  Source= @p1 " with
            // parameters ["3", "X"].
            XmlDocument objXmlEventHistoryData = null;

            Log("FormEventHistoryQuery", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            strQuery = null;

            try
            {
                objXmlEventHistoryData = new XmlDocument();
                objXmlEventHistoryData.LoadXml(strInputXML);

                strQuery = "select ";

                //Forming the query.
                foreach (XmlNode objXmlOutputNode in objXmlEventHistoryData.DocumentElement.ChildNodes)
                {
                    String sd = objXmlOutputNode.Name;

                    // The from and where clause is written only by outputFields, so that element
                    // has to come before any condition element.
                    switch (sd)
                    {
                        case "outputFields":
                            {
                                // An empty outputFields selects every column.
                                if (objXmlOutputNode.HasChildNodes == false)
                                {
                                    strQuery += "* ";
                                }
                                else //Forming query for output node.
                                {
                                    foreach (XmlNode objChildOutputNode in objXmlOutputNode.ChildNodes)
                                    {
                                        // Field names that come from a name attribute rather than
                                        // the element's own name. A missing attribute throws, and
                                        // the method fails.
                                        if (objChildOutputNode.Name == "_otherField")
                                        {
                                            strQuery += QueryToken(objChildOutputNode.Attributes.GetNamedItem("name").Value, false) + ", ";
                                        }
                                        else
                                        {
                                            strQuery += QueryToken(objChildOutputNode.Name, false) + ", ";
                                        }
                                    }

                                    // Removes the ", " left after the last column.
                                    strQuery = strQuery.Substring(0, strQuery.Length - 2);
                                }

                                strQuery += " from " + strTabName + " where ";
                                break;
                            }
                        case "in":
                            {
                                // Expects a field name just before it, written by an empty field
                                // element. For example,
                                // <Severity/><in><values><a>1</a><b>2</b></values></in> adds "
                                // Severity  in (@p0, @p1) ".
                                strQuery += " in (";

                                // A missing values element gives null here, and the loop's throw
                                // makes the method return DATA_SERIALIZATION_FAILED.
                                XmlNode objXMLInNode = objXmlOutputNode.SelectSingleNode(".//values");

                                foreach (XmlNode objInNode in objXMLInNode.ChildNodes)
                                {
                                    // The count is read before Add, so each @p number equals the
                                    // value's index in lstParameters.
                                    strQuery += "@p" + lstParameters.Count + ", ";
                                    lstParameters.Add(objInNode.InnerText);
                                }

                                strQuery = strQuery.Substring(0, strQuery.Length - 2) + ") ";
                                break;
                            }
                        case "openParenthesis":
                            {
                                strQuery += " ( ";
                                break;
                            }
                        case "closeParenthesis":
                            {
                                strQuery += " ) ";
                                break;
                            }
                        case "and":
                            {
                                strQuery += " and ";
                                break;
                            }
                        case "or":
                            {
                                strQuery += " or ";
                                break;
                            }
                        case "_otherField":
                            {
                                // With no content, only the name is written, leaving the
                                // comparison to a following in element.
                                if (objXmlOutputNode.InnerXml == "")
                                {
                                    strQuery += " " + QueryToken(objXmlOutputNode.Attributes.GetNamedItem("name").Value, false) + " ";
                                }
                                else
                                {
                                    // Name and operator both pass through QueryToken, while the
                                    // value goes in only as the next @p parameter. A missing
                                    // operator attribute throws.
                                    strQuery += " " + QueryToken(objXmlOutputNode.Attributes.GetNamedItem("name").Value, false) + QueryToken(objXmlOutputNode.Attributes.GetNamedItem("operator").Value, true) + " @p" + lstParameters.Count + " ";
                                    lstParameters.Add(objXmlOutputNode.InnerText);
                                }

                                break;
                            }
                        default:
                            {
                                // The element's own name is taken as the field. Comments and other
                                // non-element nodes also end up here, and QueryToken rejects their
                                // names.
                                if (objXmlOutputNode.InnerXml == "")
                                {
                                    strQuery += " " + QueryToken(objXmlOutputNode.Name, false) + " ";
                                }
                                else
                                {
                                    strQuery += " " + QueryToken(objXmlOutputNode.Name, false) + QueryToken(objXmlOutputNode.Attributes.GetNamedItem("operator").Value, true) + " @p" + lstParameters.Count + " ";
                                    lstParameters.Add(objXmlOutputNode.InnerText);
                                }

                                break;
                            }
                    }
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                // Every failure, including a rejected token, is reported as
                // DATA_SERIALIZATION_FAILED, and GetEventHistory returns that code unchanged.
                Log("FormEventHistoryQuery", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "Failed to get the item(s) with the following message." + ex.Message);
                return TRESULT.DATA_SERIALIZATION_FAILED;
            }
            finally
            {
                objXmlEventHistoryData = null;
            }
        }

        /// <summary>
        /// Gives back a field name or an operator of the event history query, and throws for
        /// anything but a plain name or a comparison operator.
        /// </summary>
        /// <param name="strToken">String</param>
        /// <param name="boolIsOperator">Boolean</param>
        /// <returns>String</returns>
        private static String QueryToken(String strToken, Boolean boolIsOperator)
        {
            // Operators must be exactly one of the seven comparisons, so ">=" passes and "LIKE"
            // throws. Names must start with a letter or underscore and go on with word characters,
            // so "Severity" passes and "1x" or "a b" throws. The throw reaches
            // FormEventHistoryQuery's catch.
            if (!System.Text.RegularExpressions.Regex.IsMatch(strToken, boolIsOperator ? "^(=|<>|!=|<|>|<=|>=)$" : @"^[A-Za-z_]\w*$"))
            {
                throw new ArgumentException("Invalid field name or operator :: " + strToken);
            }

            return strToken;
        }

        /// <summary>
        /// This method clears an event.
        /// </summary>
        /// <param name="strXML">String</param>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT ActionOnEvent(string strXML, out Int64 lRequestID)
        {
            // Same path as RaiseExternalEvent but with the ActionOnEvent operation name.
            RequestData objRequestData = null;

            Log("ActionOnEvent", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                objRequestData = new RequestData();

                if (m_objXMLHandler.ValidateXML(strXML) == TRESULT.S_OK)
                {
                    objRequestData.ClientID = ClientID;
                    objRequestData.ServiceID = SESSION_TYPE.DataSession;
                    objRequestData.OperationName = FUNCTION_TYPE.ActionOnEvent;
                    objRequestData.Data = FormDataXML(strXML);

                    TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                    if (enResult != TRESULT.S_OK)
                    {
                        Log("ActionOnEvent", SYBENEX_LOG_TYPE.LOG_ERROR, "ClearEvent execution failed");
                        return enResult;
                    }

                    return TRESULT.S_OK;
                }

                Log("ActionOnEvent", SYBENEX_LOG_TYPE.LOG_ERROR, "XML validation failed");

                return TRESULT.INVALID_XML;
            }
            catch (Exception ex)
            {
                Log("ActionOnEvent", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "ClearEvent function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method gets alarm threshold.
        /// </summary>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT GetAlarmThreshold(out Int64 lRequestID)
        {
            // Sends no payload. ReceiveEventThread copies the response's Data text into
            // SourceClientID rather than deserialising it.
            RequestData objRequestData = null;

            Log("GetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                Data dataToSerialize = new Data();
                
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.GetAlarmThreshold;
                objRequestData.Data = null;

                TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("GetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_ERROR, "GetAlarmThreshold execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("GetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "GetAlarmThreshold function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }
        
        /// <summary>
        /// This method sets alarm threshold.
        /// </summary>
        /// <param name="sAlarmSeverityThreshold">Short</param>
        /// <param name="lRequestID">Long</param>
        /// <returns>TRESULT</returns>
        public TRESULT SetAlarmThreshold(Int16 sAlarmSeverityThreshold, out Int64 lRequestID)
        {
            // The threshold travels as its decimal text, so 3 is sent as "3". The server parses
            // it.
            RequestData objRequestData = null;

            Log("SetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            lRequestID = 0;

            try
            {
                Data dataToSerialize = new Data();
                
                objRequestData = new RequestData();

                objRequestData.ClientID = ClientID;
                objRequestData.ServiceID = SESSION_TYPE.DataSession;
                objRequestData.OperationName = FUNCTION_TYPE.SetAlarmThreshold;
                objRequestData.Data = sAlarmSeverityThreshold.ToString();

                TRESULT enResult = m_objManageServer.ExecuteCommand(objRequestData, out lRequestID);

                if (enResult != TRESULT.S_OK)
                {
                    Log("SetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_ERROR, "SetAlarmThreshold execution failed");
                    return enResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("SetAlarmThreshold", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "SetAlarmThreshold function execution failed :: " + ex.Message);

                return TRESULT.RUNTIME_ERROR;
            }
        }

        /// <summary>
        /// This method subscribes the callback function handler for event when system is in ASYNC event raise mode.
        /// </summary>
        /// <param name="dlgEMCbHandler">DEMCallbackHandler</param>
        /// <returns>TRESULT</returns>
        [ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexEventCallbackHandler dlgEMCbHandler)
        {
            // Hidden from COM. Adding the same handler twice makes it run twice per response.
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            OnSybenexEventCallback += dlgEMCbHandler;

            return TRESULT.S_OK;
        }


        /// <summary>
        ///  This method un-subscribes the call back function handler for event.
        /// </summary>
        /// <param name="dlgEMCbHandler">DEMCallbackHandler</param>
        /// <returns>TRESULT</returns>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexEventCallbackHandler dlgEMCbHandler)
        {
            // Removes one occurrence of the handler. Removing a handler that was never added
            // leaves the list unchanged.
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

            OnSybenexEventCallback -= dlgEMCbHandler;

            return TRESULT.S_OK;
        }

        /// <summary>
        /// This method records the event data and fires the Event callback function.
        /// </summary>
        /// <param name="obj">object</param>
        /// <param name="objResponseData">ResponseData</param>
        public void ReceiveData(object obj, ResponseData objResponseData)
        {
            // Only enqueues, so deserialisation and handler calls happen when the queue hands the
            // item to ReceiveEventThread. After CleanUp the queue is null, and the exception is
            // logged and swallowed.
            try
            {
                m_qAsyncData.EnqueueData(objResponseData);
            }
            catch (Exception ex)
            {
                Log("ReceiveData", SYBENEX_LOG_TYPE.LOG_EXCEPTION, "Thread creation/start failed :: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs for each queued item: it drops items without data, copies the response fields,
        /// deserialises by operation, then calls the handlers. Any exception, including a failed
        /// deserialisation, is traced and no callback is made for that response.
        /// </summary>
        private void ReceiveEventThread(object objAsynData)
        {
            ResponseData objResponseData = null;
            SybenexEventData objSybenexEventData = null;

            try
            {
                Log("ReceiveEventThread", SYBENEX_LOG_TYPE.LOG_DEBUG, "ENTER");

                objResponseData = objAsynData as ResponseData;

                // A response with no Data gives no callback, even one that reports an error in
                // Result or ExceptionMessage.
                if (objResponseData == null || objResponseData.Data == null)
                {
                    return;
                }

                objSybenexEventData = new SybenexEventData();
                objSybenexEventData.SourceClientID = objResponseData.SourceClientID;
                objSybenexEventData.Result = objResponseData.Result;
                objSybenexEventData.ExceptionMessage = objResponseData.ExceptionMessage;
                objSybenexEventData.RequestId = objResponseData.RequestId;
                objSybenexEventData.ServiceType = objResponseData.ServiceType;
                objSybenexEventData.FunctionType = objResponseData.OperationName;
                objSybenexEventData.DataSet = objResponseData.DataSet;
                objSybenexEventData.ClientID = objResponseData.ClientId;

                // GetLiveAlarms responses hold an EventData array and GetAlarmThreshold responses
                // hold plain text. All other operations are read as a single EventData, wrapped in
                // a one-element array.
                if (objResponseData.OperationName == FUNCTION_TYPE.GetLiveAlarms)
                {
                    objSybenexEventData.EventResponseData = (EventData[])SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(EventData[]));
                }
                else
                    if (objResponseData.OperationName == FUNCTION_TYPE.GetAlarmThreshold)
                    {
                        // The threshold text is handed on in SourceClientID, and EventResponseData
                        // stays unset.
                        objSybenexEventData.SourceClientID = objResponseData.Data;
                    }
                    else
                    {
                        objSybenexEventData.EventResponseData = new EventData[1];
                        objSybenexEventData.EventResponseData[0] = (EventData)SybenexXmlSerializeHelper.DeserializeXmlString(objResponseData.Data, typeof(EventData));
                    }
                // With no subscribers the response is processed and then dropped.
                if (OnSybenexEventCallback != null)
                {
                    // In Sync mode, handlers run one after another on this call. An exception in
                    // one skips the rest and is only traced.
                    if (m_ServiceCallBack == SERVICE_CALLBACK_TYPE.Sync)
                    {
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.LOG_DEBUG, "Callback executing in Sync call");
                        OnSybenexEventCallback(this, objSybenexEventData);
                    }
                    else
                    {
                        Log("ReceiveEventThread", SYBENEX_LOG_TYPE.LOG_DEBUG, "Callback executing in Async call");
                        // In Async mode, each handler is started on its own asynchronous call, so
                        // one failing handler does not stop the others. Every one of them gets the
                        // same SybenexEventData instance.
                        Delegate[] invkList = OnSybenexEventCallback.GetInvocationList();

                        AsyncFire ade;

                        foreach (Delegate handler in invkList)
                        {
                            ade = new AsyncFire(InvokeDelegate);
                            ade.BeginInvoke(handler, new Object[] { this, objSybenexEventData }, null, null); // execute asynchronously             
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexEventManager:ReceiveEventThread:" + ex.Message);
            }
        }

        /// <summary>
        /// Called by thread to invoke events delegate
        /// </summary>
        /// <param name="del">Delegate</param>
        /// <param name="args">object[]</param>
        private delegate void AsyncFire(Delegate del, object[] args);
        /// <summary>
        /// Work routine behind each AsyncFire call. It calls one handler with (this, event data)
        /// through DynamicInvoke, and anything the handler throws is traced and goes no further.
        /// </summary>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexEventManager:InvokeDelegate:" + ex.Message);
            }
        }

        /// <summary>
        /// Writes through the logger when there is one. Before Initialize creates it and after
        /// CleanUp releases it, the text goes to Trace, where the log type is run into the message,
        /// for example "LOG_DEBUGENTER". Logging failures are swallowed so they never change a
        /// caller's result.
        /// </summary>
        private void Log(String strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    Trace.WriteLine("SybenexEventManager : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SybenexEventManager : Log : " + ex.Message);
            }
        }
    }
}
