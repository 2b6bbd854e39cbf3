using Assets.Plugins.TouchCreator;
using UnityEngine;

public class TouchToMouse : MonoBehaviour {

    public static TouchCreator lastFakeTouch;

    public static UnityEngine.Touch MouseTouch()
    {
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
            lastFakeTouch = new TouchCreator();
            lastFakeTouch.phase = TouchPhase.Ended;
            var temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.deltaPosition = temp - lastFakeTouch.position;
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 1;
        }
        else if (Input.GetMouseButton(0))
        {
            lastFakeTouch = new TouchCreator();
            lastFakeTouch.phase = TouchPhase.Moved;
            var temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.deltaPosition = temp;
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 1;
        }

        return lastFakeTouch.Create();
    }
}
