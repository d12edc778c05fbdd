// Stand-in of Android.OS.Handler: posts work to a looper's queue, now or after a delay.
using System;

namespace Android.OS
{
    public class Handler
    {
        public Handler() : this(Looper.MyLooper() ?? throw new InvalidOperationException("No Looper on this thread."))
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Action action) => Looper.Queue.Enqueue(action, 0);

        public bool PostDelayed(Action action, long delayMillis) => Looper.Queue.Enqueue(action, delayMillis);
    }
}
