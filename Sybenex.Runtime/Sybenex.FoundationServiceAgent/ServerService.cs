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

        public CUserDetails Login(SessionData objSessionData)
        {
            return Channel.Login(objSessionData);
        }

        public TRESULT LogOff(string strClientId)
        {
            return Channel.LogOff(strClientId);
        }

        public bool IsAlive(string strClientId)
        {
            return Channel.IsAlive(strClientId);
        }

        public TRESULT Subscribe(RequestData objRequestData)
        {
            return Channel.Subscribe(objRequestData);
        }

        public TRESULT Unsubscribe(RequestData objRequestData)
        {
            return Channel.Unsubscribe(objRequestData);
        }

        public void Request(RequestData objRequestData)
        {
            Channel.Request(objRequestData);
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
