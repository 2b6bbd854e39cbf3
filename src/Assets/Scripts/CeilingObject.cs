/*
 * Moves furniture along the ceiling (layer 11) instead of the floor. Start sets this movement
 * mode, raises the four drag arrows near the top of the mesh bounds and lays out the width, height
 * and depth measurement lines from child corner markers. FixedUpdate then keeps each line's
 * endpoints on its two stopper markers. A move casts the touch ray at the ceiling and then at
 * floor layer 8, lifting a floor hit straight up to the ceiling. When that floor hit is on one of
 * the piece's floors, this second pass decides the final position.
 */
using UnityEngine;

public class CeilingObject : Furniture
{
    private bool firstupdate = true;

    public override void Start()
    {
        base.Start();
        
        // Overrides whatever base.Start set, so drags raycast only against layer 11.
        MovementType = MovementTypeEnum.Ceiling;
        MovementMask = 1 << 11;
        // Each arrow is raised to 0.95 of the bounds half-height, keeping x and z; e.g. a
        // half-height of 0.2 gives local y 0.19.
        backArrow.transform.localPosition = new Vector3(backArrow.transform.localPosition.x, (_totalMeshFilterBounds.extents.y * 0.95f), backArrow.transform.localPosition.z);
        forwardArrow.transform.localPosition = new Vector3(forwardArrow.transform.localPosition.x, (_totalMeshFilterBounds.extents.y * 0.95f), forwardArrow.transform.localPosition.z);
        rightArrow.transform.localPosition = new Vector3(rightArrow.transform.localPosition.x, (_totalMeshFilterBounds.extents.y * 0.95f), rightArrow.transform.localPosition.z);
        leftArrow.transform.localPosition = new Vector3(leftArrow.transform.localPosition.x, (_totalMeshFilterBounds.extents.y * 0.95f), leftArrow.transform.localPosition.z);
        Transform measurement = Meaurement.transform;
        // The width line moves to the back-left corner's height, the height line to that corner at
        // the centre's height, and the depth line to the centre's x at that corner's height and
        // depth.
        measurement.Find("WidthLine").position = new Vector3(measurement.Find("WidthLine").position.x, transform.Find("LeftBackConner").position.y, measurement.Find("WidthLine").position.z);
        measurement.Find("HeightLine").position = new Vector3(transform.Find("LeftBackConner").position.x, transform.Find("Center").position.y, transform.Find("LeftBackConner").position.z);
        measurement.Find("DepthLine").position = new Vector3(transform.Find("Center").position.x, transform.Find("LeftBackConner").position.y, transform.Find("LeftBackConner").position.z);
        Transform widthLine = measurement.Find("WidthLine");
        Transform heightLine = measurement.Find("HeightLine");
        Transform depthLine = measurement.Find("DepthLine");
        // Width spans the two front corners, height runs from the back-left corner up to the
        // arrows' height, and depth runs from the back-left to the front-left corner.
        widthLine.Find("UICanvas/LeftStoper").position = transform.Find("LeftFrontConner").position;
        widthLine.Find("UICanvas/RightStoper").position = transform.Find("RightFrontConner").position;
        heightLine.Find("UICanvas/LeftStoper").position = transform.Find("LeftBackConner").position;
        heightLine.Find("UICanvas/RightStoper").position = new Vector3(transform.Find("LeftBackConner").position.x, forwardArrow.transform.position.y, transform.Find("LeftBackConner").position.z);
        // These are the starting endpoints; FixedUpdate rewrites them from the stoppers while the
        // measurement object is active.
        heightLine.GetComponent<LineRenderer>().SetPosition(0, transform.Find("LeftBackConner").position);
        heightLine.GetComponent<LineRenderer>().SetPosition(1, new Vector3(transform.Find("LeftBackConner").position.x, forwardArrow.transform.position.y, transform.Find("LeftBackConner").position.z));
        depthLine.Find("UICanvas/LeftStoper").position = transform.Find("LeftBackConner").position;
        depthLine.Find("UICanvas/RightStoper").position = transform.Find("LeftFrontConner").position;
        depthLine.GetComponent<LineRenderer>().SetPosition(0, transform.Find("LeftBackConner").position);
        depthLine.GetComponent<LineRenderer>().SetPosition(1, transform.Find("LeftFrontConner").position);

        // Each label's content is shifted locally: 0.15 on z for width, -0.15 on x for height, and
        // 0.2 on x plus 0.15 on z for depth.
        widthLine.Find("UICanvas/content").localPosition = new Vector3(widthLine.Find("UICanvas/content").localPosition.x, widthLine.Find("UICanvas/content").localPosition.y, widthLine.Find("UICanvas/content").localPosition.z + 0.15f);
        heightLine.Find("UICanvas/content").localPosition = new Vector3(heightLine.Find("UICanvas/content").localPosition.x - 0.15f, heightLine.Find("UICanvas/content").localPosition.y, heightLine.Find("UICanvas/content").localPosition.z);
        depthLine.Find("UICanvas/content").localPosition = new Vector3(depthLine.Find("UICanvas/content").localPosition.x + 0.2f , depthLine.Find("UICanvas/content").localPosition.y, depthLine.Find("UICanvas/content").localPosition.z + 0.15f);
        firstupdate = false;
    }

