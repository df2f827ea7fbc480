/*
 * Managed-only callback signature that delivers event data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("97EE9ECE-AE7C-4669-B40B-F79D96E88AA0")]
    public delegate void OnSybenexEventCallbackHandler(object sender, SybenexEventData eventData);
}
