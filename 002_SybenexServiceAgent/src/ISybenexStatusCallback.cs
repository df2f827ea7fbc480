/*
 * Dispatch-only callback interface whose single status method is invoked by dispatch ID 1.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [Guid("E077053E-E7E8-4360-8373-33CA2C3C160A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexStatusCallback
    {
        [DispId(1)]
        void OnSybenexStatusCallback(object sender, SybenexStatusData statusData);
    }
}
