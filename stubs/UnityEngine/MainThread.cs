// Stand-in for Unity's main-thread delivery: work done on other threads (network answers) is
// posted here and run by the frame loop, as Unity runs plug-in callbacks on its main thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class MainThread
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        static int pending;
        static int expected;

        /// <summary>Runs the action on the frame loop, at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            queue.Enqueue(action);
            bool awaited;
            lock (queue) { awaited = expected > 0; if (awaited) expected--; }
            if (awaited) EndPending();
            else signal.Release();
        }

        /// <summary>A message sent to this side that has not arrived yet: the frame loop waits for
        /// it, as for an operation in flight, until the next action is posted.</summary>
        public static void Expect()
        {
            lock (queue) expected++;
            BeginPending();
        }

        /// <summary>An operation in flight (an HTTP request, a socket opening): the frame loop lets
        /// real time pass for it before it advances simulated time.</summary>
        public static void BeginPending() { Interlocked.Increment(ref pending); }

        public static void EndPending() { Interlocked.Decrement(ref pending); signal.Release(); }

        public static int Pending { get { return Volatile.Read(ref pending); } }

        /// <summary>Forgets what was posted and not run, for a new start in the same process.</summary>
        internal static void Clear()
        {
            Action dropped;
            while (queue.TryDequeue(out dropped)) { }
            Volatile.Write(ref pending, 0);
            lock (queue) expected = 0;
        }

        /// <summary>Runs what was posted; while operations are in flight and nothing was posted,
        /// waits for them, at most <paramref name="maxWaitMs"/> of real time.</summary>
        internal static void Drain(int maxWaitMs)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(maxWaitMs);
            while (queue.IsEmpty && Pending > 0)
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !signal.Wait(left)) break;
            }
            Action action;
            while (queue.TryDequeue(out action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Base of yield instructions that keep a coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
