/*
 * Keeps one client session against the server and hands out per-session service objects.
 * Initialize fetches a ManageServer from the runtime data collection, or registers a new one
 * there, and subscribes for client ID updates. It then reads the settings sections and loads the
 * interface schema. Connect checks the connect XML against that schema, logs in through
 * ManageServer and copies the returned user details into fields. GetObject builds each sub-service
 * on first request and caches it, the ClientID setter pushes a new ID into those already built,
 * and CleanUp tears everything down under a lock.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Runtime.ExceptionServices;

using Microsoft.Win32;

using Sybenex.AppSettings;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.Runtime;
using Sybenex.Utilities;
using Sybenex.Utilities.Profile;
using Sybenex.ServiceAgent.Common;
using Sybenex.ServiceAgent.Controller;
using Sybenex.ServiceAgent.NotificationService;
using Sybenex.ServiceAgent.SystemService;

namespace Sybenex.ServiceAgent.Session
{
    /// <summary>
    /// COM-visible session class. Initialize must succeed before any other member is used, because
    /// Connect, GetObject and CleanUp rely on the logger, lock, schema handler and ManageServer it
    /// sets up.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("7150A6A8-5463-47e4-9C76-3A018631A3AE"),
    System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class SybenexSession : ISybenexSession2
    {
        // Constants
        const string m_strClassName = @"SybenexSession";
        const string m_strColon = @":";

        // Members
        private ManageServer m_objManageServer;

        private SybenexXmlSerializeHelper m_objXMLSerializer;
        /// <summary>
        /// Holds the deserialized connect XML from the last Connect; the controller and server
        /// connect info fields below point into its parts.
        /// </summary>
        private SessionConnectInfo m_objSessionConnectInfo;
        private ControllerConnectInfo m_objControllerConnectInfo;
        private ServerConnectInfo m_objServerConnectInfo;
        private XMLHandler m_objXMLHandler;
        private SybenexControl m_objControl;
        private SybenexEventManager m_objEventManager;
        private SybenexStatus m_objStatus;
        private SybenexLog m_objLog;
        private SybenexMessage m_objMessage;
        private SybenexSystem m_objSystem;
        private SybenexConfigure m_objConfigure;
        /// <summary>
        /// Guards CleanUp only. It is set to null at the end of CleanUp, so every later CleanUp
        /// locks on null, throws ArgumentNullException and returns TR_FAIL from its catch.
        /// </summary>
        private object m_objLockCleanup;
        private ISybenexLoggerManager m_objLoggerManager;
        private ISybenexLogger m_objLogger;
        /// <summary>
        /// User details from the last login, or from UpdateClientID. The privilege, layout,
        /// smartpart, key code and parameter map datasets handed out or passed on by this class all
        /// come from here.
        /// </summary>
        private CUserDetails m_objCUser;

        // Member variables
        private string m_strClientID;

        private string m_strClientName;
        private string m_strPinNumber;
        private string m_strUserClass;
        private int m_iUserID;
        private int mWorkstationID = 0;
        private int mVideoOutputID = 0;
        private string m_strMonitorName;
        /// <summary>
        /// -1 means no login has filled it yet; Initialize and CleanUp put it back to -1.
        /// </summary>
        private short m_sMonitorNumber = -1;
        private short m_sInstanceNumber = -1;
        private string m_strServerVersion;
        private string m_strSchemaPath;
        private string m_strKeyCodesXMLPath;
        private Xml m_objXML;
        private IEnumRuntimeData mRuntimeDataCollection;

        /// <summary>
        /// Controller reconnect settings read in Initialize; they are only passed on when GetObject
        /// builds the control object. They stay 0 if their settings can't be read.
        /// </summary>
        private int m_iControllerReconnectCount;
        private int m_iControllerReconnectInterval;
        private int m_iControllerSleepInterval;
        private int m_iControllerConnectionTimeoutInterval;
        /// <summary>
        /// Kept as the interface type, while GetObject creates it as SybenexLicenseReceiver and
        /// casts back to that type for CleanUp on a failed Initialize.
        /// </summary>
        private ISybenexLicenseReceiver m_ISybenexLicenseReceiver;
        /// <summary>
        /// Default of 30 * 1000, that is 30000, kept unless the CoreInterfaceSettings section
        /// yields a boxed Int32 for this key; only SybenexConfigure receives it.
        /// </summary>
        private int m_iServerDataFetchTimeout = 30 * 1000;
        /// <summary>
        /// Default of 300 * 1000, that is 300000, kept or overridden in the same way as the fetch
        /// timeout.
        /// </summary>
        private int m_iServerDataSaveTimeout = 300 * 1000;
        /// <summary>
        /// Initialize and CleanUp reset it to this value; Connect replaces it with the language ID
        /// from the user details.
        /// </summary>
        private int m_iLanguageID = 1033;

        /// <summary>
        /// Comes from the user details of a login or a client ID update; it is 0 before that and
        /// after CleanUp.
        /// </summary>
        public int WorkstationID
        {
            get
            {
                return mWorkstationID;
            }
        }

        public int VideoOutputID
        {
            get
            {
                return mVideoOutputID;
            }
        }

        /// <summary>
        /// Setting the ID pushes it into every sub-service that already exists. One built later by
        /// GetObject gets m_strClientID when it is initialized, so both paths end with the same ID.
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
                if (null != m_objControl)
                {
                    m_objControl.ClientID = value;
                }
                if (null != m_objEventManager)
                {
                    m_objEventManager.ClientID = value;
                }
                if (null != m_objStatus)
                {
                    m_objStatus.ClientID = value;
                }
                if (null != m_objLog)
                {
                    m_objLog.ClientID = value;
                }
                if (null != m_objMessage)
                {
                    m_objMessage.ClientID = value;
                }
                if (null != m_objSystem)
                {
                    m_objSystem.ClientID = value;
                }
                if (null != m_objConfigure)
                {
                    m_objConfigure.ClientID = value;
                }
                if (null != m_ISybenexLicenseReceiver)
                {
                    m_ISybenexLicenseReceiver.ClientID = value;
                }
            }
        }

        /// <summary>
        /// Returns TR_OK only once the ManageServer, logger, settings and schema are all set up.
        /// Any step that fails returns at once and leaves the fields set so far in place, so the
        /// caller should still call CleanUp.
        /// </summary>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection)
        {
            try
            {
                // Kept so that every sub-service made by GetObject is initialized with the same
                // collection.
                mRuntimeDataCollection = eRuntimeDataCollection;
                TRESULT eResult = TRESULT.TR_OK;
                IRuntimeData objRuntimeData = null;
                //Initialize ManageServer
                if(eRuntimeDataCollection.GetData(typeof(ManageServer).FullName, ref objRuntimeData) == TRESULT.TR_FALSE)
                {
                    // The collection has no ManageServer under the type's full name. A new one is
                    // registered under its DataType and read back, so other users of the
                    // collection can find it.
                    m_objManageServer = new ManageServer();
                    eRuntimeDataCollection.AddData(m_objManageServer.DataType, m_objManageServer);
                    eRuntimeDataCollection.GetData(m_objManageServer.DataType, ref objRuntimeData);
                }
                // If the read-back still gives nothing, a private ManageServer is used that is not
                // registered in the collection.
                if (null == objRuntimeData)
                {
                    m_objManageServer = new ManageServer();
                }
                else
                {
                    m_objManageServer = (ManageServer)objRuntimeData;
                }

                // Made before the subscription, so a CleanUp after a failed Initialize removes it.
                m_objLockCleanup = new object();
                // From here on ManageServer can call UpdateClientID at any time to replace the
                // user details; CleanUp unsubscribes it.
                m_objManageServer.SubscribeNotifyClientIDCB(this.UpdateClientID);

                m_objCUser = new CUserDetails();

                // The logger manager is shared, not owned. CleanUp only drops the reference, and
                // ServerRoutingChange uses it to switch server routing for a log category.
                m_objLoggerManager = SybenexLoggerManager.GetInstance;
                if (null == m_objLoggerManager)
                {
                    Trace.WriteLine("SybenexRuntime:SybenexSession:Initialize:Getting instance of LoggerManager failed");
                    return (TRESULT.TR_FAIL);
                }

                // A fresh logger per session, named after this class, so log lines carry
                // "SybenexSession" as their source.
                m_objLogger = null;
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                Log("Initialize", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

                //Initialising all references
                m_objEventManager = null;
                m_objStatus = null;
                m_objLog = null;
                m_objMessage = null;
                m_objXMLSerializer = new SybenexXmlSerializeHelper();
                m_objSessionConnectInfo = new SessionConnectInfo();
                m_objControllerConnectInfo = new ControllerConnectInfo();
                m_objServerConnectInfo = new ServerConnectInfo();

                Hashtable coreInterfaceTable;
                // The TryGetSection results are not checked. A key missing from a Hashtable
                // indexes to null, so ToString below throws, and the outer catch returns
                // TR_FILE_PATH_NOT_FOUND.
                SybenexAppSettings.TryGetSection("CoreInterfaceSettings", out coreInterfaceTable);

                Hashtable hProductVersionTable;
                SybenexAppSettings.TryGetSection("ProductVersion", out hProductVersionTable);

                Hashtable controllerHash;
                SybenexAppSettings.TryGetSection("ControllerReconnectParameters", out controllerHash);

                m_strSchemaPath = coreInterfaceTable["SybenexInterfaceXsd"].ToString();
                m_strKeyCodesXMLPath = coreInterfaceTable["KeyCodesXml"].ToString();
                // The product version's Default entry is sent to the server as the client version.
                m_objManageServer.ClientVersion = hProductVersionTable["Default"].ToString();

                try
                {
                    // An unboxing cast succeeds only if the setting is stored as a boxed Int32; a
                    // string "30000" throws InvalidCastException. The error is traced and the
                    // default is kept, but if only the second cast fails, the first value has
                    // already been applied.
                    m_iServerDataFetchTimeout = (Int32)coreInterfaceTable["ServerDataFetchTimeout"];
                    m_iServerDataSaveTimeout = (Int32)coreInterfaceTable["ServerDataSaveTimeout"];
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(DateTime.Now + " : SybenexEventMgmt :Exception in Initialize()   " + exception.Message);
                }

                // Convert.ToInt32 accepts strings and maps a missing key, which indexes to null,
                // to 0. So unlike the casts above, an absent PingInterval sets 0 rather than
                // throwing.
                m_objManageServer.PingInterval = Convert.ToInt32(coreInterfaceTable["PingInterval"]);
                m_objManageServer.ReconnectCount = Convert.ToInt32(coreInterfaceTable["ReconnectCount"]);
                m_objManageServer.ReconnectInterval = Convert.ToInt32(coreInterfaceTable["ReconnectInterval"]);

                try
                {
                    // These have no defaults. If one cast fails, it and the later ones stay at
                    // their previous values, which is 0 on a fresh object.
                    m_iControllerReconnectCount = (Int32)controllerHash["ReconnectCount"];
                    m_iControllerReconnectInterval = (Int32)controllerHash["ReconnectInterval"];
                    m_iControllerSleepInterval = (Int32)controllerHash["SleepInterval"];
                    m_iControllerConnectionTimeoutInterval = (Int32)controllerHash["ConnectionTimeoutPeriod"];
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(DateTime.Now + " : SybenexEventMgmt :Exception in Initialize()   " + exception.Message);
                }

                if ((null == m_strSchemaPath) || (null == m_strKeyCodesXMLPath))
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "File path load failed");
                    return (TRESULT.TR_FILE_PATH_NOT_FOUND);
                }

                // The handler is built and loaded with the same schema path; Connect validates
                // every connect XML against it.
                m_objXMLHandler = new XMLHandler(XML_TYPE.SCHEMA, XML_PARSINGTYPE.DYNAMIC, GetSchemaPath());

                eResult = m_objXMLHandler.LoadSchema(GetSchemaPath());
                if (TRESULT.TR_OK != eResult)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "XML Schema load failed");
                    return (eResult);
                }

                //Initialising members
                m_strClientID = null;
                m_strClientName = null;
                m_strMonitorName = null;
                m_strPinNumber = null;
                m_strUserClass = null;
                // Logged-out state: no client, user 0, monitor and instance -1. A repeated
                // Initialize therefore also forgets an earlier login's details.
                m_iUserID = 0;
                m_sInstanceNumber = -1;
                m_sMonitorNumber = -1;
                mWorkstationID = 0;
                m_iLanguageID = 1033;
                mVideoOutputID = 0;

                return (TRESULT.TR_OK);
            }
            catch (Exception exception)
            {
                // Any exception here, including a missing settings key, is reported as
                // TR_FILE_PATH_NOT_FOUND.
                Log("Initialize", SYBENEX_LOG_TYPE.EXCEPTION, "Initialisation of SybenexSession failed :: " + exception.Message);
                return (TRESULT.TR_FILE_PATH_NOT_FOUND);
            }
        }

        /// <summary>
        /// Each sub-service is cleaned up and nulled under the lock. The order is event manager,
        /// status, log, message, control, configure, system, license receiver, then the logger.
        /// ManageServer is only unsubscribed and dropped, not cleaned up, because the instance can
        /// be the one held in the runtime data collection.
        /// </summary>
        public TRESULT CleanUp()
        {
            try
            {
                lock(m_objLockCleanup)
                {
                    // Logged through the session logger, which is still alive at this point.
                    Log("CleanUp", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

                    if (null != m_objEventManager)
                    {
                        m_objEventManager.CleanUp();
                        m_objEventManager = null;
                    }
                    if (null != m_objStatus)
                    {
                        m_objStatus.CleanUp();
                        m_objStatus = null;
                    }
                    if (null != m_objLog)
                    {
                        m_objLog.CleanUp();
                        m_objLog = null;
                    }
                    if (null != m_objMessage)
                    {
                        m_objMessage.CleanUp();
                        m_objMessage = null;
                    }
                    if (null != m_objControl)
                    {
                        m_objControl.CleanUp();
                        m_objControl = null;
                    }
                    if (null != m_objConfigure)
                    {
                        m_objConfigure.CleanUp();
                        m_objConfigure = null;
                    }
                    if (null != m_objSystem)
                    {
                        m_objSystem.CleanUp();
                        m_objSystem = null;
                    }
                    if (null != m_ISybenexLicenseReceiver)
                    {
                        m_ISybenexLicenseReceiver.CleanUp();
                        m_ISybenexLicenseReceiver = null;
                    }
                    if (null != m_objLogger)
                    {
                        // After this, Log finds no logger and falls back to Trace output.
                        m_objLogger.Cleanup();
                        m_objLogger = null;
                    }
                    if(null!=m_objManageServer)
                    {
                        // Stops ManageServer from calling UpdateClientID on this torn-down
                        // session.
                        m_objManageServer.UnSubscribeNotifyClientIDCB(this.UpdateClientID);
                        m_objManageServer = null;
                    }
                    m_objXMLSerializer = null;
                    m_objSessionConnectInfo = null;
                    m_objControllerConnectInfo = null;
                    m_objServerConnectInfo = null;
                    m_objXMLHandler = null;
                    m_objLoggerManager = null;
                    // Nulled inside the lock it guards; only the next CleanUp is affected, as
                    // described on the field.
                    m_objLockCleanup = null;
                    
                    m_objCUser = null;
                    //Initialising members
                    m_strClientID = null;
                    m_strPinNumber = null;
                    m_strUserClass = null;
                    m_iUserID = 0;

                    m_objXML = null;
                    m_strClientName = null;
                    m_strMonitorName = null;

                    // Same defaults that Initialize sets, so a cleaned-up session reads like a
                    // fresh one.
                    m_iLanguageID = 1033;
                    m_sInstanceNumber = -1;
                    m_sMonitorNumber = -1;
                    mWorkstationID = 0;
                    mVideoOutputID = 0;

                    mRuntimeDataCollection = null;
                }

                return (TRESULT.TR_OK);
            }
            catch (Exception exception)
            {
                // Trace is used directly because the logger may already be gone.
                Trace.WriteLine("SybenexSession:CleanUp:" + exception.Message);
                return (TRESULT.TR_FAIL);
            }
        }

        private string GetSchemaPath()
        {
            return m_strSchemaPath;
        }

        /// <summary>
        /// Validates the connect XML, deserializes it, logs in and copies the user details. The
        /// result is the login result, or the subscription result if the routing callback can't be
        /// subscribed. Invalid XML gives TR_INVALID_XML and an exception gives
        /// TR_CONNECTION_FAILED.
        /// </summary>
        public TRESULT Connect(string strXML)
        {
            Log("Connect", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

            // Cleared first, so XML that fails validation or throws leaves no controller info from
            // an earlier Connect for GetObject to use.
            m_objControllerConnectInfo = null;

            try
            {
                if (TRESULT.TR_OK == m_objXMLHandler.ValidateXML(strXML))
                {
                    m_objSessionConnectInfo = (SessionConnectInfo)
                        SybenexXmlSerializeHelper.DeserializeXmlString(strXML, typeof(SessionConnectInfo));

                    m_objControllerConnectInfo= m_objSessionConnectInfo.ControllerConnectInfo;

                    m_objServerConnectInfo = m_objSessionConnectInfo.ServerConnectInfo;

                    // Both parts are required; either one missing from the XML stops the login.
                    if ((null == m_objServerConnectInfo) || (null == m_objControllerConnectInfo))
                    {
                        Log("Connect", SYBENEX_LOG_TYPE.ERROR, "XML deserialization failed");
                        return TRESULT.TR_OPERATION_FAIL;
                    }

                    // Sends the current client ID, which is null after Initialize, and overwrites
                    // m_objCUser with the details the server returns.
                    TRESULT eResult = m_objManageServer.Login(m_objServerConnectInfo, m_strClientID, out m_objCUser);

                    switch (eResult)
                    {
                        case TRESULT.TR_OK:
                        // An already logged-in client is handled like a new login, and its details
                        // are copied the same way.
                        case TRESULT.TR_ALREADY_LOGGED_IN:
                            if (m_objCUser != null)
                            {
                                // Goes through the ClientID property so that existing sub-services
                                // pick up the new ID.
                                ClientID = m_objCUser.sClientId;
                                m_iUserID = m_objCUser.iUserID;
                                m_strUserClass = m_objCUser.sUserClass;
                                m_strPinNumber = m_objCUser.sPinNumber;
                                // The client name comes from the connect XML, not from the user
                                // details.
                                m_strClientName = m_objServerConnectInfo.UserName;
                                m_sMonitorNumber = m_objCUser.shMonitorNumber;
                                m_strMonitorName = m_objCUser.strMonitorName;
                                // The instance number also comes from the connect XML.
                                m_sInstanceNumber = m_objServerConnectInfo.InstanceNumber;
                                m_strServerVersion = m_objCUser.strServerVersion;
                                m_iLanguageID = m_objCUser.iLanguageID;
                                mWorkstationID = m_objCUser.WorkstationID;
                                mVideoOutputID = m_objCUser.VideoOutputID;

                                // Subscribing for ServerRoutingChange CB
                                TRESULT eTRResult = m_objManageServer.SubscribeServerRoutingChangeCB(m_strClientID, this.ServerRoutingChange);
                                // A failed subscription replaces the successful login result with
                                // the subscription's own code, although the user fields above are
                                // already filled.
                                if (TRESULT.TR_OK != eTRResult)
                                {
                                    eResult = eTRResult;
                                    Log("Connect", SYBENEX_LOG_TYPE.ERROR, "Subscription to SybenexServerRoutingChange callback failed");
                                }
                            }
                            break;
                        default:
                            // On any other login result only the server version is copied from the
                            // returned details.
                            m_strServerVersion = m_objCUser.strServerVersion;
                            Log("Connect", SYBENEX_LOG_TYPE.ERROR, "Connection failed");
                            break;
                    }

                    return eResult;
                }
                else
                {
                    Log("Connect", SYBENEX_LOG_TYPE.ERROR, "XML validation failed");   
                    return (TRESULT.TR_INVALID_XML);
                }
            }
            catch (Exception exception)
            {
                Log("Connect", SYBENEX_LOG_TYPE.EXCEPTION, "Connection failed :: " + exception.Message);
            }

            return (TRESULT.TR_CONNECTION_FAILED);
        }

        /// <summary>
        /// Logs off with the current client ID. The user details and client name are dropped
        /// whether or not LogOff succeeds, while the ID, user ID and monitor fields keep their
        /// values. After this, GetUserPrivileges and GetLayoutSmartpartInfo return
        /// TR_POINTER_IS_NULL. If LogOff throws, the details are kept and TR_SERVICE_NOT_AVAILABLE
        /// is returned.
        /// </summary>
        public TRESULT Disconnect()
        {
            Log("Disconnect", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

            try
            {
                TRESULT eResult = m_objManageServer.LogOff(m_strClientID);
                if (TRESULT.TR_OK != eResult)
                {
                    m_objCUser = null;
                    m_strClientName = null;
                    Log("Disconnect", SYBENEX_LOG_TYPE.ERROR, "Disconnect failed");
                    return (eResult);
                }

                m_objCUser = null;
                m_strClientName = null;
                return (TRESULT.TR_OK);
            }
            catch (Exception exception)
            {
                Log("Disconnect", SYBENEX_LOG_TYPE.EXCEPTION, "Disconnect failed :: " + exception.Message);
            }

            return (TRESULT.TR_SERVICE_NOT_AVAILABLE);
        }

        /// <summary>
        /// Explicit ISybenexSession members, reachable only through that interface; each returns
        /// what the last login or client ID update stored.
        /// </summary>
        string ISybenexSession.MonitorName
        {
            get
            {
                return (m_strMonitorName);
            }
        }

        short ISybenexSession.MonitorNumber
        {
            get
            {
                return (m_sMonitorNumber);
            }
        }

        int ISybenexSession.UserID
        {
            get
            {
                return (m_iUserID);
            }
        }

        string ISybenexSession.UserClass
        {
            get
            {
                return (m_strUserClass);
            }
        }

        string ISybenexSession.PinNumber
        {
            get
            {
                return (m_strPinNumber);
            }
        }

        string ISybenexSession.ServerVersion
        {
            get
            {
                return (m_strServerVersion);
            }
        }

        int ISybenexSession.LanguageID
        {
            get
            {
                return (m_iLanguageID);
            }
        }

        /// <summary>
        /// Replacing the collection affects only sub-services built afterwards, since existing ones
        /// were initialized with the earlier one.
        /// </summary>
        public IEnumRuntimeData RuntimeDataCollection
        {
            get
            {
                return mRuntimeDataCollection;
            }
            set
            {
                mRuntimeDataCollection = value;
            }
        }

        /// <summary>
        /// Returns the privilege dataset from the last login's user details. With no user details,
        /// or on an exception, dsUserPrivilege stays null and TR_POINTER_IS_NULL is returned.
        /// </summary>
        public TRESULT GetUserPrivileges(out DataSet dsUserPrivilege)
        {
            string methodName = "GetUserPrivileges";
            string errorMsg = "CUser object is Null";
            dsUserPrivilege = null;
            try
            {
                Log(methodName, SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

                if (null != m_objCUser)
                {
                    dsUserPrivilege = m_objCUser.dsUserPrivileges;
                    return (TRESULT.TR_OK);
                }

                Log(methodName, SYBENEX_LOG_TYPE.WARNING, errorMsg);
                
            }
            catch (Exception exception)
            {
                Log(methodName, SYBENEX_LOG_TYPE.EXCEPTION, exception.Message);   
            }

            return (TRESULT.TR_POINTER_IS_NULL);
        }

        /// <summary>
        /// Works like GetUserPrivileges but returns the layout and smartpart datasets together;
        /// both are null unless the result is TR_OK.
        /// </summary>
        public TRESULT GetLayoutSmartpartInfo(out DataSet dsLayoutInfo, out DataSet dsSmartpartInfo)
       {
            string methodName = "GetLayoutSmartpartInfo";
            string errorMsg = "CUser object is Null";
            dsLayoutInfo = null;
            dsSmartpartInfo = null;
            try
            {
                Log(methodName, SYBENEX_LOG_TYPE.DEFAULT, "ENTER");

                if (null != m_objCUser)
                {
                    dsLayoutInfo = m_objCUser.dsLayoutInfo;
                    dsSmartpartInfo = m_objCUser.dsSmartPartInfo;
                    return (TRESULT.TR_OK);
                }

                Log(methodName, SYBENEX_LOG_TYPE.WARNING, errorMsg);
                
            }
            catch (Exception exception)
            {
                Log(methodName, SYBENEX_LOG_TYPE.EXCEPTION, exception.Message);   
            }

            return (TRESULT.TR_POINTER_IS_NULL);
        }

        /// <summary>
        /// Each type is built on its first request and reused after that, so later calls return the
        /// cached object whatever the session state. The client name it receives is the one current
        /// when it was built; only the client ID is updated later, through the ClientID setter. For
        /// example, STATUS requested before and after Connect returns the same object, built with a
        /// null name. Unknown types give TR_INVALID_ARGUMENT.
        /// </summary>
        public TRESULT GetObject(SESSION_TYPE eSessionType, out object objData)
        {
            TRESULT eResult;
            objData = null;

            try
            {
                Log("GetObject", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");
                switch (eSessionType)
                {
                    case SESSION_TYPE.CONTROL:
                        // Needs a logged-on user, because the key code and parameter maps come
                        // from the user details; with none the call fails inside the catch,
                        // which drops the control again.
                        if (null == m_objControl)
                        {
                            m_objControl = new SybenexControl();
                            // The only sub-service that gets the controller connect info, the key
                            // codes path, the user's key code and parameter maps and the reconnect
                            // settings.
                            eResult = m_objControl.Initialize(m_strClientID, m_strClientName, 
                                    m_objControllerConnectInfo, m_strKeyCodesXMLPath,
                                    m_objCUser.dsOperationKeycodeMap, m_objCUser.dsVariableParamMap,
                                    m_iControllerReconnectCount, m_iControllerReconnectInterval,
                                    m_iControllerSleepInterval, m_iControllerConnectionTimeoutInterval);
                            // A sub-service that fails to initialize is cleaned up and dropped,
                            // so the next request tries again.
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objControl.CleanUp();
                                m_objControl = null;
                                return (eResult);
                            }
                        }

                        objData = m_objControl;
                        break;
                    case SESSION_TYPE.EVENT_MANAGER:
                        if (null == m_objEventManager)
                        {
                            m_objEventManager = new SybenexEventManager();
                            // Passed by ref, so if the sub-service assigns a new collection, this
                            // session's field changes as well.
                            eResult = m_objEventManager.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objEventManager.CleanUp();
                                m_objEventManager = null;
                                return (eResult);
                            }
                        }

                        objData = m_objEventManager;
                        break;
                    case SESSION_TYPE.STATUS:
                        if (null == m_objStatus)
                        {
                            m_objStatus = new SybenexStatus();
                            eResult = m_objStatus.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objStatus.CleanUp();
                                m_objStatus = null;
                                return (eResult);
                            }
                        }

                        objData = m_objStatus;
                        break;                        
                    case SESSION_TYPE.CONFIGURE:
                        if (null == m_objConfigure)
                        {
                            m_objConfigure = new SybenexConfigure();
                            // The configure service alone receives the user ID and the server
                            // fetch and save timeouts.
                            eResult = m_objConfigure.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_iUserID, m_strSchemaPath,
                                m_iServerDataFetchTimeout, m_iServerDataSaveTimeout);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objConfigure.CleanUp();
                                m_objConfigure = null;
                                return (eResult);
                            }
                        }

                        objData = m_objConfigure;
                        break;
                    case SESSION_TYPE.LOG:
                        if (null == m_objLog)
                        {
                            m_objLog = new SybenexLog();
                            eResult = m_objLog.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objLog.CleanUp();
                                m_objLog = null;
                                return (eResult);
                            }
                        }

                        objData = m_objLog;
                        break;
                    case SESSION_TYPE.MESSAGE:
                        if (null == m_objMessage)
                        {
                            m_objMessage = new SybenexMessage();
                            eResult = m_objMessage.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objMessage.CleanUp();
                                m_objMessage = null;
                                return (eResult);
                            }
                        }

                        objData = m_objMessage;
                        break;
                    case SESSION_TYPE.SYSTEM:
                        if (null == m_objSystem)
                        {
                            m_objSystem = new SybenexSystem();
                            eResult = m_objSystem.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            if (TRESULT.TR_OK != eResult)
                            {
                                m_objSystem.CleanUp();
                                m_objSystem = null;
                                return (eResult);
                            }
                        }

                        objData = m_objSystem;
                        break;
                    case SESSION_TYPE.LICENSE_RECEIVER:
                        if (null == m_ISybenexLicenseReceiver)
                        {
                            // Built as the concrete class and stored through the interface.
                            m_ISybenexLicenseReceiver = new SybenexLicenseReceiver();
                            eResult = m_ISybenexLicenseReceiver.Initialize(ref mRuntimeDataCollection, m_strClientID, m_strClientName, m_strSchemaPath);
                            
                            if (TRESULT.TR_OK != eResult)
                            {
                                // CleanUp is called through the concrete type; the original error
                                // code is returned.
                                SybenexLicenseReceiver objSybenexLicenseReceiver = (SybenexLicenseReceiver)m_ISybenexLicenseReceiver;
                                objSybenexLicenseReceiver.CleanUp();
                                m_ISybenexLicenseReceiver = null;
                                
                                return (eResult);
                            }
                        }

                        objData = m_ISybenexLicenseReceiver;
                        break;
                    default:
                        Log("GetObject", SYBENEX_LOG_TYPE.ERROR, "Invalid type argument");
                        return (TRESULT.TR_INVALID_ARGUMENT);
                }
            }
            catch (Exception exception)
            {
                // Making the control throws when no user is logged on: the control just made is
                // dropped, so a request after logon makes it anew.
                Log("GetObject", SYBENEX_LOG_TYPE.EXCEPTION, exception.Message);
                if (SESSION_TYPE.CONTROL == eSessionType)
                {
                    m_objControl = null;
                }
                return (TRESULT.TR_FAIL);
            }
            
            // Reached only by a case that has set objData, whether newly built or cached.
            return (TRESULT.TR_OK);
        }

        /// <summary>
        /// Routing-change callback subscribed in Connect. Casting an int to the enum accepts any
        /// value, so an unknown category ID is passed to the logger manager as it is. Exceptions
        /// are logged and swallowed so that the notifier is not affected.
        /// </summary>
        public void ServerRoutingChange(object sender, int nCategoryId, bool bEnable)
        {
            try
            {
                Log("ServerRoutingChange", SYBENEX_LOG_TYPE.DEFAULT, "ENTER");
                m_objLoggerManager.ChangeServerRouteOption((SYBENEX_LOG_TYPE)nCategoryId, bEnable);
            }
            catch (Exception exception)
            {
                Log("ServerRoutingChange", SYBENEX_LOG_TYPE.EXCEPTION, exception.Message);
            }
        }

        /// <summary>
        /// An exception is logged and reported as TR_FAIL.
        /// </summary>
        public TRESULT SubscribeForServerStatusCallback(OnSybenexServerStatusCallbackHandler dlgStatusCbHandler)
        {
            try
            {
                return m_objManageServer.SubscribeServerStatusCB(dlgStatusCbHandler);
            }
            catch (Exception exception)
            {
                Log("SubscribeForServerStatusCallback", SYBENEX_LOG_TYPE.EXCEPTION, exception.Message);
            }
            return (TRESULT.TR_FAIL);
        }

        /// <summary>
        /// Unlike the subscribe method, this has no catch, so an exception from ManageServer
        /// reaches the caller.
        /// </summary>
        public TRESULT UnSubscribeForServerStatusCallback(OnSybenexServerStatusCallbackHandler dlgStatusCbHandler)
        {
            return m_objManageServer.UnSubscribeServerStatusCB(dlgStatusCbHandler);
        }

        /// <summary>
        /// ManageServer calls this when the server reports new user details; a null argument is
        /// ignored. It copies the same fields as Connect except the language ID. The user name and
        /// instance number come from the connect info of the last Connect.
        /// </summary>
        private void UpdateClientID(CUserDetails objCUser)
        {
            if (null != objCUser)
            {
                m_objCUser = objCUser;
                // Through the property again, so existing sub-services receive the new ID.
                ClientID = m_objCUser.sClientId;
                m_iUserID = m_objCUser.iUserID;
                m_strUserClass = m_objCUser.sUserClass;
                m_strPinNumber = m_objCUser.sPinNumber;
                m_strClientName = m_objServerConnectInfo.UserName;
                m_sMonitorNumber = m_objCUser.shMonitorNumber;
                m_strMonitorName = m_objCUser.strMonitorName;
                m_sInstanceNumber = m_objServerConnectInfo.InstanceNumber;
                m_strServerVersion = m_objCUser.strServerVersion;
                mWorkstationID = m_objCUser.WorkstationID;
                mVideoOutputID = m_objCUser.VideoOutputID;
            }
        }

        /// <summary>
        /// Writes to the session logger when there is one, otherwise to Trace. For example,
        /// "Connect", ERROR and "Connection failed" trace as "SybenexSession : Connect :
        /// ERRORConnection failed". Exceptions are traced and swallowed, so logging never fails its
        /// caller.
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
                    Trace.WriteLine("SybenexSession : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("SybenexSession : Log : " + exception.Message);
            }
        }
    }
}
