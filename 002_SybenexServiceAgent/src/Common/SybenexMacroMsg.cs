/*
 * Packed macro message whose header bytes come before a fixed inline macro text buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Common
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SybenexMacroMsg
    {
        public Int16 m_Len;
        public byte m_Preamble;
        public byte m_Zero;
        public byte m_Comma;

        /// <summary>
        /// Under the default Ansi character set this takes 103 bytes and holds at most 102
        /// characters before the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 103)]
        public string m_byteMacro;
    }
}
