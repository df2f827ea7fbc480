/*
 * Serializable rendering modes numbered 0 to 6, from BASICGDI to ANALYTICS_SUPPORT.
 */
using System;

namespace Sybenex.ServiceAgent.Types.XML
{
    [Serializable()]
    public enum RenderingOption
    {
        BASICGDI = 0,
        ADVANCEDDIRECTDRAW = 1,
        ADVANCED3D = 2,
        RENDERDEFAULT = 3,
        CLIPEXPORT = 4,
        NULL_RENDERER = 5,
        ANALYTICS_SUPPORT = 6
    }
}
