/*
 * Passes a touch-down on this object to the ITouchable three parents up, which must exist there.
 * Every other touch, drag, two-touch and tap callback does nothing.
 */
using UnityEngine;

public class Gizmo : MonoBehaviour, ITouchable, ITouchHandler
{
    public void OnTouchDown(TouchObject touchObject)
    {
        transform.parent.parent.parent.GetComponent<ITouchable>().OnTouchDown(touchObject);
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        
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
