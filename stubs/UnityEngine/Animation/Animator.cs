// Stand-in for Unity's Animator: keeps the state the code plays and its parameters (no clips are animated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour, IScriptDescribed
    {
        readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        /// <summary>The name of the state last played.</summary>
        public string CurrentState { get; private set; }
        public void Play(string stateName) => CurrentState = stateName;
        /// <summary>
        /// Unity warns about a parameter the controller lacks and stores nothing; this stub stores
        /// any name.
        /// </summary>
        public void SetInteger(string name, int value) => _ints[name] = value;
        public int GetInteger(string name) => _ints.TryGetValue(name, out var v) ? v : 0;
        public string ScriptDescribe() => CurrentState == null ? "" : $"state=\"{CurrentState}\"";
    }
}
