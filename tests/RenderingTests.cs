/*
 * Checks the rendering helper against a rendering server that the ServerProcess fixture starts
 * once for the class on a free port. The tests cover getting the server object, registering a
 * client, the events the sink raises, and the error codes for a server that cannot be started or
 * reached. Each test makes its own helper and initialises it to obtain the event sink. The sink's
 * events are queued into blocking collections and read back with ServiceTests.Take, which waits up
 * to 20 seconds in total for a matching item.
 */
using System;
using System.Collections.Concurrent;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// The rendering helper against the stand-in rendering server.
    /// </summary>
    public class RenderingTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        /// <summary>
        /// xUnit passes in the single ServerProcess it creates for this class.
        /// </summary>
        public RenderingTests(ServerProcess server)
        {
            m_server = server;
        }

        [Fact]
        public void HelperReachesTheServerAndItsEventsReachTheSink()
        {
            RenderingHelper helper = new RenderingHelper();
            IRenderingServerEventSink sink = null;
            Assert.True(helper.Initialize(ref sink));
            try
            {
                IRenderingServer server = null;
                // Two calls are made with the same address. The first returns
                // TR_E_RENDERING_SERVER_INITIALIZED, and only the second returns TR_S_OK with a
                // usable server object.
                Assert.Equal(TRESULT.TR_E_RENDERING_SERVER_INITIALIZED, helper.GetServerObject("127.0.0.1", m_server.RenderingPort.ToString(), ref server));
                Assert.Equal(TRESULT.TR_S_OK, helper.GetServerObject("127.0.0.1", m_server.RenderingPort.ToString(), ref server));

                BlockingCollection<string> serverEvents = new BlockingCollection<string>();
                BlockingCollection<string> clientEvents = new BlockingCollection<string>();
                // Add is used as the handler, so each event's string is queued in the order it
                // arrives.
                sink._OnServerEvent += serverEvents.Add;
                sink._OnClientEvent += clientEvents.Add;
                IRenderingClient client = null;
                Assert.Equal(TRESULT.TR_OK, server.RegisterClient("workstation-7", ref client, sink));
                // Registering raises a server event that names the client and a client event
                // containing CLIENT_REGISTERED.
                Assert.Contains("workstation-7", ServiceTests.Take(serverEvents, e => true));
                Assert.Contains("CLIENT_REGISTERED", ServiceTests.Take(clientEvents, e => true));

                string info = null;
                Assert.Equal(TRESULT.TR_OK, server.GetServerInfo(ref info));
                // The server info is XML listing the registered client's address.
                Assert.Contains("<address>workstation-7</address>", info);
            }
            finally
            {
                helper.Cleanup();
            }
        }

        [Fact]
        public void SinkDeliversEachHandlersEventToItsOwnSubscribers()
        {
            RenderingHelper helper = new RenderingHelper();
            IRenderingServerEventSink sink = null;
            Assert.True(helper.Initialize(ref sink));
            BlockingCollection<string> events = new BlockingCollection<string>();
            sink._OnClipManagerEvent += message => events.Add("clip manager " + message);
            sink._OnImageEditorEvent += message => events.Add("image editor " + message);
            sink._OnRendererEvent += message => events.Add("renderer " + message);

            sink.ClipManagerHandler("1");
            sink.ImageEditorHandler("2");
            // StreamDeviceEventHandler has no subscriber here, so nothing is queued for it. The
            // three Takes then also check that the remaining events come out in call order.
            sink.StreamDeviceEventHandler("unheard");
            sink.RendererEventHandler("3");
            Assert.Equal("clip manager 1", ServiceTests.Take(events, e => true));
            Assert.Equal("image editor 2", ServiceTests.Take(events, e => true));
            Assert.Equal("renderer 3", ServiceTests.Take(events, e => true));
            helper.Cleanup();
        }

        [Fact]
        public void ServerThatCannotBeStartedOrReached()
        {
            RenderingHelper helper = new RenderingHelper();
            IRenderingServer server = null;
            // A server executable that does not exist gives TR_E_RENDERING_SERVER_PROCESS.
            Assert.Equal(TRESULT.TR_E_RENDERING_SERVER_PROCESS, helper.GetServerObjectEx("127.0.0.1", "missing-rendering-server", ServerProcess.FreePort().ToString(), ref server));
            helper.RestartRenderingServer();
            // After a restart, a free port where nothing listens gives INITIALIZED, and port 1
            // gives COMMUNICATION_ERROR. None of these failures sets the server object.
            Assert.Equal(TRESULT.TR_E_RENDERING_SERVER_INITIALIZED, helper.GetServerObject("127.0.0.1", ServerProcess.FreePort().ToString(), ref server));
            Assert.Equal(TRESULT.TR_E_RENDERING_SERVER_COMMUNICATION_ERROR, helper.GetServerObject("127.0.0.1", "1", ref server));
            Assert.Null(server);
        }
    }
}
