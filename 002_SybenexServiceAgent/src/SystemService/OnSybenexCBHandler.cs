/*
 * Generic callback that delivers ResponseData along with its sender.
 */
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent.SystemService
{
    public delegate void OnSybenexCBHandler(object sender, ResponseData resData);
}
