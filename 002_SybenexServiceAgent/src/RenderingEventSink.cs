using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using Sybenex.Utilities;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// Remoting sink the rendering server calls back into; each handler only queues the message,
    /// and subscribers are run later on one STA helper thread, so a slow subscriber never blocks
    /// the server's call.
    /// </summary>
    [Serializable]
    internal class RenderingEventSink : MarshalByRefObject, IRenderingServerEventSink
    {
        /// <summary>
        /// One delegate field per event kind; the matching handler enqueues only while its field is
        /// non-null, so messages with no subscriber are dropped at once.
        /// </summary>
        private RenderingEvent m_OnServerEvent;
        private RenderingEvent m_OnClientEvent;
        private RenderingEvent m_OnStreamDeviceEvent;
        private RenderingEvent m_OnRendererEvent;
        private RenderingEvent m_OnClipRendererEvent;
        private RenderingEvent m_OnClipManagerEvent;
        private RenderingEvent m_OnImageEditorEvent;
        private RenderingEvent m_OnClipWriterEvent;
        /// <summary>
        /// Set to null by Cleanup; any handler that runs after Cleanup and finds a subscriber will
        /// hit a null reference.
        /// </summary>
        private AsyncQueue AsyncExecution;

        /// <summary>
        /// Lock-free subscribe: build the combined delegate from a snapshot and publish it only if
        /// the field still holds that snapshot, otherwise retry with the newer value. A concurrent
        /// add or remove is never lost.
        /// </summary>
        public event RenderingEvent _OnServerEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnServerEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    // CompareExchange returns the value it found; it equals comparand only when
                    // the swap took place, which ends the loop.
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnServerEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            // Same compare-and-swap retry as add; removing a handler that is not in the list
            // leaves the field unchanged.
            remove
            {
                RenderingEvent previousValue = this.m_OnServerEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnServerEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnClientEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnClientEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClientEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnClientEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClientEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnStreamDeviceEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnStreamDeviceEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnStreamDeviceEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnStreamDeviceEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnStreamDeviceEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnRendererEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnRendererEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnRendererEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnRendererEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnRendererEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnClipRendererEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnClipRendererEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipRendererEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnClipRendererEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipRendererEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnClipManagerEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnClipManagerEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipManagerEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnClipManagerEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipManagerEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnImageEditorEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnImageEditorEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnImageEditorEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnImageEditorEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnImageEditorEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        public event RenderingEvent _OnClipWriterEvent
        {
            add
            {
                RenderingEvent previousValue = this.m_OnClipWriterEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Combine(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipWriterEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
            remove
            {
                RenderingEvent previousValue = this.m_OnClipWriterEvent;
                RenderingEvent comparand;
                do
                {
                    comparand = previousValue;
                    RenderingEvent value2 = (RenderingEvent)Delegate.Remove(comparand, value);
                    previousValue = Interlocked.CompareExchange<RenderingEvent>(ref this.m_OnClipWriterEvent, value2, comparand);
                }
                while (previousValue != comparand);
            }
        }

        /// <summary>
        /// The queue calls ProcessMessages for each item, in order, on one thread named "Rendering
        /// helper" in a single-threaded apartment.
        /// </summary>
        public RenderingEventSink()
        {
            AsyncExecution = new AsyncQueue();
            AsyncExecution.Initialise(new AsyncQueueDelegate(ProcessMessages), "Rendering helper", ApartmentState.STA);
        }

        /// <summary>
        /// Returning null gives the remoting object an infinite lease, so the server's reference to
        /// this sink does not expire while the client is idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Safe to call more than once: after a successful shutdown the queue is null and later
        /// calls, and events that arrive after it, do nothing. If Shutdown throws, the queue reference is kept and the error is only
        /// traced.
        /// </summary>
        public void Cleanup()
        {
            if (AsyncExecution != null)
            {
                try
                {
                    AsyncExecution.Shutdown();
                    AsyncExecution = null;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("RenderingEventSink.Cleanup : " + e.Message);
                }
            }
        }

        /// <summary>
        /// The subscriber check is made here and again on the helper thread, because a subscriber
        /// may unsubscribe while the message waits in the queue.
        /// </summary>
        public void ServerEventHandler(string EventMsg)
        {
            if (m_OnServerEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.SERVER_EVENT, EventMsg));
            }
        }

        public void ClientEventHandler(string EventMsg)
        {
            if (m_OnClientEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIENT_EVENT, EventMsg));
            }
        }

        /// <summary>
        /// Liveness probe from the server: simply setting the flag shows that the client process
        /// still answers.
        /// </summary>
        public void HealthCheckResponseHandler(ref bool bHeartbit)
        {
            bHeartbit = true;
        }

        public void StreamDeviceEventHandler(string EventMsg)
        {
            if (m_OnStreamDeviceEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.DEVICE_EVENT, EventMsg));
            }
        }

        public void RendererEventHandler(string EventMsg)
        {
            if (m_OnRendererEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.DEVICE_RENDERER_EVENT, EventMsg));
            }
        }

        public void ImageEditorHandler(string EventMsg)
        {
            if (m_OnImageEditorEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.IMAGE_EDITOR_EVENT, EventMsg));
            }
        }

        public void ClipManagerHandler(string EventMsg)
        {
            if (m_OnClipManagerEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_MANAGER_EVENT, EventMsg));
            }
        }

        public void ClipRendererHandler(string EventMsg)
        {
            if (m_OnClipRendererEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_RENDERER_EVENT, EventMsg));
            }
        }

        public void ClipWriterEventHandler(string EventMsg)
        {
            if (m_OnClipWriterEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_WRITER_EVENT, EventMsg));
            }
        }

        /// <summary>
        /// Runs on the helper thread. The catch keeps one failing subscriber from ending the
        /// queue's worker; the error is only traced.
        /// </summary>
        private void ProcessMessages(object aSyncData)
        {
            try
            {
                EventMsg enventMessage = (EventMsg)aSyncData;
                switch (enventMessage.EventType)
                {
                    case enumEventType.SERVER_EVENT :
                        // The field is read twice; an unsubscribe between the check and the call
                        // can leave a null delegate, and that is caught by the catch below.
                        if(m_OnServerEvent != null)
                            m_OnServerEvent(enventMessage.Message);
                        break;
                    case enumEventType.DEVICE_RENDERER_EVENT:
                        if (m_OnRendererEvent != null)
                            m_OnRendererEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_RENDERER_EVENT:
                        if (m_OnClipRendererEvent != null)
                            m_OnClipRendererEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_WRITER_EVENT:
                        if (m_OnClipWriterEvent != null)
                            m_OnClipWriterEvent(enventMessage.Message);
                        break;
                    case enumEventType.DEVICE_EVENT:
                        if (m_OnStreamDeviceEvent != null)
                            m_OnStreamDeviceEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIENT_EVENT:
                        if (m_OnClientEvent != null)
                            m_OnClientEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_MANAGER_EVENT:
                        if (m_OnClipManagerEvent != null)
                            m_OnClipManagerEvent(enventMessage.Message);
                        break;
                    case enumEventType.IMAGE_EDITOR_EVENT:
                        if (m_OnImageEditorEvent != null)
                            m_OnImageEditorEvent(enventMessage.Message);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}
