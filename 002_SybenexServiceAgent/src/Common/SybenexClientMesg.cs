/*
 * Client message record for native interop: a length, a preamble and command bytes, operator and
 * keyboard identifiers, and a fixed-size address string.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Common
{
    /// <summary>
    /// Pack = 1 removes all padding, and CharSet.Unicode makes m_byteIPAddress a 20-character
    /// UTF-16 buffer, 40 bytes inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SybenexClientMesg
    {
        public Int16 m_Len;
        public byte m_Preamble;
        public byte m_Command;
        public byte m_lCommand;
        public Int32 m_lOperatorID;
        public Int16 m_lKeyboardID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string m_byteIPAddress;
        public Int16 msIndexPtr;
    }
}
