using System;
using System.Runtime.InteropServices;
using Sybenex.ServiceAgent.Types;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// What the video matrix controller reports, as OnSybenexControlCallback delivers it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8C3F6E27-1B4A-4D59-A0E2-7D91C5B4F368")]
    public class SybenexControlData
    {
        private SYBENEX_CONTROL_CALLBACK m_ctrlCBType;
        private SybenexMonitorData m_objMonitorData;

        public SYBENEX_CONTROL_CALLBACK ctrlCBType
        {
            get { return m_ctrlCBType; }
            set { m_ctrlCBType = value; }
        }
        public SybenexMonitorData MonitorData
        {
            get { return m_objMonitorData; }
            set { m_objMonitorData = value; }
        }
    }

    /// <summary>
    /// The monitor data frame of the controller, after its 2-byte length: what a monitor
    /// shows. Pack 1, as the controller's other frames.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SybenexMonitorData
    {
        public byte m_Preamble;
        public byte m_Command;
        public byte Command;
        public Int16 MonitorNumber;
        public Int16 SalvoNumber;
        public Int16 PanelNumber;
        public Int16 CameraNumber;
        public byte ErrorCode;
    }
}
