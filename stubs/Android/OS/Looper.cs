// Stand-in of Android.OS.Looper and MessageQueue: the app's main thread. Prepare() makes the calling thread the
// main one (with a SynchronizationContext that posts to its queue, so await continuations come back to it);
// Loop() runs queued work and due timers on it until Quit().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class MessageQueue
    {
        readonly object _lock = new object();
        readonly List<(long Due, long Seq, Action Action)> _items = new List<(long, long, Action)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        long _seq;
        bool _quitting;

        internal long Now => _clock.ElapsedMilliseconds;

        /// <summary>True when no message is due now (queue empty or only later timers), as Android's isIdle().</summary>
        public bool IsIdle
        {
            get { lock (_lock) return _items.Count == 0 || _items[0].Due > Now; }
        }

        internal bool Enqueue(Action action, long delayMillis)
        {
            lock (_lock)
            {
                if (_quitting)
                    return false;
                // A delayed message counts from the current (partial) millisecond on, so it never runs before its delay.
                var item = ((delayMillis > 0 ? (long)Math.Ceiling(_clock.Elapsed.TotalMilliseconds) : Now) + Math.Max(0, delayMillis), _seq++, action);
                int i = _items.FindIndex(o => o.Due > item.Item1);
                _items.Insert(i < 0 ? _items.Count : i, item);
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        /// <summary>Next due action, waiting for it; null once Quit was called.</summary>
        internal Action Next()
        {
            lock (_lock)
            {
                while (!_quitting)
                {
                    if (_items.Count > 0 && _items[0].Due <= Now)
                    {
                        var action = _items[0].Action;
                        _items.RemoveAt(0);
                        return action;
                    }
                    Monitor.Wait(_lock, _items.Count > 0 ? (int)Math.Max(1, _items[0].Due - Now) : Timeout.Infinite);
                }
                return null;
            }
        }

        internal void Quit()
        {
            lock (_lock)
            {
                _quitting = true;
                _items.Clear();
                Monitor.PulseAll(_lock);
            }
        }
    }

    public sealed class Looper
    {
        [ThreadStatic]
        static Looper t_looper;

        Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public MessageQueue Queue { get; } = new MessageQueue();

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MyLooper() => t_looper;

        /// <summary>Makes the calling thread the app's main thread (a later Prepare on another thread replaces it).</summary>
        public static void Prepare()
        {
            t_looper = new Looper(Thread.CurrentThread);
            MainLooper = t_looper;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(t_looper));
        }

        /// <summary>Runs the queue of the calling thread's looper until Quit(). An exception the work throws ends
        /// the loop and comes out of Loop(), as an uncaught exception on a phone's main thread ends the app.</summary>
        public static void Loop()
        {
            var looper = t_looper ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            for (Action action; (action = looper.Queue.Next()) != null;)
                action();
        }

        public void Quit() => Queue.Quit();
    }

    /// <summary>SynchronizationContext of a looper thread: Post queues the work on the looper.</summary>
    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Queue.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                _looper.Queue.Enqueue(() => { try { d(state); } catch (Exception ex) { error = ex; } finally { done.Set(); } }, 0);
                done.Wait();
                if (error != null)
                    throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
