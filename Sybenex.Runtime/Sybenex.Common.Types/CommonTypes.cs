using System;
using System.Data;
using System.Xml.Serialization;

namespace Sybenex.Common.Types
{
    /// <summary>
    /// What a configuration query carries: the fixed batch of procedures, or SQL text.
    /// </summary>
    public enum COMMANDTYPE
    {
        ENUM_COMMANDTYPE_NONQUERY = 0,
        ENUM_COMMANDTYPE_TEXT = 1
    }

    /// <summary>
    /// What a clip archive operation does.
    /// </summary>
    public enum OPERATION_TYPE
    {
        ARCHIVE = 0,
        RESTORE = 1
    }

    /// <summary>
    /// The device status table the server answers status queries with.
    /// </summary>
    [Serializable]
    public class StatusUpdateDataSet : DataSet
    {
    }

    /// <summary>
    /// A status change of one device, pushed by the server.
    /// </summary>
    [Serializable]
    public class StatusEvent
    {
        public int DeviceNumber;
        public int DeviceTypeGroup;
        public int StatusType;
        public int StatusValue;
    }

    /// <summary>
    /// One event or alarm.
    /// </summary>
    [Serializable]
    public class EventData
    {
        public long EventID;
        public int EventType;
        public int DeviceID;
        public int Severity;
        public string Description;
        public DateTime Time;
        public bool Acknowledged;
    }

    /// <summary>
    /// A named value of a keyboard operation's macro.
    /// </summary>
    [Serializable]
    public class OperationParameter
    {
        public string Name;
        public string Value;
    }

    /// <summary>
    /// Master data a configuration search or archive works on.
    /// </summary>
    public interface ISybenexMasterData
    {
    }

    /// <summary>
    /// Master data: the tables a search or archive names.
    /// </summary>
    [Serializable]
    public class Masters : ISybenexMasterData
    {
        public DataSet MasterData;
    }

    /// <summary>
    /// The filters of a configuration import, and its result.
    /// </summary>
    [Serializable]
    public class ConfigImport
    {
        public string[] Tables;
        public DataSet ImportedData;
    }

    /// <summary>
    /// One audit log record.
    /// </summary>
    public interface AuditLogInfoInterface
    {
    }
}
