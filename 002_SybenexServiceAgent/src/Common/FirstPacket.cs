using System;

namespace Sybenex.ServiceAgent.Common
{
    /// <summary>
    /// No StructLayout here, so field packing follows the runtime default.
    /// </summary>
    [Serializable()]
    internal struct FirstPacket
    {
        //16-bit field 'len'
        public Int16 m_Len;
        //8-bit field 'type'
        public byte m_Type;
        //16-bit field 'id'
        public Int16 m_Id;
    }
}
