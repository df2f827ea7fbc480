using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Sybenex.Runtime.Types
{
    /// <summary>
    /// The sub-services of a session. The GetObject keys are distinct, and so are the routing
    /// keys that sub-services subscribe under; each routing key is the value of its GetObject key.
    /// </summary>
    public enum SESSION_TYPE
    {
        NONE = 0,
        CONTROL = 1,
        EVENT_MANAGER = 2,
        DataSession = EVENT_MANAGER,
        STATUS = 3,
        STATUS_SERVICE = STATUS,
        CONFIGURE = 4,
        ENUM_SESSION_TYPE_CONFIGURATION = CONFIGURE,
        LOG = 5,
        MESSAGE = 6,
        SESSION_TYPE_SYBENEX = MESSAGE,
        SYSTEM = 7,
        DISTRIBUTION = SYSTEM,
        LICENSE_RECEIVER = 8,
        SESSION_TYPE_LICENSE_MANAGER = LICENSE_RECEIVER
    }

    /// <summary>
    /// The operation a request asks for, echoed in its response.
    /// </summary>
    public enum FUNCTION_TYPE
    {
        NONE = 0,
        LOG_LEVEL_SETTING,
        SERVER_EVENT_RAISE_STATUS_CONNECTING,
        SERVER_EVENT_RAISE_STATUS_INVALID_AUTHENTICATION,
        SERVER_EVENT_RAISE_STATUS_DATABASE_ERROR,
        GET_STATUS_ASYNC,
        GET_STATUS_FROM_DEVICE_ASYNC,
        GET_SYSTEM_STATUS_ASYNC,
        SET_STATUS_ASYNC,
        RELOAD_ASYNC,
        CONTROLLER_WARM_BOOT,
        CONTROLLER_COLD_BOOT,
        STATUS_CALLBACK,
        FilterEvent,
        ResetFilter,
        RaiseExternalEvent,
        GetLiveAlarms,
        SubscribeLiveAlarms,
        UnsubscribeLiveAlarms,
        GetEventHistory,
        ActionOnEvent,
        GetAlarmThreshold,
        SetAlarmThreshold,
        ENUM_FUNCTION_TYPE_DATA,
        ENUM_FUNCTION_TYPE_GETCHANNELSD7G,
        ENUM_FUNCTION_TYPE_IMPORT,
        ENUM_FUNCTION_TYPE_SEARCH,
        ENUM_FUNCTION_TYPE_CLIPSARCHIVE,
        FUNCTION_TYPE_SENDOPERATORMESSAGE,
        FUNCTION_TYPE_FETCHLOGMESSAGES,
        FUNCTION_TYPE_SUBSCRIBELOGMESSAGES,
        FUNCTION_TYPE_UNSUBSCRIBELOGMESSAGES,
        FUNCTION_TYPE_INSTALLED_LICENSE,
        FUNCTION_TYPE_GET_LANGUAGE_STRINGS,
        FUNCTION_TYPE_SET_SITE_KEY,
        FUNCTION_TYPE_GET_SERVER_INFO,
        FUNCTION_TYPE_TERMINATE_LICENSE,
        FUNCTION_TYPE_GET_SITE_CODE,
        FilterLog,
        GetConnectedUsers,
        SetClientsLogLevel,
        GetLogData,
        SendLogData,
        SendAuditLogData,
        GET_STATIC_DATA,
        GET_DEVICE_LIST,
        GET_STATUS_LIST,
        GET_EVENT_LIST,
        GET_DEVICE_PROCEDURE_LIST,
        SYSTEM_COLD_BOOT,
        SYSTEM_WARM_BOOT,
        CONFIG_ADD,
        CONFIG_UPDATE,
        CONFIG_DELETE,
        CONFIG_QUERY,
        CONFIG_LOCK,
        CONFIG_UNLOCK,
        CONFIG_GET_LOCK_STATUS,
        CONFIG_START,
        CONFIG_STOP,
        CONFIG_REGISTER,
        CONFIG_UNREGISTER
    }

    /// <summary>
    /// How a sub-service runs its subscribers: in turn on the delivering thread, or each on
    /// the thread pool.
    /// </summary>
    public enum SERVICE_CALLBACK_TYPE
    {
        SERVICE_CALLBACK_TYPE_SYNC = 0,
        SERVICECB_SYNC = SERVICE_CALLBACK_TYPE_SYNC,
        SYNCHRONOUS = SERVICE_CALLBACK_TYPE_SYNC,
        Sync = SERVICE_CALLBACK_TYPE_SYNC,
        ENUM_SERVICE_CALLBACK_ASYNCHRONOUS = 1
    }

    /// <summary>
    /// State of the link to the product server, and of the link to the video matrix controller.
    /// </summary>
    public enum SYBENEX_SERVER_STATUS
    {
        NONE = 0,
        CONNECTING,
        CONNECTED,
        RECONNECTING,
        DISCONNECTED,
        SERVER_CONNECTING,
        DISCONNECTED_AUTHENTICATION_FAILED,
        DISCONNECTED_INVALID_AUTHENTICATION,
        DISCONNECTED_DATABASE_ERROR,
        SYBENEX_SERVER_STATUS_NOT_CONNECTED,
        SYBENEX_SERVER_STATUS_INVALID,
        SYBENEX_SERVER_STATUS_CONNECTED,
        SYBENEX_SERVER_STATUS_NOT_READY
    }

    /// <summary>
    /// A sub-service that the session's server link delivers responses to.
    /// </summary>
    public interface IServiceCallBack
    {
        SERVICE_CALLBACK_TYPE ServiceType { get; set; }
    }

    /// <summary>
    /// An object the front end shares between the parts it loads, under its DataType name.
    /// </summary>
    public interface IRuntimeData
    {
        string DataType { get; }
        TRESULT GetReady();
        void Finish();
    }

    /// <summary>
    /// The shared objects of a front end, by name.
    /// </summary>
    public interface IEnumRuntimeData
    {
        /// <summary>
        /// TR_OK and the object, or TR_FALSE when no object has that name.
        /// </summary>
        TRESULT GetData(string strDataType, ref IRuntimeData objData);
        TRESULT AddData(string strDataType, IRuntimeData objData);
    }

    /// <summary>
    /// The front end's collection of shared objects: a thread-safe name to object map.
    /// </summary>
    public class RuntimeDataCollection : IEnumRuntimeData
    {
        private readonly Dictionary<string, IRuntimeData> m_dictData = new Dictionary<string, IRuntimeData>();

        public TRESULT GetData(string strDataType, ref IRuntimeData objData)
        {
            lock (m_dictData)
            {
                return m_dictData.TryGetValue(strDataType, out objData) ? TRESULT.TR_OK : TRESULT.TR_FALSE;
            }
        }

        /// <summary>
        /// Adds or replaces the object of that name.
        /// </summary>
        public TRESULT AddData(string strDataType, IRuntimeData objData)
        {
            lock (m_dictData)
            {
                m_dictData[strDataType] = objData;
            }
            return TRESULT.TR_OK;
        }
    }

    /// <summary>
    /// Where and as whom to log on to the product server.
    /// </summary>
    [Serializable]
    public class ServerConnectInfo
    {
        public string IPAddress;
        public int PortNumber;
        public string DomainName;
        public string UserName;
        public string Password;
        public string WorkstationName;
        public bool IsWindowsAuthentication;
        public short InstanceNumber;
        public string LanguageName;
        public int ProductID;
        public int SubsystemID;
    }

    /// <summary>
    /// Where the video matrix controller listens.
    /// </summary>
    [Serializable]
    public class ControllerConnectInfo
    {
        public string IPAddress;
        public int PortNumber;
    }

    /// <summary>
    /// The connect XML of SybenexSession.Connect.
    /// </summary>
    [Serializable]
    public class SessionConnectInfo
    {
        public ServerConnectInfo ServerConnectInfo;
        public ControllerConnectInfo ControllerConnectInfo;
    }

    /// <summary>
    /// A logon request.
    /// </summary>
    [DataContract]
    public class SessionData
    {
        [DataMember] public string DomainName;
        [DataMember] public string UserName;
        [DataMember] public string Password;
        [DataMember] public string WorkstationName;
        [DataMember] public bool IsWindowsAuthentication;
        [DataMember] public short InstanceNumber;
        [DataMember] public int OperatorNumber;
        [DataMember] public string LanguageName;
        [DataMember] public string ClientVersion;
        [DataMember] public int ProductID;
        [DataMember] public int SubsystemID;
    }

    /// <summary>
    /// The logged-on user, as the server returns it.
    /// </summary>
    [DataContract]
    public class CUserDetails
    {
        [DataMember] public TRESULT Result = TRESULT.TR_E_LOGON_FAILED;
        [DataMember] public string sClientId;
        [DataMember] public int iUserID;
        [DataMember] public string sUserClass;
        [DataMember] public string sPinNumber;
        [DataMember] public string strMonitorName;
        [DataMember] public short shMonitorNumber;
        [DataMember] public string strServerVersion;
        [DataMember] public int iLanguageID;
        [DataMember] public int WorkstationID;
        [DataMember] public int VideoOutputID;
        [DataMember] public DataSet dsUserPrivileges;
        [DataMember] public DataSet dsLayoutInfo;
        [DataMember] public DataSet dsSmartPartInfo;
        [DataMember] public DataSet dsOperationKeycodeMap;
        [DataMember] public DataSet dsVariableParamMap;
    }

    /// <summary>
    /// Rows to update and rows to delete carried beside a request or response.
    /// </summary>
    [DataContract]
    public class DataSets
    {
        [DataMember] public DataSet UpdatedDataSet;
        [DataMember] public DataSet DeletedDataSet;
    }

    /// <summary>
    /// A request to the server.
    /// </summary>
    [DataContract]
    public class RequestData
    {
        [DataMember] public string ClientID;
        [DataMember] public SESSION_TYPE ServiceID;
        [DataMember] public FUNCTION_TYPE OperationName;
        [DataMember] public long RequestID;
        [DataMember] public long InstanceID;
        [DataMember] public string Data;
        [DataMember] public DataSets DataSets;

        public RequestData()
        {
            DataSets = new DataSets();
        }
    }

    /// <summary>
    /// A response or a push from the server; it echoes the request's client, service,
    /// operation, request and instance ids.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Sybenex.Common.Types.StatusUpdateDataSet))]
    public class ResponseData
    {
        [DataMember] public string ClientId;
        [DataMember] public string SourceClientID;
        [DataMember] public SESSION_TYPE ServiceType;
        [DataMember] public FUNCTION_TYPE OperationName;
        [DataMember] public long RequestId;
        [DataMember] public long InstanceId;
        [DataMember] public TRESULT Result;
        [DataMember] public string ExceptionMessage;
        [DataMember] public string Data;
        [DataMember] public DataSet DataSet;
        [DataMember] public DataSets DataSets = new DataSets();
    }

    /// <summary>
    /// The server's request to turn a log category's server routing on or off for a client.
    /// </summary>
    [Serializable]
    public class SetLogLevel
    {
        public string strClientId;
        public string strModuleName;
        public int nCategoryId;
        public bool bEnable;
    }
}
