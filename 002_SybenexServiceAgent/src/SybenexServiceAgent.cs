using System;
using System.Reflection;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Diagnostics;
//Sybenex Solution Wide Namespace Inclusions
using Sybenex.Utilities;
using Sybenex.Runtime.Types;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Common.Types;
using Sybenex.FoundationServiceAgent;
using System.ServiceModel;
using Sybenex.ServiceAgent.Types;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// COM-visible result object for event callbacks. AutoDual builds the class interface from the
    /// public members in declaration order, so reordering, inserting or removing properties changes
    /// the dual interface that COM clients have bound to. The fixed Guid must stay the same for the
    /// same reason.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("C80573D2-A08D-44a6-B839-ADC136FF5BB3")]
    public class SybenexEventData
    {
        /// <summary>
        /// Identifier used by the Event Source (Gateway) to send response.
        /// </summary>
        private String m_strClientID;
        /// <summary>
        /// Identifier of the Event Source that registered this event.
        /// </summary>
        private String m_strSourceClientID;
        /// <summary>
        /// Indicates the Success or Failure status of the particular COM api management module call.
        /// </summary>	
        private TRESULT m_TRResult;
        /// <summary>
        /// In case the Result is Failure, the error description is provided.
        /// </summary>
        private String m_strExceptionMessage;
        /// <summary>
        /// Id which uniquely identifies each interaction.
        /// </summary>
        private Int64 m_lRequestID;
        /// <summary>
        /// Identifies whether the calling session type(Connection, Session, Request or Unknown).
        /// </summary>
        private SESSION_TYPE m_lServiceType;
        /// <summary>
        /// Identifies the API Id.
        /// </summary>
        private FUNCTION_TYPE m_enumFunctionType;
        /// <summary>
        /// Starts as null and stays null until a caller assigns a DataSet.
        /// </summary>
        private System.Data.DataSet m_strDataset;
        /// <summary>
        /// Specifies the Event Response Data - Event Id, Device Id, Time Stamp, Event Parameters.
        /// </summary>
        private Sybenex.Common.Types.EventData[] m_EventData;

        /// <summary>
        /// Every property in these data classes is a plain get/set with no validation, so null or
        /// out-of-range values pass through unchanged.
        /// </summary>
        public String ClientID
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

        public String SourceClientID
        {
            get
            {
                return m_strSourceClientID;
            }
            set
            {
                m_strSourceClientID = value;
            }
        }
        public TRESULT Result
        {
            get
            {
                return m_TRResult;
            }
            set
            {
                m_TRResult = value;
            }
        }
        public String ExceptionMessage
        {
            get
            {
                return m_strExceptionMessage;
            }
            set
            {
                m_strExceptionMessage = value;
            }
        }
        public Int64 RequestId
        {
            get
            {
                return m_lRequestID;
            }
            set
            {
                m_lRequestID = value;
            }
        }
        public SESSION_TYPE ServiceType
        {
            get
            {
                return m_lServiceType;
            }
            set
            {
                m_lServiceType = value;
            }
        }
        public FUNCTION_TYPE FunctionType
        {
            get
            {
                return m_enumFunctionType;
            }
            set
            {
                m_enumFunctionType = value;
            }
        }
        public System.Data.DataSet DataSet
        {
            get
            {
                return m_strDataset;
            }
            set
            {
                m_strDataset = value;
            }
        }
        /// <summary>
        /// Returns and stores the array reference itself, so changes made through it are visible to
        /// every holder of this object.
        /// </summary>
        public Sybenex.Common.Types.EventData[] EventResponseData
        {
            get
            {
                return m_EventData;
            }
            set
            {
                m_EventData = value;
            }
        }
    }
    /// <summary>
    /// COM-visible result object for status callbacks. Its Guid and public member order form its
    /// COM contract in the same way as SybenexEventData.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("281EC8C6-1AB8-4742-BFCA-5EB7065F8074")]
    public class SybenexStatusData
    {
        /// <summary>
        /// Identifier used by the Status Source (Gateway) to send response.
        /// </summary>
        private String m_strClientID;
        /// <summary>
        /// Identifier of the Status Source that registered this Status.
        /// </summary>
        private String m_strSourceClientID;
        /// <summary>
        /// Indicates the Success or Failure status of the particular API Management Module COM API call.
        /// </summary>	
        private TRESULT m_TRResult;
        /// <summary>
        /// In case the Result is Failure, the error description is provided.
        /// </summary>
        private String m_strExceptionMessage;
        /// <summary>
        /// Holds 0 until assigned.
        /// </summary>
        private Int64 m_lRequestID;
        /// <summary>
        /// Identifies whether the calling session type(Connection, Session, Request or Unknown).
        /// </summary>
        private SESSION_TYPE m_lServiceType;
        /// <summary>
        /// Identifies the API Id.
        /// </summary>
        private FUNCTION_TYPE m_enumFunctionType;
        /// <summary>
        /// Specifies the Device Id
        /// </summary>
        private Int64 m_lDeviceID;
        /// <summary>
        /// Specifies the Status Type
        /// </summary>
        private Int64 m_lStatusType;
        /// <summary>
        /// Specifies the Status Value
        /// </summary>
        private Int64 m_lStatusVal;
        /// <summary>
        /// This will be decided as per the requirement.
        /// </summary>
        private String m_strReserved = "";
        /// <summary>
        /// Will carry the Status Values.
        /// </summary>
        private StatusUpdateDataSet m_objDataSet;
        /// <summary>
        /// Specifies the Status Event Info (Status Type, Status Value...)
        /// </summary>
        private StatusEvent m_objStatusEvent;

        public String ClientID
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

        public String SourceClientID
        {
            get
            {
                return m_strSourceClientID;
            }
            set
            {
                m_strSourceClientID = value;
            }
        }
        public TRESULT Result
        {
            get
            {
                return m_TRResult;
            }
            set
            {
                m_TRResult = value;
            }
        }
        public String ExceptionMessage
        {
            get
            {
                return m_strExceptionMessage;
            }
            set
            {
                m_strExceptionMessage = value;
            }
        }
        public Int64 RequestId
        {
            get
            {
                return m_lRequestID;
            }
            set
            {
                m_lRequestID = value;
            }
        }
        public SESSION_TYPE ServiceType
        {
            get
            {
                return m_lServiceType;
            }
            set
            {
                m_lServiceType = value;
            }
        }
        public FUNCTION_TYPE FunctionType
        {
            get
            {
                return m_enumFunctionType;
            }
            set
            {
                m_enumFunctionType = value;
            }
        }
        public Int64 DeviceID
        {
            get
            {
                return m_lDeviceID;
            }
            set
            {
                m_lDeviceID = value;
            }
        }
        public Int64 StatusType
        {
            get
            {
                return m_lStatusType;
            }
            set
            {
                m_lStatusType = value;
            }
        }
        public Int64 StatusValue
        {
            get
            {
                return m_lStatusVal;
            }
            set
            {
                m_lStatusVal = value;
            }
        }
        public String Reserved
        {
            get
            {
                return m_strReserved;
            }
            set
            {
                m_strReserved = value;
            }
        }
        public StatusUpdateDataSet DataSet
        {
            get
            {
                return m_objDataSet;
            }
            set
            {
                m_objDataSet = value;
            }
        }
        public StatusEvent StatusEvent
        {
            get
            {
                return m_objStatusEvent;
            }
            set
            {
                m_objStatusEvent = value;
            }
        }

    }

    /// <summary>
    /// COM-visible result object for log callbacks. The Guid and member order are bound by COM
    /// clients.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("45639538-A604-4391-9562-3284652D32AF")]
    public class SybenexLogData
    {
        /// <summary>
        /// Identifier used by the Log Source (Gateway) to send response.
        /// </summary>
        private String m_strClientID;
        /// <summary>
        /// Identifier of the Log Source that registered this Log.
        /// </summary>
        private String m_strSourceClientID;
        /// <summary>
        /// Indicates the Success or Failure status of the particular API Management Module COM API call.
        /// </summary>	
        private TRESULT m_TRResult;
        /// <summary>
        /// In case the Result is Failure, the error descriptionis provided.
        /// </summary>
        private String m_strExceptionMessage;
        private Int64 m_lRequestID;
        /// <summary>
        /// Identifies whether the calling session type(Connection, Session, Request or Unknown).
        /// </summary>
        private SESSION_TYPE m_lServiceType;
        /// <summary>
        /// Identifies the API Id.
        /// </summary>
        private FUNCTION_TYPE m_enumFunctionType;
        /// <summary>
        /// Indicates the Log type.
        /// </summary>
        private SYBENEX_LOG m_LogType;
        /// <summary>
        /// Starts as an empty string, so LogInfo never returns null unless a caller sets it to
        /// null.
        /// </summary>
        private string m_strLog = "";
        /// <summary>
        /// Null until assigned. The getter returns the stored array itself, not a copy.
        /// </summary>
        private UserId[] m_arrayConnectedUsers;

        public String ClientID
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

        public String SourceClientID
        {
            get
            {
                return m_strSourceClientID;
            }
            set
            {
                m_strSourceClientID = value;
            }
        }

        public TRESULT Result
        {
            get
            {
                return m_TRResult;
            }
            set
            {
                m_TRResult = value;
            }
        }

        public String ExceptionMessage
        {
            get
            {
                return m_strExceptionMessage;
            }
            set
            {
                m_strExceptionMessage = value;
            }
        }
        public Int64 RequestId
        {
            get
            {
                return m_lRequestID;
            }
            set
            {
                m_lRequestID = value;
            }
        }
        public SESSION_TYPE ServiceType
        {
            get
            {
                return m_lServiceType;
            }
            set
            {
                m_lServiceType = value;
            }
        }
        public FUNCTION_TYPE FunctionType
        {
            get
            {
                return m_enumFunctionType;
            }
            set
            {
                m_enumFunctionType = value;
            }
        }
        public SYBENEX_LOG LogCallbackType
        {
            get
            {
                return m_LogType;
            }
            set
            {
                m_LogType = value;
            }
        }
        public String LogInfo
        {
            get
            {
                return m_strLog;
            }
            set
            {
                m_strLog = value;
            }
        }
        public UserId[] ConnectedUsers
        {
            get
            {
                return m_arrayConnectedUsers;
            }
            set
            {
                m_arrayConnectedUsers = value;
            }
        }
    }

    /// <summary>
    /// COM-visible result object for operator message callbacks. The Guid and member order are
    /// bound by COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("F3CA8A35-907A-4c9a-BF80-EDE2A9E55B05")]
    public class SybenexMessageData
    {
        /// <summary>
        /// Identifier used by the Message Source (Gateway) to send response.
        /// </summary>
        private String m_strClientID;
        /// <summary>
        /// Identifier of the Message Source that registered this Message.
        /// </summary>
        private String m_strSourceClientID;
        /// <summary>
        /// Indicates the Success or Failure status of the particular API Management Module COM API call.
        /// </summary>	
        private TRESULT m_TRResult;
        /// <summary>
        /// In case the Result is Failure, the error description is provided.
        /// </summary>
        private String m_strExceptionMessage;
        private Int64 m_lRequestID;
        /// <summary>
        /// Identifies whether the calling session type(Connection, Session, Request or Unknown).
        /// </summary>
        private SESSION_TYPE m_lServiceType;
        /// <summary>
        /// Identifies the API Id.
        /// </summary>
        private FUNCTION_TYPE m_enumFunctionType;
        private Sybenex.Runtime.Types.OperatorMessage m_objOperatorMessage;
        private Int64 m_lMsgID;
        /// <summary>
        /// Sender, Subject and DateTime start empty, so COM clients reading them before assignment
        /// get an empty string instead of null.
        /// </summary>
        private string m_strSender = "";
        private string m_strSubject = "";
        private string m_strDateTime = "";

        public String ClientID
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

        public String SourceClientID
        {
            get
            {
                return m_strSourceClientID;
            }
            set
            {
                m_strSourceClientID = value;
            }
        }

        public TRESULT Result
        {
            get
            {
                return m_TRResult;
            }
            set
            {
                m_TRResult = value;
            }
        }

        public String ExceptionMessage
        {
            get
            {
                return m_strExceptionMessage;
            }
            set
            {
                m_strExceptionMessage = value;
            }
        }
        public Int64 RequestId
        {
            get
            {
                return m_lRequestID;
            }
            set
            {
                m_lRequestID = value;
            }
        }
        public SESSION_TYPE ServiceType
        {
            get
            {
                return m_lServiceType;
            }
            set
            {
                m_lServiceType = value;
            }
        }
        public FUNCTION_TYPE FunctionType
        {
            get
            {
                return m_enumFunctionType;
            }
            set
            {
                m_enumFunctionType = value;
            }
        }
        public Sybenex.Runtime.Types.OperatorMessage Message
        {
            get
            {
                return m_objOperatorMessage;
            }
            set
            {
                m_objOperatorMessage = value;
            }
        }
        public Int64 MessageID
        {
            get
            {
                return m_lMsgID;
            }
            set
            {
                m_lMsgID = value;
            }
        }
        public String Sender
        {
            get
            {
                return m_strSender;
            }
            set
            {
                m_strSender = value;
            }
        }
        public String Subject
        {
            get
            {
                return m_strSubject;
            }
            set
            {
                m_strSubject = value;
            }
        }
        /// <summary>
        /// Holds the timestamp as text. This class does no parsing or format checking.
        /// </summary>
        public String DateTime
        {
            get
            {
                return m_strDateTime;
            }
            set
            {
                m_strDateTime = value;
            }
        }
    }

    /// <summary>
    /// COM-visible result object for system change callbacks. The Guid and member order are bound
    /// by COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("BD275554-3F90-4bd0-99BA-71FD8B3D7C46")]
    public class SybenexSystemData
    {
        /// <summary>
        /// Identifier used by the System Change Event Source (Gateway) to send response.
        /// </summary>
        private String m_strClientID;
        /// <summary>
        /// Identifier of the System Change EventSource that registered this System Change.
        /// </summary>
        private String m_strSourceClientID;
        /// <summary>
        /// Indicates the Success or Failure status of the particular API Management Module COM API call.
        /// </summary>	
        private TRESULT m_TRResult;
        /// <summary>
        /// In case the Result is Failure, the error description is provided.
        /// </summary>
        private String m_strExceptionMessage;
        private Int64 m_lRequestID;
        /// <summary>
        /// Identifies whether the calling session type(Connection, Session, Request or Unknown).
        /// </summary>
        private SESSION_TYPE m_lServiceType;
        /// <summary>
        /// Identifies the API Id.
        /// </summary>
        private FUNCTION_TYPE m_enumFunctionType;
        /// <summary>
        /// Denotes the type of System Events triggered by the system as defined in Sybenex System Events Enum.
        /// </summary>
        private SYBENEX_SYSTEM_EVENTS m_sysEventType;
        /// <summary>
        /// Indicates the Additional Data.
        /// </summary>
        private string m_strSysData = "";
        /// <summary>
        /// This will be decided as per the requirement.
        /// </summary>
        private String m_strReserved = "";
        /// <summary>
        /// The XML payloads start empty rather than null, so a reader can always take their length
        /// without a null check. None of them is parsed or validated here.
        /// </summary>
        private String m_strResultXML = "";
        private String m_strDeviceXML = "";
        private String m_strStatusXML = "";
        private String m_strEventXML = "";
        private String m_strProcedureXML = "";

        public String ClientID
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

        public String SourceClientID
        {
            get
            {
                return m_strSourceClientID;
            }
            set
            {
                m_strSourceClientID = value;
            }
        }

        public TRESULT Result
        {
            get
            {
                return m_TRResult;
            }
            set
            {
                m_TRResult = value;
            }
        }

        public String ExceptionMessage
        {
            get
            {
                return m_strExceptionMessage;
            }
            set
            {
                m_strExceptionMessage = value;
            }
        }
        public Int64 RequestId
        {
            get
            {
                return m_lRequestID;
            }
            set
            {
                m_lRequestID = value;
            }
        }
        public SESSION_TYPE ServiceType
        {
            get
            {
                return m_lServiceType;
            }
            set
            {
                m_lServiceType = value;
            }
        }
        public FUNCTION_TYPE FunctionType
        {
            get
            {
                return m_enumFunctionType;
            }
            set
            {
                m_enumFunctionType = value;
            }
        }
        public SYBENEX_SYSTEM_EVENTS SystemEventsType
        {
            get
            {
                return m_sysEventType;
            }
            set
            {
                m_sysEventType = value;
            }
        }
        public string SystemData
        {
            get
            {
                return m_strSysData;
            }
            set
            {
                m_strSysData = value;
            }
        }
        public String Reserved
        {
            get
            {
                return m_strReserved;
            }
            set
            {
                m_strReserved = value;
            }
        }

        public String ResultXML
        {
            get
            {
                return m_strResultXML;
            }
            set
            {
                m_strResultXML = value;
            }
        }

        public String DeviceXML
        {
            get
            {
                return m_strDeviceXML;
            }
            set
            {
                m_strDeviceXML = value;
            }
        }

        public String StatusXML
        {
            get
            {
                return m_strStatusXML;
            }
            set
            {
                m_strStatusXML = value;
            }
        }
        public String EventXML
        {
            get
            {
                return m_strEventXML;
            }
            set
            {
                m_strEventXML = value;
            }
        }
        public String ProcedureXML
        {
            get
            {
                return m_strProcedureXML;
            }
            set
            {
                m_strProcedureXML = value;
            }
        }
    }


    /// <summary>
    /// COM-visible description of an event to raise. The Int16 ids restrict event and device
    /// numbers to the range -32768 to 32767.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("8D71FA0C-D7AF-4f7b-B40E-18677D299A83")]
    public class SybenexRaiseEvent
    {
        /// <summary>
        /// Will carry the Event number.
        /// </summary>
        private Int16 m_sEventID;
        /// <summary>
        /// Will carry the Master Device id.
        /// </summary>
        private Int16 m_sMasterDeviceID;
        /// <summary>
        /// Will carry the Device id.
        /// </summary>
        private Int16 m_sDeviceID;
        /// <summary>
        /// Will carry the event parameters.
        /// </summary>
        private string m_strEventParams;

        /// <summary>
        /// Specifies the Event Id
        /// </summary>
        public Int16 EventID
        {
            get
            {
                return m_sEventID;
            }
            set
            {
                m_sEventID = value;
            }
        }
        /// <summary>
        /// Specifies the Master Device Id
        /// </summary>
        public Int16 MasterDeviceID
        {
            get
            {
                return m_sMasterDeviceID;
            }
            set
            {
                m_sMasterDeviceID = value;
            }
        }
        /// <summary>
        /// Specifies the Device Id
        /// </summary>
        public Int16 DeviceID
        {
            get
            {
                return m_sDeviceID;
            }
            set
            {
                m_sDeviceID = value;
            }
        }
        /// <summary>
        /// Specifies the Event Parameters
        /// </summary>
        public string EventParams
        {
            get
            {
                return m_strEventParams;
            }
            set
            {
                m_strEventParams = value;
            }
        }
    }

    /// <summary>
    /// Manages the .NET Remoting side of the rendering server. This covers the local TCP channel
    /// for callbacks, the cached client proxy, and the server process this class launched.
    /// </summary>
    public class RenderingHelper
    {
        #region Variable Declarations
        /// <summary>
        /// Cached proxy. Once set, GetServerObject reuses it instead of creating a new one, and
        /// only Cleanup clears it.
        /// </summary>
        private IRenderingServer m_renderingServer;
        /// <summary>
        /// Kept so that Cleanup can unregister the same channel instance. It is null when
        /// registration failed.
        /// </summary>
        private System.Runtime.Remoting.Channels.Tcp.TcpChannel m_tcpChannel;
        SybenexLogger LoggerData;
        /// <summary>
        /// Tracks only a process started by GetServerObjectEx. A rendering server that was already
        /// running is never stored here.
        /// </summary>
        private Process RenderingServerApp;
        /// <summary>
        /// Passed to the logger as the source name for every entry from this class.
        /// </summary>
        const string m_strClassName = "RenderingHelper";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RenderingHelper() { }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="EventSink">The event sink.</param>
        /// <returns>true on success; otherwise false.</returns>
        public bool Initialize(ref IRenderingServerEventSink EventSink)
        {
            // Channel setup failures are logged and swallowed. Only failures outside that inner
            // block make this method return false.
            const String strFunctionName = "Initialize";

            try
            {
                try
                {
                    // The logger is created first so that the following Log calls reach it. Until
                    // then, Log falls back to Trace.
                    LoggerData = new SybenexLogger();
                    LoggerData.Initialize(m_strClassName);

                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "Creating the renderingEventsink remote object.");
                    System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider serverProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                    // Low restricts what the server formatter will deserialize on incoming calls.
                    // Callback parameters must stay within the types this level accepts.
                    serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                    IDictionary optiPropsSp = new Hashtable();
                    // A channel name can be registered only once per application domain. A second
                    // Initialize in the same domain throws here and ends in the catch below.
                    optiPropsSp["name"] = "SybenexRendererTCP";
                    // Port 0 lets the operating system choose any free port for incoming
                    // callbacks.
                    optiPropsSp["port"] = 0;
                    //creates a new TCP channel and registers it
                    m_tcpChannel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(optiPropsSp, null, serverProvider);
                    System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(m_tcpChannel);

                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "RenderingEventSink remote object Channel got registered successfully.");

                }
                catch (Exception exc)
                {
                    // Cleared so that Cleanup does not try to unregister a channel that was never
                    // registered.
                    m_tcpChannel = null;

                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_CRITICAL_WARNING, exc.ToString());
                }

                // The sink is created even when channel registration failed, so a true result does
                // not prove that callbacks can arrive.
                EventSink = new RenderingEventSink();
                Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "RenderingEventSink remote object got created successfully.");
            }
            catch (Exception exc)
            {
                Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_CRITICAL_WARNING, exc.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Falls back to Trace whenever no logger exists, for example before Initialize, after
        /// Cleanup, or when logger creation threw.
        /// </summary>
        private void Log(string functionName, SYBENEX_LOG_TYPE logType, string logMessage)
        {
            if (LoggerData != null)
            {
                LoggerData.Log(functionName, logType, logMessage);
            }
            else
            {
                Trace.WriteLine("RenderingHelper : " + functionName + " : " + logMessage);
            }
        }

        /// <summary>
        /// Cleanups the resources.
        /// </summary>
        public void Cleanup()
        {
            // Order matters. The process handle is released and the channel unregistered while the
            // logger still exists, and the logger is torn down last in finally.
            try
            {
                if (RenderingServerApp != null)
                {
                    // Close and Dispose only release this object's handle. The rendering server
                    // process keeps running.
                    RenderingServerApp.Close();
                    RenderingServerApp.Dispose();
                    RenderingServerApp = null;
                }
                if (m_tcpChannel != null) //Uninitialise the TCP Channel object.
                {
                    System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(m_tcpChannel);
                    Log("Cleanup", SYBENEX_LOG_TYPE.LOG_VERBOSE, "RenderingEventSink remote object Channel got Unregistered successfully.");
                    m_tcpChannel = null;
                }

                m_renderingServer = null;
            }
            catch (Exception exc)
            {
                Log("Cleanup", SYBENEX_LOG_TYPE.LOG_CRITICAL_WARNING, exc.ToString());
                // This early return still runs the finally block, so the logger is cleaned up even
                // after a failure.
                return;
            }
            finally
            {
                // Runs on success and on failure. After this, Log writes to Trace until Initialize
                // creates a new logger.
                if(LoggerData != null)
                {
                    LoggerData.Cleanup();
                    LoggerData = null;
                }
            }
        }

        /// <summary>
        /// Gets the server object.
        /// </summary>
        /// <param name="serverAddress">The server address.</param>
        /// <param name="strPortNumber">Port number</param>
        /// <param name="renderingServer">The rendering server.</param>
        /// <returns>returns the result code.</returns>
        public TRESULT GetServerObject(String serverAddress, String strPortNumber, ref IRenderingServer renderingServer)
        {
            // The first call only builds a proxy and reports TR_E_RENDERING_SERVER_INITIALIZED.
            // Later calls probe the server and report TR_S_OK. Any failure returns
            // TR_E_RENDERING_SERVER_COMMUNICATION_ERROR and sets renderingServer to null.
            const String strFunctionName = "GetServerObject";
            TRESULT retVal = new TRESULT();

            try
            {
                if (m_renderingServer == null)
                {
                    // An empty port string falls back to 9000. A null port string throws here and
                    // is reported as a communication error.
                    if (strPortNumber.Length < 1)
                    {
                        strPortNumber = "9000";
                    }
                    m_renderingServer = (IRenderingServer)Activator.GetObject(typeof(IRenderingServer), "tcp://" + serverAddress + ":" + strPortNumber + "/RenderingServer");
                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_INFORMATION, "Rendering Server got initialized successfully.");
                    renderingServer = m_renderingServer;
                    // This code is returned on a successful first connection, so callers treat it
                    // as success alongside TR_S_OK.
                    retVal = TRESULT.TR_E_RENDERING_SERVER_INITIALIZED;
                }
                else
                {
                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "Using the already created Rendering remote object.");

                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "Making call to get rendering serverInfo");

                    //Trivial call to check if the Rendering Server Running
                    string strInfo = string.Empty;
                    // The first real round trip to the server. A dead or unreachable server
                    // surfaces here as an exception. The cached proxy is kept after such a
                    // failure, so the next call probes the same proxy again.
                    m_renderingServer.GetServerInfo(ref strInfo);

                    retVal = TRESULT.TR_S_OK;

                    Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, "RenderingServer Info is -" + strInfo);
                    renderingServer = m_renderingServer;
                }

                return retVal;
            }
            catch (System.Net.Sockets.SocketException Exc)
            {
                // Socket errors are logged only at verbose level. Other exceptions are logged as
                // critical warnings. Both give the same result code.
                Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_VERBOSE, Exc.ToString());
                renderingServer = null;
                return TRESULT.TR_E_RENDERING_SERVER_COMMUNICATION_ERROR;
            }
            catch (Exception ex)
            {
                Log(strFunctionName, SYBENEX_LOG_TYPE.LOG_CRITICAL_WARNING, ex.ToString());
                renderingServer = null;
                return TRESULT.TR_E_RENDERING_SERVER_COMMUNICATION_ERROR;
            }
        }

        /// <summary>
        /// Helper method to restart the process
        /// </summary>
        /// <param name="processToBeKilled"></param>
        public void RestartTheProcess(Process processToBeKilled)
        {
            // Only kills the given process and never starts it again. A null argument or an
            // already exited process ends in the general catch and is only traced.
            try
            {
                processToBeKilled.Kill();
            }
            catch (System.ComponentModel.Win32Exception exc)
            {
                Trace.WriteLine("RenderingHelper : RestartRenderingServer : " + exc.Message);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("RenderingHelper : RestartRenderingServer : " + exc.Message);
            }
        }

        /// <summary>
        /// Helper method to Restart the Rendering Server Dependants
        /// </summary>
        private void RestartRenderingServerDependants()
        {
            const string strFunctionName = "RestartRenderingServerDependants";

            try
            {
                // The process name comes from the RenderingServerDependantProcessName app setting
                // and must be given without the .exe extension.
                string strProcessName = ConfigurationManager.AppSettings["RenderingServerDependantProcessName"];
                Process[] processList = Process.GetProcessesByName(strProcessName);
                // Only the first matching process is killed. Any other instances with the same
                // name keep running.
                if (processList.GetLength(0) > 0)
                {
                    RestartTheProcess(processList[0]);
                    Trace.WriteLine("@@@Rendering server Dependant got killed.");
                }
                else
                {
                    Trace.WriteLine("@@@Rendering server  Dependant is not running.");
                }

                processList = null;
            }
            catch (System.ComponentModel.Win32Exception exc)
            {
                Trace.WriteLine("RenderingHelper : " + strFunctionName + " : " + exc.Message);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("RenderingHelper : " + strFunctionName + " : " + exc.Message);
            }
        }

        /// <summary>
        /// Restarts the rendering server.
        /// </summary>
        public void RestartRenderingServer()
        {
            const String strFunctionName = "RestartRenderingServer";
            try
            {
                try
                {
                    // Process names are matched without the .exe extension. Only the first
                    // matching instance is killed.
                    Process[] processList = Process.GetProcessesByName("SybenexRenderingServer");
                    if (processList.GetLength(0) > 0)
                    {
                        processList[0].Kill();
                        Trace.WriteLine("@@@Rendering server got killed.");
                    }
                    else
                    {
                        Trace.WriteLine("@@@Rendering server is not running.");
                    }

                    processList = null;
                }
                catch (System.ComponentModel.Win32Exception exc)
                {
                    // Catching Win32Exception here lets the dependants still be restarted when the
                    // kill fails. Any other exception skips the dependants and goes to the outer
                    // catch.
                    Trace.WriteLine("RenderingHelper : " + strFunctionName + " : " + exc.Message);
                }

                //Now Restart the Rendering Server Dependant
                RestartRenderingServerDependants();

            }
            catch (Exception exc)
            {
                // All failures are only traced. The caller gets no indication that the restart did
                // not happen.
                Trace.WriteLine("RenderingHelper : " + strFunctionName + " : " + exc.Message);
            }
        }

        /// <summary>
        /// Gets the server object ex.
        /// </summary>
        /// <param name="serverAddress">The server address.</param>
        /// <param name="serverExePath"></param>
        /// <param name="strPortNumber"> </param>
        /// <param name="renderingServer">The rendering server.</param>
        /// <returns></returns>
        public TRESULT GetServerObjectEx(String serverAddress, String serverExePath, String strPortNumber, ref IRenderingServer renderingServer)
        {
            // Connects to a rendering server that is already running, or else launches
            // serverExePath and connects to it. The returned code tells apart a missing or
            // inaccessible executable, an image that exits at once, and communication errors.
            TRESULT retVal = new TRESULT();

            try
            {
                //Check if SybenexRenderingServer is already running.				
                Process[] processList = Process.GetProcessesByName("SybenexRenderingServer");
                if (processList.GetLength(0) > 0)
                {
                    // The result may be TR_E_RENDERING_SERVER_INITIALIZED or TR_S_OK on success.
                    retVal = GetServerObject(serverAddress, strPortNumber, ref renderingServer);
                    // On a communication error the running server and its dependants are killed,
                    // but the error is still returned. A later call finds no running server and
                    // takes the launch path below.
                    if (retVal == TRESULT.TR_E_RENDERING_SERVER_COMMUNICATION_ERROR)
                    {
                        RestartTheProcess(processList[0]);
                        RestartRenderingServerDependants();
                    }

                    return retVal;
                }

                // Releases the handle of a process launched earlier before a new one is started.
                // Close does not terminate that process.
                if (RenderingServerApp != null)
                {
                    RenderingServerApp.Close();
                    RenderingServerApp.Dispose();
                    RenderingServerApp = null;
                }

                RenderingServerApp = new Process();
                // The working directory is set to the installation path so that relative paths
                // used by the server resolve there.
                RenderingServerApp.StartInfo.WorkingDirectory = Sybenex.AppSettings.GlobalSettings.RegistrySettings.InstallationPath;
                RenderingServerApp.StartInfo.FileName = serverExePath;

                //Starting rendering server through com, the process exits with 0x80070005 error if SybenexRenderingServer.exe is tampered or corrupted.
                //Setup is not able to set proper access rights to SybenexRenderingServer.exe in SVR64 platform. To programmatically handle the error, added this code to return invalid image code.
                RenderingServerApp.Start();

                // Waiting for 500 msec to give the rendering server process time to start.
                System.Threading.Thread.Sleep(500);

                //For validating SybenexRenderingServer.exe, SybenexServiceAgent will check if corresponding process is "running".
                //If the process is invalid, then the process will "exit" immediately.
                //Call "HasExited" to check whether the process is invalid and return "invalid image error" if it has exited.
                if (RenderingServerApp.HasExited)
                {
                    // Only an exit within the 500 ms wait is detected. A server that exits later
                    // or starts slowly is not caught here.
                    retVal = TRESULT.TR_E_RENDERING_SERVER_INVALID_IMAGE;
                }
                else
                {
                    // Getting the interface pointer to remote object
                    retVal = GetServerObject(serverAddress, strPortNumber, ref renderingServer);
                }

                processList = null;

                return retVal;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only Win32Exception is handled. Other exceptions from the process calls
                // propagate to the caller.
                Log("GetServerObjectEx", SYBENEX_LOG_TYPE.LOG_CRITICAL_WARNING, "@@Starting rendering server failed " + ex.ToString());

                // Releases the handle only. Any process that did start keeps running.
                if (RenderingServerApp != null)
                    RenderingServerApp.Close();

                RenderingServerApp = null;
                // These are the Windows error codes for file not found and access denied. Every
                // other Win32 error code is reported as a communication error.
                if (ex.NativeErrorCode == 2 || ex.NativeErrorCode == 5) //Invalid Rendering Server Path(Process) or Access denied
                {
                    retVal = TRESULT.TR_E_RENDERING_SERVER_PROCESS;
                }
                else
                {
                    retVal = TRESULT.TR_E_RENDERING_SERVER_COMMUNICATION_ERROR;
                }

                Trace.WriteLine("@@Starting rendering server opened process closed ");
                return retVal;
            }
        }
    }
}
