// Stand-in for Android.OS.Looper and Handler of Mono.Android: the app's main (UI) thread. Posted work runs
// one item at a time, in order, on one dedicated thread; activity lifecycle calls and broadcasts run there
// too, as on a device. As on Android, the thread has a SynchronizationContext (Post queues on the looper,
// Send runs there through Invoke), so an await begun on the main thread resumes on it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly Lazy<Looper> Main = new Lazy<Looper>(() => new Looper("main"), LazyThreadSafetyMode.ExecutionAndPublication);

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly object _idleLock = new object();
        int _pending;

        Looper(string name)
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = name };
            _thread.Start();
        }

        public static Looper MainLooper => Main.Value;

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>Raised (on the main thread) when posted work throws; the loop goes on.</summary>
        public static event EventHandler<Exception> UnhandledException;

        internal void Post(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (_idleLock) _pending++;
            _queue.Add(action);
        }

        /// <summary>Runs the action on this looper's thread and waits for it (at once when already there).</summary>
        public void Invoke(Action action)
        {
            if (IsCurrentThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Waits until every posted item has run, including items posted meanwhile.</summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            if (IsCurrentThread) throw new InvalidOperationException("WaitIdle cannot be called on the looper's own thread.");
            var deadline = DateTime.UtcNow + timeout;
            lock (_idleLock)
            {
                while (_pending > 0)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_idleLock, left)) return _pending == 0;
                }
            }
            return true;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                    UnhandledException?.Invoke(this, e);
                }
                finally
                {
                    lock (_idleLock)
                    {
                        _pending--;
                        Monitor.PulseAll(_idleLock);
                    }
                }
            }
        }
    }

    sealed class LooperContext : SynchronizationContext
    {
        readonly Looper _looper;
        public LooperContext(Looper looper) { _looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => _looper.Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;
        public Handler(Looper looper) { _looper = looper ?? throw new ArgumentNullException(nameof(looper)); }
        public bool Post(Action action) { _looper.Post(action); return true; }
    }
}
