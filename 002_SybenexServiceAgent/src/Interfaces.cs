using System;
using System.Data;
using System.Runtime.InteropServices;
using Sybenex.Common;
using Sybenex.Common.Types;
using Sybenex.FoundationServiceAgent;
using Sybenex.Runtime.Rendering;
using Sybenex.Runtime.Rendering.Types;
using Sybenex.Runtime.Types;
using Sybenex.ServiceAgent.Types;

namespace Sybenex.ServiceAgent
{    
    /// <summary>
    /// Playback contract for a recorded clip. Its results come back as TRESULT, and event
    /// notifications arrive through OnClipRendererEvent.
    /// </summary>
    public interface IClipRenderer
    {
        event RenderingEvent OnClipRendererEvent;
        /// <summary>
        /// Returns a bool rather than a TRESULT. The message text comes back through the ref
        /// string, so callers must pass an initialised string variable.
        /// </summary>
        bool GetLastErrorInfo(ref string LastErrorInfo);
        TRESULT GetCapabilities(ref string strCapabilities);
        uint GetClipRendererID();
        uint GetClipManagerID();
        /// <summary>
        /// This takes one string of init parameters, not typed arguments. Callers and implementers
        /// must agree on that string's format themselves.
        /// </summary>
        TRESULT Initialize(string ClipRendererInitParams);
        TRESULT Play();
        TRESULT Pause();
        TRESULT Stop();
        TRESULT PerformDigitalPTZ(DigitalPTZConfiguration ptzParams);
        TRESULT PerformColorCorrection(string ColorCorrectionParams);
        TRESULT GetCurrentFrame(out ISybenexImage imageRef);
        TRESULT SaveCurrentFrame(string filePath, STANDARDIMAGEFORMAT imageFormat);
        TRESULT FlipView();
        TRESULT MirrorView();
        TRESULT RefreshVideoWindow();
        /// <summary>
        /// The offset is unsigned here, so a clip renderer can only be stepped forward by this
        /// call. IRenderer.Step takes a signed int instead.
        /// </summary>
        TRESULT Step(uint nOffset);
        TRESULT Loop(bool bPlayInLoop);
        bool IsLooping();
        bool IsZoomed();
        /// <summary>
        /// The position is set as a float, but GetCurrentPosition reports an int percentage. Keep
        /// the two units in mind when feeding one into the other.
        /// </summary>
        TRESULT SetPlayPosition(float nPosition);
        /// <summary>
        /// The returned textID is the handle that ModifyText and RemoveText expect for this
        /// overlay.
        /// </summary>
        TRESULT DrawText(TextProperty textProp, out uint textID);
        TRESULT ModifyText(uint textID, TextProperty textProp);
        TRESULT RemoveText(uint textID);
        TRESULT TextOverlay(bool bEnable);
        /// <summary>
        /// The duration comes out as a long, and by its name it is measured in whole seconds.
        /// </summary>
        TRESULT GetClipDuration(out long lClipDurationInSecs);
        /// <summary>
        /// The position comes out as an int percentage of the clip, not as a timestamp.
        /// </summary>
        TRESULT GetCurrentPosition(out int nClipPosInPercentage);
        TRESULT MaintainAspectRatio(ASPECTRATIOTYPE aspectaRatioType);
        TRESULT SetSpeed(double dSpeed);
        /// <summary>
        /// Speed is passed as a string here, while SetSpeed takes a double. Both forms are part of
        /// the contract.
        /// </summary>
        TRESULT FastForward(string playbackSpeed);
        TRESULT Reverse(string playbackSpeed);
        TRESULT MuteAudio(bool bToggle);
        TRESULT SetVolume(int iVolume);
    }

    /// <summary>
    /// Export contract for writing a clip. Progress is polled with GetProgress, and notifications
    /// arrive on OnClipWriterEvent.
    /// </summary>
    public interface IClipWriter
    {
        event RenderingEvent OnClipWriterEvent;
        bool GetLastErrorInfo(ref string LastErrorInfo);
        uint GetClipWriterID();
        uint GetDeviceID();
        TRESULT StartClipGeneration();
        TRESULT CancelClipGeneration();
        /// <summary>
        /// timeToRender is unsigned, so a negative duration cannot be expressed. The image details
        /// travel in the string.
        /// </summary>
        TRESULT SetTitleImage(string titleImageInfo, ulong timeToRender);
        TRESULT SetPosterImage(string posterImageInfo, ulong timeToRender);
        /// <summary>
        /// This reports both the media time reached and a percentage, so callers get both in one
        /// call.
        /// </summary>
        TRESULT GetProgress(out DateTime currentPosition, out int progressPercentage);
    }

    /// <summary>
    /// Camera and recorder control for one device. Every call names the source or camera number and
    /// the monitor number it acts on.
    /// </summary>
    public interface IControlDevice
    {
        /// <summary>
        /// lDeviceID and lDeviceType sit alongside the string DeviceType. Both forms are passed, so
        /// implementers receive both.
        /// </summary>
        TRESULT Initialize(string DeviceType, string adapterAssemblyInfo, long lDeviceID, long lDeviceType, string strLoadXML,
            string strDescription);
        TRESULT Pan(long lSourceNum, TDA_CONTROL_DIRECTION panDirection, long lSpeed, long lMonitorNum);
        TRESULT Tilt(long lSourceNum, TDA_CONTROL_DIRECTION tiltDirection, long lSpeed, long lMonitorNum);
        TRESULT Iris(long lSourceNum, TDA_CONTROL_DIRECTION irisDirection, long lSpeed, long lMonitorNum);
        TRESULT Focus(long lSourceNum, TDA_CONTROL_DIRECTION focusDirection, long lSpeed, long lMonitorNum);
        TRESULT Zoom(long lSourceNum, TDA_CONTROL_DIRECTION zoomDirection, long lSpeed, long lMonitorNum);
        /// <summary>
        /// Halt takes no direction, so it stops whatever pan, tilt, iris, focus or zoom motion is
        /// running on that source.
        /// </summary>
        TRESULT PTZHalt(long lSourceNum, long lMonitorNum);
        TRESULT StartRecording(long lCameraNum, long lMonitorNum);
        TRESULT StopRecording(long lCameraNum, long lMonitorNum);
        TRESULT MoveToPreset(long lCameraNum, long lPresetVal, long lMonitorNum);
        TRESULT SetPreset(long lCameraNum, long lPresetVal, long lMonitorNum);
    }

