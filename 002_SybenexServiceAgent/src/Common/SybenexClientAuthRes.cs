/*
 * Plain value type for an authentication response, holding byte and Int16 fields in sequential
 * default layout with no marshaling attributes.
 */
using System;

namespace Sybenex.ServiceAgent.Common
{
    public struct SybenexClientAuthRes
    {
        public byte m_Preamble;
        public byte m_Command;
        public Byte Command;
        public Byte Status;
        public Int16 KeyboardID;
        public Int16 MonitorNumber;
        public Byte ErrorCode;
        public Int16 msIndexPtr;
    }
}
