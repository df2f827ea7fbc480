/*
 * Callback signature that carries a rendering event as one plain string.
 */
namespace Sybenex.ServiceAgent
{
    public delegate void RenderingEvent(string eventMessage);
}
