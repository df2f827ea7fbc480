/*
 * Recorder actions coded from 500 upward, with NONE as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("7BC509E8-41D1-4a2b-B6E9-962F41A39507")]
    public enum SYBENEX_CONTROL_RECORDER
    {
        NONE=0,
        PLAY=500,
        PAUSE=501,
        FORWARD=502,
        REVERSE=503,
        STOP=504,
        SLOW=505,
        RECORD=506,
        EJECT=507,
        /// <summary>
        /// TEXT has no explicit value, so it takes 508, one past EJECT.
        /// </summary>
        TEXT
    }
}
