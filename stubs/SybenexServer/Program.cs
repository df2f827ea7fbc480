// Stand-in for the product server: a plain console program that lets the service agent run.
// It hosts the session service net.tcp://127.0.0.1:<port>/SybenexServices on this machine only,
// keeps its users in ServerData.xml and answers from its own state.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Sybenex.AppSettings;
using Sybenex.FoundationServiceAgent;
using Sybenex.FoundationServiceAgent.SybenexServices;

namespace Sybenex.Stubs.Server
{
    public static class Program
    {
        /// <summary>
        /// SybenexServer --port N [--controller-port N] [--storage-port N] [--rendering-port N] [--data ServerData.xml]
        /// </summary>
        public static int Main(string[] args)
        {
            int iPort = 8090;
            int iControllerPort = 0;
            int iStoragePort = 0;
            int iRenderingPort = 0;
            string strData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.xml");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": iPort = int.Parse(args[i + 1]); break;
                    case "--data": strData = args[i + 1]; break;
                    case "--controller-port": iControllerPort = int.Parse(args[i + 1]); break;
                    case "--storage-port": iStoragePort = int.Parse(args[i + 1]); break;
                    case "--rendering-port": iRenderingPort = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }

            // The licence engine keeps its files under SystemRoot.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SystemRoot")))
            {
                string strSystemRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "systemroot");
                Directory.CreateDirectory(Path.Combine(strSystemRoot, "System32"));
                Environment.SetEnvironmentVariable("SystemRoot", strSystemRoot);
            }

            // Mono's net.tcp keeps a pool thread blocked in a read for each open session.
            ThreadPool.SetMinThreads(100, 100);
            ServerService service = new ServerService(new ServerData(strData));
            new StatusService(service);
            new MessageService(service);
            new EventService(service);
            new LicenseService(service);
            new ConfigService(service);
            if (iControllerPort != 0)
            {
                new ControllerService(service.Data, iControllerPort);
            }
            ServiceHost host = new ServiceHost(service);
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentCalls = 1000, MaxConcurrentSessions = 1000, MaxConcurrentInstances = 1000 });
            host.AddServiceEndpoint(typeof(IServerService), GlobalSettings.WCFSettings.GetNetTcpBinding, "net.tcp://127.0.0.1:" + iPort + "/SybenexServices");
            host.Open();
            WakeQueuedAccepts(host);
            if (iStoragePort != 0)
            {
                ServiceHost storage = new ServiceHost(new StorageService());
                storage.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentCalls = 1000, MaxConcurrentSessions = 1000, MaxConcurrentInstances = 1000 });
                storage.AddServiceEndpoint(typeof(IStorageService), GlobalSettings.WCFSettings.GetNetTcpBinding, "net.tcp://127.0.0.1:" + iStoragePort + "/SybenexStorageService");
                storage.Open();
                WakeQueuedAccepts(storage);
            }
            if (iRenderingPort != 0)
            {
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
                Hashtable properties = new Hashtable();
                properties["name"] = "RenderingServer";
                properties["port"] = iRenderingPort;
                properties["bindTo"] = "127.0.0.1";
                properties["machineName"] = "127.0.0.1";
                ChannelServices.RegisterChannel(new TcpChannel(properties, null, provider), false);
                RemotingServices.Marshal(new RenderingService(service.Data.ServerVersion), "RenderingServer");
            }
            Console.WriteLine("SybenexServer listening on 127.0.0.1:" + iPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Works around two races of Mono's net.tcp listener, which leave a client unanswered:
        /// it misses the wake-up of a connection queued just as its accept starts to wait, and
        /// it stops accepting when a connection comes while it is still opening (a client that
        /// reconnects to a restarted server). Every 200 ms this wakes a waiting accept while a
        /// connection is queued, and starts an accept when one is left in the backlog.
        /// </summary>
        private static void WakeQueuedAccepts(ServiceHost host)
        {
            object listener = host.ChannelDispatchers[0].Listener;
            FieldInfo inner = listener.GetType().GetField("inner_listener", BindingFlags.NonPublic | BindingFlags.Instance);
            if (inner != null)
            {
                listener = inner.GetValue(listener);
            }
            FieldInfo queued = listener.GetType().GetField("accepted_clients", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo waiting = listener.GetType().GetField("accept_handles", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo socket = listener.GetType().GetField("tcp_listener", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo accepted = listener.GetType().GetMethod("TcpListenerAcceptedClient", BindingFlags.NonPublic | BindingFlags.Instance);
            if (queued == null || waiting == null || socket == null || accepted == null)
            {
                return;
            }
            AsyncCallback accept = (AsyncCallback)Delegate.CreateDelegate(typeof(AsyncCallback), listener, accepted);
            Thread thread = new Thread(() =>
            {
                bool bPending = false;
                while (true)
                {
                    Thread.Sleep(200);
                    try
                    {
                        System.Net.Sockets.TcpListener tcpListener = (System.Net.Sockets.TcpListener)socket.GetValue(listener);
                        bool bWasPending = bPending;
                        bPending = tcpListener != null && tcpListener.Pending();
                        if (bPending && bWasPending)
                        {
                            tcpListener.BeginAcceptTcpClient(accept, tcpListener);
                        }
                        if (((ICollection)queued.GetValue(listener)).Count > 0)
                        {
                            IList handles = (IList)waiting.GetValue(listener);
                            lock (((ICollection)handles).SyncRoot)
                            {
                                foreach (ManualResetEvent wait in handles) wait.Set();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Accept watch: " + ex.Message);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
