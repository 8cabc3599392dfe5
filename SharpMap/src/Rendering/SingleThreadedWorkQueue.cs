/*
 * Runs queued actions one at a time, in order, on a single background thread that is started in
 * the constructor. Callers on any thread add work with Enqueue and can compare their own thread id
 * with GetThreadId.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace SharpMap.Rendering
{
    public class SingleThreadedWorkQueue
    {
        private readonly BlockingCollection<Action> renderQueue;
        private readonly Thread thread;

        public SingleThreadedWorkQueue(string threadName)
        {
            renderQueue = new BlockingCollection<Action>();

            // render loop
            thread = new Thread(WorkLoop) {Name = threadName, IsBackground = true};
            // As a background thread it does not keep the process alive, and the loop has no exit.
            thread.Start();
        }

        private void WorkLoop()
        {
            while (true)
            {
                try
                {
                    // Take blocks while the queue is empty, so the thread waits without spinning.
                    var action = renderQueue.Take();
                    action();
                }
                catch (Exception e)
                {
                    // A failing action is written to the console and the loop goes on with the
                    // next one; the caller is not told.
                    Console.WriteLine(e);
                }
            }
        }

        public void Enqueue(Action action)
        {
            renderQueue.Add(action);
        }

        public int GetThreadId()
        {
            return thread.ManagedThreadId;
        }
    }
}
