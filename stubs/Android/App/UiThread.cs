// Stand-in for Android's main thread and its Looper: one dedicated thread that runs posted work
// in order, with a SynchronizationContext that posts to it. An exception escaping a work item is
// logged as Android logs a crash of the main thread and kept for the host to show (TakeErrors).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Util;

namespace Android.App
{
    public static class UiThread
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly object IdleLock = new object();
        private static readonly List<string> ErrorList = new List<string>();
        private static int _pending;
        private static Thread _thread;

        public static bool IsCurrent => Thread.CurrentThread == _thread;

        public static void Start()
        {
            lock (IdleLock)
            {
                if (_thread != null)
                {
                    return;
                }
                _thread = new Thread(Loop) { Name = "main", IsBackground = true };
                _thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            lock (IdleLock)
            {
                _pending++;
            }
            Queue.Add(action);
        }

        /// <summary>Runs the action now when on the UI thread, else posts it there.</summary>
        public static void Run(Action action)
        {
            if (IsCurrent)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> func, int timeoutMs = Timeout.Infinite)
        {
            if (IsCurrent)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                done.Set();
            });
            if (!done.Wait(timeoutMs))
            {
                throw new TimeoutException("The UI thread did not answer within " + timeoutMs + " ms");
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public static void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>Waits until no posted work is queued or running; false on timeout.</summary>
        public static bool WaitIdle(int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (IdleLock)
            {
                while (_pending > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(IdleLock, left))
                    {
                        return _pending == 0;
                    }
                }
            }
            return true;
        }

        /// <summary>Unhandled exceptions of the UI thread since the last call.</summary>
        public static List<string> TakeErrors()
        {
            lock (ErrorList)
            {
                var errors = new List<string>(ErrorList);
                ErrorList.Clear();
                return errors;
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n" + ex);
                    lock (ErrorList)
                    {
                        ErrorList.Add(ex.GetType().Name + ": " + ex.Message);
                    }
                }
                lock (IdleLock)
                {
                    _pending--;
                    Monitor.PulseAll(IdleLock);
                }
            }
        }

        private class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                UiThread.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
