// Stand-in for the TouchCreator helper (Assets.Plugins.TouchCreator): builds a UnityEngine.Touch from settable values.
using UnityEngine;

namespace Assets.Plugins.TouchCreator
{
    public class TouchCreator
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int fingerId { get; set; }

        public Touch Create() => new Touch
        {
            fingerId = fingerId,
            position = position,
            rawPosition = position,
            deltaPosition = deltaPosition,
            phase = phase,
            tapCount = 1
        };
    }
}
