/*
 * Callback that receives only a keyboard ID as a 64-bit integer.
 */
using System;

namespace Sybenex.ServiceAgent.SystemService
{
    public delegate void OnSybenexNotifyKeyboardIDCallbackHandler(Int64 lKeyboardID);
}
