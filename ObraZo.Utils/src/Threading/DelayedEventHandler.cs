using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace ObraZo.Utils.Threading
{
    /// <summary>
    /// Passes events on to a handler on the thread that created it (the user interface thread),
    /// a short while after they came, so that a burst of events gives one refresh
    /// (FullRefreshEventHandler) instead of one per event. Events that Filter refuses, and events
    /// while not Enabled, are dropped. Created on a thread without a synchronization context, it
    /// passes each event on at once.
    /// </summary>
    public class DelayedEventHandler<TEventArgs> : IDisposable where TEventArgs : EventArgs
    {
        private const int DelayInMilliseconds = 100;

        private readonly EventHandler<TEventArgs> handler;
        private readonly SynchronizationContext context;
        private readonly List<KeyValuePair<object, TEventArgs>> pending = new List<KeyValuePair<object, TEventArgs>>();
        private readonly PropertyChangedEventHandler propertyChangedEventHandler;
        private Timer timer;

        public DelayedEventHandler(EventHandler<TEventArgs> handler)
        {
            this.handler = handler;
            context = SynchronizationContext.Current;
            propertyChangedEventHandler = (sender, e) => Handle(sender, (TEventArgs)(EventArgs)e);
            Enabled = true;
            if (context != null)
            {
                timer = new Timer(state => Flush());
            }
        }

        public Func<object, TEventArgs, bool> Filter { get; set; }

        public EventHandler<TEventArgs> FullRefreshEventHandler { get; set; }

        public bool Enabled { get; set; }

        public static implicit operator PropertyChangedEventHandler(DelayedEventHandler<TEventArgs> delayedEventHandler)
        {
            return delayedEventHandler.propertyChangedEventHandler;
        }

        public void Handle(object sender, TEventArgs e)
        {
            if (!Enabled || (Filter != null && !Filter(sender, e)))
            {
                return;
            }
            if (timer == null)
            {
                handler(sender, e);
                return;
            }
            lock (pending)
            {
                pending.Add(new KeyValuePair<object, TEventArgs>(sender, e));
                timer.Change(DelayInMilliseconds, Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            Enabled = false;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void Flush()
        {
            KeyValuePair<object, TEventArgs>[] events;
            lock (pending)
            {
                events = pending.ToArray();
                pending.Clear();
            }
            if (events.Length == 0)
            {
                return;
            }
            context.Post(state =>
            {
                if (!Enabled)
                {
                    return;
                }
                if (events.Length > 1 && FullRefreshEventHandler != null)
                {
                    var last = events[events.Length - 1];
                    FullRefreshEventHandler(last.Key, last.Value);
                    return;
                }
                foreach (var e in events)
                {
                    handler(e.Key, e.Value);
                }
            }, null);
        }
    }
}
