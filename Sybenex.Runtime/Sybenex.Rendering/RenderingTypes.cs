using System;

namespace Sybenex.Rendering
{
    /// <summary>
    /// An event the rendering server reports.
    /// </summary>
    public interface IRenderingEventMsg
    {
    }
}

namespace Sybenex.Runtime.Common
{
    /// <summary>
    /// The kind of a rendering event.
    /// </summary>
    public enum RenderingEventTypes
    {
        INFORMATION = 0,
        WARNING = 1,
        ERROR = 2
    }

    /// <summary>
    /// The id of a rendering event.
    /// </summary>
    public enum RenderingEventID
    {
        NONE = 0,
        CLIENT_REGISTERED = 1,
        CLIENT_UNREGISTERED = 2
    }
}

namespace Sybenex.Runtime.Rendering
{
    /// <summary>An image a renderer hands out. Declared for the rendering interfaces.</summary>
    public interface ISybenexImage { }

    /// <summary>Formats an image is saved in. Declared for the rendering interfaces.</summary>
    public enum STANDARDIMAGEFORMAT { BMP = 0 }

    /// <summary>Creates viewer objects. Declared for the rendering interfaces.</summary>
    public interface IViewerSDKFactory { }

    /// <summary>Watches the rendering server. Declared for the rendering interfaces.</summary>
    public interface IServerMonitor { }

    /// <summary>Receives rendered video. Declared for the rendering interfaces.</summary>
    public interface ISybenexVideoSink { }
}

namespace Sybenex.Runtime.Rendering.Types
{
    /// <summary>Digital PTZ settings. Declared for the rendering interfaces.</summary>
    public struct DigitalPTZConfiguration { }

    /// <summary>Text drawn over video. Declared for the rendering interfaces.</summary>
    public struct TextProperty { }

    /// <summary>Aspect ratio handling. Declared for the rendering interfaces.</summary>
    public enum ASPECTRATIOTYPE { NONE = 0 }

    /// <summary>Direction of a PTZ move. Declared for the rendering interfaces.</summary>
    public enum TDA_CONTROL_DIRECTION { NONE = 0 }

    /// <summary>Annotation display flags. Declared for the rendering interfaces.</summary>
    public enum AnnotationOSDOption { NONE = 0 }

    /// <summary>Synchronised playback settings. Declared for the rendering interfaces.</summary>
    public struct SyncPlaybackInitParams { }
}
