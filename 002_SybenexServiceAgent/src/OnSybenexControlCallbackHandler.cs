/*
 * Managed-only callback signature that delivers control data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("92523145-2588-4bac-8ABF-12B726B44D33")]
    public delegate void OnSybenexControlCallbackHandler(object sender, SybenexControlData ctrlData);
}
