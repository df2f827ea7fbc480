/*
 * Callback that receives a CUserDetails object with no sender argument.
 */
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent.SystemService
{
    public delegate void OnSybenexNotifyClientIDCallbackHandler(CUserDetails objCuser);
}
