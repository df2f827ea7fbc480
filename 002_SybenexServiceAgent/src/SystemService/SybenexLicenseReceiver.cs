/*
 * Requests license data from a server object on behalf of one client and relays the replies to
 * subscribers. Initialize obtains a ManageServer shared through the runtime data collection,
 * subscribes ReceiveData for the license-manager session and sends an installed-license request.
 * Every request method returns only a request ID from ExecuteCommand; results come back later
 * through ReceiveData, which first refreshes the cached license features and info and then calls
 * subscribers inline or one asynchronous call per handler, as the IServiceCallBack type selects.
 * CleanUp unsubscribes and releases the server, logger and cached objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Utilities;
using Sybenex.Common;

namespace Sybenex.ServiceAgent.SystemService
{
    /// <summary>
    /// The fixed Guid gives COM clients a stable class identity, and ComSourceInterfaces declares
    /// ISybenexLogCallback as the interface through which COM clients receive this class's events.
    /// </summary>
    [Guid("F3EC8D9A-1152-4408-9E65-5B68F3E53BFC")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ISybenexLogCallback))]
    public class SybenexLicenseReceiver : ISybenexLicenseReceiver, IServiceCallBack
    {
        #region MEMBERS

        /// <summary>
        /// Passed to the logger's Initialize so its entries carry this class name.
        /// </summary>
        private const String m_strClassName = "SybenexLicenseReceiver";
        private const String m_strColon = ":";
        /// <summary>
        /// Created on the first Initialize and kept across later calls; CleanUp releases it, after
        /// which Log writes to Trace instead.
        /// </summary>
        private ISybenexLogger m_objSybenexLogger = null;
        private OnSybenexLicenseCallbackHandler m_OnCallback = null;
        /// <summary>
        /// Null before Initialize and after CleanUp; a request method called then throws a
        /// NullReferenceException at ExecuteCommand, which its catch turns into E_COM_EXCEPTION.
        /// </summary>
        private ISybenexExecuteServer m_objManageServer = null;
        private string m_strClientID;
        private string m_strClientName;
        private string m_strSchemaPath;
        /// <summary>
        /// Set to false once a subscription succeeds and to true when CleanUp finishes without an
        /// exception.
        /// </summary>
        private bool m_boolIsCleanupCalled = false;
        /// <summary>
        /// Filled by ModifyCache from the last successful set-site-key or installed-license reply,
        /// exposed through LicenseFeature and LicenseInfo, and released by CleanUp.
        /// </summary>
        private ILicenseFeature m_ILicenseFeatures = null;
        private ILicenseInfo m_ILicenseInfo = null;
        private IEnumRuntimeData mRuntimeDataCollection;
        /// <summary>
        /// Selects how ReceiveData calls subscribers; it starts synchronous and changes only
        /// through IServiceCallBack.ServiceType.
        /// </summary>
        private SERVICE_CALLBACK_TYPE m_ServiceCallBack = SERVICE_CALLBACK_TYPE.SERVICE_CALLBACK_TYPE_SYNC;
        /// <summary>
        /// Matches InvokeDelegate, so BeginInvoke can run each subscriber call apart from the
        /// thread that delivered the reply.
        /// </summary>
        private delegate void AsyncFire(Delegate del, Object[] args);
        #endregion

        #region ISybenexLicenseReceiver Members

        /// <summary>
        /// Both accessors update m_OnCallback without a lock, using a compare-and-swap retry loop.
        /// </summary>
        public event OnSybenexLicenseCallbackHandler OnSybenexLicenseCallback
        {
            add
            {
                OnSybenexLicenseCallbackHandler priorHandler = this.m_OnCallback;
                OnSybenexLicenseCallbackHandler newHandler;
                do
                {
                    newHandler =priorHandler;
                    OnSybenexLicenseCallbackHandler newP = (OnSybenexLicenseCallbackHandler) System.Delegate.Combine(newHandler, value);
                    // CompareExchange stores the new list only if the field still holds the list
                    // that was read, and returns what the field held. If thread A reads list L
                    // while thread B installs L plus B's handler, A's exchange fails and returns
                    // the newer list, and A loops to combine its handler with that list, so
                    // neither addition is lost.
                    priorHandler =  System.Threading.Interlocked.CompareExchange<OnSybenexLicenseCallbackHandler>(ref this.m_OnCallback, newP, newHandler);
                } while (!ReferenceEquals(priorHandler, newHandler));
            }
            remove
            {
                 OnSybenexLicenseCallbackHandler priorHandler = this.m_OnCallback;
                 OnSybenexLicenseCallbackHandler newHandler;
                do
                {
                    newHandler =priorHandler;
                    // Delegate.Remove returns the list unchanged when the handler is absent, drops
                    // its last occurrence otherwise, and yields null when the last handler goes,
                    // which ReceiveData reads as no subscribers.
                    OnSybenexLicenseCallbackHandler newP = (OnSybenexLicenseCallbackHandler) System.Delegate.Remove(newHandler, value);
                    priorHandler =  System.Threading.Interlocked.CompareExchange<OnSybenexLicenseCallbackHandler>(ref this.m_OnCallback, newP, newHandler);
                } while (!ReferenceEquals(priorHandler, newHandler));
            }
        }

        /// <summary>
        /// ClientID
        /// </summary>
        public string ClientID
        {
            get { return m_strClientID; }
            // Every RequestData and both SubscribeCB and UnsubscribeCB use this value, so changing
            // it between Initialize and CleanUp makes CleanUp unsubscribe a different ID from the
            // one subscribed.
            set { m_strClientID = value; }
        }

        /// <summary>
        /// The logger is set up before the first Log call, and the client fields are stored before
        /// SubScribeForCallBack, which reads ClientID for the subscription and the first request.
        /// Any exception, such as one from a null collection, is logged and returned as E_FAIL;
        /// otherwise the result of the subscription and license request is returned.
        /// </summary>
        public TRESULT Initialize(ref IEnumRuntimeData eRuntimeDataCollection, string strClientID, string strClientName, string strSchemaPath)
        {
            TRESULT tResult = TRESULT.S_OK;
            try
            {
                // A repeated Initialize reuses the existing logger rather than creating a second
                // one.
                if (m_objSybenexLogger == null)
                {
                    m_objSybenexLogger = new SybenexLogger();
                    m_objSybenexLogger.Initialize(m_strClassName);    
                }

                Log("Initialize", SYBENEX_LOG_TYPE.LOG_WARN, "ENTER");

                mRuntimeDataCollection = eRuntimeDataCollection;
                IRuntimeData RunTimeDataObj = null;

                // S_FALSE means no ManageServer is stored yet; a new one is added under its own
                // DataType and read back, so this receiver and later ones use the instance held by
                // the collection.
                if (mRuntimeDataCollection.GetData((typeof(ManageServer).FullName), ref RunTimeDataObj) == TRESULT.S_FALSE)
                {
                    m_objManageServer = new ManageServer();
                    mRuntimeDataCollection.AddData(((IRuntimeData)m_objManageServer).DataType, (IRuntimeData)m_objManageServer);

                    mRuntimeDataCollection.GetData(((IRuntimeData)m_objManageServer).DataType, ref RunTimeDataObj);
                    
                }
                // If no object came back, for instance when the lookup returned a code other than
                // S_FALSE, a private ManageServer not shared through the collection is used; a
                // stored object of another type fails the cast and Initialize returns E_FAIL.
                if (RunTimeDataObj == null)
                    m_objManageServer = new ManageServer();
                else
                    m_objManageServer = (ManageServer)RunTimeDataObj;                

                m_strClientID = strClientID;
                m_strClientName = strClientName;
                m_strSchemaPath = strSchemaPath;

                // S_OK here means both the subscription and the first license request succeeded.
                tResult = SubScribeForCallBack();

                return tResult;
            }
            catch (System.Exception ex)
            {
                Log("Initialize", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_FAIL;
            }
        }

        /// <summary>
        /// Subscribes ReceiveData for license-manager replies, then asks for the installed license
        /// so that the reply fills the cache. A failed subscription returns its code without
        /// sending the request; an exception returns E_COM_EXCEPTION.
        /// </summary>
        private TRESULT SubScribeForCallBack()
        {
            TRESULT tResult = TRESULT.S_OK;
            try
            {
                tResult = m_objManageServer.SubscribeCB(m_strClientID, SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER,
                                                        new OnSybenexCBHandler(ReceiveData));

                //Subscribe failed
                if (tResult != TRESULT.S_OK)
                {
                    Log("SubScribeForCallBack", SYBENEX_LOG_TYPE.LOG_DEBUG, "Subscription to SybenexServer callback failed. tResult=" +
                                                     tResult.ToString());
                    return tResult;
                }

                //Subscribed successfully
                m_boolIsCleanupCalled = false;

                long lRequestID = -1;

                // The request ID is not kept; ModifyCache recognises the reply by its operation
                // name, not by ID.
                tResult = RequestLicense(out lRequestID);                

                if (tResult != TRESULT.S_OK)
                {
                    Log("SubScribeForCallBack", SYBENEX_LOG_TYPE.LOG_DEBUG, "Request Licese SybenexServer callback failed. tResult=" +
                                                    tResult.ToString());
                    return tResult;
                }

                return tResult;
            }
            catch (System.Exception ex)
            {
                Log("SubScribeForCallBack", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
        }

        /// <summary>
        /// Each resource is released only when present, so a second call finds them null and skips
        /// them. An unsubscribe failure is logged without stopping the rest, and its code is what
        /// gets returned. An exception part-way leaves the later fields set and the flag unchanged,
        /// and returns E_COM_EXCEPTION.
        /// </summary>
        public TRESULT CleanUp()
        {
            TRESULT tResult = TRESULT.S_OK;
            try
            {
                if (m_objManageServer != null)
                {
                    tResult = m_objManageServer.UnsubscribeCB(m_strClientID, SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER);
                    if (tResult != TRESULT.S_OK)
                    {
                        Log("CleanUp", SYBENEX_LOG_TYPE.LOG_DEBUG, "Unsubscribe from SybenexServer callback failed. Result=" + tResult.ToString());   
                    }
                    // Dropped even when the unsubscribe failed, so later request methods return
                    // E_COM_EXCEPTION until Initialize runs again.
                    m_objManageServer = null;
                }

                // Released before the license objects, so any logging after this point, including
                // the catch below, goes to Trace.
                if (m_objSybenexLogger != null)
                {
                    m_objSybenexLogger.Cleanup();
                    m_objSybenexLogger = null;
                }

                if (m_ILicenseFeatures != null)
                {
                    m_ILicenseFeatures.CleanUp();
                    m_ILicenseFeatures = null;
                }

                if (m_ILicenseInfo != null)
                {
                    m_ILicenseInfo.CleanUp();
                    m_ILicenseInfo = null;
                }

                m_boolIsCleanupCalled = true;

                return tResult;
            }
            catch (System.Exception ex)
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);                
                tResult = TRESULT.E_COM_EXCEPTION;
            }
            // Reached only through the catch.
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to get language strings
        /// </summary>
        /// <param name="cultureCode"></param>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.GetLanguageStrings(string cultureCode, out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            // Stays -1 when ExecuteCommand is never called, as when m_objManageServer is null.
            lRequestID = -1;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_GET_LANGUAGE_STRINGS;
                // The culture code is passed unchanged in Data; this call returns only the request
                // ID, and the reply comes later through ReceiveData.
                requestData.Data = cultureCode;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("GetLanguageStrings", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result = " + tResult.ToString());
                    return tResult;
                }                
            }
            catch (System.Exception ex)
            {
                Log("GetLanguageStrings", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to sybenex server to set Site Key
        /// </summary>
        /// <param name="siteKey"></param>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.SetSiteKey(string siteKey, out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            lRequestID = -1;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_SET_SITE_KEY;
                // An S_OK reply to this operation carries license details that ModifyCache stores,
                // replacing the cached features and info.
                requestData.Data = siteKey;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("SetSiteKey", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result = " + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("SetSiteKey", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to get license details
        /// </summary>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.RequestLicense(out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            lRequestID = -1;
            try
            {
                // The private method already logs a failure, so a failed request is logged twice,
                // once under each function name.
                tResult = RequestLicense(out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("ISybenexLicenseReceiver.RequestLicense", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result= " + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("ISybenexLicenseReceiver.RequestLicense", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to get Server Info File (SiteCode)
        /// </summary>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.RequestServerInfoFile(out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            lRequestID = -1;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                // This operation sends no Data, unlike the language-string and site-key requests.
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_GET_SERVER_INFO;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("ISybenexLicenseReceiver.RequestServerInfoFile", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result =" + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("ISybenexLicenseReceiver.RequestServerInfoFile", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to terminate license and get terminated file
        /// </summary>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.RequestTerminateLicenseAndGetTerminatedFile(out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            lRequestID = -1;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                // Nothing cached is cleared here; the cache changes only when ModifyCache sees a
                // set-site-key or installed-license reply.
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_TERMINATE_LICENSE;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("ISybenexLicenseReceiver.TerminateLicenseAndGetTerminatedFile", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result =" + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("ISybenexLicenseReceiver.TerminateLicenseAndGetTerminatedFile", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to get license detaitson's
        /// </summary>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        private TRESULT RequestLicense(out long lRequestID)
        {
            TRESULT tResult = TRESULT.S_OK;
            lRequestID = -1;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                // Successful replies to this operation are, with set-site-key replies, the only
                // ones ModifyCache deserializes into the cache.
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_INSTALLED_LICENSE;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("RequestLicense", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. Result =" + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("RequestLicense", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }

        /// <summary>
        /// Sends a request to SybenexServer to get Site Code
        /// </summary>
        /// <param name="lRequestID"></param>
        /// <returns></returns>
        TRESULT ISybenexLicenseReceiver.RequestSiteCode(out long lRequestID)
        {
            lRequestID = -1;
            TRESULT tResult = TRESULT.S_OK;
            try
            {
                RequestData requestData = new RequestData();
                requestData.ClientID = ClientID;
                requestData.ServiceID = SESSION_TYPE.SESSION_TYPE_LICENSE_MANAGER;
                requestData.OperationName = FUNCTION_TYPE.FUNCTION_TYPE_GET_SITE_CODE;

                tResult = m_objManageServer.ExecuteCommand(requestData, out lRequestID);

                if (tResult != TRESULT.S_OK)
                {
                    Log("ISybenexLicenseReceiver.RequestSiteCode", SYBENEX_LOG_TYPE.LOG_DEBUG, "Execute command to server is failed. TResult =" + tResult.ToString());
                    return tResult;
                }
            }
            catch (System.Exception ex)
            {
                Log("ISybenexLicenseReceiver.RequestSiteCode", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
            return tResult;
        }


        /// <summary>
        /// Hidden from COM; managed callers add a handler through the lock-free event accessor.
        /// Adding the same handler twice makes ReceiveData call it twice.
        /// </summary>
        [ComVisible(false)]
        public TRESULT SubscribeCallback( Sybenex.Runtime.Types.OnSybenexLicenseCallbackHandler dlgCbHandler)
        {
            try
            {
                OnSybenexLicenseCallback += dlgCbHandler;
                return TRESULT.S_OK;
            }
            catch (Exception e)
            {
                Log("SubscribeCallback", SYBENEX_LOG_TYPE.LOG_ERROR, e.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
        }
        /// <summary>
        /// Removes one occurrence of the handler; an absent handler leaves the list unchanged and
        /// still returns S_OK.
        /// </summary>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(Sybenex.Runtime.Types.OnSybenexLicenseCallbackHandler dlgCbHandler)
        {
            try
            {
                OnSybenexLicenseCallback -= dlgCbHandler;
                return TRESULT.S_OK;
            }
            catch (Exception e)
            {
                Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.LOG_ERROR, e.Message);
                return TRESULT.E_COM_EXCEPTION;
            }
        }
        #endregion

        #region Receive Data

        /// <summary>
        /// The cache is updated before any subscriber runs, so a handler reading LicenseFeature or
        /// LicenseInfo sees the values from this reply. In synchronous mode the handlers run in
        /// list order on the calling thread, and an exception from one skips the rest and is
        /// logged; in asynchronous mode each handler gets its own BeginInvoke call.
        /// </summary>
        public void ReceiveData(object obj, ResponseData objResponseData) // for CBHandler
        {
            try
            {
                ModifyCache(objResponseData);
                if (m_OnCallback != null)
                {
                    // Any ServiceType other than SYNC takes the asynchronous branch.
                    if (m_ServiceCallBack == SERVICE_CALLBACK_TYPE.SERVICE_CALLBACK_TYPE_SYNC)
                    {
                        Log("ReceiveData", SYBENEX_LOG_TYPE.LOG_WARN, "Callback executing in Sync call");
                        m_OnCallback(this, objResponseData);                      
                    }
                    else
                    {
                        Log("ReceiveData", SYBENEX_LOG_TYPE.LOG_WARN, "Callback executing in Async call");
                        //Get the invocation list
                        Delegate[] delegateArray = m_OnCallback.GetInvocationList();
                        // Walking the invocation list gives each handler its own asynchronous
                        // call, so a slow or failing handler does not hold up the others.
                        AsyncFire asyncDelegate;
                        object[] delegateArgs = { this, objResponseData };
                        //Iterate through the invocation list and invoke OnSybenexLicenseCallbackHandler delegates as asynchronous calls
                        foreach (Delegate del in delegateArray)
                        {
                            asyncDelegate = new AsyncFire(InvokeDelegate);
                            // No completion callback or state is passed; InvokeDelegate deals with
                            // the outcome of each call itself.
                            asyncDelegate.BeginInvoke(del, delegateArgs, null, null);
                        }
                    }
                }              
            }
            catch (Exception ex)
            {
                Log("ReceiveData", SYBENEX_LOG_TYPE.LOG_ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Calls one subscriber by reflection with the sender and the reply; DynamicInvoke wraps a
        /// handler's exception in TargetInvocationException, and every exception is dropped here
        /// without logging.
        /// </summary>
        private void InvokeDelegate(Delegate del, object[] args)
        {
            try
            {
                del.DynamicInvoke(args);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Modify all cache's in ServiceAgent
        /// </summary>
        /// <param name="responseData"></param>
        private void ModifyCache(ResponseData responseData)
        {
            try
            {
                if (responseData != null)
                {
                    // Only successful set-site-key and installed-license replies touch the cache;
                    // a failed reply or any other operation leaves the cached objects as they
                    // were.
                    if ((responseData.Result == TRESULT.S_OK && responseData.OperationName == FUNCTION_TYPE.FUNCTION_TYPE_SET_SITE_KEY) ||
                        (responseData.Result == TRESULT.S_OK && responseData.OperationName == FUNCTION_TYPE.FUNCTION_TYPE_INSTALLED_LICENSE))
                    {
                        // Data holds XML for SybenexLicenseDetails; if deserialization throws, the
                        // catch logs it and the previous cache stays.
                        SybenexLicenseDetails objLicenseDetails = (SybenexLicenseDetails)SybenexXmlSerializeHelper.DeserializeXmlString(responseData.Data, typeof(SybenexLicenseDetails));
                        if (objLicenseDetails != null)
                        {
                            m_ILicenseFeatures = objLicenseDetails.LicenseFeatures;
                            m_ILicenseInfo = objLicenseDetails.LicenseInfo;
                        }
                        else
                        {
                            // A reply that deserializes to null clears both cached objects, so
                            // LicenseFeature and LicenseInfo then return null.
                            m_ILicenseFeatures = null;
                            m_ILicenseInfo = null;
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                Log("ModifyCache", SYBENEX_LOG_TYPE.LOG_ERROR, "Thread creation/start failed :: " + ex.Message);
            }

        }

        /// <summary>
        /// Null until a successful license reply has been cached, and again after CleanUp or a
        /// reply that deserialized to null.
        /// </summary>
        public ILicenseFeature LicenseFeature 
        {
            get { return m_ILicenseFeatures; }      
        }

        public ILicenseInfo LicenseInfo
        {
            get { return m_ILicenseInfo; }
        }
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Logging never throws to the caller: with no logger the message goes to Trace, and if the
        /// logger itself throws, a second Trace line with a different layout is written.
        /// </summary>
        private void Log(string strFunctionName, SYBENEX_LOG_TYPE sybenexLogType, string LogMessage)
        {
            try
            {
                if (m_objSybenexLogger != null)
                {
                    m_objSybenexLogger.Log(strFunctionName, sybenexLogType, LogMessage);
                }
                else
                {
                    Trace.WriteLine("SybenexLicenseReceiver : " + strFunctionName + " : " + sybenexLogType.ToString() + LogMessage);
                }
            }
            catch (System.Exception)
            {
                Trace.WriteLine(strFunctionName + ". sybenexLogType = " + sybenexLogType.ToString() + ". LogMessage " + LogMessage);
            }
        }
        #endregion

        #region IServiceCallBack Members

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IServiceCallBack reference;
        /// the value chooses the dispatch branch in ReceiveData for replies that arrive after it is
        /// set.
        /// </summary>
        SERVICE_CALLBACK_TYPE IServiceCallBack.ServiceType
        {
            get
            {
                return m_ServiceCallBack;
            }
            set
            {
                m_ServiceCallBack = value;
            }
        }
        #endregion
    }
}
