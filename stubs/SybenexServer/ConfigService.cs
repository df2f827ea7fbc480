// Part of the stand-in for the product server (see Program.cs): the configuration service.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;
using Sybenex.Utilities;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// Holds the configuration tables of the data file (each keyed by its ID column), answers
    /// the procedure batch and SQL text from them, applies updates and deletes, and keeps the
    /// configuration locks, sessions and change registrations of its clients.
    /// </summary>
    public class ConfigService
    {
        /// <summary>The tables by configuration type number, and the procedure that reads each.</summary>
        private static readonly string[] Tables = { null, "MasterDevice", "VideoSource", "MonitorCommandLibrary", "ScanSequence", "ImageClips" };
        private static readonly Dictionary<string, string> Procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "GetMasterDeviceList", "MasterDevice" }, { "GetVideoSource", "VideoSource" }, { "GetMonitorCommandLibrary", "MonitorCommandLibrary" },
            { "GetScanSequence", "ScanSequence" }, { "GetImageClipsInfo", "ImageClips" }
        };

        private readonly ServerService m_server;
        private readonly DataSet m_config = new DataSet("Configuration");
        private readonly Dictionary<string, string> m_locks = new Dictionary<string, string>();
        private readonly HashSet<string> m_configSessions = new HashSet<string>();
        private readonly Dictionary<string, HashSet<string>> m_registrations = new Dictionary<string, HashSet<string>>();

        public ConfigService(ServerService server)
        {
            m_server = server;
            foreach (IGrouping<string, XElement> rows in server.Data.Root.Element("Config").Elements().GroupBy(e => e.Name.LocalName))
            {
                string[] columns = rows.SelectMany(r => r.Attributes().Select(a => a.Name.LocalName)).Distinct().Select(c => c == "ID" ? "ID:int" : c).ToArray();
                DataTable table = ServerData.Table(rows.Key, rows, columns).Tables[0];
                table.DataSet.Tables.Remove(table);
                table.PrimaryKey = new[] { table.Columns["ID"] };
                m_config.Tables.Add(table);
            }
            server.AddService(SESSION_TYPE.CONFIGURE, Handle);
        }

        private ResponseData Handle(ServerClient client, RequestData request)
        {
            string[] arguments;
            ResponseData response;
            lock (m_config)
            {
                switch (request.OperationName)
                {
                    case FUNCTION_TYPE.ENUM_FUNCTION_TYPE_GETCHANNELSD7G:
                        response = ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, null);
                        response.DataSet = Read(ServerData.Arguments(request)[0]);
                        return response;
                    case FUNCTION_TYPE.ENUM_FUNCTION_TYPE_DATA:
                        UpdateData update = (UpdateData)((Data)SybenexXmlSerializeHelper.DeserializeXmlString(request.Data, typeof(Data))).Item;
                        Apply(request.DataSets.UpdatedDataSet ?? update.dsUpdate, request.DataSets.DeletedDataSet ?? update.dsDeleted);
                        response = ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, Xml(update));
                        response.DataSets.UpdatedDataSet = request.DataSets.UpdatedDataSet ?? update.dsUpdate;
                        response.DataSets.DeletedDataSet = request.DataSets.DeletedDataSet ?? update.dsDeleted;
                        return response;
                    case FUNCTION_TYPE.ENUM_FUNCTION_TYPE_IMPORT:
                        ConfigImport import = (ConfigImport)SybenexXmlSerializeHelper.DeserializeXmlString(request.Data, typeof(ConfigImport));
                        import.ImportedData = new DataSet("Configuration");
                        foreach (string strTable in import.Tables ?? new string[0])
                        {
                            import.ImportedData.Tables.Add(m_config.Tables[strTable].Copy());
                        }
                        return ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, Xml(import));
                    case FUNCTION_TYPE.ENUM_FUNCTION_TYPE_SEARCH:
                        Masters search = (Masters)SybenexXmlSerializeHelper.DeserializeXmlString(request.Data, typeof(Masters));
                        return ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, Xml(Find(search)));
                    case FUNCTION_TYPE.ENUM_FUNCTION_TYPE_CLIPSARCHIVE:
                        XElement archive = ServerData.Item(request.Data);
                        Masters clips = Find((Masters)SybenexXmlSerializeHelper.DeserializeXmlString(ServerData.Value(archive, "Masters"), typeof(Masters)));
                        bool bArchive = ServerData.Value(archive, "Type") == OPERATION_TYPE.ARCHIVE.ToString();
                        foreach (DataRow row in clips.MasterData.Tables["ImageClips"].Rows)
                        {
                            m_config.Tables["ImageClips"].Rows.Find(row["ID"])["Archived"] = bArchive.ToString().ToLowerInvariant();
                            row["Archived"] = bArchive.ToString().ToLowerInvariant();
                        }
                        return ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, Xml(clips));
                    case FUNCTION_TYPE.CONFIG_ADD:
                    case FUNCTION_TYPE.CONFIG_UPDATE:
                    case FUNCTION_TYPE.CONFIG_DELETE:
                        arguments = ServerData.Arguments(request);
                        DataTable table = TableOf(arguments[0]);
                        XElement item = XElement.Parse(arguments[1]);
                        DataRow existing = table.Rows.Find(int.Parse(ServerData.Value(item, "ID")));
                        if ((existing == null) != (request.OperationName == FUNCTION_TYPE.CONFIG_ADD))
                        {
                            return ServerService.Reply(request, TRESULT.SYBENEX_ERROR_INVALIDARGS, null);
                        }
                        if (request.OperationName == FUNCTION_TYPE.CONFIG_DELETE)
                        {
                            table.Rows.Remove(existing);
                        }
                        else
                        {
                            DataRow row = existing ?? table.NewRow();
                            foreach (XElement field in item.Elements())
                            {
                                row[field.Name.LocalName] = field.Value;
                            }
                            if (existing == null) table.Rows.Add(row);
                        }
                        NotifyRegistered(client, arguments[0], table);
                        return Answer(request, table);
                    case FUNCTION_TYPE.CONFIG_QUERY:
                        arguments = ServerData.Arguments(request);
                        DataTable queried = TableOf(arguments[0]).Clone();
                        foreach (DataRow row in TableOf(arguments[0]).Rows.Cast<DataRow>().Where(r => ServerData.Matches(ToElement(r), arguments[1])))
                        {
                            queried.ImportRow(row);
                        }
                        return Answer(request, queried);
                    case FUNCTION_TYPE.CONFIG_LOCK:
                    case FUNCTION_TYPE.CONFIG_UNLOCK:
                    case FUNCTION_TYPE.CONFIG_GET_LOCK_STATUS:
                        string strType = ServerData.Arguments(request)[0], strOwner;
                        m_locks.TryGetValue(strType, out strOwner);
                        TRESULT lockResult = TRESULT.SRESULT_SUCCESS;
                        if (request.OperationName != FUNCTION_TYPE.CONFIG_GET_LOCK_STATUS)
                        {
                            if (strOwner != null && strOwner != client.ClientId)
                            {
                                lockResult = TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
                            }
                            else
                            {
                                strOwner = request.OperationName == FUNCTION_TYPE.CONFIG_LOCK ? client.ClientId : null;
                                m_locks[strType] = strOwner;
                            }
                        }
                        // The lock as a table: the item type and the client that holds it, no row when free.
                        DataTable lockTable = new DataTable("ConfigLock");
                        lockTable.Columns.Add("ItemType", typeof(string));
                        lockTable.Columns.Add("ClientID", typeof(string));
                        if (strOwner != null) lockTable.Rows.Add(strType, strOwner);
                        response = Answer(request, lockTable);
                        response.Result = lockResult;
                        return response;
                    case FUNCTION_TYPE.CONFIG_START:
                        return ServerService.Reply(request, m_configSessions.Add(client.ClientId) ? TRESULT.SRESULT_SUCCESS : TRESULT.SYBENEX_ERROR_OPERATIONFAILED, null);
                    case FUNCTION_TYPE.CONFIG_STOP:
                        return ServerService.Reply(request, m_configSessions.Remove(client.ClientId) ? TRESULT.SRESULT_SUCCESS : TRESULT.SYBENEX_ERROR_OPERATIONFAILED, null);
                    case FUNCTION_TYPE.CONFIG_REGISTER:
                    case FUNCTION_TYPE.CONFIG_UNREGISTER:
                        string strRegistered = ServerData.Arguments(request)[0];
                        if (!m_registrations.ContainsKey(strRegistered)) m_registrations[strRegistered] = new HashSet<string>();
                        if (request.OperationName == FUNCTION_TYPE.CONFIG_REGISTER) m_registrations[strRegistered].Add(client.ClientId);
                        else m_registrations[strRegistered].Remove(client.ClientId);
                        return ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, null);
                }
            }
            return null;
        }

        /// <summary>
        /// The tables a batch of "exec Procedure 'argument'" statements reads, or the rows of one
        /// SQL select.
        /// </summary>
        private DataSet Read(string strQuery)
        {
            if (!strQuery.TrimStart().StartsWith("exec", StringComparison.OrdinalIgnoreCase))
            {
                string strTable = Regex.Match(strQuery, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
                return ServerData.Query(m_config.Tables[strTable], strQuery);
            }
            DataSet result = new DataSet("Configuration");
            foreach (Match exec in Regex.Matches(strQuery, @"exec\s+(\w+)", RegexOptions.IgnoreCase))
            {
                result.Tables.Add(m_config.Tables[Procedures[exec.Groups[1].Value]].Copy());
            }
            return result;
        }

        /// <summary>
        /// Updated rows replace or join the rows of the same ID; deleted rows go.
        /// </summary>
        private void Apply(DataSet updated, DataSet deleted)
        {
            foreach (DataTable table in updated == null ? new DataTable[0] : updated.Tables.Cast<DataTable>())
            {
                m_config.Tables[table.TableName].Merge(table);
            }
            foreach (DataTable table in deleted == null ? new DataTable[0] : deleted.Tables.Cast<DataTable>())
            {
                DataTable target = m_config.Tables[table.TableName];
                foreach (DataRow row in table.Rows)
                {
                    DataRow existing = target.Rows.Find(row["ID"]);
                    if (existing != null) target.Rows.Remove(existing);
                }
            }
            m_config.AcceptChanges();
        }

        /// <summary>
        /// The rows of each table of the search whose fields equal the non-empty fields of one of
        /// its rows.
        /// </summary>
        private Masters Find(Masters search)
        {
            Masters found = new Masters();
            found.MasterData = new DataSet("Configuration");
            foreach (DataTable wanted in search.MasterData.Tables)
            {
                DataTable table = m_config.Tables[wanted.TableName];
                DataTable result = table.Clone();
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => wanted.Rows.Cast<DataRow>().Any(w =>
                    wanted.Columns.Cast<DataColumn>().All(c => w.IsNull(c) || w[c].ToString() == r[c.ColumnName].ToString()))))
                {
                    result.ImportRow(row);
                }
                found.MasterData.Tables.Add(result);
            }
            return found;
        }

        private void NotifyRegistered(ServerClient source, string strType, DataTable table)
        {
            HashSet<string> registered;
            if (!m_registrations.TryGetValue(strType, out registered)) return;
            foreach (ServerClient other in m_server.Clients.Where(c => c.ClientId != source.ClientId && registered.Contains(c.ClientId)))
            {
                ResponseData push = new ResponseData();
                push.ClientId = other.ClientId;
                push.SourceClientID = source.ClientId;
                push.ServiceType = SESSION_TYPE.CONFIGURE;
                push.OperationName = FUNCTION_TYPE.CONFIG_REGISTER;
                push.Result = TRESULT.SRESULT_SUCCESS;
                push.DataSet = new DataSet("Configuration");
                push.DataSet.Tables.Add(table.Copy());
                m_server.Push(other, push);
            }
        }

        private DataTable TableOf(string strType)
        {
            return m_config.Tables[Tables[int.Parse(strType)]];
        }

        private static XElement ToElement(DataRow row)
        {
            return new XElement("Row", row.Table.Columns.Cast<DataColumn>().Select(c => new XElement(c.ColumnName, row[c])));
        }

        private static ResponseData Answer(RequestData request, DataTable table)
        {
            ResponseData response = ServerService.Reply(request, TRESULT.SRESULT_SUCCESS, null);
            response.DataSet = new DataSet("Configuration");
            response.DataSet.Tables.Add(table.Copy());
            return response;
        }

        private static string Xml(object data)
        {
            string strXml = null;
            SybenexXmlSerializeHelper.SerializeToXmlString(data, ref strXml);
            return strXml;
        }
    }
}
