/*
 * Control callback kinds: NONE, MONITOR and KEYBOARD, numbered 0 to 2.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("695317FF-E327-45a7-83EE-1561DC7B035D")]
    public enum SYBENEX_CONTROL_CALLBACK
    {
        NONE=0,
        MONITOR=1,
        KEYBOARD=2
    }
}
