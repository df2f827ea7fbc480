/*
 * Control target codes: NONE is 0, and the targets run from MONITOR at 300 to LOGICALGROUP at 308.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("EB8AA2F3-6897-4436-B47E-6567F3E8CF53")]
    public enum SYBENEX_CONTROL
    {
        NONE=0,
        MONITOR = 300,
        CAMERA=301,
        SEQUENCE=302,
        RECORDER=303,
        MUX=304,
        AUX=305,
        SALVO=306,
        PANEL=307,
        LOGICALGROUP=308,
    }
}
