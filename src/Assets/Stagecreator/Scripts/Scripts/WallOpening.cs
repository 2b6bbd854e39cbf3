/*
 * Touch target whose tap, touch, drag and two-finger handlers are all empty, so touch events
 * delivered to it have no effect.
 */
using UnityEngine;

public class WallOpening : MonoBehaviour,ITouchable, ITouchHandler
{
    public void OnTap()
    {
    }

    public void OnTouchDown(TouchObject touchObject)
    {
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
    }

    public void OnTouchUp(TouchObject touchObject)
    {
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }
}