     /// <summary>
     /// Image editing contract. Every operation takes and returns strings, so parameters and
     /// results are carried in text the caller must format and parse.
     /// </summary>
     public interface IImageEditor
    {
        event RenderingEvent OnImageEditorEvent;
        bool GetLastErrorInfo(ref string LastErrorInfo);

        string OpenImage(string imageParameters);
        string CloseImage(string unloadParameters);
        /// <summary>
        /// This is the only editor call that returns nothing. Any result must come through events
        /// or another call.
        /// </summary>
        void GetImageInfo(string imageInfo);
        string PerformDigitalPTZ(DigitalPTZConfiguration structPTZParameters);
        string SetColorCorrection(string colorCorrectionParameters);
        string Crop(string cropParameters);
        string Resize(string resizeParameters);
        string MirrorView(string transformImageParameters);
        string FlipView(string transformImageParameters);
        string DrawText(string drawTextImageParameters);
        string SetImageOverlay(string imageOverlayParameters);
        string DrawAnnotation(string annotationParameters);
        string Save(string saveImageParameters);
        /// <summary>
        /// bNextUndo is written back to tell the caller whether a further Undo is possible.
        /// </summary>
        string Undo(string undoParameters, ref bool bNextUndo);
    }

    /// <summary>
    /// Live and recorded stream renderer contract, handed out by IStreamDevice.GetRenderer and
    /// returned through ReleaseRenderer.
    /// </summary>
    public interface IRenderer
    {
        event RenderingEvent OnRendererEvent;
        uint GetRendererID();
        uint GetDeviceID();
        bool GetLastErrorInfo(ref string LastErrorInfo);
        TRESULT GetInitializeParameters(ref string initializeParameters);
        /// <summary>
        /// The selector string picks which part of the configuration is returned in
        /// configurationResult.
        /// </summary>
        TRESULT GetConfiguration(string selector, ref string configurationResult);     
        TRESULT GetCapabilities(ref string strCapabilities);
        TRESULT GetRenderingStatus(string selector, ref string renderingStatus);
        bool IsPaused();
        bool IsLooping();
        bool IsZoomed();
        string GetCurrentBitRate();
        TRESULT GetVideoSourceInfo(ref string videoSourceInfo);
        TRESULT StartRendering();
        TRESULT StopRendering();
        TRESULT ChangeRetrievalParameters(string retrievalParameters);
        TRESULT Live();
        TRESULT Pause(bool bPause);
        TRESULT FastForward(string playbackSpeed);
        TRESULT Reverse(string playbackSpeed);
        TRESULT SmoothReverse();
        /// <summary>
        /// The offset is signed, so it can express stepping in either direction, unlike
        /// IClipRenderer.Step.
        /// </summary>
        TRESULT Step(int nOffset);
        /// <summary>
        /// The method name is spelled SetPlayPostion. Callers bind to that exact name, so renaming
        /// it breaks them.
        /// </summary>
        TRESULT SetPlayPostion(string setPositionParameters);
        /// <summary>
        /// skipTime is a double relative to the current position, so a negative value can be
        /// passed.
        /// </summary>
        TRESULT SkipFromCurrentPosition(double skipTime);
        /// <summary>
        /// The position is reported as the timestamp of the last frame, not as a percentage as in
        /// IClipRenderer.
        /// </summary>
        TRESULT GetCurrentPosition(out DateTime lastFrameTimestamp);
        /// <summary>
        /// Set the loop bounds with this call before StartLoopPlayback.
        /// </summary>
        TRESULT SetLoopPlaybackParams(DateTime startTime, DateTime endTime);
        TRESULT StartLoopPlayback();
        TRESULT StopLoopPlayback();
        TRESULT ChangeBitRate(string strBitRate);
        TRESULT RefreshVideoWindow();
        TRESULT GetCurrentFrame(out ISybenexImage imageRef);
        TRESULT SaveCurrentFrame(string filePath, STANDARDIMAGEFORMAT imageFormat);
        /// <summary>
        /// The textID returned here is the handle for ModifyText and RemoveText.
        /// </summary>
        TRESULT DrawText(TextProperty textProp, out uint textID);
        TRESULT ModifyText(uint textID, TextProperty textProp);
        TRESULT RemoveText(uint textID);
        TRESULT TextOverlay(bool bEnable);
        TRESULT RenderTimeStamp(bool bRenderTimeStamp);
        TRESULT EnableFpsControl(bool bFpsControlFlag);
        /// <summary>
        /// The maximum fps is a ushort, so it ranges from 0 to 65535. This call is separate from
        /// switching fps control on with EnableFpsControl.
        /// </summary>
        TRESULT SetMaxFps(ushort nMaxFps);
        TRESULT PerformDigitalPTZ(DigitalPTZConfiguration structPTZParameters);
        TRESULT SetColorCorrection(string colorCorrectionParameters);
        TRESULT MirrorView();
        TRESULT FlipView();
        /// <summary>
        /// The method name is spelled StarArchiving. Callers bind to that exact name.
        /// </summary>
        TRESULT StarArchiving(string archieveParameters);
        TRESULT StopArchiving();
        TRESULT MaintainAspectRatio(ASPECTRATIOTYPE aspectaRatioType);
        TRESULT SuspendRendering(bool bSuspend);
        TRESULT EnableDiagnosticMode(bool bDiagnosticMode);
        TRESULT MuteAudio(bool bToggle);
        TRESULT SetVolume(int iVolume);
        /// <summary>
        /// This returns void, so failures of this call are not reported through a TRESULT.
        /// </summary>
        void ChangeAnnotationOption(AnnotationOSDOption textDisplayFlags);
        TRESULT GetMouseWheel(int MouseX, int MouseY);
        TRESULT ChangeImmervisionMode(int modeIndex);
        TRESULT SaveQuadPTZValues(ref string strQuadPTZvalues);
    }

