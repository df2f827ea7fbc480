/*
 * Managed-only callback signature that delivers status data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("35879747-0380-4d9d-BD87-7B415EF8395E")]
    public delegate void OnSybenexStatusCallbackHandler(object sender, SybenexStatusData statusData);
}
