/*
 * Receives event strings from remote callers, one handler per event kind, and passes them to a
 * queue whose callback raises the matching .NET event. Each handler wraps the text in an EventMsg
 * tagged with its kind, and ProcessMessages switches on that tag to choose the event. The queue is
 * created in the constructor and stopped by Cleanup; after that, incoming events are dropped. The
 * health-check handler bypasses the queue and answers at once.
 */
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
    /// As a MarshalByRefObject this is passed across remoting by reference, so remote callers reach
    /// these handlers through a proxy.
    /// </summary>
    [Serializable]
    internal class RenderingEventSink : MarshalByRefObject, IRenderingServerEventSink
    {
        /// <summary>
        /// One event per event kind; the matching handler enqueues only while its event has a
        /// subscriber, so messages with no subscriber are dropped at once.
        /// </summary>
        public event RenderingEvent _OnServerEvent;
        public event RenderingEvent _OnClientEvent;
        public event RenderingEvent _OnStreamDeviceEvent;
        public event RenderingEvent _OnRendererEvent;
        public event RenderingEvent _OnClipRendererEvent;
        public event RenderingEvent _OnClipManagerEvent;
        public event RenderingEvent _OnImageEditorEvent;
        public event RenderingEvent _OnClipWriterEvent;
        /// <summary>
        /// Created in the constructor and set to null by a successful Cleanup; every handler reads
        /// it with ?. so a null queue drops the message.
        /// </summary>
        private AsyncQueue AsyncExecution;

        /// <summary>
        /// ProcessMessages is registered as the queue's callback and the queue is asked for STA
        /// apartment state, so subscribers are called from the queue rather than from inside the
        /// handler that received the event.
        /// </summary>
        public RenderingEventSink()
        {
            AsyncExecution = new AsyncQueue();
            AsyncExecution.Initialise(new AsyncQueueDelegate(ProcessMessages), "Rendering helper", ApartmentState.STA);
        }

        /// <summary>
        /// Returning null gives this remoted object an infinite lease, so it does not expire after
        /// the default lease time while remote callers still hold it.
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
        /// The subscriber check happens twice: here, so events nobody listens to are never queued,
        /// and again in ProcessMessages, since a subscriber may leave while the message waits.
        /// </summary>
        public void ServerEventHandler(string EventMsg)
        {
            if (_OnServerEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.SERVER_EVENT, EventMsg));
            }
        }

        public void ClientEventHandler(string EventMsg)
        {
            if (_OnClientEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIENT_EVENT, EventMsg));
            }
        }

        /// <summary>
        /// Answers the health check on the calling thread without the queue, so the reply does not
        /// wait behind queued events.
        /// </summary>
        public void HealthCheckResponseHandler(ref bool bHeartbit)
        {
            bHeartbit = true;
        }

        public void StreamDeviceEventHandler(string EventMsg)
        {
            if (_OnStreamDeviceEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.DEVICE_EVENT, EventMsg));
            }
        }

        public void RendererEventHandler(string EventMsg)
        {
            if (_OnRendererEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.DEVICE_RENDERER_EVENT, EventMsg));
            }
        }

        public void ImageEditorHandler(string EventMsg)
        {
            if (_OnImageEditorEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.IMAGE_EDITOR_EVENT, EventMsg));
            }
        }

        public void ClipManagerHandler(string EventMsg)
        {
            if (_OnClipManagerEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_MANAGER_EVENT, EventMsg));
            }
        }

        public void ClipRendererHandler(string EventMsg)
        {
            if (_OnClipRendererEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_RENDERER_EVENT, EventMsg));
            }
        }

        public void ClipWriterEventHandler(string EventMsg)
        {
            if (_OnClipWriterEvent != null)
            {
                AsyncExecution?.EnqueueData(new EventMsg(enumEventType.CLIP_WRITER_EVENT, EventMsg));
            }
        }

        /// <summary>
        /// Runs once per queued item. The tag set by the enqueueing handler selects the event; note
        /// the pairings DEVICE_EVENT to _OnStreamDeviceEvent and DEVICE_RENDERER_EVENT to
        /// _OnRendererEvent.
        /// </summary>
        private void ProcessMessages(object aSyncData)
        {
            try
            {
                // An item that is not an EventMsg throws InvalidCastException here, and the catch
                // below traces it instead of raising it into the queue.
                EventMsg enventMessage = (EventMsg)aSyncData;
                switch (enventMessage.EventType)
                {
                    case enumEventType.SERVER_EVENT :
                        // An exception from any subscriber skips the remaining subscribers of that
                        // event and is traced by the catch below.
                        if(_OnServerEvent != null)
                            _OnServerEvent(enventMessage.Message);
                        break;
                    case enumEventType.DEVICE_RENDERER_EVENT:
                        if (_OnRendererEvent != null)
                            _OnRendererEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_RENDERER_EVENT:
                        if (_OnClipRendererEvent != null)
                            _OnClipRendererEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_WRITER_EVENT:
                        if (_OnClipWriterEvent != null)
                            _OnClipWriterEvent(enventMessage.Message);
                        break;
                    case enumEventType.DEVICE_EVENT:
                        if (_OnStreamDeviceEvent != null)
                            _OnStreamDeviceEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIENT_EVENT:
                        if (_OnClientEvent != null)
                            _OnClientEvent(enventMessage.Message);
                        break;
                    case enumEventType.CLIP_MANAGER_EVENT:
                        if (_OnClipManagerEvent != null)
                            _OnClipManagerEvent(enventMessage.Message);
                        break;
                    case enumEventType.IMAGE_EDITOR_EVENT:
                        if (_OnImageEditorEvent != null)
                            _OnImageEditorEvent(enventMessage.Message);
                        break;
                    // Tags with no event of their own are ignored.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Traces the full exception text with stack, unlike Cleanup, which traces only the
                // message.
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}