    /// <summary>
    /// The per-client object handed out by IRenderingServer.RegisterClient. It creates and releases
    /// stream devices, control devices, clip managers and image editors.
    /// </summary>
    public interface IRenderingClient
    {
        event RenderingEvent OnClientEvent;
        event HealthCheckResponse OnHealthCheckResponseHandler;
        void GetCapabilities(ref string strCapabilities);
        void GetGraphicsAdapterInfo(ref string strGraphicsAdapterInfo);
        void GetMonitorInfo(ref string strMonitorInfo);
        void GetDirectXInfo(ref string strDirectXInfo);
        /// <summary>
        /// bUseExistingSession lets the caller ask to reuse a session rather than open a new one.
        /// progID and className are passed with the adapter assembly info.
        /// </summary>
        TRESULT GetStreamDevice(bool bUseExistingSession, string DeviceType,string openDeviceParams,string adapterAssemblyInfo,
             string progID, string className, ref IStreamDevice streamDevice);
        TRESULT GetControlDevice(string DeviceType,string adapterAssemblyInfo, long lDeviceID, long lDeviceType, 
             string strLoadXML, string strDescription, ref IControlDevice controlDevice);
        /// <summary>
        /// The device is passed by ref so the release can act on the caller's reference itself.
        /// </summary>
        TRESULT ReleaseStreamDevice(ref IStreamDevice streamDeviceRef);
        /// <summary>
        /// This is a separate release path from ReleaseStreamDevice, so both must be kept when
        /// changing device teardown.
        /// </summary>
        TRESULT ReleaseStreamDeviceFinal(ref IStreamDevice streamDeviceRef);
        /// <summary>
        /// Every Get here pairs with a Release that takes the same reference by ref. Keep the pairs
        /// balanced.
        /// </summary>
        TRESULT GetClipManager(ref IClipManager clipManagerRef);
        TRESULT ReleaseClipManager(ref IClipManager clipManagerRef);
        TRESULT GetImageEditor(ref IImageEditor imageEditorRef);
        TRESULT ReleaseImageEditor(ref IImageEditor imageEditorRef);
        bool GetLastErrorInfo(ref string LastErrorInfo);
        IViewerSDKFactory ConfigService { get; set; }
    }
   
    /// <summary>
    /// Entry point for a rendering session. Connect comes first, then RegisterClient per client,
    /// and UnRegisterClient and DisConnect undo them.
    /// </summary>
    public interface IRenderingServer
    {
        event RenderingEvent OnServerEvent;
        TRESULT Connect();
        TRESULT DisConnect();
        TRESULT RegisterClient(string clientInfo, ref IRenderingClient renderingClient);
        /// <summary>
        /// This overload also takes an event sink, so server and component events can be routed
        /// through IRenderingServerEventSink.
        /// </summary>
        TRESULT RegisterClient(string clientInfo,ref IRenderingClient renderingClient, IRenderingServerEventSink EventSink);
        TRESULT UnRegisterClient(ref IRenderingClient renderingClient);
        TRESULT GetServerInfo(ref string serverInfo);
        TRESULT ChangeLogType(int ServerLogType);
        TRESULT GetServerMonitor(ref IServerMonitor serverMonitorRef);
        TRESULT ReleaseServerMonitor(ref IServerMonitor serverMonitorRef);
        bool GetLastErrorInfo(ref string LastErrorInfo);
        TRESULT EnableAutoThrottling();
        TRESULT DisableAutoThrottling();
        /// <summary>
        /// The three throttling values are plain ints. Their units are set by the implementation.
        /// </summary>
        TRESULT SetAutoThrottlingParams(int CpuThreshold, int SeedFps, int SamplingDelay);
    }

    /// <summary>
    /// One sink object that fans all component notifications out to events. Each handler below
    /// feeds the matching event above.
    /// </summary>
    public interface IRenderingServerEventSink
    {  
        event RenderingEvent _OnServerEvent;
        event RenderingEvent _OnClientEvent;
        event RenderingEvent _OnStreamDeviceEvent;
        event RenderingEvent _OnRendererEvent;
        event RenderingEvent _OnClipRendererEvent;
        event RenderingEvent _OnClipManagerEvent;
        event RenderingEvent _OnImageEditorEvent;
        event RenderingEvent _OnClipWriterEvent;

        void ServerEventHandler(string eventMessage);
        void ClientEventHandler(string eventMessage);
        /// <summary>
        /// The heartbeat flag is passed by ref so the handler can answer the health check in place.
        /// </summary>
        void HealthCheckResponseHandler(ref bool bHeartbit);       
        void StreamDeviceEventHandler(string eventMessage);
        void RendererEventHandler(string eventMessage);        
        void ImageEditorHandler(string eventMessage);
        void ClipManagerHandler(string eventMessage);
        void ClipRendererHandler(string eventMessage);
        /// <summary>
        /// This parameter is named evenMessage, unlike the other handlers. Named-argument callers
        /// must use that spelling.
        /// </summary>
        void ClipWriterEventHandler(string evenMessage);
        void Cleanup();        
    }

