/*
 * Exercises SybenexSession against the shared ServerProcess fixture. Each test builds a fresh
 * session through NewSession, connects with XML from the fixture's ConnectXml, and checks the
 * returned TRESULT codes, the user fields and the server status callbacks. Status callbacks are
 * pushed into a BlockingCollection and read back in arrival order, either one at a time through
 * Next or as a snapshot. The fixture's Stop, Start and Logons members let tests check reconnection
 * and that the server counts no logons once they have ended.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Controller;
using Sybenex.ServiceAgent.Session;
using Xunit;

namespace Sybenex.Tests
{
    public class SessionTests : IClassFixture<ServerProcess>
    {
        /// <summary>
        /// One fixture instance is shared by every test in the class, so server state such as
        /// Logons carries over between tests.
        /// </summary>
        private readonly ServerProcess m_server;

        public SessionTests(ServerProcess server)
        {
            m_server = server;
        }

        /// <summary>
        /// Fails the calling test unless Initialize returns TR_OK, so every test starts from an
        /// initialized session that has not yet connected.
        /// </summary>
        private static SybenexSession NewSession()
        {
            IEnumRuntimeData runtimeData = new RuntimeDataCollection();
            SybenexSession session = new SybenexSession();
            Assert.Equal(TRESULT.TR_OK, session.Initialize(ref runtimeData));
            return session;
        }

        [Fact]
        public void FrontEndLogsOnReadsTheUserAndLogsOff()
        {
            SybenexSession session = NewSession();
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            // The callback may be raised on another thread, and BlockingCollection.Add can take
            // items from any thread, so the list keeps statuses in the order they arrive.
            Assert.Equal(TRESULT.TR_OK, session.SubscribeForServerStatusCallback(statuses.Add));

            // A controller port of 0 builds connect XML without a controller link, unlike the
            // control test, which passes the fixture's ControllerPort.
            Assert.Equal(TRESULT.TR_OK, session.Connect(m_server.ConnectXml("operator", "operator", 0)));
            ISybenexSession user = session;
            Assert.Equal(7, user.UserID);
            Assert.Equal("Operator", user.UserClass);
            Assert.Equal("1234", user.PinNumber);
            Assert.Equal("Monitor 1", user.MonitorName);
            Assert.Equal(1, user.MonitorNumber);
            Assert.Equal("1.0", user.ServerVersion);
            Assert.Equal(1033, user.LanguageID);
            Assert.Equal(3, session.WorkstationID);
            Assert.Equal(2, session.VideoOutputID);

            DataSet privileges, layouts, smartParts;
            Assert.Equal(TRESULT.TR_OK, session.GetUserPrivileges(out privileges));
            Assert.Equal("Switch", privileges.Tables[0].Rows[0]["Name"]);
            Assert.Equal(TRESULT.TR_OK, session.GetLayoutSmartpartInfo(out layouts, out smartParts));
            Assert.Equal("Quad", layouts.Tables[0].Rows[0]["Name"]);
            Assert.Equal("Alarms", smartParts.Tables[0].Rows[0]["Name"]);

            Assert.Equal(TRESULT.TR_OK, session.Disconnect());
            // After Disconnect the privileges query no longer succeeds, and the test expects
            // TR_POINTER_IS_NULL rather than an empty DataSet.
            Assert.Equal(TRESULT.TR_POINTER_IS_NULL, session.GetUserPrivileges(out privileges));
            Assert.Equal(TRESULT.TR_OK, session.CleanUp());

            // Statuses are read only after CleanUp, which works because the collection keeps every
            // queued callback until it is taken.
            Assert.Equal(SYBENEX_SERVER_STATUS.CONNECTED, Next(statuses));
            Assert.Equal(SYBENEX_SERVER_STATUS.DISCONNECTED, Next(statuses));
        }

        [Fact]
        public void ConnectXmlTheSchemaRejects()
        {
            SybenexSession session = NewSession();
            // Both strings must be refused as TR_INVALID_XML: the first is a SessionConnectInfo
            // holding only an IP address, and the second has an unknown root element.
            Assert.Equal(TRESULT.TR_INVALID_XML, session.Connect("<SessionConnectInfo><ServerConnectInfo><IPAddress>127.0.0.1</IPAddress></ServerConnectInfo></SessionConnectInfo>"));
            Assert.Equal(TRESULT.TR_INVALID_XML, session.Connect("<Unknown/>"));
        }

        [Fact]
        public void WrongPasswordKeepsNoUser()
        {
            SybenexSession session = NewSession();
            Assert.Equal(TRESULT.TR_E_INVALIDUSER, session.Connect(m_server.ConnectXml("operator", "wrong", 0)));
            // A refused logon must leave the user fields at their defaults: UserID 0 and a null
            // UserClass.
            Assert.Equal(0, ((ISybenexSession)session).UserID);
            Assert.Null(((ISybenexSession)session).UserClass);
        }

        [Fact]
        public void SecondLogOnInOneProcessLogsOffAgain()
        {
            SybenexSession session = NewSession();
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            session.SubscribeForServerStatusCallback(statuses.Add);
            // Two full connect and disconnect rounds on one session, so the second logon runs in a
            // process that has already logged on and off once.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(TRESULT.TR_OK, session.Connect(m_server.ConnectXml("operator", "operator", 0)));
                Assert.Equal(TRESULT.TR_OK, session.Disconnect());
            }
            // Longer than the ping interval: no ping of an ended logon reports or reconnects.
            System.Threading.Thread.Sleep(2000);
            // ToArray takes a snapshot without removing items, so this expects exactly four
            // callbacks, one CONNECTED and DISCONNECTED pair per round.
            Assert.Equal(new[] { SYBENEX_SERVER_STATUS.CONNECTED, SYBENEX_SERVER_STATUS.DISCONNECTED, SYBENEX_SERVER_STATUS.CONNECTED, SYBENEX_SERVER_STATUS.DISCONNECTED }, statuses.ToArray());
            Assert.Equal(0, m_server.Logons);

            Assert.Equal(TRESULT.TR_E_INVALIDUSER, session.Connect(m_server.ConnectXml("operator", "wrong", 0)));
            System.Threading.Thread.Sleep(2000);
            // Skip(4) ignores the four statuses already checked, so only callbacks raised after
            // the refused logon are tested.
            Assert.DoesNotContain(SYBENEX_SERVER_STATUS.CONNECTED, statuses.Skip(4));
            Assert.Equal(0, m_server.Logons);
        }

        [Fact]
        public void ReconnectsWhenTheServerComesBack()
        {
            SybenexSession session = NewSession();
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            session.SubscribeForServerStatusCallback(statuses.Add);
            Assert.Equal(TRESULT.TR_OK, session.Connect(m_server.ConnectXml("supervisor", "supervisor", 0)));
            Assert.Equal(SYBENEX_SERVER_STATUS.CONNECTED, Next(statuses));

            // Stopping the fixture must produce DISCONNECTED and then RECONNECTING, and restarting
            // it must bring CONNECTED back without a new Connect call.
            m_server.Stop();
            Assert.Equal(SYBENEX_SERVER_STATUS.DISCONNECTED, Next(statuses));
            Assert.Equal(SYBENEX_SERVER_STATUS.RECONNECTING, Next(statuses));
            m_server.Start();
            Assert.Equal(SYBENEX_SERVER_STATUS.CONNECTED, Next(statuses));
            // UserID 8 belongs to the supervisor logon, so after reconnecting the session still
            // holds the same user.
            Assert.Equal(8, ((ISybenexSession)session).UserID);
            Assert.Equal(TRESULT.TR_OK, session.Disconnect());
        }

        [Fact]
        public void ControlIsMadeForALoggedOnUserAndCleanUpClosesItsLink()
        {
            SybenexSession session = NewSession();
            object control;
            // Without a user's key maps the control cannot be made, and it is not kept.
            Assert.NotEqual(TRESULT.TR_OK, session.GetObject(SESSION_TYPE.CONTROL, out control));
            Assert.Equal(TRESULT.TR_OK, session.Connect(m_server.ConnectXml("operator", "operator", m_server.ControllerPort)));
            Assert.Equal(TRESULT.TR_OK, session.Disconnect());
            // After Disconnect the control cannot be made for lack of a logged-on user, and the
            // out value stays null instead of keeping an object.
            Assert.Equal(TRESULT.TR_FAIL, session.GetObject(SESSION_TYPE.CONTROL, out control));
            Assert.Null(control);

            Assert.Equal(TRESULT.TR_OK, session.Connect(m_server.ConnectXml("operator", "operator", m_server.ControllerPort)));
            SybenexControl made = ServerProcess.Service<SybenexControl>(session, SESSION_TYPE.CONTROL);
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            made.SubscribeForControllerStatusCallback(statuses.Add);
            // The sign-on passes user ID 7 and PIN "1234", the operator values checked in the
            // first test.
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, made.SingOn(1, 7, "1234", "tests", "0"));
            ServiceTests.Take(statuses, s => s == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED);
            Assert.Equal(1, ControllerLinks());
            // Disconnect alone is not asserted here; the check that the controller link closes
            // comes after CleanUp.
            session.Disconnect();
            Assert.Equal(TRESULT.TR_OK, session.CleanUp());
            // The half-second pause gives the closed TCP link time to leave the Established state
            // before it is counted.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(0, ControllerLinks());
        }

        /// <summary>
        /// Counts established TCP connections across the whole machine whose remote port is the
        /// fixture's controller port, so any other process connected to that port would also be
        /// counted.
        /// </summary>
        private int ControllerLinks()
        {
            return System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == m_server.ControllerPort && c.State == System.Net.NetworkInformation.TcpState.Established);
        }

        /// <summary>
        /// TryTake removes the oldest status, so successive calls return callbacks in arrival
        /// order. It fails the test with a message if nothing arrives within 60 seconds.
        /// </summary>
        private static SYBENEX_SERVER_STATUS Next(BlockingCollection<SYBENEX_SERVER_STATUS> statuses)
        {
            SYBENEX_SERVER_STATUS status;
            Assert.True(statuses.TryTake(out status, TimeSpan.FromSeconds(60)), "no server status callback");
            return status;
        }
    }
}
