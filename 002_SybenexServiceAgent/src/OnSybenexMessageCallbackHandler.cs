/*
 * Managed-only callback signature that delivers message data along with its sender.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [ComVisible(false)]
    [Guid("AF576149-4EAD-43c4-90A3-537AC4075256")]
    public delegate void OnSybenexMessageCallbackHandler(object sender, SybenexMessageData msgData);
}