    /// <summary>
    /// Per-device contract returned by IRenderingClient.GetStreamDevice. Renderers, clip writers
    /// and sync playback sessions are created from here.
    /// </summary>
    public interface IStreamDevice
    {
        event RenderingEvent OnDeviceEvent;
        uint GetClientID();
        uint GetDeviceID();
        bool GetLastErrorInfo(ref string LastErrorInfo);
        TRESULT GetConfiguration(string Selector, ref string ConfigurationResult);
        TRESULT GetCapabilities(ref string deviceCapabilities);
        TRESULT EnumerateClips(string enumerateClipCriteria, ref string clipDataResult);
        TRESULT GetTimelineData(string timelineDataCriteria, ref string timelineResult);
        /// <summary>
        /// The images come back in an array passed by ref, so the implementation can allocate and
        /// replace it.
        /// </summary>
        TRESULT GetSnapshots(string snapshotParameters, ref ISybenexImage[] imageArray);
        TRESULT GetPeriodicSnapshots(string snapshotParameters, ref ISybenexImage[] imagArray);
        TRESULT GetRenderer(string rendererInitializeParameters,ref IRenderer renderer);
        /// <summary>
        /// This overload takes extra live stream parameters on top of the renderer init string.
        /// </summary>
        TRESULT GetRenderer(string rendererInitializeParameters, string liveSteamParams, ref IRenderer renderer);
        TRESULT ReleaseRenderer(ref IRenderer renderer);
        TRESULT GetClipWriter(string clipExportInitParams, ref IClipWriter clipWriter);
        TRESULT ReleaseClipWriter(ref IClipWriter clipWriter);
        /// <summary>
        /// The syncOperationID returned here identifies the session for AddCameraToSyncplayback and
        /// DisableSyncPlayback.
        /// </summary>
        TRESULT InitializeSyncPlayback(SyncPlaybackInitParams syncPlaybackInfo, out int syncOperationID);
        TRESULT SetSyncPlaybackParameter(SyncPlaybackInitParams syncPlaybackInfo);
        TRESULT AddCameraToSyncplayback(int syncOperationID, string rendererInitializeParameters, ref IRenderer renderer);
        TRESULT DisableSyncPlayback(int syncOperationID);
        TRESULT SetDSTPlaybackMode(bool bSetDSTPlaybackMode, string DSTSettings);
    }

    /// <summary>
    /// Adds overloads that carry an extra sybenexDeviceRendererParams string first. The
    /// base-interface methods still have to be implemented alongside them.
    /// </summary>
    public interface IStreamDevice2 : IStreamDevice
    {
        /// <summary>
        /// This is an overload, not a replacement, of the base GetCapabilities. Both signatures
        /// stay on the interface.
        /// </summary>
        TRESULT GetCapabilities(string sybenexDeviceRendererParams, ref string deviceCapabilities);
        TRESULT GetTimelineData(string sybenexDeviceRendererParams, string timelineDataCriteria, ref string timelineResult);
        TRESULT GetSnapshots(string sybenexDeviceRendererParams, string snapshotParameters, ref ISybenexImage[] imageArray);
        TRESULT GetPeriodicSnapshots(string sybenexDeviceRendererParams, string snapshotParameters, ref ISybenexImage[] imagArray);        
        // GetRenderer,InitializeSyncPlayback,SetSyncPlaybackParameter, AddCameraToSyncplayback, DisableSyncPlayback protoyped in IStreamDEvice3
    }

    /// <summary>
    /// Continues the overload set with sybenexDeviceRendererParams for renderer creation and sync
    /// playback. Implementers must also fulfil IStreamDevice2 and IStreamDevice.
    /// </summary>
    public interface IStreamDevice3 : IStreamDevice2
    {
        /// <summary>
        /// This renderer overload takes a caller-supplied video sink instead of a live-stream
        /// string.
        /// </summary>
        TRESULT GetRenderer(string rendererInitializeParameters, ISybenexVideoSink objIVideoSinkInterface, ref IRenderer renderer);
        TRESULT InitializeSyncPlayback(string sybenexDeviceRendererParams, SyncPlaybackInitParams syncPlaybackInfo, out int syncOperationID);
        TRESULT SetSyncPlaybackParameter(string sybenexDeviceRendererParams, SyncPlaybackInitParams syncPlaybackInfo);
        /// <summary>
        /// syncOperationID must come from an InitializeSyncPlayback call.
        /// </summary>
        TRESULT AddCameraToSyncplayback(string sybenexDeviceRendererParams, int syncOperationID, string rendererInitializeParameters, ref IRenderer renderer);
        TRESULT DisableSyncPlayback(string sybenexDeviceRendererParams, int syncOperationID);
        TRESULT SetDSTPlaybackMode(string sybenexDeviceRendererParams, bool bSetDSTPlaybackMode, string DSTSettings);
    }

    /// <summary>
    /// Configuration change notification callback.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("18500AFF-9BE0-445d-B738-2A02A2829C40")]
    public interface ISybenexConfigCallback
    {
        /// <summary>
        /// Callback function for configuration changes.
        /// </summary>
        /// <param name="sender">Sender of the callback function.</param>
        /// <param name="cofigData">Configuration data.</param>
        [DispId(1)]
        void OnSybenexConfigCallback(Object sender, SybenexConfigData cofigData);
    }

    /// <summary>
    /// No InterfaceType is given, so COM exposes this as a dual interface. Reordering or inserting
    /// members shifts its vtable slots for existing COM clients.
    /// </summary>
    [Guid("E9D3785D-26B2-403e-8DAF-78FBF6524FDC")]    
    public interface ISybenexConfigure 
    {

