using System;
using System.Runtime.Serialization;

namespace Sybenex.DataContracts.SybenexStorage
{
    /// <summary>
    /// An entity the storage service keeps.
    /// </summary>
    public interface ISybenexEntity
    {
    }

    /// <summary>
    /// Why a clip was recorded.
    /// </summary>
    [DataContract]
    public enum ClipEventType
    {
        [EnumMember] Normal = 0,
        [EnumMember] Alarm = 1,
        [EnumMember] Motion = 2,
        [EnumMember] Manual = 3
    }

    /// <summary>
    /// One recorded clip.
    /// </summary>
    [DataContract]
    public class ClipDetails : ISybenexEntity
    {
        [DataMember] public uint ClipID;
        [DataMember] public int StreamerID;
        [DataMember] public DateTime StartTime;
        [DataMember] public DateTime EndTime;
        [DataMember] public ClipEventType Type;
        [DataMember] public uint StartSegment;
        [DataMember] public uint EndSegment;
        [DataMember] public DateTime DeletionDate;
        [DataMember] public int DeletionStatus;
        [DataMember] public int StorageID;
    }
}
