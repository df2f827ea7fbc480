/*
 * Server message record that carries device numbers (monitor, salvo, panel, camera), six fixed
 * string parameters and a trailing error code, packed for byte-exact native marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Common
{
    /// <summary>
    /// Pack = 1 places fields back to back with no alignment gaps, and CharSet.Unicode makes every
    /// ByValTStr field UTF-16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SybenexServerMesg
    {
        public Int16 m_Len;
        public byte m_Preamble;
        public byte m_Command;
        public byte Command;
        public Int16 MonitorNumber;
        public Int16 SalvoNumber;
        public Int16 PanelNumber;
        public Int16 CameraNumber;
        /// <summary>
        /// Each of the six string parameters takes 25 UTF-16 characters, 50 bytes inline, so the
        /// six together occupy 300 bytes before ErrorCode; values longer than 24 characters are cut
        /// off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam4;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam5;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string StringParam6;
        public byte ErrorCode; 
    }

        
}
