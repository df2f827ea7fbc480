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

        public XElement FindUser(string strUserName)
        {
            return m_root.Elements("User").FirstOrDefault(u => (string)u.Attribute("Name") == strUserName);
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
