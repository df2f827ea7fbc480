/*
 * Tests clip storage over the fixture's storage port with SybenexStorage. Adds, deletes and
 * queries are made with a caller-chosen guid, and the answers come back through callbacks that the
 * constructor routes into blocking collections. Tests then wait for the entry carrying their own
 * guid. Each test uses a random camera number, so clips left on the shared server by other tests
 * do not match its queries.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent.SystemService;
using Xunit;

namespace Sybenex.Tests
{
    /// <summary>
    /// Clip storage through the stand-in storage service.
    /// </summary>
    public class StorageTests : IClassFixture<ServerProcess>
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so each test gets its own
        /// SybenexStorage client and collections while sharing the one server.
        /// </summary>
        private readonly SybenexStorage m_storage = new SybenexStorage();
        /// <summary>
        /// Holds query answers from every query this client makes, and callers pick out their own
        /// answer by the guid in Item2.
        /// </summary>
        private readonly BlockingCollection<Tuple<ISybenexEntity[], string>> m_clips = new BlockingCollection<Tuple<ISybenexEntity[], string>>();
        private readonly BlockingCollection<Tuple<TRESULT, string>> m_deleted = new BlockingCollection<Tuple<TRESULT, string>>();
        /// <summary>
        /// Every clip time is an offset in hours from this base, and queries cover the first four
        /// hours after it.
        /// </summary>
        private readonly DateTime m_day = new DateTime(2026, 12, 1, 8, 0, 0);

        private readonly ServerProcess m_server;

        public StorageTests(ServerProcess server)
        {
            m_server = server;
            // Initialization must succeed against the fixture's storage port, or every test in the
            // class fails in its constructor.
            Assert.Equal(TRESULT.TRESULT_SUCCESS, m_storage.Initialize("127.0.0.1", server.StoragePort.ToString()));
            // The clip callback takes the array by ref, so the lambda has to declare its parameter
            // types explicitly.
            m_storage.CallBackClipObjectArray += (ref ISybenexEntity[] clips, string guid) => m_clips.Add(Tuple.Create(clips, guid));
            m_storage.CallBackDeleteStatus += (TRESULT result, string guid) => m_deleted.Add(Tuple.Create(result, guid));
        }

        /// <summary>
        /// For example, Clip(5, 1) is an Alarm clip for camera 5 that starts one hour after m_day
        /// and ends thirty minutes later, in storage 1.
        /// </summary>
        private ClipDetails Clip(int camera, int hour)
        {
            return new ClipDetails { StreamerID = camera, StartTime = m_day.AddHours(hour), EndTime = m_day.AddHours(hour).AddMinutes(30), Type = ClipEventType.Alarm, StorageID = 1 };
        }

        /// <summary>
        /// Waits for the answer tagged with this guid, then returns the clip IDs sorted so that
        /// comparisons do not depend on the order the server returns them.
        /// </summary>
        private uint[] Query(int camera, string guid)
        {
            m_storage.GetClipDetailsListByDate(m_day, m_day.AddHours(4), camera, guid);
            Tuple<ISybenexEntity[], string> answer = ServiceTests.Take(m_clips, a => a.Item2 == guid);
            return answer.Item1.Cast<ClipDetails>().Select(c => c.ClipID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void QueryByCameraAndDateReturnsJustTheMatchingClips()
        {
            int camera = new Random().Next(1000, 100000);
            uint first, third;
            uint[] batch;
            Assert.Equal(TRESULT.TR_OK, m_storage.AddClipDetail(Clip(camera, 1), out first));
            // Neither clip in the batch should match: one starts at hour 9, outside the four-hour
            // window, and the other belongs to the next camera.
            Assert.Equal(TRESULT.TR_OK, m_storage.AddClipDetail(new ClipDetails[] { Clip(camera, 9), Clip(camera + 1, 1) }, out batch));
            Assert.Equal(TRESULT.TR_OK, m_storage.AddClipDetail(camera, m_day.AddHours(2), m_day.AddHours(3), ClipEventType.Motion, 1, 2, m_day.AddDays(7), 0, 1, out third));

            // The expected order assumes that first, which was added earlier, has the smaller ID.
            Assert.Equal(new[] { first, third }, Query(camera, "query-" + camera));
        }

        [Fact]
        public void QueryBySegmentKeepsTheTimeAndSegmentBounds()
        {
            int camera = new Random().Next(1000, 100000);
            uint inRange, otherSegments, otherTime, otherCamera;
            m_storage.AddClipDetail(camera, m_day.AddHours(1), m_day.AddHours(2), ClipEventType.Alarm, 1, 5, m_day.AddDays(7), 0, 1, out inRange);
            // Differs from inRange only where inRange has 1 and 5 and this has 20 and 30; the
            // query below asks for 1 to 10.
            m_storage.AddClipDetail(camera, m_day.AddHours(1), m_day.AddHours(2), ClipEventType.Alarm, 20, 30, m_day.AddDays(7), 0, 1, out otherSegments);
            m_storage.AddClipDetail(camera, m_day.AddHours(9), m_day.AddHours(10), ClipEventType.Alarm, 1, 5, m_day.AddDays(7), 0, 1, out otherTime);
            m_storage.AddClipDetail(camera + 1, m_day.AddHours(1), m_day.AddHours(2), ClipEventType.Alarm, 1, 5, m_day.AddDays(7), 0, 1, out otherCamera);

            m_storage.GetClipDetailsListBySegment(m_day, m_day.AddHours(4), 1, 10, camera, "segment-" + camera);
            Assert.Equal(new[] { inRange }, ServiceTests.Take(m_clips, a => a.Item2 == "segment-" + camera).Item1.Cast<ClipDetails>().Select(c => c.ClipID));
            // The array overload queries both cameras at once, so otherCamera is added to the
            // result while otherTime, at hour 9, stays out.
            m_storage.GetClipDetailsListBySegment(m_day, m_day.AddHours(4), 1, 10, new[] { camera, camera + 1 }, "segments-" + camera);
            Assert.Equal(new[] { inRange, otherCamera }, ServiceTests.Take(m_clips, a => a.Item2 == "segments-" + camera).Item1.Cast<ClipDetails>().Select(c => c.ClipID).OrderBy(id => id));
        }

        [Fact]
        public void StorageThatCannotBeReachedIsReported()
        {
            // FreePort supplies a port where the test expects nothing to answer, so Initialize
            // must report TRESULT_ERROR_STORAGE_FAIL.
            Assert.Equal(TRESULT.TRESULT_ERROR_STORAGE_FAIL, new SybenexStorage().Initialize("127.0.0.1", ServerProcess.FreePort().ToString()));
        }

        [Fact]
        public void DeletedClipsAreNoLongerReturned()
        {
            int camera = new Random().Next(1000, 100000);
            uint kept, deleted;
            m_storage.AddClipDetail(Clip(camera, 1), out kept);
            m_storage.AddClipDetail(Clip(camera, 2), out deleted);

            string guid = "delete-" + camera;
            // The delete answers asynchronously through CallBackDeleteStatus with the same guid,
            // which the test then reuses for the query, since the two answers go to separate
            // collections.
            m_storage.DeleteClip(new[] { deleted }, guid);
            Assert.Equal(TRESULT.TR_OK, ServiceTests.Take(m_deleted, d => d.Item2 == guid).Item1);
            Assert.Equal(new[] { kept }, Query(camera, guid));
        }

        [Fact]
        public void DiskStorageQueryReachesTheRecorderSideAndComesBack()
        {
            SybenexStorage recorder = new SybenexStorage();
            recorder.Initialize("127.0.0.1", m_server.StoragePort.ToString());
            BlockingCollection<string> recorderQueries = new BlockingCollection<string>();
            BlockingCollection<string> askerQueries = new BlockingCollection<string>();
            // The recorder answers from a thread-pool thread after its handler returns. Free
            // carries the query length, so "<Query/>" with 8 characters yields "<Free>8</Free>".
            recorder.CallBackGetDiskStorage += (query, guid) => { recorderQueries.Add(guid); System.Threading.ThreadPool.QueueUserWorkItem(state => recorder.ReturnDiskStorage("<Disk><Free>" + query.Length + "</Free></Disk>", guid)); };
            m_storage.CallBackGetDiskStorage += (query, guid) => askerQueries.Add(guid);
            // This client makes two plain queries and waits for each answer, so it has been active
            // on the server before the disk query is sent.
            foreach (string guid in new[] { "asker-1", "asker-2" })
            {
                m_storage.GetClipDetailsList(guid);
                ServiceTests.Take(m_clips, a => a.Item2 == guid);
            }
            BlockingCollection<string> registered = new BlockingCollection<string>();
            recorder.CallBackClipObjectArray += (ref ISybenexEntity[] clips, string guid) => registered.Add(guid);
            // The recorder's own query must be answered before the disk query, so the recorder has
            // also been active on the server.
            recorder.GetClipDetailsList("recorder");
            ServiceTests.Take(registered, r => true);
            BlockingCollection<string> results = new BlockingCollection<string>();
            // The guid and result are joined into one string, so the expected value is "disk"
            // directly followed by the recorder's XML.
            m_storage.CallBackReturnDiskStorage += (result, guid) => results.Add(guid + result);

            m_storage.GetDiskStorage("<Query/>", "disk");
            Assert.Equal("disk<Disk><Free>8</Free></Disk>", ServiceTests.Take(results, r => true));
            // The one-second pause lets any extra forwarded query arrive before checking that only
            // the recorder saw the query, once, and that the asking client's own handler never
            // fired.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(new[] { "disk" }, recorderQueries.ToArray());
            Assert.Empty(askerQueries);
        }
    }
}
