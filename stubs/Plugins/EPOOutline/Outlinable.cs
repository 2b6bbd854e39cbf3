// Stand-in for the Easy Performant Outline plugin (namespace EPOOutline): Outlinable and OutlineTarget, kept as data (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EPOOutline
{
    /// <summary>Marks renderers to be outlined; the outline's look is kept in OutlineParameters.</summary>
    public class Outlinable : MonoBehaviour
    {
        [Serializable]
        public class OutlineProperties
        {
            public Color Color = Color.yellow;
            public float DilateShift = 1f;
            public float BlurShift = 1f;
        }

        [SerializeField] OutlineProperties outlineParameters = new OutlineProperties();
        [SerializeField] List<OutlineTarget> outlineTargets = new List<OutlineTarget>();

        public OutlineProperties OutlineParameters => outlineParameters;
        public List<OutlineTarget> OutlineTargets => outlineTargets;

        /// <summary>Adds the target unless it is null or already there.</summary>
        public bool TryAddTarget(OutlineTarget target)
        {
            if (target == null || outlineTargets.Contains(target)) return false;
            outlineTargets.Add(target);
            return true;
        }
    }

    /// <summary>One renderer (and submesh) of an Outlinable.</summary>
    [Serializable]
    public class OutlineTarget
    {
        [SerializeField] Renderer renderer;
        public int SubmeshIndex;

        public Renderer Renderer => renderer;

        public OutlineTarget(Renderer renderer, int submeshIndex = 0)
        {
            this.renderer = renderer;
            SubmeshIndex = submeshIndex;
        }
    }
}
