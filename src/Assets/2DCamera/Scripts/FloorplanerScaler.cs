/*
 * Lets an object be dragged over the ground plane by touch and stretched along its right axis
 * through a node. Touch down stores the offset from the touch's world point to the object. Each
 * drag then places the object at the touch point minus that offset, so the object keeps its grip
 * instead of snapping its center under the finger. MoveNode keeps a node on the object's right
 * line, then widens and recenters Root and resizes the box collider to match.
 */
using UnityEngine;

public class FloorplanerScaler : ScaleableObject, ITouchable
{
    Vector3 offset;
    public float Width = 1000.00f; 
    public float lastAngle;
    float total2DRotation = 0f;
    float _totalFurnitureRotation = 0f;
    public const float RefWidth = 1000.00f;

    // Start is called before the first frame update
    void Start()
    {
        _totalFurnitureRotation = transform.localEulerAngles.y;

    }

    public void OnTap()
    {

    }

    public void OnTouchDown(TouchObject touchObject)
    {
        Debug.Log("OnTouchDown");

        // Only x and z are kept and y is zeroed, so dragging stays on the ground plane.
        offset = new Vector3(FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchObject.Touch.position).x-this.transform.position.x,
            0f,
            FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchObject.Touch.position).z - this.transform.position.z
        );


    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        Debug.Log("OnTouchDrag");

        Vector3 pos = new Vector3(FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchObject.Touch.position).x, 0, FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchObject.Touch.position).z);
        this.transform.position = pos-offset;
    }

    public void OnTouchUp(TouchObject touchObject)
    {
        Debug.Log("OnTouchUp");
        this.GetComponent<BoxCollider>().enabled = true;
    }
    public void OnTouchDragEnd(TouchObject touchObject)
    {
        Debug.Log("OnTouchUp");
        this.GetComponent<BoxCollider>().enabled = true;
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {

    }

    public override void MoveNode(ObjectNode node, TouchObject touchObject)
    {
        Vector3 pos = new Vector3(Camera.main.ScreenToWorldPoint(touchObject.Touch.position).x, 0, Camera.main.ScreenToWorldPoint(touchObject.Touch.position).z);
        // Projection keeps the node on the line through Root along the right axis, so the width
        // changes only in that direction.
        pos = Assets.Plugins.Math3D.Math3d.ProjectPointOnLine(Root.transform.position, base.transform.right, pos);

        node.gameObject.transform.position = pos;
        float newWidth = CalNodeDistance();

        var localPos = Root.transform.localPosition;
        var centerPos = GetCenterPosition();
        localPos.x = centerPos.x;
        Root.transform.localPosition = localPos;

        var localScale = Root.localScale;
        localScale.x = newWidth;
        Root.localScale = localScale;
        GetComponent<BoxCollider>().size = Root.localScale;
        GetComponent<BoxCollider>().center = Root.localPosition;
    }
}
