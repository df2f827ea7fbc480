/*
 * Dispatch-only callback interface whose single system data method is invoked by dispatch ID 1.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent
{
    [Guid("2E85F62B-799C-403e-BEF3-4E36740A170E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISybenexSystemCallback
    {
        [DispId(1)]
        void OnSybenexSystemCallback(object sender, SybenexSystemData sysData);
    }
}
