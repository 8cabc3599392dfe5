// A plain stand-in for the framework's host application, not the host itself: the log panel's
// log4net appender. Messages are written to a TextBox on the user interface thread; those that
// come before the panel exists wait until it does.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace XBeachG.Host
{
    internal sealed class TextBoxAppender : AppenderSkeleton
    {
        private const int MaximumLength = 200000;

        private readonly List<KeyValuePair<LoggingEvent, string>> pending = new List<KeyValuePair<LoggingEvent, string>>();
        private TextBox textBox;

        public TextBoxAppender()
        {
            // The panel shows the messages without the exceptions' stack traces (the console has them).
            var layout = new PatternLayout("%date{HH:mm:ss} %-5level %message%newline");
            layout.ActivateOptions();
            layout.IgnoresException = false;
            Layout = layout;
        }

        /// <summary>
        /// Called on the user interface thread for each message written to the panel.
        /// </summary>
        public Action<LoggingEvent> MessageShown { get; set; }

        public void Attach(TextBox box)
        {
            lock (pending)
            {
                textBox = box;
            }
            if (box.IsHandleCreated)
            {
                Flush();
            }
            else
            {
                box.HandleCreated += (sender, e) => Flush();
            }
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            var text = RenderLoggingEvent(loggingEvent);
            TextBox box;
            lock (pending)
            {
                box = textBox;
                if (box == null || !box.IsHandleCreated || box.IsDisposed)
                {
                    pending.Add(new KeyValuePair<LoggingEvent, string>(loggingEvent, text));
                    return;
                }
            }
            if (box.InvokeRequired)
            {
                box.BeginInvoke(() => Write(box, loggingEvent, text));
            }
            else
            {
                Write(box, loggingEvent, text);
            }
        }

        private void Flush()
        {
            KeyValuePair<LoggingEvent, string>[] messages;
            TextBox box;
            lock (pending)
            {
                messages = pending.ToArray();
                pending.Clear();
                box = textBox;
            }
            foreach (var message in messages)
            {
                Write(box, message.Key, message.Value);
            }
        }

        private void Write(TextBox box, LoggingEvent loggingEvent, string text)
        {
            if (box.IsDisposed)
            {
                return;
            }
            text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            if (box.TextLength + text.Length > MaximumLength)
            {
                box.Text = box.Text.Substring(box.TextLength / 2);
            }
            box.AppendText(text);
            box.SelectionStart = box.TextLength;
            box.ScrollToCaret();
            // Paints now, so that messages show while a model runs on this thread.
            box.Update();
            if (MessageShown != null)
            {
                MessageShown(loggingEvent);
            }
        }
    }
}
