/*
 * Managed-only callback that receives only a server status value, with no sender argument.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("748A485B-632E-4518-BAC2-1C108EC0FA61")]
    public delegate void OnSybenexServerStatusCallbackHandler(SYBENEX_SERVER_STATUS enumStatus);
}
