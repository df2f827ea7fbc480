/*
 * Carries one read-only log message string from the license readers to their OnLog subscribers.
 */
using System;

namespace Sybenex.Licensing.BraneRix
{
    public class LogEventArgs : EventArgs
    {
        string mLogMessage;
        public LogEventArgs(string logMessage)
        {
            mLogMessage = logMessage;
        }

        public string LogMessage
        {
            get
            {
                return mLogMessage;
            }
        }
    }
}
