// Stand-in for Unity's main-thread synchronization context: await continuations run on the player loop, and an exception
// escaping an async void method is logged instead of ending the process.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    sealed class MainThreadContext : SynchronizationContext
    {
        static readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static MainThreadContext _instance;
        static int _mainThread;

        internal static void Install()
        {
            if (Current is MainThreadContext) return;
            _instance ??= new MainThreadContext();
            _mainThread = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(_instance);
        }
        internal static void Clear() { while (_queue.TryDequeue(out _)) { } }

        internal static void RunPending()
        {
            int n = _queue.Count;
            while (n-- > 0 && _queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == _mainThread) d(state);
            else { using var done = new ManualResetEventSlim(); Post(s => { try { d(s); } finally { done.Set(); } }, state); done.Wait(); }
        }
        public override SynchronizationContext CreateCopy() => this;
    }
}
