/*
 * Serializable clip output formats numbered 0 to 9, from AVI to h3r.
 */
using System;

namespace Sybenex.ServiceAgent.Types.XML
{
    [Serializable()]
    public enum enumClipVideoFormat
    {
        AVI = 0,
        MPEG2 = 1,
        MPEG4 = 2,
        WMV = 3,
        DIVX = 4,
        CUSTOM = 5,
        MPG = 6,
        SDC = 7,
        n3r = 8,
        h3r = 9,
    }

}
