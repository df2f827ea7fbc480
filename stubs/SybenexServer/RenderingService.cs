// Part of the stand-in for the product server (see Program.cs): a plain stand-in for the
// rendering server (a renderer), published over .NET Remoting at
// tcp://127.0.0.1:<port>/RenderingServer. It renders nothing: it keeps its registered clients,
// reports each registration through the client's event sink and describes itself in its
// server info. Members no caller uses stay plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Sybenex.Runtime.Common;
using Sybenex.Runtime.Rendering;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Types.XML;

namespace Sybenex.Stubs.Server
{
    public class RenderingService : MarshalByRefObject, IRenderingServer
    {
        private readonly List<KeyValuePair<string, IRenderingServerEventSink>> m_clients = new List<KeyValuePair<string, IRenderingServerEventSink>>();
        private readonly string m_strVersion;

        public RenderingService(string strVersion)
        {
            m_strVersion = strVersion;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public event RenderingEvent OnServerEvent;

        public TRESULT Connect() { return TRESULT.TR_OK; }
        public TRESULT DisConnect() { return TRESULT.TR_OK; }

        public TRESULT RegisterClient(string clientInfo, ref IRenderingClient renderingClient)
        {
            return RegisterClient(clientInfo, ref renderingClient, null);
        }

        /// <summary>
        /// Keeps the client; the sink hears of it through its server and client events.
        /// </summary>
        public TRESULT RegisterClient(string clientInfo, ref IRenderingClient renderingClient, IRenderingServerEventSink EventSink)
        {
            uint uClient;
            lock (m_clients)
            {
                m_clients.Add(new KeyValuePair<string, IRenderingServerEventSink>(clientInfo, EventSink));
                uClient = (uint)m_clients.Count;
            }
            if (EventSink != null)
            {
                string strEvent = Event(RenderingEventID.CLIENT_REGISTERED, uClient, clientInfo);
                ThreadPool.QueueUserWorkItem(state =>
                {
                    EventSink.ServerEventHandler(strEvent);
                    EventSink.ClientEventHandler(strEvent);
                });
            }
            return TRESULT.TR_OK;
        }

        public TRESULT UnRegisterClient(ref IRenderingClient renderingClient)
        {
            return TRESULT.TR_OK;
        }

        /// <summary>
        /// The server's name, version and its registered clients.
        /// </summary>
        public TRESULT GetServerInfo(ref string serverInfo)
        {
            serverInfo info = new serverInfo();
            info.name = "SybenexRenderingServer";
            info.version = m_strVersion;
            info.serverStatus = new serverStatus();
            lock (m_clients)
            {
                info.serverStatus.NoOfClientsConnected = m_clients.Count;
                info.serverStatus.clientInfo = m_clients.Select(c => new clientInfo { address = c.Key }).ToArray();
            }
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(serverInfo)).Serialize(writer, info);
            serverInfo = writer.ToString();
            return TRESULT.TR_OK;
        }

        public TRESULT ChangeLogType(int ServerLogType)
        {
            return TRESULT.TR_OK;
        }

        public TRESULT GetServerMonitor(ref IServerMonitor serverMonitorRef) { return TRESULT.TR_OK; }
        public TRESULT ReleaseServerMonitor(ref IServerMonitor serverMonitorRef) { return TRESULT.TR_OK; }
        public bool GetLastErrorInfo(ref string LastErrorInfo) { return false; }
        public TRESULT EnableAutoThrottling() { return TRESULT.TR_OK; }
        public TRESULT DisableAutoThrottling() { return TRESULT.TR_OK; }
        public TRESULT SetAutoThrottlingParams(int CpuThreshold, int SeedFps, int SamplingDelay) { return TRESULT.TR_OK; }

        private static string Event(RenderingEventID id, uint uSource, string strMessage)
        {
            RenderingEventMsg message = new RenderingEventMsg();
            message.type = RenderingEventTypes.INFORMATION;
            message.eventId = id;
            message.sourceID = uSource;
            message.message = strMessage;
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(RenderingEventMsg)).Serialize(writer, message);
            return writer.ToString();
        }
    }
}
