/*
 * Collects PropertyChanged notifications and replays them in batches from a 100 ms Windows Forms
 * timer, so repeated changes of one property on one sender between ticks are raised once;
 * CacheEvent fills the pending list and Tick drains it to SendPropertyChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ObraZo.Controls.Swf
{
    public class UpdateBuffer
    {
        private bool shouldSendUpdate;
        private readonly Timer timer;
        private readonly IList<SenderEventArgsPair> cachedEvents;

        public UpdateBuffer()
        {
            shouldSendUpdate = false;
            // Windows Forms timer ticks run on the thread that owns the message loop.
            timer = new Timer {Interval = 100};
            timer.Tick += (s, e) => Tick();
            timer.Enabled = true;
            timer.Start();

            cachedEvents = new List<SenderEventArgsPair>();
        }

        public void CacheEvent(object sender, PropertyChangedEventArgs args)
        {
            // Senders are matched by reference; for a duplicate, the first cached args are kept.
            if (!cachedEvents.Any(ev => ev.Sender == sender && ev.Args.PropertyName == args.PropertyName))
            {
                cachedEvents.Add(new SenderEventArgsPair {Args = args, Sender = sender});
                shouldSendUpdate = true;
            }
        }

        private void Tick()
        {
            if (shouldSendUpdate)
            {
                // With no subscriber, the pending list is kept while the flag is still reset, so
                // it is next raised only after another new event arrives.
                if (SendPropertyChanged != null)
                {
                    foreach (var cachedEvent in cachedEvents)
                    {
                        SendPropertyChanged(cachedEvent.Sender, cachedEvent.Args);
                    }
                    cachedEvents.Clear();
                }
                shouldSendUpdate = false;
            }
        }

        public event EventHandler<PropertyChangedEventArgs> SendPropertyChanged;
    }
}
