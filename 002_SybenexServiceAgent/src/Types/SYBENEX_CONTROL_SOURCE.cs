/*
 * Source actions coded 400 to 404, from RECORD to VIEW_ALTERNATE, with NONE as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("2ABBB164-8632-48e4-AE17-CEE36366B8E2")]
    public enum SYBENEX_CONTROL_SOURCE
    {
        NONE = 0,
        RECORD = 400,
        PLAYBACK = 401,
        STOP = 402,
        VIEW_PRESET = 403,
        VIEW_ALTERNATE = 404
    }
}
