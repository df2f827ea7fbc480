// Part of the stand-in for the product server (see Program.cs): operator messages and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// Stores operator messages and delivers each to the other clients that subscribed;
    /// keeps log records, delivering each to the clients whose log filter takes it; lists the
    /// connected users and forwards log level settings to their client.
    /// </summary>
    public class MessageService
    {
        private readonly ServerService m_server;
        private readonly List<OperatorMessage> m_messages = new List<OperatorMessage>();
        private readonly HashSet<string> m_messageSubscribers = new HashSet<string>();
        private readonly List<XElement> m_logRecords = new List<XElement>();

        public MessageService(ServerService server)
        {
            m_server = server;
            server.AddService(SESSION_TYPE.MESSAGE, HandleMessage);
            server.AddService(SESSION_TYPE.LOG, HandleLog);
        }

        private ResponseData HandleMessage(ServerClient client, RequestData request)
        {
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.FUNCTION_TYPE_SUBSCRIBELOGMESSAGES:
                    lock (m_messageSubscribers) m_messageSubscribers.Add(client.ClientId);
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.FUNCTION_TYPE_UNSUBSCRIBELOGMESSAGES:
                    lock (m_messageSubscribers) m_messageSubscribers.Remove(client.ClientId);
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.FUNCTION_TYPE_SENDOPERATORMESSAGE:
                    XElement payload = ServerData.Payload(request);
                    OperatorMessage message = new OperatorMessage();
                    message.From = ServerData.Value(payload, "From") ?? client.UserName;
                    message.To = ServerData.Value(payload, "To");
                    message.Subject = ServerData.Value(payload, "Subject");
                    message.Text = ServerData.Value(payload, "Text");
                    message.Priority = int.Parse(ServerData.Value(payload, "Priority") ?? "0");
                    lock (m_messages) m_messages.Add(message);
                    string strMessage = null;
                    SybenexXmlSerializeHelper.SerializeToXmlString(message, ref strMessage);
                    foreach (ServerClient other in m_server.Clients.Where(c => c.ClientId != client.ClientId))
                    {
                        bool bSubscribed;
                        lock (m_messageSubscribers) bSubscribed = m_messageSubscribers.Contains(other.ClientId);
                        if (bSubscribed)
                        {
                            m_server.Push(other, Push(other, client, request.ServiceID, request.OperationName, strMessage));
                        }
                    }
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.FUNCTION_TYPE_FETCHLOGMESSAGES:
                    // The query names the table and carries the conditions, one element each.
                    string[] query = ServerData.Arguments(request);
                    XElement conditions = XElement.Parse(query[1]);
                    OperatorMessage[] found;
                    lock (m_messages)
                    {
                        found = m_messages.Where(m => conditions.Elements().All(c => FieldOf(m, c.Name.LocalName) == c.Value)).ToArray();
                    }
                    string strFound = null;
                    SybenexXmlSerializeHelper.SerializeToXmlString(found, ref strFound);
                    return ServerService.Reply(request, TRESULT.TR_OK, strFound);
            }
            return null;
        }

        private static string FieldOf(OperatorMessage message, string strField)
        {
            switch (strField)
            {
                case "From": return message.From;
                case "To": return message.To;
                case "Subject": return message.Subject;
                case "Text": return message.Text;
                case "Priority": return message.Priority.ToString();
            }
            return null;
        }

        private ResponseData HandleLog(ServerClient client, RequestData request)
        {
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.GetConnectedUsers:
                    UserId[] users = m_server.Clients.Select(c => new UserId { ClientId = c.ClientId, UserName = c.UserName, WorkstationName = c.WorkstationName }).ToArray();
                    string strUsers = null;
                    SybenexXmlSerializeHelper.SerializeToXmlString(users, ref strUsers);
                    return ServerService.Reply(request, TRESULT.TR_OK, strUsers);
                case FUNCTION_TYPE.SetClientsLogLevel:
                    SetLogLevel level = (SetLogLevel)SybenexXmlSerializeHelper.DeserializeXmlString(request.Data, typeof(SetLogLevel));
                    ServerClient target = level == null ? null : m_server.Clients.FirstOrDefault(c => c.ClientId == level.strClientId);
                    if (target == null)
                    {
                        return ServerService.Reply(request, TRESULT.SYBENEX_ERROR_INVALIDARGS, null);
                    }
                    m_server.Push(target, Push(target, client, SESSION_TYPE.LOG, FUNCTION_TYPE.LOG_LEVEL_SETTING, request.Data));
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.SendLogData:
                case FUNCTION_TYPE.SendAuditLogData:
                    XElement record = XElement.Parse(request.Data);
                    lock (m_logRecords) m_logRecords.Add(record);
                    foreach (ServerClient other in m_server.Clients)
                    {
                        string strFilter;
                        if (other.Filters.TryGetValue(SESSION_TYPE.LOG, out strFilter) && Matches(record, strFilter))
                        {
                            m_server.Push(other, Push(other, client, SESSION_TYPE.LOG, request.OperationName, request.Data));
                        }
                    }
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.GetLogData:
                    XElement[] found;
                    lock (m_logRecords)
                    {
                        found = m_logRecords.Where(r => Matches(r, request.Data)).ToArray();
                    }
                    return ServerService.Reply(request, TRESULT.TR_OK, new XElement("LogRecords", found).ToString());
            }
            return null;
        }

        private static bool Matches(XElement record, string strFilter)
        {
            return ServerData.Matches(record, strFilter);
        }

        private static ResponseData Push(ServerClient target, ServerClient source, SESSION_TYPE service, FUNCTION_TYPE operation, string strData)
        {
            ResponseData push = new ResponseData();
            push.ClientId = target.ClientId;
            push.SourceClientID = source.ClientId;
            push.ServiceType = service;
            push.OperationName = operation;
            push.Result = TRESULT.TR_OK;
            push.Data = strData;
            return push;
        }
    }
}
