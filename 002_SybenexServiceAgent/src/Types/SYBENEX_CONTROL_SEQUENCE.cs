/*
 * Sequence actions coded 200 to 204, from RUN to REVERSE_TRAVERSE, with NONE as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("6D1A3AD4-194D-45f3-864B-36A3C3FC68B1")]
    public enum SYBENEX_CONTROL_SEQUENCE
    {
        NONE=0,
        RUN=200,
        HALT=201,
        PAUSE=202,
        FORWARD_TRAVERSE=203,
        REVERSE_TRAVERSE=204
    }
}
