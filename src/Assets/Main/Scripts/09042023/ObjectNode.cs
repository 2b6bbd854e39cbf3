/*
 * Drag handle that passes touch drags to ParentObject: MoveNode when isVertical is false,
 * MoveNodeVertical when true. Drag end and touch up both call DragEnd, and taps, touch down and
 * two-finger touches do nothing.
 */
using UnityEngine;

public class ObjectNode : MonoBehaviour, ITouchable, ITouchHandler
{

    public ScaleableObject ParentObject;
    public bool isVertical;
    public void OnTap()
    {
    }

    public void OnTouchDown(TouchObject touchObject)
    {
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        if(!isVertical)
        {
            ParentObject.MoveNode(this, touchObject);
        }
        else
        {
            ParentObject.MoveNodeVertical(this, touchObject);
        }
    }


    public void OnTouchDragEnd(TouchObject touchObject)
    {
        ParentObject.DragEnd(touchObject);
    }

    public void OnTouchUp(TouchObject touchObject)
    {
        ParentObject.DragEnd(touchObject);
    }
    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }
}
