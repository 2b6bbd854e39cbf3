/*
 * Drives the design screen's UI: sliding panels, the material info card, the lighting toggles,
 * material pattern choice, the furniture category lists, bathroom fixture snapping and a popup
 * preview camera. Most setters move or toggle the panels in dv, often with iTween, and then pass
 * the same call on to dlc. The methods share controller state: CurrentRoom and CurrentFocusRoom
 * set by UpdateControl, the selected material and furniture buttons, and the horizontalDraggable
 * gizmo that the bathroom category code creates and later methods move or destroy. Several lookups
 * find objects by name with GameObject.Find, so those names must stay unique in the scene.
 */
using Assets.Scripts.CameraControl;
using System;
using System.Linq;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class DesignController : Controller
{
    #region UI Setter
    /// <summary>
    /// Sets IsMaterialSearching before anything else, so code reading the flag during the slide
    /// already sees the new state.
    /// </summary>
    public void SetSearchPanel(bool state)
    {
        IsMaterialSearching = state;
        dlc.SetSearchPanel(state);
        // Opening slides the panel to local x = 0 while keeping the pivot's local y and z; closing
        // returns it to the pivot's own local position. Both take 0.3 s.
        iTween.MoveTo(dv.SearchPanel.gameObject, iTween.Hash("position", state ? new Vector3(0, dv.SearchPanelPivot.localPosition.y, dv.SearchPanelPivot.localPosition.z) : dv.SearchPanelPivot.localPosition, "islocal", true, "time", 0.3f));
        StartCoroutine(SreachBtnAni(state));

        // Deactive Pattern Background
        SetApplyMatToOtherRoomPanel(false);

        // Opening reruns the search with whatever text is still in the input field; closing
        // searches with an empty string instead.
        if (state)
        {
           SearchCurrent(dv.MaterialSearchIF.text);
        }
        else
        {
            SearchCurrent("");
        }
    }
    public void SetConfirmQuitMeg(bool state)
    {
        Debug.Log("SetConfirmQuitMeg - " + state.ToString());

        dlc.SetConfirmQuitMeg(state);

        // Shown means the pivot's world x and z with y = 0; hidden means the pivot's world
        // position. The move takes 1 second.
        iTween.MoveTo(dv.ConfirmQuitMeg.gameObject, state ? new Vector3(dv.FunctionConfirmPivot.position.x, 0, dv.FunctionConfirmPivot.position.z) : dv.FunctionConfirmPivot.position, 1);
    }

    public void HideMaterialInfo(bool NeedHandleBottom = false)
    {
        // Sends the info card back to the pivot, then shrinks the close button's width from its
        // current value to 0 over 0.13 s. iTween calls UpdateMaterialInfoCloseBtn by name on each
        // step.
        iTween.MoveTo(dv.MaterialInfo.gameObject, dv.FunctionConfirmPivot.position, 1);
        RectTransform MaterialInfoCloseBtnRect = dv.MaterialInfoCloseBtn.GetComponent<RectTransform>();
        iTween.ValueTo(dv.MaterialInfoCloseBtn.gameObject, iTween.Hash("from", MaterialInfoCloseBtnRect.sizeDelta.x, "to", 0f, "time", .13f, "onupdatetarget", gameObject, "onupdate", "UpdateMaterialInfoCloseBtn"));
        dlc.HideMaterialInfo(NeedHandleBottom);
    }

    public void ShowInfo()
    {
        // Floor data wins over material data when both are set. Only floor data has a size. For
        // example, width 600 and height 300 shows "600mm x 300mm"; material data shows "N/A".
        Sprite Sprite;
        string Name;
        float width = 0 , height = 0;

        if (SelectedMaterialButton)
        {
            if(SelectedMaterialButton.BtnFloorData != null)
            {
                Sprite = SelectedMaterialButton.BtnFloorData.Icon;
                Name = SelectedMaterialButton.BtnFloorData.name;
                width = SelectedMaterialButton.BtnFloorData.width;
                height = SelectedMaterialButton.BtnFloorData.height;
                dv.MaterialInfo.Find("ContentScroll/Viewport/Content/Size/content").GetComponent<Text>().text = width.ToString() + "mm" + " x " + height.ToString() + "mm";
            } 
            else
            {
                Sprite = SelectedMaterialButton.btnMaterialData.icon;
                Name = SelectedMaterialButton.btnMaterialData.FileName;
                dv.MaterialInfo.Find("ContentScroll/Viewport/Content/Size/content").GetComponent<Text>().text = "N/A";

            }

            dv.MaterialInfo.Find("Icon/Image").GetComponent<Image>().sprite = Sprite;
            dv.MaterialInfo.Find("ContentScroll/Viewport/Content/Name/content").GetComponent<Text>().text = Name;
   
        }
        else
            return;

        iTween.MoveTo(dv.MaterialInfo.gameObject, new Vector3(dv.FunctionConfirmPivot.position.x, 0, dv.FunctionConfirmPivot.position.z), .4f);

        SetConfirmQuitMeg(false);
        dv.MaterialInfo.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate { HideMaterialInfo(true); });
        RectTransform MaterialInfoCloseBtnRect = dv.MaterialInfoCloseBtn.GetComponent<RectTransform>();
        // Grows the close button from its current width to 360 over 0.13 s, the reverse of the
        // shrink in HideMaterialInfo.
        iTween.ValueTo(dv.MaterialInfoCloseBtn.gameObject, iTween.Hash("from", MaterialInfoCloseBtnRect.sizeDelta.x, "to", 360f, "time", .13f, "onupdatetarget", gameObject, "onupdate", "UpdateMaterialInfoCloseBtn"));

    }

    /// <summary>
    /// Called by name through iTween's "onupdate". Only the width changes; the height stays at 108.
    /// </summary>
    private void UpdateMaterialInfoCloseBtn(float xPos)
    {
        dv.MaterialInfoCloseBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(xPos, 108);
    }

    public void UpdateControl()
    {
        // Puts the camera back at its rig's origin before the room is chosen again.
        CameraArray.GetComponentInChildren<UnityEngine.Camera>().transform.localPosition = Vector3.zero;
        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Loft_Condominium)
        {
            // Casts DesignStep straight to RoomTypeEnum, so this branch depends on the two enums
            // sharing numeric values.
            CurrentRoom = CurrentFlat.GetRoomByType((Room.RoomTypeEnum)DesignStep, CurrentFocusRoom);
        }
        else if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
        {
            // Takes the second space-separated word of the project name as a 1-based room number,
            // e.g. "Office 3" gives CurrentFocusRoom 2. A name without a space throws
            // IndexOutOfRangeException. A second word that is not an integer throws
            // FormatException.
            CurrentFocusRoom = int.Parse(GameObject.Find("ControllerContainer").GetComponent<MainController>().SelectedDesignProject.ProjectName.Split(' ')[1]) - 1;
            CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.Officeroom, CurrentFocusRoom);
        }
        // The Camera and Style steps always use the living room, or the office room in Office
        // mode. They also put the camera point over the centre of the room's first floor at y = 0
        // and clear both rotations.
        if (DesignStep == DesignStepEnum.Camera || DesignStep == DesignStepEnum.Style)
        {
            if (VersionSelect.Instance.Version != VersionSelect.VersionEnum.Office)
            {
                CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom, CurrentFocusRoom);
            }
            else if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
            {
                CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.Officeroom, CurrentFocusRoom);
            }
            CurrentRoom.CameraPoint = new Vector3(CurrentRoom.GetFloorList()[0].Center.x, 0, CurrentRoom.GetFloorList()[0].Center.z);
            CurrentRoom.CameraHeadRotate = Vector3.zero;
            CurrentRoom.CameraBodyRotate = Vector3.zero;
        }
        else
        {
            if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
            {
                CurrentFocusRoom = int.Parse(GameObject.Find("ControllerContainer").GetComponent<MainController>().SelectedDesignProject.ProjectName.Split(' ')[1]) - 1;
                CurrentRoom = CurrentFlat.GetRoomByType(Room.RoomTypeEnum.Officeroom, CurrentFocusRoom);
            }
        }
    }

    public void SetDirectLight(bool state)
    {
        // With no DirectLight nothing changes, and that includes the two button highlights.
        if (DirectLight != null)
        {
            if (state)
            {
                dv.DirectLightBtn.transform.Find("highlight").gameObject.SetActive(true);
                dlc.dlv.DirectLightBtn.transform.Find("highlight").gameObject.SetActive(true);
                DirectLight.color = new Color32(34, 45, 60, 255);
                DirectLight.intensity = 1;
                DirectLight.bounceIntensity = 10;

                // On: a dark blue-grey light at intensity 1, bounce 10 and the night skybox. Off:
                // white at 0.7, bounce 5 and the white skybox.
                RenderSettings.skybox = Resources.Load<Material>("Materials/Skybox/Night Skybox LC2");
            }
            else
            {
                dv.DirectLightBtn.transform.Find("highlight").gameObject.SetActive(false);
                dlc.dlv.DirectLightBtn.transform.Find("highlight").gameObject.SetActive(false);
                DirectLight.color = new Color32(255, 255, 255, 255);
                DirectLight.intensity = .7f;
                DirectLight.bounceIntensity = 5;

                // This tints the skybox material that is still assigned, before the white one
                // loaded on the next line replaces it.
                RenderSettings.skybox.color = new Color32(255, 255, 255, 255);
                RenderSettings.skybox = Resources.Load<Material>("Materials/Skybox/White Skybox LC2");
            }
        }
    }

    public void SetPointLight(bool state)
    {
        // With no PointLightGroup both button highlights are also left unchanged.
        if (PointLightGroup != null)
        {
            if (state)
            {
                dv.PointLightBtn.transform.Find("highlight").gameObject.SetActive(true);
                dlc.dlv.PointLightBtn.transform.Find("highlight").gameObject.SetActive(true);
                PointLightGroup.gameObject.SetActive(true);
            }
            else
            {
                dv.PointLightBtn.transform.Find("highlight").gameObject.SetActive(false);
                dlc.dlv.PointLightBtn.transform.Find("highlight").gameObject.SetActive(false);
                PointLightGroup.gameObject.SetActive(false);
            }
        }
    }

    public void ReplaceGIFurnitureShader()
    {
        foreach (Room r in CurrentFlat.GetRooms())
        {
            foreach (Furniture f in r.GetFurntiureList())
            {

            }
        }
    }
    #endregion

    #region Privacy Method

    #region Action Method
    public void SetMaterialPattern() {
        dv.PatternWayBtnPanel.gameObject.SetActive(true);
        dlc.SetMaterialPattern();
    }
    /// <summary>
    /// Highlights only the button whose sibling index equals buttonIndex. index must be a valid
    /// PlaceMethod value because it is cast directly.
    /// </summary>
    public void SetMaterialPattern(int index, int buttonIndex)
    {
        foreach (Button b in dv.PatternWayBtnContent.GetComponentsInChildren<Button>())
        {
            if (b.transform.GetSiblingIndex() == buttonIndex)
            {
                b.transform.Find("highlight").gameObject.SetActive(true);
            }
            else
            {
                b.transform.Find("highlight").gameObject.SetActive(false);
            }
        }
        CurrentFloorPattern = (PlaceMethod)index;
        dlc.SetMaterialPattern(index, buttonIndex);
        // CheckActiveMatApplyWayPan runs before TriggerMatApplyWayPan, after CurrentFloorPattern
        // and dlc have been updated.
        CheckActiveMatApplyWayPan();

        TriggerMatApplyWayPan();
    }

    public void SetDoorAndAdjWall(bool state, bool lockState = false)
    {

    }

    public void HighlightFloor(GameObject floor = null)
    {
        // A null floor removes the first object named "FloorHighlight" and stops. A non-null call
        // adds a new highlight and leaves any existing one in place.
        if (!floor)
        {
            if (GameObject.Find("FloorHighlight"))
            {
                Destroy(GameObject.Find("FloorHighlight"));
            }
            return;
        }
        GameObject go = Instantiate(((DesignModel)_myData).WallShingPrefab);
        go.name = "FloorHighlight";
        go.transform.position = floor.GetComponent<MeshRenderer>().bounds.center;
        // The highlight covers the floor's renderer bounds with padding. For example, a 4 × 0.02 ×
        // 3 floor gives a 4.1 × 0.42 × 3.1 box.
        go.transform.localScale = (floor.GetComponent<MeshRenderer>().bounds.size + new Vector3(.1f, .4f, .1f));
    }

    #endregion

    #region Btn event

    private void GoHomePage()
    {
        // Clears SetCameraSubController data only when that component is on this object, then
        // hands control to MainController and picks a random background track.
        if (GetComponent<SetCameraSubController>())
        {
            GetComponent<SetCameraSubController>().ClearData();
        }
        GetComponent<MainController>().GoHomePage();

        SoundManager.Instance.RandomBG();
    }
    #endregion

    #region Active N/A
    public void ActiveMaterialCat(Transform button, bool isFirstSetup = false)
    {
        // Finds the category entry by the button's name. If no child has that name, target is null
        // and the next uses of target throw.
        Transform target = dv.MaterialCatConent.Find(button.name);
        foreach (Transform t in dv.MaterialCatConent)
        {
            t.Find("Text").GetComponent<Text>().color = Color.white;
        }
        // Every category label turns white first, then the chosen one turns teal (99, 229, 220).
        target.Find("Text").GetComponent<Text>().color = new Color32(99, 229, 220, 255);
        dv.SearchBtn.gameObject.SetActive(true);
        dv.MaterialInfoBtn.gameObject.SetActive(false);

        dlc.ActiveMaterialCat(target.name);
        // StartCoroutine returns at the coroutine's first yield, so HighlightMaterialsList below
        // may run before the list is fully loaded.
        StartCoroutine(LoadMaterialsList(target.name));

        if (isFirstSetup)
            return;

        HighlightMaterialsList();
    }
      public void ActiveFurnitureCat(Transform button, bool isFirstSetup = false)
    {
        // The "Curtain" button fills the curtain list inside the window scroll. Every other name
        // recolours the furniture category labels and fills the shared furniture button list.
        dlc.ActiveFurnitureCat(button.name, isFirstSetup);
        Transform Content;
        if (button.name == "Curtain")
        {
            Content = dv.WindowScroll.Find("CurtainScroll/Viewport/Content");
        }
        else
        {
            Transform Cat = dv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + button.name);
            foreach (Transform c in dv.FurnitureScroll.Find("CatScroll/Viewport/Content"))
            {
                if(c.name == button.name)
                {
                    c.Find("Text").GetComponent<Text>().color = AppConfig.HomeyCatSelectedGreen;
                }
                else
                {
                    c.Find("Text").GetComponent<Text>().color = Color.white;
                }
            }
            Content = dv.FurnitureScroll.Find("BtnScroll/Viewport/Content");
        }
        // Destroy takes effect at the end of the frame, so the old buttons are still children for
        // the rest of this call.
        foreach (Transform f in Content)
        {
            Destroy(f.gameObject);
        }
        // The category is matched by CategoryName. If no category matches, reading category.ID
        // below throws.
        FurnitureCategory category = GetComponent<MainController>().GetFurnitureCategory().Find(cat => cat.CategoryName == button.name);
        int i = 0;
        foreach (FurnitureData furnitureInAssetBundle in GetComponent<MainController>().GetFurnitureData())
        {
            if (furnitureInAssetBundle.CategoryId == category.ID)
            {
                Debug.LogError(furnitureInAssetBundle.FurnitureName);
                FurnitureBtn btn = Instantiate(((DesignModel)_myData).FurnitureBtn, Content).GetComponent<FurnitureBtn>();
                btn.Type = button.name;
                btn.BtnFurntirueData = furnitureInAssetBundle;
                // Only the first five matching buttons (i = 0 to 4) start downloading icons right
                // away.
                if (i++ < 5)
                {
                    btn.DownloadIcon();
                }
            }
        }

        // The true argument includes inactive objects. GetComponentsInChildren also returns
        // Content itself, so Content gets an ITouchableUI as well.
        foreach (RectTransform rect in Content.GetComponentsInChildren<RectTransform>(true))
            rect.transform.gameObject.AddComponent<ITouchableUI>();

        dv.SearchBtn.gameObject.SetActive(true);

    }

    public void ActiveBathroomFurnitureCat(Transform button, bool Ball = true)
    {
        foreach (Transform t in button.parent)
        {
            t.Find("Text").GetComponent<Text>().color = Color.white;
        }
        // With Ball set, the category ball is reparented to the button's BallPoint and then
        // tweened there.
        if (Ball)
        {
            dv.BathroomFurnitureCatBall.SetParent(button.Find("BallPoint"));
        }
        button.Find("Text").GetComponent<Text>().color = new Color32(99, 229, 220, 255);

        // Turns horizontal scrolling off for the 1-second ball tween. The tween's oncomplete calls
        // LockScrollHorizontal(true) by name to turn it back on and snap the balls. Without Ball,
        // scrolling stays off until something else calls it.
        LockScrollHorizontal(false);
        if (Ball)
        {
            iTween.MoveTo(dv.BathroomFurnitureCatBall.gameObject, iTween.Hash("position", button.Find("BallPoint").position, "time", 1f, "oncomplete", "LockScrollHorizontal", "oncompleteparams", true, "oncompletetarget", gameObject));
        }

        // For Furniture Control Panel
        if (GameObject.Find("BathroomFurnitureSet"))
        {
            // Hides the bounds of every fixture in BathroomFurnitureSet. Only the fixture chosen
            // below gets its bounds shown again.
            foreach (Transform t in GameObject.Find("BathroomFurnitureSet").transform)
            {
                t.GetComponent<Furniture>().ShowBoundsRenderer(false);
            }
        }

        Transform Content = dv.BathroomPatternScroll.Find("Viewport/Content");

        foreach (Transform f in Content)
        {
            Destroy(f.gameObject);
        }

        FurnitureCategory category = GetComponent<MainController>().GetFurnitureCategory().Find(cat => cat.CategoryName == button.name);
        int i = 0;
        foreach (FurnitureData furnitureInAssetBundle in GetComponent<MainController>().GetFurnitureData())
        {
            if (furnitureInAssetBundle.CategoryId == category.ID)
            {
                FurnitureBtn btn = Instantiate(((DesignModel)_myData).FurnitureBtn, Content).GetComponent<FurnitureBtn>();
                btn.BtnFurntirueData = furnitureInAssetBundle;
                if (i++ < 5)
                {
                    btn.DownloadIcon();
                }

                // Each case casts CurrentRoom to Bathroom, so these names throw
                // InvalidCastException in any other room type. A button is highlighted only when
                // the placed fixture's object name equals the asset's FileID.
                switch (button.name)
                {
                    case "Toilet":
                        btn.FurnitureType = FurnitureTypeEnum.Toilet;

                        if (((Bathroom)CurrentRoom).Toilet)
                        {
                            if (((Bathroom)CurrentRoom).Toilet.name == furnitureInAssetBundle.FileID)
                            {
                                btn.transform.Find("highlight").gameObject.SetActive(true);
                                FurnitureSelected = btn;
                            }
                            // selectFurnitre becomes the placed fixture whether or not a button
                            // matched. Category names other than the three cases leave it as it
                            // was before.
                            selectFurnitre = ((Bathroom)CurrentRoom).Toilet;
                        }
                        break;
                    case "Basin":
                        btn.FurnitureType = FurnitureTypeEnum.Basin;
                        if (((Bathroom)CurrentRoom).Basin)
                        {
                            if (((Bathroom)CurrentRoom).Basin.name == furnitureInAssetBundle.FileID)
                            {
                                btn.transform.Find("highlight").gameObject.SetActive(true);
                                FurnitureSelected = btn;
                            }
                            selectFurnitre = ((Bathroom)CurrentRoom).Basin;
                        }
                        break;
                    case "Tub":
                        btn.FurnitureType = FurnitureTypeEnum.Tub;
                        if (((Bathroom)CurrentRoom).Tub)
                        {
                            if (((Bathroom)CurrentRoom).Tub.name == furnitureInAssetBundle.FileID)
                            {
                                btn.transform.Find("highlight").gameObject.SetActive(true);
                                FurnitureSelected = btn;
                            }
                            selectFurnitre = ((Bathroom)CurrentRoom).Tub;
                        }
                        break;
                }
            }
        }

        foreach (RectTransform rect in Content.GetComponentsInChildren<RectTransform>(true))
            rect.transform.gameObject.AddComponent<ITouchableUI>();

        // Replaces any earlier draggable gizmo with a new one at the fixture's x and z, at height
        // 3 and facing the fixture's forward direction.
        if (selectFurnitre)
        {
            if (GameObject.Find("horizontalDraggable"))
            {
                Destroy(GameObject.Find("horizontalDraggable"));
            }
            horizontalDraggable = Instantiate(Resources.Load<GameObject>("UIPrefabs/FurnitureHorizontalDraggable"));
            horizontalDraggable.name = "horizontalDraggable";
            horizontalDraggable.transform.position = new Vector3(selectFurnitre.transform.position.x, 3, selectFurnitre.transform.position.z);
            horizontalDraggable.transform.forward = selectFurnitre.transform.forward;
            horizontalDraggable.transform.GetComponent<FurnitureHorizontalDraggable>().Furniture = selectFurnitre.transform;

            selectFurnitre.GetComponent<Furniture>().ShowBoundsRenderer(true);
        }


        dlc.ActiveBathroomFurnitureCat(button);
    }

    public void ToiletSnapDirection(string dirtectionStr)
    {
        dv.SnapWallPanel.Find("FailMeg").gameObject.SetActive(false);
        // The fixture to snap is the first child whose "Bounds Lines" object is active. The method
        // stops after that one and shows the failure message if SnapDirection returns false.
        foreach (Transform t in GameObject.Find("BathroomFurnitureSet").transform)
        {
            if (t.Find("Bounds Lines").gameObject.activeSelf)
            {
                if (!(t.GetComponent<FurniturePlaceableChecker>().SnapDirection(dirtectionStr)))
                {
                    dv.SnapWallPanel.Find("FailMeg").gameObject.SetActive(true);
                }
                return;
            }
        }
        // Reached only when no child in BathroomFurnitureSet shows its bounds lines.
        Debug.LogError("selectFurniture is null");
    }

    public void FurnitureSnapDirection(string dirtectionStr)
    {
        // Clears the failure message first, so it is visible only when this snap attempt fails.
        dv.FurnitureControlPanel.Find("SnapWallPanel/FailMeg").gameObject.SetActive(false);
        if (!(Furniture.SelectedFurniture.NormalSnapDirection(dirtectionStr)))
        {
            dv.FurnitureControlPanel.Find("SnapWallPanel/FailMeg").gameObject.SetActive(true);
        }

        Debug.LogError("selectFurniture is null");
    }

    public void ApplyHorizontalDraggable(GameObject go)
    {
        horizontalDraggable = go;
    }

    public void SetHorizontalDraggable(bool state, Vector3 pos)
    {
        // Falls back to a scene lookup by name. If that also finds nothing, the next line throws.
        if (horizontalDraggable == null)
        {
            horizontalDraggable = GameObject.Find("horizontalDraggable");
        }
        // Only x and z come from pos; the gizmo keeps its current height.
        horizontalDraggable.transform.position = new Vector3(pos.x, horizontalDraggable.transform.position.y, pos.z);
        horizontalDraggable.SetActive(state);
    }

    public void RemoveToiletObject(GameObject gameobj)
    {
        // Removes the gizmo found by name, if there is one.
        if (GameObject.Find("horizontalDraggable"))
        {
            Destroy(GameObject.Find("horizontalDraggable"));
        }
    }
    #endregion

    #region Active N/A
    /// <summary>
    /// Only recolours the clicked button's label and its siblings' labels; the lists are not
    /// rebuilt.
    /// </summary>
    public void ActiveFurntiureCat(Transform button, bool isFirstSetup = false)
    {
        foreach (Transform t in button.parent)
        {
            t.Find("Text").GetComponent<Text>().color = Color.white;
        }
        button.Find("Text").GetComponent<Text>().color = new Color32(99, 229, 220, 255);
    }
    #endregion

    #region Config
    public void LockScrollHorizontal(bool state = true)
    {
        // Sets each ScrollRect's horizontal flag to state, so true allows horizontal scrolling.
        // Scroll rects whose name contains "DesignElement" are left alone.
        foreach (ScrollRect sr in dv.MaterialBottomSelector.GetComponentsInChildren<ScrollRect>())
        {
            if (!sr.name.Contains("DesignElement"))
                sr.horizontal = state;
        }
        // On unlock the three selector balls snap to local zero, which is the BallPoint they were
        // reparented to.
        if (state)
        {
            dv.BathroomFurnitureCatBall.localPosition = Vector3.zero;
            dv.FurnitureCatSelectBall.localPosition = Vector3.zero;
            dv.MaterialCatSelectedBall.localPosition = Vector3.zero;
        }
    }

    public void SetDoorScrollHighlight(bool state)
    {
        // Shows or hides the highlight overlay on the door button list, then forwards state to
        // dlc.
        dv.DoorScroll.Find("BtnScroll/Highlight").gameObject.SetActive(state);
        dlc.SetWindowScrollHighlight(state);
    }

    public void SetWindowScrollHighlight(bool state)
    {
        // Shows or hides the highlight overlay on the window button list, then forwards state to
        // dlc.
        dv.WindowScroll.Find("BtnScroll/Highlight").gameObject.SetActive(state);
        dlc.SetWindowScrollHighlight(state);
    }

    public void SetIsShowFeatureWallMegAgain(bool set)
    {
        IsShowFeatureWallMegAgain = set;
    }

    public void SetIsShowBathroomPatternMegAgain(bool set)
    {
        IsShowBathroomPatternMegAgain = set;
    }

    public void SetIsShowKitchenPatternMegAgain(bool set)
    {
        IsShowKitchenPatternMegAgain = set;
    }

    public void CloseCameraHint()
    {
        dv.SetCameraHintMeg.gameObject.SetActive(false);
    }
    public void CloseRenderHint()
    {
        dv.RenderHintMeg.gameObject.SetActive(false);
    }
    #endregion

    #region UI Method
    public void CleanSetApplyMatToOtherRoomPanel()
    {
        // Only empties GroupedRooms; no panel objects are touched.
        GroupedRooms.Clear();
    }
    #endregion

    #region Window and Door
    public void SetPopupWindow(bool state, Transform focusObj = null, bool lookToceiling = false, bool lookTofloor = false)
    {
        // When the main camera has a Camera3DController the call does nothing at all, and dlc is
        // not told either.
        if (CameraArray.GetComponentInChildren<UnityEngine.Camera>().GetComponent<Camera3DController>() != null)
        {
            return;
        }

        // Hiding turns off both the popup window and the PopupCamera child of this object.
        if (!state)
        {
            dv.PopupWindow.gameObject.SetActive(false);
            transform.Find("PopupCamera").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("PopupCamera").gameObject.SetActive(true);
            UnityEngine.Camera cam = transform.Find("PopupCamera").GetComponent<UnityEngine.Camera>();
            // focusObj is required when state is true. The camera starts at its position in every
            // branch.
            cam.transform.position = focusObj.position;
            if (lookToceiling)
            {
                // Negative x rotation in Unity pitches the camera upward, here by 60 degrees.
                cam.transform.rotation = Quaternion.Euler(-60, 0, 0);
            }
            else if (lookTofloor)
            {
                // Lifts the camera to half the height of the room's first wall, e.g. 1.4 for a 2.8
                // wall, then tilts it 40 degrees down with a 7 degree yaw.
                cam.transform.position = new Vector3(focusObj.position.x,CurrentRoom.GetWallList()[0].Height / 2f, focusObj.position.z);
                cam.transform.rotation = Quaternion.Euler(40, 7, 0);
            }
            else
            {
                cam.transform.rotation = focusObj.rotation;
            }
            dv.PopupWindow.gameObject.SetActive(true);
        }

        dlc.SetPopupWindow(state);
    }
    #endregion
    #endregion
}
