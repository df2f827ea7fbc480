/*
 * Extends ISybenexSession with read-only workstation and video output identifiers, both int.
 */
using System;
using System.Runtime.InteropServices;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    [Guid("327E4772-AFDC-4432-B06B-8C04DC90F7B0")]
    public interface ISybenexSession2 : ISybenexSession
    {
        int WorkstationID { get; }
        int VideoOutputID { get; }
    }
}
