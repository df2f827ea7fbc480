/*
 * Connects a client to the clip storage service over a duplex net.tcp session and relays traffic
 * both ways. Callers go through SybenexStorageServiceAgent, which forwards each request with the
 * same arguments to a single channel opened in its constructor. Void operations are one-way, while
 * those returning TRESULT or DateTime wait for the service's reply. Answers to the one-way queries
 * come back on the same session as calls to the IStorageServiceCallback methods, which the agent
 * raises as its six public events, each carrying the ClientGUID given with the request. The agent
 * must be constructed, and so connected, before any call, and subscribers must cope with being
 * invoked concurrently on WCF threads.
 */
using System;
using System.ServiceModel;
using Sybenex.AppSettings;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Runtime.Types;

namespace Sybenex.FoundationServiceAgent
{
    /// <summary>
    /// Handler type of eventClipIDArray; it receives the clip ids the service sends, with the
    /// ClientGUID of the request they answer.
    /// </summary>
    public delegate void DelegateCallBackClipIDArray(uint[] ClipIDArray, string ClientGUID);
    /// <summary>
    /// Handler type of eventClipObjectArray. The agent passes the ClipDetails[] it receives as this
    /// ISybenexEntity[] through array covariance, so a handler that stores an element of another
    /// ISybenexEntity type into the array gets ArrayTypeMismatchException.
    /// </summary>
    public delegate void DelegateCallBackClipObjectArray(ISybenexEntity[] ClipObjectArray, string ClientGUID);
    /// <summary>
    /// Shared by eventStatusOfCall and eventDeleteStatus.
    /// </summary>
    public delegate void DelegateCallBackStatusOfCall(TRESULT tresult, string ClientGUID);
    /// <summary>
    /// Shared by eventGetDiskStorage, which gets a query, and eventReturnDiskStorage, which gets a
    /// result, although the parameter is named xmlQuery in both.
    /// </summary>
    public delegate void DelegateCallBackDiskStorage(string xmlQuery, string ClientGUID);

