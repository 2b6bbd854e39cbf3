/*
 * Handles a door or window set into a wall, keeping its width, height and elevation in step with
 * its scaled Root mesh, its Gizmo sprite, its box colliders and the wall pieces that fill the
 * space above and below it. Width and height changes rescale in proportion to the stored Width and
 * Height, so those fields must match the current Root scale before SetWidth or SetHeight runs.
 * Moves and width changes keep the opening's centre on a segment along the parent wall, inset at
 * each end by half the width plus a border. A single static Selected reference ties selection,
 * highlighting and UI updates together, and touch drags move only the selected opening.
 */
using Assets.Plugins.Math3D;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorplanerWallOpening : MonoBehaviour, ITouchable, ITouchHandler
{
    /// <summary>
    /// The one opening currently selected across all instances; Select and Deselect keep it and the
    /// highlight sprite in step.
    /// </summary>
    public static FloorplanerWallOpening Selected;

    public FloorplanerWall ParentWall;
    public Transform TopWallPiece;
    public Transform BottomWallPiece;

    /// <summary>
    /// Current width in world units; SetWidth divides by it to get the rescale ratio, then
    /// overwrites it.
    /// </summary>
    public float Width;
    public float Height;
    /// <summary>
    /// Height of the opening's base above the floor, which is also the height of BottomWallPiece.
    /// </summary>
    public float Elevation;
    public string ParentWallName;

    public bool FlipedV = false;
    public bool FlipedH = false;
    public void Start()
    {
        // With the current width the ratio is 1, so scales stay the same, but the colliders,
        // texture tiling and position along the wall are still refreshed.
        this.SetWidth(Width);
    }

    /// <summary>
    /// With exactly one touch, raycasts from the touch point onto the Wall layer; if it hits a
    /// different wall, reparents the opening and takes that wall's rotation.
    /// </summary>
    private void CheckParentWall()
    {
        if (Input.touchCount != 1)
            return;

        FloorplanerWall newParent = null;
        RaycastHit raycastHit;
        if (Physics.Raycast(FloorplanerController.ActiveCameraController.CameraComponent.ScreenPointToRay(Input.touches[0].position), out raycastHit, Mathf.Infinity, LayerMask.GetMask(new string[] { "Wall" })))
        {
            newParent = raycastHit.collider.gameObject.GetComponent<FloorplanerWall>();
            if (newParent != ParentWall)
            {
                SetParentWall(newParent);
                this.transform.rotation = newParent.transform.rotation;
            }
        }

    }

    /// <summary>
    /// Unregisters from the parent wall's opening list and clears the selection so Selected keeps
    /// no reference to a destroyed opening.
    /// </summary>
    private void OnDestroy()
    {
        if (ParentWall != null)
            ParentWall.WallOpenings.Remove(this);
        Deselect();
    }

    public virtual String GetParentWallName() {
        return ParentWall.name;
    }
    /// <summary>
    /// Shrinks the opening when it is wider than the wall allows: width 3 with a maximum of 2.454
    /// clamps to 2.454 and rounds to 2.45. Otherwise SetWidth with the same width just re-centres
    /// and refreshes it.
    /// </summary>
    public void CheckFitWall()
    {
        float maxWallLength = ParentWall.GetMaxWallOpeningLength();
        if(Width > maxWallLength)
        {
            float FitLength = Mathf.Clamp(Width, 0.1f, ParentWall.GetMaxWallOpeningLength());
            FitLength = (float)Math.Round((double) FitLength,2);
            this.SetWidth(FitLength);
        }
        else
        {
            SetWidth(this.Width);

        }

    }
    /// <summary>
    /// Rescales in proportion: with Width 1 and a Root x scale of 0.5, SetWidth(2) gives a Root x
    /// scale of 1.0 and doubles the gizmo width.
    /// </summary>
    public void SetWidth(float width)
    {
        Transform root = this.transform.Find("Root");
        float newxScale = root.transform.localScale.x * width / Width;

        Vector3 newGizmoScale;
        newGizmoScale = this.transform.Find("Gizmo").localScale * width / Width;
        // Doors scale the gizmo's z by the same factor as x, keeping the swing sprite's
        // proportions; other openings keep their gizmo depth.
        if (this.GetComponent<FloorplanerDoor>())
        {
            this.transform.Find("Gizmo").localScale = new Vector3(newGizmoScale.x, 1, newGizmoScale.x);
        }
        else
        {
            this.transform.Find("Gizmo").localScale = new Vector3(newGizmoScale.x, 1, this.transform.Find("Gizmo").localScale.z);
        }
        root.localScale = new Vector3(newxScale, root.localScale.y, root.localScale.z);


        // Stored only after the ratios above are computed, because those ratios divide by the old
        // width.
        Width = width;


        // Each box collider on this object takes the new width as its x size; the other axes are
        // unchanged.
        BoxCollider[] boxColliders = this.transform.GetComponents<BoxCollider>();
        foreach (BoxCollider collider in boxColliders)
        {
            Vector3 newSize = collider.size;
            newSize.x = width;
            collider.size = newSize;
        }
        UpdateUV();
        // Clamps the centre onto the wall's axis, inset from each end by half the new width plus
        // WallOpeningBorder. For a wall 5 long and a width of 2, the segment reaches 1.5 minus the
        // border either side of the wall centre. Height is kept.
        Vector3 newPos = Math3d.ProjectPointOnLineSegment(ParentWall.transform.position - ParentWall.transform.right * ((ParentWall.transform.localScale.x / 2) - Width / 2 - FloorplanerWall.WallOpeningBorder),
                                         ParentWall.transform.position + ParentWall.transform.right * ((ParentWall.transform.localScale.x / 2) - Width / 2 - FloorplanerWall.WallOpeningBorder),
                                         this.transform.position);
        this.transform.position = new Vector3(newPos.x, this.transform.position.y, newPos.z);
    }

    /// <summary>
    /// Scales Root's y by the new height divided by the stored Height, then refits the top wall
    /// piece.
    /// </summary>
    public void SetHeight(float height)
    {
        Transform root = this.transform.Find("Root");
        float newyScale = root.transform.localScale.y * height / Height;
        root.localScale = new Vector3(root.localScale.x, newyScale, root.localScale.z);

        Height = height;

        // The top piece fills from the opening's top to the top of the wall: wall height 2.5,
        // elevation 0.9 and height 1.2 give a piece 0.4 tall centred at 2.3.
        TopWallPiece.localScale = new Vector3(TopWallPiece.localScale.x, ParentWall.transform.localScale.y - Elevation - Height, TopWallPiece.localScale.z);
        TopWallPiece.position = new Vector3(TopWallPiece.position.x, (ParentWall.transform.localScale.y + Elevation + Height) / 2, TopWallPiece.position.z);


        UpdateUV();
    }

    /// <summary>
    /// up and down are the gaps above and below the window: with wall height 2.5, up 0.4 and down
    /// 0.9, the window becomes 1.2 high. SetElevation runs last and recomputes the top piece with
    /// the new elevation, so the final layout is consistent even though SetHeight used the old one.
    /// </summary>
    public void UpdateWindowByUpAndDown(float up, float down)
    {
        float windowHeight = Floorplaner.Instance.WallHeight - up - down;
        SetHeight(windowHeight);
        SetElevation(down);
    }

    public void SetElevation(float elevation)
    {
        // The bottom piece fills from the floor up to the opening and is centred at half the
        // elevation.
        BottomWallPiece.localScale = new Vector3(BottomWallPiece.localScale.x, elevation, BottomWallPiece.localScale.z);
        BottomWallPiece.position = new Vector3(BottomWallPiece.position.x, elevation / 2, BottomWallPiece.position.z);

        // The opening's pivot sits at its base, so its y equals the elevation.
        this.transform.position = new Vector3(this.transform.position.x, elevation, this.transform.position.z);

        Elevation = elevation;

        TopWallPiece.localScale = new Vector3(TopWallPiece.localScale.x, ParentWall.transform.localScale.y - Elevation - Height, TopWallPiece.localScale.z);
        TopWallPiece.position = new Vector3(TopWallPiece.position.x, (ParentWall.transform.localScale.y + Elevation + Height) / 2, TopWallPiece.position.z);

        UpdateUV();
    }

    /// <summary>
    /// Does nothing unless this opening is the selected one, so OnDestroy and Delete can call it on
    /// an unselected opening without effect.
    /// </summary>
    public virtual void Deselect()
    {
        if (Selected != this)
            return;
        Selected = null;
        Highlight(false);
        FloorplanerController.Instance.UpdateUIOnDeselect(this);
    }

    public void Highlight(bool b)
    {
        this.transform.Find("Gizmo/Highlight_Sprite").gameObject.SetActive(b);
    }

    /// <summary>
    /// Slides the opening along its wall to the point nearest the touch hit, using the same inset
    /// segment as SetWidth and keeping its height. Without a parent wall the drag is ignored.
    /// </summary>
    public void Move(TouchObject touchRaycastHit)
    {
        Debug.Log("Trying to move door");
        if (ParentWall == null)
            return;
        Vector3 newPos = Math3d.ProjectPointOnLineSegment(ParentWall.transform.position - ParentWall.transform.right * ((ParentWall.transform.localScale.x / 2) - Width / 2 - FloorplanerWall.WallOpeningBorder),
                                                 ParentWall.transform.position + ParentWall.transform.right * ((ParentWall.transform.localScale.x / 2) - Width / 2 - FloorplanerWall.WallOpeningBorder),
                                                 touchRaycastHit.RaycastHit.point);
        this.transform.position = new Vector3(newPos.x, this.transform.position.y, newPos.z);
    }

    /// <summary>
    /// Moves this opening from the old wall's list to the new one, skipping duplicates, then aligns
    /// its rotation, position and depth with the wall.
    /// </summary>
    public void SetParentWall(FloorplanerWall wall)
    {
        if (ParentWall != null)
            ParentWall.WallOpenings.Remove(this);
        ParentWall = wall;
        if (!wall.WallOpenings.Contains(this))
            wall.WallOpenings.Add(this);
        UpdateTransform();
    }
    /// <summary>
    /// Looks for a wall by overlapping a box on the Wall layer, centred at height 1 with half the
    /// opening's local scale as its extents.
    /// </summary>
    public void SetParentWall()
    {
        if (ParentWall != null)
            ParentWall.WallOpenings.Remove(this);
        bool wallFound = false;

        GameObject testPos = new GameObject("Pos");
        testPos.transform.position = new Vector3(this.transform.position.x, 1, this.transform.position.z);

        Collider[] colliders = Physics.OverlapBox(new Vector3(this.transform.position.x, 1, this.transform.position.z), transform.localScale / 2, Quaternion.identity, LayerMask.GetMask(new string[] { "Wall" }));

        if (colliders.Length != 0)
        {
            foreach (Collider c in colliders)
            {
                if (c.gameObject.GetComponent<FloorplanerWall>() != null)
                {

                    // Compares yaw modulo 180, so walls facing opposite ways count as parallel.
                    // Each matching collider reparents in turn, so the last match wins.
                    float dirA = Math.Abs(this.transform.localEulerAngles.y) % 180;
                    float dirB = Math.Abs(c.transform.localEulerAngles.y) % 180;

                    if (dirA == dirB)
                    {

                        wallFound = true;
                        SetParentWall(c.gameObject.GetComponent<FloorplanerWall>());
                    }

                }
            }
            // With no parallel wall, falls back to the first overlapped collider that has a wall
            // component.
            if (!wallFound)
            {
                Collider col = colliders.FirstOrDefault((ow) => ow.GetComponent<FloorplanerWall>() != null);
                if (col != null)
                {
                    SetParentWall(col.GetComponent<FloorplanerWall>());
                }
            }
        }
        else
        {
            // An opening that overlaps no wall at all is deleted.
            Delete();
        }
        GameObject.Destroy(testPos);
    }

    /// <summary>
    /// Takes the wall's rotation, then moves along its own forward axis to the point nearest the
    /// wall centre. This centres it in the wall's thickness while keeping its place along the wall
    /// and its height.
    /// </summary>
    public void UpdateTransform()
    {
        this.transform.rotation = ParentWall.transform.rotation;
        Vector3 newPos = Math3d.ProjectPointOnLine(this.transform.position, this.transform.forward, ParentWall.transform.position);
        this.transform.position = new Vector3(newPos.x, this.transform.position.y, newPos.z);
        if (this.transform.Find("Root") == null)
            return;
        Vector3 newRootScale = this.transform.Find("Root").localScale;
        // The Root depth is set to the wall's thickness so the opening is as deep as the wall.
        newRootScale.z = ParentWall.transform.localScale.z;
        this.transform.Find("Root").localScale = newRootScale;
        this.UpdateUV();
    }

    /// <summary>
    /// Sets texture tiling on the top and bottom wall pieces to one tenth of their world scale, so
    /// a piece 2 wide and 0.4 tall gets (0.2, 0.04). This keeps texture density steady as the
    /// pieces resize. renderer.materials returns instances, so the edited array is assigned back.
    /// </summary>
    public void UpdateUV()
    {
        MeshRenderer topRenderer = TopWallPiece.GetComponentInChildren<MeshRenderer>();

        Material[] topMaterials = topRenderer.materials;
        Vector2 newUV = new Vector2(topRenderer.transform.lossyScale.x, topRenderer.transform.lossyScale.y);

        foreach (Material m in topMaterials)
        {
            m.mainTextureScale = newUV / 10;
        }
        topRenderer.materials = topMaterials;


        MeshRenderer bottomRenderer = BottomWallPiece.GetComponentInChildren<MeshRenderer>();

        Material[] bottomMaterials = bottomRenderer.materials;
        newUV = new Vector2(bottomRenderer.transform.lossyScale.x, bottomRenderer.transform.lossyScale.y);

        foreach (Material m in bottomMaterials)
        {
            m.mainTextureScale = newUV / 10;
        }
        bottomRenderer.materials = bottomMaterials;

    }

    public virtual void OnTap()
    {

    }

    /// <summary>
    /// Deselects any other selected opening first so only one is highlighted, then updates the UI
    /// and shows this opening's highlight.
    /// </summary>
    public virtual void Select()
    {
        if (Selected == this)
            return;
        if (Selected != null)
            Selected.Deselect();
        Selected = this;
        FloorplanerController.Instance.UpdateUIOnSelect(this);
        Highlight(true);

    }

    public virtual void OnTouchDown(TouchObject touchRaycastHit)
    {

    }

    /// <summary>
    /// Only the selected opening moves when dragged; a drag on any other opening does nothing.
    /// </summary>
    public void OnTouchDrag(TouchObject touchRaycastHit)
    {
        if (Selected != this)
            return;
        Move(touchRaycastHit);
    }

    public void OnTouchUp(TouchObject touchRaycastHit)
    {

    }

    public void OnTouchDragEnd(TouchObject touchRaycastHit)
    {
    }

    public void OnTwoTouch(TouchObject[] touchRaycastHits)
    {

    }
    /// <summary>
    /// Clears the selection before destroying; OnDestroy then removes the opening from its wall's
    /// list.
    /// </summary>
    public void Delete()
    {
        if (Selected == this)
            Deselect();
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Toggles the vertical flip on both the door gizmo and its highlight sprite so the two stay
    /// aligned.
    /// </summary>
    public void FlipV()
    {
        FlipedV = !FlipedV;
        this.transform.Find("Gizmo/Standard_door_Gizmo").GetComponent<SpriteRenderer>().flipY = FlipedV;
        this.transform.Find("Gizmo/Highlight_Sprite").GetComponent<SpriteRenderer>().flipY = FlipedV;
    }

    /// <summary>
    /// The horizontal flip applies only to the door gizmo sprite.
    /// </summary>
    public void FlipH()
    {
        FlipedH = !FlipedH;
        this.transform.Find("Gizmo/Standard_door_Gizmo").GetComponent<SpriteRenderer>().flipX = FlipedH;
    }

    /// <summary>
    /// Sets the width to the largest the wall allows, rounded to two decimals.
    /// </summary>
    public void ScaleToWall()
    {
        float maxDist = (float)Math.Round(ParentWall.GetMaxWallOpeningLength(), 2);
        SetWidth(maxDist);
    }
}
