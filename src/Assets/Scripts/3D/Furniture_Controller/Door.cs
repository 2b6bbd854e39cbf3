/*
 * Sets up a door placed in a flat and handles its selection and model swapping. Start creates a
 * "dectector" child at the centre of DoorBounds and casts rays from it at fixed tilts.
 * CheckRoomInclude registers the door with the rooms it hits, CheckMainDoor marks the door as main
 * when a ray misses layer 8, and CreateCamPoint places a camera point facing the door. The static
 * SelectedDoor holds the highlighted door, and OnTouchDown switches it during the door step.
 * UpdateWindowType swaps the default model for a scaled prefab and rebuilds the outline.
 */
using EPOOutline;
using UnityEngine;

public class Door : MonoBehaviour, ITouchable, ITouchHandler
{
    /// <summary>
    /// Shared by every door: the one currently shown as selected, replaced in OnTouchDown.
    /// </summary>
    public static Door SelectedDoor;

    private Bounds _doorBounds;
    /// <summary>
    /// Two slots filled in order by AddContectedRoom; later calls are ignored once both are set.
    /// </summary>
    public Room[] connectedRoom = new Room[2];

    [SerializeField] private bool _isMainDoor;
    public string SelectedType;
    public GameObject DefaultModel;
    public GameObject SelectedGizmo;
    /// <summary>
    /// Target sizes along x (Width) and z (Thinness) that UpdateWindowType scales a replacement
    /// model to.
    /// </summary>
    public float Width;
    public float Thinness;
    public GameObject ChangedType;
    public string CurrentDoorType = "";
    public Transform Detector;
    public Transform CamPoint;
    public Outlinable Outlineable;
    public GameObject stickWall;
    public Bounds DoorBounds
    {
        get
        {
            return _doorBounds;
        }
        set
        {
            _doorBounds = value;
        }
    }

