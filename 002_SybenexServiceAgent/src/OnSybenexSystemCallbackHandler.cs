/*
 * Managed-only callback signature that delivers system data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("FCE515AF-EFC0-4ebe-A674-722053FAF783")]
    public delegate void OnSybenexSystemCallbackHandler(object sender, SybenexSystemData sysData);
}
