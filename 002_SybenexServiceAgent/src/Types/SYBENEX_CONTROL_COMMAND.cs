/*
 * Control command codes in the 700 range, from WASH at 700 to PRESET_SET at 706, with NONE as 0.
 */
namespace Sybenex.ServiceAgent.Types
{
    public enum SYBENEX_CONTROL_COMMAND
    {
        NONE = 0,
        WASH = 700,
        WIPE = 701,
        PTZ_HALT = 702,
        EXECUTE_COMMAND = 703,
        SEND_RAW_COMMAND = 704,
        PRESET = 705,
        PRESET_SET = 706
            
    }
}
