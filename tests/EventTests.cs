/*
 * Runs the event manager and licence receiver services. Each test logs on, gets the service by
 * session type, and subscribes a callback into a BlockingCollection. After each asynchronous
 * request it waits for the answer with the same RequestId. Some requests are refused in their
 * return value, and for those no answer is awaited. One server process is shared by the tests of
 * the class, so alarms and events raised by one test stay on it; distinct descriptions and event
 * types keep each test's checks to its own data.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Session;
using Sybenex.ServiceAgent.SystemService;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Event manager and licence receiver requests, answered by the stand-in server.
    /// </summary>
    public class EventTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        public EventTests(ServerProcess server)
        {
            m_server = server;
        }

        /// <summary>
        /// Builds EventData XML by string concatenation. DeviceID is fixed at 1, which the history
        /// query below filters on, and the description goes in as given.
        /// </summary>
        private static string Event(int type, int severity, string description)
        {
            return "<EventData><EventType>" + type + "</EventType><DeviceID>1</DeviceID><Severity>" + severity + "</Severity><Description>" + description + "</Description></EventData>";
        }

        [Fact]
        public void AlarmsAreRaisedListedAndAcknowledged()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexEventManager events = ServerProcess.Service<SybenexEventManager>(session, SESSION_TYPE.EVENT_MANAGER);
            BlockingCollection<SybenexEventData> answers = new BlockingCollection<SybenexEventData>();
            events.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            Assert.Equal(TRESULT.S_OK, events.SetAlarmThreshold(4, out requestId));
            Assert.Equal(TRESULT.S_OK, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(TRESULT.S_OK, events.GetAlarmThreshold(out requestId));
            // The threshold set to 4 is read back; the get answer carries it in SourceClientID as
            // the string "4".
            Assert.Equal("4", ServiceTests.Take(answers, a => a.RequestId == requestId).SourceClientID);

            // A new Guid makes the description unique, so the live-alarm checks cannot match an
            // alarm raised by another test on the same server.
            string description = "Door " + Guid.NewGuid();
            Assert.Equal(TRESULT.S_OK, events.RaiseExternalEvent(Event(7, 5, description), out requestId));
            // The raise answer returns the new alarm's EventID, which is needed to address it in
            // ActionOnEvent.
            long eventId = ServiceTests.Take(answers, a => a.RequestId == requestId).EventResponseData[0].EventID;
            Assert.Equal(TRESULT.S_OK, events.GetLiveAlarms(out requestId));
            Assert.Contains(ServiceTests.Take(answers, a => a.RequestId == requestId).EventResponseData, e => e.Description == description);

            // The acknowledgement is sent as EventAction XML naming that EventID, and the answer
            // reports the alarm as acknowledged.
            Assert.Equal(TRESULT.S_OK, events.ActionOnEvent("<EventAction><EventID>" + eventId + "</EventID><Action>Acknowledge</Action></EventAction>", out requestId));
            Assert.True(ServiceTests.Take(answers, a => a.RequestId == requestId).EventResponseData[0].Acknowledged);
            // An alarm without its optional description is answered and listed like any other.
            Assert.Equal(TRESULT.S_OK, events.RaiseExternalEvent("<EventData><EventType>50</EventType><DeviceID>3</DeviceID><Severity>5</Severity></EventData>", out requestId));
            Assert.Equal(TRESULT.S_OK, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(TRESULT.S_OK, events.GetLiveAlarms(out requestId));
            SybenexEventData alarms = ServiceTests.Take(answers, a => a.RequestId == requestId);
            // Once acknowledged, the alarm is no longer among the live alarms. The type 50 alarm
            // is listed, with a null Description.
            Assert.DoesNotContain(alarms.EventResponseData, e => e.Description == description);
            Assert.Contains(alarms.EventResponseData, e => e.EventType == 50 && e.Description == null);
            session.Disconnect();
        }

        [Fact]
        public void FilterTakesOneEventAndDropsAnother()
        {
            // Two sessions are used: the listener sets a filter, and the raiser's events reach it
            // only through the server.
            IEnumRuntimeData listenerData, raiserData;
            SybenexSession listenerSession = m_server.LogOn(out listenerData);
            SybenexSession raiserSession = m_server.LogOn(out raiserData);
            SybenexEventManager listener = ServerProcess.Service<SybenexEventManager>(listenerSession, SESSION_TYPE.EVENT_MANAGER);
            SybenexEventManager raiser = ServerProcess.Service<SybenexEventManager>(raiserSession, SESSION_TYPE.EVENT_MANAGER);
            BlockingCollection<SybenexEventData> delivered = new BlockingCollection<SybenexEventData>();
            BlockingCollection<SybenexEventData> raised = new BlockingCollection<SybenexEventData>();
            listener.SubscribeCallback((sender, data) => delivered.Add(data));
            raiser.SubscribeCallback((sender, data) => raised.Add(data));

            long requestId;
            Assert.Equal(TRESULT.S_OK, listener.FilterEvents("<EventFilter><EventType>11</EventType></EventFilter>", out requestId));
            // The filter on a Camera element is refused in the return value as INVALID_XML, and
            // the type 11 filter set just before stays in force.
            Assert.Equal(TRESULT.INVALID_XML, listener.FilterEvents("<EventFilter><Camera>1</Camera></EventFilter>", out requestId));
            raiser.RaiseExternalEvent(Event(12, 1, "dropped"), out requestId);
            // Each raise waits for the raiser's own answer, so the server has handled the event
            // before the next step. Type 12 is raised first, so a first delivery of "taken" shows
            // the type 12 event was dropped.
            ServiceTests.Take(raised, a => a.RequestId == requestId);
            raiser.RaiseExternalEvent(Event(11, 1, "taken"), out requestId);
            ServiceTests.Take(raised, a => a.RequestId == requestId);
            Assert.Equal("taken", ServiceTests.Take(delivered, a => true).EventResponseData[0].Description);

            Assert.Equal(TRESULT.S_OK, listener.ResetFilter(out requestId));
            raiser.RaiseExternalEvent(Event(11, 1, "after reset"), out requestId);
            ServiceTests.Take(raised, a => a.RequestId == requestId);
            SybenexEventData late;
            // After ResetFilter, even a type 11 event brings no callback of any kind to the
            // listener within one second.
            Assert.False(delivered.TryTake(out late, TimeSpan.FromSeconds(1)));
            listenerSession.Disconnect();
            raiserSession.Disconnect();
        }

        [Fact]
        public void HistoryQueryWithACondition()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexEventManager events = ServerProcess.Service<SybenexEventManager>(session, SESSION_TYPE.EVENT_MANAGER);
            BlockingCollection<SybenexEventData> answers = new BlockingCollection<SybenexEventData>();
            events.SubscribeCallback((sender, data) => answers.Add(data));
            long requestId;
            // Types 21, 22 and 21 give two events of type 21 and three with a "history"
            // description, the counts the two queries below expect.
            foreach (int type in new[] { 21, 22, 21 })
            {
                events.RaiseExternalEvent(Event(type, 1, "history " + type), out requestId);
                ServiceTests.Take(answers, a => a.RequestId == requestId);
            }

            // The query asks for EventID and Description only, with EventType = 21 and DeviceID =
            // 1 joined by an and element.
            Assert.Equal(TRESULT.S_OK, events.GetEventHistory("<?xml version=\"1.0\"?><EventHistoryQuery><outputFields><EventID /><Description /></outputFields><EventType operator=\"=\">21</EventType><and /><DeviceID operator=\"=\">1</DeviceID></EventHistoryQuery>", out requestId));
            SybenexEventData history = ServiceTests.Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.S_OK, history.Result);
            Assert.Equal(2, history.DataSet.Tables[0].Rows.Count);
            // Only the two requested output columns come back, in the order they were asked for.
            Assert.Equal(new[] { "EventID", "Description" }, history.DataSet.Tables[0].Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.All(history.DataSet.Tables[0].Rows.Cast<System.Data.DataRow>(), r => Assert.Equal("history 21", r["Description"]));

            // Text values of an in list are sent as parameters.
            Assert.Equal(TRESULT.S_OK, events.GetEventHistory("<EventHistoryQuery><outputFields><EventID /></outputFields><Description /><in><values><value>history 21</value><value>history 22</value></values></in></EventHistoryQuery>", out requestId));
            history = ServiceTests.Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.S_OK, history.Result);
            // Both description texts are in the list, so all three events raised above match.
            Assert.Equal(3, history.DataSet.Tables[0].Rows.Count);
            // A query that cannot be formed, for an unknown operator or a missing one, is not sent.
            Assert.Equal(TRESULT.DATA_SERIALIZATION_FAILED, events.GetEventHistory("<EventHistoryQuery><outputFields /><EventType operator=\"contains\">21</EventType></EventHistoryQuery>", out requestId));
            // These failures come back as the call's own result, so no answer is awaited.
            Assert.Equal(TRESULT.DATA_SERIALIZATION_FAILED, events.GetEventHistory("<EventHistoryQuery><outputFields /><EventType>21</EventType></EventHistoryQuery>", out requestId));
            session.Disconnect();
        }

        [Fact]
        public void LicenceRequestsAnswerFromTheRefusingEngine()
        {
            IEnumRuntimeData runtimeData;
            SybenexSession session = m_server.LogOn(out runtimeData);
            // The licence service is used through its interface, and its answers are plain
            // ResponseData.
            ISybenexLicenseReceiver licence = ServerProcess.Service<ISybenexLicenseReceiver>(session, SESSION_TYPE.LICENSE_RECEIVER);
            BlockingCollection<ResponseData> answers = new BlockingCollection<ResponseData>();
            licence.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            Assert.Equal(TRESULT.S_OK, licence.RequestLicense(out requestId));
            Assert.Equal(TRESULT.S_OK, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            // After the licence request succeeds, the receiver shows nothing licensed: a limit of
            // 0 and an empty string for the Cameras feature.
            Assert.Equal(0, licence.LicenseInfo.LicenseMaxLimit);
            Assert.Equal(string.Empty, licence.LicenseFeature[Enum_LicenseFeatures.Cameras]);

            Assert.Equal(TRESULT.S_OK, licence.SetSiteKey(Convert.ToBase64String(new byte[] { 1, 2, 3 }), out requestId));
            // A three-byte Base64 key is accepted as a request, and the answer refuses it with
            // LICENSE_INVALID_TOKEN_KEY.
            Assert.Equal(TRESULT.LICENSE_INVALID_TOKEN_KEY, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(TRESULT.S_OK, licence.RequestServerInfoFile(out requestId));
            // The server info file comes back as Base64 of UTF-8 text, which must contain a HostId
            // element.
            Assert.Contains("<HostId>", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(ServiceTests.Take(answers, a => a.RequestId == requestId).Data)));
            Assert.Equal(TRESULT.S_OK, licence.RequestTerminateLicenseAndGetTerminatedFile(out requestId));
            // Terminating the licence is accepted as a request and fails in the answer with
            // SS_FAILED.
            Assert.Equal(TRESULT.SS_FAILED, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(TRESULT.S_OK, licence.GetLanguageStrings("en-US", out requestId));
            // The en-US language strings must include the phrase "not licensed".
            Assert.Contains("not licensed", ServiceTests.Take(answers, a => a.RequestId == requestId).Data);
            session.Disconnect();
        }
    }
}
