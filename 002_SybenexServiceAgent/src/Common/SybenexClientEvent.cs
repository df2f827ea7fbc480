/*
 * Event record pairing Int16 identifiers with a fixed 255-character parameter string, marshaled
 * with the default Ansi character set and default packing.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Common
{
    public struct SybenexClientEvent
    {
        public Int16 m_Len;
        public byte m_Preamble;
        public byte m_Command;
        public Int16 m_EventID;
        public Int16 m_MasterDeviceID;
        public Int16 m_DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string m_EventParams;
    }
}
