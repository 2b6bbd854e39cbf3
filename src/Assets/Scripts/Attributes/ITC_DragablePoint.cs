/*
 * Makes an object follow a finger: each drag callback moves its transform to the touch position,
 * touch-down only logs, and the other touch callbacks do nothing.
 */
using UnityEngine;

public class ITC_DragablePoint : MonoBehaviour, ITouchable, ITouchHandler
{
    public void OnTouchDown(TouchObject touchObject)
    {
        Debug.Log("OnTouchDown");
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        transform.position = touchObject.Touch.position;
    }

    public void OnTouchUp(TouchObject touchObject)
    {
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }
    public void OnTap()
    {
    }
}
