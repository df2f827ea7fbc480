/*
 * Runs keyboard control through the CONTROL service. A client logs on, signs a keyboard on to the
 * video matrix controller, and sends switching, selection, PTZ, preset and macro commands. Each
 * command returns a TRESULT at once. Its effect comes back as SybenexMonitorData through the
 * service callback, while link changes arrive through a separate controller status callback; both
 * are queued so the tests can wait on them. ControllerMessageTests instead builds ManageController
 * and ControllerMsgHandler directly from KeyCodes.xml. It feeds bytes to the private receive
 * method by reflection and compares the packets that are formed.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Reflection;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Common;
using Sybenex.ServiceAgent.Controller;
using Sybenex.ServiceAgent.Session;
using Sybenex.ServiceAgent.SystemService;
using Sybenex.ServiceAgent.Types;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Keyboard control through the stand-in video matrix controller.
    /// </summary>
    public class ControlTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        public ControlTests(ServerProcess server)
        {
            m_server = server;
        }

        /// <summary>
        /// Both callbacks are wired before the service is returned, so no status or monitor frame
        /// that follows SingOn is missed. The caller owns the two collections and reads from them.
        /// </summary>
        private SybenexControl Control(out SybenexSession session, BlockingCollection<SYBENEX_SERVER_STATUS> statuses, BlockingCollection<SybenexMonitorData> monitors)
        {
            IEnumRuntimeData runtimeData;
            session = m_server.LogOn(out runtimeData);
            SybenexControl control = ServerProcess.Service<SybenexControl>(session, SESSION_TYPE.CONTROL);
            control.SubscribeForControllerStatusCallback(statuses.Add);
            control.SubscribeCallback((sender, data) => monitors.Add(data.MonitorData));
            return control;
        }

        [Fact]
        public void SignOnSwitchAndReadTheMonitorBack()
        {
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            BlockingCollection<SybenexMonitorData> monitors = new BlockingCollection<SybenexMonitorData>();
            SybenexSession session;
            SybenexControl control = Control(out session, statuses, monitors);

            // SingOn is accepted at once. The link then reports NOT_CONNECTED, INVALID and
            // CONNECTED, and each is taken as the next status in exactly that order.
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.SingOn(1, 7, "1234", "tests", "0"));
            Assert.Equal(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED, ServiceTests.Take(statuses, s => true));
            Assert.Equal(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID, ServiceTests.Take(statuses, s => true));
            Assert.Equal(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED, ServiceTests.Take(statuses, s => true));
            // After sign-on, KeyboardID, read through the ISybenexControl interface, holds the
            // keyboard number passed to SingOn.
            Assert.Equal(1, ((ISybenexControl)control).KeyboardID);

            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.Switch(SYBENEX_CONTROL.MONITOR, 2, SYBENEX_CONTROL.CAMERA, 5));
            // Switching monitor 2 to camera 5 is echoed as monitor data. The wait matches on
            // camera 5 and then checks the monitor number.
            SybenexMonitorData monitor = ServiceTests.Take(monitors, m => m.CameraNumber == 5);
            Assert.Equal(2, monitor.MonitorNumber);
            // NONE as the source kind is refused in the returned result with INVALIDARGS, not
            // through the callback.
            Assert.Equal(TRESULT.SYBENEX_ERROR_INVALIDARGS, control.Switch(SYBENEX_CONTROL.MONITOR, 2, SYBENEX_CONTROL.NONE, 5));

            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.Select(SYBENEX_CONTROL.CAMERA, 12));
            // Selecting camera 12 produces the next monitor frame, and that frame carries camera
            // 12.
            Assert.Equal(12, ServiceTests.Take(monitors, m => true).CameraNumber);

            long keyboard = 1;
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.SignOff(ref keyboard, 7));
            // After sign-off the link falls back to NOT_CONNECTED.
            Assert.Equal(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED, ServiceTests.Take(statuses, s => true));
            session.Disconnect();
        }

        [Fact]
        public void UnknownKeyboardIsRefused()
        {
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            BlockingCollection<SybenexMonitorData> monitors = new BlockingCollection<SybenexMonitorData>();
            SybenexSession session;
            SybenexControl control = Control(out session, statuses, monitors);

            // The result of SingOn for keyboard 9 is not checked; the refusal shows only in the
            // statuses that follow.
            control.SingOn(9, 7, "1234", "tests", "0");
            SYBENEX_SERVER_STATUS status;
            DateTime end = DateTime.Now.AddSeconds(5);
            // The loop ends only once five seconds have passed and no status arrived within 500
            // ms. Every status taken before that must not be CONNECTED.
            while (statuses.TryTake(out status, TimeSpan.FromMilliseconds(500)) || DateTime.Now < end)
            {
                Assert.NotEqual(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED, status);
            }
            // With no connection for this keyboard, a switch is refused at once with
            // ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST.
            Assert.Equal(TRESULT.ERROR_SYBENEX_CONNECTION_DOESNOT_EXIST, control.Switch(SYBENEX_CONTROL.MONITOR, 1, SYBENEX_CONTROL.CAMERA, 1));
            session.Disconnect();
        }

        [Fact]
        public void PtzPresetAndMacroReachTheController()
        {
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            BlockingCollection<SybenexMonitorData> monitors = new BlockingCollection<SybenexMonitorData>();
            SybenexSession session;
            SybenexControl control = Control(out session, statuses, monitors);
            control.SingOn(2, 8, "4321", "tests", "0");
            // Earlier link states are skipped; commands start only after CONNECTED.
            ServiceTests.Take(statuses, s => s == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED);

            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.Select(SYBENEX_CONTROL.CAMERA, 7));
            // Camera 7 is selected first, and the PTZ and preset calls below address it.
            ServiceTests.Take(monitors, m => m.CameraNumber == 7);
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.Pan(7, SYBENEX_CONTROL_DIRECTION.LEFT, 3));
            SybenexMonitorData pan = ServiceTests.Take(monitors, m => true);
            // The pan frame is compared field by field: Command 1, m_Command 2, speed 3 coming
            // back in PanelNumber, and camera 7. The casts matter, because object equality between
            // a boxed byte and a boxed short never holds.
            Assert.Equal(new object[] { (byte)1, (byte)2, (short)3, (short)7 }, new object[] { pan.Command, pan.m_Command, pan.PanelNumber, pan.CameraNumber });

            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.SetPreset(7, 4));
            // The set-preset echo is taken and discarded, so the next wait sees only the move's
            // answer.
            ServiceTests.Take(monitors, m => true);
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.MoveToPreset(7, 4));
            // The move-to-preset answer is picked out by Command 7 and m_Command 5. Preset 4,
            // stored just above, comes back in SalvoNumber with ErrorCode 0.
            SybenexMonitorData preset = ServiceTests.Take(monitors, m => m.Command == 7 && m.m_Command == 5);
            Assert.Equal(4, preset.SalvoNumber);
            Assert.Equal(0, preset.ErrorCode);
            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.MoveToPreset(7, 5));
            // Preset 5 was not set on camera 7. The call still returns success, but the
            // controller's answer carries ErrorCode 1.
            Assert.Equal(1, ServiceTests.Take(monitors, m => m.Command == 7 && m.m_Command == 5).ErrorCode);

            Assert.Equal(TRESULT.SYBENEX_SUCCESS, control.Macro(9, SYBENEX_CONTROL_MACRO.START));
            SybenexMonitorData macro = ServiceTests.Take(monitors, m => true);
            // Macro 9 START is echoed with Command 6, m_Command 0 and the macro number in
            // SalvoNumber.
            Assert.Equal(new object[] { (byte)6, (byte)0, (short)9 }, new object[] { macro.Command, macro.m_Command, macro.SalvoNumber });
            session.Disconnect();
        }
    }

    /// <summary>
    /// A controller that drops the link, on a server process of its own.
    /// </summary>
    public class ControlLinkTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        public ControlLinkTests(ServerProcess server)
        {
            m_server = server;
        }

        [Fact]
        public void DroppedLinkIsReportedAndRetried()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexControl control = ServerProcess.Service<SybenexControl>(session, SESSION_TYPE.CONTROL);
            BlockingCollection<SYBENEX_SERVER_STATUS> statuses = new BlockingCollection<SYBENEX_SERVER_STATUS>();
            control.SubscribeForControllerStatusCallback(statuses.Add);
            control.SingOn(1, 7, "1234", "tests", "0");
            ServiceTests.Take(statuses, s => s == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_CONNECTED);

            // Stopping the fixture's server drops the link. The first status after that must be
            // NOT_CONNECTED, and the test then waits for INVALID, the state that came between
            // NOT_CONNECTED and CONNECTED during sign-on.
            m_server.Stop();
            Assert.Equal(SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_NOT_CONNECTED, ServiceTests.Take(statuses, s => true));
            ServiceTests.Take(statuses, s => s == SYBENEX_SERVER_STATUS.SYBENEX_SERVER_STATUS_INVALID);
        }
    }

    /// <summary>
    /// The controller's frames as the receive loop hands them on, and the packets formed for it.
    /// </summary>
    public class ControllerMessageTests
    {
        /// <summary>
        /// KeyCodes.xml is loaded from the config folder beside the test binaries; both the
        /// controller and the handler tests need it.
        /// </summary>
        private static readonly string s_strKeyCodes = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "KeyCodes.xml");

        /// <summary>
        /// Returns a DataSet holding one empty table with the default name, enough for the two map
        /// arguments of Initialize.
        /// </summary>
        private static DataSet EmptyMap()
        {
            DataSet map = new DataSet();
            map.Tables.Add();
            return map;
        }

        [Fact]
        public void FrameWhoseLengthIsSplitAcrossReadsIsReadWhole()
        {
            ManageController controller = new ManageController();
            // The first Initialize's result is not checked; it only gives CleanUp something to
            // release.
            controller.Initialize("127.0.0.1", 1, s_strKeyCodes, EmptyMap(), EmptyMap(), 1, 100, 100, 1000);
            // Cleaned up and initialized again, it reads like a new one.
            controller.CleanUp();
            Assert.Equal(TRESULT.S_OK, controller.Initialize("127.0.0.1", 1, s_strKeyCodes, EmptyMap(), EmptyMap(), 1, 100, 100, 1000));
            BlockingCollection<SybenexMonitorData> monitors = new BlockingCollection<SybenexMonitorData>();
            controller.SubscribeCallback((sender, data) => monitors.Add(data.MonitorData));

            // A monitor data frame, camera 42, read as its low length byte, then the high one with
            // part of the body, then the rest.
            byte[] frame = { 14, 0, 1, 0, 63, 1, 2, 3, 0, 0, 0, 0, 0, 42, 0, 0 };
            // ReadData is private, so it is fetched by reflection. It is called with a buffer, a
            // byte count and a third argument passed as null.
            MethodInfo read = typeof(ManageController).GetMethod("ReadData", BindingFlags.NonPublic | BindingFlags.Instance);
            // The 16 bytes arrive in reads of 1, 6 and 9. The length bytes 14, 0 count the bytes
            // after the two length bytes (16 - 2 = 14), so the frame is complete only after the
            // third read.
            foreach (byte[] part in new[] { frame.Take(1).ToArray(), frame.Skip(1).Take(6).ToArray(), frame.Skip(7).ToArray() })
            {
                read.Invoke(controller, new object[] { part, part.Length, null });
            }
            SybenexMonitorData monitor;
            // TryTake without a timeout returns at once, so the callback must already have run
            // inside the last ReadData call.
            Assert.True(monitors.TryTake(out monitor));
            Assert.Equal(42, monitor.CameraNumber);
        }

        [Fact]
        public void ShortAuthReplyIsRefusedAndHaltSendsNoSpeedDigits()
        {
            ControllerMsgHandler handler = new ControllerMsgHandler();
            // The handler on its own needs only the key codes file and the two maps, with no
            // connection.
            Assert.Equal(TRESULT.S_OK, handler.Initialize(s_strKeyCodes, EmptyMap(), EmptyMap()));
            DumpMesg shortReply = new DumpMesg(4);
            shortReply.Buff[3] = 8;
            SybenexClientAuthRes reply;
            // A four-byte reply with its last byte set is refused with E_PARSE_DATA and no reply
            // is produced from it.
            Assert.Equal(TRESULT.E_PARSE_DATA, handler.ParseAuthPacket(shortReply, out reply));

            // A halt after a command with a speed in the same batch is sent as it is alone.
            structMessage wash = new structMessage();
            wash.Initialize();
            wash.lCommand = (long)SYBENEX_CONTROL_COMMAND.WASH;
            wash.lSpeed = 3;
            // Both messages carry speed 3, so any speed bytes formed for the halt would show up in
            // the comparison below.
            structMessage halt = wash;
            halt.lCommand = (long)SYBENEX_CONTROL_COMMAND.PTZ_HALT;
            byte[] both, washAlone, haltAlone;
            handler.FormPacket(new[] { wash, halt }, out both);
            handler.FormPacket(new[] { wash }, out washAlone);
            handler.FormPacket(new[] { halt }, out haltAlone);
            // Assert.Equal compares the byte sequences element by element. The batch packet must
            // be exactly the wash packet followed by the halt packet.
            Assert.Equal(washAlone.Concat(haltAlone), both);
        }
    }
}
