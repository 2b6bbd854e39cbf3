/*
 * Drives the material and design panels of the stage creator: applying the selected floor, wall or
 * ceiling material (or the furniture list) to other rooms, sliding the bottom selector and confirm
 * message, choosing the apply-way panel, loading text, room tags, wall hiding, furniture bundle
 * download and the living room false ceiling. Several methods change the view `dv` and then pass
 * the same call on to `dlc`. The apply-to-other-rooms flow needs two calls in order: opening
 * builds room toggles whose active "highlight" child records the choice, and the confirm button
 * calls the same method again closed with confirmation, which turns those highlights into
 * `GroupedRooms` and applies the material to them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EPOOutline;


using SimpleJSON;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class DesignController : Controller {
    /// <summary>
    /// Opening slides the panel in, rebuilds one toggle per room except the current one and wires
    /// its buttons. Closing with confirmation gathers the highlighted rooms and either copies
    /// furniture or applies the selected material. Closing without confirmation only clears
    /// `GroupedRooms`. Nothing happens at all while no surface is selected.
    /// </summary>
    public void SetApplyMatToOtherRoomPanel(bool state, bool isConfirm = false, bool updateCam = true, bool copyFunitureTemp = false) {
        if (SelectedFlatStructure == null)
            return;
        // `dlc` always gets false for the furniture copy flag, whatever the caller passed.
        dlc.SetApplyMatToOtherRoomPanel(state, isConfirm, updateCam, false);
        // Each toggle under this content is named after its room's `RoomName`. Its "highlight"
        // child's active state is the only record of whether the room is selected.
        Transform checkbox = dv.ApplyMatToOtherRoomPanel.Find("CheckBox/Viewport/Content");
        if (state) {
            // Slides the panel to y = 0 over one second, keeping its x and z.
            iTween.MoveTo(dv.ApplyMatToOtherRoomPanel.gameObject, new Vector3(dv.ApplyMatToOtherRoomPanel.position.x, 0f, dv.ApplyMatToOtherRoomPanel.position.z), 1f);
            //clear the old room toggles
            foreach (Transform item in checkbox) {
                Destroy(item.gameObject);
            }
            //instantiate room list
            foreach (Room room in CurrentFlat.GetRooms()) {
                GameObject roomBtn;
                // The current room gets no toggle because the click handler always puts it first
                // in the camera group.
                if (room == CurrentRoom)
                    continue;
                //instatiate button with area name and highlight
                if (room.RoomType == Room.RoomTypeEnum.LivingRoom)
                {
                    roomBtn = Instantiate(((DesignModel)_myData).LivingRoomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Bedroom) {
                    roomBtn = Instantiate(((DesignModel)_myData).BedroomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Bathroom) {
                    roomBtn = Instantiate(((DesignModel)_myData).BathroomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Kitchen) {
                    roomBtn = Instantiate(((DesignModel)_myData).KitchenToggle, checkbox);
                }
                else {
                    // Room types without their own toggle prefab use the living room toggle.
                    roomBtn = Instantiate(((DesignModel)_myData).LivingRoomToggle, checkbox);
                }
                roomBtn.transform.Find("Text").GetComponent<Text>().text = room.TypeName;
                roomBtn.name = room.RoomName;
                // This overwrites the label set two lines up, so the toggle shows the text of the
                // room's tag.
                roomBtn.transform.Find("Text").GetComponent<Text>().text = room.RoomTag.GetComponentInChildren<TextMeshProUGUI>().text;
                roomBtn.transform.Find("highlight").gameObject.SetActive(false);
                // A click flips this toggle's highlight and copies it to the toggle at the same
                // sibling index in `dlc`'s panel. It then refits the camera to the current room
                // plus every highlighted room, and turns the matching surfaces of this room on or
                // off. The surface kind (floor, wall or ceiling) follows the kind of
                // `SelectedFlatStructure`.
                roomBtn.GetComponent<Button>().onClick.AddListener(() => {
                    roomBtn.transform.Find("highlight").gameObject.SetActive(!roomBtn.transform.Find("highlight").gameObject.activeSelf);
                    dlc.dlv.ApplyMatToOtherRoomPanel.Find("CheckBox/Viewport/Content").GetChild(roomBtn.transform.GetSiblingIndex()).Find("highlight").gameObject.SetActive(roomBtn.transform.Find("highlight").gameObject.activeSelf);
                    List<Room> grplist = new List<Room>();
                    grplist.Add(CurrentRoom);
                    foreach (Transform item in checkbox) {
                        if (item.transform.Find("highlight").gameObject.activeSelf) {
                            foreach (Room r in CurrentFlat.GetRooms()) {
                                if (r.RoomName == item.name) {
                                    grplist.Add(r);
                                }
                            }
                        }
                        // Called once per toggle with the list gathered so far. With three toggles
                        // the camera is called three times, and the last call sees the full group.
                        CameraTo3DTopViewGroupedRoom(grplist);
                    }
                    grplist.Clear();
                    if (roomBtn.transform.Find("highlight").gameObject.activeSelf) {
                        if (SelectedFlatStructure is Floor) {
                            foreach (Floor f in room.GetFloorList()) {
                                f.SetHightlight(true, true);
                            }
                        }
                        else if (SelectedFlatStructure is Wall) {
                            foreach (Wall w in room.GetWallList()) {
                                w.SetHightlight(true, true);
                            }
                        }
                        else if (SelectedFlatStructure is Ceiling) {
                            foreach (Ceiling w in room.GetCeilingList()) {
                                w.SetHightlight(true, true);
                            }
                        }
                    }
                    else {
                        if (SelectedFlatStructure is Floor) {
                            foreach (Floor f in room.GetFloorList()) {
                                // The selected structure is skipped so that it keeps its
                                // highlight.
                                if (SelectedFlatStructure == f)
                                    continue;
                                f.SetHightlight(false, false);
                            }
                        }
                        else if (SelectedFlatStructure is Wall) {
                            foreach (Wall w in room.GetWallList()) {
                                if (SelectedFlatStructure == w)
                                    continue;
                                w.SetHightlight(false, false);
                            }
                        }
                        else if (SelectedFlatStructure is Ceiling) {
                            foreach (Ceiling w in room.GetCeilingList()) {
                                if (SelectedFlatStructure == w)
                                    continue;
                                w.SetHightlight(false, false);
                            }
                        }
                    }
                });
                // Rooms already in `GroupedRooms` from an earlier confirm open pre-selected.
                // Setting the highlight directly does not run the click handler, so their surfaces
                // are not highlighted.
                foreach (Room rm in GroupedRooms) {
                    if (rm.RoomName == room.RoomName) {
                        roomBtn.transform.Find("highlight").gameObject.SetActive(true);
                        break;
                    }
                }
            }
            //Apply On clicked
            dv.ApplyMatToOtherRoomPanel.Find("ConfirmBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            // Earlier confirm listeners are removed first, so a click runs only the handler from
            // the latest opening.
            dv.ApplyMatToOtherRoomPanel.Find("ConfirmBtn").GetComponent<Button>().onClick.AddListener(() => {
                // copy furniture template button
                if (copyFunitureTemp) {
                    foreach (Transform item in checkbox) {
                        if (item.transform.Find("highlight").gameObject.activeSelf) {
                            Debug.LogError("copyFunitureTemp");
                            SetApplyMatToOtherRoomPanel(false, true, true, true);
                            return;
                        }
                    }
                }
                // Clears the highlight on every floor, wall and ceiling of the flat, then
                // highlights only the selected structure again.
                foreach (Room r in CurrentFlat.GetRooms()) {
                    foreach (Floor f in r.GetFloorList()) {
                        f.SetHightlight(false, false);
                    }
                    foreach (Wall f in r.GetWallList()) {
                        f.SetHightlight(false, false);
                    }
                    foreach (Ceiling f in r.GetCeilingList()) {
                        f.SetHightlight(false, false);
                    }

                }
                SelectedFlatStructure.SetHightlight(true, false);
                // With at least one room chosen, the panel closes and applies. Otherwise
                // `GroupedRooms` is cleared and the panel stays where it is.
                foreach (Transform item in checkbox) {
                    if (item.transform.Find("highlight").gameObject.activeSelf) {
                        SetApplyMatToOtherRoomPanel(false, true, true, false);
                        return;
                    }
                }
                Debug.Log("ConfirmBtn tg.isOn false");
                GroupedRooms.Clear();
            });
            // Cancel restores the highlights and slides the panel back over two seconds, without
            // touching `GroupedRooms`.
            dv.ApplyMatToOtherRoomPanel.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(() => {
                foreach (Room r in CurrentFlat.GetRooms()) {
                    foreach (Floor f in r.GetFloorList()) {
                        f.SetHightlight(false, false);
                    }
                    foreach (Wall f in r.GetWallList()) {
                        f.SetHightlight(false, false);
                    }
                    foreach (Ceiling f in r.GetCeilingList()) {
                        f.SetHightlight(false, false);
                    }
                }
                SelectedFlatStructure.SetHightlight(true, false);
                iTween.MoveTo(dv.ApplyMatToOtherRoomPanel.gameObject, dv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2f);
            });
            dv.ApplyMatToOtherRoomPanel.Find("BackBtn").GetComponent<Button>().onClick.AddListener(() => {
                // Back behaves exactly like cancel.
                dv.ApplyMatToOtherRoomPanel.Find("CancelBtn").GetComponent<Button>().onClick.Invoke();
            });
        }
        else {
            if (isConfirm) {
                // checked all rooms
                GroupedRooms.Clear();
                // Every room whose `RoomName` matches a highlighted toggle is added. Rooms sharing
                // a name are all added, and the current room never is, so the material goes only
                // to the other rooms.
                foreach (Transform item in checkbox) {
                    if (item.transform.Find("highlight").gameObject.activeSelf) {
                        foreach (Room r in CurrentFlat.GetRooms()) {
                            if (r.RoomName == item.name) {
                                GroupedRooms.Add(r);
                            }
                        }
                    }
                }
                // copy furniture template button
                if (copyFunitureTemp) {
                    // Each chosen room receives the current room's furniture list. The return
                    // skips both the material refresh and the slide-back below.
                    foreach (Room r in GroupedRooms) {
                        r.CopyFurnitureList(CurrentRoom.GetFurntiureList());
                    }
                    return;
                }
                // With no material button selected, the panel is slid back and `GroupedRooms`
                // keeps the chosen rooms.
                if (SelectedMaterialButton == null) {
                    iTween.MoveTo(dv.ApplyMatToOtherRoomPanel.gameObject, dv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2f);
                    return;
                }
                // Floor data buttons start pattern generation, and plain material buttons start
                // painting. Both run over one list of every floor of the chosen rooms, started
                // from its first floor. Each chosen room is flagged as having its floor set.
                if (SelectedFlatStructure is Floor) {
                    if (SelectedMaterialButton.BtnFloorData != null) {

                        List<Floor> allFloors = new List<Floor>();
                        foreach (Room r in GroupedRooms) {
                            foreach (Floor f in r.GetFloorList()) {
                                allFloors.Add(f);
                            }
                            r.isFloorSet = true;
                        }
                        StartCoroutine(allFloors[0].GourpToGenFloor(SelectedMaterialButton.BtnFloorData, CurrentFloorPattern, allFloors));
                    }
                    else if (SelectedMaterialButton.btnMaterialData != null) {
                        List<Floor> allFloors = new List<Floor>();
                        foreach (Room r in GroupedRooms) {
                            foreach (Floor f in r.GetFloorList()) {
                                allFloors.Add(f);
                            }
                            r.isFloorSet = true;
                        }
                        StartCoroutine(allFloors[0].PaintMaterial(SelectedMaterialButton.btnMaterialData, allFloors));
                    }
                }
                else if (SelectedFlatStructure is Wall) {
                    if (SelectedMaterialButton.BtnFloorData != null) {
                        List<Wall> allWalls = new List<Wall>();
                        foreach (Room r in GroupedRooms) {
                            foreach (Wall w in r.GetWallList()) {
                                allWalls.Add(w);
                            }
                            r.isWallSet = true;
                        }
                        // Wallpaper generation is started from the current room's first wall, but
                        // it is given only the chosen rooms' walls.
                        StartCoroutine(CurrentRoom.GetWallList()[0].GourpToGenWallPaper(SelectedMaterialButton.BtnFloorData, CurrentFloorPattern, allWalls));
                    }
                    else if (SelectedMaterialButton.btnMaterialData != null) {
                        List<Wall> allWalls = new List<Wall>();
                        foreach (Room r in GroupedRooms) {
                            foreach (Wall f in r.GetWallList()) {
                                allWalls.Add(f);
                            }
                            r.isWallSet = true;
                        }
                        // Sub-color buttons paint at once, while other materials are painted
                        // through a coroutine.
                        if (SelectedMaterialButton.IsSubColorBtn) {
                            allWalls[0].PaintSubColor(SelectedMaterialButton.btnMaterialData, SelectedMaterialButton.SubColor, allWalls);
                        }
                        else {
                            StartCoroutine(allWalls[0].PaintMaterial(SelectedMaterialButton.btnMaterialData, allWalls));
                        }
                    }
                }
                else if (SelectedFlatStructure is Ceiling) {
                    // Ceilings handle only material buttons, and no per-room flag is set for them.
                    if (SelectedMaterialButton.btnMaterialData != null) {
                        List<Ceiling> allWalls = new List<Ceiling>();
                        foreach (Room r in GroupedRooms) {
                            foreach (Ceiling f in r.GetCeilingList()) {
                                allWalls.Add(f);
                            }
                        }
                        if (SelectedMaterialButton.IsSubColorBtn) {
                            allWalls[0].PaintSubColor(SelectedMaterialButton.btnMaterialData, SelectedMaterialButton.SubColor, allWalls);
                        }
                        else {
                            StartCoroutine(allWalls[0].PaintMaterial(SelectedMaterialButton.btnMaterialData, allWalls));
                        }
                    }
                }
                HighlightMaterialsList();
            }
            else {
                GroupedRooms.Clear();
            }

            // Reached by every close except the furniture copy and no-material returns above,
            // which exit earlier.
            iTween.MoveTo(dv.ApplyMatToOtherRoomPanel.gameObject, dv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2f);
        }
    }
    /// <summary>
    /// `BottomHeight` stores the requested value before the Style step forces 3. For example, a
    /// call with 1 during Style saves 1 and hides the selector; a later call with 1 then returns at
    /// once, even if the step has changed. 0 puts the selector at the pivot's x and z with y = 0, 1
    /// at `BottomPivot`, 2 at `BottomPivot2`, and 3 or any other value below the view.
    /// </summary>
    public void SetMaterialBottom(int heightSet = 1) {
        if (BottomHeight == heightSet)
            return;
        BottomHeight = heightSet;
        if (DesignStep == DesignStepEnum.Style)
            heightSet = 3;
        // `dlc` is updated before the early returns in the switch, so it changes even when this
        // selector is already in place.
        dlc.SetMaterialBottom(heightSet);
        switch (heightSet) {
            case 0:
                if (dv.MaterialBottomSelector.position == new Vector3(dv.BottomPivot.position.x, 0f, dv.BottomPivot.position.z))
                    return;
                iTween.MoveTo(dv.MaterialBottomSelector.gameObject, iTween.Hash("position", new Vector3(dv.BottomPivot.position.x, 0f, dv.BottomPivot.position.z), "time", 1f));

                break;
            case 1:
                if (dv.MaterialBottomSelector.position == dv.BottomPivot.position)
                    return;
                iTween.MoveTo(dv.MaterialBottomSelector.gameObject, iTween.Hash("position", dv.BottomPivot.position, "time", 1f));

                break;
            case 2:
                if (dv.MaterialBottomSelector.position == dv.BottomPivot2.position)
                    return;
                iTween.MoveTo(dv.MaterialBottomSelector.gameObject, iTween.Hash("position", dv.BottomPivot2.position, "time", 1f));

                break;
            case 3:
            default:
                Debug.Log("hide the bottom selector");
                if (dv.MaterialBottomSelector.position == dv.BottomPivot_under.position)
                    return;
                iTween.MoveTo(dv.MaterialBottomSelector.gameObject, iTween.Hash("position", dv.BottomPivot_under.position, "time", 1f));
                break;
        }
    }
    public Transform SetFunctionMeg(bool state) {
        // When shown, the message moves to the pivot's x with y and z at 0. When hidden, it moves
        // back to the pivot. The transform is returned so the caller can fill in the message.
        iTween.MoveTo(dv.FunctionConfirmMeg.gameObject, iTween.Hash("position", state ? new Vector3(dv.FunctionConfirmPivot.position.x, 0f, 0f) : dv.FunctionConfirmPivot.position, "time", 1f));
        return dv.FunctionConfirmMeg;
    }

    /// <summary>
    /// Floors get the floor panel and ceilings the ceiling panel. Anything else, including walls
    /// and a null selection, gets the general panel, which alone has the apply-to-this-room button.
    /// </summary>
    public void TriggerMatApplyWayPan() {
        if (SelectedFlatStructure is Floor) {
            dv.ApplyWayPanel.gameObject.SetActive(false);
            dv.ApplyFloorWayPanel.gameObject.SetActive(true);
            dv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        }
        else if (SelectedFlatStructure is Ceiling) {
            dv.ApplyWayPanel.gameObject.SetActive(false);

            dv.ApplyFloorWayPanel.gameObject.SetActive(false);
            dv.ApplyCeilingWayPanel.gameObject.SetActive(true);
        }
        else {
            dv.ApplyWayPanel.gameObject.SetActive(true);
            dv.ApplyFloorWayPanel.gameObject.SetActive(false);
            dv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        }
        dlc.TriggerMatApplyWayPan();
    }

    /// <summary>
    /// Resets the apply way to None, hides all three panels, and shows every option button with its
    /// highlight cleared, so the next opening starts unselected.
    /// </summary>
    public void CheckActiveMatApplyWayPan() {
        if (SelectedFlatStructure == null)
            return;
        ApplyWay = ApplyWayEnum.None;
        dv.ApplyWayPanel.gameObject.SetActive(false);
        dv.ApplyFloorWayPanel.gameObject.SetActive(false);
        dv.ApplyCeilingWayPanel.gameObject.SetActive(false);

        dv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
        dv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
        dv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
        dv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

        dv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
        dv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

        dv.ApplyCeilingWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
        dv.ApplyCeilingWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);
        dlc.CheckActiveMatApplyWayPan();
    }

    /// <summary>
    /// Changes the button width by 40 every 0.01 s, with the height fixed at 108, and blocks clicks
    /// until it is done. Opening from 0 goes 0, 40, …, 240, 280 and stops once past 260. Closing
    /// from 280 stops at -40, the first width below 0.
    /// </summary>
    public IEnumerator SreachBtnAni(bool state) {
        dv.SearchCloseBtn.interactable = false;
        float target = state ? 260f : 0f;
        RectTransform rt = dv.SearchCloseBtn.GetComponent<RectTransform>();
        while (state ? rt.sizeDelta.x <= target : rt.sizeDelta.x >= target) {
            float f = state ? rt.sizeDelta.x + 40f : rt.sizeDelta.x - 40f;
            rt.sizeDelta = new Vector2(f, 108f);
            yield return new WaitForSeconds(0.01f);
        }
        dv.SearchCloseBtn.interactable = true;
    }

    /// <summary>
    /// View-only rooms are ignored. The loop stops at the first editable room whose tag is already
    /// in the requested state, so rooms after it are left unchanged. Layer 0 is Unity's Default
    /// layer.
    /// </summary>
    public void SetRoomTag(bool state) {
        foreach (Room room in CurrentFlat.GetRooms()) {
            if (!room.ViewOnly) {
                if (room.RoomTag.gameObject.activeSelf == state)
                    return;
                room.RoomTag.gameObject.SetActive(state);
                room.RoomTag.gameObject.layer = 0;
            }
        }
    }


    public void SetLoadingPanel(bool state, string type = "Material", bool playApplySE = true) {
        dv.LoadingPanel.gameObject.SetActive(state);
        if (type == "Material") {
            // The text comes from language table row 156 for materials and row 157 for furniture,
            // in the current language column. Any other type keeps the previous text.
            dv.LoadingPanel.GetComponentInChildren<Text>().text = VersionSelect.Instance.GetLangContext()[156][VersionSelect.Instance.GetLangIndex()];
        }
        else if (type == "Furniture") {
            dv.LoadingPanel.GetComponentInChildren<Text>().text = VersionSelect.Instance.GetLangContext()[157][VersionSelect.Instance.GetLangIndex()];
        }
        // The apply sound plays only when the panel is hidden and `playApplySE` is set.
        if (!state & playApplySE)
            SoundManager.Instance.ApplySound();

        dlc.SetLoadingPanel(state, type, playApplySE);
    }

    public int GetCurrentRoomStep() {
        return (int)RoomStep;
    }

    public Room GetCurrentRoom() {
        return CurrentRoom;
    }

    public PlaceMethod GetCurrentFloorPattern() {
        return CurrentFloorPattern;
    }

    public FlatStructure GetSelectedFlatStructure() {
        return SelectedFlatStructure;
    }

    /// <summary>
    /// Passing null leaves the stored floor as it is and only returns it.
    /// </summary>
    public FloorData SetSelectedFloor(FloorData data = null) {
        if (data != null) {
            ((DesignModel)_myData).SelectedFloor = data;
        }
        return ((DesignModel)_myData).SelectedFloor;
    }
    public void RotateWall3DTag(float rotateAngle) {
        foreach (Room r in CurrentFlat.RoomList) {
            // iTween's RotateBy takes amounts in whole turns, so the angle is divided by 360. For
            // example, 90 becomes 0.25, which is a quarter turn eased over half a second.
            iTween.RotateBy(r.RoomTag.gameObject, iTween.Hash("y", rotateAngle / 360f, "time", .5f, "easetype", iTween.EaseType.easeInOutSine));
        }
    }
    public void ResetRoomTag() {
        foreach (Room r in CurrentFlat.RoomList) {
            r.RoomTag.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }
    /// <summary>
    /// Records the flag and the button highlight. Only switching off does more here: it shows every
    /// wall again, plus the door of each door wall.
    /// </summary>
    public void Hide3DMovemetWallHide(bool state) {
        dlc.dlv.WallHideBtn.transform.Find("highlight").gameObject.SetActive(state);
        Movement3DShowWallHiden = state;
        if (!state) {
            foreach (Room r in CurrentFlat.GetRooms()) {
                foreach (Wall w in r.GetWallList()) {
                    w.ByObject.SetActive(true);
                    if (w.isDoorWall) { // show wall's door if is door wall
                        w.Door.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
    //get the downloaded furntiure by filled Furniture on LoadDesign
    public IEnumerator DownloadFurntiureByLoadDesign(FurnitureData data, System.Action callback) {
        // A cached prefab runs the callback at once, without any request.
        if (data.prefab) {// FurnitureData already downladed
            callback();
        }
        else { //download the FurnitureData asset bundle from its file URL
            // The empty form only makes this a POST. The raw upload handler replaces the body with
            // JSON carrying the file id.
            WWWForm form = new WWWForm();
            JSONObject JObj = new JSONObject();
            JObj.Add("fileId", data.FileID);
            using (UnityWebRequest BundleRequest = UnityWebRequest.Post(data.FileURL, form)) {
                UploadHandlerRaw uH = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JObj.ToString()));
                uH.contentType = "application/json";
                BundleRequest.uploadHandler = uH;
                BundleRequest.SetRequestHeader("Content-Type", "application/json");
                yield return BundleRequest.SendWebRequest();
                // On a network or HTTP error, or an empty body, the callback is never invoked.
                if (BundleRequest.isNetworkError || BundleRequest.isHttpError) {
                    Debug.Log("can't download the Prefab " + data.FileID);
                }
                else if (BundleRequest.downloadHandler.data != null) {
                    Debug.Log("downloaded the Prefab " + data.FileID);
                    // The bundle's first asset is loaded as a GameObject. Unloading with false
                    // keeps that loaded asset. Storing it in `data.prefab` makes later calls for
                    // the same data take the cached branch.
                    AssetBundle bundle = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);
                    BundleRequest.downloadHandler.Dispose();
                    BundleRequest.Dispose();
                    string[] names = bundle.GetAllAssetNames();
                    GameObject gameObject = bundle.LoadAsset<GameObject>(names[0]);
                    bundle.Unload(false);
                    gameObject.name = data.FileID;
                    data.prefab = gameObject;
                    callback();
                }
            }

        }
    }

    // create living room false ceiling
    public void ToggleFalseCeiling(bool show) {
        // show/hide false ceiling
        if (show) {
            // Starts `GenFalseCeiling` with false and 300 for both size arguments.
            StartCoroutine(GenFalseCeiling(false, 300, 300)); // generate default false ceiling with 300mm width
        }// delete false ceiling
        else {
            if(CurrentRoom.FalseCeilingParent!= null) {
                // When an `Outlinable` is attached, the outline is disabled and only the children
                // are destroyed, so the parent object stays. Otherwise the whole parent is
                // destroyed.
                if (CurrentRoom.FalseCeilingParent.GetComponent<Outlinable>()) { // has outline
                    CurrentRoom.FalseCeilingParent.GetComponent<Outlinable>().enabled = false;
                    foreach (Transform child in CurrentRoom.FalseCeilingParent.transform) {
                        Destroy(child.gameObject);
                    }
                } else {
                    Destroy(CurrentRoom.FalseCeilingParent);
                }
            }
        }
    }
    // update living false ceiling
    public void CreateLivingFalseCeiling(GameObject ByObject, float width = 300) {
        // Each room gets one false ceiling, created on first use. It is centered on the given
        // object's renderer bounds and lowered by 0.35 units. Later calls only resize it.
        if (CurrentRoom.FalseCeilingParent == null) {
            GameObject falseCeilingObj = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/FalseCeiling"));
            Vector3 Pos = ByObject.GetComponent<Renderer>().bounds.center;
            Pos.y -= 0.35f;
            falseCeilingObj.transform.position = Pos;
            CurrentRoom.FalseCeilingParent = falseCeilingObj;

        }
        // reset it's size
        CurrentRoom.FalseCeilingParent.GetComponent<LivingFalseCeiling>().SetOffset(width / 1000);


    }
}
