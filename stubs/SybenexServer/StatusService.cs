// Part of the stand-in for the product server (see Program.cs): the status and system services.
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// Keeps the device status table; answers status queries from it, applies status changes
    /// and reloads, and pushes each change to every client.
    /// </summary>
    public class StatusService
    {
        private readonly ServerService m_server;
        private readonly StatusUpdateDataSet m_status = new StatusUpdateDataSet();
        private int m_iWarmBoots;
        private int m_iColdBoots;

        public StatusService(ServerService server)
        {
            m_server = server;
            DataTable table = m_status.Tables.Add("DeviceStatus");
            table.Columns.Add("DeviceTypeGroup", typeof(int));
            table.Columns.Add("DeviceNumber", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("StatusType", typeof(int));
            table.Columns.Add("StatusValue", typeof(int));
            Reload(null, null);
            server.AddService(SESSION_TYPE.STATUS, Handle);
            server.AddService(SESSION_TYPE.SYSTEM, HandleSystem);
        }

        private ResponseData Handle(ServerClient client, RequestData request)
        {
            XElement payload = ServerData.Payload(request);
            string strGroup = ServerData.Value(payload, "DeviceTypeGroup");
            string strNumber = ServerData.Value(payload, "DeviceNumber");
            ResponseData response;
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.GET_STATUS_ASYNC:
                case FUNCTION_TYPE.GET_STATUS_FROM_DEVICE_ASYNC:
                case FUNCTION_TYPE.GET_SYSTEM_STATUS_ASYNC:
                    response = ServerService.Reply(request, TRESULT.TR_OK, null);
                    response.DataSet = Select(strGroup, strNumber);
                    return response;
                case FUNCTION_TYPE.SET_STATUS_ASYNC:
                    StatusEvent change = new StatusEvent();
                    change.DeviceTypeGroup = int.Parse(strGroup);
                    change.DeviceNumber = int.Parse(strNumber);
                    change.StatusType = int.Parse(ServerData.Value(payload, "StatusType"));
                    change.StatusValue = int.Parse(ServerData.Value(payload, "StatusValue"));
                    lock (m_status)
                    {
                        DataRow row = Rows(strGroup, strNumber).FirstOrDefault();
                        if (row == null)
                        {
                            return ServerService.Reply(request, TRESULT.SYBENEX_ERROR_INVALIDARGS, null);
                        }
                        row["StatusType"] = change.StatusType;
                        row["StatusValue"] = change.StatusValue;
                    }
                    PushChange(client, change);
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.RELOAD_ASYNC:
                    Reload(strGroup, strNumber);
                    return ServerService.Reply(request, TRESULT.TR_OK, null);
                case FUNCTION_TYPE.CONTROLLER_WARM_BOOT:
                    return ServerService.Reply(request, TRESULT.TR_OK, "WarmBoot " + (++m_iWarmBoots));
                case FUNCTION_TYPE.CONTROLLER_COLD_BOOT:
                    Reload(null, null);
                    return ServerService.Reply(request, TRESULT.TR_OK, "ColdBoot " + (++m_iColdBoots));
            }
            return null;
        }

        /// <summary>
        /// The system service: the device types' definitions from the data file, and boots.
        /// </summary>
        private ResponseData HandleSystem(ServerClient client, RequestData request)
        {
            string[] arguments = ServerData.Arguments(request);
            XElement root = m_server.Data.Root;
            switch (request.OperationName)
            {
                case FUNCTION_TYPE.GET_STATIC_DATA:
                    return ServerService.Reply(request, TRESULT.TR_OK, Children(root.Elements("DeviceType").Where(t => (string)t.Attribute("Id") == arguments[0]), "StaticData"));
                case FUNCTION_TYPE.GET_DEVICE_LIST:
                    return ServerService.Reply(request, TRESULT.TR_OK, Children(root.Elements("Device"), "DeviceList"));
                case FUNCTION_TYPE.GET_STATUS_LIST:
                    return ServerService.Reply(request, TRESULT.TR_OK, OfType(root, arguments[0], "Status"));
                case FUNCTION_TYPE.GET_EVENT_LIST:
                    return ServerService.Reply(request, TRESULT.TR_OK, OfType(root, arguments[0], "Event"));
                case FUNCTION_TYPE.GET_DEVICE_PROCEDURE_LIST:
                    return ServerService.Reply(request, TRESULT.TR_OK, OfType(root, arguments[0], "Procedure"));
                case FUNCTION_TYPE.SYSTEM_WARM_BOOT:
                    return ServerService.Reply(request, TRESULT.TR_OK, "WarmBoot " + (++m_iWarmBoots));
                case FUNCTION_TYPE.SYSTEM_COLD_BOOT:
                    Reload(null, null);
                    return ServerService.Reply(request, TRESULT.TR_OK, "ColdBoot " + (++m_iColdBoots));
            }
            return null;
        }

        private static string OfType(XElement root, string strType, string strElement)
        {
            return Children(root.Elements("DeviceType").Where(t => (string)t.Attribute("Id") == strType).Elements(strElement), strElement + "List");
        }

        private static string Children(System.Collections.Generic.IEnumerable<XElement> elements, string strRoot)
        {
            return new XElement(strRoot, elements).ToString();
        }

        private void PushChange(ServerClient source, StatusEvent change)
        {
            string strEvent = null;
            SybenexXmlSerializeHelper.SerializeToXmlString(change, ref strEvent);
            foreach (ServerClient client in m_server.Clients)
            {
                ResponseData push = new ResponseData();
                push.ClientId = client.ClientId;
                push.SourceClientID = source.ClientId;
                push.ServiceType = SESSION_TYPE.STATUS;
                push.OperationName = FUNCTION_TYPE.STATUS_CALLBACK;
                push.Result = TRESULT.TR_OK;
                push.Data = strEvent;
                m_server.Push(client, push);
            }
        }

        private System.Collections.Generic.IEnumerable<DataRow> Rows(string strGroup, string strNumber)
        {
            return m_status.Tables[0].Rows.Cast<DataRow>().Where(r => (strGroup == null || r["DeviceTypeGroup"].ToString() == strGroup) && (strNumber == null || r["DeviceNumber"].ToString() == strNumber));
        }

        private StatusUpdateDataSet Select(string strGroup, string strNumber)
        {
            lock (m_status)
            {
                StatusUpdateDataSet result = new StatusUpdateDataSet();
                result.Tables.Add(m_status.Tables[0].Clone());
                foreach (DataRow row in Rows(strGroup, strNumber))
                {
                    result.Tables[0].ImportRow(row);
                }
                return result;
            }
        }

        /// <summary>
        /// Puts the devices (all, or those named) back to their status in the data file.
        /// </summary>
        private void Reload(string strGroup, string strNumber)
        {
            lock (m_status)
            {
                foreach (XElement device in m_server.Data.Root.Elements("Device"))
                {
                    string group = (string)device.Attribute("TypeGroup"), number = (string)device.Attribute("Number");
                    if ((strGroup != null && group != strGroup) || (strNumber != null && number != strNumber))
                    {
                        continue;
                    }
                    DataRow row = Rows(group, number).FirstOrDefault() ?? m_status.Tables[0].Rows.Add(int.Parse(group), int.Parse(number), (string)device.Attribute("Name"), 0, 0);
                    row["StatusType"] = (int)device.Attribute("StatusType");
                    row["StatusValue"] = (int)device.Attribute("StatusValue");
                }
            }
        }
    }
}
