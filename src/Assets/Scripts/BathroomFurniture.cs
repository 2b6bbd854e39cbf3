/*
 * Places bathroom furniture on the room floor and tells the scene's DesignController, found
 * through the ControllerContainer object, when horizontal dragging is allowed. For a piece
 * selected by the design, touch-down records the start pose and turns dragging off. Moves follow
 * floor raycast hits. Drag end hands the final hit and the recorded pose to
 * FurniturePlaceableChecker.SnapToClosestWall, then turns dragging back on at the new position.
 */
using UnityEngine;
using UnityEngine.Events;

public class BathroomFurniture : Furniture
{
    /// <summary>
    /// Only its presence is checked: a non-null wall makes Start enable horizontal dragging at the
    /// initial position.
    /// </summary>
    public Transform stickedWall;
    /// <summary>
    /// Position and facing captured at touch-down and passed to the wall snap at drag end.
    /// </summary>
    private Vector3 orgPos;
    private Vector3 orgForward;

    public override void Start()
    {
		base.Start();

        if (stickedWall != null)
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetHorizontalDraggable(true, transform.position);
    }
    
    public override void OnTouchDown(TouchObject touchObject) {
        if (!IsSelectedByDesign)
            return;
        ShowBoundsRenderer(true);
        // Screen gap between the object's projected position and the finger, added back to later
        // touch positions; e.g. object at (500,300) and touch at (480,310) give (20,-10).
        _touchScreenOffset = (Vector2)Camera.main.WorldToScreenPoint(transform.position) - touchObject.Touch.position;
        orgPos = transform.position;
        orgForward = transform.forward;
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetHorizontalDraggable(false, transform.position);
    }
    /// <summary>
    /// Asks the DesignController to drop this object through RemoveToiletObject before destroying
    /// it.
    /// </summary>
    public override void Remove() {
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().RemoveToiletObject(gameObject);
        Destroy(gameObject);
    }
    public override void OnTouchDragEnd(TouchObject touchObject) {
        if (!IsSelectedByDesign)
            return;
        
        Ray ray = Camera.main.ScreenPointToRay(touchObject.Touch.position + _touchScreenOffset);
        RaycastHit hitInfo;

        if (MovementType == MovementTypeEnum.Floor && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)MovementMask)) {

            GetComponent<FurniturePlaceableChecker>().SnapToClosestWall(Walls, hitInfo, orgPos, orgForward);
            SetDragArrow(false);
        }
        // Runs even when the ray misses, so dragging is re-enabled after every drag end of a
        // selected piece.
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetHorizontalDraggable(true, transform.position);
    }

    public override void MoveFurniture(TouchObject touchObject) {
        if (!IsSelectedByDesign)
            return;
        Ray ray = Camera.main.ScreenPointToRay(touchObject.Touch.position + _touchScreenOffset);
        RaycastHit hitInfo;
        if (MovementType == MovementTypeEnum.Floor && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)MovementMask)) {
            bool f = false;
            // Hits on anything that is not one of this piece's floors leave the position
            // unchanged.
            foreach (Floor floor in Floors) {
                if (hitInfo.transform.gameObject == floor.ByObject) {
                    f = true;
                    break;
                }
            }
            if (f) {
                // Objects on the Floor layer skip snapping and follow the raw hit point.
                if (gameObject.layer == LayerMask.NameToLayer("Floor")) {
                    transform.position = hitInfo.point;
                }
                else {
                    Furniture.SnappedInfo snappedPosition = GetSnappedPosition(hitInfo.point);
                    if (snappedPosition.Snapped) {
                        // A snapped point is used only if a ray cast down from 0.5 above it hits
                        // the room's first floor; otherwise the raw hit point is used.
                        if (Physics.Raycast(new Vector3(snappedPosition.SnappedPosition.x, snappedPosition.SnappedPosition.y +0.5f, snappedPosition.SnappedPosition.z), -transform.up, out var floorHitInfo, float.PositiveInfinity, (int)MovementMask) && floorHitInfo.transform.gameObject == ByRoom.GetFloorList()[0].ByObject) {
                            transform.position = snappedPosition.SnappedPosition;
                        }
                        else {
                            transform.position = hitInfo.point;
                        }
                    }
                    else {
                        transform.position = hitInfo.point;
                    }
                }
            }
        }
    }
}