        #region Generic methods

        /// <summary>
        /// The agent object behind these calls is exposed so callers can reach it directly.
        /// </summary>
        ConfigurationServiceAgent ConfigurationServiceAgent { get; }

        string ClientID { get; }
        /// <summary>
        /// Add, Update, Delete and Query return only a request ID. No data result appears in their
        /// signatures.
        /// </summary>
        TRESULT Add(long lType, string strXML, out long lRequestID);
        TRESULT Update(long lType, string strXML, out long lRequestID);
        TRESULT Delete(long lType, string strXML, out long lRequestID);
        TRESULT Query(long lType, string strXML, out long lRequestID);
        TRESULT GetData(COMMANDTYPE enumCommandType, string strXML, out long lRequestID);
        /// <summary>
        /// The sync variant returns the result data directly in objSybenexConfigData, as well as a
        /// request ID.
        /// </summary>
        TRESULT GetDataSync(COMMANDTYPE enumCommandType, string strQuery,bool boolIsSyncCall, out long lRequestID, out SybenexConfigData objSybenexConfigData);
        
        TRESULT SetData(UpdateData objUpdateData, out long lRequestID);
        TRESULT SetDataSync(UpdateData objUpdateData, out long lRequestID, out SybenexConfigData objSybenexConfigData);
        /// <summary>
        /// This overload also carries separate DataSets for rows to update and rows to delete.
        /// </summary>
        TRESULT SetDataSync(UpdateData objUpdateData,DataSet updateDataSet,DataSet deleteDataSet,out long lRequestID,out SybenexConfigData objSybenexConfigData);

        TRESULT TDASearch(ISybenexMasterData objMasters, out long lRequestID);
        TRESULT ClipsArchive(Masters objMasters, OPERATION_TYPE enumOperationType, out long lRequestID);

        /// <summary>
        /// Lock, Unlock and GetLockStatus all key on the same lType value.
        /// </summary>
        TRESULT Lock(long lType, out long lRequestID);
        TRESULT Unlock(long lType, out long lRequestID);
        TRESULT GetLockStatus(long lType, out long lRequestID);

        #endregion

        #region Config manager synchronization

        /// <summary>
        /// StartConfig and StopConfig bracket a configuration session. Each returns its own request
        /// ID.
        /// </summary>
        TRESULT StartConfig(out long lRequestID);
        TRESULT StopConfig(out long lRequestID);
        TRESULT Register(long lType, out long lRequestID);
        TRESULT UnRegister(long lType, out long lRequestID);
        
