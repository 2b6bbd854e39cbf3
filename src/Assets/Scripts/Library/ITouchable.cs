// Project interface missing from the sources, rewritten from its callers (InputManager, FloorplanerController and the handlers that implement it).

/// <summary>
/// A scene or UI object that can be touched: InputManager and FloorplanerController find it with
/// GetComponent&lt;ITouchable&gt;() on the object under the finger and hand it the touches.
/// </summary>
public interface ITouchable : ITouchHandler
{
    void OnTap();
}
