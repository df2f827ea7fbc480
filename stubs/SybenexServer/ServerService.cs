// Part of the stand-in for the product server (see Program.cs): the session service.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using Sybenex.FoundationServiceAgent.SybenexServices;
using Sybenex.Runtime.Types;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// A logged-on client.
    /// </summary>
    public class ServerClient
    {
        public string ClientId;
        public string UserName;
        public string WorkstationName;
        public IServerServiceCallback Callback;
        /// <summary>The filter XML the client subscribed with, per service.</summary>
        public readonly ConcurrentDictionary<SESSION_TYPE, string> Filters = new ConcurrentDictionary<SESSION_TYPE, string>();
    }

    /// <summary>
    /// Does the operations of one service: the reply to a request, or null for an operation
    /// the service does not know.
    /// </summary>
    public delegate ResponseData ServiceHandler(ServerClient client, RequestData request);

    /// <summary>
    /// The session service: logon against the data file, per-client filters, and requests
    /// answered through NotifyData from a worker thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class ServerService : IServerService
    {
        private readonly ServerData m_data;
        private readonly ConcurrentDictionary<string, ServerClient> m_clients = new ConcurrentDictionary<string, ServerClient>();
        private readonly Dictionary<SESSION_TYPE, ServiceHandler> m_services = new Dictionary<SESSION_TYPE, ServiceHandler>();
        private readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();

        public ServerService(ServerData data)
        {
            m_data = data;
            Thread worker = new Thread(() => { foreach (Action action in m_work.GetConsumingEnumerable()) action(); });
            worker.IsBackground = true;
            worker.Start();
        }

        public ServerData Data
        {
            get { return m_data; }
        }

        public ICollection<ServerClient> Clients
        {
            get { return m_clients.Values; }
        }

        public void AddService(SESSION_TYPE service, ServiceHandler handler)
        {
            m_services[service] = handler;
        }

        public CUserDetails Login(SessionData objSessionData)
        {
            XElement user = m_data.FindUser(objSessionData.UserName, objSessionData.Password);
            if (user == null)
            {
                CUserDetails refused = new CUserDetails();
                refused.Result = TRESULT.TR_E_INVALIDUSER;
                refused.strServerVersion = m_data.ServerVersion;
                return refused;
            }
            ServerClient client = new ServerClient();
            client.ClientId = Guid.NewGuid().ToString();
            client.UserName = objSessionData.UserName;
            client.WorkstationName = objSessionData.WorkstationName;
            client.Callback = OperationContext.Current.GetCallbackChannel<IServerServiceCallback>();
            m_clients[client.ClientId] = client;
            Console.WriteLine("Login " + client.UserName + " " + client.ClientId);

            CUserDetails details = m_data.ToUserDetails(user, client.ClientId);
            details.Result = objSessionData.ClientVersion == m_data.ServerVersion ? TRESULT.TR_OK : TRESULT.TR_S_CLIENT_VERSION_NOT_MATCHING;
            return details;
        }

        public TRESULT LogOff(string strClientId)
        {
            ServerClient client;
            Console.WriteLine("LogOff " + strClientId);
            return m_clients.TryRemove(strClientId ?? string.Empty, out client) ? TRESULT.TR_OK : TRESULT.TR_E_INVALIDUSER;
        }

        public bool IsAlive(string strClientId)
        {
            return strClientId != null && m_clients.ContainsKey(strClientId);
        }

        public TRESULT Subscribe(RequestData objRequestData)
        {
            ServerClient client = Find(objRequestData.ClientID);
            if (client == null)
            {
                return TRESULT.TR_E_INVALIDUSER;
            }
            client.Filters[objRequestData.ServiceID] = objRequestData.Data;
            return TRESULT.TR_OK;
        }

        public TRESULT Unsubscribe(RequestData objRequestData)
        {
            ServerClient client = Find(objRequestData.ClientID);
            if (client == null)
            {
                return TRESULT.TR_E_INVALIDUSER;
            }
            string filter;
            client.Filters.TryRemove(objRequestData.ServiceID, out filter);
            return TRESULT.TR_OK;
        }

        public void Request(RequestData objRequestData)
        {
            ServerClient client = Find(objRequestData.ClientID);
            if (client == null)
            {
                return;
            }
            m_work.Add(() =>
            {
                ResponseData response = null;
                try
                {
                    ServiceHandler handler;
                    if (m_services.TryGetValue(objRequestData.ServiceID, out handler))
                    {
                        response = handler(client, objRequestData);
                    }
                    if (response == null)
                    {
                        response = Reply(objRequestData, TRESULT.TR_E_FAIL, null);
                        response.ExceptionMessage = "Unknown operation " + objRequestData.ServiceID + "." + objRequestData.OperationName;
                    }
                }
                catch (Exception ex)
                {
                    response = Reply(objRequestData, TRESULT.FUNCTION_EXECUTION_FAILED, null);
                    response.ExceptionMessage = ex.Message;
                }
                Notify(client, response);
            });
        }

        /// <summary>
        /// A reply that echoes the request's ids.
        /// </summary>
        public static ResponseData Reply(RequestData request, TRESULT result, string strData)
        {
            ResponseData response = new ResponseData();
            response.ClientId = request.ClientID;
            response.SourceClientID = request.ClientID;
            response.ServiceType = request.ServiceID;
            response.OperationName = request.OperationName;
            response.RequestId = request.RequestID;
            response.InstanceId = request.InstanceID;
            response.Result = result;
            response.Data = strData;
            return response;
        }

        /// <summary>
        /// Sends a response or a push to a client, later, from the worker thread.
        /// </summary>
        public void Push(ServerClient client, ResponseData response)
        {
            m_work.Add(() => Notify(client, response));
        }

        private void Notify(ServerClient client, ResponseData response)
        {
            try
            {
                client.Callback.NotifyData(response);
            }
            catch (Exception ex)
            {
                Console.WriteLine("NotifyData to " + client.ClientId + " failed: " + ex.Message);
            }
        }

        private ServerClient Find(string strClientId)
        {
            ServerClient client;
            return strClientId != null && m_clients.TryGetValue(strClientId, out client) ? client : null;
        }
    }
}
