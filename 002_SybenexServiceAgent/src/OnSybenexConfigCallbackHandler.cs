/*
 * Managed-only callback signature that delivers configuration data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("1FA31037-6309-4e4f-BE02-2BEA0EDC2E2F")]
    public delegate void OnSybenexConfigCallbackHandler(object sender, SybenexConfigData cofigData);
}
