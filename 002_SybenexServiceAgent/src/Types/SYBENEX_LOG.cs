using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Sybenex.ServiceAgent.Types
{
    /// <summary>
    /// Log categories; NONE marks an unknown or invalid value, and the numbers are fixed per
    /// category, so new kinds go after OTHERS rather than renumbering existing ones.
    /// </summary>
    [Guid("973120F8-8AF9-482c-8E5E-9737298EE163")]
    public enum SYBENEX_LOG
    {
        NONE=0,                         //  Unknown or invalid value.
        CONTROLLER_VIDEO_SELCTION= 1,   //The log that stores information about commands executed on Video Router and Audio Router cards.
        CONTROLLER_VIDEO_SOURCE_CONTROL=2,//The log that stores Aux playback related informatino from RS-485 and RS-232.
        CONTROLLER_PRINTER_MESSAGE=3,   //The log that stores information about messages type to send printer.
        CONTROLLER_MACRO_TRAILS=4,      //The log that stores information about a macro trail (checkpoint or step within the macro) for a particular macro execution.
        CONTROLLER_RX_DATA=5,           //The log that stores information about the Rx Data packets.
        CONTROLLER_TX_DATA=6,           //The log that stores information about the Tx Data packets.
        CONTROLLER_ERROR_MESSAGE=7,     //The log that stores Controller Error Messages in Abbreviated form.
        CONTROLLER_MACRO_EXECUTION=8,   //The log that stores information about a macro invoked on the Controller Server.
        ACTIVITY=9,                     //The log that stores Controller Activity in Abbreviated form.
        ERROR=10,                       //The log that stores Error Messages in Abbreviated form.
        CONNECTED_USERS=11,             //The log that stores list of currently connected client users.
        OTHERS=12                       //The log that stores unassociated log information in Abbreviated form.
    }
}
