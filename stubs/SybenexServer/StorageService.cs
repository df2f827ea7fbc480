// Part of the stand-in for the product server (see Program.cs): the storage service, at
// net.tcp://127.0.0.1:<port>/SybenexStorageService. It keeps the clip table and answers the
// queries from it through the callers' callbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.FoundationServiceAgent;
using Sybenex.Runtime.Types;

namespace Sybenex.Stubs.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class StorageService : IStorageService
    {
        /// <summary>The deletion status of a clip that is deleted.</summary>
        private const int Deleted = 2;
        private readonly List<ClipDetails> m_clips = new List<ClipDetails>();
        private readonly ConcurrentDictionary<string, IStorageServiceCallback> m_clients = new ConcurrentDictionary<string, IStorageServiceCallback>();
        /// <summary>The connected clients, one per session, whatever ClientGUIDs they use.</summary>
        private readonly ConcurrentDictionary<string, IStorageServiceCallback> m_sessions = new ConcurrentDictionary<string, IStorageServiceCallback>();
        private uint m_uNextId = 1;

        private IStorageServiceCallback Caller(string ClientGUID)
        {
            IStorageServiceCallback callback = OperationContext.Current.GetCallbackChannel<IStorageServiceCallback>();
            m_clients[ClientGUID ?? string.Empty] = callback;
            m_sessions[OperationContext.Current.SessionId] = callback;
            return callback;
        }

        private void Answer(string ClientGUID, Func<ClipDetails, bool> match, int iMax = int.MaxValue)
        {
            ClipDetails[] found;
            lock (m_clips) found = m_clips.Where(match).Take(iMax).ToArray();
            Caller(ClientGUID).CallBackClipObjectArray(found, ClientGUID);
        }

        private static bool Within(ClipDetails clip, DateTime startTime, DateTime endTime)
        {
            return clip.StartTime < endTime && clip.EndTime > startTime;
        }

        public void GetClipDetailsList(string ClientGUID) { Answer(ClientGUID, c => true); }
        public void GetClipDetailsListByCamera(int cameraID, string ClientGUID) { Answer(ClientGUID, c => c.StreamerID == cameraID); }
        public void GetClipDetailsListByCameraArray(int[] cameraID, string ClientGUID) { Answer(ClientGUID, c => cameraID.Contains(c.StreamerID)); }
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, string ClientGUID) { Answer(ClientGUID, c => Within(c, startTime, endTime)); }

        /// <summary>
        /// The camera's clips in the period that last at least Interval seconds.
        /// </summary>
        public void GetClipDetailsListByDateAndCameraByInterval(DateTime startTime, DateTime endTime, int cameraID, int Interval, string ClientGUID)
        {
            Answer(ClientGUID, c => c.StreamerID == cameraID && Within(c, startTime, endTime) && (c.EndTime - c.StartTime).TotalSeconds >= Interval);
        }

        public void GetClipDetailsListByDateAndCamera(DateTime startTime, DateTime endTime, int cameraID, string ClientGUID) { Answer(ClientGUID, c => c.StreamerID == cameraID && Within(c, startTime, endTime)); }
        public void GetClipDetailsListByDateAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, string ClientGUID) { Answer(ClientGUID, c => cameraID.Contains(c.StreamerID) && Within(c, startTime, endTime)); }
        public void GetClipDetailsListByDateAndTypeAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, int[] type, string ClientGUID) { Answer(ClientGUID, c => cameraID.Contains(c.StreamerID) && type.Contains((int)c.Type) && Within(c, startTime, endTime)); }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, string ClientGUID) { Answer(ClientGUID, c => Within(c, startTime, endTime) && c.StartSegment <= endSegment && c.EndSegment >= startSegment); }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int cameraID, string ClientGUID) { GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, new[] { cameraID }, ClientGUID); }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int[] cameraID, string ClientGUID) { Answer(ClientGUID, c => cameraID.Contains(c.StreamerID) && Within(c, startTime, endTime) && c.StartSegment <= endSegment && c.EndSegment >= startSegment); }
        public void GetClipDetailsListByDeleteStatus(int DeletionStatus, int MaxNumberOfRecords, string ClientGUID) { Answer(ClientGUID, c => c.DeletionStatus == DeletionStatus, MaxNumberOfRecords); }
        public void GetClipDetailsListByDeleteStatusByCamera(int DeletionStatus, int cameraID, string ClientGUID) { Answer(ClientGUID, c => c.DeletionStatus == DeletionStatus && c.StreamerID == cameraID); }

        private TRESULT Update(IEnumerable<uint> clipIds, Action<ClipDetails> change)
        {
            lock (m_clips)
            {
                List<ClipDetails> clips = m_clips.Where(c => clipIds.Contains(c.ClipID)).ToList();
                clips.ForEach(change);
                return clips.Count > 0 ? TRESULT.TR_OK : TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            }
        }

        private TRESULT UpdateCameras(IEnumerable<int> cameras, Action<ClipDetails> change)
        {
            lock (m_clips)
            {
                m_clips.Where(c => cameras.Contains(c.StreamerID)).ToList().ForEach(change);
            }
            return TRESULT.TR_OK;
        }

        public TRESULT UpdateDeleteStatus(uint[] clipIDList, int DeletionStatus) { return Update(clipIDList, c => c.DeletionStatus = DeletionStatus); }
        public TRESULT UpdateDeletionDateByCamera(int offsetHour, int offsetMinute, int offsetSecond, int Camera) { return UpdateDeletionDateByCameraArray(offsetHour, offsetMinute, offsetSecond, new[] { Camera }); }
        public TRESULT UpdateDeletionDateByCameraArray(int offsetHour, int offsetMinute, int offsetSecond, int[] CameraID) { return UpdateCameras(CameraID, c => c.DeletionDate = c.EndTime + new TimeSpan(offsetHour, offsetMinute, offsetSecond)); }
        public TRESULT SetDeletionDate(DateTime deletionDate, int[] CameraID) { return UpdateCameras(CameraID, c => c.DeletionDate = deletionDate); }

        public TRESULT AddClipDetail(ref uint ClipID, ClipDetails clipObject)
        {
            lock (m_clips)
            {
                clipObject.ClipID = ClipID = m_uNextId++;
                m_clips.Add(clipObject);
            }
            return TRESULT.TR_OK;
        }

        public TRESULT AddClipDetailArray(ref uint[] ClipID, ClipDetails[] clipObject)
        {
            ClipID = new uint[clipObject.Length];
            for (int i = 0; i < clipObject.Length; i++)
            {
                AddClipDetail(ref ClipID[i], clipObject[i]);
            }
            return TRESULT.TR_OK;
        }

        public TRESULT AddClipDetailObject(ref uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID)
        {
            return AddClipDetail(ref ClipID, Clip(streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus, StorageID));
        }

        private static ClipDetails Clip(int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID)
        {
            return new ClipDetails { StreamerID = streamerID, StartTime = startTime, EndTime = endTime, Type = type, StartSegment = StartSegment, EndSegment = EndSegment, DeletionDate = DeletionDate, DeletionStatus = DeletionStatus, StorageID = StorageID };
        }

        /// <summary>
        /// The ids of the storage's clips that ended before the date, oldest first.
        /// </summary>
        public void GetOlderClips(DateTime data, int StorageID, int MaxNumberOfRecords, string ClientGUID)
        {
            uint[] ids;
            lock (m_clips) ids = m_clips.Where(c => c.StorageID == StorageID && c.EndTime < data).OrderBy(c => c.EndTime).Take(MaxNumberOfRecords).Select(c => c.ClipID).ToArray();
            Caller(ClientGUID).CallBackClipIDArray(ids, ClientGUID);
        }

        /// <summary>
        /// Sets the clips' deletion status and answers those of them whose time overlaps no other
        /// clip of their camera.
        /// </summary>
        public void UpdateStateAndGetNonOverlappedClips(uint[] ClipIDList, int Deletionstatus, string ClientGUID)
        {
            Update(ClipIDList, c => c.DeletionStatus = Deletionstatus);
            uint[] ids;
            lock (m_clips)
            {
                ids = m_clips.Where(c => ClipIDList.Contains(c.ClipID) && !m_clips.Any(o => !ClipIDList.Contains(o.ClipID) && o.StreamerID == c.StreamerID && Within(o, c.StartTime, c.EndTime))).Select(c => c.ClipID).ToArray();
            }
            Caller(ClientGUID).CallBackClipIDArray(ids, ClientGUID);
        }

        public TRESULT UpdateClipDetail(uint ClipID, ClipDetails clipObject)
        {
            lock (m_clips)
            {
                int iIndex = m_clips.FindIndex(c => c.ClipID == ClipID);
                if (iIndex < 0) return TRESULT.TRESULT_ERROR_STORAGE_FAIL;
                clipObject.ClipID = ClipID;
                m_clips[iIndex] = clipObject;
            }
            return TRESULT.TR_OK;
        }

        public TRESULT UpdateClipDetail(uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID)
        {
            return UpdateClipDetail(ClipID, Clip(streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus, StorageID));
        }

        public DateTime GetNextDeletionScheduleTime()
        {
            lock (m_clips)
            {
                return m_clips.Where(c => c.DeletionStatus != Deleted).Select(c => c.DeletionDate).DefaultIfEmpty(DateTime.MaxValue).Min();
            }
        }

        public void DeleteClip(uint[] clipObjectList, string ClientGUID)
        {
            Caller(ClientGUID).CallBackDeleteStatus(Remove(clipObjectList), ClientGUID);
        }

        public TRESULT UpdateClipDetailObjectProperty(uint ClipID, DateTime endTime, uint endSegment, int DeletionStatus)
        {
            return Update(new[] { ClipID }, c => { c.EndTime = endTime; c.EndSegment = endSegment; c.DeletionStatus = DeletionStatus; });
        }

        public void UserBasedDelete(uint[] clipIDList, string ClientGUID)
        {
            Caller(ClientGUID).CallBackStatusOfCall(Remove(clipIDList), ClientGUID);
        }

        private TRESULT Remove(uint[] clipIds)
        {
            lock (m_clips)
            {
                return m_clips.RemoveAll(c => clipIds.Contains(c.ClipID)) > 0 ? TRESULT.TR_OK : TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            }
        }

        /// <summary>
        /// A disk storage query goes to the recorder side: every other connected client, once.
        /// </summary>
        public void GetDiskStorage(string xmlQuery, string ClientGUID)
        {
            Caller(ClientGUID);
            foreach (KeyValuePair<string, IStorageServiceCallback> recorder in m_sessions.Where(s => s.Key != OperationContext.Current.SessionId))
            {
                Try(() => recorder.Value.CallBackGetDiskStorage(xmlQuery, ClientGUID));
            }
        }

        /// <summary>
        /// The recorder side's answer goes back to the client that asked.
        /// </summary>
        public void ReturnDiskStorage(string xmlResult, string ClientGUID)
        {
            IStorageServiceCallback asker;
            if (m_clients.TryGetValue(ClientGUID, out asker)) Try(() => asker.CallBackReturnDiskStorage(xmlResult, ClientGUID));
        }

        public void ReturnDeleteStatus(TRESULT tResult, string ClientGUID)
        {
            IStorageServiceCallback asker;
            if (m_clients.TryGetValue(ClientGUID, out asker)) Try(() => asker.CallBackDeleteStatus(tResult, ClientGUID));
        }

        /// <summary>
        /// Calls another client from a pool thread, so that no call waits on another client.
        /// </summary>
        private static void Try(Action call)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    call();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Storage callback failed: " + ex.Message);
                }
            });
        }
    }
}
