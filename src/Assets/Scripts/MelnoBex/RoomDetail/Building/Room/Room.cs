/*
 * Represents one room of a design: it keeps the room's floors, walls, ceilings, doors, windows and
 * furniture, and builds its name, centre point, furniture group and clickable 3D tag when
 * constructed. Furniture is spawned from a menu button and placed at a touch point or by raycast
 * on the selected floor, ceiling or wall, and can also replace or be copied from an existing
 * piece. Per-step flags drive a progress fraction and a per-room step box of buttons. The class
 * looks up the DesignController on the "ControllerContainer" object at each use, and the
 * constructor needs a non-empty floor list. RoomDollHouseRecord stores camera rig poses separately
 * for portrait and landscape.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Room of single 
/// </summary>
public class Room
{
    #region Enum

    /// <summary>
    /// Values start at 1, so the int passed to the constructor runs 1 (LivingRoom) to 8
    /// (Publictoilet); no range check is made on the cast.
    /// </summary>
    public enum RoomTypeEnum
    {
        LivingRoom = 1,
        Bedroom,
        Bathroom,
        Kitchen,
        Officeroom,      //辦公室
        Meetingroom,     //會議室
        Serverroom,      //機房
        Publictoilet,    //公廁
    }

    #endregion

    /// <summary>
    /// Set from an int in the constructor, for example 3 becomes Bathroom.
    /// </summary>
    public RoomTypeEnum RoomType;
    public string RoomName;
    public string TypeName;
    public string ExtraData;
    /// <summary>
    /// Only declared and initialised here.
    /// </summary>
    public bool FirstTimeSetuped = false;

    public List<Floor> FloorList;
    public List<Wall> WallList;
    public List<Door> DoorList;
    public List<Window> WindowList;
    public List<Ceiling> CeilingList;
    public GameObject FalseCeilingParent;
    public GameObject GroudLineParent;

    public GameObject StepBox;
    private Transform _CenterPoint;
    private Transform _furnitureGroup;

    public Transform RoomTag;

    /// <summary>
    /// These four flags feed GetProgressPersent; SetupStepBox sets isLayoutSet for room types that
    /// have no layout step.
    /// </summary>
    public bool isLayoutSet = false;
    public bool isFloorSet = false;
    public bool isWallSet = false;
    public bool isFeatureWallSet = false;

    /// <summary>
    /// 0 while this is the only room of its type at construction, otherwise 1; it chooses whether
    /// the tag label gets a letter suffix.
    /// </summary>
    public int RoomIndex = 0;

    private bool viewOnly = false;

    private List<Furniture> furnitureList;

    /// <summary>
    /// Holds the camera poses used for this room's doll-house view in each screen orientation.
    /// </summary>
    public RoomDollHouseRecord DollHouseRecord;

    public List<Furniture> FurnitureList
    {
        get { return furnitureList; }
        set { furnitureList = value; }
    }

    public Transform FurnitureGroup
    {
        get { return _furnitureGroup; }
        set { _furnitureGroup = value; }
    }

    public Transform CenterPoint
    {
        get { return _CenterPoint; }

        set { _CenterPoint = value; }
    }

    private Vector3 _cameraPoint;
    /// <summary>
    /// Starts at the first floor's centre, set in the constructor.
    /// </summary>
    public Vector3 CameraPoint
    {
        get
        {
            return _cameraPoint;
        }

        set
        {
            _cameraPoint = value;
        }
    }
    private Vector3 _cameraHeadRotate = Vector3.zero;
    public Vector3 CameraHeadRotate
    {
        get
        {
            return _cameraHeadRotate;
        }

        set
        {
            _cameraHeadRotate = value;
        }
    }
    private Vector3 _cameraBodyRotate = Vector3.zero;
    public Vector3 CameraBodyRotate
    {
        get
        {
            return _cameraBodyRotate;
        }

        set
        {
            _cameraBodyRotate = value;
        }
    }

    /// <summary>
    /// Set in the constructor when the first floor's footprint is under 5 square units.
    /// </summary>
    public bool IsMiniRoom;
    public bool ViewOnly
    {
        get { return viewOnly; }
        set { viewOnly = value; }
    }

    /// <summary>
    /// An empty roomName means a new room that is named by counting rooms of the same type in
    /// currentRoomListToNaming; any other value is kept as the saved name.
    /// </summary>
    public Room(int roomType, string roomName, List<Floor> floorList, List<Wall> wallList, List<Ceiling> ceilingList, List<Room> currentRoomListToNaming,string Extra)
    {
        RoomType = (RoomTypeEnum)roomType;
        ExtraData = Extra;

        if (roomName != "") // From History
        {
            RoomName = roomName;
        }
        else  // new 
        {
            // index ends as one more than the number of existing rooms of this type; only the
            // first match is remembered.
            int index = 1;

            Room firstRoomFindInCurrent = null;

            foreach (Room room in currentRoomListToNaming)
            {
                if (room.RoomType == RoomType)
                {
                    if (index == 1)
                    {
                        firstRoomFindInCurrent = room;
                        RoomIndex = index;
                    }

                    index++;
                }
            }

            // The base name and the type label come from fixed rows of the language table. The
            // name uses a fixed column, while the label uses the current language column.
            switch (RoomType)
            {
                case RoomTypeEnum.LivingRoom:
                    RoomName = VersionSelect.Instance.GetLangContext()[88][1];
					TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
					break;
                case RoomTypeEnum.Bedroom:
                    RoomName = VersionSelect.Instance.GetLangContext()[90][1];
                    TypeName = VersionSelect.Instance.GetLangContext()[26][(int)VersionSelect.Instance.GetLangIndex()];
					break;
                case RoomTypeEnum.Bathroom:
                    RoomName = VersionSelect.Instance.GetLangContext()[92][1];
                    TypeName = VersionSelect.Instance.GetLangContext()[28][(int)VersionSelect.Instance.GetLangIndex()];
					break;
                case RoomTypeEnum.Kitchen:
                    RoomName = VersionSelect.Instance.GetLangContext()[93][1];
                    TypeName = VersionSelect.Instance.GetLangContext()[29][(int)VersionSelect.Instance.GetLangIndex()];
					break;
                case RoomTypeEnum.Officeroom:
                    RoomName = VersionSelect.Instance.GetLangContext()[88][0];
                    TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
                    break;
                case RoomTypeEnum.Meetingroom:
                    RoomName = VersionSelect.Instance.GetLangContext()[88][0];
                    TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
                    break;
                case RoomTypeEnum.Publictoilet:
                    if(ExtraData.Contains("M"))//廁所：男 || 廁所：女
					{
                        RoomName = VersionSelect.Instance.GetLangContext()[88][0];
                        TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
                    }
                    else
                    {
                        RoomName = VersionSelect.Instance.GetLangContext()[88][0];
                        TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
                    }
                    break;
                case RoomTypeEnum.Serverroom:
                    RoomName = VersionSelect.Instance.GetLangContext()[88][0];
                    TypeName = VersionSelect.Instance.GetLangContext()[24][(int)VersionSelect.Instance.GetLangIndex()];
                    break;
            }

            // Example: with two existing bedrooms, index is 3, so the new name gets "3" appended.
            // With none, index stays 1 and no number is added.
            if (index != 1)
            {
                RoomName += index.ToString();
            }

            // When exactly one room of this type already exists, that room is renamed with a "1"
            // suffix so both rooms carry numbers and the new room gets "2".
            if (index == 2)
            {
                firstRoomFindInCurrent.RoomName += 1.ToString();
            }

        }

        // The floor, wall and ceiling lists are shared by reference with the caller, while the
        // door, window and furniture lists start empty.
        FloorList = floorList;
        WallList = wallList;
        CeilingList = ceilingList;
        DoorList = new List<Door>();
        WindowList = new List<Window>();
        FurnitureList = new List<Furniture>();

        // These helper objects are named after the final RoomName, suffix included.
        CenterPoint = new GameObject(RoomName + "_CenterPoint").transform;
        FurnitureGroup = new GameObject(RoomName + "_FurnitureGroup").transform;
        // FloorList must have at least one entry; its first floor's centre anchors the furniture
        // group, the centre point and the camera point.
        FurnitureGroup.position = FloorList[0].Center;

        Vector3 usingCenter = FloorList[0].Center;
        
        CenterPoint.position = usingCenter;
        _cameraPoint = usingCenter;

        // The English layout uses its own tag prefab.
        if (VersionSelect.Instance.Language == VersionSelect.LanguageEnum.ENG)
        {
            RoomTag = GameObject.Instantiate(Resources.Load("UIPrefabs/RoomTag3D_eng") as GameObject).transform;
        }
        else
        {
            RoomTag = GameObject.Instantiate(Resources.Load("UIPrefabs/RoomTag3D") as GameObject).transform;
        }

        string roomNameString = TypeName + " ";
        

        // Only x and z come from the centre point, so the tag keeps the height defined in its
        // prefab.
        RoomTag.position = new Vector3(CenterPoint.position.x, RoomTag.position.y, CenterPoint.position.z);
        RoomTag.gameObject.layer = 6;
        // The room number is read from RoomName when the button is clicked, not when it is
        // created, so suffixes added later by newer rooms are included. A name without digits
        // yields 0, and ToStep then receives -1.
        RoomTag.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {

            int number_ = 0;
            int.TryParse(Regex.Match(RoomName, @"\d+").Value, out number_);
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToStep((int)RoomType, number_ - 1);//TO Floor

        });

        // The label is set once here and is not updated if this room is renamed later.
        if (RoomIndex == 0)
        {
            RoomTag.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = roomNameString;
        }
        else
        {
            int number_ = 0;
            // Example: "Bedroom3" parses to 3, and 2 is passed to AppConfig.GetIntToAlphabets for
            // the suffix.
            int.TryParse(Regex.Match(RoomName, @"\d+").Value, out number_);

            RoomTag.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = roomNameString + AppConfig.GetIntToAlphabets(number_ - 1);
        }

        // viewOnly is still at its default here, because nothing in the constructor sets it.
        if (ViewOnly)
        {
            RoomTag.gameObject.SetActive(false);
        }

        // Example: a 2 by 2 floor has area 4, which is under 5, so the room is marked mini; the y
        // size is ignored.
        if( (FloorList[0].MyBounds.size.x * FloorList[0].MyBounds.size.z) < 5.0f)
        {
            IsMiniRoom = true;
        }

        DollHouseRecord = new RoomDollHouseRecord();
    }

    /// <summary>
    /// Rebuilds each source piece in this room from its own button, with wall or ceiling placement
    /// chosen by its subtype. The local pose is then copied, so the pieces keep their offsets
    /// relative to this room's furniture group.
    /// </summary>
    public void CopyFurnitureList(List<Furniture> fuList)
    {
        Debug.LogError($"CopyFurnitureList {fuList.Count}");
        foreach(Furniture source in fuList)
        {
            GameObject newOne = AddNewFurniture(source.FollowFurnitureBtn, null, null, "", null, source is WallObject ? "wall" : source is CeilingObject ? "ceiling" : "");
            newOne.transform.localPosition = source.transform.localPosition;
            newOne.transform.localRotation = source.transform.localRotation;
        }
    }

    /// <summary>
    /// 點選左側的家具按鈕 會呼叫這個方法
    /// </summary>
    /// <param name="fb"> FurnitureMenu傳送過來的按鈕</param>
    /// <param name="replaceTran">如果有需要取代某個家具 replaceTran要給此家具transform</param>
    /// <param name="copyBy">如果有要複製某個家具 copyBy指定該家具</param>
    /// <param name="copyMethod">copyMethod</param>
    public GameObject AddNewFurniture(FurnitureBtn fb, Transform replaceTran = null, Furniture copyBy = null, string copyMethod = "",GameObject box = null,string SPPlacement = "")
    {
        // Returns null without creating anything when the button has no furniture data. Otherwise
        // it returns the new object, parented under FurnitureGroup and registered in
        // FurnitureList.
        Debug.LogError("AddNewFurniture  " +replaceTran );

        if (fb.BtnFurntirueData == null)
        {
            return null;
        }
        
        // The object is named by FileID, so several instances of the same item share a name.
        GameObject copy = GameObject.Instantiate(fb.BtnFurntirueData.prefab, FurnitureGroup);
        copy.name = fb.BtnFurntirueData.FileID;

        //Get Category Name By ID
        string category = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureCategory().Find(cat => {return cat.ID == fb.BtnFurntirueData.CategoryId; }).CategoryName;

        // Placement depends on which structure type the DesignController has selected; a zero
        // vector for a touch point means no touch was recorded.
        DesignController designController = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        if (designController.SelectedFlatStructure is Floor || designController.SelectedFlatStructure is Ceiling)
        {
            if (designController.FloorTouchPoint != new Vector3(0, 0, 0))
            {
                copy.transform.position = designController.FloorTouchPoint;
            }
            else if (Camera.main.GetComponent<Assets.Scripts.CameraControl.Camera2DController>() != null)
            {
                copy.transform.position = CenterPoint.position;
            }
            else
            {
                //Use Raycast
                int AnyLayer = 1 << 8;
                RaycastHit hit;
                // Casts straight down from the camera parent's "ForwardPoint" child against layer
                // 8 only. The hit point is used only if it lies on one of this room's floors;
                // otherwise the piece goes to the centre point.
                if (Physics.Raycast(Camera.main.transform.parent.Find("ForwardPoint").position,-Camera.main.transform.up, out hit,Mathf.Infinity, AnyLayer))
                {
                    bool IsFloor = false;
                    foreach (var checkFloor in GetFloorList())
                    {
                        if (checkFloor.ByObject == hit.transform.gameObject)
                        {
                            IsFloor = true;
                            break;
                        }
                    }
                    if (IsFloor)
                    {
                        copy.transform.position = hit.point;
                    }
                    else
                    {
                        copy.transform.position = CenterPoint.position;
                    }
                }
                else
                {
                    copy.transform.position = CenterPoint.position;
                }
            }

            // Ceiling items found by category name get a CeilingObject, and their earlier floor
            // position is overwritten below.
            if (category.Contains("Ceiling"))
            {
                copy.AddComponent<CeilingObject>();

                int AnyLayer = 1 << 11;

                // From the ceiling touch point, an upward cast against layer 11 snaps the item to
                // the surface it hits; if nothing is hit, it stays at the touch point.
                if (designController.CeilingTouchPoint != new Vector3(0, 0, 0))
                {
                    copy.transform.position = designController.CeilingTouchPoint;
                    RaycastHit hit;
                    if (Physics.Raycast(copy.transform.position, Vector3.up, out hit, Mathf.Infinity, AnyLayer))
                    {
                        copy.transform.position = hit.point;
                    }
                }
                else
                {

                    // Without a touch point, the height is the first wall's Height of the
                    // controller's current room, which may differ from this room; a copy source
                    // shifts it 0.5 along x from that source instead.
                    copy.transform.position = new Vector3(CenterPoint.position.x, GameObject.Find("ControllerContainer").GetComponent<DesignController>().GetCurrentRoom().GetWallList()[0].Height, CenterPoint.position.z);
                    if (copyBy != null)
                    {
                        copy.transform.position = new Vector3(copyBy.transform.position.x + 0.5f, copyBy.transform.position.y, copyBy.transform.position.z);
                    }
                }
            }
            else if (fb.Type == "Basin")
            {
                copy.AddComponent<BasinFloor>();
            }
            else
            {
                copy.AddComponent<Furniture>();
            }

        } else if (GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectedFlatStructure is Wall)
        {
            Wall w = (Wall)GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectedFlatStructure;

            // Wall items sit at the touch point, or else at the wall's reference object, and face
            // along the wall hit normal.
            if (designController.WallTouchPoint != new Vector3(0, 0, 0)) // 如果碰到的是牆
            {
                copy.transform.position = designController.WallTouchPoint;
            }
            else
            {
                copy.transform.position = w.wallRef.transform.position;
            }

            copy.transform.forward = w.HitData.normal;

            copy.AddComponent<WallObject>();
        }

        // Makes sure a Furniture component exists for paths that added none, such as a selected
        // structure that is neither floor, ceiling nor wall.
        Furniture f = copy.GetComponent<Furniture>();
        if(f == null)
        {
            f = copy.AddComponent<Furniture>();
        }


        // SPPlacement forces the wall or ceiling subtype. Destroy is deferred to the end of the
        // frame in Unity, so f is reassigned to the new component rather than read back with
        // GetComponent.
        if(SPPlacement == "wall")
        {
            Object.Destroy(copy.GetComponent<Furniture>() );
            f = copy.AddComponent <WallObject> ();
        }else if(SPPlacement == "ceiling")
        {
            Object.Destroy(copy.GetComponent<Furniture>());
            f = copy.AddComponent<CeilingObject>();
        }
        //要替換該家具
        if (replaceTran != null)
        {

            //Get replaceTran's shadowBox
            box.transform.position = replaceTran.position;
            // In the replace path, box must not be null: it takes the replaced piece's pose and is
            // destroyed once the swap is done.
            box.transform.localRotation = replaceTran.localRotation;
            copy.transform.position= replaceTran.position;
            copy.transform.localRotation = replaceTran.localRotation;
            
            // The new piece takes on the wall or ceiling subtype of the piece it replaces.
            if (replaceTran.GetComponent<Furniture>() is WallObject)
            {
                Object.Destroy(copy.GetComponent<Furniture>());
                f = copy.AddComponent<WallObject>();
            }
            else if (replaceTran.GetComponent<Furniture>() is CeilingObject)
            {
                Object.Destroy(copy.GetComponent<Furniture>());
                f = copy.AddComponent<CeilingObject>();
            }

            designController.dv.PopupMenu_Furniture.gameObject.SetActive(false);
            // The replaced piece removes itself through its own Remove after the popup menu is
            // hidden.
            replaceTran.GetComponent<Furniture>().Remove();
            Object.Destroy(box.gameObject);
        }

        f.ByRoom = this;

        f.box = box;
        f.Floors = GetFloorList();
        f.Walls = GetWallList();

        f.FollowFurnitureBtn = fb;

        f.ForAR = false;

        // This registration is undone below if a copy changes the component subtype.
        FurnitureList.Add(f);

        if (copyBy != null)
        {
            Debug.LogError(copyMethod);
            Furniture old = f;
            // The copy takes the source's subtype. When the component changes, the old entry is
            // swapped for the new one in this room's list and its fields are set again.
            if (copyBy is WallObject)
            {
                Object.Destroy(f);
                f = copy.AddComponent<WallObject>();
            }
            else if (copyBy is CeilingObject)
            {
                Object.Destroy(f);
                f = copy.AddComponent<CeilingObject>();
            }

            if (f != old)
            {
                FurnitureList.Remove(old);
                f.box = box;
                f.FollowFurnitureBtn = fb;
                f.ForAR = false;
                FurnitureList.Add(f);
            }

            // The copy belongs to the source's room and uses its floors and walls, even though it
            // is registered in this room's FurnitureList.
            f.ByRoom = copyBy.ByRoom;
            f.Floors = copyBy.ByRoom.GetFloorList();
            f.Walls = copyBy.ByRoom.GetWallList();


            // Starts exactly on the source and is then offset by the loop below.
            copy.transform.position = copyBy.transform.position;
            copy.transform.localRotation = copyBy.transform.localRotation;

            // The loop runs at most twice: a wall object that asked for another copy method is
            // switched to "near" and handled on the second pass.
            while (true)
            {
                if (copyMethod == "near")
                {
                    copy.transform.rotation = copyBy.transform.rotation;

                    RaycastHit hit;

                    int AnyLayer = 1 << 10;

                    // Casts from the left arrow against layer 10. The copy shifts one collider
                    // width to the left only if the free distance exceeds that width; a hit that
                    // is too close leaves it in place, and the right side is checked only when the
                    // left cast misses.
                    if (Physics.Raycast(copyBy.leftArrow.transform.position, -copyBy.transform.right, out hit, Mathf.Infinity, AnyLayer ))
                    {
                        float dis = hit.distance;
                        if (dis > copyBy.transform.GetComponent<BoxCollider>().size.x)
                        {
                            copy.transform.Translate(-copyBy.transform.right * (copyBy.transform).GetComponent<BoxCollider>().size.x);
                        }
                    }
                    else if (Physics.Raycast(copyBy.rightArrow.transform.position, copyBy.transform.right, out hit, Mathf.Infinity, AnyLayer ))
                    {
                        // Mirror of the left case, using the right arrow and the source's right
                        // direction.
                        float dis = hit.distance;
                        if (dis > copyBy.transform.GetComponent<BoxCollider>().size.x)
                        {
                            copy.transform.Translate(copyBy.transform.right * (copyBy.transform).GetComponent<BoxCollider>().size.x);
                        }
                    }
                    else
                    {
                        // When neither side hits anything on layer 10, the copy shifts half a
                        // collider width to the left.
                        copy.transform.Translate(-copyBy.transform.right * copyBy.transform.GetComponent<BoxCollider>().size.x / 2);
                    }

                }
                else
                {
                    // Wall objects cannot use the facing placement, so they fall back to "near".
                    if (copy.transform.GetComponent<WallObject>())
                    {
                        copyMethod = "near";
                        continue;
                    }

                    // Other methods move the copy one collider width along the source's forward
                    // direction and turn it to face the opposite way.
                    copy.transform.Translate(copyBy.transform.forward * (copyBy.transform).GetComponent<BoxCollider>().size.x);
                    copy.transform.forward = -copy.transform.forward;
                }

                break;
            }
        }

        return copy;
    }

    public void SetFurnitureActive(bool state)
    {
        // Passes the touch state to every registered piece of furniture.
        for (int i = 0; i < FurnitureList.Count; i++)
        {
            FurnitureList[i].SetTouchActive(state);
        }
    }

    public void RemoveFurniture(Furniture furntiure)
    {
        FurnitureList.Remove(furntiure);
    }

    public List<Furniture> GetFurntiureList()
    {
        return FurnitureList;
    }

    public void SetupStepBox(GameObject setupbox)
    {
        StepBox = setupbox;
        StepBox.name = RoomName + "StepBox";
        // Each of the four buttons sends the DesignController to the matching room step; the
        // children must be named Layout, Floor, Wall and FWall.
        StepBox.transform.Find("Layout").GetComponent<Button>().onClick.AddListener(
            delegate {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToRoomStep(DesignController.RoomStepEnum.Pattern
                    );
            });
        StepBox.transform.Find("Floor").GetComponent<Button>().onClick.AddListener(
            delegate {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToRoomStep(DesignController.RoomStepEnum.Floor
                    );
            });
        StepBox.transform.Find("Wall").GetComponent<Button>().onClick.AddListener(
            delegate {

                GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToRoomStep(DesignController.RoomStepEnum.Wall
                    );
            });
        StepBox.transform.Find("FWall").GetComponent<Button>().onClick.AddListener(
            delegate {

                GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToRoomStep(DesignController.RoomStepEnum.FeatureWall
                    );
            });

        // Only bathrooms and kitchens keep the Layout step. For other rooms the button is
        // destroyed and the step is marked done, and progress ignores that flag for them anyway.
        if (RoomType != RoomTypeEnum.Bathroom && RoomType != RoomTypeEnum.Kitchen)
        {
            GameObject.Destroy(StepBox.transform.Find("Layout").gameObject);
            isLayoutSet = true;
        }

        // The box stays hidden until ShowStepBox is called, which needs SetupStepBox to have run
        // first.
        StepBox.SetActive(false);
    }

    public void ShowStepBox(bool isAllDisable = false)
    {
        if (isAllDisable)
        {
            StepBox.gameObject.SetActive(false);
            return;
        }

        // Shows this room's box and hides every sibling under the same parent, so only one room's
        // steps are visible at a time.
        foreach (Transform child in StepBox.transform.parent)
        {
            if (child == StepBox.transform)
            {
                StepBox.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public List<Floor> GetFloorList()
    {
        return FloorList;
    }

    public List<Ceiling> GetCeilingList()
    {
        return CeilingList;
    }

    public List<Window> GetWindowList()
    {
        return WindowList;
    }

    public List<Door> GetDoorList()
    {
        return DoorList;
    }

    /// <summary>
    /// Duplicates are ignored.
    /// </summary>
    public void AddWindow(Window window)
    {
        if (WindowList.Contains(window) == false)
        {
            WindowList.Add(window);
        }
    }

    /// <summary>
    /// A new door is also linked back to this room, and a repeated call does not add the link
    /// twice.
    /// </summary>
    public void AddDoor(Door door)
    {
        if (DoorList.Contains(door) == false)
        {
            DoorList.Add(door);
            door.AddContectedRoom(this);
        }
    }

    public float GetProgressPersent()
    {
        // Bathrooms and kitchens split progress into four quarters, including layout; other rooms
        // use thirds for wall, floor and feature wall. Example: a kitchen with layout and floor
        // set returns 0.5.
        float totalPersent = 1;
        float result = 0;
        if (RoomType == RoomTypeEnum.Bathroom || RoomType == RoomTypeEnum.Kitchen)
        {
            totalPersent /= 4;
            if (isLayoutSet)
            {
                result += totalPersent;
            }
        }
        else {
            totalPersent /= 3;
        }

        if (isWallSet)
        {
            result += totalPersent;
        }

        if (isFloorSet)
        {
            result += totalPersent;
        }

        if (isFeatureWallSet)
        {
            result += totalPersent;
        }

        return result;
    }

    public List<Wall> GetWallList()
    {
        return WallList;
    }

    public void SetAllWalls(bool state)
    {
        foreach (Wall w in GetWallList())
        {
            // Each of these SetAll methods only changes objects whose active state differs from
            // the one requested.
            if (w.ByObject.activeSelf != state)
            {
                w.ByObject.SetActive(state);
            }
        }
    }

    public void SetAllFloors(bool state)
    {
        foreach (Floor w in GetFloorList())
        {
            if (w.ByObject.activeSelf != state)
            {
                w.ByObject.SetActive(state);
            }
        }
    }

    public void SetAllDoors(bool state)
    {
        foreach (Door d in GetDoorList())
        {
            if (d.gameObject.activeSelf != state)
            {
                d.gameObject.SetActive(state);
            }
        }
    }

    public void SetAllWindows(bool state)
    {
        foreach (Window w in GetWindowList())
        {
            if (w.gameObject.activeSelf != state)
            {
                w.gameObject.SetActive(state);
            }
        }
    }

    public void SetAllFurniture(bool state)
    {
        foreach (Furniture furniture in GetFurntiureList())
        {
            if (furniture.gameObject.activeSelf != state)
            {
                furniture.gameObject.SetActive(state);
            }
        }
    }
    public void HideWallIfSeeBack()
    {
        foreach (Wall w in GetWallList())
        {
            // A wall is hidden when the camera looks in the same direction as its normal, so the
            // camera sees its back. Doors stuck to that wall follow the same visibility.
            bool visible = !IsFacingSameWay(Camera.main.transform.forward, w.HitData.normal);

            w.ByObject.SetActive(visible);
            foreach (Door d in GetDoorList())
            {
                if (d.stickWall == w.ByObject)
                {
                    d.gameObject.SetActive(visible);
                }
            }
        }

        foreach (Window window in GetWindowList())
        {
            // Windows use the forward direction of their centre mount point in place of a wall
            // normal.
            bool visible = !IsFacingSameWay(Camera.main.transform.forward, window.centerMountPoint.forward);
            window.gameObject.SetActive(visible);
        }
    }

    private static bool IsFacingSameWay(Vector3 viewDirection, Vector3 faceDirection)
    {
        // Only x and z count, with a 0.01 dead zone. Example: a view of (1, 0, 0) and a face of
        // (0.5, 0, -0.8) share a positive x, so this returns true; y is ignored.
        return (viewDirection.x > 0.01f && faceDirection.x > 0.01f)
            || (viewDirection.x < -0.01f && faceDirection.x < -0.01f)
            || (viewDirection.z > 0.01f && faceDirection.z > 0.01f)
            || (viewDirection.z < -0.01f && faceDirection.z < -0.01f);
    }

    public void HideWallCheckIfMiniRoom()
    {
       
    }

    public Room output()
    {
        return this;
    }
}
/// <summary>
/// Separate portrait and landscape slots each keep the rig's world pose and the main camera's local
/// pose, with a flag showing whether that slot has been filled.
/// </summary>
public class RoomDollHouseRecord
{
    private bool port_recorded = false;
    private bool land_recorded = false;
    private Vector3 port_CamAryPos;
    private Vector3 port_CamPos;
    private Vector3 land_CamAryPos;
    private Vector3 land_CamPos;

    private Quaternion port_CamAryRo;
    private Quaternion port_CamRo;
    private Quaternion land_CamAryRo;
    private Quaternion land_CamRo;

    public bool Port_recorded
    {
        get
        {
            return port_recorded;
        }

        set
        {
            port_recorded = value;
        }
    }
    public bool Land_recorded
    {
        get
        {
            return land_recorded;
        }

        set
        {
            land_recorded = value;
        }
    }

    public Vector3 Port_CamAryPos
    {
        get
        {
            return port_CamAryPos;
        }

        set
        {
            port_CamAryPos = value;
        }
    }

    public Quaternion Port_CamAryRo
    {
        get
        {
            return port_CamAryRo;
        }

        set
        {
            port_CamAryRo = value;
        }
    }

    public Vector3 Port_CamPos
    {
        get
        {
            return port_CamPos;
        }

        set
        {
            port_CamPos = value;
        }
    }

    public Quaternion Port_CamRo
    {
        get
        {
            return port_CamRo;
        }

        set
        {
            port_CamRo = value;
        }
    }

    public Vector3 Land_CamAryPos
    {
        get
        {
            return land_CamAryPos;
        }

        set
        {
            land_CamAryPos = value;
        }
    }

    public Quaternion Land_CamAryRo
    {
        get
        {
            return land_CamAryRo;
        }

        set
        {
            land_CamAryRo = value;
        }
    }

    public Vector3 Land_CamPos
    {
        get
        {
            return land_CamPos;
        }

        set
        {
            land_CamPos = value;
        }
    }

    public Quaternion Land_CamRo
    {
        get
        {
            return land_CamRo;
        }

        set
        {
            land_CamRo = value;
        }
    }

    /// <summary>
    /// The rig's position and rotation are world values, while the camera's are local to its
    /// parent, so restoring them needs the same hierarchy.
    /// </summary>
    public void SavePortPos(Transform cameraArray)
    {
        Port_recorded = true;
        Port_CamAryPos = cameraArray.position;
        Port_CamAryRo = cameraArray.rotation;

        Port_CamPos = Camera.main.transform.localPosition;
        Port_CamRo = Camera.main.transform.localRotation;
    }
    public void SaveLandPos(Transform cameraArray)
    {
        Land_recorded = true;
        Land_CamAryPos = cameraArray.position;
        Land_CamAryRo = cameraArray.rotation;

        Land_CamPos = Camera.main.transform.localPosition;
        Land_CamRo = Camera.main.transform.localRotation;
    }

    public void SaveDollHouseCamPosition(Transform cameraArray)
    {

        // Screen.width greater than Screen.height also counts as landscape, whatever
        // Screen.orientation reports; all other cases save the portrait slot.
        if (
                   Screen.orientation == ScreenOrientation.LandscapeRight ||
                   Screen.orientation == ScreenOrientation.LandscapeLeft ||
                   Screen.width > Screen.height
              )
        {
            SaveLandPos(cameraArray);
        }
        else
        {
            SavePortPos(cameraArray);
        }

    }

}
