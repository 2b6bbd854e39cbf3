/*
 * Places a Furniture item that hangs on walls. Start arranges the four edge arrows and the width,
 * height and depth measurement lines around child corner markers. It then casts sideways rays from
 * the child Center and slides the object out of a registered wall that its rendered half-width
 * overlaps. MoveFurniture turns each touch into a ray and snaps the object onto the hit wall,
 * turning it to face along the wall normal. Start sets MovementMask, which the wall branch of
 * MoveFurniture reads.
 */
using UnityEngine;

public class WallObject : Furniture
{
    /// <summary>
    /// When true, MoveFurniture takes only x and z from a wall hit and keeps the current height.
    /// </summary>
    private bool _lockHeight = false;
    public bool LockHeight { 
        get 
        {
            return _lockHeight;
        }
        set
        {
            _lockHeight = value;
        }
    }
    public override void Start()
    {
        base.Start ();
        MovementType = MovementTypeEnum.Wall;
        // Selects layer 10 alone; the push-out rays in Start and the wall drag ray both use it.
        MovementMask = (1 << 10);

        // Midpoint of the two back corners: corners at (0,0,0) and (2,0,0) give (1,0,0). Every
        // Find here needs the named child, or reading .position throws.
        Vector3 center1 = (transform.Find ("LeftBackConner").position + ((transform.Find ("RightBackConner").position - transform.Find ("LeftBackConner").position) / 2));

        backArrow.transform.position = new Vector3 (center1.x, center1.y, center1.z - 0.01f);
        // The world position is set first, then the local z is scaled by 0.92, which pulls the
        // arrow toward the pivot along local z.
        backArrow.transform.localPosition = new Vector3(backArrow.transform.localPosition.x, backArrow.transform.localPosition.y, backArrow.transform.localPosition.z * 0.92f);
        backArrow.transform.localRotation = Quaternion.Euler (90.0f, 180.0f, 0.0f);

        // Reuses the back arrow's local x and z, so backArrow must be placed before this line; y
        // is the mesh bounds' half-height.
        forwardArrow.transform.localPosition = new Vector3(backArrow.transform.localPosition.x, _totalMeshFilterBounds.extents.y , backArrow.transform.localPosition.z * 0.92f);
        forwardArrow.transform.localRotation = Quaternion.Euler(-90.0f, 180.0f, 0.0f);

        Vector3 sidecenter2 = new Vector3 (transform.Find ("RightBackConner").position.x, transform.Find ("Center").position.y, transform.Find ("RightBackConner").position.z);
        
        rightArrow.transform.position = sidecenter2;
        // Scaling local x by 1.02 pushes the side arrow slightly outward from the pivot.
        rightArrow.transform.localPosition =  new Vector3(rightArrow.transform.localPosition.x * 1.02f, rightArrow.transform.localPosition.y, rightArrow.transform.localPosition.z * 0.92f);
        rightArrow.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 90.0f);

        leftArrow.transform.position = new Vector3(transform.Find("LeftBackConner").position.x, transform.Find("Center").position.y, transform.Find("LeftBackConner").position.z);
        leftArrow.transform.localPosition = new Vector3(leftArrow.transform.localPosition.x * 1.02f, leftArrow.transform.localPosition.y , leftArrow.transform.localPosition.z * 0.92f);
        leftArrow.transform.localRotation = Quaternion.Euler(0.0f, -90.0f, 90.0f);

        Transform Meaurements = Meaurement.transform;

        Meaurements.Find("WidthLine").position = new Vector3(Meaurements.Find("WidthLine").position.x, transform.Find("LeftBackConner").position.y , Meaurements.Find("WidthLine").position.z);
        Meaurements.Find("HeightLine").position = leftArrow.transform.position;
        Meaurements.Find("DepthLine").position = new Vector3(transform.Find("Center").position.x, transform.Find("LeftBackConner").position.y, transform.Find("LeftBackConner").position.z);

        Meaurements.Find("WidthLine/UICanvas/LeftStoper").position = transform.Find("LeftFrontConner").position;
        Meaurements.Find("WidthLine/UICanvas/RightStoper").position = transform.Find("RightFrontConner").position;

        Meaurements.Find("HeightLine/UICanvas/LeftStoper").position = transform.Find("LeftBackConner").position;
        // The top stopper takes forwardArrow's world height, so forwardArrow must already be
        // positioned.
        Meaurements.Find("HeightLine/UICanvas/RightStoper").position = new Vector3(transform.Find("LeftBackConner").position.x, forwardArrow.transform.position.y, transform.Find("LeftBackConner").position.z);
        
        // The LineRenderer endpoints are copied from the stoppers, so the stoppers must be moved
        // before these two calls.
        Meaurements.Find("HeightLine").GetComponent<LineRenderer>().SetPosition(0, Meaurements.Find("HeightLine/UICanvas/LeftStoper").position);
        Meaurements.Find("HeightLine").GetComponent<LineRenderer>().SetPosition(1, Meaurements.Find("HeightLine/UICanvas/RightStoper").position);

        Meaurements.Find("DepthLine/UICanvas/LeftStoper").position = transform.Find("LeftBackConner").position;
        Meaurements.Find("DepthLine/UICanvas/RightStoper").position = transform.Find("LeftFrontConner").position;

