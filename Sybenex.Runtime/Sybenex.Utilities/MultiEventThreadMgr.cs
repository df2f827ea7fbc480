using System;
using System.Threading;

namespace Sybenex.Utilities
{
    /// <summary>
    /// Runs the work of one numbered event.
    /// </summary>
    public delegate void EventCallbackDelegate(object sender, object data);

    /// <summary>
    /// One thread that runs the callbacks of numbered events. An event raised from any thread
    /// stays latched until its callback runs; when several are latched, the lowest number runs
    /// first, one at a time.
    /// </summary>
    public class MultiEventThreadMgr
    {
        private readonly string m_strName;
        private readonly object m_objLock = new object();
        private EventCallbackDelegate[] m_callbacks = new EventCallbackDelegate[0];
        private bool[] m_bRaised = new bool[0];
        private object[] m_objSenders = new object[0];
        private object[] m_objData = new object[0];
        private int m_iTimeout = Timeout.Infinite;
        private ApartmentState m_apartmentState = ApartmentState.MTA;
        private ThreadPriority m_priority = ThreadPriority.Normal;
        private Thread m_thread;
        private int m_iGeneration;

        public MultiEventThreadMgr(string strName)
        {
            m_strName = strName;
        }

        /// <summary>
        /// True between Start and Abort or Cleanup.
        /// </summary>
        public bool isThreadRunning
        {
            get { lock (m_objLock) { return m_thread != null; } }
        }

        /// <summary>
        /// Events are numbered 1 to iNumberOfEvents.
        /// </summary>
        public void Initialize(int iNumberOfEvents, int iTimeout, ApartmentState apartmentState, ThreadPriority priority)
        {
            lock (m_objLock)
            {
                m_callbacks = new EventCallbackDelegate[iNumberOfEvents + 1];
                m_bRaised = new bool[iNumberOfEvents + 1];
                m_objSenders = new object[iNumberOfEvents + 1];
                m_objData = new object[iNumberOfEvents + 1];
                m_iTimeout = iTimeout;
                m_apartmentState = apartmentState;
                m_priority = priority;
            }
        }

        public void SetEventCallbackFunction(int iEvent, EventCallbackDelegate callback)
        {
            lock (m_objLock)
            {
                m_callbacks[iEvent] = callback;
            }
        }

        public void Start()
        {
            lock (m_objLock)
            {
                if (m_thread != null)
                {
                    return;
                }
                int iGeneration = ++m_iGeneration;
                m_thread = new Thread(() => Run(iGeneration));
                m_thread.Name = m_strName;
                m_thread.IsBackground = true;
                m_thread.Priority = m_priority;
                m_thread.SetApartmentState(m_apartmentState);
                m_thread.Start();
            }
        }

        public void SetEvent(int iEvent)
        {
            SetEvent(iEvent, null, null);
        }

        /// <summary>
        /// Latches the event with the sender and data its callback gets.
        /// </summary>
        public void SetEvent(int iEvent, object sender, object data)
        {
            lock (m_objLock)
            {
                m_bRaised[iEvent] = true;
                m_objSenders[iEvent] = sender;
                m_objData[iEvent] = data;
                Monitor.PulseAll(m_objLock);
            }
        }

        /// <summary>
        /// Stops the thread, with the callback it is waiting in or running, and drops the latched
        /// events: a waiting callback is aborted at once, a busy one when it has not ended within
        /// a second. Called from that thread itself, it stops after the running callback.
        /// </summary>
        public void Abort()
        {
            Thread thread;
            lock (m_objLock)
            {
                thread = m_thread;
                m_thread = null;
                m_iGeneration++;
                Array.Clear(m_bRaised, 0, m_bRaised.Length);
                Monitor.PulseAll(m_objLock);
            }
            if (thread != null && thread != Thread.CurrentThread &&
                ((thread.ThreadState & ThreadState.WaitSleepJoin) != 0 || !thread.Join(1000)))
            {
                thread.Abort();
            }
        }

        public void Cleanup()
        {
            Abort();
            lock (m_objLock)
            {
                Array.Clear(m_callbacks, 0, m_callbacks.Length);
            }
        }

        private void Run(int iGeneration)
        {
            while (true)
            {
                EventCallbackDelegate callback = null;
                object sender = null;
                object data = null;
                lock (m_objLock)
                {
                    int iEvent = -1;
                    while (iGeneration == m_iGeneration && (iEvent = Array.IndexOf(m_bRaised, true)) < 0)
                    {
                        Monitor.Wait(m_objLock, m_iTimeout);
                    }
                    if (iGeneration != m_iGeneration)
                    {
                        return;
                    }
                    m_bRaised[iEvent] = false;
                    callback = m_callbacks[iEvent];
                    sender = m_objSenders[iEvent];
                    data = m_objData[iEvent];
                }
                try
                {
                    if (callback != null)
                    {
                        callback(sender, data);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("MultiEventThreadMgr " + m_strName + ": " + ex.Message);
                }
            }
        }
    }
}
