/*
 * Pairs an event type with its message text; both are set only by the constructor and read back
 * through get-only properties.
 */
using System;

namespace Sybenex.ServiceAgent
{
    internal struct EventMsg
    {
        private enumEventType m_EventType;
        private string m_EventMsg;

        /// <summary>
        /// A default instance of this struct skips this constructor, leaving Message null and
        /// EventType at the enum's zero value.
        /// </summary>
        public EventMsg(enumEventType eventType, String msg)
        {
            m_EventMsg = msg;
            m_EventType = eventType;
        }
        public enumEventType EventType
        {
            get
            {
                return m_EventType;
            }
        }
        public String Message
        {
            get
            {
                return m_EventMsg;
            }
        }
    }
}