        // Configuration Change nofification Callback
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexConfigCallbackHandler dlgConfigNotifyHldr);
        /// <summary>
        /// Subscribe and Unsubscribe take .NET delegates and are hidden from COM. COM clients must
        /// use the IDispatch callback interfaces instead, and unsubscribing needs the same delegate
        /// that was subscribed.
        /// </summary>
        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexConfigCallbackHandler dlgConfigNotifyHldr);

        #endregion
        
        #region Import/Export Config to XML

        /// <summary>
        /// The import is driven by the ConfigImport filter object, and its result arrives under the
        /// returned request ID.
        /// </summary>
        TRESULT TDAImportConfiguration(ConfigImport importFilters, out long lRequestID);

        #endregion
    }

    [Guid("295DB80E-9AA3-412f-9660-3D79F2036EE1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexControlCallback
    {
        /// <summary>
        /// Callback function for Control Event(like startrecording/stoprecording/preset called/pan/tilt...)
        /// </summary>
        /// <param name="sender">Sender of the callback function. It will be null now. </param>
        /// <param name="ctrlData">SybenexControlData which containd informaiton like sorce/destination/motion params.</param>
        /// <version>6.0 </version>
        [DispId(1)]
        void OnSybenexControlCallback(Object sender, SybenexControlData ctrlData);
    }

    /// <summary>
    /// Interface for Event Manager Callback.
    /// </summary>
    [Guid("07702BFE-1C4C-4474-A404-484F0F348C70")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexEventCallback
    {
        /// <summary>
        /// Callback function for Alarms.
        /// </summary>
        /// <param name="sender">Sender of the callback function. It will be null now.</param>
        /// <param name="eventData">ControlData which is containing the Event information.</param>
        /// <version>6.0 </version>
        [DispId(1)]
        void OnSybenexEventCallback(Object sender, SybenexEventData eventData);
    }

    /// <summary>
    /// The interface for subscribing and querying the events.
    /// </summary>
    [Guid("E6751992-BE48-45f0-A363-AC5251A4D3F0")]
    public interface ISybenexEventManager
    {
        /// <summary>
        /// The interface for subscribing and querying the events.
        /// </summary>
        /// <param name="strFilterXML">Filter XML.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, the return value is serialized Sybenex _Get Log_ data,and TRESULT otherwise.</returns>
        TRESULT FilterEvents(string strFilterXML, out long lRequestID);
        
        /// <summary>
        /// The interface for resetting the live event filter.
        /// </summary>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise.</returns>
        TRESULT ResetFilter(out long lRequestID);
        
        /// <summary>
        /// The interface for raising external event.
        /// </summary>
        /// <param name="strEventDetail">Event detail.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, the return value is serialized Sybenex _Get Log_ data,and TRESULT otherwise.</returns>
        TRESULT RaiseExternalEvent(string strEventDetail, out long lRequestID);
        
        /// <summary>
        /// The interface for getting the event history.
        /// </summary>
        /// <param name="strQueryXML">Query XML.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, Sybenex _Get Log Packet_ data is serialised object and Sybenex _Get Log Status_,and TRESULT otherwise</returns>
        TRESULT GetEventHistory(string strQueryXML, out long lRequestID);
        
        /// <summary>
        /// The interface for setting any action on an event.
        /// </summary>
        /// <param name="strXML">XML.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, the return value is serialized Sybenex _Get Log_ data, and TRESULT otherwise.</returns>
        TRESULT ActionOnEvent(string strXML, out long lRequestID);

        /// <summary>
        /// The interface for getting the Live Alarms.
        /// </summary>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, all live alarms & TRESULT is S_OK, TRESULT is E_FAIL otherwise.</returns>
        TRESULT GetLiveAlarms(out long lRequestID);

        /// <summary>
        /// To get the alraming threshold (0-None,1-Observation,2-Medium,3-high)
        /// </summary>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, it will return current AlarmingThreshold value in string format, and TRESULT otherwise.</returns>
        TRESULT GetAlarmThreshold(out long lRequestID);

        /// <summary>
        /// To set the Alarming threshold value in the server.(0-None,1-Observation,2-Medium,3-High)
        /// </summary>
        /// <param name="sAlarmThreshold">0,1,2,3.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise.</returns>
        TRESULT SetAlarmThreshold(short sAlarmThreshold, out long lRequestID);

        /// <summary>
        /// The interface for subscribing the Live Alarms.
        /// </summary>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise.</returns>
        TRESULT SubscribeLiveAlarms(out long lRequestID);

        /// <summary>
        /// The interface for Unsubscribing the Live Alarms.
        /// </summary>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise.</returns>
        TRESULT UnsubscribeLiveAlarms(out long lRequestID);

        /// <summary>
        /// Subscribe for Alarms.
        /// </summary>
        /// <param name="dlgEMCbHandler">Delegate created by the caller.</param>
        /// <returns>If the method succeeded.</returns>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexEventCallbackHandler dlgEMCbHandler);

        /// <summary>
        /// Unsubscribe alarms call back.
        /// </summary>
        /// <param name="dlgEMCbHandler">Delegate used while subscribing for call back.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise.</returns>
        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexEventCallbackHandler dlgEMCbHandler);
    }

    /// <summary>
    /// Interface for client logging system.
    /// </summary>
    [Guid("CF318C58-D5E0-424f-84AB-EF495EAF7268")]
    public interface ISybenexLog
    {
        /// <summary>
        /// To fetch unfiltered live log data from the server.
        /// </summary>
        /// <param name="strFilterXML">XML to filter.</param>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, serialize object of _Log Data_ type and TRESULT otherwise</returns>
        TRESULT FilterLog(string strFilterXML, out long lRequestID);

        /// <summary>
        /// To reset the live filter present on SybenexServer.
        /// </summary>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise</returns>
        TRESULT ResetFilter(out long lRequestID);

        /// <summary>
        /// Retrieves the list of Clietns connected to the server.
        /// </summary>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, the _Log Data_ serialized object and TRESULT otherwise</returns>
        TRESULT GetConnectedUsers(out long lRequestID);

        /// <summary>
        /// Sets the logging level of a client present on server. 
        /// </summary>
        /// <param name="strXML">XML has the clientID and logging level.</param>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise</returns>
        TRESULT SetClientsLogLevel(string strXML, out long lRequestID);

        /// <summary>
        /// To get past log data from the server.
        /// </summary>
        /// <param name="strQueryXML">query xml.</param>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, the _Log Data_ serialized object and TRESULT otherwise</returns>
        TRESULT GetLogData(string strQueryXML, out long lRequestID);
        
        /// <summary>
        /// The interface for logging arbitrary data onto the SybenexServer.
        /// </summary>
        /// <param name="strQueryXML">strQueryXML has the log data(message, log type, log level) in the XML format.</param>
        /// <param name="lRequestID">Request ID.</param>
        /// <returns>If the method succeeded, the serialized object is _Log Data_ and TRESULT otherwise.</returns> 
        TRESULT SendLogData(string strQueryXML, out long lRequestID);
        
        /// <summary>
        /// To send audit log data of the clients.
        /// </summary>
        /// <param name="objAuditLog">Audit data with client login names.</param>
        /// <param name="lRequestID">request id.</param>
        /// <returns>If the method succeeded, S_OK and TRESULT otherwise</returns>
        TRESULT SendAuditLogData(AuditLogInfoInterface objAuditLog, out long lRequestID);        

        /// <summary>
        /// To subscribe for continuous live log data.
        /// </summary>
        /// <param name="dlgLogCbHandler">Call back function.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise</returns>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexLogCallbackHandler dlgLogCbHandler);

        /// <summary>
        ///  To unsubscribe for continuous live log data. 
        /// </summary>
        /// <param name="dlgLogCbHandler">CallBack function.</param>
        /// <returns>If the method succeeded, TRESULT is S_OK, and TRESULT is E_FAIL otherwise</returns>
        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexLogCallbackHandler dlgLogCbHandler);
    }

    /// <summary>
    /// Log Callback functionality.
    /// </summary>
    [Guid("DD437C40-DCCD-461e-88DE-4693B8AA961A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexLogCallback
    {
        /// <summary>
        /// For displaying the log on client,of some other form depending upon the implementation.
        /// </summary>
        /// <param name="sender">Sender of the callback function. It will be null now.</param>
        /// <param name="ctlLogData">_Sybenex Log Data_ serialised object.</param>
        [DispId(1)]
        void OnSybenexLogCallback(Object sender, SybenexLogData ctlLogData);
    }

    /// <summary>
    /// The interface provided by Sybenex for controlling devices, workstation devices and video server devices.
    /// </summary>
    [Guid("A9AC7EB6-77D5-4dbf-999D-259C5BEC6DF3")]
    public interface ISybenexControl
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Keyboard ID.
        /// </summary>
        long KeyboardID{ get; set;}


        #endregion

        #region Generic Methods

        /// <summary>
        /// The interface for registering Keyboard with Server (for subscribtion of events)
        /// </summary>
        /// <param name="lKeyBoardID">KeyBoard ID.</param>
        /// <param name="lOperatorID">Operator ID.</param>
        /// <param name="strPIN">Pin.</param>
        /// <param name="strIPAddress">IP Address.</param>
        /// <param name="strPortNum">Port.</param>
        /// <returns>S_OK if singon is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT SingOn(long lKeyBoardID, long lOperatorID, string strPIN, string strIPAddress, string strPortNum);
        
        /// <summary>
        /// The interface for deregistering Keyboard with Server 
        /// </summary>
        /// <param name="lKeyBoardID">ref type as SignOff validates client.</param>
        /// <param name="lOperatorID">Operator ID.</param>
        /// <returns>S_OK if sign off is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT SignOff(ref long lKeyBoardID, long lOperatorID);

        /// <summary>
        /// To Subscribe for control Callback messages.
        /// </summary>
        /// <param name="dlgCtrlCbHandler">Call back function pointer.</param>
        /// <returns>Returns S_OK if method is successfull.</returns>
        /// <version>6.0 </version>
        [ComVisible(false)]
        TRESULT SubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler);
        
        /// <summary>
        /// To Unsubscribe for control Callback messages.
        /// </summary>
        /// <param name="dlgCtrlCbHandler">callback function.</param>
        /// <returns>Returns S_OK if method is successfull.</returns>
        /// <version>6.0 </version>
        [ComVisible(false)]
        TRESULT UnsubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler);

        /// <summary>
        /// To Subscribe for SybenexController StatusCallback.
        /// </summary>
        /// <param name="dlgControllerStatusHldr">Controller Status Callback Handler.</param>
        /// <returns>Returns S_OK if method is successfull.</returns>
        /// <version>6.0 </version>
        [ComVisible(false)]
        TRESULT SubscribeForControllerStatusCallback(OnSybenexControllerStatusCallbackHandler dlgControllerStatusHldr);

        /// <summary>
        /// To Unsubscribe for Controller Status Callback.
        /// </summary>
        /// <param name="dlgControllerStatusHldr">Controller Status Callback Handler.</param>
        /// <returns>Returns S_OK if method is successfull.</returns>
        /// <version>6.0 </version>
        [ComVisible(false)]
        TRESULT UnSubscribeForControllerStatusCallback(OnSybenexControllerStatusCallbackHandler dlgControllerStatusHldr);

        #endregion

        #region Extended Control Methods

        /// <summary>
        /// The interface for switching a device.
        /// </summary>
        /// <param name="ctrlDestination">Destination.</param>
        /// <param name="lDestinationNum">Destination Number.</param>
        /// <param name="ctrlSource">Source.</param>
        /// <param name="lSourceNum">Source Number.</param>
        /// <returns>S_OK if switching is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Switch(SYBENEX_CONTROL ctrlDestination, long lDestinationNum, SYBENEX_CONTROL ctrlSource, long lSourceNum);

        /// <summary>
        /// The interface for selecting a device.
        /// </summary>
        /// <param name="ctrlDevice">Device.</param>
        /// <param name="lDeviceNum">Device Number.</param>
        /// <returns>S_OK if the selecting the device is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Select(SYBENEX_CONTROL ctrlDevice, long lDeviceNum);
        
        /// <summary>  
        /// The interface for panning a camera. 
        /// </summary> 
        /// <param name="lSourceNum">Source number.</param> 
        /// <param name="panDirection">Direction to pan.</param> 
        /// <param name="lSpeed">speed of pan motion.</param> 
        /// <returns>S_OK if pan is successful, otherwise S_FAIL.</returns> 
        /// <version>6.0 </version>
        TRESULT Pan(long lSourceNum, SYBENEX_CONTROL_DIRECTION panDirection, long lSpeed);

        /// <summary> 
        /// The interface for tilting a camera. 
        /// </summary> 
        ///<param name="lSourceNum">Source number.</param> 
        ///<param name="tiltDirection">Direction to tilt.</param> 
        ///<param name="lSpeed">speed of tilt motion.</param> 
        /// <returns>S_OK if tilt is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Tilt(long lSourceNum, SYBENEX_CONTROL_DIRECTION tiltDirection, long lSpeed);

        /// <summary> 
        /// The interface for zooming a camera. 
        /// </summary> 
        /// <param name="lSourceNum">Source number.</param> 
        /// <param name="ZoomDirection">Direction to zoom.</param> 
        /// <param name="lSpeed">speed of zoom.</param> 
        /// <returns>S_OK if zoom is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Zoom(long lSourceNum, SYBENEX_CONTROL_DIRECTION ZoomDirection, long lSpeed);

        /// <summary>
        /// The interface which stops the motion of pan or tilt/zoom.
        /// </summary> 
        /// <param name="lSourceNum">Source number.</param> 
        /// <returns>S_OK if PTZHalt is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT PTZHalt(long lSourceNum);
       
        /// <summary>
        /// The interface for controlling the iris of the camera.
        /// </summary>
        /// <param name="lSourceNum">Camera Number.</param>
        /// <param name="IrisDirection">Direction to move the iris.</param>
        /// <param name="lSpeed">Speed of the motion.</param>
        /// <returns>S_OK if iris is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Iris(long lSourceNum, SYBENEX_CONTROL_DIRECTION IrisDirection, long lSpeed);

        /// <summary>
        /// The interface for focusing the camera.
        /// </summary>
        /// <param name="lSourceNum">Camera Number.</param>
        /// <param name="FocusDirection">Direction to move the focus.</param>
        /// <param name="lSpeed">Speed of the motion.</param>
        /// <returns>S_OK if focus is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Focus(long lSourceNum, SYBENEX_CONTROL_DIRECTION FocusDirection, long lSpeed);        

        /// <summary>
        /// The interface for triggering flashback event or playback event depending upon the implemntation.
        /// </summary>
        /// <param name="lSourceNum">Source Number.</param>
        /// <param name="FlashDirection">Direction for triggering the playback.</param>
        /// <param name="lSpeed">Speed of the playback.</param>
        /// <returns>S_OK if flashback is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Flashback(long lSourceNum, SYBENEX_CONTROL_DIRECTION FlashDirection, long lSpeed);

        /// <summary>
        /// Triggers the wipe.
        /// </summary>
        /// <param name="lSourceNum">Source number.</param>
        /// <returns>S_OK if wipe is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Wipe(long lSourceNum);
        
        /// <summary>
        /// Triggers the wash.
        /// </summary>
        /// <param name="lSourceNum">Source number.</param>
        /// <returns>S_OK if wash is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Wash(long lSourceNum);

        /// <summary>
        /// The interface for performing the sequences.
        /// </summary>
        /// <param name="lSequenceNum">Sequence number.</param>
        /// <param name="seqOperation">Action to perform on the sequence.</param>
        /// <returns>S_OK if sequencing is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Sequence(long lSequenceNum, SYBENEX_CONTROL_SEQUENCE seqOperation);

        /// <summary>
        /// The interface for performing the sequences with destination name/ID
        /// </summary>
        /// <param name="lSequenceNum">Sequence number.</param>
        /// <param name="seqOperation">Action to perform on the sequence.</param>
        /// <param name="ctrlDestination">The destination for the sequencing.</param>
        /// <param name="lDestinationNum">The destination ID for the sequencing.</param>
        /// <returns>S_OK if sequencing is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Sequence2 (SYBENEX_CONTROL ctrlDestination, long lDestinationNum, long lSequenceNum, SYBENEX_CONTROL_SEQUENCE seqOperation);

        /// <summary>
        /// The interface for handling the sources.
        /// </summary>
        /// <param name="lSourceNum">Source number.</param>
        /// <param name="srcOperations">Action to perform on the sources.</param>
        /// <returns>S_OK if executing the source operation is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Source(long lSourceNum, SYBENEX_CONTROL_SOURCE srcOperations);

        /// <summary>
        /// The interface for performing recorder operations.
        /// </summary>
        /// <param name="lRecoderNum">Recorder number.</param>
        /// <param name="recOperations">Action to perform on the recorders.</param>
        /// <returns>S_OK if executing the recorder operation is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Recorder(long lRecoderNum, SYBENEX_CONTROL_RECORDER recOperations);

        /// <summary>
        /// The interface for performing macros.
        /// </summary>
        /// <param name="lMacroNum">Macro number.</param>
        /// <param name="macroCmd">Action to perform on the macro.</param>
        /// <returns>S_OK if executing the macro operation is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT Macro(long lMacroNum, SYBENEX_CONTROL_MACRO macroCmd);

        /// <summary>
        /// The interface for executing commands.
        /// </summary>
        /// <param name="strCommand">Command to execute.</param>
        /// <returns>S_OK if executing the command is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT ExecuteCommand(string strCommand);
        
        /// <summary>
        /// The interface for sending raw command request to device(for both web based and device based)
        /// </summary>
        /// <param name="lDeviceID">device ID.</param>
        /// <param name="strCommand">Raw command.</param>
        /// <returns>S_OK if executing raw command is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT SendRawCommand(long lDeviceID, string strCommand);

        /// <summary>
        /// The interface for setting preset.
        /// </summary>
        /// <param name="lDeviceID">DisplayGrid/Camera Number.</param>		
        /// <param name="lPresetNumber">Preset number to be set for the specified source.</param>
        /// <returns>S_OK if set preset to the specified source is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT SetPreset(long lDeviceID, long lPresetNumber);

        /// <summary>
        /// The interface for goto preset.
        /// </summary>
        /// <param name="lDeviceID">DisplayGrid/Camera Number.</param>		
        /// <param name="lPresetNumber">Preset number to be moved to.</param>
        /// <returns>S_OK if moving to the specified preset is successful, otherwise S_FAIL.</returns>
        /// <version>6.0 </version>
        TRESULT MoveToPreset(long lDeviceID, long lPresetNumber);

        /// <summary>
        /// To Execute Generic Operation
        /// </summary>
        /// <param name="iOperationID">Generic Operationd ID</param>
        /// <param name="arrayParameters">List of parameters for the generic operation, i.e Array of Operation adapter parameters </param>
        /// <returns> If the method succeeded S_OK and TRESULT otherwise </returns>
        /// <version>6.0 </version>
        TRESULT ExecuteOperation(int iOperationID, OperationParameter[] arrayParameters);

        /// <summary>
        /// To raise External Event
        /// </summary>
        /// <param name="objSybenexRaiseEvent">External Event Data</param>
        /// <returns> If the method succeeded S_OK and TRESULT otherwise </returns>
        /// <version>6.0 </version>
        TRESULT RaiseEvent(SybenexRaiseEvent objSybenexRaiseEvent);

        /// <summary>
        /// To Execute the presetMacro Line
        /// </summary>
        /// <param name="iMacroLineNo">Macro Line Number</param>
        /// <returns>  S_OK if the macro line is executed successfully, otherwise S_FAIL. </returns>
        TRESULT ExecuteMacroLine(int iMacroLineNo);
        #endregion
    }

}
