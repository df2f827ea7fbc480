/*
 * Macro actions START, STOP and TRIGGER, coded 600 to 602, with NONE as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("8111215B-C6E0-4656-9832-E145C8EAEF1B")]
    public enum SYBENEX_CONTROL_MACRO
    {
        NONE=0,
        START=600,
        STOP=601,
        TRIGGER=602
    }
}
