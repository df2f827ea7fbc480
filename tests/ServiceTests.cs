/*
 * Drives status, system, message and log requests through sessions logged on to a server process
 * that the ServerProcess fixture starts once for the class. Each request returns a request id at
 * once, and its answer arrives later on the service's callback. The tests queue callback data in a
 * BlockingCollection and use Take to wait for the item whose request id or function type matches.
 * Each test logs on its own session, takes services by SESSION_TYPE and disconnects at the end.
 * Pushes that answer no request, such as status events, delivered messages and log records, are
 * picked out by function type.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Session;
using Sybenex.ServiceAgent.SystemService;
using Sybenex.Utilities;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Status, system, message and log requests of logged-on sessions, answered by the stand-in
    /// server.
    /// </summary>
    public class ServiceTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        public ServiceTests(ServerProcess server)
        {
            m_server = server;
        }

        /// <summary>
        /// The 20 seconds cover the whole search, not each item. Items that do not match are taken
        /// and dropped, so a later Take on the same queue cannot see them. TimeoutException is
        /// thrown once the deadline passes with no match.
        /// </summary>
        internal static T Take<T>(BlockingCollection<T> answers, Func<T, bool> match)
        {
            T answer;
            DateTime end = DateTime.Now.AddSeconds(20);
            // Each TryTake gets only the time left, clamped to zero because TryTake rejects
            // negative timeouts other than infinite. For example, after 5 seconds spent on
            // unrelated items, the next wait is at most 15 seconds.
            while (answers.TryTake(out answer, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero))
            {
                if (match(answer)) return answer;
            }
            throw new TimeoutException("no matching callback");
        }

        [Fact]
        public void StatusRequestsAnswerThroughTheCallback()
        {
            IEnumRuntimeData runtimeData;
            // LogOn initialises a session and connects it as the operator, asserting TR_OK for
            // both steps.
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexStatus status = ServerProcess.Service<SybenexStatus>(session, SESSION_TYPE.STATUS);
            BlockingCollection<SybenexStatusData> answers = new BlockingCollection<SybenexStatusData>();
            // The callback is subscribed before any request so that every answer below reaches the
            // queue.
            status.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            Assert.Equal(TRESULT.TR_OK, status.GetStatus(1, 2, out requestId));
            // Matching on the request id skips any status pushes that arrive first.
            SybenexStatusData answer = Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.TR_OK, answer.Result);
            // The answer is a DataSet whose first row holds the device's StatusValue, which the
            // test expects to be 2.
            Assert.Equal(2, answer.DataSet.Tables[0].Rows[0]["StatusValue"]);

            // A valid SetStatus gives two callbacks: the answer under the request id, and a
            // STATUS_CALLBACK push carrying the new value, 5. Each is taken separately.
            Assert.Equal(TRESULT.TR_OK, status.SetStatus("<?xml version=\"1.0\"?><StatusEvent><DeviceNumber>2</DeviceNumber><DeviceTypeGroup>1</DeviceTypeGroup><StatusType>1</StatusType><StatusValue>5</StatusValue></StatusEvent>", out requestId));
            Assert.Equal(TRESULT.TR_OK, Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(5, Take(answers, a => a.FunctionType == FUNCTION_TYPE.STATUS_CALLBACK).StatusEvent.StatusValue);
            // A declaration in single quotes is dropped as well.
            Assert.Equal(TRESULT.TR_OK, status.SetStatus("<?xml version='1.0' ?><StatusEvent><DeviceNumber>2</DeviceNumber><DeviceTypeGroup>1</DeviceTypeGroup><StatusType>1</StatusType><StatusValue>6</StatusValue></StatusEvent>", out requestId));
            Assert.Equal(TRESULT.TR_OK, Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(6, Take(answers, a => a.FunctionType == FUNCTION_TYPE.STATUS_CALLBACK).StatusEvent.StatusValue);

            Assert.Equal(TRESULT.TR_OK, status.ReloadDevice(1, 2, out requestId));
            Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.TR_OK, status.GetSystemStatus(out requestId));
            answer = Take(answers, a => a.RequestId == requestId);
            // System status has three rows, and the Select filter picks the one for group 1,
            // device 2.
            Assert.Equal(3, answer.DataSet.Tables[0].Rows.Count);
            Assert.Equal(2, answer.DataSet.Tables[0].Select("DeviceTypeGroup = 1 AND DeviceNumber = 2")[0]["StatusValue"]);
            session.Disconnect();
        }

        [Fact]
        public void SetStatusAndMessagesTheSchemaRejectsAreNotSent()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            long requestId;
            SybenexStatus status = ServerProcess.Service<SybenexStatus>(session, SESSION_TYPE.STATUS);
            // A non-numeric DeviceNumber fails validation, so SetStatus returns
            // VALIDATING_XML_FAILED.
            Assert.Equal(TRESULT.VALIDATING_XML_FAILED, status.SetStatus("<StatusEvent><DeviceNumber>two</DeviceNumber></StatusEvent>", out requestId));
            SybenexMessage message = ServerProcess.Service<SybenexMessage>(session, SESSION_TYPE.MESSAGE);
            // The message service reports its schema failure with a different code. A message with
            // Body instead of Subject and Text is refused, and requestId stays 0.
            Assert.Equal(TRESULT.TRESULT_XML_VALIDATION_FAILED, message.SendSybenexMessage("<OperatorMessage><Body>hello</Body></OperatorMessage>", out requestId));
            Assert.Equal(0, requestId);
            session.Disconnect();
        }

        [Fact]
        public void SystemRequestsAnswerThroughTheCallback()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexSystem system = ServerProcess.Service<SybenexSystem>(session, SESSION_TYPE.SYSTEM);
            BlockingCollection<SybenexSystemData> answers = new BlockingCollection<SybenexSystemData>();
            system.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            Assert.Equal(TRESULT.TR_OK, system.GetDeviceList(out requestId));
            // A sent request gets a nonzero id. The log test relies on this when it picks a pushed
            // record by request id 0.
            Assert.NotEqual(0, requestId);
            // The device list comes back as text in the Reserved field.
            Assert.Contains("Recorder 1", Take(answers, a => a.RequestId == requestId).Reserved);
            Assert.Equal(TRESULT.TR_OK, system.GetStatusList(2, out requestId));
            SybenexSystemData answer = Take(answers, a => a.RequestId == requestId);
            Assert.Contains("Recording", answer.Reserved);
            Assert.DoesNotContain("Online", answer.Reserved);
            session.Disconnect();
        }

        [Fact]
        public void MessagesReachSubscribedClientsAndAreStored()
        {
            IEnumRuntimeData senderData, receiverData;
            SybenexSession senderSession = m_server.LogOn(out senderData);
            // The same operator logs on twice, once to send and once to receive, and each session
            // has its own callback queue.
            SybenexSession receiverSession = m_server.LogOn(out receiverData);
            SybenexMessage sender = ServerProcess.Service<SybenexMessage>(senderSession, SESSION_TYPE.MESSAGE);
            SybenexMessage receiver = ServerProcess.Service<SybenexMessage>(receiverSession, SESSION_TYPE.MESSAGE);
            BlockingCollection<SybenexMessageData> sent = new BlockingCollection<SybenexMessageData>();
            BlockingCollection<SybenexMessageData> received = new BlockingCollection<SybenexMessageData>();
            sender.SubscribeCallback((s, data) => sent.Add(data));
            receiver.SubscribeCallback((s, data) => received.Add(data));

            long requestId;
            Assert.Equal(TRESULT.TR_OK, receiver.SubscribeMessage(out requestId));
            // Waiting for the subscribe answer before sending puts the subscription in place
            // before the message goes out.
            Take(received, a => a.RequestId == requestId);
            // A GUID in the subject keeps this run's messages apart from others the server has
            // stored.
            string subject = "Shift " + Guid.NewGuid();
            Assert.Equal(TRESULT.TR_OK, sender.SendSybenexMessage("<OperatorMessage><Subject>" + subject + "</Subject><Text>Check camera 2</Text></OperatorMessage>", out requestId));
            Assert.Equal(TRESULT.TR_OK, Take(sent, a => a.RequestId == requestId).Result);
            // The receiver's delivery is picked out by function type and subject, not by request
            // id.
            Assert.Equal("Check camera 2", Take(received, a => a.FunctionType == FUNCTION_TYPE.FUNCTION_TYPE_SENDOPERATORMESSAGE && a.Message.Subject == subject).Message.Text);

            Assert.Equal(TRESULT.TR_OK, sender.GetSybenexMessage("<MessageQuery><Subject>" + subject + "</Subject></MessageQuery>", out requestId));
            // The stored message text comes back in the answer's Subject field.
            Assert.Contains("Check camera 2", Take(sent, a => a.RequestId == requestId).Subject);

            Assert.Equal(TRESULT.TR_OK, receiver.UnsubscribeMessage(out requestId));
            Take(received, a => a.RequestId == requestId);
            // After unsubscribing, the second message is still answered for the sender. The
            // receiver's queue then stays empty for one second.
            Assert.Equal(TRESULT.TR_OK, sender.SendSybenexMessage("<OperatorMessage><Subject>" + subject + "</Subject><Text>again</Text></OperatorMessage>", out requestId));
            Take(sent, a => a.RequestId == requestId);
            SybenexMessageData late;
            Assert.False(received.TryTake(out late, TimeSpan.FromSeconds(1)));
            senderSession.Disconnect();
            receiverSession.Disconnect();
        }

        [Fact]
        public void LogRequestsAndTheServersLogLevelPush()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexLog log = ServerProcess.Service<SybenexLog>(session, SESSION_TYPE.LOG);
            BlockingCollection<SybenexLogData> answers = new BlockingCollection<SybenexLogData>();
            log.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            Assert.Equal(TRESULT.TR_OK, log.GetConnectedUsers(out requestId));
            SybenexLogData users = Take(answers, a => a.RequestId == requestId);
            // The connected users include this log session, matched by its ClientID and the
            // operator name.
            Assert.Contains(users.ConnectedUsers, u => u.ClientId == log.ClientID && u.UserName == "operator");

            // After the Alarm filter, the Info record is only answered. The Alarm record also
            // comes back as a SendLogData push with request id 0. The Info record is still stored,
            // and GetLogData finds it.
            Assert.Equal(TRESULT.TR_OK, log.FilterLog("<LogFilter><Category>Alarm</Category></LogFilter>", out requestId));
            Assert.Equal(TRESULT.TR_OK, log.SendLogData("<LogRecord><Category>Info</Category><Text>skipped</Text></LogRecord>", out requestId));
            Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.TR_OK, log.SendLogData("<LogRecord><Category>Alarm</Category><Text>door open</Text></LogRecord>", out requestId));
            Assert.Contains("door open", Take(answers, a => a.RequestId == 0 && a.FunctionType == FUNCTION_TYPE.SendLogData).LogInfo);
            Assert.Equal(TRESULT.TR_OK, log.GetLogData("<LogQuery><Category>Info</Category></LogQuery>", out requestId));
            Assert.Contains("skipped", Take(answers, a => a.RequestId == requestId).LogInfo);

            // FATAL starts out not routed to the server. The level change names this client,
            // module and category.
            Assert.False(SybenexLoggerManager.GetInstance.IsRoutedToServer(SYBENEX_LOG_TYPE.FATAL));
            // The category id is sent as the enum's integer value.
            Assert.Equal(TRESULT.TR_OK, log.SetClientsLogLevel("<SetLogLevel><strClientId>" + log.ClientID + "</strClientId><strModuleName>SybenexCoreInterface</strModuleName><nCategoryId>" + (int)SYBENEX_LOG_TYPE.FATAL + "</nCategoryId><bEnable>true</bEnable></SetLogLevel>", out requestId));
            Assert.Equal(TRESULT.TR_OK, Take(answers, a => a.RequestId == requestId).Result);
            // The change reaches the logger some time after the answer, so the loop polls every 50
            // ms for up to 10 seconds before the final assert.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!SybenexLoggerManager.GetInstance.IsRoutedToServer(SYBENEX_LOG_TYPE.FATAL) && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(SybenexLoggerManager.GetInstance.IsRoutedToServer(SYBENEX_LOG_TYPE.FATAL));
            session.Disconnect();
        }
    }
}
