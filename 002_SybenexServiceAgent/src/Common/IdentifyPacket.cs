/*
 * Fixed-layout identification record for native interop, with fields kept in declaration order and
 * strings held in fixed inline character buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Common
{
    /// <summary>
    /// No CharSet is given, so the default Ansi applies: m_cSyncByte and each string character
    /// marshal as one byte, and m_nPacketType lands at offset 4 after three padding bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct IdentifyPacket
    {
        public char m_cSyncByte;
        public Int32 m_nPacketType;
        public Int32 m_nSize;
        public Int32 m_nDeviceType;
        /// <summary>
        /// Each ByValTStr buffer keeps room for a terminator, so a 15-slot field holds at most 14
        /// characters and longer strings are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string m_sVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_sProgram;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string m_sUserName;
        public Int32 m_nNumberOfEventCodes;
        public Int32 m_EventCodeList1;
        public Int32 m_EventCodeList2;
        public Int32 m_EventCodeList3;
    }
}
