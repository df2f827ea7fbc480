/*
 * Dispatch-only callback interface; late-bound COM clients reach its single message method by
 * dispatch ID 1.
 */
using System;
using System.Runtime.InteropServices;
namespace Sybenex.ServiceAgent
{
    [Guid("CF1D44A0-A7CB-4416-98E4-0DE151C978AE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexMessageCallback
    {
        [DispId(1)]
        void OnSybenexMessageCallback(object sender, SybenexMessageData msgData);
    }
}
