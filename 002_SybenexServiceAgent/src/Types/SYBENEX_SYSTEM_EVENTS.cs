/*
 * System event codes 0 to 9: NONE, unavailable controller or database server, an available update,
 * and performed, failed and in-progress states for both cold and warm boots.
 */
using System;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    [Guid("8778BFB3-3C92-4f49-87F5-C0066F9AA492")]
    public enum SYBENEX_SYSTEM_EVENTS
    {
        NONE                  =0,
        CONTROLLER_NOT_AVAILABLE=1,
        DATABASE_SERVER_NOT_AVAILABLE=2,
        NEW_UPDATE_IS_AVAILABLE=3,
        /// <summary>
        /// Each boot type uses three consecutive codes, performed, failed and in progress: cold
        /// boot uses 4 to 6 and warm boot uses 7 to 9.
        /// </summary>
        COLD_BOOT_PERFORMED   =4,
        COLD_BOOT_FAILED      =5,
        COLD_BOOT_IN_PROGRESS =6,
        WARM_BOOT_PERFORMED   =7,
        WARM_BOOT_FAILED      =8,
        WARM_BOOT_IN_PROGRESS =9
    }
}
