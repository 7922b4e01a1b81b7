// Stand-in for Xamarin.Forms.Platform.Android: the UI thread's Looper, as a queue run by whoever drives the app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The main loop of the thread that called Forms.Init (the UI thread): posted work and timers
    /// run only while someone runs the loop on that thread (RunOne, RunUntilIdle, RunUntil).
    /// Awaits on the UI thread resume here, through the SynchronizationContext Init installs.
    /// </summary>
    public static class MainLoop
    {
        sealed class Timer
        {
            public TimeSpan Due, Interval;
            public Func<bool> Tick;
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    MainLoop.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object gate = new object();
        static readonly Queue<Action> work = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>The UI thread: the thread that last called Forms.Init.</summary>
        public static Thread Thread { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>Makes the calling thread the UI thread.</summary>
        internal static void Install()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
        }

        /// <summary>Queues an action to run on the UI thread; callable from any thread.</summary>
        public static void Post(Action action)
        {
            lock (gate)
            {
                work.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs callback after interval, then again every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = clock.Elapsed + interval, Interval = interval, Tick = callback });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the next queued action, else the most overdue timer; false when neither is there.</summary>
        public static bool RunOne()
        {
            Action next = null;
            lock (gate)
            {
                if (work.Count > 0)
                    next = work.Dequeue();
                else
                {
                    Timer due = null;
                    foreach (var t in timers)
                        if (t.Due <= clock.Elapsed && (due == null || t.Due < due.Due))
                            due = t;
                    if (due != null)
                    {
                        timers.Remove(due);
                        next = () =>
                        {
                            if (due.Tick())
                                lock (gate)
                                {
                                    due.Due = clock.Elapsed + due.Interval;
                                    timers.Add(due);
                                }
                        };
                    }
                }
            }
            if (next == null)
                return false;
            next();
            return true;
        }

        /// <summary>Runs queued work and due timers until none is left; returns whether anything ran.</summary>
        public static bool RunUntilIdle()
        {
            var ran = false;
            while (RunOne())
                ran = true;
            return ran;
        }

        /// <summary>Runs the loop, waiting for work and timers, until condition holds (true) or timeout passes (false).</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = clock.Elapsed + timeout;
            while (true)
            {
                RunUntilIdle();
                if (condition())
                    return true;
                var left = end - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                WaitForWork(left);
            }
        }

        /// <summary>Blocks until work is queued or a timer is due (true), or timeout passes (false).</summary>
        public static bool WaitForWork(TimeSpan timeout)
        {
            lock (gate)
            {
                var end = clock.Elapsed + timeout;
                while (true)
                {
                    if (work.Count > 0)
                        return true;
                    var now = clock.Elapsed;
                    var next = end;
                    foreach (var t in timers)
                    {
                        if (t.Due <= now)
                            return true;
                        if (t.Due < next)
                            next = t.Due;
                    }
                    if (now >= end)
                        return false;
                    Monitor.Wait(gate, next - now);
                }
            }
        }
    }
}
