/*
 * Builds a Touch from mouse button 0 on each call, using TouchCreator. Pressing gives Began,
 * holding gives Moved and releasing gives Ended, always with fingerId 1.
 */
using Assets.Plugins.TouchCreator;
using UnityEngine;

public class TouchToMouse : MonoBehaviour {

    /// <summary>
    /// Shared state: it holds the position that the next deltaPosition is measured from.
    /// </summary>
    public static TouchCreator lastFakeTouch;

    public static UnityEngine.Touch MouseTouch()
    {
        // GetMouseButtonDown is true only during the press frame, so the method must be called
        // every frame or the Began touch is missed.
        if (Input.GetMouseButtonDown(0))
        {
            lastFakeTouch = new TouchCreator();
            lastFakeTouch.phase = TouchPhase.Began;
            lastFakeTouch.deltaPosition = new Vector2(0, 0);
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 1;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            var temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // With no previous touch, the delta is zero.
            var previous = lastFakeTouch != null ? lastFakeTouch.position : temp;
            lastFakeTouch = new TouchCreator();
            lastFakeTouch.phase = TouchPhase.Ended;
            lastFakeTouch.deltaPosition = temp - previous;
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 1;
        }
        else if (Input.GetMouseButton(0))
        {
            var temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var previous = lastFakeTouch != null ? lastFakeTouch.position : temp;
            lastFakeTouch = new TouchCreator();
            lastFakeTouch.phase = TouchPhase.Moved;
            lastFakeTouch.deltaPosition = temp - previous;
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 1;
        }

        // When no button event fires, the previous fake touch is built again with its old phase.
        return lastFakeTouch.Create();
    }
}
