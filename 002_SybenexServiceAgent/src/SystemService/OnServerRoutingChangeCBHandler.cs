/*
 * Callback that reports a category ID and whether its routing is enabled.
 */
namespace Sybenex.ServiceAgent.SystemService
{
    public delegate void OnServerRoutingChangeCBHandler(object sender, int nCategoryId, bool bEnable);
}
