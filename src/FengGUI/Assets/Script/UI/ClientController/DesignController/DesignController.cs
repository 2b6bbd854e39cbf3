/*
 * Sets which design-screen panels are visible from the current DesignStep and RoomStep, and pages
 * a horizontal content strip by a fixed step. UpdateUIPattern first clears selections, popups,
 * gizmos, hints and most panels. A switch on DesignStep then turns on the controls for that step.
 * A second pass hides every scroll panel, and a switch on RoomStep brings back the one the
 * sub-step needs. It then labels and highlights the current room, passes both flags to
 * dlc.UpdateUIPattern, refreshes the flow panel and starts the progress-bar coroutine, reading
 * CurrentFlat and CurrentRoom without null checks.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using EPOOutline;



public partial class DesignController : Controller
{
    /// <summary>
    /// keepFlatStructureUI keeps the children under dv.FlatStructureUIMount instead of destroying
    /// them. dontclosepopup skips only CloseFurniturePopup, so SetPopupWindow still closes its
    /// popup either way. Both flags are passed on unchanged to dlc.UpdateUIPattern.
    /// </summary>
    public void UpdateUIPattern(bool keepFlatStructureUI = false, bool dontclosepopup=false)
    {
        SetConfirmQuitMeg(false);
        SetLoadingPanel(false, "Material", false);

        SetRoomTag(true);

        // Unity defers Destroy to the end of the frame, so children can be removed while the
        // transform is still being enumerated.
        if (!keepFlatStructureUI)
            foreach (Transform item in dv.FlatStructureUIMount)
                Destroy(item.gameObject);

        dv.MaterialSet.gameObject.SetActive(false);
        dv.CameraSet.gameObject.SetActive(false);
        dv.RenderHintMeg.gameObject.SetActive(false);
        dv.SnapWallPanel.gameObject.SetActive(false);
        dv.SetCameraHintMeg.gameObject.SetActive(false);
        dv.UseCoinPan.gameObject.SetActive(false);
        dv.MaterialInfoBtn.gameObject.SetActive(false);


        // Only the highlight on the selected door and window is cleared here.
        // Window.SelectedWindow itself stays set, which is why the curtain below can still be
        // reached.
        if (Door.SelectedDoor != null)
            Door.SelectedDoor.ShowSelected(false);
        if (Window.SelectedWindow != null)
            Window.SelectedWindow.ShowSelected(false);

        SetDoorScrollHighlight(false);
        SetWindowScrollHighlight(false);

        SetPopupWindow(false, null, false, false);
        if(!dontclosepopup)
        CloseFurniturePopup();
        HighlightFloor(null);
        HideMaterialInfo(false);
        SetSearchPanel(false);
        SetConfirmQuitMeg(false);
        ShowWindowGizmo(false);
        ShowDoorGizmo(false);
        ShowFalseCeiling(false);
        // GameObject.Find only returns an active object with this name. Every child must carry a
        // Furniture component, or GetComponent returns null and the call throws.
        if (GameObject.Find("BathroomFurnitureSet"))
        {
            foreach (Transform item in GameObject.Find("BathroomFurnitureSet").transform)
            {
                item.GetComponent<Furniture>().ShowBoundsRenderer(false);
            }
        }
       

        // The camera group is hidden for every step here; only the Camera branch turns it back on.
        GetComponent<SetCameraSubController>().SetCamGroup(false);

        // Every room tag highlight is turned off first and then only the current room's is turned
        // on, so exactly one stays lit.
        foreach (Room room in CurrentFlat.RoomList)
        {
            room.RoomTag.Find("UICanvas/BG/Highlight").gameObject.SetActive(false);
        }

        CurrentRoom.RoomTag.Find("UICanvas/BG/Highlight").gameObject.SetActive(true);
        dv.ToiletBtn.gameObject.SetActive(false);
        dv.FurnitureBtn.gameObject.SetActive(false);
        dv.FalseCeilingBtn.gameObject.SetActive(false);
        dv.StyleBottom.gameObject.SetActive(false);
        dv.WindowScroll.gameObject.SetActive(false);
        dv.DoorScroll.gameObject.SetActive(false);
        dv.FalseCeilingScroll.gameObject.SetActive(false);
        dv.CamBtnPanel.gameObject.SetActive(true);
        dv.ClickDoorHint.gameObject.SetActive(false);
        dv.ClickWindowHint.gameObject.SetActive(false);
        dv.FurnitureScrollHighlight.gameObject.SetActive(false);
        dv.CurrentRoomText.gameObject.SetActive(true);
        dv.GroundLineBtn.gameObject.SetActive(true);
        dv.MaterialBtnScroll.Find("ColorBtnScroll").gameObject.SetActive(false);
        dlc.dlv.MaterialSet.Find("ColorBtnScroll").gameObject.SetActive(false);
        dv.CurtainPanel.gameObject.SetActive(false);

        if (Window.SelectedWindow != null && Window.SelectedWindow.GetComponentInChildren< Curtain>())
            Window.SelectedWindow.GetComponentInChildren<Curtain>().OnDisselect();

        dv.SearchBtn.gameObject.SetActive(false);



        // Living room, office room and meeting room also show the false ceiling button before
        // jumping to default. Bedroom, kitchen, server room and public toilet jump straight there,
        // and in that block kitchen alone hides the ground line button.
        switch (DesignStep)
        {
            case DesignStepEnum.LivingRoom:
            case DesignStepEnum.Officeroom:
            case DesignStepEnum.Meetingroom:
                dv.FalseCeilingBtn.gameObject.SetActive(true);
                SetRoomFurnitureActive(true);
                goto default;
            case DesignStepEnum.Bedroom:
                goto default;
            case DesignStepEnum.Kitchen:
                goto default;
            case DesignStepEnum.Serverroom:
                goto default;
            case DesignStepEnum.Publictoilet:
                goto default;
            default:
                dv.MaterialSet.gameObject.SetActive(true);
                dv.RoomBtnListContent.gameObject.SetActive(true);
                dv.WindowScroll.gameObject.SetActive(true);
                dv.DoorScroll.gameObject.SetActive(true);
                dv.FurnitureBtn.gameObject.SetActive(true);
                if (DesignStep == DesignStepEnum.Kitchen)
                  dv.GroundLineBtn.gameObject.SetActive(false);
                SetRoomFurnitureActive(true);

                break;

            // Bathroom has its own block: it adds the toilet and false ceiling buttons, hides the
            // ground line button and never shows the furniture button.
            case DesignStepEnum.Bathroom:
                dv.MaterialSet.gameObject.SetActive(true);
                dv.ToiletBtn.gameObject.SetActive(true);
                dv.RoomBtnListContent.gameObject.SetActive(true);
                dv.WindowScroll.gameObject.SetActive(true);
                dv.DoorScroll.gameObject.SetActive(true);
                dv.FalseCeilingBtn.gameObject.SetActive(true);
                dv.GroundLineBtn.gameObject.SetActive(false);
                SetRoomFurnitureActive(true);
                break;
            // With RoomStep forced to Floor, the RoomStep switch below takes its Floor branch, so
            // the material category and button scrolls are shown during the camera step.
            case DesignStepEnum.Camera:
                RoomStep = RoomStepEnum.Floor;
                dv.CameraSet.gameObject.SetActive(true);
                dv.CameraBottomSelector.gameObject.SetActive(true);
                dv.ProjectSettingPanel.gameObject.SetActive(false);
                dv.CameraNextBtn.gameObject.SetActive(true);
                dv.FinishBtn.gameObject.SetActive(false);
                GetComponent<SetCameraSubController>().SetCamGroup(true);
                if (GameObject.Find("horizontalDraggable"))
                    Destroy(GameObject.Find("horizontalDraggable"));


                SetFurnitureControlPanel(false);
                SetRoomTag(false);
                // SelectedFlatStructure is dereferenced without a check, so it must be set before
                // entering the camera step.
                SelectedFlatStructure.SetHightlight(false);
                dv.RoomBtnListContent.gameObject.SetActive(false);
                SetRoomFurnitureActive(false);
                dv.CamBtnPanel.gameObject.SetActive(false);


                break;


            // The return skips everything after the switch. The scroll panels keep their state
            // from the reset above, and the room label, room button highlights,
            // dlc.UpdateUIPattern, UpdateFlowPanel and the progress coroutine do not run for this
            // step.
            case DesignStepEnum.Render:
                dv.transform.Find("FakeDog/MujiRender").gameObject.SetActive(true);
                dv.CameraSet.gameObject.SetActive(true);
                SetRoomTag(false);
                dv.CameraBottomSelector.gameObject.SetActive(false);
                dv.ProjectSettingPanel.gameObject.SetActive(false);
                dv.CameraNextBtn.gameObject.SetActive(false);
                dv.FinishBtn.gameObject.SetActive(true);
                dv.RenderHintMeg.gameObject.SetActive(true);
                dv.CamBtnPanel.gameObject.SetActive(false);
                SetRoomFurnitureActive(false);

                return;

            case DesignStepEnum.Style:
                dv.MaterialSet.gameObject.SetActive(true);
                dv.RoomBtnListContent.gameObject.SetActive(false);
                dv.CurrentRoomText.gameObject.SetActive(false);
                dv.StyleBottom.gameObject.SetActive(true);
                SetRoomFurnitureActive(false);
                SetRoomTag(false);
                break;

        }

        // This hides every scroll panel, including the window and door scrolls the DesignStep
        // switch just showed. Only the RoomStep switch below brings one back.
        dv.MaterialCatScroll.gameObject.SetActive(false);
        dv.MaterialBtnScroll.gameObject.SetActive(false);
        dv.BathroomPatternScroll.gameObject.SetActive(false);
        dv.FurnitureScroll.gameObject.SetActive(false);
        dv.WindowScroll.gameObject.SetActive(false);
        dv.DoorScroll.gameObject.SetActive(false);
        dv.GroundLineScroll.gameObject.SetActive(false);
        dv.KitchenPatternScroll.gameObject.SetActive(false);
        dv.PatternWayBtnPanel.gameObject.SetActive(false);

        // The outline on each room's ground line parent is switched off, and rooms without one are
        // skipped. No branch below turns it back on.
        foreach (var item in CurrentFlat.RoomList)
            if (item.GroudLineParent != null)
                item.GroudLineParent.GetComponent<Outlinable>().enabled = false;

        switch (RoomStep)
        {
            case RoomStepEnum.Pattern:
                dv.ApplyWayPanel.gameObject.SetActive(false);
                dv.ApplyFloorWayPanel.gameObject.SetActive(false);
                dv.ApplyCeilingWayPanel.gameObject.SetActive(false);
                SetRoomTag(false);
                dv.SnapWallPanel.gameObject.SetActive(true);
                break;
            case RoomStepEnum.Floor:
                dv.MaterialCatScroll.gameObject.SetActive(true);
                dv.MaterialBtnScroll.gameObject.SetActive(true);
                HighlightMaterialsList();
                dv.SnapWallPanel.gameObject.SetActive(false);
                break;
            case RoomStepEnum.Wall:
                dv.MaterialCatScroll.gameObject.SetActive(true);
                dv.MaterialBtnScroll.gameObject.SetActive(true);
                dv.SnapWallPanel.gameObject.SetActive(false);
                break;
            case RoomStepEnum.Style:
                // The first-style hint appears in both views only while firstHint is false.
                // Nothing in this method sets it, so the hint reappears on every call until other
                // code does.
                if (!firstHint)
                {
                    Debug.LogError("FirstStyleHintMeg");
       
                    dlc.dlv.FirstStyleHintMeg.gameObject.SetActive(true);
                    dv.FirstStyleHintMeg.gameObject.SetActive(true);
                }

                break;
            case RoomStepEnum.Furniture:
                dv.FurnitureScroll.gameObject.SetActive(true);
                dv.SnapWallPanel.Find("FailMeg").gameObject.SetActive(false);
                dv.SnapWallPanel.gameObject.SetActive(false);
                SetRoomTag(true);
                break;
            case RoomStepEnum.Window:
                dv.WindowScroll.gameObject.SetActive(true);
                SetRoomTag(false);
                ShowWindowGizmo(true);
                dv.ClickWindowHint.gameObject.SetActive(true);
                break;

            case RoomStepEnum.Door:
                dv.DoorScroll.gameObject.SetActive(true);
                dv.ClickDoorHint.gameObject.SetActive(true);
                SetRoomTag(false);
                ShowDoorGizmo(true);
                break;

            case RoomStepEnum.FalseCeiling:
                dv.FalseCeilingScroll.gameObject.SetActive(true);
                // The toggle is on only when the room has a false ceiling parent with at least one
                // child. Changing Toggle.isOn raises onValueChanged, so its listeners run here as
                // well.
                if (CurrentRoom.FalseCeilingParent != null)
                    dv.FalseCeilingScroll.Find("Toggle").GetComponent<Toggle>().isOn = CurrentRoom.FalseCeilingParent.transform.childCount > 0;
                else
                    dv.FalseCeilingScroll.Find("Toggle").GetComponent<Toggle>().isOn = false;
                ShowFalseCeiling(true);
                SetRoomTag(false);
                break;
            case RoomStepEnum.GroudLine:
                SetRoomTag(false);
                break;
        }

        dv.CurrentRoomText.text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex);

        // During the office room step the room button highlights are left untouched. Otherwise the
        // button whose GameObject name equals CurrentRoom.RoomName is highlighted and the rest are
        // cleared, so each button must be named after its room and have a "highlight" child.
        if (DesignStep != DesignStepEnum.Officeroom)
            foreach (Transform item in dv.RoomBtnListContent)
            {
                if (item.name != CurrentRoom.RoomName)
                    item.Find("highlight").gameObject.SetActive(false);
                else
                    item.Find("highlight").gameObject.SetActive(true);
            }


        dlc.UpdateUIPattern(keepFlatStructureUI, dontclosepopup);
        UpdateFlowPanel();


        StartCoroutine(ProgressBarCoolDown());
    }

    /// <summary>
    /// Moves content horizontally by 1050 units per call, clamped between -content.sizeDelta.x and
    /// 0, and always resets y to 0. Any direction other than "Left" moves the other way. content
    /// must be passed, because its position is read at once.
    /// </summary>
    public void ScrollContent(string direction = "Left", RectTransform content = null)
    {
        float currentPosX = content.anchoredPosition.x;

        if (direction == "Left")
        {
            // Example: at x = -500, adding 1050 gives 550, which is past 0, so the content snaps
            // to 0. At x = -2000 it moves to -950.
            if (currentPosX + 1050f > 0)
                content.anchoredPosition = new Vector2(0f, 0);
            else
                content.anchoredPosition = new Vector2(currentPosX + 1050f, 0);
        }
        else
        {
            // Example: with sizeDelta.x = 2000 and x = -1500, subtracting 1050 gives -2550, which
            // is below -2000, so x is clamped to -2000.
            if (currentPosX - 1050f < -content.sizeDelta.x)
                content.anchoredPosition = new Vector2(-content.sizeDelta.x, 0);
            else
                content.anchoredPosition = new Vector2(currentPosX - 1050f, 0);
        }

    }
}
