/*
 * Event source categories numbered 0 to 8, with UNKNOWN_EVENT as the last value.
 */
namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// No access modifier is given, so the enum is internal to its assembly.
    /// </summary>
    enum enumEventType
    {
        SERVER_EVENT=0,
        CLIENT_EVENT=1,
        DEVICE_EVENT=2,
        DEVICE_RENDERER_EVENT=3,
        CLIP_RENDERER_EVENT=4,
        CLIP_MANAGER_EVENT=5,
        CLIP_WRITER_EVENT=6,
        IMAGE_EDITOR_EVENT=7,
        UNKNOWN_EVENT=8
    }
}
