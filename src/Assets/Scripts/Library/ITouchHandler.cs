// Project interface missing from the sources, rewritten from its callers (InputManager, FloorplanerController and the handlers that implement it).

/// <summary>
/// Receives the touches that InputManager and FloorplanerController route to an object:
/// one finger (down, drag, drag end, up) and two fingers.
/// </summary>
public interface ITouchHandler
{
    void OnTouchDown(TouchObject touchObject);

    void OnTouchDrag(TouchObject touchObject);

    void OnTouchDragEnd(TouchObject touchObject);

    void OnTouchUp(TouchObject touchObject);

    void OnTwoTouch(TouchObject[] touchObjects);
}
