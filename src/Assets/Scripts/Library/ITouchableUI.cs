// Project class missing from the sources, rewritten from its callers (MainController, DesignController, FloorplanerController add it; InputManager casts to it).
using UnityEngine;

/// <summary>
/// Makes an object touchable for InputManager: it is added to every UI RectTransform (MainController)
/// and to the scene objects that have no touch handler of their own (DesignController, FloorplanerController).
/// A touch on it is taken (so it does not fall through to the scene behind) and passed on to what the
/// object holds: another ITouchable on the same object, or a virtual joystick (Joystick_Port, or the preview's Joystick built on it);
/// failing those, a scene object's touch goes to the camera's handler and a UI element's ends here.
/// </summary>
public class ITouchableUI : MonoBehaviour, ITouchable
{
    public void OnTap()
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTap();
        }
    }

    public void OnTouchDown(TouchObject touchObject)
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTouchDown(touchObject);
            return;
        }

        Joystick_Port joystickPort;
        if (TryGetComponent(out joystickPort))
        {
            joystickPort.OnTouchDown(touchObject);
        }
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTouchDrag(touchObject);
            return;
        }

        Joystick_Port joystickPort;
        if (TryGetComponent(out joystickPort))
        {
            joystickPort.OnTouchDrag(touchObject);
        }
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTouchDragEnd(touchObject);
            return;
        }

        Joystick_Port joystickPort;
        if (TryGetComponent(out joystickPort))
        {
            joystickPort.OnTouchDragEnd(touchObject);
        }
    }

    public void OnTouchUp(TouchObject touchObject)
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTouchUp(touchObject);
            return;
        }

        Joystick_Port joystickPort;
        if (TryGetComponent(out joystickPort))
        {
            joystickPort.OnTouchUp(touchObject);
        }
    }

    /// <summary>
    /// Two fingers: a joystick keeps following the finger that is on it (InputManager turns the
    /// 3D camera with the other one); anything else gets the two touches.
    /// </summary>
    public void OnTwoTouch(TouchObject[] touchObjects)
    {
        ITouchable target = FindTouchable();
        if (target != null)
        {
            target.OnTwoTouch(touchObjects);
            return;
        }

        if (touchObjects == null || touchObjects.Length == 0)
        {
            return;
        }

        TouchObject own = TouchOnThis(touchObjects);

        Joystick_Port joystickPort;
        if (TryGetComponent(out joystickPort))
        {
            joystickPort.OnTouchDrag(own);
        }
    }

    /// <summary>
    /// The first other touch handler on this object (a component added before or after this one).
    /// </summary>
    private ITouchable FindTouchable()
    {
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            if (behaviour is ITouchableUI)
            {
                continue;
            }

            ITouchable touchable = behaviour as ITouchable;
            if (touchable != null)
            {
                return touchable;
            }
        }

        // a scene object (no RectTransform, e.g. a wall's mesh that a scan gave this component) holds no handler: its touch goes
        // to the camera's handler, as InputManager hands it a touch on an object that holds none
        if (Camera.main != null && Camera.main.gameObject != gameObject && GetComponent<RectTransform>() == null)
        {
            return Camera.main.GetComponent<ITouchable>();
        }

        return null;
    }

    private TouchObject TouchOnThis(TouchObject[] touchObjects)
    {
        foreach (TouchObject touchObject in touchObjects)
        {
            if (touchObject != null && touchObject.IsHit && touchObject.Is2D && touchObject.RaycastResult.gameObject == gameObject)
            {
                return touchObject;
            }
        }

        return touchObjects[0];
    }
}