    /// <summary>
    /// The storage service, at net.tcp://host:port/SybenexStorageService. Queries answer
    /// through the callback contract, tagged with the caller's ClientGUID.
    /// </summary>
    [ServiceContract(Namespace = "Sybenex.FoundationServiceAgent", SessionMode = SessionMode.Required, CallbackContract = typeof(IStorageServiceCallback))]
    [ServiceKnownType(typeof(ClipDetails))]
    public interface IStorageService
    {
        /// <summary>
        /// Like every void operation here, this is one-way: the call returns once the message is
        /// sent, and neither a result nor a service-side fault comes back on it. The ClientGUID is
        /// the only link between a request and the callback that answers it, so callers with
        /// several queries in flight need distinct values to match the answers.
        /// </summary>
        [OperationContract(IsOneWay = true)] void GetClipDetailsList(string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByCamera(int cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByCameraArray(int[] cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDateAndCameraByInterval(DateTime startTime, DateTime endTime, int cameraID, int Interval, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDateAndCamera(DateTime startTime, DateTime endTime, int cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDateAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDateAndTypeAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, int[] type, string ClientGUID);
        /// <summary>
        /// The three GetClipDetailsListBySegment overloads carry distinct Name values because WCF
        /// operation names must be unique within a contract. Those names, not the C# method name,
        /// are what the service matches on, so changing one breaks the call.
        /// </summary>
        [OperationContract(IsOneWay = true)] void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, string ClientGUID);
        [OperationContract(IsOneWay = true, Name = "GetClipDetailsListBySegmentAndCamera")] void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true, Name = "GetClipDetailsListBySegmentAndCameraArray")] void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int[] cameraID, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDeleteStatus(int DeletionStatus, int MaxNumberOfRecords, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetClipDetailsListByDeleteStatusByCamera(int DeletionStatus, int cameraID, string ClientGUID);
        /// <summary>
        /// Request-reply: unlike the one-way queries, the caller blocks until the service returns
        /// the TRESULT, or until the call times out or fails with an exception.
        /// </summary>
        [OperationContract] TRESULT UpdateDeleteStatus(uint[] clipIDList, int DeletionStatus);
        [OperationContract] TRESULT UpdateDeletionDateByCamera(int offsetHour, int offsetMinute, int offsetSecond, int Camera);
        [OperationContract] TRESULT UpdateDeletionDateByCameraArray(int offsetHour, int offsetMinute, int offsetSecond, int[] CameraID);
        [OperationContract] TRESULT SetDeletionDate(DateTime deletionDate, int[] CameraID);
        /// <summary>
        /// ClipID travels both ways: when the call returns, the value the service sends back
        /// overwrites the caller's variable.
        /// </summary>
        [OperationContract] TRESULT AddClipDetail(ref uint ClipID, ClipDetails clipObject);
        /// <summary>
        /// The whole ClipID array is replaced by the one the service sends back, so a caller still
        /// holding the old array reference does not see the new values.
        /// </summary>
        [OperationContract] TRESULT AddClipDetailArray(ref uint[] ClipID, ClipDetails[] clipObject);
        [OperationContract] TRESULT AddClipDetailObject(ref uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID);
        [OperationContract(IsOneWay = true)] void GetOlderClips(DateTime data, int StorageID, int MaxNumberOfRecords, string ClientGUID);
        /// <summary>
        /// One-way like the queries, so whatever it produces comes back through a callback tagged
        /// with ClientGUID.
        /// </summary>
        [OperationContract(IsOneWay = true)] void UpdateStateAndGetNonOverlappedClips(uint[] ClipIDList, int Deletionstatus, string ClientGUID);
        [OperationContract] TRESULT UpdateClipDetail(uint ClipID, ClipDetails clipObject);
        /// <summary>
        /// Overloads UpdateClipDetail, so it is exposed under its own operation name,
        /// UpdateClipDetailValues.
        /// </summary>
        [OperationContract(Name = "UpdateClipDetailValues")] TRESULT UpdateClipDetail(uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID);
        [OperationContract] DateTime GetNextDeletionScheduleTime();
        [OperationContract(IsOneWay = true)] void DeleteClip(uint[] clipObjectList, string ClientGUID);
        [OperationContract] TRESULT UpdateClipDetailObjectProperty(uint ClipID, DateTime endTime, uint endSegment, int DeletionStatus);
        [OperationContract(IsOneWay = true)] void UserBasedDelete(uint[] clipIDList, string ClientGUID);
        [OperationContract(IsOneWay = true)] void GetDiskStorage(string xmlQuery, string ClientGUID);
        /// <summary>
        /// The agent can send a disk storage result as well as a query, and it receives both kinds
        /// through separate callbacks.
        /// </summary>
        [OperationContract(IsOneWay = true)] void ReturnDiskStorage(string xmlResult, string ClientGUID);
        [OperationContract(IsOneWay = true)] void ReturnDeleteStatus(TRESULT tResult, string ClientGUID);
    }

    /// <summary>
    /// What the storage service calls on its clients.
    /// </summary>
    [ServiceKnownType(typeof(ClipDetails))]
    public interface IStorageServiceCallback
    {
        /// <summary>
        /// Callbacks are one-way too, so the service does not wait for the client's handlers to
        /// finish.
        /// </summary>
        [OperationContract(IsOneWay = true)] void CallBackClipIDArray(uint[] ClipIDArray, string ClientGUID);
        /// <summary>
        /// Declared here as ClipDetails[]; the agent widens it to ISybenexEntity[] when it raises
        /// eventClipObjectArray.
        /// </summary>
        [OperationContract(IsOneWay = true)] void CallBackClipObjectArray(ClipDetails[] ClipObjectArray, string ClientGUID);
        [OperationContract(IsOneWay = true)] void CallBackStatusOfCall(TRESULT tresult, string ClientGUID);
        [OperationContract(IsOneWay = true)] void CallBackGetDiskStorage(string xmlQuery, string ClientGUID);
        [OperationContract(IsOneWay = true)] void CallBackReturnDiskStorage(string xmlResult, string ClientGUID);
        [OperationContract(IsOneWay = true)] void CallBackDeleteStatus(TRESULT tresult, string ClientGUID);
    }

    /// <summary>
    /// The storage service's proxy: forwards the calls and raises the service's callbacks as
    /// events.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class SybenexStorageServiceAgent : IStorageServiceCallback
    {
        /// <summary>
        /// The only channel the agent uses; it is created and opened once in the constructor and
        /// never replaced. Because it is sessionful, once it faults every later call through it
        /// throws until a new agent is built.
        /// </summary>
        private readonly IStorageService m_objChannel;

        /// <summary>
        /// Events are raised on the WCF thread that delivers the callback, and with
        /// ConcurrencyMode.Multiple several can run at once. Subscribers must therefore be
        /// thread-safe and marshal to a UI thread themselves.
        /// </summary>
        public event DelegateCallBackClipIDArray eventClipIDArray;
        public event DelegateCallBackClipObjectArray eventClipObjectArray;
        public event DelegateCallBackStatusOfCall eventStatusOfCall;
        public event DelegateCallBackDiskStorage eventGetDiskStorage;
        public event DelegateCallBackDiskStorage eventReturnDiskStorage;
        public event DelegateCallBackStatusOfCall eventDeleteStatus;

        public SybenexStorageServiceAgent(string serverAddress, string serverPort)
        {
            // InstanceContext(this) makes this object the target of every callback on the session;
            // the binding has to match the one the service listens with.
            DuplexChannelFactory<IStorageService> factory = new DuplexChannelFactory<IStorageService>(new InstanceContext(this),
                GlobalSettings.WCFSettings.GetNetTcpBinding, new EndpointAddress("net.tcp://" + serverAddress + ":" + serverPort + "/SybenexStorageService"));
            // Opened here rather than on first use, so connection errors surface in the
            // constructor and not in the first forwarded call.
            m_objChannel = factory.CreateChannel();
            ((ICommunicationObject)m_objChannel).Open();
        }

        #region IStorageServiceCallback
        public void CallBackClipIDArray(uint[] ClipIDArray, string ClientGUID)
        {
            // Copies the event to a local before testing it, so a subscriber removed on another
            // thread between the null test and the call cannot cause NullReferenceException. With
            // no subscribers, the callback is dropped.
            DelegateCallBackClipIDArray handler = eventClipIDArray;
            if (handler != null) handler(ClipIDArray, ClientGUID);
        }

        public void CallBackClipObjectArray(ClipDetails[] ClipObjectArray, string ClientGUID)
        {
            DelegateCallBackClipObjectArray handler = eventClipObjectArray;
            // ClipDetails[] converts to ISybenexEntity[] here without copying, so handlers see the
            // same array the callback received.
            if (handler != null) handler(ClipObjectArray, ClientGUID);
        }

        public void CallBackStatusOfCall(TRESULT tresult, string ClientGUID)
        {
            DelegateCallBackStatusOfCall handler = eventStatusOfCall;
            if (handler != null) handler(tresult, ClientGUID);
        }

        public void CallBackGetDiskStorage(string xmlQuery, string ClientGUID)
        {
            DelegateCallBackDiskStorage handler = eventGetDiskStorage;
            if (handler != null) handler(xmlQuery, ClientGUID);
        }

        public void CallBackReturnDiskStorage(string xmlResult, string ClientGUID)
        {
            DelegateCallBackDiskStorage handler = eventReturnDiskStorage;
            if (handler != null) handler(xmlResult, ClientGUID);
        }

        public void CallBackDeleteStatus(TRESULT tresult, string ClientGUID)
        {
            DelegateCallBackStatusOfCall handler = eventDeleteStatus;
            // Raised for CallBackDeleteStatus, separately from eventStatusOfCall, although both
            // carry a TRESULT and a ClientGUID.
            if (handler != null) handler(tresult, ClientGUID);
        }
        #endregion

        #region Calls
        /// <summary>
        /// Each method passes its arguments to the channel and returns what the channel returns.
        /// The void ones return as soon as the message is sent, and their answers arrive through
        /// the events above.
        /// </summary>
        public void GetClipDetailsList(string ClientGUID) { m_objChannel.GetClipDetailsList(ClientGUID); }
        public void GetClipDetailsListByCamera(int cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListByCamera(cameraID, ClientGUID); }
        public void GetClipDetailsListByCameraArray(int[] cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListByCameraArray(cameraID, ClientGUID); }
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, string ClientGUID) { m_objChannel.GetClipDetailsListByDate(startTime, endTime, ClientGUID); }
        public void GetClipDetailsListByDateAndCameraByInterval(DateTime startTime, DateTime endTime, int cameraID, int Interval, string ClientGUID) { m_objChannel.GetClipDetailsListByDateAndCameraByInterval(startTime, endTime, cameraID, Interval, ClientGUID); }
        public void GetClipDetailsListByDateAndCamera(DateTime startTime, DateTime endTime, int cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListByDateAndCamera(startTime, endTime, cameraID, ClientGUID); }
        public void GetClipDetailsListByDateAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListByDateAndCameraArray(startTime, endTime, cameraID, ClientGUID); }
        public void GetClipDetailsListByDateAndTypeAndCameraArray(DateTime startTime, DateTime endTime, int[] cameraID, int[] type, string ClientGUID) { m_objChannel.GetClipDetailsListByDateAndTypeAndCameraArray(startTime, endTime, cameraID, type, ClientGUID); }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, string ClientGUID) { m_objChannel.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, ClientGUID); }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, cameraID, ClientGUID); }
        /// <summary>
        /// The overload that runs is chosen by int versus int[] for the camera, and each one maps
        /// to its own named operation.
        /// </summary>
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int[] cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, cameraID, ClientGUID); }
        public void GetClipDetailsListByDeleteStatus(int DeletionStatus, int MaxNumberOfRecords, string ClientGUID) { m_objChannel.GetClipDetailsListByDeleteStatus(DeletionStatus, MaxNumberOfRecords, ClientGUID); }
        public void GetClipDetailsListByDeleteStatusByCamera(int DeletionStatus, int cameraID, string ClientGUID) { m_objChannel.GetClipDetailsListByDeleteStatusByCamera(DeletionStatus, cameraID, ClientGUID); }
        /// <summary>
        /// Blocks until the service replies; a channel fault or timeout surfaces here as an
        /// exception rather than as a TRESULT.
        /// </summary>
        public TRESULT UpdateDeleteStatus(uint[] clipIDList, int DeletionStatus) { return m_objChannel.UpdateDeleteStatus(clipIDList, DeletionStatus); }
        public TRESULT UpdateDeletionDateByCamera(int offsetHour, int offsetMinute, int offsetSecond, int Camera) { return m_objChannel.UpdateDeletionDateByCamera(offsetHour, offsetMinute, offsetSecond, Camera); }
        public TRESULT UpdateDeletionDateByCameraArray(int offsetHour, int offsetMinute, int offsetSecond, int[] CameraID) { return m_objChannel.UpdateDeletionDateByCameraArray(offsetHour, offsetMinute, offsetSecond, CameraID); }
        public TRESULT SetDeletionDate(DateTime deletionDate, int[] CameraID) { return m_objChannel.SetDeletionDate(deletionDate, CameraID); }
        /// <summary>
        /// Accepts any ISybenexEntity but casts it to ClipDetails, so another implementation throws
        /// InvalidCastException before anything is sent. Null passes the cast and goes to the
        /// service as null.
        /// </summary>
        public TRESULT AddClipDetail(ref uint ClipID, ISybenexEntity clipObject) { return m_objChannel.AddClipDetail(ref ClipID, (ClipDetails)clipObject); }
        public TRESULT AddClipDetailArray(ref uint[] ClipID, ClipDetails[] clipObject) { return m_objChannel.AddClipDetailArray(ref ClipID, clipObject); }
        public TRESULT AddClipDetailObject(ref uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID) { return m_objChannel.AddClipDetailObject(ref ClipID, streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus, StorageID); }
        public void GetOlderClips(DateTime data, int StorageID, int MaxNumberOfRecords, string ClientGUID) { m_objChannel.GetOlderClips(data, StorageID, MaxNumberOfRecords, ClientGUID); }
        public void UpdateStateAndGetNonOverlappedClips(uint[] ClipIDList, int Deletionstatus, string ClientGUID) { m_objChannel.UpdateStateAndGetNonOverlappedClips(ClipIDList, Deletionstatus, ClientGUID); }
        /// <summary>
        /// Same cast as AddClipDetail: only ClipDetails instances or null get through.
        /// </summary>
        public TRESULT UpdateClipDetail(uint ClipID, ISybenexEntity clipObject) { return m_objChannel.UpdateClipDetail(ClipID, (ClipDetails)clipObject); }
        public TRESULT UpdateClipDetail(uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID) { return m_objChannel.UpdateClipDetail(ClipID, streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus, StorageID); }
        public DateTime GetNextDeletionScheduleTime() { return m_objChannel.GetNextDeletionScheduleTime(); }
        public void DeleteClip(uint[] clipObjectList, string ClientGUID) { m_objChannel.DeleteClip(clipObjectList, ClientGUID); }
        public TRESULT UpdateClipDetailObjectProperty(uint ClipID, DateTime endTime, uint endSegment, int DeletionStatus) { return m_objChannel.UpdateClipDetailObjectProperty(ClipID, endTime, endSegment, DeletionStatus); }
        public void UserBasedDelete(uint[] clipIDList, string ClientGUID) { m_objChannel.UserBasedDelete(clipIDList, ClientGUID); }
        public void GetDiskStorage(string xmlQuery, string ClientGUID) { m_objChannel.GetDiskStorage(xmlQuery, ClientGUID); }
        public void ReturnDiskStorage(string xmlResult, string ClientGUID) { m_objChannel.ReturnDiskStorage(xmlResult, ClientGUID); }
        public void ReturnDeleteStatus(TRESULT tResult, string ClientGUID) { m_objChannel.ReturnDeleteStatus(tResult, ClientGUID); }
        #endregion
    }
}
