using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Sybenex.Utilities
{
    /// <summary>
    /// Log categories. Each part of the product spells them its own way; the names of one
    /// category share its number, which is also the category id the server sends.
    /// </summary>
    public enum SYBENEX_LOG_TYPE
    {
        DEFAULT = 0,
        ENTER = DEFAULT,
        FUNCTION = DEFAULT,
        ENUM_LOG_TYPE_SIGNATURE = DEFAULT,
        SYBENEXLOG_TRACE = DEFAULT,
        DEBUG = 1,
        LOG_DEBUG = DEBUG,
        SYBENEXLOG_DEBUG = DEBUG,
        VERBOSE = 2,
        LOG_VERBOSE = VERBOSE,
        INFORM = 3,
        LOG_INFORMATION = INFORM,
        WARNING = 4,
        LOG_WARN = WARNING,
        SYBENEXLOG_WARNING = WARNING,
        LOG_CRITICAL_WARNING = 5,
        ERROR = 6,
        ERR = ERROR,
        ERROR_LOG = ERROR,
        LOG_ERROR = ERROR,
        SYBENEXLOG_ERROR = ERROR,
        ENUM_LOG_TYPE_ERROR = ERROR,
        FAILURE = ERROR,
        EXCEPTION = 7,
        LOG_EXCEPTION = EXCEPTION,
        ENUM_LOG_TYPE_EXCEPTION = EXCEPTION,
        FATAL = 8
    }

    /// <summary>
    /// A named log source.
    /// </summary>
    public interface ISybenexLogger
    {
        void Initialize();
        void Initialize(string strSource);
        void Log(string strFunctionName, SYBENEX_LOG_TYPE logType, string strMessage);
        void Cleanup();
    }

    /// <summary>
    /// Writes log lines, tagged with their source, function and category, to the trace
    /// listeners the application configures. Never throws.
    /// </summary>
    public class SybenexLogger : ISybenexLogger
    {
        private string m_strSource = string.Empty;

        public void Initialize()
        {
            Initialize(AppDomain.CurrentDomain.FriendlyName);
        }

        public void Initialize(string strSource)
        {
            m_strSource = strSource ?? string.Empty;
        }

        public void Log(string strFunctionName, SYBENEX_LOG_TYPE logType, string strMessage)
        {
            try
            {
                SybenexLoggerManager.m_objInstance.Write(m_strSource, strFunctionName, logType, strMessage);
            }
            catch
            {
            }
        }

        public void Cleanup()
        {
        }
    }

    /// <summary>
    /// The process-wide log settings.
    /// </summary>
    public interface ISybenexLoggerManager
    {
        void ChangeServerRouteOption(SYBENEX_LOG_TYPE logType, bool bEnable);
        bool IsRoutedToServer(SYBENEX_LOG_TYPE logType);
    }

    /// <summary>
    /// Keeps, per log category, whether the server asked for its lines, and writes every line
    /// of the process.
    /// </summary>
    public sealed class SybenexLoggerManager : ISybenexLoggerManager
    {
        internal static readonly SybenexLoggerManager m_objInstance = new SybenexLoggerManager();
        private readonly Dictionary<SYBENEX_LOG_TYPE, bool> m_dictServerRoute = new Dictionary<SYBENEX_LOG_TYPE, bool>();
        private readonly object m_objLock = new object();

        private SybenexLoggerManager()
        {
        }

        public static ISybenexLoggerManager GetInstance
        {
            get { return m_objInstance; }
        }

        public void ChangeServerRouteOption(SYBENEX_LOG_TYPE logType, bool bEnable)
        {
            lock (m_objLock)
            {
                m_dictServerRoute[logType] = bEnable;
            }
        }

        public bool IsRoutedToServer(SYBENEX_LOG_TYPE logType)
        {
            lock (m_objLock)
            {
                bool bEnable;
                return m_dictServerRoute.TryGetValue(logType, out bEnable) && bEnable;
            }
        }

        internal void Write(string strSource, string strFunctionName, SYBENEX_LOG_TYPE logType, string strMessage)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}.{3}: {4}{5}", DateTime.Now, logType, strSource, strFunctionName, strMessage, IsRoutedToServer(logType) ? " (server)" : string.Empty));
        }
    }
}
