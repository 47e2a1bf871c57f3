// Stand-in for the phone's main (UI) thread: one thread that runs posted work in order, and the
// synchronization context that brings awaits back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Phone
{
    /// <summary>
    /// Runs queued work in order on one background thread that is its own synchronization context;
    /// Invoke waits for the result and rethrows failures wrapped in InvalidOperationException,
    /// while failures of posted work are only printed.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            _queue.Add(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            Invoke(() => callback(state));
        }

        /// <summary>
        /// Runs the work on the main thread and waits for it; its exception is thrown here.
        /// </summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
            {
                return work();
            }

            var done = new ManualResetEventSlim();
            T result = default(T);
            Exception error = null;
            _queue.Add(() =>
            {
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }
            return result;
        }

        public void Invoke(Action work)
        {
            Invoke(() =>
            {
                work();
                return true;
            });
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Console.WriteLine("[phone] app error: " + e);
                }
            }
        }
    }
}
