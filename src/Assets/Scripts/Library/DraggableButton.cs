// Project class missing from the sources, rewritten from its caller (InputManager keeps it as the touch handler while it is dragged over UI and across finger-count changes).
using System;
using UnityEngine;

/// <summary>
/// A UI button that is dragged out into the scene: while the finger moves it follows the finger,
/// and when the finger is lifted away from it DropAction gets the release touch (its RaycastHit is
/// the scene point under the finger). The button then goes back to where it was.
/// </summary>
public class DraggableButton : MonoBehaviour, ITouchable
{
    /// <summary>Called with the release touch when the button was dragged and let go away from itself.</summary>
    public Action<TouchObject> DropAction;

    /// <summary>Screen pixels the finger must move before the button starts to follow it.</summary>
    public float DragThreshold = 20f;

    private bool _pressed;
    private bool _dragging;
    private Vector3 _homePosition;
    private Vector2 _downPosition;

    public void OnTap()
    {
    }

    public void OnTouchDown(TouchObject touchObject)
    {
        _pressed = true;
        _dragging = false;
        _homePosition = transform.position;
        _downPosition = touchObject.Touch.position;
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        if (!_pressed)
        {
            return;
        }

        Vector2 position = touchObject.Touch.position;
        if (!_dragging && Vector2.Distance(position, _downPosition) < DragThreshold)
        {
            return;
        }

        _dragging = true;
        transform.position = new Vector3(position.x, position.y, _homePosition.z);
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
        Release(touchObject, !IsOverThis(touchObject));
    }

    public void OnTouchUp(TouchObject touchObject)
    {
        // lifted on the button itself: no drop
        Release(touchObject, false);
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }

    private void Release(TouchObject touchObject, bool drop)
    {
        if (!_pressed)
        {
            return;
        }

        bool dropped = _dragging && drop;
        _pressed = false;
        _dragging = false;
        transform.position = _homePosition;

        if (dropped && DropAction != null)
        {
            DropAction(touchObject);
        }
    }

    private bool IsOverThis(TouchObject touchObject)
    {
        return touchObject != null && touchObject.IsHit && touchObject.Is2D && touchObject.RaycastResult.gameObject == gameObject;
    }
}
