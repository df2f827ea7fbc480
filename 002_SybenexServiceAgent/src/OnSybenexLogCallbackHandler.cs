/*
 * Managed-only callback signature that delivers log data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("ED886F00-EFA9-4c07-A3CD-EEAB4F7513D7")]
    public delegate void OnSybenexLogCallbackHandler(object sender, SybenexLogData ctlLogData);
}
