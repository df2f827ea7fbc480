/*
 * Exposes clip and disk-storage operations to COM clients by forwarding each request to a
 * SybenexStorageServiceAgent proxy, and turns the proxy's callbacks back into COM events. The
 * public Initialize(serverAddress, serverPort) must run first. It creates the logger and the
 * proxy, then subscribes six private handlers to the proxy's events. Each handler raises its
 * matching public event only when a subscriber exists. Until then objProxy is null, so every
 * forwarding call throws inside its own try block, logs the error and returns nothing,
 * TRESULT_ERROR_STORAGE_FAIL or a fixed fallback date.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Runtime.Storage;
using Sybenex.Runtime.Types;
using Sybenex.FoundationServiceAgent;
using Sybenex.Utilities;
using Sybenex.Runtime;
using Sybenex.Common;
namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// COM-visible agent that forwards storage calls to the service proxy and re-raises the proxy's
    /// asynchronous results as COM events through _IStorageCallBack. With ClassInterfaceType.None,
    /// COM clients see only the members of ISybenexStorage.
    /// </summary>
    [GuidAttribute("F3EC8D9A-1152-4408-9E65-5B68F3E53BFC")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(_IStorageCallBack))]
    [ComDefaultInterface(typeof(ISybenexStorage))]
    [ComVisible(true)]
    public class SybenexStorage:IStorageCallBack, 
        ISybenexStorage
    {
        #region Data Members

        /// <summary>
        /// Name of the class
        /// </summary>
        const string m_strClassName = "SybenexStorage";

        /// <summary>
        /// Set by the public Initialize and null before it runs, so earlier calls fail with a
        /// NullReferenceException that the calling method's catch block logs. Each later Initialize
        /// call replaces it with a new agent and subscribes the handlers to that new agent.
        /// </summary>
        private SybenexStorageServiceAgent objProxy;

        /// <summary>
        /// Starts as an empty string; ClientID reads and writes it directly, with no validation of
        /// null or empty values.
        /// </summary>
        private string m_strClientID = string.Empty;
        public string ClientID
        {
            get { return m_strClientID; }
            set { m_strClientID = value; }
        }

        public uint[] Something;
        /// <summary>
        /// Logger Object
        /// </summary>
        private ISybenexLogger m_objLogger;


        #endregion


        #region notification event handler delcaration
        /// <summary>
        /// Raised from FunctionCallBackClipIDArray. The array is passed by ref, so a subscriber may
        /// replace it, but the replacement lands in the handler's own parameter and never reaches
        /// the proxy.
        /// </summary>
        public event CallBackClipIDArrayHandler CallBackClipIDArray;
        /// <summary>
        /// Raised from FunctionCallBackClipObjectArray with the same by-ref behaviour: a replaced
        /// array stays with the handler's parameter.
        /// </summary>
        public event CallBackClipObjectArrayHandler CallBackClipObjectArray;
        /// <summary>
        /// Raised with the status and client GUID exactly as the proxy's eventStatusOfCall
        /// delivered them.
        /// </summary>
        public event CallBackStatusOfCallHandler CallBackStatusOfCall;
        /// <summary>
        /// CallBackReturnDiskStorage and CallBackGetDiskStorage share one delegate type. The first
        /// is fed only by the proxy's eventReturnDiskStorage and the second only by
        /// eventGetDiskStorage, so the event that fires tells the subscriber which proxy event
        /// arrived.
        /// </summary>
        public event CallBackDiskStorageHandler CallBackReturnDiskStorage;
        public event CallBackDiskStorageHandler CallBackGetDiskStorage;
        /// <summary>
        /// Shares the status delegate type with CallBackStatusOfCall but is fed only by the proxy's
        /// eventDeleteStatus, so delete results can be told apart from other status reports.
        /// </summary>
        public event CallBackStatusOfCallHandler CallBackDeleteStatus;

        #endregion


        #region ISybenexStorage Members
        /// <summary>
        /// Perform cleanup of the object
        /// </summary>
        /// <returns>Status of the call</returns>
        public TRESULT CleanUp()
        {
            // The null check means a second CleanUp, or one made before Initialize, goes straight
            // to success. Only the logger is released here; objProxy and its event subscriptions
            // stay as they are.
            if (m_objLogger != null)
            {
                m_objLogger.Cleanup();
                // Clearing the field sends later Log calls to the Trace fallback instead of the
                // released logger.
                m_objLogger = null;
            }

            return TRESULT.TRESULT_SUCCESS;
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SybenexStorage()
        {

        }

        /// <summary>
        /// initialize
        /// </summary>
        /// <param name="eRuntimeDataCollection">configuration data</param>
        /// <param name="strClientID">Client's ID</param>
        /// <param name="strClientName">Client's name</param>
        /// <param name="strSchemaPath">Schema path</param>
        /// <returns>Status of the call</returns>
        internal TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection,
            string strClientID,
            string strClientName,
            string strSchemaPath)
        {
            try
            {
                return TRESULT.TRESULT_SUCCESS;
            }
            catch (Exception e)
            {
                return TRESULT.TRESULT_ERROR_STORAGE_BADCONFIGDATA;
            }
        }

        /// <summary>
        /// Public Initializer
        /// </summary>
        /// <param name="serverAddress">Address</param>
        /// <param name="serverPort">Port</param>
        /// <returns></returns>
        public TRESULT Initialize(string serverAddress, string serverPort)
        {
            // Any failure in logger or proxy setup is written to Trace and returned as
            // TRESULT_ERROR_STORAGE_FAIL.
            try
            {
                // The logger is built before the proxy, so it stays in place even when the proxy
                // constructor then throws and the method returns TRESULT_ERROR_STORAGE_FAIL.
                m_objLogger = null;
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize(m_strClassName);

                // Address and port reach the agent as the strings given; nothing here parses or
                // checks them, so a bad value fails only if the agent constructor throws.
                objProxy = new SybenexStorageServiceAgent(serverAddress, serverPort);

                //subscribe the events from the foundation service agent

                objProxy.eventClipIDArray += new DelegateCallBackClipIDArray(FunctionCallBackClipIDArray);
                // Each proxy event is wired to exactly one private handler, and the handlers
                // decide whether a public event is raised. A repeated Initialize subscribes the
                // handlers to the new proxy only.
                objProxy.eventClipObjectArray += new DelegateCallBackClipObjectArray(FunctionCallBackClipObjectArray);
                objProxy.eventStatusOfCall += new DelegateCallBackStatusOfCall(FunctionCallBackStatus);
                // Get and return disk-storage results arrive on separate proxy events and go
                // through separate handlers, even though both use DelegateCallBackDiskStorage.
                objProxy.eventGetDiskStorage += new DelegateCallBackDiskStorage(FunctionCallBackGetDiskStorage);
                objProxy.eventReturnDiskStorage += new DelegateCallBackDiskStorage(FunctionCallBackReturnDiskStorage);
                // Delete status is routed apart from eventStatusOfCall, although both use
                // DelegateCallBackStatusOfCall.
                objProxy.eventDeleteStatus += new DelegateCallBackStatusOfCall(FunctionCallBackDeleteStatus);
            }
            catch (Exception e)
            {
                // Only the exception message is written; the stack trace is not recorded.
                System.Diagnostics.Trace.Write("Exception at SybenexStorage Initialize (string Adress) " + e.Message);
                return TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            }

            return TRESULT.TRESULT_SUCCESS;
        }     
        /// <summary>
        /// The null check skips the raise when no COM client is subscribed. The catch stops an
        /// exception thrown by a subscriber from reaching the proxy that raised the event, and logs
        /// it under this handler's name instead.
        /// </summary>
        private void FunctionCallBackClipIDArray(uint[] ClipIDArray, string ClientGUID)
        {
            string strMethod="FunctionCallBackClipIDArray";
            try
            {
                if (CallBackClipIDArray != null)
                    CallBackClipIDArray(ref  ClipIDArray, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }

        }
        /// <summary>
        /// Same pattern as the clip-ID handler, applied to entity arrays.
        /// </summary>
        private void FunctionCallBackClipObjectArray(ISybenexEntity[] ClipObjectArray, string ClientGUID)
        {
            string strMethod = "FunctionCallBackClipObjectArray";
            try
            {
                if (CallBackClipObjectArray != null)
                    CallBackClipObjectArray(ref ClipObjectArray, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Passes the proxy's TRESULT on unchanged; a subscriber's exception is logged here and not
        /// passed back to the proxy.
        /// </summary>
        private void FunctionCallBackStatus(TRESULT tresult, string ClientGUID)
        {
            string strMethod="FunctionCallBackStatus";
            try
            {
                if (CallBackStatusOfCall != null)
                    CallBackStatusOfCall(tresult, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Forwards the proxy's eventGetDiskStorage payload to CallBackGetDiskStorage with no
        /// parsing of the XML string.
        /// </summary>
        private void FunctionCallBackGetDiskStorage(string xmlQuery, string ClientGUID)
        {
            string strMethod = "FunctionCallBackGetDiskStorage";
            try
            {
                if (CallBackGetDiskStorage != null)
                    CallBackGetDiskStorage(xmlQuery, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        /// <summary>
        /// Forwards the proxy's eventReturnDiskStorage payload to CallBackReturnDiskStorage with no
        /// parsing of the XML string.
        /// </summary>
        private void FunctionCallBackReturnDiskStorage(string xmlQuery, string ClientGUID)
        {
            string strMethod = "FunctionCallBackReturnDiskStorage";
            try
            {
                if (CallBackReturnDiskStorage != null)
                    CallBackReturnDiskStorage(xmlQuery, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        
        /// <summary>
        /// Requests the clip list with no camera or date filter. The method returns nothing and
        /// swallows proxy exceptions after logging them, so the caller cannot tell a failed request
        /// from a sent one.
        /// </summary>
        public void GetClipDetailsList(string ClientGUID)
        {
            string strMethod="GetClipDetailsList";
            try
            {
                objProxy.GetClipDetailsList(ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }

        }

        /// <summary>
        /// Feeds CallBackDeleteStatus only, never CallBackStatusOfCall.
        /// </summary>
        private void FunctionCallBackDeleteStatus(TRESULT tresult, string ClientGUID)
        {
            string strMethod = "FunctionCallBackDeleteStatus";
            try
            {
                if (CallBackDeleteStatus != null)
                    CallBackDeleteStatus(tresult, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// This overload and the next differ only in taking one camera ID or an array of them. Each
        /// maps to a differently named proxy method, so overload resolution here picks the server
        /// call.
        /// </summary>
        public void GetClipDetailsList(int cameraID, string ClientGUID)
        {
            string strMethod="GetClipDetailsList";
            try
            {
                objProxy.GetClipDetailsListByCamera(cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        public void GetClipDetailsList(int[] cameraID, string ClientGUID)
        {
            string strMethod = "GetClipDetailsList";
            try
            {
                // The array goes to the proxy as given; null or empty arrays are not checked here.
                objProxy.GetClipDetailsListByCameraArray(cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        
        /// <summary>
        /// Start and end times are passed without checking their order; any range handling is left
        /// to the proxy.
        /// </summary>
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListByDate";
            try
            {
                objProxy.GetClipDetailsListByDate(startTime, endTime, ClientGUID);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Interval travels alongside the single camera ID and is passed unchanged; no range check
        /// is made here.
        /// </summary>
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime,int cameraID, int Interval, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListByDate";
            try
            {
                objProxy.GetClipDetailsListByDateAndCameraByInterval(startTime, endTime, cameraID, Interval, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, int cameraID, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListByDate";
            try
            {
                objProxy.GetClipDetailsListByDateAndCamera(startTime, endTime, cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        /// <summary>
        /// Camera-array variant of the date query, mapped to
        /// GetClipDetailsListByDateAndCameraArray.
        /// </summary>
        public void GetClipDetailsListByDate(DateTime startTime, DateTime endTime, int[] cameraID, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListByDate";
            try
            {
                objProxy.GetClipDetailsListByDateAndCameraArray(startTime, endTime, cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Filters by date range, camera array and type array together. The int[] type is passed as
        /// given and is not converted to ClipEventType.
        /// </summary>
        public void GetClipDetailsListByTypeAndDate(DateTime startTime, DateTime endTime, int[] cameraID, int[] type, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListByTypeAndDate";
            try
            {
                objProxy.GetClipDetailsListByDateAndTypeAndCameraArray(startTime, endTime, cameraID, type, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Segment bounds are uint, so negative values cannot be passed. A startSegment greater
        /// than endSegment is not rejected here.
        /// </summary>
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListBySegment";
            try
            {
                objProxy.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        /// <summary>
        /// The camera overloads reuse the proxy's GetClipDetailsListBySegment name, unlike the date
        /// queries, which call distinctly named proxy methods.
        /// </summary>
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int cameraID, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListBySegment";
            try
            {
                objProxy.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }
        public void GetClipDetailsListBySegment(DateTime startTime, DateTime endTime, uint startSegment, uint endSegment, int[] cameraID, string ClientGUID)
        {
            string strMethod = "GetClipDetailsListBySegment";
            try
            {
                objProxy.GetClipDetailsListBySegment(startTime, endTime, startSegment, endSegment, cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }


        
        /// <summary>
        /// MaxNumberOfRecords is passed through with no check for zero or negative values.
        /// </summary>
        public void GetClipDetailsListByDeleteStatus(int DeletionStatus, int MaxNumberOfRecords,  string ClientGUID)
        {
            string strMethod = "GetClipDetailsListBySegment";
            try
            {
                objProxy.GetClipDetailsListByDeleteStatus(DeletionStatus, MaxNumberOfRecords, ClientGUID);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// Single-camera variant of the deletion-status query; nothing is returned and failures are
        /// only logged.
        /// </summary>
        public void GetClipDetailsListByDeleteStatusByCamera(int DeletionStatus, int cameraID , string ClientGUID)
        {
            string strMethod="GetClipDetailsListByDeleteStatusByCamera";
            try
            {
                objProxy.GetClipDetailsListByDeleteStatusByCamera(DeletionStatus, cameraID, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// status starts as TRESULT_ERROR_STORAGE_FAIL. The proxy's result replaces it when the
        /// call completes, and the preset value comes back when the call throws. For example, a
        /// call made before Initialize returns TRESULT_ERROR_STORAGE_FAIL.
        /// </summary>
        public TRESULT UpdateDeleteStatus(uint[] clipIDList, int DeletionStatus)
        {
            string strMethod = "UpdateDeleteStatus";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                status = objProxy.UpdateDeleteStatus(clipIDList, DeletionStatus);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
        }

        /// <summary>
        /// Hour, minute and second offsets are separate ints and are not normalized here, so 90
        /// minutes reaches the proxy as 90, not as 1 hour and 30 minutes.
        /// </summary>
        public TRESULT UpdateDeletionDateByCamera(int offsetHour, int offsetMinute, int offsetSecond, int Camera)
        {
            string strMethod = "UpdateDeletionDateByCamera";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                status = objProxy.UpdateDeletionDateByCamera(offsetHour, offsetMinute, offsetSecond, Camera);


            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);

            }
            return status;
        }
        public TRESULT UpdateDeletionDateByCameraArray(int offsetHour, int offsetMinute, int offsetSecond, int[] CameraID)
        {
            string strMethod = "UpdateDeletionDateByCameraArray";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                // Returning straight from the try gives the same outcome as assigning status: the
                // proxy's result on success, and the preset failure code after a logged exception.
                return objProxy.UpdateDeletionDateByCameraArray(offsetHour, offsetMinute, offsetSecond, CameraID);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);

            }
            return status;
        }
        /// <summary>
        /// The date and camera array are passed unchanged; the preset failure status is returned
        /// only when the proxy call throws.
        /// </summary>
        public TRESULT SetDeletionDate(DateTime deletionDate, int[] CameraID)
        {
            string strMethod = "SetDeletionDate";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                status = objProxy.SetDeletionDate(deletionDate, CameraID);


            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;

        }
        public TRESULT AddClipDetail(ISybenexEntity clipObject, out uint ClipID)
        {
            string strMethod = "AddClipDetail";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            // Set before the try so the out parameter is assigned on every path. It is then passed
            // by ref so the proxy can write the new ID. After an exception the caller gets
            // whatever value it held, which is 0 if the proxy had not written it.
            ClipID = 0;
            try
            {
                status = objProxy.AddClipDetail(ref ClipID, clipObject);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
           
        }

        public TRESULT AddClipDetail(ISybenexEntity[] clipObject, out uint[] ClipID)
        {
            string strMethod = "AddClipDetail";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            // Starts as an empty array, not null, so the out parameter is assigned even when the
            // cast below throws before the proxy is reached.
            ClipID = new uint[0];
            try
            {
                // The cast to ClipDetails[] throws InvalidCastException unless the array's runtime
                // type is ClipDetails[]. That exception is caught and logged.
                status = objProxy.AddClipDetailArray(ref ClipID, (ClipDetails[])clipObject);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
        }

        public TRESULT AddClipDetail(int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus, int StorageID, out uint ClipID)
        {
            string strMethod = "AddClipDetail";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            ClipID = 0;
            try
            {
                // ClipID goes first, by ref, followed by the clip fields in the order this
                // signature declares them.
                status = objProxy.AddClipDetailObject(ref ClipID, streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus , StorageID);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
        }




        /// <summary>
        /// The time, StorageID and record limit go to the proxy unchanged; nothing is returned to
        /// the caller.
        /// </summary>
        public void GetOlderClips(DateTime data, int StorageID, int MaxNumberOfRecords, string ClientGUID)
        {
            string strMethod = "GetOlderClips";
            try
            {
                objProxy.GetOlderClips(data, StorageID, MaxNumberOfRecords, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }


        /// <summary>
        /// A single proxy call carries both the state update and the request. The method returns
        /// nothing, and failures are only logged.
        /// </summary>
        public void UpdateStateAndGetNonOverlappedClips(uint[] ClipIDList, int Deletionstatus , string ClientGUID)
        {
            string strMethod = "UpdateStateAndGetNonOverlappedClips";
            try
            {
                objProxy.UpdateStateAndGetNonOverlappedClips(ClipIDList,Deletionstatus ,  ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }


        }
        public TRESULT UpdateClipDetail(uint ClipID, ISybenexEntity clipObject)
        {
            string strMethod = "UpdateClipDetail";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                // The proxy's result is returned directly; the preset failure status is reached
                // only after a logged exception.
                return objProxy.UpdateClipDetail(ClipID, clipObject);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
        }

        public TRESULT UpdateClipDetail(uint ClipID, int streamerID, DateTime startTime, DateTime endTime, ClipEventType type, uint StartSegment, uint EndSegment, DateTime DeletionDate, int DeletionStatus , int StorageID)
        {
            string strMethod = "UpdateClipDetail";
            TRESULT status = TRESULT.TRESULT_ERROR_STORAGE_FAIL;
            try
            {
                // Field-by-field variant of UpdateClipDetail; arguments keep the order of this
                // signature.
                return objProxy.UpdateClipDetail(ClipID, streamerID, startTime, endTime, type, StartSegment, EndSegment, DeletionDate, DeletionStatus, StorageID);

            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return status;
        }

        public DateTime GetNextDeletionScheduleTime()
        {
            string strMethod="GetNextDeletionScheduleTime";
            // The fallback is parsed with InvariantCulture, so its day and month order does not
            // depend on the machine's culture settings. It is rebuilt on every call, before the
            // proxy is asked.
            string strTemp="12/30/1899 12:00:00 AM";
            DateTime retDateTime = Convert.ToDateTime(strTemp, System.Globalization.CultureInfo.InvariantCulture);
            try
            {
               return objProxy.GetNextDeletionScheduleTime();

            }


            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            // Reached only after a logged exception, so a caller can detect failure only by
            // comparing the result with this fixed value.
            return retDateTime;
        }
        public void DeleteClip(uint[] clipObjectList, string ClientGUID)
        {
            string strMethod="DeleteClip";
            try
            {
                // The ID array and client GUID go to the proxy as given; no result is returned
                // here.
                objProxy.DeleteClip(clipObjectList, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        public TRESULT UpdateClipDetailObjectProperty(uint ClipID, DateTime endTime, uint endSegment, int DeletionStatus)
        {
            string strMethod = "UpdateClipDetailObjectProperty";
            try
            {


                // This method keeps no status variable and returns TRESULT_ERROR_STORAGE_FAIL
                // directly after logging.
                return objProxy.UpdateClipDetailObjectProperty(ClipID, endTime, endSegment, DeletionStatus);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
            return TRESULT.TRESULT_ERROR_STORAGE_FAIL;
        }

        public void UserBasedDelete(uint[] clipIDList, string ClientGUID)
        {
            string strMethod = "UserBasedDelete";
            try
            {    
                // Written before the proxy call, so it appears in Trace even when the call then
                // fails.
                System.Diagnostics.Trace.WriteLine("SybenexServiceAgent: UserBasedDelete : called: ");
                objProxy.UserBasedDelete(clipIDList, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }


        /// <summary>
        /// Performs the log activity
        /// </summary>
        /// <param name="strFnName">Function Name</param>
        /// <param name="sybenexLogType">Type of log</param>
        /// <param name="strLogMessage">Additional log content</param>
        private void Log(string strFnName,
                       SYBENEX_LOG_TYPE sybenexLogType,
                       string strLogMessage)
        {
            // The whole body is guarded because Log is called from catch blocks. An exception here
            // would otherwise escape the method that was already handling an error.
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    // Used before Initialize and after CleanUp, when no logger exists. The log
                    // type and the message are joined with no separator between them.
                    System.Diagnostics.Trace.WriteLine("SybenexStorage : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch (Exception e)
            {
                // Only the logging failure's message is traced here; the message that was being
                // logged is not written.
                System.Diagnostics.Trace.WriteLine("SybenexStorage : Log : " + e.Message);
            }
        }

        /// <summary>
        /// GetDiskStorage function of ISybenexStorage interface..
        /// 
        /// Gets the Disk availability Storage Linkage for Storage Server Setting to show on the UI.
        /// Associated with this method is a callback CallBackGetDiskStorage, which will return the available list of disks.
        /// </summary>
        /// <param name="xmlQuery">xml Query</param>
        /// <param name="ClientGUID">ClientGUID</param>
        public void GetDiskStorage(string xmlQuery, string ClientGUID)
        {
            string strMethod = "GetDiskStorage";
            try
            {
                // The disk list is not returned here. Per the summary it arrives through
                // CallBackGetDiskStorage, which FunctionCallBackGetDiskStorage raises when the
                // proxy fires eventGetDiskStorage.
                objProxy.GetDiskStorage(xmlQuery, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        /// <summary>
        /// returns DiskStorage to lib...
        /// </summary>
        /// <param name="xmlResult">String part that is obtained by GetDiskStorage</param>
        /// <param name="ClientGUID">ClientGUID</param>
        public void ReturnDiskStorage(string xmlResult, string ClientGUID)
        {
            string strMethod = "ReturnDiskStorage";
            try
            {
                // Sends the result string back through the proxy. CallBackReturnDiskStorage on
                // this object is raised only when the proxy fires eventReturnDiskStorage, not
                // directly by this call.
                objProxy.ReturnDiskStorage(xmlResult, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

        public void ReturnDeleteStatus(TRESULT tResult, string ClientGUID)
        {
            string strMethod = "ReturnDeleteStatus";
            try
            {
                System.Diagnostics.Trace.WriteLine("SybenexServiceAgent: UserBasedDelete : " + ClientGUID);
                // Hands a delete result to the proxy. CallBackDeleteStatus on this object is
                // raised only from the proxy's eventDeleteStatus, not by this call itself.
                objProxy.ReturnDeleteStatus(tResult, ClientGUID);
            }
            catch (Exception ex)
            {
                Log(strMethod, SYBENEX_LOG_TYPE.ERR, ex.Message);
            }
        }

    }
}
