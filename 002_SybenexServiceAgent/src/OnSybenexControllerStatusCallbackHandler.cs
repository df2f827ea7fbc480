/*
 * Managed-only callback that receives only a server status value, with no sender argument.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("F576CCC1-FDD6-4527-82F2-CEAD65F2BD2C")]
    public delegate void OnSybenexControllerStatusCallbackHandler(SYBENEX_SERVER_STATUS enumStatus);
}