    public bool IsMainDoor {
        get{
            return _isMainDoor;
        }
        set{
            _isMainDoor = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Child colliders are switched off. CheckMainDoor may add a collider to this object
        // afterwards, and that one stays enabled.
        foreach (var col in GetComponentsInChildren<BoxCollider>())
        {
            col.enabled = false;
        }

        Detector = new GameObject("dectector").transform;
        Detector.SetParent(this.transform);
        // DoorBounds must be assigned before Start runs, because every detector ray starts at its
        // centre.
        Detector.position = DoorBounds.center;
        Detector.forward = this.transform.forward;

        // Each check sets Detector's rotation itself, so Detector must exist before any of them
        // runs.
        CheckRoomInclude();

        CheckMainDoor();

        CamPoint = new GameObject("CamPoint").transform;
        CamPoint.SetParent(this.transform);
        CreateCamPoint();
        // An existing Outlinable is reused with its current targets; otherwise one is added with
        // every child renderer as a target.
        if(GetComponent<Outlinable>())
        {
            Outlineable = GetComponent<Outlinable>();
        }
        else{
            Outlineable = gameObject.AddComponent<Outlinable>();
            int cnt = 0;
            foreach (var item in GetComponentsInChildren<Renderer>())
            {
                var target = new OutlineTarget(item, cnt++);
                target.SubmeshIndex = 0;
                Outlineable.TryAddTarget(target);
            }
        }
        Outlineable.OutlineParameters.Color = new Color(0f, 203f, 255f);
        Outlineable.enabled = false;
        LayerMask layerMask = (1 << 10);
        RaycastHit hit;
        // Casts along the door's right axis against layer 10 only and keeps the object hit. With
        // no hit, stickWall keeps its previous value.
        if (Physics.Raycast(this.transform.position, this.transform.right, out hit, float.PositiveInfinity,layerMask))
        {
            stickWall = hit.transform.gameObject;
        }
    }
    public void OnTap()
    {
    }

    public void AddContectedRoom(Room rm)
    {
        if(connectedRoom[0]==null)
        {
            connectedRoom[0] = rm;
            return;
        }
        if(connectedRoom[1]==null)
        {
            connectedRoom[1] = rm;
        }
    }

    /// <summary>
    /// Tries two detector rays tilted 35 and 135 degrees about local x. A ray is accepted when it
    /// misses layer 10 but hits layer 8; the camera point then goes to that hit at height 0.2 and
    /// looks just below the door centre. The method returns only when the line back to the door
    /// centre is not blocked by layer 10; otherwise it moves on to the next attempt.
    /// </summary>
    void CreateCamPoint()
    {   
        LayerMask wall = (1 << 8);
        LayerMask room = (1 << 10);
        RaycastHit hit;
        Detector.localRotation = Quaternion.Euler(35f,0f,0f);
        if (!Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room) && Physics.Raycast(Detector.position, Detector.forward , out hit, float.PositiveInfinity, wall))
        {
            CamPoint.position = new Vector3(hit.point.x, 0.2f, hit.point.z);
            CamPoint.LookAt(new Vector3(DoorBounds.center.x,DoorBounds.center.y - 0.2f,DoorBounds.center.z));
            if (!Physics.Raycast(CamPoint.position, DoorBounds.center - CamPoint.position, out hit, Vector3.Distance(CamPoint.position, DoorBounds.center), room))
            {
                return;
            }
        }
        Detector.localRotation = Quaternion.Euler(135f,0f,0f);
        if (!Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room) && Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, wall))
        {
            CamPoint.position = new Vector3(hit.point.x, 0.2f, hit.point.z);
            CamPoint.LookAt(new Vector3(DoorBounds.center.x,DoorBounds.center.y - 0.2f,DoorBounds.center.z));
            if (!Physics.Raycast(CamPoint.position, DoorBounds.center - CamPoint.position, out hit, Vector3.Distance(CamPoint.position, DoorBounds.center), room))
            {
                return;
            }
        }

        // Fallback: casts straight forward and backward against layer 10 and keeps the farther
        // hit. Example: hits at 3 and 5 units choose the 5-unit point. With no hits, both
        // distances are 0, so p1 at Vector3.zero is used.
        float dis1 = 0f,dis2 = 0;
        Vector3 p1 = Vector3.zero,p2 = Vector3.zero;
        Detector.localRotation = Quaternion.Euler(0,0,0);
        if (Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room))
        {
            dis1 = hit.distance;
            p1 = new Vector3(hit.point.x, 0.2f, hit.point.z);
        }
        if (Physics.Raycast(Detector.position, -Detector.forward, out hit, float.PositiveInfinity, room))
        {
            dis2 = hit.distance;
            p2 = new Vector3(hit.point.x, 0.2f, hit.point.z);
        }
        if(dis1 >= dis2)
        {
            CamPoint.position = p1;
        }
        else
        {
            CamPoint.position = p2;
        }
        
        CamPoint.LookAt(new Vector3(DoorBounds.center.x,DoorBounds.center.y - 0.2f,DoorBounds.center.z));
    }

    /// <summary>
    /// Casts at 70 and 100 degrees against layer 8. For each hit it looks for the room in the
    /// current flat whose first floor's ByObject is the hit object and calls AddDoor on it. Each
    /// room must have at least one floor, and both rays may hit the same room.
    /// </summary>
    void CheckRoomInclude()
    {
        LayerMask room = (1 << 8);
        Detector.localRotation = Quaternion.Euler(70f, 0f, 0f);
        RaycastHit hit;
        if (Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room))
        {
            foreach(var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
            {
                if(r.GetFloorList()[0].ByObject == hit.transform.gameObject)
                {
                    r.AddDoor(this);
                    break;
                }
            }
        }

        Detector.localRotation = Quaternion.Euler(100f, 0f, 0f);
        if (Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room))
        {
            foreach(var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
            {
                if(r.GetFloorList()[0].ByObject == hit.transform.gameObject)
                {
                    r.AddDoor(this);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Marks the door as main when either the 60 or the 110 degree ray misses layer 8. A door
    /// already flagged in the inspector also passes the check below, and only main doors get a
    /// BoxCollider built from DoorBounds.
    /// </summary>
    void CheckMainDoor()
    {
       LayerMask room = (1 << 8);
        Detector.localRotation = Quaternion.Euler(60f, 0f, 0f);
        RaycastHit hit;
        if (!Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room))
        {
            IsMainDoor = true;
        }

        Detector.localRotation = Quaternion.Euler(110f, 0f, 0f);
        if (!Physics.Raycast(Detector.position, Detector.forward, out hit, float.PositiveInfinity, room))
        {
            IsMainDoor = true;
        }
        if(!IsMainDoor)
        {
            return;
        }
        BoxCollider col = gameObject.AddComponent<BoxCollider>();
        col.size = DoorBounds.size;
        // DoorBounds is in world axes, so for a door facing mostly along x the x and z sizes are
        // swapped to match the collider's local axes. Example: bounds of 1 x 2 x 0.1 become a
        // collider of 0.1 x 2 x 1.
        if(Mathf.Abs(transform.forward.x) > Mathf.Abs(transform.forward.z))
        {
            col.size =new Vector3( DoorBounds.size.z,DoorBounds.size.y,DoorBounds.size.x);
        }
        col.center = transform.InverseTransformPoint(DoorBounds.center);
    }
    /// <summary>
    /// Ignored unless the design controller is in the door step. It unhighlights the previous door
    /// before taking SelectedDoor, then sets the hint from entry 145 of the current language table.
    /// It opens the info panel if one exists and shows the popup anchored at CamPoint.
    /// </summary>
    public void OnTouchDown(TouchObject touchObject)
    {
        if(GameObject.Find("ControllerContainer").GetComponent<DesignController>().RoomStep != DesignController.RoomStepEnum.Door)
            return;
        if(SelectedDoor != null && SelectedDoor != this)
        {
            SelectedDoor.ShowSelected(false);
        }
        SelectedDoor = this;
        SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[145][VersionSelect.Instance.GetLangIndex()]);
        ShowSelected(true);
        if(DoorInfoPanel.Instance != null)
        {
            DoorInfoPanel.Instance.OpenPanel(this);
        }
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetPopupWindow(true,CamPoint);
        SoundManager.Instance.ClickSound();
    }

    /// <summary>
    /// Does nothing while SelectedGizmo is unset. Showing also turns on the door scroll highlight,
    /// which hiding leaves untouched. The icon sprite, its tint and the outline follow show.
    /// </summary>
    public void ShowSelected(bool show)
    {
        if(SelectedGizmo != null)
        {
            if(show)
            {
                    GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetDoorScrollHighlight(true);
                    SelectedGizmo.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
                    SelectedGizmo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIPrefabs/FlatStructure/doorIcon_highlight");
                    Outlineable.enabled = true;
            }
            else{
                SelectedGizmo.GetComponent<SpriteRenderer>().color = new Color32(0xff,0x94,0x54,0xff);
                SelectedGizmo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIPrefabs/FlatStructure/doorIcon");
                Outlineable.enabled = false;
            }
        }
    }
    
    public void OnTouchDrag(TouchObject touchObject)
    {
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
    }

    /// <summary>
    /// Passes the touch to the controller's 3D camera handling, then hides the UI.
    /// </summary>
    public void OnTouchUp(TouchObject touchObject)
    {
        if (GameObject.Find("ControllerContainer").GetComponent<DesignController>())
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().Cam3Dtouch(touchObject,true);
        }
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().HideUI(true, true);
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// An empty name changes nothing. Otherwise the default model is hidden, earlier replacements
    /// under ChangedType are destroyed, and the named prefab is loaded from the door model folder.
    /// </summary>
    public void UpdateWindowType(string Target)
    {
        if(Target=="")
        {
            return;
        }
        CurrentDoorType = Target;
        if (ChangedType == null)
        {
            ChangedType = new GameObject("ChangedType");
            ChangedType.transform.parent = this.gameObject.transform;
            ChangedType.transform.localPosition = new Vector3(0, 0, 0);
            ChangedType.transform.localEulerAngles = Vector3.zero;
        }

        DefaultModel.gameObject.SetActive(false);
        foreach (Transform t in ChangedType.transform)
        {
            GameObject.Destroy(t.gameObject);
        }
        var sample = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/3DModels/Door/Model/" + Target));
	    Renderer[] meshRenderers = sample.GetComponentsInChildren<Renderer>();
		// The prefab needs at least one renderer; the world bounds of all its renderers are merged
		// into one box.
		Bounds bounds = meshRenderers[0].bounds;
		for (int i = 1; i < meshRenderers.Length; i++)
		{
			bounds.Encapsulate(meshRenderers[i].bounds);
		}

		// Per-axis fit: Width 0.9 on a model 1.8 wide gives an x scale of 0.45. The y scale
		// matches DoorBounds height and the z scale matches Thinness.
		float scaleFactor = Width / bounds.size.x;
		float height = DoorBounds.size.y / bounds.size.y;
		float scaleFactor2 =  Thinness/ bounds.size.z;

        sample.transform.localScale = new Vector3(scaleFactor, height, scaleFactor2);
		sample.transform.parent = ChangedType.transform;
		sample.transform.localPosition = Vector3.zero;
		sample.transform.localEulerAngles = Vector3.zero;
        // The outline is rebuilt so its targets include the new model. Only MeshRenderers are
        // added here, whereas Start used every Renderer.
        Destroy(Outlineable);
        Outlineable = gameObject.AddComponent<Outlinable>();
        int cnt = 0;
        if(GetComponentInChildren<MeshRenderer>())
        foreach (var item in GetComponentsInChildren<MeshRenderer>())
        {
            var target = new EPOOutline.OutlineTarget(item, cnt++);
            target.SubmeshIndex = 0;
            Outlineable.TryAddTarget(target);
        }
        Outlineable.OutlineParameters.Color = new Color(0f, 203f, 255f);
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetPopupWindow(true,CamPoint);
        SoundManager.Instance.ApplySound();
    }
}
