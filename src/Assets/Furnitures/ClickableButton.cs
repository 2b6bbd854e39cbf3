// Project class missing from the sources, rewritten from its caller (FurnitureHorizontalDraggable sets TouchDownAction on its remove button).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that acts as soon as it is touched: TouchDownAction runs on touch down, whether the
/// touch comes through InputManager (ITouchable) or through the event system (pointer down).
/// </summary>
public class ClickableButton : MonoBehaviour, ITouchable, IPointerDownHandler
{
    public Action TouchDownAction;

    private int _lastPressFrame = -1;

    public void OnTap()
    {
    }

    public void OnTouchDown(TouchObject touchObject)
    {
        Press();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Press();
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

    private void Press()
    {
        // one press can arrive by both routes in the same frame: act once
        if (_lastPressFrame == Time.frameCount)
        {
            return;
        }
        _lastPressFrame = Time.frameCount;

        if (TouchDownAction != null)
        {
            TouchDownAction();
        }
    }
}
