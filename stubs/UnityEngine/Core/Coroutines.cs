// Stand-in for Unity's coroutine and yield types: Coroutine, WaitForSeconds(Realtime), WaitUntil/While, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitingOn;
        internal float _resumeAt;
        internal bool _done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1;
        public float waitTime { get; set; }
        /// <summary>
        /// There is no Reset override here, so Reset() leaves a started wait running; Unity's
        /// WaitForSecondsRealtime.Reset clears it.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0) _until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _until) return true;
                _until = -1;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    /// <summary>An operation that finishes later; subclasses (web requests, loads) report isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool _done;
        float _progress;
        Action<AsyncOperation> _completed;
        public virtual bool isDone => _done;
        public virtual float progress => _done ? 1f : _progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        internal void SetProgress(float p) => _progress = p;
        /// <summary>Marks the operation done and raises <see cref="completed"/>.</summary>
        protected internal void Finish()
        {
            if (_done) return;
            _done = true;
            var c = _completed; _completed = null;
            c?.Invoke(this);
        }
        /// <summary>Polled once a frame by the player loop while a coroutine waits on it.</summary>
        protected internal virtual void Poll() { }
    }
}
