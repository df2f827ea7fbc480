using System;
using System.Data;
using System.Xml.Serialization;
using Sybenex.Common.Types;

namespace Sybenex.Runtime.Types
{
    /// <summary>
    /// The payload of a request: one item of the types below, in the namespace
    /// "Sybenex.Runtime.Types".
    /// </summary>
    [Serializable]
    [XmlRoot("Data", Namespace = "Sybenex.Runtime.Types")]
    public class Data
    {
        [XmlElement("Status", typeof(Status))]
        [XmlElement("GetData", typeof(GetData))]
        [XmlElement("UpdateData", typeof(UpdateData))]
        [XmlElement("ClipsArchive", typeof(ClipsArchive))]
        [XmlElement("OperatorMessage", typeof(OperatorMessage))]
        public object Item;
    }

    /// <summary>
    /// A device whose status is asked for or set.
    /// </summary>
    [Serializable]
    public class Status
    {
        public int DeviceNumber;
        public int DeviceTypeGroup;
    }

    /// <summary>
    /// A query: procedures or SQL text in Query[0], further parts after it.
    /// </summary>
    [Serializable]
    public class GetData
    {
        public string[] Query;
    }

    /// <summary>
    /// Rows to update and to delete in the configuration, of one configuration type.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "Sybenex.Runtime.Types")]
    public class UpdateData
    {
        public long InstanceID;
        public string configType;
        public DataSet dsUpdate;
        public DataSet dsDeleted;
    }

    /// <summary>
    /// A clip archive operation on serialised Masters.
    /// </summary>
    [Serializable]
    public class ClipsArchive
    {
        public string Masters;
        public OPERATION_TYPE Type;
    }

    /// <summary>
    /// A message between operators.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "Sybenex.Runtime.Types")]
    public class OperatorMessage
    {
        public string From;
        public string To;
        public string Subject;
        public string Text;
        public int Priority;
    }

    /// <summary>
    /// A logged-on user, as the log service lists them.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "Sybenex.Runtime.Types")]
    public class UserId
    {
        public string ClientId;
        public string UserName;
        public string WorkstationName;
    }

    /// <summary>
    /// Receives the licence receiver's responses.
    /// </summary>
    public delegate void OnSybenexLicenseCallbackHandler(object sender, ResponseData responseData);
}
