/*
 * Configuration operation codes: NONE is 0, and ADD through CREATE run from 1 to 5.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("E277F1C8-FFD8-4777-85F2-A998904DCC99")]
    public enum SYBENEX_CONFIG_OPERATION
    {
        NONE=0,
        ADD=1,
        UPDATE=2,
        DELETE=3,
        QUERY=4,
        CREATE=5
    }
}
