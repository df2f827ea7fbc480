/*
 * Two-state event flag: EVENT_CLEAR is 0 and EVENT_ACTIVE is 1.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("53A4F01F-5458-440c-8642-AAABD2A19457")]
    public enum SYBENEX_EVENT_STATE
    {
        EVENT_CLEAR	=	0,
        EVENT_ACTIVE=	1
    }
}
