using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Sybenex.Runtime.Types;

namespace Sybenex.FoundationServiceAgent.SybenexServices
{
    /// <summary>
    /// The product server's session service, at net.tcp://host:port/SybenexServices.
    /// </summary>
    [ServiceContract(Namespace = "Sybenex.FoundationServiceAgent", SessionMode = SessionMode.Required, CallbackContract = typeof(IServerServiceCallback))]
    public interface IServerService
    {
        [OperationContract]
        CUserDetails Login(SessionData objSessionData);

        [OperationContract]
        TRESULT LogOff(string strClientId);

        [OperationContract]
        bool IsAlive(string strClientId);

        [OperationContract]
        TRESULT Subscribe(RequestData objRequestData);

        [OperationContract]
        TRESULT Unsubscribe(RequestData objRequestData);

        [OperationContract(IsOneWay = true)]
        void Request(RequestData objRequestData);
    }

    /// <summary>
    /// What the server calls on a logged-on client.
    /// </summary>
    [ServiceContract(Namespace = "Sybenex.FoundationServiceAgent")]
    public interface IServerServiceCallback
    {
        [OperationContract]
        bool IsClientAlive(string ClientID);

        [OperationContract(IsOneWay = true)]
        void NotifyData(ResponseData respData);
    }

    /// <summary>
    /// The duplex proxy of the session service.
    /// </summary>
    public class ServerServiceClient : DuplexClientBase<IServerService>, IServerService
    {
        public ServerServiceClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        private bool m_bDropped;

        /// <summary>
        /// Faulted once a call has failed on the transport or the channel is closed, so that its
        /// owner makes a new proxy.
        /// </summary>
        public new CommunicationState State
        {
            get
            {
                CommunicationState state = base.State;
                return m_bDropped || state == CommunicationState.Closed ? CommunicationState.Faulted : state;
            }
        }

        /// <summary>
        /// A call that fails on the transport leaves the proxy faulted, so that its owner sees
        /// the link is gone and makes a new one; the failure still reaches the caller. A call
        /// whose thread is aborted leaves the link as it is.
        /// </summary>
        private void Drop(Exception ex)
        {
            if (!(ex is FaultException) && !(ex is System.Threading.ThreadAbortException))
            {
                m_bDropped = true;
                Abort();
            }
        }

        public CUserDetails Login(SessionData objSessionData)
        {
            try
            {
                return Channel.Login(objSessionData);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }

        public TRESULT LogOff(string strClientId)
        {
            try
            {
                return Channel.LogOff(strClientId);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }

        public bool IsAlive(string strClientId)
        {
            try
            {
                return Channel.IsAlive(strClientId);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }

        public TRESULT Subscribe(RequestData objRequestData)
        {
            try
            {
                return Channel.Subscribe(objRequestData);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }

        public TRESULT Unsubscribe(RequestData objRequestData)
        {
            try
            {
                return Channel.Unsubscribe(objRequestData);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }

        public void Request(RequestData objRequestData)
        {
            try
            {
                Channel.Request(objRequestData);
            }
            catch (Exception ex)
            {
                Drop(ex);
                throw;
            }
        }
    }
}

namespace Sybenex.FoundationServiceAgent
{
    /// <summary>
    /// The address of the server's configuration service, at
    /// net.tcp://host:port/ConfigurationService. The agent only constructs it.
    /// </summary>
    public class ConfigurationServiceAgent
    {
        private readonly Binding m_binding;
        private readonly EndpointAddress m_endpoint;

        public ConfigurationServiceAgent(Binding binding, EndpointAddress endpoint)
        {
            m_binding = binding;
            m_endpoint = endpoint;
        }
    }
}
