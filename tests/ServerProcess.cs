using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent.Session;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Runs the stand-in product server (stubs/SybenexServer) in a process of its own, on free
    /// ports of this machine.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private Process m_process;
        private readonly System.Collections.Generic.HashSet<string> m_logons = new System.Collections.Generic.HashSet<string>();
        public readonly int Port = FreePort();
        public readonly int ControllerPort = FreePort();
        public readonly int StoragePort = FreePort();
        public readonly int RenderingPort = FreePort();

        public ServerProcess()
        {
            // Mono's net.tcp keeps a pool thread blocked in a read for each open link; the tests
            // hold many (over a hundred threads by the end of a run), so the pool starts with
            // enough threads not to wait for new ones.
            ThreadPool.SetMinThreads(200, 200);
            LoadSettings();
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Start();
        }

        private static readonly object s_objSettingsLock = new object();

        /// <summary>
        /// Reads the sections of the tests' config file, one thread at a time, before a test uses
        /// them: Mono's configuration fails when two threads load it first at once.
        /// </summary>
        public static void LoadSettings()
        {
            lock (s_objSettingsLock)
            {
                foreach (string strSection in new[] { "appSettings", "CoreInterfaceSettings", "ProductVersion", "ControllerReconnectParameters" })
                {
                    System.Configuration.ConfigurationManager.GetSection(strSection);
                }
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Start()
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "SybenexServer.exe --port " + Port + " --controller-port " + ControllerPort + " --storage-port " + StoragePort + " --rendering-port " + RenderingPort);
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            m_process = Process.Start(info);
            string line;
            while ((line = m_process.StandardOutput.ReadLine()) != null && !line.StartsWith("SybenexServer listening"))
            {
            }
            Assert.NotNull(line);
            lock (m_logons) m_logons.Clear();
            StreamReader output = m_process.StandardOutput;
            Thread drain = new Thread(() => { while ((line = output.ReadLine()) != null) Track(line.Split(' ')); });
            drain.IsBackground = true;
            drain.Start();
        }

        /// <summary>
        /// The logons the server holds, as it prints them.
        /// </summary>
        public int Logons
        {
            get { lock (m_logons) return m_logons.Count; }
        }

        private void Track(string[] words)
        {
            lock (m_logons)
            {
                if (words[0] == "Login") m_logons.Add(words[2]);
                else if (words[0] == "LogOff") m_logons.Remove(words[1]);
            }
        }

        public int ProcessId
        {
            get { return m_process.Id; }
        }

        public void Stop()
        {
            if (m_process != null && !m_process.HasExited)
            {
                m_process.Kill();
                m_process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The connect XML of a user, with the controller at controllerPort.
        /// </summary>
        public string ConnectXml(string user, string password, int controllerPort)
        {
            return "<SessionConnectInfo><ServerConnectInfo><IPAddress>127.0.0.1</IPAddress><PortNumber>" + Port + "</PortNumber>" +
                "<UserName>" + user + "</UserName><Password>" + password + "</Password><WorkstationName>tests</WorkstationName></ServerConnectInfo>" +
                "<ControllerConnectInfo><IPAddress>127.0.0.1</IPAddress><PortNumber>" + controllerPort + "</PortNumber></ControllerConnectInfo></SessionConnectInfo>";
        }

        /// <summary>
        /// A session of its own front end, logged on as the operator.
        /// </summary>
        public SybenexSession LogOn(out IEnumRuntimeData runtimeData)
        {
            runtimeData = new RuntimeDataCollection();
            SybenexSession session = new SybenexSession();
            Assert.Equal(TRESULT.TR_OK, session.Initialize(ref runtimeData));
            Assert.Equal(TRESULT.TR_OK, session.Connect(ConnectXml("operator", "operator", ControllerPort)));
            return session;
        }

        /// <summary>
        /// Takes the session's sub-service of that type.
        /// </summary>
        public static T Service<T>(SybenexSession session, SESSION_TYPE type)
        {
            object service;
            Assert.Equal(TRESULT.TR_OK, session.GetObject(type, out service));
            return (T)service;
        }
    }
}
