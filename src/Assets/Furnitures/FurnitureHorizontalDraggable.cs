/*
 * Gives a furniture piece a sideways drag handle with live distance readouts to the room walls.
 * Start caches the line renderers, the FurniturePlaceableChecker on Furniture and its bounds, and
 * wires the remove button. Each FixedUpdate places the remove button and three measure lines: one
 * across the furniture front and one from each back corner to the nearest room wall, labelled with
 * the distance times 1000. OnTouchDown stores the grab offset and start position; OnTouchDrag then
 * slides this handle across the furniture's facing, limited by wall raycasts through LimitStep,
 * and copies the result to Furniture. The Hit field is overwritten by both the measuring code and
 * the drag code.
 */
using System.Collections.Generic;
using UnityEngine;

public class FurnitureHorizontalDraggable : MonoBehaviour, ITouchable
{
    /// <summary>
    /// Height at which all three measure lines and their endpoints are drawn, so they lie in one
    /// horizontal plane whatever the heights of the corner markers.
    /// </summary>
    private float posY = 0.12f;
    /// <summary>
    /// Bit mask for physics layer 10 only; the wall raycasts in FixedUpdate and OnTouchDrag ignore
    /// colliders on every other layer.
    /// </summary>
    private int wallMark = 1 << 10; // wall marker
    public Transform Furniture; // gameobject of Furniture
    /// <summary>
    /// Adding this to later finger positions keeps the grabbed point under the finger, instead of
    /// snapping the handle's origin to the finger.
    /// </summary>
    private Vector2 _touchScreenOffset; // vector offset for smooth movement
    /// <summary>
    /// Reassigned to the FlatBase layer in every FixedUpdate where FrontCenter is set, so an
    /// Inspector value does not last.
    /// </summary>
    public LayerMask MovementMask; // floor layer for raycast
    public Camera cam2D; // main camera instance
    private GameObject Center; // Center of the furniture

    private Bounds allbounds;   // all bounds of the furniture
     private Vector3 extents;    // to get proper bounds in 3d space

    public LineRenderer LeftLine;   // left line for drawing distance between left wall and furniture
    public LineRenderer RightLine;  // right line for drawing distance between right wall and furniture
    public LineRenderer BodyLine;   // center line for drawing distance between left and right wall

    FurniturePlaceableChecker FPC;
    RaycastHit Hit;
    bool boxishit;
    RaycastHit R_Hit;
    RaycastHit L_Hit;

    /// <summary>
    /// Position after the last drag step. Comparing the new floor hit with it tells OnTouchDrag
    /// which way the finger moves along the sliding axis.
    /// </summary>
    private Vector3 oldPos; // to get difference between previous position

    /// <summary>
    /// The children LeftLine, RightLine, BodyLine and RemoveBtnCanvas/BG must exist, and Furniture
    /// must carry a FurniturePlaceableChecker. Otherwise Find or GetComponent returns null here and
    /// the lookups throw.
    /// </summary>
    void Start()
    {
        cam2D = Camera.main; // cam for raycast
        LeftLine = transform.Find("LeftLine").GetComponent<LineRenderer>(); // get line component
        RightLine = transform.Find("RightLine").GetComponent<LineRenderer>();
        BodyLine = transform.Find("BodyLine").GetComponent<LineRenderer>();

        LeftLine.startWidth = 0.02f;
        LeftLine.endWidth = 0.02f;
        RightLine.startWidth = 0.02f;
        RightLine.endWidth = 0.02f;

        BodyLine.startWidth = 0.02f;
        BodyLine.endWidth = 0.02f;

        FPC= Furniture.GetComponent<FurniturePlaceableChecker>(); // get FPC component

        Center = FPC.Center; // get center of the furniture

        allbounds = FPC.GetBounds(); // to get calculated bounds ( size ! == real size )
        
        // The button's touch-down handler removes the whole furniture through its
        // BathroomFurniture component, so Furniture must carry one.
        transform.Find("RemoveBtnCanvas/BG").GetComponent<ClickableButton>().TouchDownAction = ()=> { // On click remove btn
            Debug.LogError("RemoveBtnCanvas");

            Furniture.GetComponent<BathroomFurniture>().Remove(); // do remove
        };
    }


