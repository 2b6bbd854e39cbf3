/*
 * Fits a flat ceiling panel, Root, between the walls around this object and lets the user resize
 * it with two pairs of drag handles. On Start, AutoFit raycasts to the walls on four sides,
 * centres Root and scales it to the gap minus Offset at each end. Dragging a handle in
 * AdjacentNodes moves it along this object's right axis and resizes Root's x; a handle in
 * WidthAdjacentNodes moves along forward and resizes z. Either kind of handle is pulled to a wall
 * when it comes near one. When the drag ends, UpdateNode puts the handles back on Root's named
 * child points.
 */
using Assets.Plugins.Math3D;
using UnityEngine;

public class LivingFalseCeiling : ScaleableObject
{
    public SpriteRenderer SelectedSprite;
    public float Offset = 0.3f; //line's left move or right move, offset between root center and root boundary

    private void Start()
    {
        AutoFit();
    }
    private void Update()
    {
    }
    public void SetOffset(float offset)
    {
        Offset = offset;
    }
    public  void ShowNode(bool show)
    {
        AdjacentNodes[0].transform.gameObject.SetActive(show);
        AdjacentNodes[1].transform.gameObject.SetActive(show);

        WidthAdjacentNodes[0].transform.gameObject.SetActive(show);
        WidthAdjacentNodes[1].transform.gameObject.SetActive(show);
    }

    /// <summary>
    /// The touch point is turned into a world point, flattened to y = 0 and projected onto the line
    /// through Root along this object's right axis, so the handle moves only sideways.
    /// </summary>
    public override void MoveNode(ObjectNode node, TouchObject touchObject)
    {
        Vector3 position = new Vector3(Camera.main.ScreenToWorldPoint(touchObject.Touch.position).x, 0, Camera.main.ScreenToWorldPoint(touchObject.Touch.position).z);
        position = Math3d.ProjectPointOnLine(Root.transform.position, transform.right, position);
        node.gameObject.transform.position = position;


        LayerMask mask = 1 << Layers.Wall;
        Vector3 pos = node.transform.position;
        //offset


        Vector3 rightRayPos = node.transform.position + node.transform.Find("dir").right * Root.transform.localScale.z / 2f;
        Vector3 leftRayPos = node.transform.position - node.transform.Find("dir").right * Root.transform.localScale.z / 2f;

        // Two rays run along the handle's dir child, starting half of Root's z scale out on either
        // side of the handle. A ray that hits nothing leaves distance 0, so Min is 0 and no wall
        // pull happens.
        Physics.Raycast(rightRayPos, node.transform.Find("dir").forward, out RaycastHit hitForward, Mathf.Infinity, mask);
        Physics.Raycast(leftRayPos, node.transform.Find("dir").forward, out RaycastHit hitForward2, Mathf.Infinity, mask);
        float disforward = Mathf.Min(hitForward.distance, hitForward2.distance);
        Debug.Log(disforward);
        // With Offset 0.3, a wall 0.2 away pulls the handle onto the wall. A wall 0.5 away moves
        // it 0.2, stopping 0.3 short, and a wall beyond 0.6 leaves it where it is.
        if (disforward > 0)
        {
            if (disforward <= Offset)
            {
                position = position + node.transform.Find("dir").forward * disforward;
                node.gameObject.transform.position = position;
            }
            else if (disforward <= Offset * 2)
            {
                position = position + node.transform.Find("dir").forward * disforward;
                position = position - node.transform.Find("dir").forward * Offset;
                node.gameObject.transform.position = position;
            }



        }

        //鍵線兩個點

        Vector3 pos1 = AdjacentNodes[0].transform.localPosition;
        Vector3 pos2 = AdjacentNodes[1].transform.localPosition;
        // Root's x centre and x scale follow the two handles: local positions -1 and 2 give centre
        // 0.5 and width 3. This is the full 3D distance between the handles, so any y or z
        // difference adds to the width.
        float distance = Vector3.Distance(pos1, pos2);

        //呢個意思係Lerp後會改左本身mousenodepoint嘅最終位置，咁就可以Lerp完再改返大細同位置
        //位置方法
        Vector3 objpos = Root.transform.localPosition;    // origianl
        Vector3 lerpPos = Vector3.Lerp(pos1, pos2, 0.5f);  // set to middle point
        objpos.x = lerpPos.x;
        Root.transform.localPosition = objpos;
        //大細方法
        Vector3 scale = Root.localScale;
        scale.x = distance;
        Root.transform.localScale = scale;
    }