        // Each label is shifted 0.15 local units off its line so the text does not sit on it.
        Meaurements.Find("WidthLine/UICanvas/content").localPosition = new Vector3(Meaurements.Find("WidthLine/UICanvas/content").localPosition.x, Meaurements.Find("WidthLine/UICanvas/content").localPosition.y, Meaurements.Find("WidthLine/UICanvas/content").localPosition.z + 0.15f);
        Meaurements.Find("HeightLine/UICanvas/content").localPosition = new Vector3(Meaurements.Find("HeightLine/UICanvas/content").localPosition.x - 0.15f, Meaurements.Find("HeightLine/UICanvas/content").localPosition.y, Meaurements.Find("HeightLine/UICanvas/content").localPosition.z);
        Meaurements.Find("DepthLine/UICanvas/content").localPosition = new Vector3(Meaurements.Find("DepthLine/UICanvas/content").localPosition.x, Meaurements.Find("DepthLine/UICanvas/content").localPosition.y, Meaurements.Find("DepthLine/UICanvas/content").localPosition.z + 0.15f);

        // A new unparented object is created at Center on each Start run and is never removed
        // here.
        GameObject demoCenterPoint = new GameObject("Cebter");
        demoCenterPoint.transform.position = transform.Find("Center").position;

        RaycastHit selfHit;
        // If the first layer-10 hit to the right is a registered wall closer than half the render
        // width, the object overlaps it. With extents.x 0.5 and distance 0.2, it moves 0.3 along
        // -right, leaving Center 0.5 from the wall.
        if (Physics.Raycast(transform.Find("Center").position, transform.right, out selfHit, Mathf.Infinity, MovementMask))
        {
            foreach (Wall wall in Walls)
            {
                if (selfHit.transform.gameObject == wall.ByObject)
                {
                    if (selfHit.distance < TotalRenderersBounds.extents.x)
                    {
                        float ToMove = (TotalRenderersBounds.extents.x - selfHit.distance);
                        GameObject tempObject = new GameObject("rightRef");
                        tempObject.transform.position = selfHit.point;
                        Debug.Log(selfHit.distance.ToString() + " <right " + TotalRenderersBounds.extents.x.ToString());
                        transform.Translate(-transform.right * ToMove, Space.World);
                        // Returning skips the left-hand check, so Start makes at most one
                        // correction.
                        return;
                    }
                }
            }
        }
        // Mirror of the right-hand check: a hit on the left pushes the object along +right.
        if (Physics.Raycast(transform.Find("Center").position, -transform.right,out selfHit, Mathf.Infinity, MovementMask))
        {
            foreach (Wall wall in Walls)
            {
                if (selfHit.transform.gameObject == wall.ByObject)
                {
                    if (selfHit.distance < TotalRenderersBounds.extents.x)
                    {
                        float ToMove = (TotalRenderersBounds.extents.x - selfHit.distance);
                        GameObject tempObject = new GameObject("leftRef");
                        tempObject.transform.position = selfHit.point;
                        Debug.LogError(selfHit.distance.ToString() + " <left " + TotalRenderersBounds.extents.x.ToString());
                        transform.Translate(transform.right * ToMove, Space.World);
                        return;
                    }
                }
            }
        }
    }

    public override void MoveFurniture (TouchObject touchObject)
    {
        // _touchScreenOffset shifts the touch point before it becomes a ray.
        Ray ray = Camera.main.ScreenPointToRay(touchObject.Touch.position + _touchScreenOffset);
        RaycastHit hit;
        // In AR mode only layer 7 is hit, and the object takes the hit point and normal directly,
        // skipping the wall logic.
        if (ForAR)
        {
            LayerMask caseonlyMask;
            caseonlyMask = (1 << 7);
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, caseonlyMask.value))
            {
                transform.position = hit.point;
                transform.forward = hit.normal;
            }
            return;
        }
        if (MovementType == MovementTypeEnum.Wall && Physics.Raycast(ray, out hit, Mathf.Infinity, MovementMask))
        {
            // A normal with y above 0.9 faces nearly straight up, like a floor, so the object
            // stays where it is.
            if (hit.normal.y > 0.9f)
            {
                return;
            }
            // Records whether the hit object belongs to one of the Walls.
            bool found = false;
            foreach (Wall wall in Walls)
            {
                if (hit.transform.gameObject == wall.ByObject)
                {
                    found = true;
                    if (LockHeight)
                    {
                        transform.position = new Vector3(hit.point.x, transform.position.y, hit.point.z);
                    }
                    else
                    {
                        transform.position = AlignPosition(hit.point);
                    }
                    // Only a registered wall turns the object; it faces along the wall's surface
                    // normal.
                    transform.forward = hit.normal;
                    break;
                }
            }
            // A layer-10 hit that is not a registered wall still moves the object, but leaves its
            // rotation unchanged.
            if (!found)
            {
                transform.position = AlignPosition(hit.point);
            }
        }
    }
    /// <summary>
    /// These empty overrides do not call the base methods, so any trigger handling in Furniture
    /// does not run for this type.
    /// </summary>
    public override void OnTriggerEnter(Collider other)
    {
    }
    public override void OnTriggerExit(Collider other)
    {
    }
}
