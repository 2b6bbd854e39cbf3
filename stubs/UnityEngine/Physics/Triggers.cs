// Stand-in for Unity's trigger events: OnTriggerEnter/Stay/Exit(Collider) sent from each fixed physics step.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step finds the overlapping pairs (world bounds) of active, enabled colliders where at least one is a
    /// trigger and at least one has a Rigidbody (on itself or a parent), and sends the Enter/Stay/Exit messages to both
    /// objects (and to the Rigidbody's object when it is a parent). A pair that ends because a collider was disabled,
    /// deactivated or destroyed gets no Exit, as in Unity.
    /// </summary>
    static class PhysicsMessages
    {
        static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        static HashSet<(Collider, Collider)> _pairs = new HashSet<(Collider, Collider)>();

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Engine.PhysicsStep += Step;
            Engine.ResetHooks += Physics.Reset;
        }

        internal static void Register(Rigidbody rb) => _bodies.Add(rb);
        internal static void Clear() { _pairs.Clear(); _bodies.RemoveAll(b => b._destroyed); }

        struct Entry { public Collider C; public Bounds B; public Rigidbody Rb; public bool Trigger; }

        internal static void Step()
        {
            _bodies.RemoveAll(b => b._destroyed || b._gameObject == null || b._gameObject._destroyed);
            bool anyBody = false;
            foreach (var b in _bodies) if (!b._gameObject._isAsset && b._gameObject.activeInHierarchy) { anyBody = true; break; }
            if (!anyBody && _pairs.Count == 0) return;

            var current = new HashSet<(Collider, Collider)>();
            if (anyBody)
            {
                var cols = Physics.ActiveColliders();
                var all = new Entry[cols.Count];
                var keen = new List<int>();
                for (int i = 0; i < cols.Count; i++)
                {
                    all[i] = new Entry { C = cols[i], B = cols[i].bounds, Rb = cols[i].attachedRigidbody, Trigger = cols[i].isTrigger };
                    if (all[i].Trigger || all[i].Rb != null) keen.Add(i);
                }
                var isKeen = new bool[all.Length];
                foreach (var i in keen) isKeen[i] = true;
                foreach (var i in keen)
                    for (int j = 0; j < all.Length; j++)
                    {
                        if (j == i || isKeen[j] && j < i) continue;
                        Entry a = all[i], b = all[j];
                        if (!a.Trigger && !b.Trigger) continue;
                        if (a.Rb == null && b.Rb == null) continue;
                        if (a.Rb != null && a.Rb == b.Rb) continue;
                        if (a.B.Intersects(b.B)) current.Add(Key(a.C, b.C));
                    }
            }

            foreach (var p in current)
                Send(p.Item1, p.Item2, _pairs.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in _pairs)
                if (!current.Contains(p) && Live(p.Item1) && Live(p.Item2)) Send(p.Item1, p.Item2, "OnTriggerExit");
            _pairs = current;
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        static bool Live(Collider c) => c != null && c.enabled && c._gameObject != null && c._gameObject.activeInHierarchy;

        static void Send(Collider a, Collider b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }
        static void SendTo(Collider self, Collider other, string message)
        {
            if (!Live(self) || !Live(other)) return;
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