    public override void FixedUpdate() {
        // downTime counts fixed steps while the touch is held.
        if (isDown)
            downTime++;

        // Endpoints follow their stoppers only while the measurement object exists and is active,
        // and they are refreshed every fixed step.
        if (Meaurement != null && Meaurement.activeSelf) {
            Transform measurement = Meaurement.transform;
            /* 길이 end point 설정*/
            measurement.Find("WidthLine").GetComponent<LineRenderer>().SetPosition(0, measurement.Find("WidthLine/UICanvas/LeftStoper").position);
            measurement.Find("WidthLine").GetComponent<LineRenderer>().SetPosition(1, measurement.Find("WidthLine/UICanvas/RightStoper").position);
            measurement.Find("HeightLine").GetComponent<LineRenderer>().SetPosition(0, measurement.Find("HeightLine/UICanvas/LeftStoper").position);
            measurement.Find("HeightLine").GetComponent<LineRenderer>().SetPosition(1, measurement.Find("HeightLine/UICanvas/RightStoper").position);
            measurement.Find("DepthLine").GetComponent<LineRenderer>().SetPosition(0, measurement.Find("DepthLine/UICanvas/LeftStoper").position);
            measurement.Find("DepthLine").GetComponent<LineRenderer>().SetPosition(1, measurement.Find("DepthLine/UICanvas/RightStoper").position);

        }
    }


    /// <summary>
    /// The AR, ceiling and floor passes run one after another in a single call, so a later
    /// successful pass overwrites the position set by an earlier one.
    /// </summary>
    public override void MoveFurniture(TouchObject touchObject) {
        Ray ray = Camera.main.ScreenPointToRay(touchObject.Touch.position + _touchScreenOffset);
        RaycastHit hitInfo;

        if (ForAR) {
            // In AR mode the object is also placed on any layer 7 hit before the ceiling passes
            // run.
            int Layer = (1 << 7);
            if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, Layer))
                transform.position = hitInfo.point;
        }
        if (MovementType == MovementTypeEnum.Ceiling) {
            if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)MovementMask)) {
                Furniture.SnappedInfo snappedPosition = GetSnappedPosition(hitInfo.point);
                if (snappedPosition.Snapped) {
                    // A snapped point is accepted only if a ray down from 0.5 above it hits the
                    // room's first floor on layer 8. If that check fails, the position stays as it
                    // was instead of falling back to the raw hit.
                    if (Physics.Raycast(new Vector3(snappedPosition.SnappedPosition.x, snappedPosition.SnappedPosition.y + 0.5f, snappedPosition.SnappedPosition.z), -transform.up, out var floorHitInfo, float.PositiveInfinity, (int)(1 << 8))) {

                        if (floorHitInfo.transform.gameObject == ByRoom.GetFloorList()[0].ByObject) {
                            transform.position = snappedPosition.SnappedPosition;
                        }
                    }
                }
                else {
                    transform.position = hitInfo.point;
                }
            }
            // Floor pass: a hit on a floor that is not one of this piece's floors ends the method
            // and keeps whatever the ceiling pass set.
            if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (int)(1 << 8))) {
                bool f = false;
                foreach (Floor floor in Floors) {
                    if (hitInfo.transform.gameObject == floor.ByObject) {
                        f = true;
                        break;
                    }
                }
                if (!f) {
                    return;
                }
                // Casts straight up from the floor point to find the ceiling above it, then
                // applies the same snap check as the ceiling pass.
                if (Physics.Raycast(hitInfo.point, Vector3.up, out var roofHit, float.PositiveInfinity, (int)MovementMask)) {
                    Furniture.SnappedInfo snappedPosition = GetSnappedPosition(roofHit.point);
                    if (snappedPosition.Snapped) {
                        if (Physics.Raycast(new Vector3(snappedPosition.SnappedPosition.x, snappedPosition.SnappedPosition.y + 0.5f, snappedPosition.SnappedPosition.z), -transform.up, out var floorHitInfo, float.PositiveInfinity, (int)(1 << 8))) {
                            if (floorHitInfo.transform.gameObject == ByRoom.GetFloorList()[0].ByObject) {
                                transform.position = snappedPosition.SnappedPosition;
                                return;
                            }
                        }
                    } else {
                        transform.position = roofHit.point;
                    }
                }
                return;
            }
        }
    }
}
