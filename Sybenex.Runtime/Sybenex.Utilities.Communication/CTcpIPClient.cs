/*
 * A TCP client link: OpenConnection connects and starts one background thread that reads into a
 * fixed buffer and hands each chunk to the read callback, while WriteData sends on the caller's
 * thread. CloseConnection raises a closing flag before closing the socket, so the failure the
 * blocked read then sees is dropped rather than reported. lastErrorNumber holds the outcome of the
 * latest connect, write or read.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Sybenex.Utilities.SybenexErrorCode;

namespace Sybenex.Utilities.SybenexErrorCode
{
    /// <summary>
    /// The last error of a communication channel.
    /// </summary>
    public enum CHANNEL_ERROR
    {
        /// <summary>
        /// Set by CTcpIPClient: CONNECT when OpenConnection fails, WRITE when WriteData fails, READ
        /// when the receive loop throws, CLOSED when the far side ends the stream, NONE after a
        /// successful open or write.
        /// </summary>
        CHANNEL_ERROR_NONE = 0,
        CHANNEL_ERROR_CONNECT,
        CHANNEL_ERROR_WRITE,
        CHANNEL_ERROR_READ,
        CHANNEL_ERROR_CLOSED
    }
}

namespace Sybenex.Utilities.Communication.Channel
{
    /// <summary>
    /// Where a controller link is in its read cycle.
    /// </summary>
    public enum READ_STATE
    {
        READ_STATE_NONE = 0,
        READ_STATE_INIT,
        READ_STATE_START,
        READ_STATE_CONNECT,
        READ_STATE_CONN_WAIT,
        READ_STATE_CONN_TIMEOUT,
        READ_STATE_CONN_CLOSED,
        READ_STATE_READ_EVENTS,
        READ_STATE_READ_EVENTS_CLOSED,
        READ_STATE_DISCONNECT,
        READ_STATE_CLOSE,
        READ_STATE_CLOSED
    }

    /// <summary>Bytes received: the buffer and how many of its bytes are data.</summary>
    public delegate void ReadCallback(byte[] pData, int iBytes, object UserObj);

    /// <summary>Bytes written.</summary>
    public delegate void WriteCallback(int iBytes, object UserObj);

    /// <summary>The link failed or the far side closed it.</summary>
    public delegate void ErrorCallback(Exception exp, object UserObj);
}

namespace Sybenex.Utilities.Communication.Channel.Connect
{
    /// <summary>
    /// A TCP client: synchronous writes, and one receive loop that hands each read to the read
    /// callback and reports a remote close or a failure to the error callback.
    /// </summary>
    public class CTcpIPClient
    {
        private readonly ReadCallback m_readCallback;
        private readonly WriteCallback m_writeCallback;
        private readonly ErrorCallback m_errorCallback;
        private readonly int m_iBufferSize;
        private readonly string m_strAddress;
        private readonly int m_iPort;
        private readonly object m_objUser;
        private TcpClient m_tcpClient;
        private NetworkStream m_stream;
        private Thread m_receiveThread;
        /// <summary>
        /// Volatile so the receive thread sees a close requested from another thread; while it is
        /// true, the loop exits without calling the error callback.
        /// </summary>
        private volatile bool m_bClosing;

        /// <summary>
        /// Written by both the caller's thread and the receive thread, so it holds whichever
        /// outcome came last.
        /// </summary>
        public CHANNEL_ERROR lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_NONE;

        public CTcpIPClient(ReadCallback readCallback, WriteCallback writeCallback, ErrorCallback errorCallback, int iBufferSize, string strAddress, int iPort, int iLocalPort, object objUser)
        {
            m_readCallback = readCallback;
            m_writeCallback = writeCallback;
            m_errorCallback = errorCallback;
            m_iBufferSize = iBufferSize;
            m_strAddress = strAddress;
            m_iPort = iPort;
            m_objUser = objUser;
        }

        /// <summary>
        /// Connects and starts the receive loop; false, with CHANNEL_ERROR_CONNECT, on failure.
        /// </summary>
        public bool OpenConnection()
        {
            try
            {
                // Cleared first so a reopened client reports remote closes and read failures
                // again.
                m_bClosing = false;
                m_tcpClient = new TcpClient();
                m_tcpClient.Connect(m_strAddress, m_iPort);
                m_stream = m_tcpClient.GetStream();
                m_receiveThread = new Thread(ReceiveLoop);
                m_receiveThread.IsBackground = true;
                m_receiveThread.Name = "CTcpIPClient " + m_strAddress + ":" + m_iPort;
                m_receiveThread.Start();
                lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_NONE;
                return true;
            }
            catch (Exception)
            {
                lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_CONNECT;
                return false;
            }
        }

        public void CloseConnection()
        {
            // The flag goes up before the socket closes: closing makes the blocked read return or
            // throw, and the flag turns that into a silent exit.
            m_bClosing = true;
            try
            {
                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                }
            }
            catch (Exception)
            {
            }
            m_tcpClient = null;
            m_stream = null;
        }

        /// <summary>
        /// Writes all bytes before returning; CHANNEL_ERROR_WRITE on failure.
        /// </summary>
        public void WriteData(byte[] arrData, bool bWait)
        {
            try
            {
                // Blocks until the stream takes every byte; a write before OpenConnection or after
                // CloseConnection fails on the null stream and lands in the catch.
                m_stream.Write(arrData, 0, arrData.Length);
                m_stream.Flush();
                lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_NONE;
                if (m_writeCallback != null)
                {
                    // Called only after a successful write, with the full array length; an
                    // exception from it is also recorded as a write error.
                    m_writeCallback(arrData.Length, m_objUser);
                }
            }
            catch (Exception)
            {
                lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_WRITE;
            }
        }

        private void ReceiveLoop()
        {
            // The local copy keeps the loop on its own stream after CloseConnection nulls the
            // field.
            NetworkStream stream = m_stream;
            byte[] buffer = new byte[m_iBufferSize];
            try
            {
                while (true)
                {
                    int iRead = stream.Read(buffer, 0, buffer.Length);
                    // A zero-byte read means the far side shut the connection; it is reported as a
                    // connection reset unless this side is closing.
                    if (iRead <= 0)
                    {
                        if (!m_bClosing)
                        {
                            lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_CLOSED;
                            m_errorCallback(new SocketException((int)SocketError.ConnectionReset), m_objUser);
                        }
                        return;
                    }
                    // Each callback gets its own array of exactly iRead bytes, so it may keep the
                    // data while the buffer is reused; a 4096-byte buffer holding 10 bytes yields
                    // a 10-byte array.
                    byte[] data = new byte[iRead];
                    Array.Copy(buffer, data, iRead);
                    m_readCallback(data, iRead, m_objUser);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, including one thrown by the read callback, since
                // the callbacks run inside this try.
                if (!m_bClosing)
                {
                    lastErrorNumber = CHANNEL_ERROR.CHANNEL_ERROR_READ;
                    m_errorCallback(ex, m_objUser);
                }
            }
        }
    }
}
