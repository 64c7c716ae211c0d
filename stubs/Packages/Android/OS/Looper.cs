// Stand-in for Mono.Android's Looper: the app's main thread, running the work posted to it one item at a time, with a SynchronizationContext so awaits come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;

        public static Looper MainLooper { get; set; }

        public Thread Thread { get; }

        // When the last work item finished; with IsIdle it tells the Device the app is quiet.
        public DateTime LastActive { get; private set; } = DateTime.UtcNow;

        public bool IsIdle => pending == 0;

        // An uncaught exception on the main thread ends the app, as on a phone.
        public Exception Crash { get; private set; }

        public Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public void Post(Action action)
        {
            try
            {
                Interlocked.Increment(ref pending);
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref pending);
            }
        }

        // Runs the action on the main thread and waits for it, unless the app stops on the way.
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            while (!done.Wait(100) && Crash == null)
            {
            }
        }

        public void Quit()
        {
            queue.CompleteAdding();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                if (queue.IsAddingCompleted)
                {
                    break;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Crash = e;
                    Quit();
                }
                LastActive = DateTime.UtcNow;
                Interlocked.Decrement(ref pending);
            }
        }

        class MainContext : SynchronizationContext
        {
            readonly Looper looper;

            public MainContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Send(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
