using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;
using CameraExtensions = UnityEngine.Rendering.Universal.CameraExtensions;

public partial class DesignController : Controller {
    public DesignView dv;
    public Design_LandscapeController dlc;

    public Flat CurrentFlat;
    public Room CurrentRoom;

    private FlatStructure selectedFlatStructure;

    public FlatStructure SelectedFlatStructure {
        get => selectedFlatStructure;
        set {
            selectedFlatStructure = value;
            // The hint text follows the kind of structure; any other value keeps the previous
            // hint.
            if (selectedFlatStructure is Wall) {
                Debug.LogError("Selected Wall");
                SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[107][VersionSelect.Instance.GetLangIndex()]);
            }
            else if (selectedFlatStructure is Floor) {
                Debug.LogError("Selected Floor");
                SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[105][VersionSelect.Instance.GetLangIndex()]);
            }
            else if (selectedFlatStructure is Ceiling) {
                Debug.LogError("Selected Ceiling");
                SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[106][VersionSelect.Instance.GetLangIndex()]);
            }

            // Any selection, null included, closes the furniture info panel; the wall button is
            // highlighted only for a Wall and the floor button in every other case.
            FurnitureInfoPanel.Instance.ClosePanel();
            if (selectedFlatStructure is Wall) {
                dv.WallBtn.transform.Find("highlight").gameObject.SetActive(true);
                dv.FloorBtn.transform.Find("highlight").gameObject.SetActive(false);
            }
            else {
                dv.WallBtn.transform.Find("highlight").gameObject.SetActive(false);
                dv.FloorBtn.transform.Find("highlight").gameObject.SetActive(true);
            }
        }
    }

    private Vector3 floorExtents;

    public FurniturePlaceDesigner AutoDesigner;
    private TouchObject lastTouchObj = null;
    private RaycastHit lastTouchHit;

    private bool alignFurnitureMovement;

    public Vector3 FloorExtents {
        get { return floorExtents; }
        set { floorExtents = value; }
    }

    public bool AlignFurnitureMovement {
        get => alignFurnitureMovement;
        set => alignFurnitureMovement = value;
    }

    private bool showFurntiureMeaurement = false;

    public bool ShowFurntiureMeaurement {
        get { return showFurntiureMeaurement; }
        set {
            showFurntiureMeaurement = value;
        }
    }

    public bool ShowWallMeaurement = false;

    private Vector3 _floorTouchPoint;
    private Vector3 _wallTouchPoint;
    private Vector3 _ceilingTouchPoint;
    public bool FocusCurrentRoom = false;
    private GameObject Flatbase;

    public Vector3 FloorTouchPoint { get => _floorTouchPoint; set => _floorTouchPoint = value; }
    public Vector3 WallTouchPoint { get => _wallTouchPoint; set => _wallTouchPoint = value; }
    public Vector3 CeilingTouchPoint { get => _ceilingTouchPoint; set => _ceilingTouchPoint = value; }
    public SetCameraSubController cameraSetController;

    public Camera MinimapCamera;

    public FurnitureBtn FurnitureSelected;

    public int CurrentFocusRoom = 0;

    public Transform CameraArray;
    public Transform MovementAniCameraArray;

    public bool isSelectingFeatureWall;
    public bool IsWatchedBathroomTutorialSlideAgain = false;

    public bool IsMaterialSearching = false;
    public bool toNewRoomBuffer = false;

    private GameObject horizontalDraggable;

    public GameObject selectFurnitre = null;

    public PlaceMethod CurrentFloorPattern {
        get => currentFloorPattern;
        set => currentFloorPattern = value;
    }


    private MaterialBtn selectedMaterialButton;

    public MaterialBtn SelectedMaterialButton {
        get => selectedMaterialButton;
        set {
            selectedMaterialButton = value;
            // Picking a material hides the selected furniture's bounds, measurement and the
            // control panel in both the portrait and the landscape view.
            if (Furniture.SelectedFurniture != null) {
                Furniture.SelectedFurniture.ShowBoundsRenderer(false);
                Furniture.SelectedFurniture.ShowMeaurement(false);
                dv.FurnitureControlPanel.gameObject.SetActive(false);
                dlc.dlv.FurnitureControlPanel.gameObject.SetActive(false);
            }
        }
    }

    public bool WaitingLoginBack = false;

    public DesignProject SelectedDesignProject;

    public Transform PreReplaceFurni;

    public GameObject NoFunctionDoorGiz;

    private float camZoomValue;

    private void Start() {
        dv = (DesignView)MyView;
        dlc = GetComponent<Design_LandscapeController>();

        dv.Portrait.gameObject.SetActive(false); //將Update橫板同步

        ActiveFurntiureCat(dv.FurnitureCatConent.GetComponentInChildren<Button>().transform, true);

        StartCoroutine(FillFlatData());
    }

    private bool firstHint = false;

    public Light DirectLight;
    public GameObject PointLightGroup;

    public void QuitScene() {
        MyView.transform.gameObject.SetActive(false);
        SetConfirmQuitMeg(false);
        GoHomePage();
    }

    private GameObject stepFadeTitle = null;

    public void ToStep(int step, int roomNum = -1, bool updateCam = false) {
        // -1 means no room given and focuses the first room of the type.
        if (roomNum == -1) {
            CurrentFocusRoom = 0;
        }
        else {
            CurrentFocusRoom = roomNum;
        }

        // Step 0 only asks to confirm quitting; DesignStep, UI and camera stay unchanged.
        if (step == 0) {
            SetConfirmQuitMeg(true);
            return;
        }

        DesignStep = (DesignStepEnum)step;


        SetConfirmQuitMeg(false);


        // Values below 99 double as Room.RoomTypeEnum values, so a step picks the room of that
        // type at CurrentFocusRoom and starts it at the floor step.
        if (step < 99) {
            CurrentRoom = CurrentFlat.GetRoomByType((Room.RoomTypeEnum)DesignStep, CurrentFocusRoom);
            RoomStep = RoomStepEnum.Floor;
            // The first-visit hint is shown once per controller, in both orientations.
            if (!firstHint) {
                firstHint = true;
                dlc.dlv.FirstHintMeg.gameObject.SetActive(true);
                dv.FirstHintMeg.gameObject.SetActive(true);
                dlc.dlv.FirstStyleHintMeg.gameObject.SetActive(false);
                dv.FirstStyleHintMeg.gameObject.SetActive(false);
            }

            if (SelectedFlatStructure != null) {
                SelectedFlatStructure.SetHightlight(false);
            }

            SelectedFlatStructure = CurrentRoom.GetFloorList()[0];
            SelectedFlatStructure.SetHightlight(true);

            CheckActiveMatApplyWayPan();
        }

        // Step 999 is the style step; outside the House version it returns before the UI refresh
        // and before toNewRoomBuffer is set.
        if (step == 999) {
            if (VersionSelect.Instance.Version != VersionSelect.VersionEnum.House) {
                return;
            }

            RoomStep = RoomStepEnum.Style;


            SelectedFlatStructure.SetHightlight(false);
            if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.House) {
                CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom, CurrentFocusRoom);
            }
            else if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office) {
                CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.Officeroom, CurrentFocusRoom);
            }


            SelectedFlatStructure = CurrentRoom.GetFloorList()[0];
        }

        UpdateUIPattern();

        if (updateCam) {
            CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
        }

        toNewRoomBuffer = true;
    }

    public void ToRoomStep(RoomStepEnum step, bool keepFlatStructureUI = false, bool dontclosepopup = false) {
        // Asking for the current step does nothing, so the UI is not refreshed.
        if (step == RoomStep) {
            return;
        }

        Debug.Log("ToStep " + (int)step + " room " + CurrentRoom.RoomName);
        RoomStep = step;

        UpdateUIPattern(keepFlatStructureUI, dontclosepopup);
    }


    /// <summary>
    /// 透過Flatinfo店回傳的json建立房間
    /// </summary>
    public IEnumerator FillFlatData() {
        var getflatinfodatafirst = false;

        CloseFurniturePopup();

        // Polls every half second until the scene holds "starting_point"; there is no timeout, so
        // nothing below runs until it appears.
        while (getflatinfodatafirst == false) {
            yield return new WaitForSeconds(0.5f);
            if (GameObject.Find("starting_point") != null)
            {
                getflatinfodatafirst = true;
            }
            else
                getflatinfodatafirst = false;
        }

        GetComponent<SetCameraSubController>().ClearData();

        isFirstTimeWatchFlat = true;

        ((DesignModel)_myData).WindowList = new List<Window>();
        ((DesignModel)_myData).DoorList = new List<Door>();
        NoFunctionDoorGiz = new GameObject("NoFunctionDoorGiz");
        foreach (var gameObj in FindObjectsOfType<GameObject>(true)) {
            if (gameObj == null) continue;
            // Every object except UI and Mirror layers and wall, floor or ceiling geometry gets
            // ITouchableUI, leaving only those surfaces to be picked as flat structures.
            if (gameObj.GetComponent<ITouchableUI>() == null &&
                LayerMask.LayerToName(gameObj.layer) != "UI" &&
                LayerMask.LayerToName(gameObj.layer) != "Mirror" &&
                !gameObj.name.Contains("Wall_") &&
                !gameObj.name.Contains("floor_") &&
                !gameObj.name.Contains("ceiling")) {
                gameObj.AddComponent<ITouchableUI>();
            }


            if (gameObj == null) continue;

            if (LayerMask.LayerToName(gameObj.layer) == "Ceiling") {
                Ceilings.Add(gameObj);
            }

            if (gameObj.GetComponent<Light>() &&
                gameObj.activeSelf &&
                gameObj.GetComponent<Light>().type == UnityEngine.LightType.Directional) {
                DirectLight = gameObj.GetComponent<Light>();
            }

            if (gameObj.name == "Pointlight_group") {
                PointLightGroup = gameObj;
            }

            #region Door

            if (gameObj.name.Contains("Door_frame"))
            {
                Renderer[] rendererarray1 = gameObj.GetComponentsInChildren<Renderer>();

                foreach (var r1 in rendererarray1)
                {
                    var boxc1 = r1.gameObject.AddComponent<BoxCollider>();
                    boxc1.size = Vector3.one;
                    boxc1.center = Vector3.zero;
                }

                GameObject attachedDoorGiz = gameObj.transform.GetChild(0).gameObject;

                // Walks children from last to first because DestroyImmediate shifts later indices;
                // child 0 is never visited, so it stays the gizmo unless a child named with "Root"
                // is found, and the lowest-indexed such child wins.
                for (int i = gameObj.transform.childCount - 1; i > 0; i--)
                {
                    if (gameObj.transform.GetChild(i).name.Contains("Root"))
                    {
                        attachedDoorGiz = gameObj.transform.GetChild(i).gameObject;
                        continue;
                    }

                    DestroyImmediate(gameObj.transform.GetChild(i).gameObject);
                }

                var door = gameObj.AddComponent<Door>();

                if (attachedDoorGiz.GetComponent<Renderer>())
                {
                    // DestroyImmediate rather than Destroy, so the removed renderer is already
                    // gone when GetComponentsInChildren runs on the next lines and does not widen
                    // the bounds.
                    DestroyImmediate(attachedDoorGiz.GetComponent<Renderer>());
                }

                Renderer[] rendererarray = attachedDoorGiz.GetComponentsInChildren<Renderer>();

                foreach (var r in rendererarray)
                {
                    // SetParent keeps world pose by default, so detaching and reattaching below
                    // leaves every renderer where it was.
                    r.transform.SetParent(null);
                }

                // Requires at least one renderer under the model, otherwise indexing [0] throws
                // and the whole setup coroutine stops.
                Bounds combinedBounds = rendererarray[0].GetComponent<Renderer>().bounds;
                for (var i = 1; i < rendererarray.Length; i++)
                {
                    combinedBounds.Encapsulate(rendererarray[i].GetComponent<Renderer>().bounds);
                }

                foreach (var r in rendererarray)
                {
                    r.transform.SetParent(attachedDoorGiz.transform);
                }

                door.DoorBounds = combinedBounds;
                door.DefaultModel = attachedDoorGiz.gameObject;

                // Width is the larger horizontal extent and thinness the smaller, so the result
                // does not depend on which axis the frame faces. Example: bounds 0.9 x 0.1 give
                // width 0.9 and thinness 0.1, a gizmo x scale of 0.09 and a collider of 0.9 x 1 x
                // 0.2.
                var width = Math.Max(combinedBounds.size.x, combinedBounds.size.z);
                var thinness = Math.Min(combinedBounds.size.x, combinedBounds.size.z);

                door.Width = width;
                door.Thinness = thinness;

                var doorGiz = Instantiate(Resources.Load<GameObject>("Prefabs/DoorGizmo"), gameObj.transform);
                doorGiz.name = "DoorGizmo";
                doorGiz.transform
                    .Find("Gizmo").localScale = new Vector3(width / 10f, 1f, 1f);
                door.SelectedGizmo = doorGiz.transform.Find("GizmoP/Image").gameObject;
                var boxc = gameObj.AddComponent<BoxCollider>();
                boxc.size = new Vector3(width, 1f, thinness * 2f);
                boxc.center = new Vector3(0, 3, 0);

                ((DesignModel)_myData).DoorList.Add(door);

                // Frames facing +z get the gizmo image turned the other way and moved to positive
                // local z, so it sits on the same side as the door's forward direction.
                if (door.transform.forward.z > 0) {
                    doorGiz.transform.Find("GizmoP/Image").transform.localRotation = Quaternion.Euler(90, -90, 0f);
                    doorGiz.transform.Find("GizmoP/Image").transform.localPosition =
                        new Vector3(0, 0, Math.Abs(doorGiz.transform.Find("GizmoP/Image").transform.localPosition.z));
                }
                else {
                    doorGiz.transform.Find("GizmoP/Image").transform.localRotation = Quaternion.Euler(90, 90, 0f);
                }
            }

            #endregion


            if (gameObj.name.Contains("Window_frame")) {
                var window = gameObj.AddComponent<Window>();

                // Only the descendants' renderers count toward the window bounds; child 0 remains
                // the default model.
                DestroyImmediate(gameObj.transform.GetChild(0).GetComponent<Renderer>());

                var rendererarray = gameObj.transform.GetChild(0).GetComponentsInChildren<Renderer>();

                foreach (var r in rendererarray) {
                    r.transform.SetParent(null);
                }

                Bounds combinedBounds = rendererarray[0].GetComponent<Renderer>().bounds;
                for (var i = 1; i < rendererarray.Length; i++) {
                    combinedBounds.Encapsulate(rendererarray[i].GetComponent<Renderer>().bounds);
                }

                foreach (var r in rendererarray) {
                    r.transform.SetParent(gameObj.transform.GetChild(0));
                }

                window.WindowBounds = combinedBounds;
                window.DefaultModel = gameObj.transform.GetChild(0).gameObject;

                var width = Math.Max(combinedBounds.size.x, combinedBounds.size.z);
                var thinness = Math.Min(combinedBounds.size.x, combinedBounds.size.z);

                window.Width = width;
                window.Thinness = thinness;

                var windowGiz = Instantiate(Resources.Load<GameObject>("Prefabs/WindowGizmo"), gameObj.transform);
                windowGiz.name = "WindowGizmo";
                windowGiz.transform
                    .Find("Gizmo").localScale = new Vector3(width / 10f, 1f, 1f);
                window.SelectedGizmo = windowGiz.transform.Find("Image").gameObject;
                var boxc = gameObj.AddComponent<BoxCollider>();
                boxc.size = new Vector3(width, 1f, thinness * 2f);
                boxc.center = new Vector3(0, 3, 0);
                ((DesignModel)_myData).WindowList.Add(window);
            }
        }

        // FlatInfo and its FlatInfoData are created on demand so GetFlatJsonData below always has
        // a target.
        if (GameObject.Find("FlatInfo") == null) {
            new GameObject("FlatInfo");
        }

        if (GameObject.Find("FlatInfo").GetComponent<FlatInfoData>() == null) {
            GameObject.Find("FlatInfo").AddComponent<FlatInfoData>();
        }

        GameObject.Find("FlatInfo").GetComponent<FlatInfoData>().GetFlatJsonData();

        CurrentFocusRoom = 0;

        DesignStep = DesignStepEnum.Style;
        RoomStep = RoomStepEnum.Style;

        CameraArray = GameObject.Find("CameraArray").transform;

        MovementAniCameraArray = GameObject.Find("Main").transform.Find("MovementAniCameraArray");

        var flatjson = GameObject.Find("FlatInfo").GetComponent<FlatInfoData>();

        Flatbase = flatjson.Flatbase;
        uselessPart = flatjson.UselessPart;

        Pricings.Clear();
        foreach (Transform child in dv.PricingWindow.GetComponentInChildren<ScrollRect>().content) {
            Destroy(child.gameObject);
        }

        foreach (Transform child in dlc.dlv.PricingWindow.GetComponentInChildren<ScrollRect>().content) {
            Destroy(child.gameObject);
        }

        if (DirectLight == null) {
            dv.DirectLightBtn.gameObject.SetActive(false);
            dlc.dlv.DirectLightBtn.gameObject.SetActive(false);
        }
        else {
            dv.DirectLightBtn.gameObject.SetActive(false);
            dlc.dlv.DirectLightBtn.gameObject.SetActive(false);
        }

        if (PointLightGroup == null) {
            dv.PointLightBtn.gameObject.SetActive(false);
            dlc.dlv.PointLightBtn.gameObject.SetActive(false);
        }
        else {
            dv.PointLightBtn.gameObject.SetActive(true);
            dlc.dlv.PointLightBtn.gameObject.SetActive(true);
        }

        List<Room> roomBuff = new List<Room>();

        foreach (var r in flatjson.FlatInfoJson["Room"].AsArray) {
            var roomObj = r.Value.AsObject;

            List<Floor> _flist = new List<Floor>();
            List<Ceiling> _clist = new List<Ceiling>();
            List<Wall> _wlist = new List<Wall>();

            _flist.Add(new Floor(GameObject.Find(roomObj["Floor"]), int.Parse(roomObj["MaterialsIndex"])));
            // 2048 is 1 << 11, so only colliders on layer 11 directly above the floor centre
            // become this room's ceiling; if nothing is hit, the room has no ceiling.
            if (Physics.Raycast(_flist[0].Center, Vector3.up, out RaycastHit hitInfo, Mathf.Infinity, 2048)) {
                _clist.Add(new Ceiling(hitInfo.transform.gameObject, 0));
            }

            // Wall indices restart at 1 in each room and advance only for walls found in the
            // scene, so a missing wall leaves no gap.
            var wallIndex = 1;

            // The room is created before its walls because each Wall takes roomInit as its owner.
            Room roomInit;
            int roomType = int.Parse(roomObj["RoomType"]);
            if (roomType == (int)Room.RoomTypeEnum.Bathroom) {
                roomInit = new Bathroom(roomType, "", _flist, _wlist, _clist, roomBuff, roomObj["ExtraData"]);
            }
            else if (roomType == (int)Room.RoomTypeEnum.Kitchen) {
                roomInit = new Kitchen(roomType, "", _flist, _wlist, _clist, roomBuff, roomObj["ExtraData"]);
            }
            else {
                roomInit = new Room(roomType, "", _flist, _wlist, _clist, roomBuff, roomObj["ExtraData"]);
            }

            foreach (var w in roomObj["Walls"].AsArray) {
                var wallObj = w.Value.AsObject;


                if (GameObject.Find(wallObj["Name"]) == null) continue;
                _wlist.Add(new Wall(GameObject.Find(wallObj["Name"])
                    , wallIndex++
                    , int.Parse(wallObj["MaterialsIndex"])
                    , _flist, roomInit));
            }

            roomBuff.Add(roomInit);
        }


        CurrentFlat = new Flat(flatjson.FlatInfoJson["FlatName"], roomBuff);

        if (FindObjectOfType<Floorplaner>()) {
            CurrentFlat.PresetJSON = FindObjectOfType<Floorplaner>().GetComponent<Floorplaner>().ToiletSetJSON;
        }

        Ceilings.Clear();

        if (GameObject.Find("Cube")) {
            GameObject.Find("Cube").SetActive(false);
        }

        dv.JoysickGu.gameObject.SetActive(false);

        dlc.dlv.JoysickGu.gameObject.SetActive(false);


        SetConfirmQuitMeg(false);
        dv.FurnitureControlPanel.gameObject.SetActive(false);
        dlc.dlv.FurnitureControlPanel.gameObject.SetActive(false);

        dlc.dlv.GoAIHint.gameObject.SetActive(true);


        UpdateControl();


        UpdateUIPattern();
        // Both branches create AutoDesigner; a saved project is loaded, otherwise only a House
        // scene that is not a template is auto-designed.
        if (GetComponent<MainController>().SelectedDesignProject != null) {
            Debug.LogError("LoadDesign");
            var saveLoader = new SaveLoader();
            AutoDesigner = new FurniturePlaceDesigner(CurrentFlat, this);
            StartCoroutine(saveLoader.LoadDesign(this));
        }
        else {
            Debug.LogError("No need to Load Design ");
            AutoDesigner = new FurniturePlaceDesigner(CurrentFlat, this);
            if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.House &&
                !GetComponent<MainController>().IsTemplateScene) {
                AutoDesigner = new FurniturePlaceDesigner(CurrentFlat, this);
                StartCoroutine(AutoDesigner.AutoDesign());
            }
        }

        // CurrentRoom must be set by the calls above and hold at least one floor; the first floor
        // is selected but left unhighlighted.
        SelectedFlatStructure = CurrentRoom.GetFloorList()[0];
        SelectedFlatStructure.SetHightlight(false);

        CheckActiveMatApplyWayPan();
        SetupFuniturePopupCat();

        ApplyStyle(0, false);
        ((MainView)GetComponent<MainController>().MyView).LoadingPage.gameObject.SetActive(false);

        SetMaterialBottom(3);


        #region 實時小地圖

        // Reuses a scene object named MinimapCamera if present, otherwise creates one; it becomes
        // an orthographic top-down camera 20 units up, rendering without shadows into the Minimap
        // texture.
        GameObject Minimap = GameObject.Find("MinimapCamera");
        if (Minimap == null) {
            Minimap = new GameObject("Minimap");
        }

        if (Minimap.GetComponent<Camera>() == null)
            Minimap.AddComponent<Camera>();


        Camera _minimap_Camera = Minimap.GetComponent<Camera>();
        _minimap_Camera.orthographic = true;
        _minimap_Camera.targetTexture = Resources.Load<RenderTexture>("Minimap");
        _minimap_Camera.backgroundColor = Color.white;
        _minimap_Camera.clearFlags = CameraClearFlags.SolidColor;
        _minimap_Camera.GetUniversalAdditionalCameraData().renderShadows = false;
        Minimap.transform.position = new Vector3(0, 20, 0);
        Minimap.transform.eulerAngles = new Vector3(90, 0, 0);
        Minimap.AddComponent<MinimapCamera>();
        Minimap.GetComponent<MinimapCamera>().targetcamera = Camera.main.gameObject;
        MinimapCamera = _minimap_Camera;

        dlc.dlv.MinimapView.transform.gameObject.SetActive(false);
        dlc.dlv.OpenMinimapBtn.transform.gameObject.SetActive(false);

        #endregion


        #region 攝影機效果

        Camera.main.backgroundColor = new Color(0.75f, 0.75f, 0.75f);
        Camera.main.clearFlags = CameraClearFlags.SolidColor;
        // Clears bit 22 so the main camera no longer draws layer 22.
        Camera.main.cullingMask &= ~(1 << 22);

        #endregion

        SoundManager.Instance.RandomBG();
    }

    private void SetRoomFurnitureActive(bool state) {
        foreach (var r in CurrentFlat.GetRooms()) {
            r.SetFurnitureActive(state);
        }
    }

    public void SelectFurniture(FurnitureBtn furnitureBtn, GameObject box) //傢俱 UI上按鈕 點選下去後
    {
        FurnitureSelected = furnitureBtn;

        // What a furniture button does depends on the room step; in other steps it is only
        // remembered in FurnitureSelected.
        switch (RoomStep) {
            case RoomStepEnum.Pattern:
                if (CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom) {
                    CurrentRoom.isLayoutSet = true;
                    ((Bathroom)CurrentRoom).ApplyFeatureFurniture(furnitureBtn, default);
                }

                break;
            case RoomStepEnum.Furniture:

                // A pending replacement target is used once and then cleared, along with its
                // scroll highlight.
                if (PreReplaceFurni != null) {
                    CurrentRoom.AddNewFurniture(furnitureBtn, PreReplaceFurni, null, "", box); //放於此 會是依反射角度計算而非look方向
                    dv.FurnitureScrollHighlight.gameObject.SetActive(false);
                    PreReplaceFurni = null;
                }
                else {
                    CurrentRoom.AddNewFurniture(furnitureBtn, null, null, "", box); //放於此 會是依反射角度計算而非look方向
                }

                break;
            case RoomStepEnum.Window:
                // The dragged box is destroyed only when a curtain goes onto a selected window.
                if (Window.SelectedWindow != null) {
                    UnityEngine.Object.Destroy(box);
                    Window.SelectedWindow.AddCurtain(furnitureBtn);
                }

                break;
        }
    }

    public void ApplyFeatureFurniture(RaycastHit rayhit) {
        // Unity's bool conversion also treats a destroyed button as missing.
        if (!FurnitureSelected) return;
        Debug.Log("ApplyFeatureFurniture - " + rayhit.point);
        if (RoomStep == RoomStepEnum.Pattern) {
            // Only floors of the current room are matched, and only a bathroom takes the feature;
            // the floor highlight is cleared either way.
            foreach (var f in CurrentRoom.GetFloorList()) {
                if (rayhit.transform.gameObject == f.ByObject) {
                    if (CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom) {
                        ((Bathroom)CurrentRoom).ApplyFeatureFurniture(FurnitureSelected, rayhit);
                    }

                    break;
                }
            }

            HighlightFloor(null);
        }
        else {
            Debug.Log("Not in Pattern step, nothing feature furniture apply");
        }
    }

    public void SaveAndQuit() {
        // The scene is left only from the save callback; without a login the flag makes the login
        // page return to designing.
        if (GetComponent<MainController>().IsLogined) {
            System.Action CB = () => {
                QuitScene();
            };
            StartCoroutine(SaveDesign(CB));
        }
        else {
            GetComponent<MainController>().DesigningLogin = true;
            GetComponent<MainController>().GoLoginPage();
        }
    }

    public void QuickSave() {
        // The block panel stays up until the save finishes and its callback runs.
        dv.BlockPanel.gameObject.SetActive(true);
        System.Action CB = () => {
            dv.BlockPanel.gameObject.SetActive(false);
            dlc.dlv.QuickSaveMeg.gameObject.SetActive(true);
        };
        StartCoroutine(SaveDesign(CB, false, true));
    }

    public void Render() {
        GetComponent<MainController>().GoHomePage();
    }
}