	/// <summary>
	/// The handle removes itself once the DesignController on ControllerContainer reports any
	/// RoomStep other than Pattern. If that object has no DesignController, the check is skipped.
	/// </summary>
	private void FixedUpdate()
	{
		// if that game object is not design controller scene current scene then do destroy 
		if (GameObject.Find("ControllerContainer").GetComponent<DesignController>() && GameObject.Find("ControllerContainer").GetComponent<DesignController>().RoomStep != DesignController.RoomStepEnum.Pattern)
		{
			// Destroy takes effect at the end of the frame, so the rest of this step still runs.
			Destroy(this.gameObject);
		}
		// All placement below reads the checker's FrontCenter, Center and corner markers.
		if (FPC.FrontCenter != null)
        {
            // place the remove button between the front and the center of the furniture
            transform.Find("RemoveBtnCanvas").position = new Vector3(FPC.FrontCenter.transform.position.x, allbounds.size.y + 0.2f, FPC.FrontCenter.transform.position.z) + (new Vector3(FPC.Center.transform.position.x, allbounds.size.y + 0.2f, FPC.Center.transform.position.z) - new Vector3(FPC.FrontCenter.transform.position.x, allbounds.size.y + 0.2f, FPC.FrontCenter.transform.position.z)) / 2;
            
            // Keeps the handle's axes aligned with the furniture. The label flips below read
            // transform.forward.
            transform.forward = Furniture.forward; // rotate on furniture's rotation

            MovementMask = LayerMask.GetMask("FlatBase"); // set movement raycast mask

            //calculate body line positions
            BodyLine.transform.position = new Vector3(FPC.FrontCenter.transform.position.x, posY, FPC.FrontCenter.transform.position.z);
            BodyLine.SetPosition(0,new Vector3( FPC.LeftFrontConner.transform.position.x,posY, FPC.LeftFrontConner.transform.position.z));
            BodyLine.SetPosition(1,new Vector3( FPC.RightFrontConner.transform.position.x,posY, FPC.RightFrontConner.transform.position.z));

            // set bodyline text
            TMPro.TextMeshProUGUI bodyText = BodyLine.transform.Find("UICanvas/content").GetComponent<TMPro.TextMeshProUGUI>();
            // Width of the bounds times 1000 with no decimals; for example, a size.x of 0.6 shows
            // as 600. The bounds were taken once in Start, so this figure is not recomputed here.
            bodyText.text = (allbounds.size.x*1000).ToString("F0");

            // set bodyline start end stoppers
            BodyLine.transform.Find("UICanvas/LeftStoper").position = BodyLine.GetPosition(0);
            BodyLine.transform.Find("UICanvas/RightStoper").position = BodyLine.GetPosition(1);

            #region Active
            Vector3 rightroundpos;
            float dist;

            rightroundpos = new Vector3(FPC.RightBackConner.transform.position.x, FPC.RightBackConner.transform.position.y + 0.3f, FPC.RightBackConner.transform.position.z); // raise high for hit wall object
            // Only the first collider on the wall layer counts. If it is not one of this
            // furniture's room walls, hitwall stays false and the line is hidden, the same as when
            // nothing is hit.
            if (Physics.Raycast(rightroundpos, Center.transform.right, out Hit, Mathf.Infinity, wallMark)) // if right bounds ( right back coner) raycast wall
            {
                bool hitwall = false;
                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList()) // comparing with wall list in room
                {
                    if (Hit.transform.gameObject == item.ByObject) // if hitter wall object == compare wall list wall 
                    {
                        Debug.DrawRay(rightroundpos, Center.transform.right * Hit.distance, Color.yellow);
                        hitwall = true;
                        //set right line positions
                        RightLine.transform.position = new Vector3(rightroundpos.x, posY, rightroundpos.z) + (new Vector3(Hit.point.x, posY, Hit.point.z) - new Vector3(rightroundpos.x, posY, rightroundpos.z))/2;
                        RightLine.SetPosition(0, new Vector3(rightroundpos.x, posY, rightroundpos.z));
                        RightLine.SetPosition(1, new Vector3(Hit.point.x, posY, Hit.point.z));

                        //right line text
                        TMPro.TextMeshProUGUI content1 = RightLine.transform.Find("UICanvas/content").GetComponent<TMPro.TextMeshProUGUI>();
                        
                        // Distance from the raised corner to the hit, times 1000; a wall 0.35 away
                        // reads 350.
                        content1.text = (Hit.distance*1000).ToString("F0");

                        // set stopper positions
                        RightLine.transform.Find("UICanvas/LeftStoper").position = RightLine.GetPosition(0);
                        RightLine.transform.Find("UICanvas/RightStoper").position = RightLine.GetPosition(1);
                        
                        // rotate right line for direction 
                        if (transform.forward.z > 0)
                        {
                            RightLine.transform.Find("UICanvas/content").localRotation = Quaternion.Euler(0,0,180);
                        }
                        else
                        {
                            RightLine.transform.Find("UICanvas/content").localRotation = Quaternion.Euler(0, 0, 0);
                        }
                        break;
                    }
                }


                if (hitwall == false)
                {
                    RightLine.gameObject.SetActive(false); // if no hit wall deactivate line
                }
                else
                {
                    RightLine.gameObject.SetActive(true); // else active line
                }
            }
            else
            {
                RightLine.gameObject.SetActive(false); // if no hit wall deactivate line
            }
            #endregion


            #region Reverse
            // This mirrors the right side. The ray leaves the left back corner along
            // -Center.right, and the label, endpoints and visibility follow the same rules.
            Vector3 leftroundpos = new Vector3(FPC.LeftBackConner.transform.position.x, FPC.LeftBackConner.transform.position.y + 0.3f, FPC.LeftBackConner.transform.position.z); // raise high for hit wall object
            if (Physics.Raycast(leftroundpos, -Center.transform.right, out Hit, Mathf.Infinity, wallMark)) // left hit
            {
                bool hitwall = false;
                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList()) // comparing with wall list in room
                {
                    if (Hit.transform.gameObject == item.ByObject) // if hitter wall object == compare wall list wall 
                    {
                        hitwall = true;
                        Debug.DrawRay(leftroundpos, -Center.transform.right * Hit.distance, Color.gray);
                        TMPro.TextMeshProUGUI content = LeftLine.transform.Find("UICanvas/content").GetComponent<TMPro.TextMeshProUGUI>();
                        content.text = (Hit.distance*1000).ToString("F0");

                           LeftLine.transform.position = new Vector3(leftroundpos.x, posY, leftroundpos.z)+(new Vector3(Hit.point.x,posY,Hit.point.z)-new Vector3(leftroundpos.x, posY, leftroundpos.z))/2;
                        LeftLine.SetPosition(0, new Vector3(leftroundpos.x, posY, leftroundpos.z));
                        LeftLine.SetPosition(1, new Vector3(Hit.point.x, posY, Hit.point.z));

                        LeftLine.transform.Find("UICanvas/LeftStoper").position = LeftLine.GetPosition(0);
                        LeftLine.transform.Find("UICanvas/RightStoper").position = LeftLine.GetPosition(1);
                        if (transform.forward.z > 0)
                        {
                            LeftLine.transform.Find("UICanvas/content").localRotation = Quaternion.Euler(0, 0, 180);
                        }
                        else
                        {
                            LeftLine.transform.Find("UICanvas/content").localRotation = Quaternion.Euler(0, 0, 0);
                        }
                        break;
                    }
                }


                if (hitwall == false)
                {
                    LeftLine.gameObject.SetActive(false);
                }
                else
                {
                    LeftLine.gameObject.SetActive(true);
                }
            }
            else
            {
                LeftLine.gameObject.SetActive(false);

            }
            #endregion
        }
    }

    /// <summary>
    /// Also seeds oldPos, which OnTouchDrag needs before its first call to tell the drag direction.
    /// </summary>
    public void OnTouchDown(TouchObject touchRaycastHit)
    {
        _touchScreenOffset = (Vector2)cam2D.WorldToScreenPoint(transform.position) - touchRaycastHit.Touch.position; // set offset
        oldPos = transform.position; // set old position
    }


    /// <summary>
    /// Nothing happens while the main camera object is inactive, or while the offset-corrected
    /// finger ray misses the MovementMask floor. Otherwise the floor hit is the target, and only
    /// one coordinate changes: z when the furniture faces along x, x when it faces along z. Each
    /// branch compares the target with oldPos to pick a direction. It then casts the left or right
    /// back-corner ray and moves only if that ray hits a room wall more than 0.1 away.
    /// </summary>
    public void OnTouchDrag(TouchObject touchRaycastHit)
    {
        if (cam2D.gameObject.activeSelf == true) // if camera is active
        {
            RaycastHit hit;
            if (Physics.Raycast(cam2D.ScreenPointToRay((Vector2)touchRaycastHit.Touch.position + _touchScreenOffset), out hit, Mathf.Infinity, MovementMask))
            {
                Vector3 rightroundpos = new Vector3(FPC.RightBackConner.transform.position.x, FPC.RightBackConner.transform.position.y + 0.3f, FPC.RightBackConner.transform.position.z);
                Vector3 leftroundpos = new Vector3(FPC.LeftBackConner.transform.position.x, FPC.LeftBackConner.transform.position.y + 0.3f, FPC.LeftBackConner.transform.position.z);

                // Only the four axis facings are handled. For any other facing no branch matches
                // and the handle stays where it is, though oldPos and Furniture.position are still
                // rewritten.
                if (Furniture.forward == new Vector3(1, 0, 0) || Furniture.forward == new Vector3(-1, 0, 0)) // for x axis
                {
                    if (Furniture.forward == new Vector3(-1, 0, 0))
                    {
                        // Facing -x: a lower target z uses the left ray and a higher one uses the
                        // right ray. An equal z moves nothing.
                        if (hit.point.z < oldPos.z) // normal direction
                        {
                            if (Physics.Raycast(leftroundpos, -Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                            {
                                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                                {
                                    // A wall 0.1 or closer blocks the move completely, since
                                    // LimitStep would get a zero or negative limit.
                                    if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                    {
                                        // Only z is replaced; x and y keep their values, so the
                                        // handle slides along one line.
                                        transform.position = new Vector3(transform.position.x, transform.position.y, LimitStep(transform.position.z, hit.point.z, Hit.distance));
                                        break;
                                    }
                                }
                            }
                        }
                        else if (hit.point.z > oldPos.z) // reverse direction
                        {
                            if (Physics.Raycast(rightroundpos, Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                            {
                                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                                {
                                    if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                    {
                                        transform.position = new Vector3(transform.position.x, transform.position.y, LimitStep(transform.position.z, hit.point.z, Hit.distance));
                                        break;
                                    }
                                }
                            }
                        }

                    }
                    else if (Furniture.forward == new Vector3(1, 0, 0))
                    {
                        // Facing +x the pairing is reversed: a higher target z uses the left ray
                        // and a lower one uses the right ray.
                        if (hit.point.z > oldPos.z) // normal direction
                        {
                            if (Physics.Raycast(leftroundpos, -Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                            {
                                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                                {
                                    if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                    {
                                        transform.position = new Vector3(transform.position.x, transform.position.y, LimitStep(transform.position.z, hit.point.z, Hit.distance));
                                        break;
                                    }
                                }
                            }
                        }
                        else if (hit.point.z < oldPos.z) // reverse direction
                        {
                            if (Physics.Raycast(rightroundpos, Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                            {
                                foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                                {
                                    if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                    {
                                        transform.position = new Vector3(transform.position.x, transform.position.y, LimitStep(transform.position.z, hit.point.z, Hit.distance));
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
                else if (Furniture.forward == new Vector3(0, 0, -1)) // for z axis
                {
                    // Facing -z: a higher target x uses the left ray and a lower one uses the
                    // right ray. Here x is the coordinate changed.
                    if (hit.point.x > oldPos.x) // normal direction
                    {
                        if (Physics.Raycast(leftroundpos, -Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                        {
                            foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                            {
                                if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                {
                                    transform.position = new Vector3(LimitStep(transform.position.x, hit.point.x, Hit.distance), transform.position.y, transform.position.z);
                                    break;
                                }
                            }
                        }
                    }
                    else if (hit.point.x < oldPos.x) // reverse direction
                    {
                        if (Physics.Raycast(rightroundpos, Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                        {
                            foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                            {
                                if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                {
                                    transform.position = new Vector3(LimitStep(transform.position.x, hit.point.x, Hit.distance), transform.position.y, transform.position.z);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (Furniture.forward == new Vector3(0, 0, 1))
                {
                    // Facing +z: a lower target x uses the left ray and a higher one uses the
                    // right ray.
                    if (hit.point.x < oldPos.x) // normal direction
                    {
                        if (Physics.Raycast(leftroundpos, -Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                        {
                            foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                            {
                                if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                {
                                    transform.position = new Vector3(LimitStep(transform.position.x, hit.point.x, Hit.distance), transform.position.y, transform.position.z);
                                    break;
                                }
                            }
                        }
                    }
                    else if (hit.point.x > oldPos.x) // reverse direction
                    {
                        if (Physics.Raycast(rightroundpos, Center.transform.right, out Hit, Mathf.Infinity, wallMark))
                        {
                            foreach (var item in Furniture.GetComponent<Furniture>().ByRoom.GetWallList())
                            {
                                if (Hit.distance > .1f && Hit.transform.gameObject == item.ByObject)
                                {
                                    transform.position = new Vector3(LimitStep(transform.position.x, hit.point.x, Hit.distance), transform.position.y, transform.position.z);
                                    break;
                                }
                            }
                        }
                    }
                }
                // oldPos takes the limited position, not the raw floor hit, so the next drag
                // compares against where the handle actually is.
                oldPos = transform.position;
                // The furniture follows on x and z but keeps its own height.
                Furniture.position = new Vector3(transform.position.x, Furniture.position.y, transform.position.z);
            }
        }

    }

    /// <summary>
    /// Moves from toward to by at most gap minus 0.1 either way, leaving a 0.1 margin to the
    /// measured wall. Example: from 2.0, to 2.5, gap 0.3 gives a limit of 0.2, so the step of 0.5
    /// is clamped to 0.2 and the result is 2.2. With to at 2.1, the step of 0.1 passes unchanged
    /// and the result is 2.1.
    /// </summary>
    private float LimitStep(float from, float to, float gap)
    {
        float limit = gap - .1f; // keep the same margin to the wall
        return from + Mathf.Clamp(to - from, -limit, limit);
    }

    /// <summary>
    /// Drag end, release, multi-touch and tap do nothing for this handle, so the position last set
    /// by OnTouchDrag stays.
    /// </summary>
    public void OnTouchDragEnd(TouchObject touchRaycastHit)
    {
    }

    public void OnTouchUp(TouchObject touchRaycastHit)
    {
    }

    public void OnTwoTouch(TouchObject[] touchRaycastHits)
    {
    }

    public void OnMultiTouchDown(TouchObject[] touchObject)
    {
    }

    public void OnMultiTouchDrag(TouchObject[] touchObject)
    {
    }

    public void OnMultiTouchUp(TouchObject[] touchObject)
    {
    }

    public void OnTap()
    {
    }
}
