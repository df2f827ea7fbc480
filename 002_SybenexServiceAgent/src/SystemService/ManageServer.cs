/*
 * Keeps one client-side session with a remote server service over a net.tcp duplex channel: it
 * logs in, pings to detect a lost connection, reconnects with a bounded or unbounded retry count,
 * logs off, and routes messages between local subscribers and the server. Login and LogOff pass
 * the real work to two MultiEventThreadMgr threads and block on ManualResetEvents until the
 * handlers post their outcome into the shared fields mConnectResult and mUserDetail. After a
 * successful connect, the connection thread runs a self-rescheduling chain of ping events. A
 * failed ping switches it to a self-rescheduling chain of reconnect events. Outgoing requests pass
 * through a send queue and incoming responses through a receive queue, whose workers look up
 * callbacks in htblClients by client id and service type. The constructor must run before any
 * other call, and CleanUp releases the queues, threads, events, tables and proxy.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Runtime.Remoting;

using System.ServiceModel;
using Sybenex.FoundationServiceAgent.SybenexServices;
using Sybenex.AppSettings;

namespace Sybenex.ServiceAgent.SystemService
{

    /// <summary>
    /// Class provides the functions to do operations on the server.
    /// Class is a singleton class.
    /// </summary>
    public class ManageServer
        : MarshalByRefObject, ISybenexExecuteServer, Sybenex.Runtime.Types.IRuntimeData, IServerServiceCallback
    {
        #region Class Variables
        /// <summary>
        /// Subscribers receive status changes from connect, reconnect, ping failure and LogOff, and
        /// also status messages pushed by the server through the receive queue. Handlers are
        /// therefore called on the connection thread, the receive queue worker or the thread that
        /// called LogOff.
        /// </summary>
        public event OnSybenexServerStatusCallbackHandler OnSybenexServerStatusCallback;

        /// <summary>
        /// Invoked only by MakeServerConnection, after a reconnect login returned a new client id.
        /// It passes the new user details so subscribers can replace the id they hold.
        /// </summary>
        public event OnSybenexNotifyClientIDCallbackHandler OnSybenexNotifyClientIDCallback;

        /// <summary>
        /// Passed to the logger's Initialize in the constructor.
        /// </summary>
        private const string m_strClassName = "ManageServer";
        private const string m_strColon = ":";

        /// <summary>
        /// Copied into SessionData.ClientVersion at every login, so it has to be set before Login
        /// for the server to see it.
        /// </summary>
        private string m_strClientVersion = String.Empty;
        /// <summary>
        /// Log checks this for null, so after CleanUp releases the logger, messages still go to
        /// Trace.
        /// </summary>
        Sybenex.Utilities.ISybenexLogger m_objLogger = null;

        /// <summary>
        /// Duplex proxy to the server service. GetServerObject replaces it, and InnerChannel_Closed
        /// and CleanUp abort and clear it. MakeServerConnection rebuilds it when it is null or
        /// faulted, or when the host or port changed.
        /// </summary>
        ServerServiceClient m_objServer = null;
        // Must keep this for re-connecting to server whenever network disconnection happens
        Sybenex.Runtime.Types.ServerConnectInfo m_objServerConnectInfo = null;

        // Must keep this for re-connecting to server whenever network disconnection happens
        string m_strPrevClientID = null;

        /// <summary>
        /// Filled through the out parameter of MakeServerConnection by the connect and reconnect
        /// handlers. Login hands it to its caller after the connect wait event is set.
        /// </summary>
        Sybenex.Runtime.Types.CUserDetails mUserDetail;
        /// <summary>
        /// The worker of this queue hands each RequestData queued by ExecuteCommand to
        /// SendEventThread, one item per call.
        /// </summary>
        Sybenex.Utilities.AsyncQueue m_qSendAsyncData = null;
        /// <summary>
        /// The worker of this queue hands each ResponseData queued by ReceiveData to
        /// ReceiveEventThread, one item per call.
        /// </summary>
        Sybenex.Utilities.AsyncQueue m_qReceiveAsyncData = null;
        /// <summary>
        /// Connection state that drives most decisions here. It moves from NONE through CONNECTING
        /// to CONNECTED, then to RECONNECTING or DISCONNECTED. It is read and written from caller
        /// threads, the connection and disconnect threads and both queue workers.
        /// </summary>
        Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS m_enumServerStatus;
        bool m_boolIsCleanupCalledSend = false;
        bool m_boolIsCleanupCalledRecv = false;
        /// <summary>
        /// Counter behind GetRequestID; the constructor and CleanUp reset it to 0.
        /// </summary>
        long m_lRequestID;
        /// <summary>
        /// Counter behind GetInstanceID; the constructor and CleanUp reset it to 0.
        /// </summary>
        long m_lInstanceID;

        /// <summary>
        /// Maps a client id to an inner Hashtable, which maps a SESSION_TYPE to an
        /// OnSybenexCBHandler. Every access locks the outer table itself. After a reconnect, the
        /// same inner table is also stored under the new client id.
        /// </summary>
        Hashtable htblClients = null;
        /// <summary>
        /// Maps a client id to the OnServerRoutingChangeCBHandler that is called when the server
        /// sends a log-level setting for the core interface module.
        /// </summary>
        Hashtable htblServerRouting = null;

        /// <summary>
        /// Holds the most recent log-level setting deserialized from a server response.
        /// </summary>
        Sybenex.Runtime.Types.SetLogLevel m_objSetLogLevel = null;

        object m_objLockServerStatus = new object();

        /// <summary>
        /// Worker thread that runs the connect, reconnect and ping handlers. The GUID suffix keeps
        /// the thread name distinct between instances.
        /// </summary>
        Sybenex.Utilities.MultiEventThreadMgr mServerConectionThread =
            new Sybenex.Utilities.MultiEventThreadMgr("ServerConnection" + System.Guid.NewGuid().ToString());
        /// <summary>
        /// Slot count for the connection thread. It has to cover the largest of the connect,
        /// reconnect and ping ids, which run from 1 to 3.
        /// </summary>
        private const int NUMBER_CONNECTION_EVENT = 3;
        /// <summary>
        /// Separate worker that runs only the logoff handler, apart from the connect, reconnect and
        /// ping handlers.
        /// </summary>
        Sybenex.Utilities.MultiEventThreadMgr mServerDisconnectThread =
            new Sybenex.Utilities.MultiEventThreadMgr("ServerDisconnectThread" + System.Guid.NewGuid().ToString());
        /// <summary>
        /// Ids 1 to 3 address the slots of the connection thread.
        /// </summary>
        private const int RAISE_CONNECT_EVENT = 1;
        private const int RAISE_RECONNECT_EVENT = 2;
        private const int RAISE_PING_EVENT = 3;
        /// <summary>
        /// This id addresses the only slot of the disconnect thread. It has the same value as the
        /// connect id but is raised on a different thread.
        /// </summary>
        private const int RAISE_DISCONNECT_EVENT = 1;
        /// <summary>
        /// Login waits on this without a timeout. OnServerConnect sets it on every path, including
        /// failures and exceptions.
        /// </summary>
        ManualResetEvent mConnectWaitEvent = null;
        /// <summary>
        /// LogOff waits on this for up to 30 seconds. OnServerDisconnect sets it on each of its
        /// exits.
        /// </summary>
        ManualResetEvent mDisconnectWaitEvent = null;
        /// <summary>
        /// Used as a timed wait: OnServerPing waits on it for m_iPingInterval milliseconds before
        /// each ping and then resets it.
        /// </summary>
        ManualResetEvent mPingTimeoutEvent = null;
        /// <summary>
        /// Used as a timed wait of m_iReconnectInterval milliseconds between failed reconnect
        /// attempts, and reset after each wait.
        /// </summary>
        ManualResetEvent mReconnectTimeoutEvent = null;

        /// <summary>
        /// Result slot shared by the connect, reconnect and disconnect handlers. Login and LogOff
        /// return whatever the handler left here.
        /// </summary>
        Sybenex.Runtime.Types.TRESULT mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGIN_IN_PROGRESS;
        /// <summary>
        /// Host name or address as passed to GetServerObject, kept unresolved. The configuration
        /// service endpoint is built from it.
        /// </summary>
        string m_strServerIPAddress = String.Empty;                 // IP Address of the server Machine
        int m_iServerPortNumber;                // Port Number on which Server is running
        /// <summary>
        /// Milliseconds to wait before each ping. With the default, a lost server is noticed about
        /// 15 seconds after the last good ping, plus the time of the failing call.
        /// </summary>
        int m_iPingInterval = 15000; // This is default value and change depends on configuration file

        /// <summary>
        /// Number of reconnect attempts allowed after the first one, or -1 for no limit. With 5,
        /// attempt indexes 0 through 5 run, six tries in all. With 0, a single failed try ends in
        /// DISCONNECTED.
        /// </summary>
        int m_iReconnectCount = 5;
        /// <summary>
        /// Milliseconds between a failed reconnect attempt and the next one.
        /// </summary>
        int m_iReconnectInterval = 5000; // This is default value and change depends on configuration file

        /// <summary>
        /// Index of the current reconnect attempt. It is reset to 0 on a successful connect, on
        /// logoff and when ExecuteCommand starts a new reconnect cycle.
        /// </summary>
        int m_iReconnectAttemptIndex = 0;
        #endregion

        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so .NET remoting never
        /// disconnects it because its lifetime expired.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        #region Server Client Properties
        /// <summary>
        /// Read at each login when the session data is built, so a change affects only the next
        /// login.
        /// </summary>
        public string ClientVersion
        {
            get { return m_strClientVersion; }
            set { m_strClientVersion = value; }
        }

        /// <summary>
        /// Read at the start of every ping cycle, so a new value applies from the next ping.
        /// </summary>
        public int PingInterval
        {
            get { return m_iPingInterval; }
            set { m_iPingInterval = value; }
        }

        /// <summary>
        /// Read after every failed reconnect attempt; -1 means retry without limit.
        /// </summary>
        public int ReconnectCount
        {
            get { return m_iReconnectCount; }
            set { m_iReconnectCount = value; }
        }

        /// <summary>
        /// Read before each wait between reconnect attempts.
        /// </summary>
        public int ReconnectInterval
        {
            get { return m_iReconnectInterval; }
            set { m_iReconnectInterval = value; }
        }
        #endregion

        #region Server Client Interface
        /// <summary>
        /// This function helps in testing whether the client is alive
        /// </summary>
        /// <param name="ClientID"></param>
        /// <returns></returns>
        public bool IsClientAlive(string ClientID)
        {
            // Returns true only when the id equals the client id stored by the last successful
            // login. A null id makes Equals throw, and the catch turns that into false.
            try
            {
                if (ClientID.Equals(m_strPrevClientID))
                {
                    return true;
                }
            }
            catch (System.Exception)
            {
                // Do nothing
            }

            return false;
        }

        /// <summary>
        /// This function sends the received data to the viewer
        /// </summary>
        /// <param name="respData"></param>
        public void NotifyData(Sybenex.Runtime.Types.ResponseData respData)
        {
            try
            {
                // Hands the response to ReceiveData, which only queues it. Any exception is
                // dropped, so nothing propagates back to the caller.
                ReceiveData(respData);
            }
            catch (System.Exception)
            {
                // do nothing 
            }
        }
        #endregion

        #region IndividualMethods
        /// <summary>
        /// Constructor - Initializes the logger object, Initializes & starts the sending & receiving asyncqueues
        /// and the server connection threads
        /// </summary>
        public ManageServer()
        {
            // The whole body is one try block. A failure in any step leaves the later queues,
            // tables, events or threads unset, and the error is only traced.
            try
            {
                m_objLogger = null;
                // The logger is created before anything else so the Log calls below already reach
                // it.
                m_objLogger = new Sybenex.Utilities.SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                Log("ManageServer()", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                // Starting Send Thread for this module
                m_qSendAsyncData = new Sybenex.Utilities.AsyncQueue();
                // The queue calls SendEventThread for each item that ExecuteCommand later
                // enqueues.
                m_qSendAsyncData.Initialise(new Sybenex.Utilities.AsyncQueueDelegate(SendEventThread),
                                                "ManagerServer SendEventThread");

                // Creating Receive Thread for this module
                m_qReceiveAsyncData = new Sybenex.Utilities.AsyncQueue();
                // The queue calls ReceiveEventThread for each item that ReceiveData later
                // enqueues.
                m_qReceiveAsyncData.Initialise(new Sybenex.Utilities.AsyncQueueDelegate(ReceiveEventThread),
                                                "ManagerServer ReceiveEventThread");

                htblClients = null;
                // Both tables start empty. SubscribeCB and SubscribeServerRoutingChangeCB fill
                // them, and responses for ids not in them are dropped.
                htblClients = new Hashtable();
                htblServerRouting = null;
                htblServerRouting = new Hashtable();

                m_boolIsCleanupCalledSend = false;
                m_boolIsCleanupCalledRecv = false;
                m_lRequestID = 0;
                m_lInstanceID = 0;

                m_objServerConnectInfo = null;
                m_strPrevClientID = null;
                // With NONE, the first LogOff takes the server-logoff branch, and ExecuteCommand
                // refuses requests until a login succeeds.
                m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.NONE;

                // All four events start unsignaled, so every wait blocks until a handler sets the
                // event or its timeout ends.
                mConnectWaitEvent = new ManualResetEvent(false);
                mPingTimeoutEvent = new ManualResetEvent(false);
                mReconnectTimeoutEvent = new ManualResetEvent(false);
                mDisconnectWaitEvent = new ManualResetEvent(false);
                m_iReconnectAttemptIndex = 0;

                m_objSetLogLevel = new Sybenex.Runtime.Types.SetLogLevel();

                // Three slots, an infinite wait timeout, a multithreaded apartment and
                // above-normal priority.
                mServerConectionThread.Initialize(NUMBER_CONNECTION_EVENT,
                    System.Threading.Timeout.Infinite,
                    ApartmentState.MTA, ThreadPriority.AboveNormal);
                // The sender and data passed to SetEvent for this id arrive as the handler's two
                // arguments, as OnServerConnect reads them.
                mServerConectionThread.SetEventCallbackFunction(RAISE_CONNECT_EVENT,
                    new Sybenex.Utilities.EventCallbackDelegate(OnServerConnect));
                mServerConectionThread.SetEventCallbackFunction(RAISE_RECONNECT_EVENT,
                    new Sybenex.Utilities.EventCallbackDelegate(OnServerReconnect));
                mServerConectionThread.SetEventCallbackFunction(RAISE_PING_EVENT,
                    new Sybenex.Utilities.EventCallbackDelegate(OnServerPing));

                // One slot in a single-threaded apartment, used only for the logoff handler.
                mServerDisconnectThread.Initialize(1, System.Threading.Timeout.Infinite,
                    ApartmentState.STA, ThreadPriority.AboveNormal);
                mServerDisconnectThread.SetEventCallbackFunction(RAISE_DISCONNECT_EVENT,
                    new Sybenex.Utilities.EventCallbackDelegate(OnServerDisconnect));
                // Both threads start here. Login starts them again after LogOff has aborted them.
                mServerDisconnectThread.Start();

                mServerConectionThread.Start();
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("ManageServer:ManageServer():" + ex.Message);
            }
        }

        /// <summary>
        /// Free all the allocated resources
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT CleanUp()
        {
            // Order matters: the queues and threads stop before the wait events used by their
            // handlers are closed. The logger is released last so every step above can still log.
            try
            {
                Log("CleanUp", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");

                m_boolIsCleanupCalledSend = true;
                m_boolIsCleanupCalledRecv = true;

                if (m_qSendAsyncData != null)
                {
                    m_qSendAsyncData.Shutdown();
                    m_qSendAsyncData = null;
                }

                if (m_qReceiveAsyncData != null)
                {
                    m_qReceiveAsyncData.Shutdown();
                    m_qReceiveAsyncData = null;
                }

                if (mServerConectionThread != null)
                {
                    // The connection thread is cleaned up and aborted, which also ends any pending
                    // ping or reconnect chain. The disconnect thread is only cleaned up.
                    mServerConectionThread.Cleanup();
                    mServerConectionThread.Abort();
                    // With these fields cleared, a later Login or LogOff fails inside its try
                    // block and returns TR_E_LOGON_FAILED or TR_E_LOGOFF_FAILED.
                    mServerConectionThread = null;
                }

                if (mServerDisconnectThread != null)
                {
                    mServerDisconnectThread.Cleanup();
                    mServerDisconnectThread = null;
                }

                if (mConnectWaitEvent != null)
                {
                    mConnectWaitEvent.Close();
                    mConnectWaitEvent = null;
                }

                if (mDisconnectWaitEvent != null)
                {
                    mDisconnectWaitEvent.Close();
                    mDisconnectWaitEvent = null;
                }

                if (mPingTimeoutEvent != null)
                {
                    mPingTimeoutEvent.Close();
                    mPingTimeoutEvent = null;
                }

                if (mReconnectTimeoutEvent != null)
                {
                    mReconnectTimeoutEvent.Close();
                    mReconnectTimeoutEvent = null;
                }

                if (m_qSendAsyncData != null)
                {
                    m_qSendAsyncData.Shutdown();
                    m_qSendAsyncData = null;
                }

                if (m_qReceiveAsyncData != null)
                {
                    m_qReceiveAsyncData.Shutdown();
                    m_qReceiveAsyncData = null;
                }

                if (htblClients != null)
                {
                    // Clearing drops all client and routing callbacks. ReceiveEventThread and
                    // UnsubscribeCB check for a null table, and a later SubscribeCB returns the
                    // subscription failure code.
                    htblClients.Clear();
                    htblClients = null;
                }

                if (htblServerRouting != null)
                {
                    htblServerRouting.Clear();
                    htblServerRouting = null;
                }

                mUserDetail = null;
                m_lRequestID = 0;
                m_lInstanceID = 0;
                m_objSetLogLevel = null;

                m_objServerConnectInfo = null;
                m_objLockServerStatus = null;
                m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.NONE;
                mConnectWaitEvent = null;
                mDisconnectWaitEvent = null;
                mPingTimeoutEvent = null;
                mReconnectTimeoutEvent = null;

                if (mServerConectionThread != null)
                {
                    mServerConectionThread.Cleanup();
                    mServerConectionThread = null;
                }

                if (m_objServer != null)
                {
                    // Abort tears the channel down at once without a graceful close exchange. It
                    // does not log the session off on the server; that happens only through
                    // LogOff.
                    m_objServer.Abort();
                    m_objServer = null;
                }

                if (m_objLogger != null)
                {
                    // The logger is released last; from here on, Log writes to Trace only.
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }
                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ManageServer:CleanUp:" + ex.Message);
                // An exception stops the teardown at that step, and the resources after it stay in
                // place.
                return Sybenex.Runtime.Types.TRESULT.TR_E_FAIL;
            }
        }

        /// <summary>
        /// This function creates the proxy to the server service
        /// </summary>
        /// <param name="strIPAddress"></param>
        /// <param name="iPortNumber"></param>
        private void GetServerObject(
            string strIPAddress,
            int iPortNumber
            )
        {
            // set the IPAddress(or Host name) and Port Number of the server machine
            try
            {
                // Builds the proxy three ways in turn, each tried only if the one before left
                // m_objServer null. First the first IPv4 address from GetHostEntry, then the first
                // IPv4 address from GetHostAddresses, then the host string as given.
                Trace.WriteLine("Entering GetServerObject()");
                // Host and port are stored before resolving because GetConfigServiceService,
                // called at the end, builds its endpoint from these fields with the unresolved
                // host.
                m_strServerIPAddress = strIPAddress;
                m_iServerPortNumber = iPortNumber;
                // Any previous proxy is aborted first, so the three attempts below start from a
                // null proxy.
                if (m_objServer != null)
                {
                    m_objServer.Abort();
                    m_objServer = null;
                }
                Trace.WriteLine("@@GetServerObject :: Host Name = " + m_strServerIPAddress);

                // The InstanceContext wraps this object as the duplex callback target. Server
                // callbacks on the channel are dispatched to this instance's
                // IServerServiceCallback methods.
                InstanceContext callback = new InstanceContext(this);
                NetTcpBinding NetBinding = GlobalSettings.WCFSettings.GetNetTcpBinding;
                // Without a binding no proxy is built, and MakeServerConnection then reports
                // TR_E_NW_PROVIDER_NOT_READY.
                if (NetBinding == null)
                {
                    Log("GetServerObject", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "GlobalSettings.WCFSettings.GetNetTcpBinding is null");
                    return;
                }

                #region Resolve using GetHostEntry

                if (m_objServer == null)
                {
                    try
                    {
                        // Note this is alternative of using GetHostAddresses and it will be more efficient
                        // when DNS server do not have host bindngs or entries in it
                        System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(m_strServerIPAddress);

                        foreach (var item in host.AddressList)
                        {
                            Trace.WriteLine("@@GetServerObject :: IP Address List = " + item);
                        }

                        // Comparing the address family through ToString matches only InterNetwork
                        // entries, so IPv6 addresses are skipped. A list with an IPv6 address
                        // before an IPv4 one yields the IPv4 one.
                        var q = from x in host.AddressList
                                where x.AddressFamily.ToString() == System.Net.Sockets.AddressFamily.InterNetwork.ToString()
                                select x.ToString();

                        var firstSelectedIPAddresString = q.FirstOrDefault();
                        strIPAddress = firstSelectedIPAddresString;

                        Trace.WriteLine("@@GetServerObject :: GetHostEntry :: Resolved host name = " + strIPAddress);
                        string endpointAddress = "net.tcp://" + strIPAddress + ":" + iPortNumber + "/SybenexServices";

                        Trace.WriteLine("@@GetServerObject :: End Point Address = " + endpointAddress);
                        EndpointAddress endPoint = new EndpointAddress(endpointAddress);
                        // Constructing the client does not connect; the channel opens on the first
                        // call. An unreachable host therefore shows up later, as an exception from
                        // Login inside MakeServerConnection.
                        m_objServer = new ServerServiceClient(callback, NetBinding, endPoint);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("@@GetServerObject :: Failed to create server object using GetHostEntry :: " + ex.ToString());
                        m_objServer = null;
                    }
                }

                #endregion

                #region Resolve using GetHostAddresses

                if (m_objServer == null)
                {
                    try
                    {
                        // To be fail-safe we will try to create server objec in three ways
                        // 1. Using Dns.GetHostEntry
                        // 2. Using Dns.GetHostAddresses
                        // 3. Try to use server host name if failed above two
                        System.Net.IPAddress[] address = System.Net.Dns.GetHostAddresses(m_strServerIPAddress);
                        if (address != null)
                        {
                            // When no IPv4 address is returned, FirstOrDefault yields null and
                            // ToString throws. The catch turns that into a null proxy, and the
                            // third way is tried.
                            strIPAddress = address.Where((x) => x.AddressFamily.ToString() ==
                                System.Net.Sockets.AddressFamily.InterNetwork.ToString()).FirstOrDefault().ToString();

                            Trace.WriteLine("@@GetServerObject :: GetHostAddresses :: Resolved host name = " + strIPAddress);
                            string endpointAddress = "net.tcp://" + strIPAddress + ":" + iPortNumber + "/SybenexServices";

                            Trace.WriteLine("@@GetServerObject :: End Point Address = " + endpointAddress);
                            EndpointAddress endPoint = new EndpointAddress(endpointAddress);
                            m_objServer = new ServerServiceClient(callback, NetBinding, endPoint);
                        }
                        else
                        {
                            Trace.WriteLine("@@GetServerObject :: IP Address List is empty");
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("@@GetServerObject :: Failed to create server object using GetHostAddresses :: " + ex.ToString());
                        m_objServer = null;
                    }

                }

                #endregion

                #region Failover to use Host Name instead resolving IP address
                // Last resort: the host string goes into the endpoint unchanged, and name
                // resolution is left to the channel.
                if (m_objServer == null)
                {
                    Trace.WriteLine("@@GetServerObject :: Not resolved :: host name = " + m_strServerIPAddress);
                    string endpointAddress = "net.tcp://" + m_strServerIPAddress + ":" + iPortNumber + "/SybenexServices";

                    Trace.WriteLine("@@GetServerObject :: End Point Address = " + endpointAddress);
                    EndpointAddress endPoint = new EndpointAddress(endpointAddress);
                    m_objServer = new ServerServiceClient(callback, NetBinding, endPoint);
                }

                #endregion

                // Handlers are attached to the new proxy's channel. The Closed handler aborts and
                // clears m_objServer, so the next MakeServerConnection builds a fresh proxy.
                m_objServer.InnerChannel.Faulted += new EventHandler(InnerChannel_Faulted);
                m_objServer.InnerChannel.Closed += new EventHandler(InnerChannel_Closed);
                m_objServer.InnerChannel.Closing += new EventHandler(InnerChannel_Closing);

                // The configuration service agent is rebuilt with every new proxy, so it follows
                // any change of host or port.
                GetConfigServiceService();


                if (m_objServer == null)
                {
                    Trace.WriteLine("Failed to create server proxy");
                    Log("GetServerObject", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Server object not created");
                }
                else
                {
                    Trace.WriteLine("Server proxy created succesfully");
                    Log("GetServerObject", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Server object created");
                }
            }
            catch (Exception ex)
            {
                // Failures in the last way or while wiring the handlers are only traced. Callers
                // notice them through the state of m_objServer.
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Only logs; the proxy itself is dealt with in the Closed handler.
        /// </summary>
        void InnerChannel_Closing(object sender, EventArgs e)
        {
            try
            {
                Trace.WriteLine("Closing ServerServiceClient");
                Log("InnerChannel_Closing", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Closing ServerServiceClient");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Closing ServerServiceClient" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs when the proxy's channel closes. The field is cleared even if Abort throws, so the
        /// next MakeServerConnection sees null and builds a new proxy.
        /// </summary>
        void InnerChannel_Closed(object sender, EventArgs e)
        {
            try
            {
                Trace.WriteLine("Closed ServerServiceClient");
                Log("InnerChannel_Closed", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Closed ServerServiceClient");
                if (m_objServer != null)
                {
                    m_objServer.Abort();
                    m_objServer = null;
                }
            }
            catch (Exception ex)
            {
                m_objServer = null;
                Trace.WriteLine("Closing ServerServiceClient" + ex.ToString());
            }
        }

        /// <summary>
        /// Only logs. A faulted proxy is replaced when MakeServerConnection finds its State is
        /// Faulted, and a failing ping moves the session into reconnecting.
        /// </summary>
        void InnerChannel_Faulted(object sender, EventArgs e)
        {
            try
            {
                Trace.WriteLine("Faulted ServerServiceClient");
                Log("InnerChannel_Faulted", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Faulted ServerServiceClient");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Closing ServerServiceClient" + ex.ToString());
            }
        }

        /// <summary>
        /// Connection-thread handler for the connect event raised by Login; sender carries the
        /// ServerConnectInfo and data the previous client id. It posts the outcome into
        /// mConnectResult and mUserDetail and sets mConnectWaitEvent on every path so Login can
        /// return. On success it starts the ping chain.
        /// </summary>
        private void OnServerConnect(Object sender, Object data)
        {
            string strFuncName = "OnServerConnect";

            try
            {
                // Missing connect info fails at once with TR_E_LOGON_FAILED, without reaching
                // MakeServerConnection.
                if (sender == null)
                {
                    mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGON_FAILED;
                    mUserDetail = null;
                    mConnectWaitEvent.Set();
                    return;
                }
                Sybenex.Runtime.Types.ServerConnectInfo objServerConnectInfo = (Sybenex.Runtime.Types.ServerConnectInfo)sender;
                string strClientId = String.Empty;
                // A null id becomes an empty string, which MakeServerConnection treats as no
                // earlier session to migrate.
                if (data != null)
                    strClientId = (String)data;

                mConnectResult = MakeServerConnection(objServerConnectInfo, strClientId, out mUserDetail);

                // The wait event is set before the ping is scheduled, so Login returns without
                // waiting on anything ping-related.
                mConnectWaitEvent.Set();
                // A client version mismatch is a successful login with a warning, so it is handled
                // the same as TR_OK.
                if (mConnectResult == Sybenex.Runtime.Types.TRESULT.TR_OK ||
                    mConnectResult == Sybenex.Runtime.Types.TRESULT.TR_S_CLIENT_VERSION_NOT_MATCHING)
                {
                    // MakeServerConnection sets CONNECTED on success, so this check holds right
                    // after a good login. The first ping event starts the chain that each
                    // successful ping renews.
                    if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                    {
                        m_iReconnectAttemptIndex = 0;
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_PING_EVENT");
                        mServerConectionThread.SetEvent(RAISE_PING_EVENT);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception still posts TR_E_LOGON_FAILED and sets the event, because Login
                // waits on it with no timeout.
                Trace.WriteLine("ManageServer:" + strFuncName + ":" + ex.Message);
                // Set the wait event and notify the Caller
                mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGON_FAILED;
                mConnectWaitEvent.Set();
            }
        }

        /// <summary>
        /// Connection-thread handler for one reconnect attempt. A failed ping raises it,
        /// ExecuteCommand raises it when the status is DISCONNECTED, and it raises itself after
        /// each failed attempt, so retries form a chain of events rather than a loop.
        /// </summary>
        private void OnServerReconnect(Object sender, Object data)
        {
            string strFuncName = "OnServerReconnect";

            try
            {
                Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");

                // A connect may have succeeded in the meantime. A pending reconnect event then
                // only restarts the ping chain.
                if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                {
                    // No need to continue
                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM,
                        "Already connected to server. Hence exiting. Raising RAISE_PING_EVENT");
                    m_iReconnectAttemptIndex = 0;
                    mServerConectionThread.SetEvent(RAISE_PING_EVENT);
                    return;
                }

                {
                    // The first attempt of a cycle switches to RECONNECTING and notifies once;
                    // later attempts find RECONNECTING already set and skip this.
                    // MakeServerConnection keeps RECONNECTING rather than writing CONNECTING, and
                    // uses it to move callbacks to the new client id.
                    if (m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING)
                    {
                        // To Indicate Re-Connect is in progress
                        m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING;

                        {
                            if (OnSybenexServerStatusCallback != null)
                            {
                                Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.RECONNECTING");
                                OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING);
                            }
                        }
                    }
                }

                Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Reconnect server : Attempt" + Convert.ToString(m_iReconnectAttemptIndex));
                // Uses the connect info and client id saved by the last MakeServerConnection, so
                // no caller input is needed.
                mConnectResult = MakeServerConnection(m_objServerConnectInfo, m_strPrevClientID, out mUserDetail);

                #region Raise Connection Event
                // As status is changed to disconnected invalid authentication
                if (mConnectResult == Sybenex.Runtime.Types.TRESULT.TR_E_INVALIDUSER && OnSybenexServerStatusCallback != null)
                {
                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.DISCONNECTED_INVALID_AUTHENTICATION");
                    OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED_INVALID_AUTHENTICATION);
                }

                if (mConnectResult == Sybenex.Runtime.Types.TRESULT.TR_OK ||
                    mConnectResult == Sybenex.Runtime.Types.TRESULT.TR_S_CLIENT_VERSION_NOT_MATCHING)
                {
                    // On success the attempt index resets and the ping chain resumes.
                    if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                    {
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Reconnect server : Attempt" + Convert.ToString(m_iReconnectAttemptIndex) + " Succeeded");
                        // Connection successfull. The reset to zero
                        m_iReconnectAttemptIndex = 0;
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_PING_EVENT");
                        // Raise event for ping checking
                        mServerConectionThread.SetEvent(RAISE_PING_EVENT);
                        return;
                    }
                }

                // In case the reconnect count is -1, retries go on without limit
                if (m_iReconnectCount != -1 && m_iReconnectAttemptIndex > (m_iReconnectCount - 1))
                {
                    // TR_E_LOGON_FAILED stays in mConnectResult and subscribers see DISCONNECTED.
                    // A later ExecuteCommand call starts a new cycle.
                    mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGON_FAILED;
                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Reconnect server : Disconnected");
                    // Status is updated as disconnected after the max retries
                    m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED;

                    if (OnSybenexServerStatusCallback != null)
                    {
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.DISCONNECTED");
                        OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED);
                    }
                }
                // In case of failure wait the configured interval and raise the RECONNECT event back
                else
                {
                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Reconnect server : Attempt" + Convert.ToString(m_iReconnectAttemptIndex) + " Failed");
                    m_iReconnectAttemptIndex++;       // Incriment the reconnect attempt count
                    // The event is only a delay here. Resetting it afterwards keeps a signal that
                    // arrived during the wait from cutting the next delay short.
                    mReconnectTimeoutEvent.WaitOne(m_iReconnectInterval, false);
                    mReconnectTimeoutEvent.Reset();
                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_RECONNECT_EVENT");
                    // Raising the event again lets this handler return, and the next attempt runs
                    // as a fresh dispatch on the connection thread.
                    mServerConectionThread.SetEvent(RAISE_RECONNECT_EVENT);
                }
                #endregion
                
            }
            catch (Exception ex)
            {
                // An exception here ends the chain without raising another reconnect event, and it
                // is only traced.
                Trace.WriteLine("ManageServer:" + strFuncName + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Connection-thread handler for one ping cycle. It waits, calls IsAlive with the current
        /// client id, then either schedules the next ping or, on failure, marks the session
        /// DISCONNECTED and starts reconnecting.
        /// </summary>
        private void OnServerPing(Object sender, Object data)
        {
            string strFuncName = "OnServerPing";

            try
            {
                // Proceed to Ping only if server is connected
                if (m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                {
                    return;
                }

                bool boolPingFailed = false;

                // Timeout set or failed to connect
                mPingTimeoutEvent.WaitOne(m_iPingInterval, false);
                // Reset after the wait so a signal that arrived during it does not skip the next
                // wait.
                mPingTimeoutEvent.Reset();

                // Only general exceptions are retried, each followed by a five-second sleep, so
                // three in a row add about 15 seconds before the ping counts as failed. A false
                // answer, a socket error or a faulted channel fail at once.
                int iNumOfRepeats = 3;  // Number of times to repeat during exceptions
                int iSleepIntervalWhileRepeat = 5000;   // Five seconds
                for (int i = 0; i < iNumOfRepeats; i++)
                {
                    try
                    {
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Ping - start - i=" + i);
                        if (m_objServer.IsAlive(m_strPrevClientID))
                        {
                            boolPingFailed = false;
                            // Log it
                            Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Ping - server alive");
                            Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_PING_EVENT");
                            // A live server schedules the next ping, which keeps the chain running
                            // for as long as the server answers.
                            mServerConectionThread.SetEvent(RAISE_PING_EVENT);
                        }
                        else
                        {
                            // A false answer counts as a failure without any retry.
                            boolPingFailed = true;
                        }
                        break;  // Successfull, hence break from the loop
                    }
                    catch(System.Net.Sockets.SocketException ex)
                    {
                        boolPingFailed = true;

                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Ping - server not available");
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
                        break;
                    }
                    catch (System.ServiceModel.CommunicationObjectFaultedException ex)
                    {
                        // This is special case of ServiceChannel aborted,
                        // This can happen sometimes and no need to retry, just break with failed
                        boolPingFailed = true;

                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Ping - server not available - in faulted state");
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
                        break;
                    }
                    catch (Exception ex)
                    {
                        boolPingFailed = true;

                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Ping - server not available - General Catch block - Repeat count = " + i);
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
                        Thread.Sleep(iSleepIntervalWhileRepeat);
                    }
                }

                #region Ping Failed - Raise Connection REConenction Event
                // On failure the status goes to DISCONNECTED first and subscribers are told. The
                // reconnect handler then switches to RECONNECTING and notifies again, so
                // subscribers see DISCONNECTED followed by RECONNECTING.
                if (boolPingFailed == true)
                {
                    // Raising SYBENEX_SERVER_STATUS.DISCONNECTED because while Rpc
                    // It updated as Faulted status and failed to raise
                    // the connection failure event. To fix
                    m_enumServerStatus =
                        Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED;
                    if (OnSybenexServerStatusCallback != null)
                    {
                        Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.DISCONNECTED");
                        OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED);
                    }

                    Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_RECONNECT_EVENT");
                    mServerConectionThread.SetEvent(RAISE_RECONNECT_EVENT);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ManageServer:" + strFuncName + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Disconnect-thread handler raised by LogOff with the client id as data. It logs off on
        /// the server, posts the result in mConnectResult and sets mDisconnectWaitEvent on each
        /// exit so LogOff can continue.
        /// </summary>
        private void OnServerDisconnect(Object sender, Object data)
        {
            string strFuncName = "OnServerDisconnect";

            // The configuration agent is cleared first, so the ConfigurationServiceAgent property
            // builds a new one on its next read.
            try
            {
                // Reset service agent objects
                mConfigurationServiceAgent = null;

                Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER H1");
                // LogOff always passes a client id, so a null here fails with TR_E_LOGOFF_FAILED.
                if (data == null)
                {
                    mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGOFF_FAILED;
                    mDisconnectWaitEvent.Set();
                    return;
                }
                string strClientId = (String)data;
                m_iReconnectAttemptIndex = 0;       // Resetting the index while setting up new connection
                // A failed server logoff leaves the status unchanged here; LogOff sets
                // DISCONNECTED itself afterwards.
                mConnectResult = m_objServer.LogOff(strClientId);
                if (mConnectResult != Sybenex.Runtime.Types.TRESULT.TR_OK)
                {
                    Trace.WriteLine("ManageServer:" + strFuncName + ":Logoff failed");
                    mDisconnectWaitEvent.Set();
                    return;
                }

                mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_OK;
                m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED;

                mDisconnectWaitEvent.Set();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ManageServer:" + strFuncName + ":" + ex.Message);
                mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGOFF_FAILED;
                mDisconnectWaitEvent.Set();
            }
        }

        /// <summary>
        /// This function does the actual logic of making the server connection
        /// </summary>
        /// <param name="objServerConnectInfo"></param>
        /// <param name="strPrevClientID"></param>
        /// <param name="objCUser"></param>
        /// <returns></returns>
        private Sybenex.Runtime.Types.TRESULT MakeServerConnection(
            Sybenex.Runtime.Types.ServerConnectInfo objServerConnectInfo,
            string strPrevClientID,
            out Sybenex.Runtime.Types.CUserDetails objCUser)
        {
            // Called only on the connection thread, from the connect and reconnect handlers. It
            // maps every exception to a TRESULT code instead of throwing.
            Sybenex.Runtime.Types.TRESULT enumTresult = Sybenex.Runtime.Types.TRESULT.TR_OK;
            Sybenex.Runtime.Types.SessionData objSession = null;
            objCUser = null;

            try
            {
                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");

                objCUser = new Sybenex.Runtime.Types.CUserDetails();

                // The proxy is rebuilt on a first connect, a changed host or port, or a missing or
                // faulted proxy. A later login to the same host and port reuses a proxy that is
                // open or not yet opened.
                bool boolCreateNewRemoteInstance = false;
                if (m_objServerConnectInfo == null)
                {
                    boolCreateNewRemoteInstance = true;
                }
                else if (m_objServerConnectInfo.IPAddress != objServerConnectInfo.IPAddress ||
                    m_objServerConnectInfo.PortNumber != objServerConnectInfo.PortNumber)
                {
                    boolCreateNewRemoteInstance = true;
                }
                else if (m_objServer == null || m_objServer.State == CommunicationState.Faulted)
                {
                    boolCreateNewRemoteInstance = true;
                }

                if (boolCreateNewRemoteInstance)
                {
                    GetServerObject(objServerConnectInfo.IPAddress, objServerConnectInfo.PortNumber);
                }

                // On this early return the new connect info is not stored, so reconnect attempts
                // keep using the previous info.
                if (m_objServer == null)
                {
                    Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Server remoting object creation failed");
                    return Sybenex.Runtime.Types.TRESULT.TR_E_NW_PROVIDER_NOT_READY;
                }


                // Info and id are stored before the login call, so a failed login still leaves
                // them for the reconnect handler.
                m_objServerConnectInfo = objServerConnectInfo;
                m_strPrevClientID = strPrevClientID;


                // Set the server status to connecting
                if (m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING)
                {
                    m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTING;
                }

                objSession = new Sybenex.Runtime.Types.SessionData();
                objSession.DomainName = objServerConnectInfo.DomainName;
                objSession.UserName = objServerConnectInfo.UserName;
                objSession.Password = objServerConnectInfo.Password;
                objSession.WorkstationName = objServerConnectInfo.WorkstationName;
                objSession.IsWindowsAuthentication = objServerConnectInfo.IsWindowsAuthentication;
                objSession.InstanceNumber = objServerConnectInfo.InstanceNumber;
                // OperatorNumber is sent as 0 on every login.
                objSession.OperatorNumber = 0;
                objSession.LanguageName = objServerConnectInfo.LanguageName;
                objSession.ClientVersion = m_strClientVersion;
                objSession.ProductID = objServerConnectInfo.ProductID;
                objSession.SubsystemID = objServerConnectInfo.SubsystemID;

                System.Diagnostics.Trace.WriteLine("12345: Calling Server.Login()");
                // The server answers with user details whose Result carries the outcome. A channel
                // or timeout failure throws instead, and the catch blocks below map it.
                objCUser = m_objServer.Login(objSession);
                enumTresult = objCUser.Result;

                if (enumTresult == Sybenex.Runtime.Types.TRESULT.TR_OK ||
                    enumTresult == Sybenex.Runtime.Types.TRESULT.TR_S_CLIENT_VERSION_NOT_MATCHING)
                {
                    // Check client already exist & clean-ups have to be performed etc.,
                    if (strPrevClientID != String.Empty &&
                        m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING)
                    {
                        // As client id is updated. Must delete old client & update the new client & routing information
                        // Positions of the code updated because of bug in WCF. Dont change it
                        try
                        {
                            // A failed or throwing logoff of the old session is only logged, and
                            // the new session goes ahead.
                            if (m_objServer.LogOff(strPrevClientID) == Sybenex.Runtime.Types.TRESULT.TR_OK)
                            {
                                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Logoff for previous client succeeded");
                            }
                            else
                            {
                                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Logoff for previous client FAILED");
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Logoff for previous client FAILED with exception." + ex.Message);
                        }
                        // Positions of the code updated because of bug in WCF. Dont change it
                        lock (htblClients)
                        {
                            // The Hashtable indexer adds or overwrites the new key with the same
                            // inner table object, so old and new ids share it and the old key
                            // remains. If the old id had no entry, the new id maps to null.
                            htblClients[objCUser.sClientId] = htblClients[strPrevClientID];
                        }
                        lock (htblServerRouting)
                        {
                            htblServerRouting[objCUser.sClientId] = htblServerRouting[strPrevClientID];
                        }

                        if (OnSybenexNotifyClientIDCallback != null && objCUser != null)
                        {
                            // Subscribers get the new client id so they can use it in later
                            // requests.
                            OnSybenexNotifyClientIDCallback(objCUser);
                        }
                    }

                    // Set the status to connected
                    m_strPrevClientID = objCUser.sClientId;
                    // The new id was stored just above, before CONNECTED is set and the callback
                    // runs, so IsClientAlive, the ping and any later reconnect use it.
                    m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED;

                    if (OnSybenexServerStatusCallback != null)
                    {
                        Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.CONNECTED");
                        OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED);
                    }

                    Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "::END");
                }
                else
                {
                    // On a refused login the status stays CONNECTING or RECONNECTING, and no
                    // status callback is raised here.
                    Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Login failed");
                    return enumTresult;
                }

                return enumTresult;
            }

            catch (System.Net.Sockets.SocketException SocketEx)
            {
                // SocketException and CommunicationException both map to
                // TR_E_NW_PROVIDER_NOT_READY. The latter includes endpoint-not-found and
                // faulted-channel errors.
                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Login failed :: " + SocketEx.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_NW_PROVIDER_NOT_READY;

            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Login failed :: " + commEx.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_NW_PROVIDER_NOT_READY;
            }
            catch (TimeoutException timeoutex)
            {
                // A call timeout raises TimeoutException, which is not a CommunicationException,
                // so it gets its own TR_E_TIMEOUT code.
                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Login failed :: " + timeoutex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_TIMEOUT;
            }
            catch (Exception ex)
            {
                Log("MakeServerConnection", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Login failed :: " + ex.Message);
                // Any other failure, such as a null reference from missing connect info, maps to
                // TR_E_LOGON_FAILED.
                return Sybenex.Runtime.Types.TRESULT.TR_E_LOGON_FAILED;
            }
            
        }

        /// <summary>
        /// This function sends the client logon object to the server and gets the user information.
        /// </summary>
        /// <param name="objServerConnectInfo"></param>
        /// <param name="strPrevClientID"></param>
        /// <param name="objCUser"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT Login(
            Sybenex.Runtime.Types.ServerConnectInfo objServerConnectInfo,
            string strPrevClientID,
            out Sybenex.Runtime.Types.CUserDetails objCUser)
        {
            // Blocking entry point. It hands the connect work to the connection thread and waits
            // on mConnectWaitEvent, with no timeout, until OnServerConnect posts the result.
            objCUser = null;

            try
            {
                // LogOff aborts both threads, so a login after a logoff starts them again here.
                if (!mServerConectionThread.isThreadRunning)
                {
                    mServerConectionThread.Start();
                }
                if (!mServerDisconnectThread.isThreadRunning)
                {
                    mServerDisconnectThread.Start();
                }

                // Reset the Login Wait Event
                mConnectWaitEvent.Reset();
                // Raising Event to start connection to server in different thread
                Log("Login", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_CONNECT_EVENT");
                // The connect info travels as the event's sender and the previous id as its data.
                // The reset just before keeps a stale signal from ending the wait early.
                mServerConectionThread.SetEvent(RAISE_CONNECT_EVENT, objServerConnectInfo, strPrevClientID);
                // Waiting for connection to setup in  different thread
                mConnectWaitEvent.WaitOne();
                // Reset Event
                mConnectWaitEvent.Reset();
                // Getting the result
                objCUser = mUserDetail;
                // OnServerConnect wrote mUserDetail and mConnectResult before setting the event,
                // so they hold this login's outcome.
                return mConnectResult;
            }
            catch(Exception ex)
            {
                Log("Login", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Login failed :: " + ex.Message);
                // An exception while raising or waiting returns TR_E_LOGON_FAILED and leaves the
                // out parameter null.
                return Sybenex.Runtime.Types.TRESULT.TR_E_LOGON_FAILED;
            }
        }

        /// <summary>
        /// This function logs the client off from the server
        /// </summary>
        /// <param name="strClientId"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT LogOff(string strClientId)
        {
            // The action depends on the status. NONE, CONNECTING or CONNECTED run a server logoff
            // on the disconnect thread. DISCONNECTED returns at once. RECONNECTING stops the
            // retries without contacting the server.
            try
            {
                {
                    // As mDisconnectWaitEvent only raised in caseof user disconnection
                    // This is safe to put condition like this

                    if (m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED &&
                        m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING)
                    {
                        // The client id goes as event data; OnServerDisconnect reads it and calls
                        // the server.
                        Log("LogOff", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_DISCONNECT_EVENT");
                        mServerDisconnectThread.SetEvent(RAISE_DISCONNECT_EVENT, null, strClientId);
                        Log("LogOff", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "SetEvent done");
                        // Added some amount of extra time for processing. A logoff that has not
                        // ended by then has failed.
                        if (!mDisconnectWaitEvent.WaitOne(30000, false))
                        {
                            // After 30 seconds without a signal the result is TR_E_LOGOFF_FAILED.
                            // Otherwise the value posted by OnServerDisconnect is returned.
                            mConnectResult = Sybenex.Runtime.Types.TRESULT.TR_E_LOGOFF_FAILED;
                        }
                        mDisconnectWaitEvent.Reset();
                        // Aborting both threads ends the ping or reconnect chain. The status then
                        // becomes DISCONNECTED whatever the server answered.
                        mServerDisconnectThread.Abort();
                        mServerConectionThread.Abort();
                        m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED;

                        if (OnSybenexServerStatusCallback != null)
                        {
                            Log("LogOff", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising SYBENEX_SERVER_STATUS.DISCONNECTED");
                            OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED);
                        }

                        return mConnectResult;
                    }
                    else if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED)
                    {
                        // Handling closed connection by self. Do not need to close connection second time on shutdown
                        return Sybenex.Runtime.Types.TRESULT.TR_OK;
                    }
                    else  // case for: m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.RECONNECTING
                    {
                        //Hang - up the Re-connecting and update state as disconnected
                        m_iReconnectAttemptIndex = 0;
                        // A reconnect cycle is cut off by aborting the threads. Unlike the branch
                        // above, no status callback is raised on this path.
                        m_enumServerStatus = Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED;

                        mDisconnectWaitEvent.Reset();
                        mServerDisconnectThread.Abort();
                        mServerConectionThread.Abort();

                        return Sybenex.Runtime.Types.TRESULT.TR_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                Log("LogOff", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Logoff failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_LOGOFF_FAILED;
            }
        }

        /// <summary>
        /// Function returns the request ID
        /// </summary>
        /// <returns></returns>
        public long GetRequestID()
        {
            // Request ids start at 1 after construction or CleanUp and rise by one per call; the
            // increment is atomic, so concurrent callers get different ids.
            return Interlocked.Increment(ref m_lRequestID);
        }

        /// <summary>
        /// Function returns the Instance ID
        /// </summary>
        /// <returns></returns>
        public long GetInstanceID()
        {
            // The first call after construction or CleanUp returns 1, the next returns 2, and so
            // on.
            m_lInstanceID++;
            return m_lInstanceID;
        }

        /// <summary>
        /// This function sends the RequestData object to the server
        /// </summary>
        /// <param name="objRequestData"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT FilterCommand(Sybenex.Runtime.Types.RequestData objRequestData, out long lRequestID)
        {
            // lRequestID stays 0 only if the failure comes before an id is drawn.
            lRequestID = 0;

            try
            {
                Log("FilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                // Ids come from the same counter as ExecuteCommand, so a subscription never shares
                // an id with a queued request.
                lRequestID = GetRequestID();
                objRequestData.RequestID = lRequestID;

                // Unlike ExecuteCommand, this calls the server synchronously on the caller's
                // thread with no status check. A missing or faulted proxy raises an exception that
                // maps to TR_E_FILTER_COMMAND_FAILED.
                Sybenex.Runtime.Types.TRESULT enumTresult = m_objServer.Subscribe(objRequestData);

                if(enumTresult != Sybenex.Runtime.Types.TRESULT.TR_OK)
                {
                    Log("FilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Subscribtion failed");
                    return enumTresult;
                }

                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("FilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "FilterCommand failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_FILTER_COMMAND_FAILED;
            }
        }

        /// <summary>
        /// Mirrors FilterCommand with Unsubscribe. It draws a new request id for the removal and
        /// maps exceptions to TR_E_RESET_FILTER_COMMAND_FAILED.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT ResetFilterCommand(Sybenex.Runtime.Types.RequestData objRequestData, out long lRequestID)
        {
            lRequestID = 0;

            try
            {
                Log("ResetFilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                lRequestID = GetRequestID();
                objRequestData.RequestID = lRequestID;

                Sybenex.Runtime.Types.TRESULT enumTresult = m_objServer.Unsubscribe(objRequestData);

                if (enumTresult != Sybenex.Runtime.Types.TRESULT.TR_OK)
                {
                    Log("ResetFilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "UnSubscribtion failed");
                    return enumTresult;
                }

                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("ResetFilterCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "ResetFilterCommand failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_RESET_FILTER_COMMAND_FAILED;
            }
        }

        /// <summary>
        /// This function receives the ComandExecute object, makes the operation id as Request, 
        /// queues the request and returns the request id. Name of this function should be changed to QueueMessage.
        /// </summary>
        /// <param name="objRequestData"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT ExecuteCommand(Sybenex.Runtime.Types.RequestData objRequestData, out long lRequestID)
        {
            lRequestID = 0;

            try
            {
                // A null request and any status other than CONNECTED both return
                // TR_E_NOT_CONNECTED. Only DISCONNECTED, the state left after logoff or exhausted
                // retries, also starts a new reconnect cycle from attempt 0.
                if (objRequestData == null || m_enumServerStatus != Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                {
                    if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED)
                    {
                        m_iReconnectAttemptIndex = 0;
                        Log("ExecuteCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Raising RAISE_RECONNECT_EVENT");
                        mServerConectionThread.SetEvent(RAISE_RECONNECT_EVENT);
                    }
                    return Sybenex.Runtime.Types.TRESULT.TR_E_NOT_CONNECTED;
                }
                Log("ExecuteCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                // The id is set on the request before queueing, so the caller can match a
                // response's RequestId to it.
                lRequestID = GetRequestID();
                objRequestData.RequestID = lRequestID;
                // Queuing the request
                m_qSendAsyncData.EnqueueData(objRequestData);

                // TR_OK means queued, not sent. Send failures reach the client later as a dummy
                // response from SendEventThread.
                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("ExecuteCommand", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Queueing of incoming request failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_QUEUE_REQUEST_FAILED;
            }
        }

        /// <summary>
        /// This event loop thread is concentrates to do the following functions:
        /// 1. Sends RequestData objects to the server layer
        /// 2. Called when it has to send the message
        /// 3. It waits in a queue to untill the message is arrived
        /// </summary>
        /// <param name="objAsynData"></param>
        private void SendEventThread(object objAsynData)
        {
            // Runs on the send queue worker, once for each queued request.
            Sybenex.Runtime.Types.RequestData objRequestData = null;
            bool boolMakeDummyResponse = false;
            string strException;
            Sybenex.Runtime.Types.TRESULT enumTresult;

            try
            {
                Log("SendEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                strException = String.Empty;
                enumTresult = Sybenex.Runtime.Types.TRESULT.TR_OK;
                objRequestData = (Sybenex.Runtime.Types.RequestData)objAsynData;
                try
                {
                    // The status is checked again at send time because it may have changed since
                    // ExecuteCommand queued the request.
                    if (m_enumServerStatus == Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.CONNECTED)
                    {
                        Log("SendEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Sending new request to server");
                        m_objServer.Request(objRequestData);
                        boolMakeDummyResponse = false;
                    }
                    else
                    {
                        strException = "Connection with server is not available";
                        enumTresult = Sybenex.Runtime.Types.TRESULT.TR_E_NOT_CONNECTED;
                        boolMakeDummyResponse = true;
                    }
                }
                catch (Exception ex)
                {
                    Log("SendEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "SendEventThread's General catch block" + ex.Message);
                    boolMakeDummyResponse = true;
                    strException = ex.Message;
                    // An exception from Request becomes TR_E_INVOKE_METHOD_FAILED, with its
                    // message carried in the dummy response.
                    enumTresult = Sybenex.Runtime.Types.TRESULT.TR_E_INVOKE_METHOD_FAILED;
                }

                // In case of failure, create the dummy response and send it to original viewer
                // who has sent the request
                if (boolMakeDummyResponse == true)
                {
                    Log("SendEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Server Not availbale Sending dummy response");
                    // Create Dummy response
                    Sybenex.Runtime.Types.ResponseData dummyResponseData = new Sybenex.Runtime.Types.ResponseData();
                    // Message Header
                    dummyResponseData.ClientId = objRequestData.ClientID;
                    // The dummy response copies the request's header fields and Data so the
                    // subscriber can tell which request failed. For example, a request with id 7
                    // that could not be sent comes back with RequestId 7 and Result
                    // TR_E_NOT_CONNECTED.
                    dummyResponseData.ServiceType = objRequestData.ServiceID;
                    dummyResponseData.OperationName = objRequestData.OperationName;
                    dummyResponseData.RequestId = objRequestData.RequestID;
                    dummyResponseData.Data = objRequestData.Data;
                    dummyResponseData.Result = enumTresult;
                    // The dummy is delivered synchronously on this worker to the callback
                    // registered for the request's client id and service id, bypassing the receive
                    // queue. If no callback is registered the lookup throws, and the outer catch
                    // only traces it.
                    dummyResponseData.ExceptionMessage = strException;
                    // Send response
                    // By sending this either TimeOut or No Server response in the view will occur
                    // We should observe this behaviour carefully.
                    lock (htblClients)
                    {
                        ((OnSybenexCBHandler)
                        ((Hashtable)htblClients[dummyResponseData.ClientId])[dummyResponseData.ServiceType])(this, dummyResponseData);
                    }

                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ManageServer:SendEventThread:" + ex.Message);
            }
        }

        /// <summary>
        /// This function receives the Response object and queues it.As per the event control criteria
        /// the objResponseData variable will be made null. So we cant return the objResponseData instance.
        /// </summary>
        /// <param name="objResponseData"></param>
        /// <returns></returns>
        public void ReceiveData(Sybenex.Runtime.Types.ResponseData objResponseData)
        {
            // Only queues the response; dispatch happens on the receive queue worker, so the
            // calling thread returns at once.
            try
            {
                Log("ReceiveData", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");

                // A null response is still queued; ReceiveEventThread then drops it.
                if (objResponseData == null)
                {
                    Log("ReceiveData", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Logger object is null");

                }
                // Queuing the response
                m_qReceiveAsyncData.EnqueueData(objResponseData);
            }
            catch (Exception ex)
            {
                Log("ReceiveData", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Queueing of incoming receive data failed :: " + ex.ToString());
            }
        }

        /// <summary>
        /// This event loop thread is concentrates to do the following functions:
        /// 1. Receives non-RequestData objects
        /// 2. Receives objects on reconieve callback function
        /// 3. Calls the remote callback procedure
        /// </summary>
        /// <param name="objAsynData"></param>
        private void ReceiveEventThread(object objAsynData)
        {

            // Runs on the receive queue worker for each queued response and dispatches it by
            // client id and service type.
            Sybenex.Runtime.Types.ResponseData objResponseData = null;
            try
            {
                try
                {
                    Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER -- Received new response from server");
                    objResponseData = (Sybenex.Runtime.Types.ResponseData)objAsynData;

                    if (objResponseData == null)
                    {
                        Trace.WriteLine("ManageServer:ReceiveEventThread:objResponseData is NULL");
                        return;
                    }

                    #region Code to raise server status event to let conenctivity status to change
                    // Please note this is not best design. Should listen that event through
                    // a separate channel. As the channels into the server is only existing
                    // Using the same channel directly send the event
                    if (objResponseData.ServiceType == Sybenex.Runtime.Types.SESSION_TYPE.NONE)
                    {
                        // Responses with service type NONE can carry server status messages, which
                        // are mapped here to status callbacks. m_enumServerStatus itself is not
                        // changed, and other operation names fall through.
                        switch (objResponseData.OperationName)
                        {
                            case Sybenex.Runtime.Types.FUNCTION_TYPE.SERVER_EVENT_RAISE_STATUS_CONNECTING:
                                if (OnSybenexServerStatusCallback != null)
                                {
                                    OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.SERVER_CONNECTING);
                                }
                                break;

                            case Sybenex.Runtime.Types.FUNCTION_TYPE.SERVER_EVENT_RAISE_STATUS_INVALID_AUTHENTICATION:
                                if (OnSybenexServerStatusCallback != null)
                                {
                                    OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED_AUTHENTICATION_FAILED);
                                }
                                break;

                            case Sybenex.Runtime.Types.FUNCTION_TYPE.SERVER_EVENT_RAISE_STATUS_DATABASE_ERROR:
                                if (OnSybenexServerStatusCallback != null)
                                {
                                    OnSybenexServerStatusCallback(Sybenex.Runtime.Types.SYBENEX_SERVER_STATUS.DISCONNECTED_DATABASE_ERROR);
                                }
                                break;
                        }
                    }
                    #endregion

                    if (objResponseData.ServiceType == Sybenex.Runtime.Types.SESSION_TYPE.NONE)
                    {
                        Trace.WriteLine(objResponseData.ServiceType.ToString() + " ServiceType is NONE");
                        Trace.WriteLine("ManageServer:ReceiveEventThread:objResponseData.ServiceType is NONE");
                    }

                    // After CleanUp the table is null, and responses are dropped here.
                    if (htblClients == null)
                    {
                        Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "htblClients Hashtable is null");
                        return;
                    }

                    // A log-level setting carries an XML-serialized SetLogLevel in Data, and its
                    // module name decides where it goes. A name matching neither branch is stored
                    // without being delivered.
                    if (objResponseData.OperationName == Sybenex.Runtime.Types.FUNCTION_TYPE.LOG_LEVEL_SETTING)
                    {
                        Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "LOG_LEVEL_SETTING request");
                        m_objSetLogLevel = ((Sybenex.Runtime.Types.SetLogLevel)
                            Sybenex.Utilities.SybenexXmlSerializeHelper.DeserializeXmlString(
                            objResponseData.Data, typeof(Sybenex.Runtime.Types.SetLogLevel)));

                        if (m_objSetLogLevel == null)
                        {
                            Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Deserialization of server routing request string failed");
                            return;
                        }
                        // Core Interface routing change need to be sent to all viewers connected (because of singelton class)
                        if (m_objSetLogLevel.strModuleName == "SybenexCoreInterface")
                        {
                            // Server Client routing is to use to communicate with clients
                            // This list updated when client connects and it removed when it disconnects
                            if (htblServerRouting == null)
                            {
                                Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "htblServerRouting is null");
                                return;
                            }
                            // The routing callback registered for the client id named in the
                            // setting is called with its category and enable flag. A missing entry
                            // makes the call throw, and the catch only traces it.
                            lock (htblServerRouting)
                            {
                                // Call Changed in routing settings to all controllers to communicate with our clientid
                                ((OnServerRoutingChangeCBHandler)htblServerRouting[m_objSetLogLevel.strClientId])(this,
                                    m_objSetLogLevel.nCategoryId, m_objSetLogLevel.bEnable);
                            }
                        }
                        else if (m_objSetLogLevel.strModuleName == "Viewer")
                        {
                            // API Library routing - This is separte routing to use internal
                            // to communicate with ourself
                            // Send the event so that can be handled in the viewer
                            lock (htblClients) // updated this list as it is to use by functions
                            {
                                ((OnSybenexCBHandler)
                                ((Hashtable)htblClients[objResponseData.ClientId])[objResponseData.ServiceType])(this, objResponseData);
                            }
                        }

                    }
                    else
                    {
                        // Callbacks run while this lock is held. Monitor locks are re-entrant, so
                        // a callback may subscribe or unsubscribe on this same thread, while other
                        // threads doing so wait until it returns.
                        lock (htblClients) // updated this list as it is to use by functions
                        {
                            // Incoming request from server
                            // There will be situation where there will not be any callback object
                            // Some events will come post close connection
                            Object hashTable =
                                htblClients[objResponseData.ClientId];
                            // Responses for a client with no callbacks, such as ones that arrive
                            // after it unsubscribed, are logged and dropped.
                            if (hashTable == null)
                            {
                                Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "htblClients[objResponseData.ClientId] is nullService type = " + objResponseData.OperationName.ToString());
                                return;
                            }

                            Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Common response. Response client id = " + objResponseData.ClientId);
                            Hashtable objTempHashTable = (Hashtable)hashTable;

                            if (objTempHashTable == null)
                            {
                                Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "Client not in the list");
                                return;
                            }

                            // A client that has callbacks, but none for this service type, is
                            // handled the same way.
                            if (objTempHashTable[objResponseData.ServiceType] == null)
                            {
                                Trace.WriteLine(objResponseData.ServiceType.ToString() + " - ServiceType not in the list");
                                Log("ReceiveEventThread", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ServiceType not in the list");
                                return;
                            }

                            ((OnSybenexCBHandler)objTempHashTable[objResponseData.ServiceType])(this, objResponseData);
                        }// end of lock
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("ManageServer:ReceiveEventThread:" + ex.Message);
                }
            }
            finally
            {
                objResponseData = null;
            }
        }

        /// <summary>
        /// This function should be used to register the Callback for various sessions
        /// </summary>
        /// <param name="strClientID"></param>
        /// <param name="eSessionType"></param>
        /// <param name="dlgCtrlCbHandler"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT SubscribeCB(string strClientID,
            Sybenex.Runtime.Types.SESSION_TYPE eSessionType, OnSybenexCBHandler dlgCtrlCbHandler)
        {
            // The inner table for a client is created on its first subscription. Hashtable.Add
            // throws for a session type already registered for that client, so a second
            // registration returns TR_E_SYBENEX_CB_SUBSCRIPTION_FAILED and the first handler
            // stays.
            try
            {
                Log("SubscribeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                lock (htblClients)
                {
                    if (!htblClients.ContainsKey(strClientID))
                    {
                        htblClients.Add(strClientID, new Hashtable());
                    }
                    ((Hashtable)htblClients[strClientID]).Add(eSessionType, dlgCtrlCbHandler);
                }

                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("SubscribeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Subscribtion failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_SYBENEX_CB_SUBSCRIPTION_FAILED;
            }
        }

        /// <summary>
        /// This function should be used to unregister the Callback for various sessions
        /// </summary>
        /// <param name="strClientID"></param>
        /// <param name="eSessionType"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT UnsubscribeCB(string strClientID, Sybenex.Runtime.Types.SESSION_TYPE eSessionType)
        {
            // Missing client ids and session types are ignored and return TR_OK, since the
            // Hashtable indexer yields null for a missing key.
            try
            {
                Log("UnsubscribeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                // Added this code bcoz during disconnect sometimes we clean -> needs to check based on that etc.,
                if (htblClients != null)
                {
                    lock (htblClients)
                    {
                        // After a reconnect, the old and new client ids share one inner table, so
                        // removing a session type here removes it under both ids.
                        if (htblClients[strClientID] != null &&
                            ((Hashtable)htblClients[strClientID]).Contains(eSessionType))
                        {
                            ((Hashtable)htblClients[strClientID]).Remove(eSessionType);
                        }
                        // The client entry is removed once its last session type is gone.
                        if (htblClients[strClientID] != null && ((Hashtable)htblClients[strClientID]).Count == 0)
                        {
                            htblClients.Remove(strClientID);
                        }
                    }
                }
                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("UnsubscribeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Unsubscribtion failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_SYBENEX_CB_SUBSCRIPTION_FAILED;
            }
        }

        /// <summary>
        /// A delegate added twice is called twice per status change; UnSubscribeServerStatusCB
        /// removes one occurrence per call.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT SubscribeServerStatusCB(OnSybenexServerStatusCallbackHandler dlgStatusCbHandler)
        {
            Log("SubscribeServerStatusCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
            this.OnSybenexServerStatusCallback += dlgStatusCbHandler;
            return Sybenex.Runtime.Types.TRESULT.TR_OK;

        }

        /// <summary>
        /// Removing a delegate that was never added leaves the event unchanged and still returns
        /// TR_OK.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT UnSubscribeServerStatusCB(OnSybenexServerStatusCallbackHandler dlgStatusCbHandler)
        {
            Log("UnSubscribeServerStatusCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ManageServer:UnSubscribeServerStatusCB::ENTER");
            this.OnSybenexServerStatusCallback -= dlgStatusCbHandler;
            return Sybenex.Runtime.Types.TRESULT.TR_OK;
        }

        /// <summary>
        /// This function should be used to register the Callback for various sessions
        /// to handle the server routing
        /// </summary>
        /// <param name="strClientID"></param>
        /// <param name="dlgCtrlCbHandler"></param>
        /// <returns></returns>
        public Sybenex.Runtime.Types.TRESULT SubscribeServerRoutingChangeCB(
            string strClientID,
            OnServerRoutingChangeCBHandler dlgCtrlCbHandler)
        {
            // Only the first handler for a client id is kept. A later one for the same id is
            // ignored, and the call still returns TR_OK.
            try
            {
                Log("SubscribeServerRoutingChangeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
                lock (htblServerRouting) // Changed this lock timeline not to effect performance anywhere
                {
                    if (!htblServerRouting.ContainsKey(strClientID))
                    {
                        htblServerRouting.Add(strClientID, dlgCtrlCbHandler);
                    }
                }
                return Sybenex.Runtime.Types.TRESULT.TR_OK;
            }
            catch (Exception ex)
            {
                Log("SubscribeServerRoutingChangeCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, "Subscribtion failed :: " + ex.Message);
                return Sybenex.Runtime.Types.TRESULT.TR_E_SYBENEX_CB_SUBSCRIPTION_FAILED;
            }
        }

        /// <summary>
        /// Handlers added here are called on the connection thread when a reconnect changes the
        /// client id.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT SubscribeNotifyClientIDCB(OnSybenexNotifyClientIDCallbackHandler dlgNotifyClientIDHandler)
        {
            Log("SubscribeNotifyClientIDCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
            this.OnSybenexNotifyClientIDCallback += dlgNotifyClientIDHandler;
            return Sybenex.Runtime.Types.TRESULT.TR_OK;
        }

        public Sybenex.Runtime.Types.TRESULT UnSubscribeNotifyClientIDCB(OnSybenexNotifyClientIDCallbackHandler dlgNotifyClientIDHandler)
        {
            Log("UnSubscribeNotifyClientIDCB", Sybenex.Utilities.SYBENEX_LOG_TYPE.INFORM, "ENTER");
            this.OnSybenexNotifyClientIDCallback -= dlgNotifyClientIDHandler;
            return Sybenex.Runtime.Types.TRESULT.TR_OK;
        }
        #endregion
        #region IRuntimeData Members

        /// <summary>
        /// Returns the full type name of this class as a fixed string.
        /// </summary>
        public string DataType
        {
            get { return "Sybenex.ServiceAgent.SystemService.ManageServer"; }

        }

        /// <summary>
        /// Does no work and returns TR_OK.
        /// </summary>
        public Sybenex.Runtime.Types.TRESULT GetReady()
        {
            return Sybenex.Runtime.Types.TRESULT.TR_OK;
        }

        /// <summary>
        /// Runs the full CleanUp and discards its result code.
        /// </summary>
        public void Finish()
        {
            CleanUp();
        }
        #endregion

        /// <summary>
        /// Writes to the logger when it exists and always to Trace. Exceptions are swallowed so
        /// logging never makes a caller fail.
        /// </summary>
        private void Log(string strFnName, Sybenex.Utilities.SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                //Debug only
                Trace.WriteLine("12345:ManageServer : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ManageServer : Log : " + ex.Message);
            }
        }

        #region Additional Service Agent Proxy for Config

        /// <summary>
        /// Configuration Service Agent. Provides function to communicate to Configuraiton WCF service
        /// </summary>
        private Sybenex.FoundationServiceAgent.ConfigurationServiceAgent mConfigurationServiceAgent;

        /// <summary>
        /// Built lazily on first read, and built again after OnServerDisconnect clears it. It is
        /// null when no binding is available or construction failed.
        /// </summary>
        public Sybenex.FoundationServiceAgent.ConfigurationServiceAgent ConfigurationServiceAgent
        {
            get
            {
                if (mConfigurationServiceAgent == null)
                {
                    GetConfigServiceService();
                }
                return mConfigurationServiceAgent;
            }
        }

        private void GetConfigServiceService()
        {
            string strFuncName = "GetConfigServiceService";
            try
            {
                // The endpoint uses the unresolved host and the same port as the server proxy,
                // with the ConfigurationService path.
                string endpointAddress = "net.tcp://" + m_strServerIPAddress + ":" + m_iServerPortNumber + "/ConfigurationService";

                EndpointAddress endPoint = new EndpointAddress(endpointAddress);

                NetTcpBinding NetBinding = GlobalSettings.WCFSettings.GetNetTcpBinding;
                if (NetBinding == null)
                {
                    Log(
                        strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.ERROR, "Failed to initialize WCF config service agent. GlobalSettings.WCFSettings.GetNetTcpBinding is null");
                    return;
                }

                mConfigurationServiceAgent = new Sybenex.FoundationServiceAgent.ConfigurationServiceAgent(NetBinding, endPoint);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the field keeps its previous agent or null.
                Log(strFuncName, Sybenex.Utilities.SYBENEX_LOG_TYPE.EXCEPTION, 
                    strLogMessage: "Failed to initialize ConfigurationService " + ex.ToString());
            }
        }


        #endregion
    }
}
