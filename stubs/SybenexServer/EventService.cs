// Part of the stand-in for the product server (see Program.cs): the event manager and licences.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Sybenex.Common.Types;
using Sybenex.Licensing.BraneRix;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// Keeps the event history, the live alarms (events at or above the alarm threshold, until
    /// acknowledged) and the threshold; delivers each raised event to the clients whose filter
    /// takes it and each alarm to the clients that subscribed to live alarms.
    /// </summary>
    public class EventService
    {
        private readonly ServerService m_server;
        private readonly DataTable m_history = new DataTable("EventHistory");
        private readonly HashSet<string> m_alarmSubscribers = new HashSet<string>();
        private short m_sThreshold = 3;

        public EventService(ServerService server)
        {
            m_server = server;
            m_history.Columns.Add("EventID", typeof(long));
            m_history.Columns.Add("EventType", typeof(int));
            m_history.Columns.Add("DeviceID", typeof(int));
            m_history.Columns.Add("Severity", typeof(int));
            m_history.Columns.Add("Description", typeof(string));
            m_history.Columns.Add("Time", typeof(DateTime));
            m_history.Columns.Add("Acknowledged", typeof(bool));
            server.AddService(SESSION_TYPE.EVENT_MANAGER, Handle);
        }

        private ResponseData Handle(ServerClient client, RequestData request)
        {
            ResponseData response;
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.RaiseExternalEvent:
                    EventData raised = Raise(ServerData.Item(request.Data));
                    string strEvent = Xml(raised);
                    foreach (ServerClient other in m_server.Clients)
                    {
                        string strFilter;
                        if (other.Filters.TryGetValue(SESSION_TYPE.EVENT_MANAGER, out strFilter) && ServerData.Matches(XElement.Parse(strEvent), strFilter))
                        {
                            m_server.Push(other, Push(other, client, FUNCTION_TYPE.RaiseExternalEvent, strEvent));
                        }
                        bool bAlarmSubscriber;
                        lock (m_alarmSubscribers) bAlarmSubscriber = m_alarmSubscribers.Contains(other.ClientId);
                        if (bAlarmSubscriber && raised.Severity >= m_sThreshold)
                        {
                            m_server.Push(other, Push(other, client, FUNCTION_TYPE.SubscribeLiveAlarms, strEvent));
                        }
                    }
                    return ServerService.Reply(request, TRESULT.S_OK, strEvent);
                case FUNCTION_TYPE.GetLiveAlarms:
                    EventData[] alarms;
                    lock (m_history)
                    {
                        alarms = m_history.Select("Acknowledged = false AND Severity >= " + m_sThreshold).Select(ToEvent).ToArray();
                    }
                    return ServerService.Reply(request, TRESULT.S_OK, Xml(alarms));
                case FUNCTION_TYPE.SubscribeLiveAlarms:
                    lock (m_alarmSubscribers) m_alarmSubscribers.Add(client.ClientId);
                    return ServerService.Reply(request, TRESULT.S_OK, string.Empty);
                case FUNCTION_TYPE.UnsubscribeLiveAlarms:
                    lock (m_alarmSubscribers) m_alarmSubscribers.Remove(client.ClientId);
                    return ServerService.Reply(request, TRESULT.S_OK, string.Empty);
                case FUNCTION_TYPE.GetEventHistory:
                    response = ServerService.Reply(request, TRESULT.S_OK, string.Empty);
                    lock (m_history)
                    {
                        string[] arrArguments = ServerData.Arguments(request);
                        response.DataSet = ServerData.Query(m_history, arrArguments[0], arrArguments.Skip(1).ToArray());
                    }
                    return response;
                case FUNCTION_TYPE.ActionOnEvent:
                    string strId = ServerData.Value(ServerData.Item(request.Data), "EventID");
                    lock (m_history)
                    {
                        DataRow row = m_history.Select("EventID = " + long.Parse(strId)).FirstOrDefault();
                        if (row == null)
                        {
                            return ServerService.Reply(request, TRESULT.SYBENEX_ERROR_INVALIDARGS, string.Empty);
                        }
                        row["Acknowledged"] = true;
                        return ServerService.Reply(request, TRESULT.S_OK, Xml(ToEvent(row)));
                    }
                case FUNCTION_TYPE.GetAlarmThreshold:
                    return ServerService.Reply(request, TRESULT.S_OK, m_sThreshold.ToString());
                case FUNCTION_TYPE.SetAlarmThreshold:
                    m_sThreshold = short.Parse(request.Data);
                    return ServerService.Reply(request, TRESULT.S_OK, m_sThreshold.ToString());
            }
            return null;
        }

        private EventData Raise(XElement detail)
        {
            lock (m_history)
            {
                DataRow row = m_history.NewRow();
                row["EventID"] = m_history.Rows.Count + 1;
                row["EventType"] = int.Parse(ServerData.Value(detail, "EventType"));
                row["DeviceID"] = int.Parse(ServerData.Value(detail, "DeviceID"));
                row["Severity"] = int.Parse(ServerData.Value(detail, "Severity") ?? "0");
                row["Description"] = ServerData.Value(detail, "Description");
                row["Time"] = DateTime.Now;
                row["Acknowledged"] = false;
                m_history.Rows.Add(row);
                return ToEvent(row);
            }
        }

        private static EventData ToEvent(DataRow row)
        {
            EventData data = new EventData();
            data.EventID = (long)row["EventID"];
            data.EventType = (int)row["EventType"];
            data.DeviceID = (int)row["DeviceID"];
            data.Severity = (int)row["Severity"];
            data.Description = row["Description"] as string;
            data.Time = (DateTime)row["Time"];
            data.Acknowledged = (bool)row["Acknowledged"];
            return data;
        }

        private static string Xml(object data)
        {
            string strXml = null;
            SybenexXmlSerializeHelper.SerializeToXmlString(data, ref strXml);
            return strXml;
        }

        private static ResponseData Push(ServerClient target, ServerClient source, FUNCTION_TYPE operation, string strData)
        {
            ResponseData push = new ResponseData();
            push.ClientId = target.ClientId;
            push.SourceClientID = source.ClientId;
            push.ServiceType = SESSION_TYPE.EVENT_MANAGER;
            push.OperationName = operation;
            push.Result = TRESULT.S_OK;
            push.Data = strData;
            return push;
        }
    }

    /// <summary>
    /// Answers licence requests from the licensing library, over the licence engine it is given.
    /// </summary>
    public class LicenseService
    {
        private readonly ServerService m_server;
        private readonly ILicenseAdapter m_adapter = new SELREVEXLicenseAdapter();

        public LicenseService(ServerService server)
        {
            m_server = server;
            server.AddService(SESSION_TYPE.LICENSE_RECEIVER, Handle);
        }

        private ResponseData Handle(ServerClient client, RequestData request)
        {
            string strFile;
            TRESULT result;
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.FUNCTION_TYPE_INSTALLED_LICENSE:
                    return ServerService.Reply(request, TRESULT.S_OK, Details());
                case FUNCTION_TYPE.FUNCTION_TYPE_SET_SITE_KEY:
                    result = m_adapter.ApplyLicense(request.Data);
                    return ServerService.Reply(request, result, Details());
                case FUNCTION_TYPE.FUNCTION_TYPE_GET_SERVER_INFO:
                    result = m_adapter.GetServerInfoFile(out strFile);
                    return ServerService.Reply(request, result, strFile);
                case FUNCTION_TYPE.FUNCTION_TYPE_TERMINATE_LICENSE:
                    result = m_adapter.TerminateLicense(out strFile);
                    return ServerService.Reply(request, result, strFile);
                case FUNCTION_TYPE.FUNCTION_TYPE_GET_SITE_CODE:
                    return ServerService.Reply(request, TRESULT.S_OK, m_adapter.ServerID);
                case FUNCTION_TYPE.FUNCTION_TYPE_GET_LANGUAGE_STRINGS:
                    XElement strings = m_server.Data.Root.Elements("LanguageStrings").FirstOrDefault(l => (string)l.Attribute("Culture") == request.Data);
                    return strings == null ? ServerService.Reply(request, TRESULT.SYBENEX_ERROR_INVALIDARGS, null) : ServerService.Reply(request, TRESULT.S_OK, strings.ToString());
            }
            return null;
        }

        /// <summary>
        /// The licence as the library reports it.
        /// </summary>
        private string Details()
        {
            SybenexLicenseDetails details = new SybenexLicenseDetails();
            details.IsAuthorized = m_adapter.IsAuthorized();
            ILicenseInfo info = m_adapter.LicenseInfo;
            details.Info.LicenseType = info.LicenseType;
            details.Info.LicenseMethod = info.LicenseMethod;
            details.Info.LicenseMaxLimit = info.LicenseMaxLimit;
            details.Info.LicenseUsed = info.LicenseUsed;
            details.Info.VoucherNumber = info.VoucherNumber;
            details.Info.SupportedDevices.AddRange(info.SupportedDevices);
            ILicenseFeature features = m_adapter.GetLicenseFeatures();
            foreach (Enum_LicenseFeatures feature in Enum.GetValues(typeof(Enum_LicenseFeatures)))
            {
                details.Features[feature] = features[feature];
            }
            string strXml = null;
            SybenexXmlSerializeHelper.SerializeToXmlString(details, ref strXml);
            return strXml;
        }
    }
}
