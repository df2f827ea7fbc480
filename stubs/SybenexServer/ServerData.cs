// Part of the stand-in for the product server (see Program.cs): its data file.
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Sybenex.Runtime.Types;

namespace Sybenex.Stubs.Server
{
    /// <summary>
    /// The users and key maps of ServerData.xml.
    /// </summary>
    public class ServerData
    {
        private readonly XElement m_root;

        public ServerData(string strPath)
        {
            m_root = XDocument.Load(strPath).Root;
        }

        public XElement Root
        {
            get { return m_root; }
        }

        /// <summary>
        /// The text of the first element of that local name in a payload, or null.
        /// </summary>
        public static string Value(XElement payload, string strName)
        {
            XElement element = payload == null ? null : payload.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == strName);
            return element == null ? null : element.Value;
        }

        /// <summary>
        /// A request's XML payload, or null when it has none.
        /// </summary>
        public static XElement Payload(RequestData request)
        {
            return string.IsNullOrEmpty(request.Data) ? null : XElement.Parse(request.Data);
        }

        /// <summary>
        /// The item of a payload wrapped in a Data element, or the payload itself.
        /// </summary>
        public static XElement Item(string strXML)
        {
            XElement payload = XElement.Parse(strXML);
            return payload.Name.LocalName == "Data" && payload.HasElements ? payload.Elements().First() : payload;
        }

        /// <summary>
        /// True when each element of the filter has the record's value; an empty filter takes
        /// every record.
        /// </summary>
        public static bool Matches(XElement record, string strFilter)
        {
            return string.IsNullOrEmpty(strFilter) || Item(strFilter).Elements().All(c => Value(record, c.Name.LocalName) == c.Value);
        }

        /// <summary>
        /// Runs "select fields from table where condition" over a table: the condition in the
        /// DataTable expression language, which reads SQL's comparisons, AND, OR, IN and LIKE.
        /// A parameter @pN stands for arrValues[N], put in as a string literal.
        /// </summary>
        public static DataSet Query(DataTable table, string strSql, params string[] arrValues)
        {
            strSql = System.Text.RegularExpressions.Regex.Replace(strSql, @"@p(\d+)", p => "'" + arrValues[int.Parse(p.Groups[1].Value)].Replace("'", "''") + "'");
            System.Text.RegularExpressions.Match sql = System.Text.RegularExpressions.Regex.Match(strSql,
                @"^\s*select\s+(?<fields>.+?)\s+from\s+(?<table>\w+)(\s+where(?<where>.*))?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!sql.Success || !string.Equals(sql.Groups["table"].Value, table.TableName, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Unsupported query: " + strSql);
            }
            DataTable result = table.Clone();
            foreach (DataRow row in table.Select(sql.Groups["where"].Value.Trim()))
            {
                result.ImportRow(row);
            }
            string strFields = sql.Groups["fields"].Value.Trim();
            if (strFields != "*")
            {
                result = result.DefaultView.ToTable(table.TableName, false, strFields.Split(',').Select(f => f.Trim()).ToArray());
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(result);
            return dataSet;
        }

        /// <summary>
        /// The arguments a request carries as Data/GetData/Query strings.
        /// </summary>
        public static string[] Arguments(RequestData request)
        {
            XElement payload = Payload(request);
            return payload == null ? new string[0] : payload.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value).ToArray();
        }

        public string ServerVersion
        {
            get { return (string)m_root.Attribute("ServerVersion"); }
        }

        public XElement FindUser(string strUserName, string strPassword)
        {
            return m_root.Elements("User").FirstOrDefault(u => (string)u.Attribute("Name") == strUserName && (string)u.Attribute("Password") == strPassword);
        }

        /// <summary>
        /// The user's record as the logon answer carries it.
        /// </summary>
        public CUserDetails ToUserDetails(XElement user, string strClientId)
        {
            CUserDetails details = new CUserDetails();
            details.sClientId = strClientId;
            details.iUserID = (int)user.Attribute("UserID");
            details.sUserClass = (string)user.Attribute("UserClass");
            details.sPinNumber = (string)user.Attribute("PinNumber");
            details.strMonitorName = (string)user.Attribute("MonitorName");
            details.shMonitorNumber = (short)(int)user.Attribute("MonitorNumber");
            details.iLanguageID = (int)user.Attribute("LanguageID");
            details.WorkstationID = (int)user.Attribute("WorkstationID");
            details.VideoOutputID = (int)user.Attribute("VideoOutputID");
            details.strServerVersion = ServerVersion;
            details.dsUserPrivileges = Table("UserPrivileges", user.Elements("Privilege"), "Name");
            details.dsLayoutInfo = Table("LayoutInfo", user.Elements("Layout"), "Name", "Rows:int", "Columns:int");
            details.dsSmartPartInfo = Table("SmartPartInfo", user.Elements("SmartPart"), "Name", "Layout");
            details.dsOperationKeycodeMap = Table("OperationKeycodeMap", m_root.Elements("OperationKeycode"), "OperationID:int", "KeyCode:int", "CommandLibraryID:int");
            details.dsVariableParamMap = Table("VariableParamMap", m_root.Elements("VariableParam"), "OperationVariable", "MacroParam", "VariableType");
            return details;
        }

        /// <summary>
        /// A one-table DataSet of the elements' attributes; "name:int" makes an Int32 column.
        /// </summary>
        public static DataSet Table(string strName, System.Collections.Generic.IEnumerable<XElement> rows, params string[] columns)
        {
            DataTable table = new DataTable(strName);
            foreach (string column in columns)
            {
                string[] parts = column.Split(':');
                table.Columns.Add(parts[0], parts.Length > 1 ? typeof(int) : typeof(string));
            }
            foreach (XElement row in rows)
            {
                DataRow dataRow = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    string value = (string)row.Attribute(column.ColumnName);
                    dataRow[column] = value == null ? DBNull.Value : (object)(column.DataType == typeof(int) ? (object)int.Parse(value) : value);
                }
                table.Rows.Add(dataRow);
            }
            DataSet dataSet = new DataSet(strName);
            dataSet.Tables.Add(table);
            return dataSet;
        }
    }
}
