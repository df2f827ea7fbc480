/*
 * Runs the configuration service end to end against a server process. Each test logs on, gets the
 * CONFIGURE service and sends requests. An asynchronous call returns only a status and a request
 * id, and its answer arrives later through the subscribed callback into a BlockingCollection,
 * where ServiceTests.Take is given a predicate matching that RequestId. The Sync calls hand the
 * answer back in an out parameter instead. xUnit shares one ServerProcess among all tests of a
 * class, so renames, deletions, archiving and locks made by one test stay on that server for the
 * others.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent;
using Sybenex.ServiceAgent.Session;
using Sybenex.ServiceAgent.SystemService;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Configuration requests answered by the stand-in server's configuration tables.
    /// </summary>
    public class ConfigureTests : IClassFixture<ServerProcess>
    {
        /// <summary>
        /// The server comes from the class fixture: xUnit creates it once for the class and passes
        /// the same instance to the constructor of every test in it.
        /// </summary>
        private readonly ServerProcess m_server;

        public ConfigureTests(ServerProcess server)
        {
            m_server = server;
        }

        /// <summary>
        /// Logs on a new session and returns its configuration service. The session is handed back
        /// so the caller can disconnect it at the end; the runtime data from LogOn is not used.
        /// </summary>
        private SybenexConfigure Configure(out SybenexSession session)
        {
            IEnumRuntimeData runtimeData;
            session = m_server.LogOn(out runtimeData);
            return ServerProcess.Service<SybenexConfigure>(session, SESSION_TYPE.CONFIGURE);
        }

        [Fact]
        public void ProcedureBatchAndSqlText()
        {

            SybenexSession session;
            SybenexConfigure configure = Configure(out session);
            // A BlockingCollection lets the test wait for an answer that the callback adds after
            // the request call has already returned.
            BlockingCollection<SybenexConfigData> answers = new BlockingCollection<SybenexConfigData>();
            configure.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            // A non-query with no command text asks for the configuration batch. The return value
            // only reports the request; the tables come in the callback answer carrying the same
            // request id.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.GetData(COMMANDTYPE.ENUM_COMMANDTYPE_NONQUERY, null, out requestId));
            DataSet batch = ServiceTests.Take(answers, a => a.RequestId == requestId).DataSet;
            // The first five tables must carry these names in exactly this order, compared as one
            // array.
            Assert.Equal(new[] { "MasterDevice", "VideoSource", "MonitorCommandLibrary", "ScanSequence", "ImageClips" }, new[] { batch.Tables[0].TableName, batch.Tables[1].TableName, batch.Tables[2].TableName, batch.Tables[3].TableName, batch.Tables[4].TableName });

            SybenexConfigData result;
            // GetDataSync runs SQL text against the configuration tables and returns the answer in
            // result rather than through the callback. One MonitorCommandLibrary row has Command
            // 'P', and its Name is Preset.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.GetDataSync(COMMANDTYPE.ENUM_COMMANDTYPE_TEXT, "select ID, Name from MonitorCommandLibrary where Command = 'P'", true, out requestId, out result));
            Assert.Equal(1, result.DataSet.Tables[0].Rows.Count);
            Assert.Equal("Preset", result.DataSet.Tables[0].Rows[0]["Name"]);
            session.Disconnect();
        }

        [Fact]
        public void SetDataSyncChangesWhatGetDataSyncReads()
        {
            SybenexSession session;
            SybenexConfigure configure = Configure(out session);
            // The update table has the VideoSource shape. MasterDeviceID is a string column here,
            // so the row passes "1" and not 1. Row ID 2 is the one being renamed.
            DataTable update = new DataTable("VideoSource");
            update.Columns.Add("ID", typeof(int));
            update.Columns.Add("Name", typeof(string));
            update.Columns.Add("MasterDeviceID", typeof(string));
            update.Rows.Add(2, "Camera 2 renamed", "1");
            DataSet updateSet = new DataSet("Configuration");
            updateSet.Tables.Add(update);
            UpdateData updateData = new UpdateData();
            // configType names the table the update targets, and the answer echoes it back as
            // Entity.
            updateData.configType = "VideoSource";

            long requestId;
            SybenexConfigData data;
            // The call's return and the answer's own Result are separate values, so both are
            // checked.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.SetDataSync(updateData, updateSet, null, out requestId, out data));
            Assert.Equal(TRESULT.SRESULT_SUCCESS, data.Result);
            Assert.Equal("VideoSource", data.Entity);
            // Reading the row back shows that the server stored the new name, not only that it
            // answered the update.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.GetDataSync(COMMANDTYPE.ENUM_COMMANDTYPE_TEXT, "select Name from VideoSource where ID = 2", true, out requestId, out data));
            Assert.Equal("Camera 2 renamed", data.DataSet.Tables[0].Rows[0]["Name"]);

            updateData.dsDeleted = new DataSet("Configuration");
            // Copy gives dsDeleted a table of its own. In ADO.NET a DataTable that already belongs
            // to updateSet cannot be added to a second DataSet; that throws.
            updateData.dsDeleted.Tables.Add(update.Copy());
            // The shorter overload sends only updateData, whose dsDeleted now lists row ID 2;
            // configType is still VideoSource from above.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.SetDataSync(updateData, out requestId, out data));
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.GetDataSync(COMMANDTYPE.ENUM_COMMANDTYPE_TEXT, "select Name from VideoSource where ID = 2", true, out requestId, out data));
            // No row for ID 2 shows the delete reached the server's table.
            Assert.Equal(0, data.DataSet.Tables[0].Rows.Count);
            session.Disconnect();
        }

        [Fact]
        public void ConfigurationItemsAndLocksAnswerThroughTheCallback()
        {
            SybenexSession session;
            SybenexConfigure configure = Configure(out session);
            BlockingCollection<SybenexConfigData> answers = new BlockingCollection<SybenexConfigData>();
            configure.SubscribeCallback((sender, data) => answers.Add(data));

            long requestId;
            // Item type 4 is used for the add, the query and the lock calls below. The XML row
            // gives the new item its ID, Name and Dwell.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.Add(4, "<Row><ID>9</ID><Name>Night tour</Name><Dwell>3</Dwell></Row>", out requestId));
            Assert.NotEqual(0, requestId);
            Assert.Equal(TRESULT.SRESULT_SUCCESS, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            // The query matches on Dwell 3, which the row added just above carries.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.Query(4, "<Query><Dwell>3</Dwell></Query>", out requestId));
            Assert.Equal("Night tour", ServiceTests.Take(answers, a => a.RequestId == requestId).DataSet.Tables[0].Rows[0]["Name"]);
            // Adding ID 9 a second time is still accepted as a request. The refusal, INVALIDARGS,
            // comes only in the callback answer.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.Add(4, "<Row><ID>9</ID><Name>again</Name></Row>", out requestId));
            Assert.Equal(TRESULT.SYBENEX_ERROR_INVALIDARGS, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);

            SybenexSession otherSession;
            // A second logged-on session acts as the competing client for the lock.
            SybenexConfigure other = Configure(out otherSession);
            BlockingCollection<SybenexConfigData> otherAnswers = new BlockingCollection<SybenexConfigData>();
            other.SubscribeCallback((sender, data) => otherAnswers.Add(data));
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.Lock(4, out requestId));
            // Waiting for the first session's lock answer before the other session asks fixes the
            // order of the two lock attempts.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, ServiceTests.Take(answers, a => a.RequestId == requestId).Result);
            Assert.Equal(TRESULT.SRESULT_SUCCESS, other.Lock(4, out requestId));
            SybenexConfigData refused = ServiceTests.Take(otherAnswers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.SYBENEX_ERROR_OPERATIONFAILED, refused.Result);
            // The refusal carries a table naming the current holder, and its ClientID must be the
            // first session's.
            Assert.Equal(session.ClientID, refused.DataSet.Tables[0].Rows[0]["ClientID"]);
            Assert.Equal(TRESULT.SRESULT_SUCCESS, other.GetLockStatus(4, out requestId));
            Assert.Equal(session.ClientID, ServiceTests.Take(otherAnswers, a => a.RequestId == requestId).DataSet.Tables[0].Rows[0]["ClientID"]);
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.Unlock(4, out requestId));
            // The unlock answer is taken without checking its result, so the status query below
            // goes out only after the unlock has been answered.
            ServiceTests.Take(answers, a => a.RequestId == requestId);
            Assert.Equal(TRESULT.SRESULT_SUCCESS, other.GetLockStatus(4, out requestId));
            // An empty status table means no client holds the lock on item type 4.
            Assert.Equal(0, ServiceTests.Take(otherAnswers, a => a.RequestId == requestId).DataSet.Tables[0].Rows.Count);
            session.Disconnect();
            otherSession.Disconnect();
        }

        [Fact]
        public void SearchArchiveAndImport()
        {
            SybenexSession session;
            SybenexConfigure configure = Configure(out session);
            BlockingCollection<SybenexConfigData> answers = new BlockingCollection<SybenexConfigData>();
            configure.SubscribeCallback((sender, data) => answers.Add(data));
            // The ImageClips table in MasterData serves as the search filter: one row asking for
            // clips with VideoSourceID "2".
            DataTable wanted = new DataTable("ImageClips");
            wanted.Columns.Add("VideoSourceID", typeof(string));
            wanted.Rows.Add("2");
            Masters masters = new Masters();
            masters.MasterData = new DataSet("Configuration");
            masters.MasterData.Tables.Add(wanted);

            long requestId;
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.TDASearch(masters, out requestId));
            // The answer's Masters carries the matching clips; exactly one, named Car park,
            // matches video source 2.
            DataTable found = ServiceTests.Take(answers, a => a.RequestId == requestId).Masters.MasterData.Tables[0];
            Assert.Equal("Car park", found.Rows[0]["Name"]);
            Assert.Equal(1, found.Rows.Count);

            // Archiving sends the same masters object used as the search filter. The answer marks
            // the row with Archived as the string "true", not a boolean.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.ClipsArchive(masters, OPERATION_TYPE.ARCHIVE, out requestId));
            Assert.Equal("true", ServiceTests.Take(answers, a => a.RequestId == requestId).Masters.MasterData.Tables[0].Rows[0]["Archived"]);

            ConfigImport import = new ConfigImport();
            import.Tables = new[] { "ImageClips" };
            // The import asks for the ImageClips table only, and the answer's ImportedData holds
            // it under that name.
            Assert.Equal(TRESULT.SRESULT_SUCCESS, configure.TDAImportConfiguration(import, out requestId));
            DataTable imported = ServiceTests.Take(answers, a => a.RequestId == requestId).ConfigImportData.ImportedData.Tables["ImageClips"];
            // Clip 2 reads archived and clip 1 does not, so the archive above changed the stored
            // data on the server.
            Assert.Equal("true", imported.Select("ID = 2")[0]["Archived"]);
            Assert.Equal("false", imported.Select("ID = 1")[0]["Archived"]);
            session.Disconnect();
        }
    }

    /// <summary>
    /// A server that stops answering, on a server process of its own.
    /// </summary>
    public class ConfigureTimeoutTests : IClassFixture<ServerProcess>
    {
        private readonly ServerProcess m_server;

        public ConfigureTimeoutTests(ServerProcess server)
        {
            m_server = server;
        }

        [Fact]
        public void GetDataSyncTimesOutWhenTheServerDoesNotAnswer()
        {
            IEnumRuntimeData runtimeData;
            // The session and the service are set up before the server is paused.
            SybenexSession session = m_server.LogOn(out runtimeData);
            SybenexConfigure configure = ServerProcess.Service<SybenexConfigure>(session, SESSION_TYPE.CONFIGURE);
            long requestId;
            SybenexConfigData data;
            // kill -STOP sends SIGSTOP, which freezes the server process without closing its
            // connections, so the request below gets no answer. WaitForExit makes sure the signal
            // was sent before the request goes out.
            Process.Start("kill", "-STOP " + m_server.ProcessId).WaitForExit();
            try
            {
                // GetDataSync gives up waiting, reports SDESULT_NETWORK_ERROR and leaves data
                // null.
                Assert.Equal(TRESULT.SDESULT_NETWORK_ERROR, configure.GetDataSync(COMMANDTYPE.ENUM_COMMANDTYPE_TEXT, "select * from ScanSequence", true, out requestId, out data));
                Assert.Null(data);
            }
            finally
            {
                // SIGCONT is sent in finally, so the process resumes even when an assertion fails
                // and is not left frozen for the rest of the run.
                Process.Start("kill", "-CONT " + m_server.ProcessId).WaitForExit();
            }
        }
    }
}
