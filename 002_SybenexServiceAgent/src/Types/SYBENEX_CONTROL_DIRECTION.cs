using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    /// <summary>
    /// This GUID is also used by the config callback delegate.
    /// </summary>
    [Guid("1FA31037-6309-4e4f-BE02-2BEA0EDC2E2F")]
    public enum SYBENEX_CONTROL_DIRECTION
    {
        NONE = 0,
        /// <summary>
        /// Numeric directions come first; the named directions follow from 102.
        /// </summary>
        POSITIVE = 100,     //Numeric- Positive value- Direction that is associated with the greatest number.
        NEGATIVE = 101,     //Numeric- Negative value- Direction that is associated with the smallest number
        LEFT = 102,
        RIGHT = 103,
        UP = 104,
        DOWN = 105,
        IN = 106,
        OUT = 107,
        OPEN = 108,
        CLOSE = 109,
        NEAR = 110,
        FAR = 111,
    }
}
