using System;
using System.Collections.Generic;
using System.Threading;

namespace Sybenex.Utilities
{
    /// <summary>
    /// Handles one item taken from an AsyncQueue.
    /// </summary>
    public delegate void AsyncQueueDelegate(object objData);

    /// <summary>
    /// A queue with one background worker thread that hands each item to the delegate, in the
    /// order the items were queued. A throwing delegate does not stop the worker.
    /// </summary>
    public class AsyncQueue
    {
        private readonly Queue<object> m_queue = new Queue<object>();
        private AsyncQueueDelegate m_delegate;
        private Thread m_thread;
        private bool m_bShutdown;

        public void Initialise(AsyncQueueDelegate asyncDelegate, string strName)
        {
            Initialise(asyncDelegate, strName, ApartmentState.MTA);
        }

        public void Initialise(AsyncQueueDelegate asyncDelegate, string strName, ApartmentState apartmentState)
        {
            m_delegate = asyncDelegate;
            m_thread = new Thread(Run);
            m_thread.Name = strName;
            m_thread.IsBackground = true;
            m_thread.SetApartmentState(apartmentState);
            m_thread.Start();
        }

        public void EnqueueData(object objData)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(objData);
                Monitor.Pulse(m_queue);
            }
        }

        /// <summary>
        /// Stops the worker; items still queued are dropped.
        /// </summary>
        public void Shutdown()
        {
            lock (m_queue)
            {
                m_bShutdown = true;
                m_queue.Clear();
                Monitor.PulseAll(m_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                object objData;
                lock (m_queue)
                {
                    while (m_queue.Count == 0 && !m_bShutdown)
                    {
                        Monitor.Wait(m_queue);
                    }
                    if (m_bShutdown)
                    {
                        return;
                    }
                    objData = m_queue.Dequeue();
                }
                try
                {
                    m_delegate(objData);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("AsyncQueue " + Thread.CurrentThread.Name + ": " + ex.Message);
                }
            }
        }
    }
}