    /// <summary>
    /// Works like MoveNode but along this object's forward axis. It spreads the wall rays by Root's
    /// x scale and sets Root's z centre and z scale from the WidthAdjacentNodes pair.
    /// </summary>
    public override void MoveNodeVertical(ObjectNode node, TouchObject touchObject)
    {
        Vector3 position = new Vector3(Camera.main.ScreenToWorldPoint(touchObject.Touch.position).x, 0, Camera.main.ScreenToWorldPoint(touchObject.Touch.position).z);
        position = Math3d.ProjectPointOnLine(Root.transform.position, transform.forward, position);
        node.gameObject.transform.position = position;

        //after node move
        LayerMask mask = 1 << Layers.Wall;
        Vector3 pos = node.transform.position;
        //offset


        Vector3 rightRayPos = node.transform.position + node.transform.Find("dir").right * Root.transform.localScale.x / 2f;
        Vector3 leftRayPos = node.transform.position - node.transform.Find("dir").right * Root.transform.localScale.x / 2f;

        Physics.Raycast(rightRayPos, node.transform.Find("dir").forward, out RaycastHit hitForward, Mathf.Infinity, mask);
        Physics.Raycast(leftRayPos, node.transform.Find("dir").forward, out RaycastHit hitForward2, Mathf.Infinity, mask);
        float disforward = Mathf.Min(hitForward.distance, hitForward2.distance);

        if (disforward > 0)
        {
            if (disforward <= Offset)
            {
                position = position + node.transform.Find("dir").forward * disforward;
                node.gameObject.transform.position = position;
            }
            else if (disforward <= Offset * 2)
            {
                position = position + node.transform.Find("dir").forward * disforward;
                position = position - node.transform.Find("dir").forward * Offset;
                node.gameObject.transform.position = position;
            }



        }

        //鍵線兩個點
        Vector3 pos1 = WidthAdjacentNodes[0].transform.localPosition;
        Vector3 pos2 = WidthAdjacentNodes[1].transform.localPosition;
        float distance = Vector3.Distance(pos1, pos2);

        //呢個意思係Lerp後會改左本身mousenodepoint嘅最終位置，咁就可以Lerp完再改返大細同位置
        //位置方法
        Vector3 objpos = Root.transform.localPosition;    // origianl
        Vector3 lerpPos = Vector3.Lerp(pos1, pos2, 0.5f);  // set to middle point
        objpos.z = lerpPos.z;
        Root.transform.localPosition = objpos;
        //大細方法
        Vector3 scale = Root.localScale;
        scale.z = distance;
        Root.transform.localScale = scale;
    }
    /// <summary>
    /// Moves SelectedSprite to Root and each handle to Root's child nodepoint1, nodepoint2,
    /// widthnodepoint1 or widthnodepoint2, so the handles follow Root after a resize. These
    /// children must exist, or Find returns null and the position access throws.
    /// </summary>
    public void UpdateNode()
    {
        Debug.Log("UpdateNode");
        Vector3 worldPos = Root.transform.localPosition;
        SelectedSprite.transform.position = Root.transform.position;
        AdjacentNodes[0].transform.position = Root.transform.Find("nodepoint1").position;
        AdjacentNodes[1].transform.position = Root.transform.Find("nodepoint2").position;

        WidthAdjacentNodes[0].transform.position = Root.transform.Find("widthnodepoint1").position;
        WidthAdjacentNodes[1].transform.position = Root.transform.Find("widthnodepoint2").position;
    }
    public override void DragEnd(TouchObject touchObject)
    {
        UpdateNode();
    }

    /// <summary>
    /// All four rays start at this object. A ray that misses leaves its hit point at the origin,
    /// and that point then enters the lengths and centres.
    /// </summary>
    public void AutoFit()
    {
        LayerMask mask = 1 << Layers.Wall;
        Physics.Raycast(transform.position, transform.forward, out RaycastHit HitForward, Mathf.Infinity, mask);
        Physics.Raycast(transform.position, -transform.forward, out RaycastHit HitBack, Mathf.Infinity, mask);

        Physics.Raycast(transform.position, -transform.right, out RaycastHit HitLeft, Mathf.Infinity, mask);
        Physics.Raycast(transform.position, transform.right, out RaycastHit HitRight, Mathf.Infinity, mask);

        // Each span loses Offset at both ends: hits at z 4 and z -2 give 6 - 0.6 = 5.4 with Offset
        // 0.3.
        float backWallLength = Vector3.Distance(HitForward.point, HitBack.point);
        float frontWallLength = Vector3.Distance(HitLeft.point, HitRight.point);
        backWallLength = backWallLength - Offset*2;
        frontWallLength = frontWallLength - Offset*2;
        Vector3 centerBack = Vector3.Lerp(HitForward.point, HitBack.point, 0.5f);
        Vector3 centerLeft = Vector3.Lerp(HitLeft.point, HitRight.point, 0.5f);
        Vector3 center = Vector3.Lerp(centerBack, centerLeft, 0.5f);
        // Root takes x from the left-right midpoint and z from the front-back midpoint in world
        // space. This lines up with the rays when this object's right and forward axes are world x
        // and z. Panel thickness is fixed at 0.1.
        Root.transform.transform.position = new Vector3(centerLeft.x, transform.position.y, centerBack.z);
        Root.transform.localScale = new Vector3(frontWallLength, 0.1f, backWallLength);
        Vector3 localPos = AdjacentNodes[0].transform.position;
        // Each handle sits Offset inside its hit point on the matching world axis.
        AdjacentNodes[0].transform.position = new Vector3(HitLeft.point.x + Offset, localPos.y, localPos.z);
        localPos = AdjacentNodes[1].transform.position;
        AdjacentNodes[1].transform.position = new Vector3(HitRight.point.x - Offset, localPos.y, localPos.z);

        localPos = WidthAdjacentNodes[0].transform.position;
        WidthAdjacentNodes[0].transform.position = new Vector3( localPos.x, localPos.y, HitBack.point.z + Offset);
        localPos = WidthAdjacentNodes[1].transform.position;
        WidthAdjacentNodes[1].transform.position = new Vector3(localPos.x, localPos.y , HitForward.point.z -Offset);

        // UpdateNode then moves the handles onto Root's child points and SelectedSprite onto Root.
        UpdateNode();
    }
}
