/*
 * Places a piece of furniture against room walls by casting rays from marker child objects. Setup
 * or the first SnapToClosestWall overload measures the renderer bounds and builds the Center,
 * corner and FrontCenter markers; every later raycast starts at Center, and the clearance maths
 * uses those bounds. isHitWall and CheckConner store per-side clearances between the bounds and
 * matching walls. The second SnapToClosestWall reads those stored values, so one of those two
 * methods must run before it. SnapDirection instead casts along a camera axis and attaches the
 * object to the listed wall it hits.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public class FurniturePlaceableChecker : MonoBehaviour
{
    /// <summary>
    /// Combined bounds of the furniture's renderers, in world space. Setup and the first
    /// SnapToClosestWall overload write it. Every clearance uses its extents, so it must be filled
    /// before isHitWall, CheckConner or SnapDirection's placement makes sense.
    /// </summary>
    Bounds allbounds;
    [SerializeField] public GameObject Center;
    [SerializeField] public GameObject FrontCenter;
    [SerializeField] public GameObject LeftBackConner;
    [SerializeField] public GameObject RightBackConner;
    [SerializeField] public GameObject LeftFrontConner;
    [SerializeField] public GameObject RightFrontConner;

    /// <summary>
    /// Clearance from the bounds face to a matching wall on each side, measured from Center. NaN
    /// means the ray hit nothing or hit no wall in Walls. A negative value means the bounds overlap
    /// that wall.
    /// </summary>
    float forwardDis;
    float backwardDis;
    float rightDis;
    float leftDis;

    /// <summary>
    /// Scratch list rebuilt by the second SnapToClosestWall; it holds only the non-NaN clearances.
    /// </summary>
    List<float> floatList;

    /// <summary>
    /// Walls used to accept a hit. A hit counts only when both the object and the recorded normal
    /// match. Assigned by both SnapToClosestWall overloads.
    /// </summary>
    public List<Wall> Walls;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Bounds is a struct, so callers receive a copy; changing it does not affect the stored
    /// bounds.
    /// </summary>
    public Bounds GetBounds()
    {
        return allbounds;
    }
    /// <summary>
    /// Returns true only when the ray from Center along the chosen camera axis first hits a wall in
    /// Walls with the same normal. Unknown strings fall back to the "Down" direction.
    /// </summary>
    public bool SnapDirection(string directionStr)
    {
        Vector3 vdirection;
        switch (directionStr)
        {
            
            case "Up":
                vdirection = Center.transform.position;
                vdirection = Camera.main.transform.up;
            break;
            case "Down":
                vdirection = Center.transform.position;
                vdirection = -Camera.main.transform.up;
                break;
            case "Right":
                vdirection = RightBackConner.transform.position;
                vdirection = Camera.main.transform.right;
                break;
            case "Left":
                vdirection = LeftBackConner.transform.position;
                vdirection = -Camera.main.transform.right;
            break;
            default:
                vdirection = Center.transform.position;
                vdirection = -Camera.main.transform.up;
                break;
        }

        RaycastHit hit;
        // Layer mask 1024 is a single bit, so only colliders on that one layer can stop the ray.
        int mask = 1024; 
        if (Physics.Raycast(Center.transform.position, vdirection, out hit, Mathf.Infinity, mask))
        {
            foreach (Wall item in Walls)
            {
                // Unity's Vector3 == is an approximate comparison, so tiny floating differences in
                // the normal still match.
                if(item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal )
                {
                    // The floor height is forced to 0 and the forward axis is set to the hit
                    // normal, which points out of the wall back toward Center.
                    transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                    transform.forward = hit.normal;
                    // Bathroom pieces remember the wall they are stuck to and get horizontal
                    // dragging enabled at the new spot. Floor furniture gets its scale reset
                    // before snapping, so GetSnappedPosition and AutoScale start from unit scale.
                    if (GetComponent<BathroomFurniture>())
                    {
                        GetComponent<BathroomFurniture>().stickedWall = hit.transform;
                        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetHorizontalDraggable(true,this.transform.position);
                    }else if (this.GetComponent<Furniture>() && this.GetComponent<Furniture>().MovementType == Furniture.MovementTypeEnum.Floor)
                    {
                        transform.localScale = Vector3.one;
                        Furniture.SnappedInfo snappedInfo = this.GetComponent<Furniture>().GetSnappedPosition(transform.position);
                        if (snappedInfo.Snapped)
                        {
                            transform.position = snappedInfo.SnappedPosition;

                        }
                        this.GetComponent<Furniture>().AutoScale();
                    }
                    
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Rebuilds the bounds and markers from scratch. Each existing marker is destroyed first, which
    /// makes the !Center check below true.
    /// </summary>
    public void Setup()
    {
        if (Center)
        {
            // DestroyImmediate removes the object at once, so the transform.Find calls below no
            // longer see it, and Unity's overloaded null check treats the field as empty.
            DestroyImmediate(Center);
        }
        if (LeftBackConner)
        {
            DestroyImmediate(LeftBackConner);
        }
        if (RightBackConner)
        {
            DestroyImmediate(RightBackConner);
        }
        if (LeftFrontConner)
        {
            DestroyImmediate(LeftFrontConner);
        }
        if (RightFrontConner)
        {
            DestroyImmediate(RightFrontConner);
        }
        if (!Center)
        {

            // The bounds start as a zero-size box at the pivot, so the pivot always lies inside
            // the result. Example: with the pivot at (0,0,0) and one renderer spanning x 1..2, the
            // bounds cover x 0..2.
            allbounds = new Bounds();
            allbounds.center = transform.position;
            foreach (Renderer item in gameObject.GetComponentsInChildren<Renderer>())
            {
                // Renderers on drag handles and on objects named "Plane" are excluded from the
                // furniture's measured size.
                if (!item.transform.GetComponent<FurnitureHorizontalDraggable>()&& item.name != "Plane")
                {
                    allbounds.Encapsulate(item.bounds);
                }
            }
            // This offset is measured along world axes. It is used as a local position, so it
            // matches only when the object is unrotated at unit scale. The first SnapToClosestWall
            // overload zeroes the rotation before doing the same computation.
            Vector3 centerLocalPos = allbounds.center - this.transform.position;
            if (transform.Find("Center"))
            {
                Center = transform.Find("Center").gameObject;
            }
            else
            {
                Center = new GameObject("Center");
                Center.transform.forward = this.transform.forward;
                Center.transform.SetParent(this.transform);
                Center.transform.localPosition = centerLocalPos;
            }
            if (transform.Find("LeftBackConner"))
            {
                LeftBackConner = transform.Find("LeftBackConner").gameObject;
            }
            else
            {
                LeftBackConner = new GameObject("LeftBackConner");
                LeftBackConner.transform.forward = this.transform.forward;
                LeftBackConner.transform.SetParent(this.transform);
                // centerLocalPos minus extents gives the minimum corner of the bounds on all three
                // axes.
                LeftBackConner.transform.localPosition = centerLocalPos - allbounds.extents;
                if (this.GetComponent<BathroomFurniture>() != null)
                {
                    // Bathroom pieces pin the back corner's z to 0.02 instead of the bounds'
                    // minimum z.
                    LeftBackConner.transform.localPosition = new Vector3(LeftBackConner.transform.localPosition.x, LeftBackConner.transform.localPosition.y, 0.02f);
                }
            }

            if (transform.Find("LeftFrontConner"))
            {
                LeftFrontConner = transform.Find("LeftFrontConner").gameObject;
            }
            else
            {
                LeftFrontConner = new GameObject("LeftFrontConner");
                LeftFrontConner.transform.forward = this.transform.forward;
                LeftFrontConner.transform.SetParent(this.transform);
                // The front corner keeps the back corner's x and y and takes the bounds' maximum
                // z.
                LeftFrontConner.transform.localPosition = new Vector3(LeftBackConner.transform.localPosition.x, LeftBackConner.transform.localPosition.y, centerLocalPos.z + allbounds.extents.z);
            }

            if (transform.Find("RightBackConner"))
            {
                RightBackConner = transform.Find("RightBackConner").gameObject;
            }
            else
            {
                RightBackConner = new GameObject("RightBackConner");
                RightBackConner.transform.forward = this.transform.forward;
                RightBackConner.transform.SetParent(this.transform);
                // The right corner mirrors the left x about the pivot. Example: centre x 0 and
                // extent x 0.5 give left -0.5 and right 0.5. This matches the bounds' right edge
                // only when the bounds are centred on the pivot in x.
                RightBackConner.transform.localPosition = new Vector3(System.Math.Abs(LeftBackConner.transform.localPosition.x), LeftBackConner.transform.localPosition.y, LeftBackConner.transform.localPosition.z);
            }
            if (transform.Find("RightFrontConner"))
            {
                RightFrontConner = transform.Find("RightFrontConner").gameObject;
            }
            else
            {
                RightFrontConner = new GameObject("RightFrontConner");
                RightFrontConner.transform.forward = this.transform.forward;
                RightFrontConner.transform.SetParent(this.transform);
                RightFrontConner.transform.localPosition = new Vector3(System.Math.Abs(LeftFrontConner.transform.localPosition.x), LeftFrontConner.transform.localPosition.y, LeftFrontConner.transform.localPosition.z);
            }

            if (transform.Find("FrontCenter"))
            {
                FrontCenter = transform.Find("FrontCenter").gameObject;
            }
            else
            {
                FrontCenter = new GameObject("FrontCenter");
                FrontCenter.transform.forward = this.transform.forward;
                FrontCenter.transform.SetParent(this.transform);
                // FrontCenter sits on the front face of the bounds, straight ahead of Center.
                FrontCenter.transform.localPosition = new Vector3(centerLocalPos.x, centerLocalPos.y, centerLocalPos.z + allbounds.extents.z);
            }

        }
    }
    
    /// <summary>
    /// Casts four rays from Center along its own axes and stores the clearances. Returns false only
    /// if some clearance is negative. Because NaN &lt; 0 is false, a side with no matching wall
    /// never causes failure.
    /// </summary>
    public  bool isHitWall()
    {
        RaycastHit hit;
        int mask = 1024;
        if (Physics.Raycast(Center.transform.position, Center.transform.forward, out hit, Mathf.Infinity, mask))
        {
            Debug.DrawRay(Center.transform.position, Center.transform.forward * hit.distance, Color.green);
            // A non-matching wall sets NaN, and the loop continues until a matching wall sets the
            // real value and breaks. With an empty Walls list the body never runs and the previous
            // value is kept.
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    // Subtracting the half-depth turns the distance from the middle into a
                    // distance from the face. Example: a hit at 0.4 with extents.z 0.5 gives -0.1,
                    // an overlap.
                    forwardDis = hit.distance - allbounds.extents.z;
                    break;
                }
                else
                    forwardDis = float.NaN;
            }
        }
        else
            forwardDis = float.NaN;
        if (Physics.Raycast(Center.transform.position, -Center.transform.forward, out hit, Mathf.Infinity, mask))
        {
            Debug.DrawRay(Center.transform.position, -Center.transform.forward * hit.distance, Color.red);
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    backwardDis = hit.distance - allbounds.extents.z;
                    break;
                }
                else
                    backwardDis = float.NaN;
            }
        }
        else
            backwardDis = float.NaN;

        if (Physics.Raycast(Center.transform.position, Center.transform.right, out hit, Mathf.Infinity, mask))
        {
            Debug.DrawRay(Center.transform.position, Center.transform.right * hit.distance, Color.blue);
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    // Side rays subtract the half-width instead of the half-depth.
                    rightDis = hit.distance - allbounds.extents.x;
                    break;
                }
                else
                    rightDis = float.NaN;
            }
        }
        else
            rightDis = float.NaN;

        if (Physics.Raycast(Center.transform.position, -Center.transform.right, out hit, Mathf.Infinity, mask))
        {
            Debug.DrawRay(Center.transform.position, -Center.transform.right * hit.distance, Color.yellow);
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    leftDis = hit.distance - allbounds.extents.x;
                    break;
                }
                else
                    leftDis = float.NaN;

            }
        }
        else
            leftDis = float.NaN;

        if (forwardDis < 0 || backwardDis < 0 || rightDis < 0 || leftDis < 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public void CalDis(RaycastHit rayhit)
    {
    }
    /// <summary>
    /// Measures the furniture and creates fresh markers, while Center is reused if it already
    /// exists. Each wall object also gains a new BoxCollider so the wall can be hit on later
    /// raycasts.
    /// </summary>
    public void SnapToClosestWall(List<Wall> walllist, Vector3 position)
    {
        Walls = walllist;
        foreach (Wall item in Walls)
        {
            item.ByObject.AddComponent<BoxCollider>().center = Vector3.zero;
        }
        Quaternion originalRotation = this.transform.rotation;

        // Renderer bounds are world-axis boxes. Zeroing the rotation makes them line up with the
        // furniture's own axes, so the offsets below are correct local positions. The original
        // rotation is restored at the end.
        this.transform.rotation = Quaternion.Euler(0, 0, 0);


        allbounds = new Bounds();
        allbounds.center = transform.position;

        foreach (Renderer item in gameObject.GetComponentsInChildren<Renderer>())
        {

            if (!item.transform.GetComponent<FurnitureHorizontalDraggable>())
            {
                allbounds.Encapsulate(item.bounds);
            }
        }

        Vector3 centerLocalPos = allbounds.center - this.transform.position;
        if (!Center)
        {
            Center = new GameObject("Center");
            Center.transform.forward = this.transform.forward;
            Center.transform.SetParent(this.transform);
            Center.transform.localPosition = centerLocalPos;
        }

        LeftBackConner = new GameObject("LeftBackConner");
        LeftBackConner.transform.forward = this.transform.forward;
        LeftBackConner.transform.SetParent(this.transform);
        LeftBackConner.transform.localPosition = centerLocalPos - allbounds.extents;
        // Here the back corner's z is pinned to 0.02 for every object, not just bathroom pieces.
        LeftBackConner.transform.localPosition = new Vector3(LeftBackConner.transform.localPosition.x, LeftBackConner.transform.localPosition.y, 0.02f);

        LeftFrontConner = new GameObject("LeftFrontConner");
        LeftFrontConner.transform.forward = this.transform.forward;
        LeftFrontConner.transform.SetParent(this.transform);
        LeftFrontConner.transform.localPosition = new Vector3(LeftBackConner.transform.localPosition.x, LeftBackConner.transform.localPosition.y, centerLocalPos.z + allbounds.extents.z);

        RightBackConner = new GameObject("RightBackConner");
        RightBackConner.transform.forward = this.transform.forward;
        RightBackConner.transform.SetParent(this.transform);
        RightBackConner.transform.localPosition = new Vector3(System.Math.Abs(LeftBackConner.transform.localPosition.x), LeftBackConner.transform.localPosition.y, LeftBackConner.transform.localPosition.z);

        RightFrontConner = new GameObject("RightFrontConner");
        RightFrontConner.transform.forward = this.transform.forward;
        RightFrontConner.transform.SetParent(this.transform);
        RightFrontConner.transform.localPosition = new Vector3(System.Math.Abs(LeftFrontConner.transform.localPosition.x), LeftFrontConner.transform.localPosition.y, LeftFrontConner.transform.localPosition.z);

        FrontCenter = new GameObject("FrontCenter");
        FrontCenter.transform.forward = this.transform.forward;
        FrontCenter.transform.SetParent(this.transform);
        FrontCenter.transform.localPosition = new Vector3(centerLocalPos.x, centerLocalPos.y, centerLocalPos.z + allbounds.extents.z);


        this.transform.rotation = originalRotation;
        Debug.Log("size" + allbounds.size);
    }
    /// <summary>
    /// Snaps to the wall at the smallest stored clearance, trying forward, backward, right and left
    /// in that order. If no branch lands on a wall, the original position and forward are restored.
    /// A BathroomFurniture component is required, since its room's wall list is read in every
    /// branch.
    /// </summary>
    public void SnapToClosestWall(List<Wall> walllist, RaycastHit rayhit, Vector3 orgPos, Vector3 orgForward)
    {
        Walls = walllist;
        RaycastHit hit;
        int mask = 1024;
        floatList = new List<float>();
        
        if (!float.IsNaN(forwardDis))
            floatList.Add(forwardDis);
        if (!float.IsNaN(backwardDis))
            floatList.Add(backwardDis);
        if (!float.IsNaN(rightDis))
            floatList.Add(rightDis);
        if (!float.IsNaN(leftDis))
            floatList.Add(leftDis);

        // When no clearance is set, minvalue is NaN. NaN == anything is false, so every branch is
        // skipped and the method restores orgPos and orgForward.
        float minvalue = floatList.DefaultIfEmpty(float.NaN).Min();
        
        // The branch is picked by exact float equality with the minimum. Example: forward 0.3,
        // backward NaN, right 0.1 and left 0.6 give a minimum of 0.1, so only the right branch
        // runs.
        if (minvalue == forwardDis)
        {
            floatList.Remove(forwardDis);
            if (Physics.Raycast(Center.transform.position, Center.transform.forward, out hit, Mathf.Infinity, mask))
            {

                // Unlike isHitWall, a hit is accepted on any wall of the room, without comparing
                // normals.
                foreach (Wall item in GetComponent<BathroomFurniture>().ByRoom.GetWallList())
                {
                    if (hit.transform.gameObject == item.ByObject)
                    {
                        transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        transform.forward =  hit.normal;
                        if (GetComponent<BathroomFurniture>())
                        {
                            GetComponent<BathroomFurniture>().stickedWall = hit.transform;
                        }
                        return;
                    }
                }

                // After a failed attempt, that clearance is removed and the minimum is recomputed,
                // so a later branch whose clearance equals the new minimum can be tried.
                minvalue = floatList.DefaultIfEmpty(float.NaN).Min();
            }
        }
        if (minvalue == backwardDis)
        {
            floatList.Remove(backwardDis);
            if (Physics.Raycast(Center.transform.position, -Center.transform.forward, out hit, Mathf.Infinity, mask))
            {

                foreach (Wall item in GetComponent<BathroomFurniture>().ByRoom.GetWallList())
                {
                    if (hit.transform.gameObject == item.ByObject)
                    {
                        transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        transform.forward = hit.normal;
                        if (GetComponent<BathroomFurniture>())
                        {
                            GetComponent<BathroomFurniture>().stickedWall = hit.transform;
                        }
                        return;
                    }
                }
                
            }
            minvalue = floatList.DefaultIfEmpty(float.NaN).Min();
        }
        if (minvalue == rightDis)
        {
            floatList.Remove(rightDis);
            if (Physics.Raycast(Center.transform.position, Center.transform.right, out hit, Mathf.Infinity, mask))
            {

                foreach (Wall item in GetComponent<BathroomFurniture>().ByRoom.GetWallList())
                {
                    if (hit.transform.gameObject == item.ByObject)
                    {
                        transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        transform.forward = hit.normal;
                        if (GetComponent<BathroomFurniture>())
                        {
                            GetComponent<BathroomFurniture>().stickedWall = hit.transform;
                        }
                        return;
                    }
                }
            }
            minvalue = floatList.DefaultIfEmpty(float.NaN).Min();
        }
        if (minvalue == leftDis)
        {
            floatList.Remove(leftDis);
            if (Physics.Raycast(Center.transform.position, -Center.transform.right, out hit, Mathf.Infinity, mask))
            {

                foreach (Wall item in GetComponent<BathroomFurniture>().ByRoom.GetWallList())
                {
                    if (hit.transform.gameObject == item.ByObject)
                    {
                        transform.position = new Vector3(hit.point.x, 0, hit.point.z);
                        transform.forward = hit.normal;
                        if (GetComponent<BathroomFurniture>())
                        {
                            GetComponent<BathroomFurniture>().stickedWall = hit.transform;
                        }
                        return;
                    }
                }
                
            }
        }
        transform.position = orgPos;
        transform.forward = orgForward;
    }
    /// <summary>
    /// Pushes the furniture sideways until neither side overlaps a matching wall. The first call
    /// corrects at most one side and then recurses exactly once with reCheck true. That second pass
    /// only re-measures and logs.
    /// </summary>
    public void CheckConner(bool reCheck = false)
    {
        RaycastHit hit;
        int mask = 1024;

        if (Physics.Raycast(Center.transform.position, Center.transform.right, out hit, Mathf.Infinity, mask))
        {
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    rightDis = hit.distance - allbounds.extents.x;
                    break;
                }
                else
                    rightDis = float.NaN;
            }
        }
        else
            rightDis = float.NaN;

        if (Physics.Raycast(Center.transform.position, -Center.transform.right, out hit, Mathf.Infinity, mask))
        {
            foreach (Wall item in Walls)
            {
                if (item.ByObject == hit.transform.gameObject && item.HitData.normal == hit.normal)
                {
                    leftDis = hit.distance - allbounds.extents.x;
                    break;
                }
                else
                    leftDis = float.NaN;

            }
        }
        else
            leftDis = float.NaN;

        if (!reCheck)
        {
            // When no wall is found to the right, the object moves left by its half-width and
            // re-checks, skipping the left-side correction. Translate uses the object's own axes.
            if (rightDis < 0f || float.IsNaN(rightDis))
            {
                if (float.IsNaN(rightDis))
                {
                    transform.Translate(-Vector3.right * allbounds.extents.x);
                    CheckConner(true);
                    return;
                }
                // A negative rightDis moves the object left by the overlap. Example: rightDis
                // -0.05 shifts it 0.05 toward its left, so the right face meets the wall.
                transform.Translate(Vector3.right * rightDis);
            }
            else if (leftDis < 0f || float.IsNaN(leftDis))
            {
                if (float.IsNaN(leftDis))
                {
                    transform.Translate(Vector3.right * allbounds.extents.x);
                    CheckConner(true);
                    return;

                }
                // Negating a negative leftDis gives a positive move to the right by exactly the
                // overlap.
                transform.Translate(-Vector3.right * leftDis);
            }
            CheckConner(true);
        }
        else
        {
            // After one correction, an overlap on either side means the piece does not fit between
            // the walls. Only a message is logged and the position stays as it is.
            if (rightDis < 0f || leftDis < 0f)
            {
                //must be off, no need to check conner now
                Debug.Log("唔夠位");
                
            }
        }
    }
    /// <summary>
    /// Sets the world position directly, with no snapping, clearance or wall checks.
    /// </summary>
    public void MoveFurniture(Vector3 pos)
    {
        transform.position = pos;
    }
}
