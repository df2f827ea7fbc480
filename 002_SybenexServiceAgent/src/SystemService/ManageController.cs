/*============================================================
**
** Class:  ManageController
**
** Purpose: ManageController handles the functionality of ServierAgent tasks
**
**
===========================================================*/
using System;
using System.Threading;
using System.Diagnostics;
using System.Data;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;
using Sybenex.Utilities.SybenexErrorCode;
using Sybenex.Utilities;
using Sybenex.Utilities.Communication.Channel;
using Sybenex.Utilities.Communication.Channel.Connect;
using Sybenex.ServiceAgent.Common;
using Sybenex.ServiceAgent.Controller;
using Sybenex.Common.Types;
namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// ManageController Class
    /// </summary>
    public class ManageController
    {
        #region Private data Member
        private const string m_strClassName = "ManageController";
        /// <summary>
        /// Builds every outgoing packet and parses every incoming one. Initialize replaces it and
        /// CleanUp sets it to null, so MonitorNumber and the send methods need Initialize to have
        /// run first.
        /// </summary>
        private ControllerMsgHandler objMsgHandler = null;
        private ISybenexLogger m_objLogger = null;
        /// <summary>
        /// The single TCP client to the controller. ConnectionExists and ControllerConnect treat a
        /// null value as "no connection", and every failure path closes it and sets it back to
        /// null.
        /// </summary>
        private CTcpIPClient m_objTcpIPClientTx;
        /// <summary>
        /// Only ProcessReadData reads this state. While it is READ_STATE_CONN_WAIT, the next
        /// complete packet is parsed as the authentication reply; otherwise it is parsed as
        /// controller data. Every other value is only recorded as the methods run.
        /// </summary>
        private READ_STATE eReadState;
        /// <summary>
        /// ProcessReadData signals this when the authentication reply arrives. ControllerConnect
        /// blocks on it for up to m_iConnectionTimeoutInterval milliseconds. Because it is a
        /// manual-reset event, ControllerConnect has to reset it afterwards.
        /// </summary>
        private ManualResetEvent m_ConnectEventRaise = null;
        /// <summary>
        /// Carry-over buffer for ReadData. It holds the bytes of a packet that has not fully
        /// arrived, possibly including its two-byte length prefix, and those bytes always start at
        /// index 0. Its length also sets the largest packet IsValidPacketLength accepts; it is the
        /// same 4096 as the client buffer size.
        /// </summary>
        private byte[] StringLeft = new byte[4096];
        private bool m_boolIsCleanupCalled = false;
        /// <summary>
        /// The reconnect worker thread, or null when none is running. Every method that wakes it
        /// first starts a new one if this is null.
        /// </summary>
        private Thread m_thReconnect = null;
        /// <summary>
        /// Wakes the reconnect thread. Reconnect resets it straight after waking, so any Set made
        /// while an attempt cycle is running causes one further cycle afterwards.
        /// </summary>
        private ManualResetEvent m_eReconnect = null;
        /// <summary>
        /// Number of attempts in each reconnect cycle. A value of -1 means keep trying until
        /// connected; 0 or any other negative value means no attempt is made at all.
        /// </summary>
        private int m_iReconnectCount = 5;
        /// <summary>
        /// Milliseconds that Reconnect sleeps between attempts.
        /// </summary>
        private int m_iReconnectInterval = 5000;
        private int m_iSleepInterval = 5000;
        /// <summary>
        /// Milliseconds that ControllerConnect waits for the authentication reply before giving up.
        /// </summary>
        private int m_iConnectionTimeoutInterval = 30000;
        /// <summary>
        /// Count of valid bytes in StringLeft, counted from index 0.
        /// </summary>
        private int m_Lenleft;
        private int ActualPackLen = 0;
        /// <summary>
        /// Guards writes of m_enumServerStatus. The status is changed from the caller's thread, the
        /// reconnect thread and the TCP client's callbacks, but reads of it are not locked.
        /// </summary>
        private object m_objLockServerStatus = new object();
        /// <summary>
        /// Controller endpoint from Initialize. The TCP client is opened against this address and
        /// port, not against the address passed to Connect.
        /// </summary>
        private string m_strControllerIPAddress;
        private int m_iControllerPortNumber;
        private const string m_strColon = ":";
        /// <summary>
        /// Login values saved by Connect so the reconnect thread can repeat ControllerConnect with
        /// them on every attempt. The address saved below goes to FormAuthPacket inside the
        /// authentication packet; it is never used as the socket endpoint.
        /// </summary>
        private long m_lKeyBoardID = -1;
        private long m_lOperatorID = -1;
        private string m_strPIN;
        private string m_strIPAddress;
        private long m_lPortNum = -1;
        private long lMonitorNumber = -1;
        /// <summary>
        /// This event notifies the registered clients whenever data is received from the Controller
        /// Event is fired when data is received completly from controller
        /// </summary>
        public event OnSybenexControlCallbackHandler OnSybenexControlCallback;

        /// <summary>
        /// This event notifies the registered clients whenever conenction status changes between ServiceAgent and Controller
        /// </summary>
        public event OnSybenexControllerStatusCallbackHandler OnSybenexControllerStatusCallback;

        /// <summary>
        /// This event notifies the registered client to send previous KeyboardID
        /// </summary>
        public event OnSybenexNotifyKeyboardIDCallbackHandler OnSybenexNotifyKeyboardIDCallback;

        /// <summary>
        /// Reads and writes go straight to the message handler, so using this before Initialize or
        /// after CleanUp throws a NullReferenceException.
        /// </summary>
        public long MonitorNumber
        {
            get
            {
                return (objMsgHandler.MonitorNumber);
            }
            set
            {
                objMsgHandler.MonitorNumber = value;
            }
        }
        #endregion

        #region Call back definition
        /// <summary>
        /// Gets or Sets Server status
        /// </summary>
        private SYBENEX_SERVER_STATUS m_enumServerStatus;
        #endregion

        #region Public methods
        /// <summary>
        /// This function initializes all the internal data of ManageController
        /// </summary>
        /// <param name="strIPAddress"></param>
        /// <param name="iPortNumber"></param>
        /// <param name="strKeyCodesXMLPath"></param>
        /// <param name="dsOperationKeycodeMap"></param>
        /// <param name="dsVariableParamMap"></param>
        /// <param name="iReconnectCount"></param>
        /// <param name="iReconnectInterval"></param>
        /// <param name="iSleepInterval"></param>
        /// <param name="iConnectionTimeoutInterval"></param>
        public TRESULT Initialize(string strIPAddress, int iPortNumber, string strKeyCodesXMLPath, DataSet dsOperationKeycodeMap, DataSet dsVariableParamMap, int iReconnectCount, int iReconnectInterval, int iSleepInterval, int iConnectionTimeoutInterval)
        {
            // Initialize only prepares state; no connection opens until Connect wakes the
            // reconnect thread. The state moves to READ_STATE_START only at the very end, after
            // every step has succeeded.
            eReadState = READ_STATE.READ_STATE_INIT;
            try
            {
                m_objLogger = null;
                // A fresh logger is created on every call. Until this line, Log writes to Trace
                // instead.
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize();
                Log("Initialize", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                //Call cleanup
                if (objMsgHandler != null)
                {
                    // Calling Initialize a second time releases the previous handler before a new
                    // one is built.
                    objMsgHandler.CleanUp();
                }
                objMsgHandler = null;
                objMsgHandler = new ControllerMsgHandler();

                if (objMsgHandler == null)
                {
                    return (TRESULT.ERROR_SYBENEX_OUT_OF_MEMORY);
                }

                // A handler initialisation failure is returned unchanged, and the events, buffer
                // and endpoint set below keep their old values.
                TRESULT eTRetVal = objMsgHandler.Initialize(strKeyCodesXMLPath, dsOperationKeycodeMap, dsVariableParamMap);
                if (eTRetVal != TRESULT.S_OK)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "Initialisation of ControllerMsgHandler failed");
                    return (eTRetVal);
                }
                // The events, carry-over buffer and lock object are recreated here because CleanUp
                // sets all of them to null. After a CleanUp, Initialize must run again before
                // Connect.
                m_ConnectEventRaise = new ManualResetEvent(false);
                m_eReconnect = new ManualResetEvent(false);
                StringLeft = new byte[4096];
                m_Lenleft = 0;
                m_objLockServerStatus = new object();
                m_boolIsCleanupCalled = false;
                // The endpoint is only stored here; ControllerConnect reads it when it creates the
                // TCP client.
                m_strControllerIPAddress = strIPAddress;
                m_iControllerPortNumber = iPortNumber;
                m_iReconnectCount = iReconnectCount;
                m_iReconnectInterval = iReconnectInterval;
                m_iSleepInterval = iSleepInterval;
                m_iConnectionTimeoutInterval = iConnectionTimeoutInterval;
                eReadState = READ_STATE.READ_STATE_START;
                return (TRESULT.S_OK);
            }
            catch (Exception ex)
            {
                // Any exception, whether from the logger or the handler, is reported as
                // ERROR_SYBENEX_SUBSYSTEM_INIT_FAILED.
                Log("Initialize", SYBENEX_LOG_TYPE.EXCEPTION, "Initialisation of ManageController failed :: " + ex.Message);
                return (TRESULT.ERROR_SYBENEX_SUBSYSTEM_INIT_FAILED);
            }
        }

        /// <summary>
        /// This functions close TCPIP connection and release all allocated memory
        /// </summary>
        public TRESULT CleanUp()
        {
            // Teardown order: close the socket, drop the buffers, and set both events so any
            // blocked thread wakes. Then release the handler and abort the reconnect thread. The
            // logger is released last so every earlier step can still log.
            eReadState = READ_STATE.READ_STATE_CLOSE;
            TRESULT eCleanUpResult = TRESULT.S_OK;
            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                m_boolIsCleanupCalled = true;
                if (m_objTcpIPClientTx != null)
                {
                    m_objTcpIPClientTx.CloseConnection();
                }
                m_objTcpIPClientTx = null;
                StringLeft = null;
                m_objLockServerStatus = null;
                if (m_ConnectEventRaise != null)
                {
                    // Setting the event before nulling it releases a ControllerConnect that is
                    // waiting for the authentication reply, instead of leaving it to run into the
                    // timeout.
                    m_ConnectEventRaise.Set();
                    m_ConnectEventRaise = null;
                }
                if (m_eReconnect != null)
                {
                    // Wakes a reconnect thread that is blocked in WaitOne before it is aborted
                    // below.
                    m_eReconnect.Set();
                    m_eReconnect = null;
                }
                if (objMsgHandler != null)
                {
                    // A failed handler cleanup is returned once the rest is released too.
                    eCleanUpResult = objMsgHandler.CleanUp();
                    objMsgHandler = null;
                }
                if (m_thReconnect != null)
                {
                    Log("CleanUp", SYBENEX_LOG_TYPE.FUNCTION, "Aborting thread:: ThreadID:" + m_thReconnect.ManagedThreadId);
                    // Abort raises ThreadAbortException inside Reconnect, whose catch blocks
                    // absorb it so the thread ends without logging an error.
                    m_thReconnect.Abort();
                    m_thReconnect = null;
                }

                //Reset IP and port number
                m_strControllerIPAddress = null;
                m_iControllerPortNumber = 0;
                eReadState = READ_STATE.READ_STATE_CLOSED;
                // The state passes through READ_STATE_CLOSED and ends as READ_STATE_NONE.
                eReadState = READ_STATE.READ_STATE_NONE;
                if (m_objLogger != null)
                {
                    // From here on, Log falls back to Trace.
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }
                return (eCleanUpResult);
            }
            catch (Exception ex)
            {
                // Trace is used directly because the logger may already have been released.
                Trace.WriteLine(m_strClassName + ":CleanUp:" + ex.Message);
                return (TRESULT.ERROR_SYBENEX_SUBSYSTEM_CLEANUP_FAILED);
            }

        }

        #region COM not visible subscribe & unsubscribe fns
        /// <summary>
        /// ComVisible(false) keeps this delegate-based method out of the COM interface. Handlers
        /// added here receive every parsed controller packet from ProcessReadData.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler)
        {
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            OnSybenexControlCallback += dlgCtrlCbHandler;
            return (TRESULT.S_OK);
        }

        /// <summary>
        /// Removing a handler that was never added leaves the event unchanged.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler)
        {
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            OnSybenexControlCallback -= dlgCtrlCbHandler;
            return (TRESULT.S_OK);
        }
        #endregion

        /// <summary>
        /// Connect does not connect by itself. It saves the login values, makes sure the reconnect
        /// thread exists and signals it; that thread then calls ControllerConnect. Connect
        /// therefore returns before the outcome is known, and progress is reported through the
        /// status and keyboard ID callbacks.
        /// </summary>
        public TRESULT Connect(long lKeyBoardID, long lOperatorID, string strPIN, string strIPAddress, long lPortNum)
        {
            TRESULT eTRetVal = TRESULT.S_OK;
            try
            {
                Log("Connect", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                m_lKeyBoardID = lKeyBoardID;
                m_lOperatorID = lOperatorID;
                m_strPIN = strPIN;
                m_strIPAddress = strIPAddress;
                m_lPortNum = lPortNum;
                Log("Connect", SYBENEX_LOG_TYPE.ERROR, "Before calling calling reconnect Workstation full name -> "+ m_strIPAddress);
                // The thread is started lazily. After Disconnect has aborted it, the next Connect
                // starts a new one.
                if (null == m_thReconnect)
                {
                    StartReconnect();
                }
                // This throws if Initialize has not run, because the event is still null; the
                // catch below only logs it.
                m_eReconnect.Set();

                Log("Connect", SYBENEX_LOG_TYPE.FUNCTION, "EXIT");
            }
             catch(Exception ex)
            {
               Log("Connect", SYBENEX_LOG_TYPE.EXCEPTION, "Connection start failed :: " + ex.Message);
            }
             
            finally
            {
               // Because this runs in finally, Connect reports S_OK even when an exception was
               // caught and logged.
               eTRetVal = TRESULT.S_OK;
            }
           
            return (eTRetVal);
        }
        //method to initiate connection to controller
        public TRESULT ControllerConnect(long lKeyBoardID, long lOperatorID, string strPIN, string strIPAddress, long lPortNum)
        {
            // Runs on whichever thread calls it, usually the reconnect thread. It returns S_OK on
            // success or when a client already exists. Every failure path closes the client and
            // sets it to null before returning.
            TRESULT eTRetVal = TRESULT.S_OK;
            eReadState = READ_STATE.READ_STATE_CONNECT;
            //first check if connection already exists
            try
            {
                Log("ControllerConnect", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                // An existing client is taken as a live connection. The status is forced to
                // CONNECTED, and both callbacks repeat the handler's current KeyboardId without
                // any network traffic.
                if (m_objTcpIPClientTx != null)
                {
                    //Connection Already exists, nothing to do
                    //If Connecting from previous Monitor number
                    lock (m_objLockServerStatus)
                    {
                        m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED;
                    }
                    if (null != OnSybenexControllerStatusCallback)
                    {
                        OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED);
                    }
                    if (null != OnSybenexNotifyKeyboardIDCallback)
                    {
                        OnSybenexNotifyKeyboardIDCallback(objMsgHandler.KeyboardId);
                    }

                    return (TRESULT.S_OK);
                }
                else
                {
                    // An INVALID status is kept unchanged because it marks a call made from the
                    // reconnect loop. The finally block and ErrorHandler both check for it so they
                    // do not wake the reconnect thread again.
                    lock (m_objLockServerStatus)
                    {
                        if (m_enumServerStatus != SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID)
                        {
                            m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_READY;
                        }
                    }
                    //If Connecting from new Monitor number 
                    m_objTcpIPClientTx = null;
                    // The client gets ReadData for incoming bytes, BytesWritten for write
                    // completion and ErrorHandler for channel errors, with a 4096-byte buffer. It
                    // reports errors through lastErrorNumber rather than exceptions, so that value
                    // is checked after construction, after opening and after each write.
                    m_objTcpIPClientTx = new CTcpIPClient(ReadData, BytesWritten, ErrorHandler, 4096, m_strControllerIPAddress, m_iControllerPortNumber, 0, null);
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }
                    if (!m_objTcpIPClientTx.OpenConnection())
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }

                    //Create Packet with Id, Len and Type
                    FirstPacket objFirstPacket = new FirstPacket();
                    // Handshake packet, sent right after the socket opens and before the
                    // authentication packet.
                    objFirstPacket.m_Id = 1;
                    objFirstPacket.m_Len = 3;
                    objFirstPacket.m_Type = 84;// 84 is ascii code for T
                    byte[] strPacket = null;
                    // Only the first SizeOf - 1 bytes of the marshalled structure are sent; the
                    // final byte is dropped. For example, a marshalled size of 5 gives a 4-byte
                    // packet.
                    int iSize = Marshal.SizeOf(objFirstPacket) - 1;//Leave type for separate copy
                    strPacket = null;
                    byte[] strPacketBytes = new byte[Marshal.SizeOf(objFirstPacket)];
                    //Convert structure to byte array
                    GCHandle gch = GCHandle.Alloc(strPacketBytes, GCHandleType.Pinned);
                    IntPtr pBuff = gch.AddrOfPinnedObject();
                    Marshal.StructureToPtr(objFirstPacket, pBuff, true);
                    Marshal.Copy(pBuff, strPacketBytes, 0, iSize);
                    strPacket = new byte[iSize];
                    System.Array.Copy(strPacketBytes, strPacket, iSize);
                    gch.Free();
                    if (strPacket != null)
                    {
                        m_objTcpIPClientTx.WriteData(strPacket, true);

                    }
                    else
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_FIRST_PACKET_FORM_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }

                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }

                    //After initial negotiations suceed, send 
                    byte[] arrPacket;
                    Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Before calling FormAuthPacket Workstation full name -> " + strIPAddress);
                    // The authentication packet carries the keyboard ID, operator ID, PIN and the
                    // address given to Connect. A null packet or a non-OK result fails the
                    // connection.
                    eTRetVal = objMsgHandler.FormAuthPacket(lKeyBoardID, lOperatorID, strPIN, strIPAddress, out arrPacket);
                    if ((arrPacket == null) || (eTRetVal != TRESULT.S_OK))
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }
                    // The state must become CONN_WAIT before the write. Otherwise a reply arriving
                    // on the client's callback thread could be parsed as data instead of as the
                    // authentication reply.
                    eReadState = READ_STATE.READ_STATE_CONN_WAIT;
                    m_objTcpIPClientTx.WriteData(arrPacket, true);
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        m_objTcpIPClientTx.CloseConnection();
                        m_objTcpIPClientTx = null;
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Connection request failed");
                        return (eTRetVal);
                    }
                    //Wait for Connection Read to set or Timeout expires
                    if (!m_ConnectEventRaise.WaitOne(m_iConnectionTimeoutInterval, false))
                    {
                        //Operation Timedout - Indicate Exception by returning the appropiate error code
                        eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_TIMEOUT;
                        // On timeout the socket is closed and ERROR_SYBENEX_CONNECTION_TIMEOUT is
                        // returned. With the default of 30000 ms, this happens half a minute after
                        // the authentication packet was written. The finally block may then wake
                        // the reconnect thread.
                        Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Controller connection timeout");
                        if (m_objTcpIPClientTx != null)
                        {
                            m_objTcpIPClientTx.CloseConnection();
                            m_objTcpIPClientTx = null;
                        }
                        return (eTRetVal);
                    }
                    else
                    {
                        // This is a manual-reset event, so it must be reset here; otherwise the
                        // next ControllerConnect would not wait at all.
                        m_ConnectEventRaise.Reset();
                        eReadState = READ_STATE.READ_STATE_CONN_TIMEOUT;
                        // A KeyboardId of 0 after the reply counts as a failed connection.
                        if (objMsgHandler.KeyboardId == 0)
                        {
                            if (m_objTcpIPClientTx != null)
                            {

                                m_objTcpIPClientTx.CloseConnection();
                                if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                                {
                                    Log("ControllerConnect", SYBENEX_LOG_TYPE.ERROR, "Disconnection failed");
                                }
                                m_objTcpIPClientTx = null;
                            }
                            // eTRetVal is set to S_OK so the finally block does not wake the
                            // reconnect thread. ErrorHandler on the next line already marks the
                            // controller NOT_CONNECTED and wakes the thread, unless the status is
                            // INVALID.
                            eTRetVal = TRESULT.S_OK;
                            ErrorHandler(new Exception("Invalied KeyboardID"), new object());
                            return (TRESULT.ERROR_SYBENEX_CONNECTION_FAILED);
                        }
                        else
                        {
                            // On success the status becomes CONNECTED, the keyboard ID callback
                            // fires before the status callback, and the state returns to
                            // READ_STATE_START.
                            lock (m_objLockServerStatus)
                            {
                                m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED;
                            }
                            if (null != OnSybenexNotifyKeyboardIDCallback)
                            {
                                OnSybenexNotifyKeyboardIDCallback(objMsgHandler.KeyboardId);
                            }
                            if (null != OnSybenexControllerStatusCallback)
                            {
                                OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED);
                            }
                            eReadState = READ_STATE.READ_STATE_START;
                            Log("ControllerConnect", SYBENEX_LOG_TYPE.FUNCTION, "Connected succesfully with controller");
                            return (TRESULT.S_OK);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // Any exception also closes the client and returns
                // ERROR_SYBENEX_CONNECTION_FAILED.
                if (m_objTcpIPClientTx != null)
                {
                    m_objTcpIPClientTx.CloseConnection();
                    m_objTcpIPClientTx = null;
                }
                eTRetVal = TRESULT.ERROR_SYBENEX_CONNECTION_FAILED;
                Log("ControllerConnect", SYBENEX_LOG_TYPE.EXCEPTION, "Connection failed :: " + ex.Message);
                return (eTRetVal);
            }
            finally
            {
                // Every return from the try or catch passes through here with its eTRetVal. On a
                // failure outside the reconnect loop, the reconnect thread is started if needed
                // and woken. Inside the loop the status is INVALID, so nothing happens here and
                // the loop itself decides whether to try again.
                if (eTRetVal != TRESULT.S_OK)
                {
                    if (m_enumServerStatus != SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID)
                    {
                        if (null == m_thReconnect)
                        {
                            StartReconnect();
                        }
                        m_eReconnect.Set();
                    }
                }
                Log("ControllerConnect", SYBENEX_LOG_TYPE.FUNCTION, "EXIT");
            }
        }

        //method to close connection with controller
        public TRESULT Disconnect(ref long lKeyBoardID, long lOpearatorID)
        {
            // Closes the client, aborts the reconnect thread and reports NOT_CONNECTED. If closing
            // reports a channel error, it returns ERROR_SYBENEX_DISCONNECTION_FAILED at once,
            // leaving the client, the reconnect thread and the status unchanged.
            eReadState = READ_STATE.READ_STATE_DISCONNECT;
            //Check Connection Exists
            try
            {
                Log("Disconnect", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                if (m_objTcpIPClientTx != null)
                {
                    m_objTcpIPClientTx.CloseConnection();
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        Log("Disconnect", SYBENEX_LOG_TYPE.ERROR, "Disconnection failed");
                        return (TRESULT.ERROR_SYBENEX_DISCONNECTION_FAILED);
                    }
                    m_objTcpIPClientTx = null;
                }
                // Aborting here stops the reconnect thread from reopening the connection; a later
                // Connect starts a new thread.
                StopReconnect();
                lock (m_objLockServerStatus)
                {
                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED;
                }
                if (null != OnSybenexControllerStatusCallback)
                {
                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED);
                }
                eReadState = READ_STATE.READ_STATE_CONN_CLOSED;
                return (TRESULT.S_OK);
            }
            catch (Exception ex)
            {

                Log("Disconnect", SYBENEX_LOG_TYPE.EXCEPTION, "Disconnection failed :: " + ex.Message);
                return (TRESULT.ERROR_SYBENEX_DISCONNECTION_FAILED);
            }

        }

        /// <summary>
        /// This function ensure that active connection exists or not
        /// </summary>
        /// <returns></returns>
        private bool ConnectionExists()
        {
            // Returns true only when a TCP client object exists. It does not check for a CONNECTED
            // status, so a client still waiting for its authentication reply also counts. An
            // INVALID status, meaning a reconnect attempt is in progress, gives false without
            // waking anything.
            try
            {
                Log("ConnectionExists", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                if (m_enumServerStatus == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID)
                {
                    return false;
                }
                if (m_objTcpIPClientTx == null)
                {
                    // With no client, the reconnect thread is started if needed and woken, and
                    // false is still returned. The current send fails, but a later one may
                    // succeed.
                    if (null == m_thReconnect)
                    {
                        StartReconnect();
                    }
                    m_eReconnect.Set();
                }
                else
                {
                    return true;
                }
                return (false);
            }

            catch (Exception ex)
            {
                Log("ConnectionExists", SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
                return (false);
            }

        }

        /// <summary>
        /// This function formed the packet of exceute command from Receiver
        /// Execute command to the Controller
        /// </summary>
        /// <param name="objMessage"></param>
        public TRESULT ExecuteCommand(structMessage[] objMessage)
        {
            try
            {
                // The packet is formed before the connection is checked, so a packet error is
                // reported even while disconnected. Any exception, including a null handler before
                // Initialize, is returned as ERROR_SYBENEX_DATA_WRITE_FAILED.
                Log("ExecuteCommand", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                byte[] arrPacket;
                TRESULT eTRetVal = objMsgHandler.FormPacket(objMessage, out arrPacket);
                if (eTRetVal != TRESULT.S_OK)
                {
                    Log("ExecuteCommand", SYBENEX_LOG_TYPE.ERROR, "Packet formation failed");
                    return (eTRetVal);
                }
                if (ConnectionExists() == true)
                {
                    // WriteData reports failure only through lastErrorNumber, which is checked
                    // straight after.
                    m_objTcpIPClientTx.WriteData(arrPacket, true);
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        Log("ExecuteCommand", SYBENEX_LOG_TYPE.ERROR, "Write data failed");
                        return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                    }
                }
                else
                {
                    return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
                }
                return (TRESULT.S_OK);
            }
            catch (Exception ex)
            {
                Log("ExecuteCommand", SYBENEX_LOG_TYPE.EXCEPTION, "Execution of command failed :: " + ex.Message);
                return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
            }

        }

        /// <summary>
        /// This function formed the packet of raised event from Sybenex Client
        /// and send to the Controller
        /// </summary>
        /// <param name=" objSybenexRaiseEvent"> this object has set of  parameters
        /// 1.The scanned value and
        /// 2.The durartion of scanned value(Min,Only scanned value,,Max)</param>
        public TRESULT RaiseEventToController(SybenexRaiseEvent objSybenexRaiseEvent)
        {
            // Uses the same form-then-send pattern as ExecuteCommand but has no try block, so
            // exceptions from the handler or the client reach the caller. A null packet counts as
            // a formation failure.
            Log("RaiseEvent", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            byte[] arrPacket;
            TRESULT eTRetVal = objMsgHandler.FormRaiseEventPacket(objSybenexRaiseEvent, out arrPacket);
            if ((arrPacket == null) || (eTRetVal != TRESULT.S_OK))
            {
                Log("RaiseEvent", SYBENEX_LOG_TYPE.ERROR, "RaiseEvent packet formation failed");
                return (TRESULT.ERROR_SYBENEX_PACKET_FORM_FAILED);
            }
            if (ConnectionExists() == true)
            {
                m_objTcpIPClientTx.WriteData(arrPacket, true);
                if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                {
                    Log("RaiseEvent", SYBENEX_LOG_TYPE.ERROR, "RaiseEvent request failed");
                    return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                }
            }
            else
            {
                return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
            }
            return (TRESULT.S_OK);
        }

        /// <summary>
        /// This function formed the packet of execute macro from Receiver
        /// and send to the Controller 
        /// </summary>
        public TRESULT ExecuteMacro(string strMacro)
        {
            // Sends the macro text packet built by FormMacroPacket. The return codes match
            // RaiseEventToController: PACKET_FORM_FAILED, CONNECTION_DOESNOT_EXIST or
            // DATA_WRITE_FAILED.
            Log("ExecuteMacro", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            byte[] arrPacket;
            TRESULT eTRetVal = objMsgHandler.FormMacroPacket(strMacro, out arrPacket);

            if ((arrPacket == null) || (eTRetVal != TRESULT.S_OK))
            {
                Log("ExecuteMacro", SYBENEX_LOG_TYPE.ERROR, "Execute macro request failed");
                return (TRESULT.ERROR_SYBENEX_PACKET_FORM_FAILED);
            }
            if (ConnectionExists() == true)
            {
                m_objTcpIPClientTx.WriteData(arrPacket, true);
                if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                {
                    Log("ExecuteMacro", SYBENEX_LOG_TYPE.ERROR, "Execute macro request failed");
                    return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                }
            }
            else
            {
                return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
            }
            return (TRESULT.S_OK);
        }

        public TRESULT ExecuteMacroLine(int iMacroLineNo)
        {
            // Same pattern as ExecuteMacro, applied to a single macro line number.
            Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            byte[] arrPacket;

            TRESULT eTRetVal = objMsgHandler.FormMacroLinePacket(iMacroLineNo, out arrPacket);

            if ((arrPacket == null) || (eTRetVal != TRESULT.S_OK))
            {
                Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.ERROR, "Execute macro line request failed");
                return (TRESULT.ERROR_SYBENEX_PACKET_FORM_FAILED);
            }
            if (ConnectionExists() == true)
            {
                m_objTcpIPClientTx.WriteData(arrPacket, true);
                if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                {
                    Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.ERROR, "Execute macro line request failed");
                    return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                }
            }
            else
            {
                return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
            }

            return (TRESULT.S_OK);
        }

        public TRESULT ExecuteOperationMacro(int iOperationID, OperationParameter[] arrayParameters)
        {
            // Sends up to two packets in order: the parameter packet when arrayParameters is not
            // null, then always the operation data packet. If the first send fails, the second is
            // not attempted; with null parameters, only the data packet goes out.
            byte[] arrPacket = null;
            byte[] arrOpdataPacket = null;
            TRESULT eTRetVal = TRESULT.S_OK;
            Log("ExecuteOperationMacro", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            if (arrayParameters != null)
            {
                eTRetVal = objMsgHandler.FormOperationMacroPacket(arrayParameters, iOperationID, out arrPacket);

                if ((arrPacket == null) || (eTRetVal != TRESULT.S_OK))
                {
                    Log("ExecuteOperationMacro", SYBENEX_LOG_TYPE.ERROR, "ExecuteOperationMacro request failed");
                    return (TRESULT.ERROR_SYBENEX_PACKET_FORM_FAILED);
                }
                if (ConnectionExists() == true)
                {
                    m_objTcpIPClientTx.WriteData(arrPacket, true);
                    if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                    {
                        Log("ExecuteOperationMacro", SYBENEX_LOG_TYPE.ERROR, "ExecuteOperationMacro request failed");
                        return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                    }
                }
                else
                {
                    return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
                }
            }
            // FormOperationDataPacket yields text, which StrToByteArray turns into bytes. A null
            // result counts as a formation failure.
            arrOpdataPacket = objMsgHandler.StrToByteArray(objMsgHandler.FormOperationDataPacket(iOperationID));

            if (arrOpdataPacket == null)
            {
                Log("ExecuteOperationMacro", SYBENEX_LOG_TYPE.ERROR, "ExecuteOperationMacro request failed");
                return (TRESULT.ERROR_SYBENEX_PACKET_FORM_FAILED);
            }
            // The connection is checked again because it may have dropped after the first packet
            // was sent.
            if (ConnectionExists() == true)
            {
                m_objTcpIPClientTx.WriteData(arrOpdataPacket, true);
                if (m_objTcpIPClientTx.lastErrorNumber != CHANNEL_ERROR.CHANNEL_ERROR_NONE)
                {
                    Log("ExecuteOperationMacro", SYBENEX_LOG_TYPE.ERROR, "ExecuteOperationMacro request failed");
                    return (TRESULT.ERROR_SYBENEX_DATA_WRITE_FAILED);
                }
            }
            else
            {
                return (TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST);
            }
            return (TRESULT.S_OK);


        }
        #endregion

        #region Virtual methods
        /// <summary>
        /// This function receives the asynchronous data from Controller which is subscribed via recieveID
        /// </summary> 
        ///  
        private void ReadData(byte[] pData, int iBytes, object UserObj)
        {
            //request for packet parsing to the controlMsgHandler;
            //Request for event or callback
            try
            {
                // Stream framing: each controller packet is a 2-byte little-endian length followed
                // by that many bytes. One TCP read can hold several packets, part of one, or only
                // part of a prefix. Whatever is incomplete is kept in StringLeft, prefix included
                // and counted by m_Lenleft, until the next call.
                Log("ReadData", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                if (iBytes > 0)
                {
                    short Len = 0;
                    int Left = iBytes;
                    int writeindx = 0;
                    int tmp = 0;
                    int i = 0;
                    // lastleft records where the current length prefix came from, so that prefix
                    // can be put back into StringLeft if its packet turns out to be incomplete.
                    int lastleft = 3;//1 mean lenleft-2,2 mean add pdata byte,3 is add both len and pdata byte.3 is init state
                    bool largepack = false;
                    int iCounter = 0;
                    // With 2 bytes or fewer in total there is no prefix plus data yet, so
                    // everything falls through to the append at the end. For example, a single
                    // 1-byte read with nothing buffered is stored and m_Lenleft becomes 1.
                    if (m_Lenleft + Left > 2)
                    {
                        //if previously read data which is left, is greater than 2
                        if (m_Lenleft >= 2)
                        {
                            // The whole prefix is already buffered, so it is read from
                            // StringLeft[0] and [1]. After this, m_Lenleft counts only the
                            // buffered body bytes that follow it.
                            Len |= StringLeft[i++];
                            Len |= (short)(StringLeft[i++] << 8);
                            m_Lenleft -= 2;
                            lastleft = 1;
                        }
                        else if (m_Lenleft > 0)
                        {
                            // Only the low byte was buffered; the high byte is the first byte of
                            // this read.
                            Len |= StringLeft[i++];
                            Len |= (short)(pData[tmp++] << 8);
                            m_Lenleft--;
                            Left--;
                            lastleft = 2;
                        }
                        else
                        {
                            // Nothing was buffered, so the prefix is the first two bytes of this
                            // read. For example, 03 00 gives Len 3.
                            ActualPackLen = 0;
                            Len |= pData[tmp++];
                            Len |= (short)(pData[tmp++] << 8);
                            ActualPackLen = Len;
                            Left -= 2;
                            lastleft = 3;
                        }
                        // Because Len is a short, a high byte of 0x80 or more makes it negative
                        // (00 80 gives -32768). Such values are rejected along with anything over
                        // 4094. Rejection drops both the buffered bytes and the rest of this read,
                        // since the position of the next prefix is unknown.
                        if (!IsValidPacketLength(Len))
                        {
                            Log("ReadData", SYBENEX_LOG_TYPE.ERROR, "Invalid packet length received from controller: " + Len.ToString());
                            m_Lenleft = 0;
                            return;
                        }
                        // Loops while a whole packet is available from the buffer plus this read.
                        // For example, the 7-byte read 03 00 41 42 43 05 00 with nothing buffered
                        // yields Len 3 and delivers 41 42 43. That leaves Left at 2, so the loop
                        // breaks and the tail 05 00 is stored as the next prefix.
                        while (Len <= Left + m_Lenleft)
                        {
                            // The message is sized Len + 2, but only the Len body bytes are
                            // written into it; the prefix is not copied in.
                            DumpMesg dump = new DumpMesg((short)(Len + 2));
                            writeindx = 0;
                            lastleft = 3;
                            // Only the first packet can have buffered body bytes, in the case
                            // where the whole prefix was buffered. They are read from StringLeft
                            // starting at index 2.
                            if (m_Lenleft > 0)
                            {
                                for (iCounter = 0; iCounter < m_Lenleft; iCounter++)
                                {
                                    dump.Buff[writeindx++] = StringLeft[i++];
                                }
                            }
                            // The rest of the packet comes from this read.
                            for (int j = 0; j < Len - m_Lenleft; j++)
                            {
                                dump.Buff[writeindx++] = pData[tmp++];
                                Left--;
                            }
                            m_Lenleft = 0;
                            // Each complete packet is parsed and delivered synchronously before
                            // the next one is cut out.
                            ProcessReadData(dump);
                            // More than 2 bytes left means another prefix plus at least one data
                            // byte. Exactly 1 or 2 leftover bytes are stored raw by the append at
                            // the end and read as a prefix on the next call.
                            if (Left > 2)
                            {
                                Len = pData[tmp++];
                                Len |= (short)(pData[tmp++] << 8);
                                Left -= 2;
                                if (!IsValidPacketLength(Len))
                                {
                                    Log("ReadData", SYBENEX_LOG_TYPE.ERROR, "Invalid packet length received from controller: " + Len.ToString());
                                    m_Lenleft = 0;
                                    return;
                                }
                            }
                            else
                            {
                                largepack = true;
                                break;
                            }
                        }
                        // The loop stopped on an incomplete packet whose prefix was already
                        // consumed, so the prefix is put back in front of its bytes. For example,
                        // a 6-byte read of 0A 00 plus 4 data bytes gives Len 10. It stores 0A 00
                        // at index 0, then the 4 bytes, so m_Lenleft becomes 6. The next 6-byte
                        // read completes the packet through the first branch.
                        if (Left > 0 && !largepack)
                        {
                            switch (lastleft)
                            {
                                case 1:
                                    // The prefix never left StringLeft, so adding 2 simply counts
                                    // it again.
                                    m_Lenleft += 2;
                                    break;
                                case 2:
                                    // The low byte is still first in StringLeft; the high byte
                                    // follows it.
                                    m_Lenleft++;
                                    StringLeft[m_Lenleft++] = pData[tmp - 1];
                                    break;
                                case 3:
                                    // The prefix came from this read, or was read inside the loop,
                                    // where lastleft is reset to 3. StringLeft is empty at this
                                    // point, so the two bytes land at indexes 0 and 1.
                                    StringLeft[m_Lenleft++] = pData[tmp - 2];
                                    StringLeft[m_Lenleft++] = pData[tmp - 1];
                                    break;
                            }
                        }
                    }
                    // The remaining bytes are appended behind whatever StringLeft already holds,
                    // keeping the pending data contiguous from index 0.
                    if (Left > 0)
                    {
                        // On overflow, all pending bytes are dropped rather than written past the
                        // end of the buffer.
                        if (m_Lenleft + Left > StringLeft.Length)
                        {
                            Log("ReadData", SYBENEX_LOG_TYPE.ERROR, "Pending data from controller exceeds receive buffer");
                            m_Lenleft = 0;
                            return;
                        }
                        Array.Copy(pData, tmp, StringLeft, m_Lenleft, Left);
                        m_Lenleft += Left;
                    }
                }
                Log("ReadData", SYBENEX_LOG_TYPE.FUNCTION, "EXIT");
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and not passed back to the TCP client.
                Log("ReadData", SYBENEX_LOG_TYPE.EXCEPTION, "ReadData from Controller failed :: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks that a packet length fits, together with its length prefix, into the receive buffer
        /// </summary>
        private bool IsValidPacketLength(short sLen)
        {
            // Accepts lengths from 0 to 4094 with the 4096-byte StringLeft. A length of 0 passes
            // and yields an empty packet.
            return (sLen >= 0 && sLen + 2 <= StringLeft.Length);
        }

        /// <summary>
        /// This function parses the received data parsing methods of out control msgHandler
        /// and deliver the event/message to the sybenexClient
        /// </summary> 
        /// <param name="pData"></param> 
        ///  
        private void ProcessReadData(DumpMesg pData)
        {
            //request for packet parsing to the controlMsgHandler;
            //Request for event or callback
            SybenexControlData objControllerMessage = null;
            // Runs on the thread that called ReadData, so handlers added through SubscribeCallback
            // run there and hold up the rest of that ReadData call until they return.
            try
            {
                Log("ProcessReadData", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                if (eReadState == READ_STATE.READ_STATE_CONN_WAIT)
                {
                    //parse connection
                    SybenexClientAuthRes objClientAuthRes;
                    // A failed parse is only logged.
                    TRESULT eTRetVal = objMsgHandler.ParseAuthPacket(pData, out objClientAuthRes);
                    if (eTRetVal != TRESULT.S_OK)
                    {
                        Log("ProcessReadData", SYBENEX_LOG_TYPE.ERROR, "Authentication data packet read failed");
                    }
                    // The event is set whatever the parse result, so ControllerConnect stops
                    // waiting and instead judges the outcome by the handler's KeyboardId.
                    m_ConnectEventRaise.Set();
                    // From here on, incoming packets go to the data branch.
                    eReadState = READ_STATE.READ_STATE_CONN_TIMEOUT;
                }
                else
                {
                    //re-initialize objControllerMessage & eReadState to ensure that data from previous event gets deleted
                    objControllerMessage = new SybenexControlData();
                    eReadState = READ_STATE.READ_STATE_READ_EVENTS;
                    TRESULT eTRetVal = objMsgHandler.ParseDataPacket(pData, out objControllerMessage);
                    // A parse failure or a null message is logged and the packet is dropped; no
                    // callback fires for it.
                    if ((null == objControllerMessage) || (eTRetVal != TRESULT.S_OK))
                    {
                        Log("ProcessReadData", SYBENEX_LOG_TYPE.ERROR, "Empty data from controller");
                    }
                    else
                    {
                        //deliver the request
                        if (OnSybenexControlCallback != null)
                        {
                            // Controller data is delivered with this instance as the sender.
                            OnSybenexControlCallback(this, objControllerMessage);
                        }
                        else
                        {
                            Log("ProcessReadData", SYBENEX_LOG_TYPE.ERROR, "OnSybenexControlCallback is null");
                        }
                    }
                    eReadState = READ_STATE.READ_STATE_READ_EVENTS_CLOSED;
                }
                Log("ProcessReadData", SYBENEX_LOG_TYPE.FUNCTION, "EXIT");
            }
            catch (Exception ex)
            {
                Log("ProcessReadData", SYBENEX_LOG_TYPE.EXCEPTION, "Data receive from Controller failed :: " + ex.Message);
            }
        }

        /// <summary>
        /// This function delivers data received from controller to the registered callback
        /// </summary> 
        /// <param name="obj"> User Padding</param> 
        private void EventThread(object obj)
        {
            try
            {
                // Its signature matches ParameterizedThreadStart. It expects a SybenexControlData
                // passed as object; any other type throws InvalidCastException, which is caught
                // and written to Trace.
                Log("EventThread", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
                SybenexControlData objSybenexControlData = (SybenexControlData)obj;
                //deliver the event
                if (OnSybenexControlCallback != null)
                {
                    OnSybenexControlCallback(this, objSybenexControlData);
                }
                else
                {
                    Log("EventThread", SYBENEX_LOG_TYPE.ERROR, " OnSybenexControlCallback is null");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(m_strClassName + ":EventThread:" + ex.Message);
            }
        }

        /// <summary>
        /// This function just confirms the written number of bytes
        /// </summary> 
        /// <param name="iBytes"> bytes written</param> 
        private void BytesWritten(int iBytes, object obj)
        {
        }

        /// <summary>
        /// This function handles connection errors, marks the controller as not connected
        /// and triggers a reconnect
        /// </summary>
        /// <param name="exp"> exception raised and the user data</param>
        private void ErrorHandler(Exception exp, object UserObj)
        {
            //Inform the exception to user
            try
            {
                // Called by the TCP client on channel errors and by ControllerConnect when
                // KeyboardId is 0. An INVALID status means a reconnect attempt is already running,
                // so the error is ignored instead of waking the thread again.
                Log("ErrorHandler", SYBENEX_LOG_TYPE.FUNCTION, "Enter");
                if (m_enumServerStatus == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID)
                {
                    return;
                }
                lock (m_objLockServerStatus)
                {
                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED;
                }
                if (null != OnSybenexControllerStatusCallback)
                {
                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED);
                }
                // Starting the thread here means a dropped connection is retried without any call
                // from the client.
                if (null == m_thReconnect)
                {
                    StartReconnect();
                }
                m_eReconnect.Set();
            }
            catch(Exception ex)
            {
                Log("ErrorHandler", SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
            }
        }

        private void StartReconnect()
        {
            try
            {
                // The thread runs Reconnect, which loops forever and ends only through Abort from
                // Disconnect or CleanUp. It is not marked as a background thread, so it keeps the
                // process alive until it is aborted.
                ThreadStart threadStart = new ThreadStart(this.Reconnect);
                m_thReconnect = new Thread(threadStart);
                // The apartment state has to be set before Start.
                m_thReconnect.ApartmentState = ApartmentState.MTA;
                m_thReconnect.Start();
            }
            catch (Exception ex)
            {
                Log("StartReconnect", SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
            }
        }
        private void StopReconnect()
        {
            try
            {
                // The reference is cleared even when Abort throws, so a later Connect or
                // ErrorHandler can start a fresh thread.
                if (m_thReconnect != null)
                {
                    m_thReconnect.Abort();
                    m_thReconnect = null;
                }
            }
            catch (Exception ex)
            {
                Log("StopReconnect", SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
                m_thReconnect = null;
            }
        }
        private void Reconnect()
        {
            try
            {
                // Each wake-up runs one cycle of attempts. Both attempt loops stop as soon as the
                // status reads CONNECTED, which only ControllerConnect sets. Waking while already
                // CONNECTED therefore runs no attempt.
                while (true)
                {
                    try
                    {
                        m_eReconnect.WaitOne();
                        // The event is reset right after waking, so Sets that arrive during the
                        // cycle keep it signalled and cause one further cycle.
                        m_eReconnect.Reset();
                        Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Executing...");
                        // A count of -1 selects retry-until-connected.
                        if (m_iReconnectCount  == -1)
                        {
                            Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Infinite reconnect start");
                            int i = 0;
                            while(m_enumServerStatus != SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED)
                            {
                                Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Reconnect attempt" + i.ToString());
                                i++;
                                // Each attempt announces NOT_CONNECTED, discards the old client,
                                // then sets INVALID before calling ControllerConnect. INVALID
                                // stops ControllerConnect's finally block and ErrorHandler from
                                // waking this thread while it is the one retrying.
                                lock (m_objLockServerStatus)
                                {
                                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED;
                                }
                                if (null != OnSybenexControllerStatusCallback)
                                {
                                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED);
                                }
                                if (m_objTcpIPClientTx != null)
                                {
                                    try
                                    {
                                        m_objTcpIPClientTx.CloseConnection();
                                    }
                                    catch
                                    {
                                        Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Close connnection during reconnect failed");
                                    }
                                }
                                // Nulling the client forces ControllerConnect down its full
                                // connect path instead of the already-connected shortcut.
                                m_objTcpIPClientTx = null;
                                lock (m_objLockServerStatus)
                                {
                                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID;
                                }
                                if (null != OnSybenexControllerStatusCallback)
                                {
                                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID);
                                }
                                
                                    Log("Reconnect", SYBENEX_LOG_TYPE.ERROR, "Before calling ControllerConnect Workstation full name -> " + m_strIPAddress);
                                    // The return value is not checked; the loop condition reads
                                    // the status instead.
                                    ControllerConnect(m_lKeyBoardID, m_lOperatorID, m_strPIN, m_strIPAddress, m_lPortNum);
                                // The sleep follows every attempt, including a successful one, so
                                // the loop exits one interval after connecting.
                                Thread.Sleep(m_iReconnectInterval);
                            }
                        }
                        else
                        {
                            // Finite mode sleeps before each attempt. For example, a count of 5
                            // and an interval of 5000 give at most 5 attempts with 25 seconds of
                            // sleep in total, plus up to the connection timeout for each attempt.
                            for (int i = 0; i < m_iReconnectCount && m_enumServerStatus != SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED; i++)
                            {
                                Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Reconnect attempt" + i.ToString());
                                lock (m_objLockServerStatus)
                                {
                                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED;
                                }
                                if (null != OnSybenexControllerStatusCallback)
                                {
                                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED);
                                }
                                Thread.Sleep(m_iReconnectInterval);
                                if (m_objTcpIPClientTx != null)
                                {
                                    try
                                    {
                                        m_objTcpIPClientTx.CloseConnection();
                                    }
                                    catch
                                    {
                                        Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Close connnection during reconnect failed");
                                    }
                                }
                                m_objTcpIPClientTx = null;
                                lock (m_objLockServerStatus)
                                {
                                    m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID;
                                }
                                if (null != OnSybenexControllerStatusCallback)
                                {
                                    OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID);
                                }
                                
                                    Log("Reconnect", SYBENEX_LOG_TYPE.ERROR, "Before calling ControllerConnect Workstation full name -> " + m_strIPAddress);
                                    ControllerConnect(m_lKeyBoardID, m_lOperatorID, m_strPIN, m_strIPAddress, m_lPortNum);
                            }
                        }

                        // After a failed cycle the status goes from INVALID back to NOT_CONNECTED.
                        // That lets ConnectionExists and ErrorHandler wake the thread again on the
                        // next send or error.
                        if (m_enumServerStatus != SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED)
                        {
                            Log("Reconnect", SYBENEX_LOG_TYPE.FUNCTION, "Reconnect end...Controller disconnected");
                            lock (m_objLockServerStatus)
                            {
                                m_enumServerStatus = SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED;
                            }
                            if (null != OnSybenexControllerStatusCallback)
                            {
                                OnSybenexControllerStatusCallback(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // An abort caught by the inner block is raised again automatically at the
                        // end of that catch, so it leaves the while loop and ends the thread in
                        // the outer catch. Any other exception ends only the current cycle, and
                        // the loop goes back to waiting.
                        Log("Reconnect", SYBENEX_LOG_TYPE.EXCEPTION, "Exception while reconnecting, Exception Msg = " + ex.Message + "Exception StackTrace" + ex.StackTrace);
                    }
                 
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Log("Reconnect", SYBENEX_LOG_TYPE.EXCEPTION, ex.Message);
            }

        }

        public TRESULT SubscribeNotifyKeyboardIDCB(OnSybenexNotifyKeyboardIDCallbackHandler dlgNotifyKeyboardIDHandler)
        {
            // There is no matching unsubscribe for this event. Handlers receive the KeyboardId
            // after each successful connection and each call that finds a client already present.
            Log("SubscribeNotifyKeyboardIDCB", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            OnSybenexNotifyKeyboardIDCallback += dlgNotifyKeyboardIDHandler;
            return (TRESULT.S_OK);
        }

        public TRESULT SubscribeControllerStatusCB(OnSybenexControllerStatusCallbackHandler dlgStatusCbHandler)
        {
            Log("SubscribeControllerStatusCB", SYBENEX_LOG_TYPE.FUNCTION, "ENTER");
            // Status handlers may be called from the caller's thread, the reconnect thread or the
            // TCP client's callbacks.
            OnSybenexControllerStatusCallback += dlgStatusCbHandler;
            return (TRESULT.S_OK);
        }

        public TRESULT UnSubscribeControllerStatusCB(OnSybenexControllerStatusCallbackHandler dlgStatusCbHandler)
        {
            // This logs through m_objLogger directly, so it needs Initialize to have run and
            // CleanUp not to have run yet.
            m_objLogger.Log("SubscribeControllerStatusCB", SYBENEX_LOG_TYPE.FUNCTION, m_strClassName + ":SubscribeControllerStatusCB::ENTER");
            OnSybenexControllerStatusCallback -= dlgStatusCbHandler;
            return (TRESULT.S_OK);
        }
        //Added to support .Net 2.0 as well
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            // Falls back to Trace when no logger exists, before Initialize or after CleanUp. It
            // absorbs logger exceptions so that logging never changes the caller's flow.
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    Trace.WriteLine(m_strClassName + " : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(m_strClassName + " : Log : " + ex.Message);
            }
        }
        #endregion
    }

}
