/*
 * Drives a landscape-layout room-design UI. It fills scrollable button lists for materials, paint
 * shades, furniture, windows, doors and ground lines from MainController data and Resources
 * prefabs, slides panels with iTween, and hands user choices to the DesignController held in _dc.
 * Start must run before the other methods, because nearly all of them dereference dlv and _dc.
 * Most list builders clear a container, instantiate prefab buttons and wire click closures that
 * capture the new button. UpdateUIPattern sets visibility from _dc.DesignStep and then from
 * _dc.RoomStep, and the apply-to-other-room dialog is opened with
 * SetApplyMatToOtherRoomPanel(true) and later closed with false to apply the choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LeTai.Asset.TranslucentImage;
using Assets.Scripts.CameraControl;

/// <summary>
/// Extends Controller, whose MyView and _myData are cast here to the landscape view and the
/// landscape model; every button prefab used below comes from that model.
/// </summary>
public class Design_LandscapeController : Controller
{

    /// <summary>
    /// The view cast from MyView in Start; it holds every panel, scroll and button this controller
    /// toggles, and it is null until Start has run.
    /// </summary>
    public Design_LandscapeView dlv;

    /// <summary>
    /// The DesignController on the same GameObject, fetched in Start; it owns the shared selection
    /// state (selected structure, current room, grouped rooms, design and room steps) that the
    /// methods here read and change.
    /// </summary>
    public DesignController _dc;

    /// <summary>
    /// Unity calls Start once before the first frame update, so public methods called earlier would
    /// find dlv and _dc still null.
    /// </summary>
    void Start()
    {
        // A direct cast throws if MyView is not a Design_LandscapeView, so the view given to the
        // base Controller must be of that type.
        dlv = (Design_LandscapeView)MyView;
        _dc = GetComponent<DesignController>();
    }

    /// <summary>
    /// Rebuilds the material button list for one category. It adds a leading default button, then
    /// either every MaterialData whose type equals type (for "Paint" and "WallPaper") or every
    /// FloorData whose pattern string contains type. Any other value, including an empty string,
    /// takes the FloorData branch, and an empty type matches every pattern because Contains("") is
    /// true.
    /// </summary>
    public void LoadMaterialsList(string type)
    {
        // Destroy is deferred to the end of the frame, so the old buttons still sit under
        // MaterialBtnConent while the new ones are added after them.
        foreach (Transform button in dlv.MaterialBtnConent)
        {
            Destroy(button.gameObject);
        }
        // The first button restores the default look: clicking it clears every highlight, resets
        // the selected structure and resets the apply-way panels through _dc.
        GameObject materialBtn = Instantiate((_myData as Design_LandscapeModel).MaterialBtn);
        materialBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/MatDefaultIcon");
        // SetParent keeps the world transform by default, so scale, local position and rotation
        // are reset right after to fit the button into the layout container.
        materialBtn.transform.SetParent(dlv.MaterialBtnConent);
        materialBtn.transform.localScale = Vector3.one;
        materialBtn.GetComponent<RectTransform>().localPosition = Vector3.zero;
        materialBtn.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);
        materialBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            foreach (Button button in dlv.MaterialBtnConent.GetComponentsInChildren<Button>())
            {
                button.transform.Find("highlight").gameObject.SetActive(false);
            }
            // SetDefault runs only when a structure is selected; the apply-way reset on the next
            // line runs either way.
            if(_dc.SelectedFlatStructure != null)
            {
                _dc.SelectedFlatStructure.SetDefault();
            }
            _dc.CheckActiveMatApplyWayPan();
        });

        // All apply-way and pattern-way panels are hidden whenever the list is rebuilt, so
        // switching category never leaves an earlier choice panel open.
        dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
        dlv.ApplyWayPanel.gameObject.SetActive(false);
        dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        dlv.PatternWayBtnPanel.gameObject.SetActive(false);
        if (type == "Paint" || type == "WallPaper")
        {

            // Both branches clear SubScrollTitle; the wallpaper branch also hides the colour shade
            // scroll, which GenPaintColorBtn turns back on.
            if (type == "Paint") {
                dlv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
            }
            else
            {
                dlv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
                dlv.MaterialSet.Find("ColorBtnScroll").gameObject.SetActive(false);
            }

            // Every MaterialData of the matching type gets a button that starts its texture
            // download at once; the fourth MaterialBtnSetup argument is false for paint and true
            // for wallpaper.
            foreach (MaterialData m in GetComponent<MainController>().GetMaterialsData())
            {
                if (m.type != type) continue;

                GameObject materialBtn2 = Instantiate((_myData as Design_LandscapeModel).MaterialBtn);

                if (type == "Paint")
                {
                    materialBtn2.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dlv.MaterialBtnConent, m, false);
                }
                else
                {
                    materialBtn2.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dlv.MaterialBtnConent, m, true); 
                }
                materialBtn2.GetComponent<MaterialBtn>().DownloadMaterialTexture(true);

                // While a search is active a button stays hidden unless its TextureName contains
                // the search field text. Contains is ordinal and case-sensitive, so "oak" does not
                // match "Oak_01", and an empty field keeps every button.
                if (_dc.IsMaterialSearching && !m.TextureName.Contains(dlv.MaterialSearchIF.text))
                {
                    materialBtn2.SetActive(false);
                }

            }
        }
        else
        {
            dlv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
            // Pattern categories show the pattern scroll and hide the colour shade scroll.
            dlv.MaterialBtnScroll.Find("PatternBtnScroll").gameObject.SetActive(true);
            dlv.MaterialSet.Find("ColorBtnScroll").gameObject.SetActive(false);

            // index counts only matching FloorData, so only the first five matches download their
            // texture right away; with eight matches, buttons 0 to 4 download here and 5 to 7 do
            // not.
            var index = 0;
            foreach (FloorData m in GetComponent<MainController>().GetFloorDataList())
            {
                if (m.pattern.Contains(type))
                {
                    GameObject materialBtn2 = Instantiate((_myData as Design_LandscapeModel).MaterialBtn);
                    materialBtn2.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dlv.MaterialBtnConent, m);

                    if (index++ < 5)
                    {
                        materialBtn2.GetComponent<MaterialBtn>().DownloadMaterialTexture(true);
                    }

                    // In search mode a floor button stays visible if either its id or its name
                    // contains the search text.
                    if (_dc.IsMaterialSearching && !m.id.Contains(dlv.MaterialSearchIF.text) && !m.name.Contains(dlv.MaterialSearchIF.text))
                    {
                        materialBtn2.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the colour list with 15 shades of color that get darker step by step. Each button
    /// is tied to md and to its own shade, and a button whose shade equals colorHighligh starts
    /// highlighted. Afterwards the colour scroll is shown.
    /// </summary>
    public void GenPaintColorBtn(MaterialData md, Color color, Color colorHighligh)
    {
        float r = color.r;
        float g = color.g;
        float b = color.b;

        //delete all button
        foreach (Transform button in dlv.ColorBtnConent)
        {
            Destroy(button.gameObject);
        }
        // After each button r, g and b are multiplied by 0.98, so shade i is the input times
        // 0.98^i; a channel of 1.0 falls to about 0.754 on the fifteenth button (i = 14).
        for (int i = 0; i < 15; i++)
        {
            //gen color button
            Color colorTest = new Color(r, g, b, 255);
            GameObject materialBtn = Instantiate((_myData as Design_LandscapeModel).MaterialBtn);
            materialBtn.transform.Find("Image").GetComponent<Image>().sprite = null;
            materialBtn.transform.Find("Image").GetComponent<Image>().color = colorTest;
            materialBtn.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dlv.ColorBtnConent, md, colorTest);
            materialBtn.transform.localScale = Vector3.one;
            // The fixed 55 by 55 size is set after MaterialBtnSetup has placed the button in
            // ColorBtnConent.
            materialBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(55, 55);
            // Unity's Color equality compares within a small tolerance, so a highlight colour
            // produced by the same chain of 0.98 multiplications still matches despite float
            // rounding.
            if (colorTest == colorHighligh)
            {
                materialBtn.transform.Find("highlight").gameObject.SetActive(true);
            }
            r *= 0.98f;
            g *= 0.98f;
            b *= 0.98f;
        }
        dlv.MaterialSet.Find("ColorBtnScroll").gameObject.SetActive(true);
    }

    /// <summary>
    /// true slides the quit confirmation to world y = 0 at the pivot's x and z; false slides it
    /// back onto FunctionConfirmPivot. Both moves take one second.
    /// </summary>
    public void SetConfirmQuitMeg(bool state)
    {
        if (state)
        {
            iTween.MoveTo(dlv.ConfirmQuitMeg.gameObject, new Vector3(dlv.FunctionConfirmPivot.position.x, 0, dlv.FunctionConfirmPivot.position.z), 1.0f);
        }
        else
        {
            iTween.MoveTo(dlv.ConfirmQuitMeg.gameObject, dlv.FunctionConfirmPivot.position, 1.0f);
        }
    }

    /// <summary>
    /// Shows or hides the loading panel. For "Material" or "Furniture" it also sets the panel text
    /// from the language table, taking the row by a fixed index and the column by the current
    /// language index. Any other type leaves the previous text in place.
    /// </summary>
    public void SetLoadingPanel(bool state, string type = "Material", bool playApplySE = true)
    {
        dlv.LoadingPanel.gameObject.SetActive(state);
        if (type == "Material")
        {
            dlv.LoadingPanel.GetComponentInChildren<Text>().text = VersionSelect.Instance.GetLangContext()[156][VersionSelect.Instance.GetLangIndex()];
        }
        else if (type == "Furniture")
        {
            dlv.LoadingPanel.GetComponentInChildren<Text>().text = VersionSelect.Instance.GetLangContext()[157][VersionSelect.Instance.GetLangIndex()];
        }
    }

    /// <summary>
    /// Closing also turns off the PopupCamera child of this controller's own transform; opening
    /// leaves that camera as it is.
    /// </summary>
    public void SetPopupWindow(bool state)
    {
        if (state)
        {
            dlv.PopupWindow.gameObject.SetActive(true);
        }
        else
        {
            dlv.PopupWindow.gameObject.SetActive(false);
            transform.Find("PopupCamera").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slides MaterialInfo back to FunctionConfirmPivot over one second and tweens the close
    /// button's width value from its current sizeDelta.x down to 0 over 0.13 s. iTween passes each
    /// interpolated value to the method named by onupdate on this GameObject.
    /// </summary>
    public void HideMaterialInfo(bool NeedHandleBottom = false)
    {
        iTween.MoveTo(dlv.MaterialInfo.gameObject, dlv.FunctionConfirmPivot.position, 1.0f);
        RectTransform rt = dlv.MaterialInfoCloseBtn.GetComponent<RectTransform>();
        iTween.ValueTo(dlv.MaterialInfoCloseBtn.gameObject, iTween.Hash("from", rt.sizeDelta.x, "to", 0.0f, "time", 0.13f, "onupdatetarget", this.gameObject, "onupdate", "UpdateMaterialInfoCloseBtn"));
    }

    /// <summary>
    /// Moves the search panel in local space over 0.3 s: opening puts it at x = 0 with the pivot's
    /// local y and z, and closing puts it back on the pivot.
    /// </summary>
    public void SetSearchPanel(bool state)
    {
        if (state)
        {
            iTween.MoveTo(dlv.SearchPanel.gameObject, iTween.Hash("position", new Vector3(0, dlv.SearchPanelPivot.localPosition.y, dlv.SearchPanelPivot.localPosition.z), "islocal", true, "time", 0.3f));
        }
        else
        {
            iTween.MoveTo(dlv.SearchPanel.gameObject, iTween.Hash("position", dlv.SearchPanelPivot.localPosition, "islocal", true, "time", 0.3f));
        }
    }


    /// <summary>
    /// Runs the apply-to-other-rooms dialog. state true builds one toggle for each room in the
    /// current flat except the current room and wires the dialog buttons. state false closes the
    /// dialog; with isConfirm true it first copies the highlighted toggles into _dc.GroupedRooms
    /// and applies to them the selected material or pattern, or in the Office version the current
    /// room's furniture. A toggle's state is kept in its "highlight" child, not in a Toggle
    /// component.
    /// </summary>
    public void SetApplyMatToOtherRoomPanel(bool state, bool isConfirm = false, bool updateCam = true, bool copyFunitureTemp = false)
    {
        // Resolved once and captured by the closures below; on close it still holds the toggles
        // from the last opening, which is where the confirmed selection is read.
        Transform checkbox = dlv.ApplyMatToOtherRoomPanel.Find("CheckBox/Viewport/Content");
        if (state)
        {
            // Slides the panel to world y = 0, keeping its current x and z, over one second.
            iTween.MoveTo(dlv.ApplyMatToOtherRoomPanel.gameObject, new Vector3(dlv.ApplyMatToOtherRoomPanel.position.x, 0, dlv.ApplyMatToOtherRoomPanel.position.z), 1.0f);
            foreach (Transform d in checkbox)
            {
                Destroy(d.gameObject);
            }
            // The current room is skipped, so the _dc.GroupedRooms built on confirm never contains
            // it.
            foreach (Room room in _dc.CurrentFlat.GetRooms())
            {
                if (room == _dc.CurrentRoom) continue;

                GameObject roomBtn;
                // The prefab is chosen by room type; any type other than the four listed uses the
                // living-room toggle.
                if (room.RoomType == Room.RoomTypeEnum.LivingRoom)
                {
                    roomBtn = Instantiate((_myData as Design_LandscapeModel).LivingRoomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Bedroom)
                {
                    roomBtn = Instantiate((_myData as Design_LandscapeModel).BedroomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Bathroom)
                {
                    roomBtn = Instantiate((_myData as Design_LandscapeModel).BathroomToggle, checkbox);
                }
                else if (room.RoomType == Room.RoomTypeEnum.Kitchen)
                {
                    roomBtn = Instantiate((_myData as Design_LandscapeModel).KitchenToggle, checkbox);
                }
                else
                {
                    roomBtn = Instantiate((_myData as Design_LandscapeModel).LivingRoomToggle, checkbox);
                }
                roomBtn.transform.Find("Text").GetComponent<Text>().text = room.TypeName;
                // The GameObject name is set to RoomName and is the only link back to the Room:
                // confirm matches toggles to rooms by comparing t.name with RoomName.
                roomBtn.name = room.RoomName;
                // The label shown ends up as the room tag's TextMeshPro text, replacing the
                // TypeName set just above.
                roomBtn.transform.Find("Text").GetComponent<Text>().text = room.RoomTag.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
                roomBtn.transform.Find("highlight").gameObject.SetActive(false);
                // A click flips this toggle's highlight and copies it onto the toggle at the same
                // sibling index in _dc.dv's copy of the panel, so both lists must be built in the
                // same order. It then lights or dims the matching surfaces of that room.
                roomBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    roomBtn.transform.Find("highlight").gameObject.SetActive(!roomBtn.transform.Find("highlight").gameObject.activeSelf);
                    _dc.dv.ApplyMatToOtherRoomPanel.Find("CheckBox/Viewport/Content").GetChild(roomBtn.transform.GetSiblingIndex()).Find("highlight").gameObject.SetActive(roomBtn.transform.Find("highlight").gameObject.activeSelf);

                    List<Room> groupedRooms = new List<Room>();
                    groupedRooms.Add(_dc.CurrentRoom);
                    foreach (Transform t in checkbox)
                    {
                        if (t.transform.Find("highlight").gameObject.activeSelf)
                        {
                            foreach (Room r in _dc.CurrentFlat.GetRooms())
                            {
                                if (r.RoomName == t.name)
                                {
                                    groupedRooms.Add(r);
                                }
                            }
                        }
                    }
                    groupedRooms.Clear();
                    // When the toggle turns on, every floor, wall or ceiling of the room that is
                    // of the same kind as the selected structure is highlighted. When it turns
                    // off, those surfaces are dimmed except the selected structure itself, so the
                    // user's current selection keeps its highlight.
                    if (roomBtn.transform.Find("highlight").gameObject.activeSelf)
                    {
                        if (_dc.SelectedFlatStructure is Floor)
                        {
                            foreach (Floor floor in room.GetFloorList())
                            {
                                floor.SetHightlight(true, true);
                            }
                        }
                        else if (_dc.SelectedFlatStructure is Wall)
                        {
                            foreach (Wall wall in room.GetWallList())
                            {
                                wall.SetHightlight(true, true);
                            }

                        }
                        else if (_dc.SelectedFlatStructure is Ceiling)
                        {
                            foreach (Ceiling ceiling in room.GetCeilingList())
                            {
                                ceiling.SetHightlight(true, true);
                            }
                        }
                    }
                    else
                    {
                        if (_dc.SelectedFlatStructure is Floor)
                        {
                            foreach (Floor floor in room.GetFloorList())
                            {
                                if (_dc.SelectedFlatStructure != floor)
                                {
                                    floor.SetHightlight(false, false);
                                }
                            }
                        }
                        else if (_dc.SelectedFlatStructure is Wall)
                        {
                            foreach (Wall wall in room.GetWallList())
                            {
                                if (_dc.SelectedFlatStructure != wall)
                                {
                                    wall.SetHightlight(false, false);
                                }
                            }

                        }
                        else if (_dc.SelectedFlatStructure is Ceiling)
                        {
                            foreach (Ceiling ceiling in room.GetCeilingList())
                            {
                                if (_dc.SelectedFlatStructure != ceiling)
                                {
                                    ceiling.SetHightlight(false, false);
                                }
                            }
                        }
                    }

                });

                // Pre-selects rooms already in _dc.GroupedRooms, matched by RoomName, so reopening
                // the dialog shows the previous group.
                foreach (Room o in _dc.GroupedRooms)
                {
                    if (o.RoomName == room.RoomName)
                    {
                        roomBtn.transform.Find("highlight").gameObject.SetActive(true);
                        break;
                    }
                }
            }
            // Confirm's listeners are cleared first, so only this opening's closure and its
            // captured checkbox run on click.
            dlv.ApplyMatToOtherRoomPanel.Find("ConfirmBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            dlv.ApplyMatToOtherRoomPanel.Find("ConfirmBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                // In the Office version confirm goes straight to the close path with isConfirm
                // true, which copies furniture instead of painting.
                if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
                {
                    Debug.LogError("copyFunitureTemp");

                    SetApplyMatToOtherRoomPanel(false, true, true, true);


                }
                else
                {

                    // Otherwise every surface highlight in the flat is cleared and only the
                    // selected structure is lit again; SelectedFlatStructure must be non-null
                    // here.
                    foreach (Room room in _dc.CurrentFlat.GetRooms())
                    {
                        foreach (Floor floor in room.GetFloorList())
                        {
                            floor.SetHightlight(false, false);
                        }
                        foreach (Wall wall in room.GetWallList())
                        {
                            wall.SetHightlight(false, false);
                        }
                        foreach (Ceiling ceiling in room.GetCeilingList())
                        {
                            ceiling.SetHightlight(false, false);
                        }
                    }
                    _dc.SelectedFlatStructure.SetHightlight(true, true);

                    // If at least one toggle is highlighted the dialog closes through the confirm
                    // path; if none is, the group is cleared and the dialog stays open.
                    foreach (Transform t in checkbox)
                    {
                        if (t.transform.Find("highlight").gameObject.activeSelf)
                        {
                            SetApplyMatToOtherRoomPanel(false, true, true, false);
                            return;
                        }

                    }
                    Debug.Log("ConfirmBtn tg.isOn false");
                    _dc.GroupedRooms.Clear();
                }              
            });
            // Cancel restores the surface highlights as confirm does, but it leaves
            // _dc.GroupedRooms unchanged and slides the panel to its pivot over two seconds.
            dlv.ApplyMatToOtherRoomPanel.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Room room in _dc.CurrentFlat.GetRooms())
                {
                    foreach (Floor floor in room.GetFloorList())
                    {
                        floor.SetHightlight(false, false);
                    }
                    foreach (Wall wall in room.GetWallList())
                    {
                        wall.SetHightlight(false, false);
                    }
                    foreach (Ceiling ceiling in room.GetCeilingList())
                    {
                        ceiling.SetHightlight(false, false);
                    }
                }
                _dc.SelectedFlatStructure.SetHightlight(true, true);
                iTween.MoveTo(dlv.ApplyMatToOtherRoomPanel.gameObject, dlv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2.0f);

            });
            // Back behaves exactly like Cancel by invoking Cancel's onClick.
            dlv.ApplyMatToOtherRoomPanel.Find("BackBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                dlv.ApplyMatToOtherRoomPanel.Find("CancelBtn").GetComponent<Button>().onClick.Invoke();
            });
            // Returning here keeps the opening path away from the closing tween at the end of the
            // method.
            return;
        }
        else
        {
            if (isConfirm)
            {
                // GroupedRooms is rebuilt from scratch from the highlighted toggles; if two rooms
                // share a RoomName, both are added for one toggle.
                _dc.GroupedRooms.Clear();
                foreach (Transform t in checkbox)
                {
                    if (t.transform.Find("highlight").gameObject.activeSelf)
                    {
                        foreach (Room r in _dc.CurrentFlat.GetRooms())
                        {
                            if (r.RoomName == t.name)
                            {
                                _dc.GroupedRooms.Add(r);
                            }
                        }
                    }
                }
                if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
                {
                    // Each grouped room receives a copy of the current room's furniture list; this
                    // path returns before HighlightMaterialsList.
                    foreach (Room room in _dc.GroupedRooms)
                    {
                        room.CopyFurnitureList(_dc.CurrentRoom.GetFurntiureList());
                    }

                    iTween.MoveTo(dlv.ApplyMatToOtherRoomPanel.gameObject, dlv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2.0f);
                    return;
                }
                else
                {
                    // With no material button selected there is nothing to apply, so the panel
                    // just closes.
                    if (_dc.SelectedMaterialButton == null)
                    {
                        iTween.MoveTo(dlv.ApplyMatToOtherRoomPanel.gameObject, dlv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2.0f);
                        return;
                    }
                    else
                    {
                        // For floors, FloorData (a tiling pattern) is used ahead of MaterialData
                        // when the button has both. The floors of every grouped room go into one
                        // list, each room is marked isFloorSet, and the coroutine runs on
                        // floorList[0] with the whole list. The grouped rooms must supply at least
                        // one floor, because an empty list makes floorList[0] throw.
                        if (_dc.SelectedFlatStructure is Floor)
                        {
                            if (_dc.SelectedMaterialButton.BtnFloorData != null)
                            {

                                List<Floor> floorList = new List<Floor>();
                                foreach (Room room in _dc.GroupedRooms)
                                {
                                    foreach (Floor floor in room.GetFloorList())
                                    {
                                        floorList.Add(floor);
                                    }
                                    room.isFloorSet = true;
                                }
                                StartCoroutine(floorList[0].GourpToGenFloor(_dc.SelectedMaterialButton.BtnFloorData, _dc.CurrentFloorPattern, floorList));

                            }
                            else if (_dc.SelectedMaterialButton.btnMaterialData != null)
                            {
                                List<Floor> floorList = new List<Floor>();
                                foreach (Room room in _dc.GroupedRooms)
                                {
                                    foreach (Floor floor in room.GetFloorList())
                                    {
                                        floorList.Add(floor);
                                    }
                                    room.isFloorSet = true;
                                }
                                StartCoroutine(floorList[0].PaintMaterial(_dc.SelectedMaterialButton.btnMaterialData, floorList));
                            }


                        }
                        else if (_dc.SelectedFlatStructure is Wall)
                        {
                            if (_dc.SelectedMaterialButton.BtnFloorData != null)
                            {
                                List<Wall> wallList = new List<Wall>();
                                foreach (Room room in _dc.GroupedRooms)
                                {
                                    foreach (Wall wall in room.GetWallList())
                                    {
                                        wallList.Add(wall);
                                    }
                                    room.isWallSet = true;
                                }
                                // The wallpaper pattern coroutine is hosted on the current room's
                                // first wall, while wallList, built only from the grouped rooms,
                                // is the set that gets covered.
                                StartCoroutine(_dc.CurrentRoom.GetWallList()[0].GourpToGenWallPaper(_dc.SelectedMaterialButton.BtnFloorData, _dc.CurrentFloorPattern, wallList));
                            }
                            else if (_dc.SelectedMaterialButton.btnMaterialData != null)
                            {
                                List<Wall> wallList = new List<Wall>();
                                foreach (Room room in _dc.GroupedRooms)
                                {
                                    foreach (Wall wall in room.GetWallList())
                                    {
                                        wallList.Add(wall);
                                    }
                                    room.isWallSet = true;
                                }
                                // Sub-colour buttons made by GenPaintColorBtn paint their SubColor
                                // through a direct call; other material buttons start the
                                // PaintMaterial coroutine.
                                if (_dc.SelectedMaterialButton.IsSubColorBtn)
                                {
                                    wallList[0].PaintSubColor(_dc.SelectedMaterialButton.btnMaterialData, _dc.SelectedMaterialButton.SubColor, wallList);
                                }
                                else
                                {
                                    StartCoroutine(wallList[0].PaintMaterial(_dc.SelectedMaterialButton.btnMaterialData, wallList));
                                }

                            }

                        }
                        else if (_dc.SelectedFlatStructure is Ceiling)
                        {
                            // Ceilings are handled only for MaterialData buttons; a FloorData
                            // button with a ceiling selected applies nothing here but still
                            // reaches HighlightMaterialsList.
                            if (_dc.SelectedMaterialButton.btnMaterialData != null)
                            {
                                List<Ceiling> ceilingList = new List<Ceiling>();
                                foreach (Room room in _dc.GroupedRooms)
                                {
                                    foreach (Ceiling c in room.GetCeilingList())
                                    {
                                        ceilingList.Add(c);
                                    }
                                    room.isWallSet = true;
                                }
                                if (_dc.SelectedMaterialButton.IsSubColorBtn)
                                {
                                    ceilingList[0].PaintSubColor(_dc.SelectedMaterialButton.btnMaterialData, _dc.SelectedMaterialButton.SubColor, ceilingList);
                                }
                                else
                                {
                                    StartCoroutine(ceilingList[0].PaintMaterial(_dc.SelectedMaterialButton.btnMaterialData, ceilingList));
                                }
                            }
                        }
                    }
                    // Refreshes the list highlights to match what the selected structure now uses.
                    _dc.HighlightMaterialsList();
                }

            }
            else
            {
                // Closing without confirming drops the grouping.
                _dc.GroupedRooms.Clear();
            }
        }

        // Shared closing tween for the non-Office paths: the panel slides to
        // ApplyMatToOtherRoomPanelPivot over two seconds.
        iTween.MoveTo(dlv.ApplyMatToOtherRoomPanel.gameObject, dlv.MaterialSet.Find("ApplyMatToOtherRoomPanelPivot").position, 2.0f);
    }

    /// <summary>
    /// Filters the visible buttons by SKUorID. The material list is filtered during the Floor or
    /// Wall step and the furniture list during the Furniture step. An empty SKUorID enters both
    /// blocks and shows every button, since Contains("") is true. For example, "A12" in the Wall
    /// step filters materials by TextureName and floor patterns by id or name, and leaves the
    /// furniture buttons as they are.
    /// </summary>
    public void SearchCurrent(string SKUorID = "")
    {
        //search current category
        if (_dc.RoomStep == DesignController.RoomStepEnum.Floor || _dc.RoomStep == DesignController.RoomStepEnum.Wall || SKUorID == "")
        {
            foreach (Transform button in dlv.MaterialBtnConent)
            {
                MaterialBtn mb = button.GetComponent<MaterialBtn>();
                // Buttons are told apart by MaterialBtn.Type; any type other than "material" or
                // "floordata" keeps its current visibility.
                if (mb.Type == "material")
                {
                    if (!mb.btnMaterialData.TextureName.Contains(SKUorID))
                    {
                        button.gameObject.SetActive(false);
                    }
                    else
                    {
                        button.gameObject.SetActive(true);
                    }
                }
                else if (mb.Type == "floordata")
                {
                    if (!mb.BtnFloorData.id.Contains(SKUorID) && !mb.BtnFloorData.name.Contains(SKUorID))
                    {
                        button.gameObject.SetActive(false);
                    }
                    else
                    {
                        button.gameObject.SetActive(true);
                    }
                }
            }
        }
        if (_dc.RoomStep == DesignController.RoomStepEnum.Furniture || SKUorID == "")
        {
            foreach (Transform button in dlv.FurnitureScroll.Find("BtnScroll/Viewport/Content"))
            {
                FurnitureBtn fb = button.GetComponent<FurnitureBtn>();
                // A furniture button stays visible if its name or its ID contains the query.
                if (!fb.FurnitureName.Contains(SKUorID) && !fb.FurnitureID.Contains(SKUorID))
                {
                    button.gameObject.SetActive(false);
                }
                else
                {
                    button.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Prepares the full furniture popup for Furniture.SelectedFurniture, which must be set. Each
    /// call rewires the slider and the buttons so that their closures act on the current selection.
    /// The slider adjusts height for a WallObject and rotation from 0 to 360 degrees for anything
    /// else. Logged-in users whose UserData is read-only get no changes.
    /// </summary>
    public void SetFurnitureControlPanel(bool state = true)
    {
        if (GetComponent<MainController>().IsLogined && GetComponent<MainController>().UserData.Readonly)
        {
            return;
        }

        Transform panel = dlv.PopupMenu_Furniture_Full.Find("BG");

        // Captured by the rotation slider handler, which ignores every change until this flag
        // turns true at the end of the method.
        bool firststuck = false;
        //滑桿 "高度/角度" 
        panel.GetComponentInChildren<Slider>(true).onValueChanged.RemoveAllListeners();
        // Height mode: the range runs from the object's half height to the first wall's height
        // minus that half height, so a wall height of 2.8 with extents.y of 0.3 gives 0.3 to 2.5.
        if (Furniture.SelectedFurniture is WallObject)
        {
            //冷氣最高高度
            panel.GetComponentInChildren<Slider>(true).wholeNumbers = false;
            panel.GetComponentInChildren<Slider>(true).minValue = Furniture.SelectedFurniture.TotalRenderersBounds.extents.y;
            panel.GetComponentInChildren<Slider>(true).maxValue = _dc.CurrentRoom.GetWallList()[0].Height - Furniture.SelectedFurniture.TotalRenderersBounds.extents.y;
            panel.GetComponentInChildren<Slider>(true).value = Furniture.SelectedFurniture.transform.position.y;
            // The label shows backArrow's world y times 1000, truncated to an int, with "mm"
            // appended: y = 1.2507 gives "1250mm".
            panel.Find("RoSlider/value").GetComponent<Text>().text = ((int)(Furniture.SelectedFurniture.backArrow.transform.position.y * 1000)).ToString() + "mm";
            panel.Find("RoSlider/title").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[133][VersionSelect.Instance.GetLangIndex()];
            // Each change is copied to the slider in _dc.dv.FurnitureControlPanel, and the label
            // is read again from backArrow.
            panel.GetComponentInChildren<Slider>(true).onValueChanged.AddListener((value) =>
            {
                _dc.dv.FurnitureControlPanel.GetComponentInChildren<Slider>().value = value;
                panel.Find("RoSlider/value").GetComponent<Text>().text = ((int)(Furniture.SelectedFurniture.backArrow.transform.position.y * 1000)).ToString() + "mm";
            });
        }
        else
        {
            // Rotation mode: a whole-number slider from 0 to 360, started at the current local Y
            // angle truncated to an int.
            panel.GetComponentInChildren<Slider>(true).wholeNumbers = true;
            //角度
            panel.GetComponentInChildren<Slider>(true).minValue = 0;
            panel.GetComponentInChildren<Slider>(true).maxValue = 360;
            panel.GetComponentInChildren<Slider>(true).value = (int)Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y;
            panel.Find("RoSlider/value").GetComponent<Text>().text = ((int)Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y).ToString() + "°";
            panel.Find("RoSlider/title").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[126][VersionSelect.Instance.GetLangIndex()];
            // Snaps values near the right angles: 10 or less gives 0, 80 to 90 gives 90, 170 to
            // 180 gives 180, 260 to 270 gives 270, 350 or more gives 360, and anything else stays,
            // so 85 becomes 90 and 100 stays 100. Writing the snapped value back fires this
            // handler again with 90, which maps to itself, so the change settles there.
            panel.GetComponentInChildren<Slider>(true).onValueChanged.AddListener((value) =>
            {
                if (!firststuck) return;

                float angel = 0;
                if (value <= 10f)
                {
                    angel = 0f;
                }
                else if (value >= 80f && value <= 90f)
                {
                    angel = 90f;
                }
                else if (value >= 170f && value <= 180f)
                {
                    angel = 180f;
                }
                else if (value >= 260f && value <= 270f)
                {
                    angel = 270f;
                }
                else if (value >= 350f)
                {
                    angel = 360f;
                }
                else
                {
                    angel = value;
                }

                panel.GetComponentInChildren<Slider>(true).value = angel;
                _dc.dv.FurnitureControlPanel.GetComponentInChildren<Slider>(true).value = value;
                Vector3 angle = Furniture.SelectedFurniture.transform.localEulerAngles;
                angle.y = angel;
                panel.Find("RoSlider/value").GetComponent<Text>().text = angel.ToString() + "°";
            });
        }
        // The slider is disabled while the furniture is locked.
        panel.GetComponentInChildren<Slider>(true).interactable = !Furniture.SelectedFurniture.IsLock;

        //冷氣上掛高度鎖
        if (Furniture.SelectedFurniture is WallObject)
        {
            // Height-lock toggle for wall objects: it flips LockHeight, copies it onto the
            // highlight and closes the remove confirmation UI. The old listener is removed first
            // because the panel is reused for every selected object.
            WallObject wo = (WallObject)Furniture.SelectedFurniture;

            panel.Find("LockHeightBtn").GetComponent<Button>().onClick.RemoveAllListeners(); //開啟面板都換成新物體
            panel.Find("LockHeightBtn/highlight").gameObject.SetActive(wo.LockHeight);
            panel.Find("LockHeightBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                wo.LockHeight = !wo.LockHeight;
                panel.Find("LockHeightBtn/highlight").gameObject.SetActive(wo.LockHeight);
                panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
                panel.Find("RemoveMeg").gameObject.SetActive(false);
            });
        }

        //旋轉鈕
        panel.Find("RoSlider/RoLeft45Btn").GetComponent<Button>().onClick.RemoveAllListeners(); //要移除換成新的物體的註冊
        // All four buttons lose their previous listeners before new ones are added, for the same
        // reason.
        panel.Find("RoSlider/RoRight45Btn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("LockBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("RemoveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Rotates left by 45 degrees from the current local Y angle, wrapped into 0 to 360, so 20
        // becomes 335. The new value goes through the slider, so its snapping handler runs; a
        // click on locked furniture does nothing.
        panel.Find("RoSlider/RoLeft45Btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Furniture.SelectedFurniture.IsLock)
            {
                return;
            }
            float angle = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            angle -= 45;
            if (angle < 0)
            {
                angle += 360;
            }
            panel.GetComponentInChildren<Slider>(true).value = angle;
            panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            panel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        // Rotates right by 45 degrees with the same wrap, so 340 becomes 25.
        panel.Find("RoSlider/RoRight45Btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Furniture.SelectedFurniture.IsLock)
            {
                return;
            }
            float angle = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            angle += 45;
            if (angle >= 360)
            {
                angle -= 360;
            }
            panel.GetComponentInChildren<Slider>(true).value = angle;
            panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            panel.Find("RemoveMeg").gameObject.SetActive(false);
        });


        //鎖定物體
        panel.Find("LockBtn/highlight").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);
        // Toggles the lock; the highlight is set from the old state negated, which equals the new
        // state. Locking disables the slider, hides both rotate buttons and the whole RoSlider,
        // dims ReplaceBtn and shows the lock hint. Unlocking reverses all of that except the hint,
        // which is left as it is.
        panel.Find("LockBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            panel.Find("LockBtn/highlight").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            Furniture.SelectedFurniture.IsLock = !Furniture.SelectedFurniture.IsLock;
            panel.GetComponentInChildren<Slider>(true).interactable = !Furniture.SelectedFurniture.IsLock;
            panel.Find("RoSlider/RoRight45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            panel.Find("RoSlider/RoLeft45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            panel.Find("RoSlider").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            dlv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/dim").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);
            if (Furniture.SelectedFurniture.IsLock)
            {
                dlv.LockFurnitureHint.gameObject.SetActive(true);
            }
            panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            panel.Find("RemoveMeg").gameObject.SetActive(false);
        });

        //重置隱藏
        panel.Find("LockHeightBtn").gameObject.SetActive(false);
        // LockHeightBtn has just been hidden for every selection; the rotate buttons stay only for
        // objects that are not wall objects, whose slider adjusts height instead.
        panel.Find("RoSlider/RoRight45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        panel.Find("RoSlider/RoLeft45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        dlv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/dim").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);
        panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
        panel.Find("RemoveMeg").gameObject.SetActive(false);
        //移除確認
        panel.Find("RemoveBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Removal goes through the shared confirmation panel rather than deleting directly.
            ConfirmRomveFurntiurePanel.Instance.OpenPanel();
        });



        // From here on the rotation slider handler reacts to changes.
        firststuck = true;

        //知道或指定的物體開啟前面的最後才開 物體&slider 關聯
        if (!(Furniture.SelectedFurniture is WallObject))
        {
            // These last settings override the earlier ones: rotate buttons show for unlocked
            // objects that are not wall objects, and the whole slider row hides while the object
            // is locked.
            panel.Find("RoSlider/RoRight45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            panel.Find("RoSlider/RoLeft45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
        }
        panel.Find("RoSlider").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
    }

    /// <summary>
    /// Syncs the material category buttons with array; each name loads the prefab at
    /// MaterailCatResources + name + "_landscape", and names without such a prefab are skipped.
    /// </summary>
    public void UpdateMaterialCat(string[] array)
    {

        foreach (Transform button in dlv.MaterialCatConent)
        {
            // Every existing button is renamed "Z" and hidden, so the Find below never matches an
            // old one and every listed name gets a fresh button; a name repeated in array is found
            // on its second appearance and built only once.
            button.name = "Z";
            button.gameObject.SetActive(false);
        }
        foreach (string catBtnName in array)
        {
            if (Resources.Load<GameObject>((_myData as Design_LandscapeModel).MaterailCatResources + catBtnName + "_landscape") == null) continue;

            if (!dlv.MaterialCatConent.Find(catBtnName))
            {
                GameObject catbtn = Instantiate(Resources.Load<GameObject>((_myData as Design_LandscapeModel).MaterailCatResources + catBtnName + "_landscape"), dlv.MaterialCatConent);
                catbtn.name = catBtnName;
                catbtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    _dc.ActiveMaterialCat(catbtn.transform);
                });

            }
        }
        // ITouchableUI is added to every RectTransform under the container, inactive ones and the
        // container itself included.
        foreach (RectTransform t in dlv.MaterialCatConent.GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }

        //remove
        foreach (Transform t in dlv.MaterialCatConent)
        {
            // The old buttons marked "Z" are destroyed at the end of the frame.
            if (t.name == "Z")
            {
                Destroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Marks one category as active: all category labels turn white and the named one gets the
    /// selected colour. A name with no matching child leaves t null and throws. The method also
    /// shows the search button and hides the material info button.
    /// </summary>
    public void ActiveMaterialCat(string name)
    {
        Transform t = dlv.MaterialCatConent.Find(name);
        foreach (Transform trans in dlv.MaterialCatConent)
        {
            trans.Find("Text").GetComponent<Text>().color = Color.white;
        }
        t.Find("Text").GetComponent<Text>().color = new Color32(99, 229, 220, 255);

        //search btn active
        dlv.SearchBtn.gameObject.SetActive(true);
        dlv.MaterialInfoBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Highlights the buttons whose data the selected structure currently uses. FloorDataUsing
    /// decides when it is set, otherwise MaterialUsing does, and both are compared by reference.
    /// SelectedFlatStructure must be non-null.
    /// </summary>
    public void HighlightMaterialsList()
    {
        foreach (Transform button in dlv.MaterialBtnConent)
        {
            button.transform.Find("highlight").gameObject.SetActive(false);

            if (_dc.SelectedFlatStructure.FloorDataUsing != null)
            {
                if (button.GetComponent<MaterialBtn>().BtnFloorData == _dc.SelectedFlatStructure.FloorDataUsing)
                {
                    button.transform.Find("highlight").gameObject.SetActive(true);
                }
            }
            else
            {
                if (_dc.SelectedFlatStructure.MaterialUsing != null)
                {
                    if (button.GetComponent<MaterialBtn>().btnMaterialData == _dc.SelectedFlatStructure.MaterialUsing)
                    {
                        button.transform.Find("highlight").gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one furniture category button per row of list, using the Brick_landscape category
    /// prefab as the template. Column 1 of a row becomes the button name, and the column at the
    /// current language index becomes its label.
    /// </summary>
    public void UpdateFurnitureCat(List<string[]> list)
    {
        List<string[]> strList = list;
        //clear
        foreach (Transform button in dlv.FurnitureScroll.Find("CatScroll/Viewport/Content"))
        {
            Destroy(button.gameObject);
        }

        GameObject firstCatBtn = null;
        for (int i = 0; i < strList.Count; i++)
        {
            GameObject catbtn = Instantiate(Resources.Load<GameObject>((_myData as Design_LandscapeModel).MaterailCatResources + "Brick_landscape"), dlv.FurnitureScroll.Find("CatScroll/Viewport/Content"));
            catbtn.name = strList[i][1];
            catbtn.transform.GetComponentInChildren<Text>().text = strList[i][VersionSelect.Instance.GetLangIndex()];
            // The click finds the button through _dc.dv's category content at the same sibling
            // index, so both lists must keep the same order.
            catbtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                _dc.ActiveFurnitureCat(_dc.dv.FurnitureScroll.Find("CatScroll/Viewport/Content").GetChild(catbtn.transform.GetSiblingIndex()));

            });
            if (firstCatBtn == null)
            {
                firstCatBtn = catbtn;
            }
        }

        foreach (RectTransform t in dlv.FurnitureScroll.Find("CatScroll/Viewport/Content").GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }

    /// <summary>
    /// Fills the furniture list, or the curtain list when typename is "Curtain", with a button for
    /// every FurnitureData whose CategoryId equals the ID of the category named typename. If no
    /// such category exists, category is null and category.ID throws. Only the first five matches
    /// download their icon now.
    /// </summary>
    public void ActiveFurnitureCat(string typename, bool isFirstSetup = false)
    {
        Transform parent;
        if (typename == "Curtain")
        {
            parent = dlv.WindowScroll.Find("CurtainScroll/Viewport/Content");
        }
        else
        {
            parent = dlv.FurnitureScroll.Find("BtnScroll/Viewport/Content");
        }
        foreach (Transform button in parent)
        {
            Destroy(button.gameObject);
        }
        FurnitureCategory category = GetComponent<MainController>().GetFurnitureCategory().Find(cat => { return cat.CategoryName == typename; });

        int index = 0;
        foreach (FurnitureData data in GetComponent<MainController>().GetFurnitureData())
        {
            if (data.CategoryId == category.ID)
            {
                FurnitureBtn fb = Instantiate((_myData as Design_LandscapeModel).FurnitureBtn, parent).GetComponent<FurnitureBtn>();
                fb.Type = typename;
                fb.BtnFurntirueData = data;
                if (index++ < 5)
                {
                    fb.DownloadIcon(true);
                }
            }

        }

        foreach (RectTransform t in parent.GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }

        // The search button is turned on only for one VersionEnum value.
        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.HomeyDesign)
        {
            dlv.SearchBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the furniture category lists inside the floor, wall and ceiling popups from
    /// language tables loaded by FlatStructureStylePanel. Floors use a Bathroom or Kitchen table
    /// when the current room is of that class, walls use a Bathroom table for bathrooms, and
    /// ceilings always use the default table.
    /// </summary>
    public void SetupFuniturePopupCat()
    {
        Transform parent = dlv.PopupMenu_Floor_Full.Find("FunitureBG");
        foreach (Transform button in parent)
        {
            Destroy(button.gameObject);
        }
        List<string[]> furnitureForFloor = FlatStructureStylePanel.Instance.LoadContext("lang - FloorFurnitureCat");
        if (_dc.CurrentRoom is Bathroom)
        {
            furnitureForFloor = FlatStructureStylePanel.Instance.LoadContext("lang - Bathroom_FloorFurnitureCat");
        }
        else if (_dc.CurrentRoom is Kitchen)
        {
            furnitureForFloor = FlatStructureStylePanel.Instance.LoadContext("lang - Kitchen_FloorFurnitureCat");
        }
        for (int i = 0; i < furnitureForFloor.Count; i++)
        {
            if (dlv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + furnitureForFloor[i]) == null)
            {
                // When clicked, each popup button highlights only itself within its popup and
                // opens FurnitureInfoPanel for the category named by column 1 of its row.
                GameObject catbtn = Instantiate((_myData as Design_LandscapeModel).PopupFurnitureCatBtn, parent);
                catbtn.name = furnitureForFloor[i][1];
                catbtn.transform.GetComponentInChildren<Text>().text = furnitureForFloor[i][VersionSelect.Instance.GetLangIndex()];
                catbtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    foreach (Transform t in dlv.PopupMenu_Floor_Full.Find("FunitureBG"))
                    {
                        t.Find("highlight").gameObject.SetActive(false);
                    }
                    catbtn.transform.Find("highlight").gameObject.SetActive(true);

                    if (FurnitureInfoPanel.Instance != null)
                    {
                        FurnitureInfoPanel.Instance.OpenPanel(null, catbtn.name);
                    }
                });
            }
        }

        parent = dlv.PopupMenu_Wall_Full.Find("FunitureBG");
        foreach (Transform button in parent)
        {
            Destroy(button.gameObject);
        }
        List<string[]> furnitureForWall = FlatStructureStylePanel.Instance.LoadContext("lang - WallFurnitureCat");
        if (_dc.CurrentRoom is Bathroom)
        {
            furnitureForWall = FlatStructureStylePanel.Instance.LoadContext("lang - Bathroom_WallFurnitureCat");
        }
        // An empty wall list returns here, before the ceiling popup is cleared or rebuilt.
        if (furnitureForWall.Count == 0) { return; }
        for (int i = 0; i < furnitureForWall.Count; i++)
        {
            if (dlv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + furnitureForWall[i]) == null)
            {
                GameObject catbtn = Instantiate((_myData as Design_LandscapeModel).PopupFurnitureCatBtn, parent);
                catbtn.name = furnitureForWall[i][1];
                catbtn.transform.GetComponentInChildren<Text>().text = furnitureForWall[i][VersionSelect.Instance.GetLangIndex()];
                catbtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    foreach (Transform t in dlv.PopupMenu_Wall_Full.Find("FunitureBG"))
                    {
                        t.Find("highlight").gameObject.SetActive(false);
                    }
                    catbtn.transform.Find("highlight").gameObject.SetActive(true);

                    if (FurnitureInfoPanel.Instance != null)
                    {
                        FurnitureInfoPanel.Instance.OpenPanel(null, catbtn.name);
                    }
                });
            }
        }

        parent = dlv.PopupMenu_Ceiling_Full.Find("FunitureBG");
        foreach (Transform button in parent)
        {
            Destroy(button.gameObject);
        }
        List<string[]> furnitureForCeiling = FlatStructureStylePanel.Instance.LoadContext("lang - CeilingFurnitureCat");
        for (int i = 0; i < furnitureForCeiling.Count; i++)
        {
            if (dlv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + furnitureForCeiling[i]) == null)
            {
                GameObject catbtn = Instantiate((_myData as Design_LandscapeModel).PopupFurnitureCatBtn, parent);
                catbtn.name = furnitureForCeiling[i][1];
                catbtn.transform.GetComponentInChildren<Text>().text = furnitureForCeiling[i][VersionSelect.Instance.GetLangIndex()];
                catbtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    foreach (Transform t in dlv.PopupMenu_Ceiling_Full.Find("FunitureBG"))
                    {
                        t.Find("highlight").gameObject.SetActive(false);
                    }
                    catbtn.transform.Find("highlight").gameObject.SetActive(true);

                    if (FurnitureInfoPanel.Instance != null)
                    {
                        FurnitureInfoPanel.Instance.OpenPanel(null, catbtn.name);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Shows the bathroom fixtures of the category named by button (Toilet, Basin or Tub) and marks
    /// the installed one. For these names CurrentRoom is cast to Bathroom, so a bathroom must be
    /// the current room.
    /// </summary>
    public void ActiveBathroomFurnitureCat(Transform button)
    {
        foreach (Transform t in button.parent)
        {
            t.Find("Text").GetComponent<Text>().color = Color.white;
        }
        button.Find("Text").GetComponent<Text>().color = new Color32(99, 229, 220, 255);

        Transform parent = dlv.BathroomPatternScroll.Find("BtnScroll/Viewport/Content");
        foreach (Transform t in parent)
        {
            Destroy(t.gameObject);
        }
        // If no category has this name, category is null and category.ID throws once the loop
        // reaches its first item.
        FurnitureCategory category = GetComponent<MainController>().GetFurnitureCategory().Find(cat => { return cat.CategoryName == button.name; });
        int index = 0;
        foreach (FurnitureData data in GetComponent<MainController>().GetFurnitureData())
        {
            if (data.CategoryId == category.ID)
            {
                FurnitureBtn fb = Instantiate((_myData as Design_LandscapeModel).FurnitureBtn, parent).GetComponent<FurnitureBtn>();
                fb.BtnFurntirueData = data;
                if (index++ < 5)
                {
                    fb.DownloadIcon(true);
                }
                // The installed fixture is matched by its GameObject name against FileID; a
                // matching button is highlighted and becomes _dc.FurnitureSelected, while
                // _dc.selectFurnitre is set to the installed fixture whether or not any button
                // matches. Other category names get no FurnitureType.
                switch (button.name)
                {
                    case "Toilet":
                        fb.FurnitureType = FurnitureTypeEnum.Toilet;
                        if (((Bathroom)_dc.CurrentRoom).Toilet != null)
                        {
                            if (((Bathroom)_dc.CurrentRoom).Toilet.name == data.FileID)
                            {
                                fb.transform.Find("highlight").gameObject.SetActive(true);
                                _dc.FurnitureSelected = fb;
                            }
                            _dc.selectFurnitre = ((Bathroom)_dc.CurrentRoom).Toilet;
                        }
                        break;
                    case "Basin":
                        fb.FurnitureType = FurnitureTypeEnum.Basin;
                        if (((Bathroom)_dc.CurrentRoom).Basin != null)
                        {
                            if (((Bathroom)_dc.CurrentRoom).Basin.name == data.FileID)
                            {
                                fb.transform.Find("highlight").gameObject.SetActive(true);
                                _dc.FurnitureSelected = fb;
                            }
                            _dc.selectFurnitre = ((Bathroom)_dc.CurrentRoom).Basin;
                        }
                        break;
                    case "Tub":
                        fb.FurnitureType = FurnitureTypeEnum.Tub;
                        if (((Bathroom)_dc.CurrentRoom).Tub != null)
                        {
                            if (((Bathroom)_dc.CurrentRoom).Tub.name == data.FileID)
                            {
                                fb.transform.Find("highlight").gameObject.SetActive(true);
                                _dc.FurnitureSelected = fb;
                            }
                            _dc.selectFurnitre = ((Bathroom)_dc.CurrentRoom).Tub;
                        }
                        break;
                }
            }
        }


        foreach (RectTransform t in parent.GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }

    /// <summary>
    /// Rebuilds the window button list from every GameObject in the Window model Resources folder,
    /// with each icon loaded under the same name from the Icon folder.
    /// </summary>
    public void UpdateWindowCat()
    {
        foreach (Transform button in dlv.WindowScroll.Find("BtnScroll/Viewport/Content"))
        {
            Destroy(button.gameObject);
        }

        GameObject firstCatBtn = null;
        GameObject[] windows = Resources.LoadAll<GameObject>("Prefabs/3DModels/Window/Model");
        for (int i = 0; i < windows.Length; i++)
        {
            GameObject furnitureBtn = Instantiate((_myData as Design_LandscapeModel).FurnitureBtn, dlv.WindowScroll.Find("BtnScroll/Viewport/Content"));
            // The FurnitureBtn script is removed at the end of the frame, so the button works as a
            // plain Button whose name is the window model name.
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());
            furnitureBtn.name = windows[i].name;
            furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Window/Icon/" + windows[i].name);
            // A click highlights only this button; if a window is selected, it also hides the
            // scroll highlight overlay and changes that window to this model name.
            furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform b in dlv.WindowScroll.Find("BtnScroll/Viewport/Content"))
                {
                    b.transform.Find("highlight").gameObject.SetActive(false);
                }
                furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);

                if (Window.SelectedWindow != null)
                {
                    SetWindowScrollHighlight(false);

                    Window.SelectedWindow.UpdateWindowType(furnitureBtn.name);
                }
            });
            if (firstCatBtn == null)
            {
                firstCatBtn = furnitureBtn;
            }
        }

        foreach (RectTransform t in dlv.WindowScroll.Find("BtnScroll/Viewport/Content").GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }

    /// <summary>
    /// Builds the door list only once: if the container already has children the method returns at
    /// once, and the existing buttons and their listeners are kept.
    /// </summary>
    public void UpdateDoorCat()
    {
        if (dlv.DoorScroll.Find("BtnScroll/Viewport/Content").childCount > 0)
        {
            return;
        }

        foreach (Transform button in dlv.DoorScroll.Find("BtnScroll/Viewport/Content"))
        {
            Destroy(button.gameObject);
        }

        GameObject firstCatBtn = null;
        GameObject[] doors = Resources.LoadAll<GameObject>("Prefabs/3DModels/Door/Model");
        for (int i = 0; i < doors.Length; i++)
        {
            GameObject furnitureBtn = Instantiate((_myData as Design_LandscapeModel).FurnitureBtn, dlv.DoorScroll.Find("BtnScroll/Viewport/Content"));
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());
            furnitureBtn.name = doors[i].name;
            furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Door/Icon/" + doors[i].name);
            furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform b in dlv.DoorScroll.Find("BtnScroll/Viewport/Content"))
                {
                    b.transform.Find("highlight").gameObject.SetActive(false);
                }
                furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);

                if (Door.SelectedDoor != null)
                {
                    SetDoorScrollHighlight(false);

                    Door.SelectedDoor.UpdateWindowType(furnitureBtn.name);
                }
            });
            if (firstCatBtn == null)
            {
                firstCatBtn = furnitureBtn;
            }
        }
        foreach (RectTransform t in dlv.DoorScroll.Find("BtnScroll/Viewport/Content").GetComponentsInChildren<RectTransform>(true))
        {
            t.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }

    /// <summary>
    /// The ground line list counts as built when it has more than one child; a single child is the
    /// pre-existing "remove" button, which is always kept.
    /// </summary>
    public void UpdateGroudLineCat()
    {
        if (dlv.GroundLineScroll.Find("BtnScroll/Viewport/Content").childCount > 1)
        {
            return;
        }

        foreach (Transform button in dlv.GroundLineScroll.Find("BtnScroll/Viewport/Content"))
        {
            if (button.name == "remove")
            {

            }
            else
            {
                Destroy(button.gameObject);
            }
        }

        GameObject firstCatBtn = null;
        // Buttons are made from Material assets; each name selects both the icon and, on click,
        // the material passed to _dc.
        Material[] doors = Resources.LoadAll<Material>("Prefabs/GroudLine/Material");
        for (int i = 0; i < doors.Length; i++)
        {
            GameObject furnitureBtn = Instantiate((_myData as Design_LandscapeModel).FurnitureBtn, dlv.GroundLineScroll.Find("BtnScroll/Viewport/Content"));
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());
            furnitureBtn.name = doors[i].name;
            furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GroudLine/Icon/" + doors[i].name);
            // A click clears every highlight except the "remove" entry's, highlights this button,
            // turns the ground line on and applies the material named after the button.
            furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform b in dlv.GroundLineScroll.Find("BtnScroll/Viewport/Content"))
                {
                    if (b.name == "remove")
                    {

                    }
                    else
                    {
                        b.transform.Find("highlight").gameObject.SetActive(false);
                    }
                }

                if (furnitureBtn.name != "remove")
                {
                    furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                }

                _dc.ToggleGroundLine(true);
                _dc.UpdateGroudLineMaterial(furnitureBtn.name);
            });
            if (firstCatBtn == null)
            {
                firstCatBtn = furnitureBtn;
            }
        }
    }

    /// <summary>
    /// Toggles the Highlight overlay of the window scroll; SetDoorScrollHighlight below does the
    /// same for the door scroll.
    /// </summary>
    public void SetWindowScrollHighlight(bool state)
    {
        dlv.WindowScroll.Find("BtnScroll/Highlight").gameObject.SetActive(state);
    }
    public void SetDoorScrollHighlight(bool state)
    {
        dlv.DoorScroll.Find("BtnScroll/Highlight").gameObject.SetActive(state);
    }

    /// <summary>
    /// Updates the three-stage progress bar. Style highlights the first stage with nothing
    /// finished. Camera highlights the third stage and marks the first two finished. Any other
    /// step, such as Bedroom, highlights the middle stage and marks Style finished. The ConnectLeft
    /// highlights light the connectors up to the current stage.
    /// </summary>
    public void UpdateFlowPanel()
    {
        if (_dc.DesignStep == DesignController.DesignStepEnum.Camera)
        {
            dlv.StyleBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlv.DesignBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlv.CameraBtn.transform.Find("highlight").gameObject.SetActive(true);

            dlv.StyleBtn.transform.Find("finish").gameObject.SetActive(true);
            dlv.DesignBtn.transform.Find("finish").gameObject.SetActive(true);
            dlv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);

            dlv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
            dlv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
        }
        else if (_dc.DesignStep == DesignController.DesignStepEnum.Style)
        {
            dlv.StyleBtn.transform.Find("highlight").gameObject.SetActive(true);
            dlv.DesignBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlv.CameraBtn.transform.Find("highlight").gameObject.SetActive(false);

            dlv.StyleBtn.transform.Find("finish").gameObject.SetActive(false);
            dlv.DesignBtn.transform.Find("finish").gameObject.SetActive(false);
            dlv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);

            dlv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
            dlv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
        }
        else
        {
            dlv.StyleBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlv.DesignBtn.transform.Find("highlight").gameObject.SetActive(true);
            dlv.CameraBtn.transform.Find("highlight").gameObject.SetActive(false);

            dlv.StyleBtn.transform.Find("finish").gameObject.SetActive(true);
            dlv.DesignBtn.transform.Find("finish").gameObject.SetActive(false);
            dlv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);

            dlv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
            dlv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
        }
    }




    /// <summary>
    /// Only starts the 1.5 s camera-button cooldown.
    /// </summary>
    public void ChangeCamView()
    {
        StartCoroutine(CamBtnCoolDown());
    }

    /// <summary>
    /// Switches the active design tool. It first closes every popup sub-panel and highlight, then
    /// turns on the highlight or panel for element. Tool buttons are tinted through
    /// TranslucentImage colours: black for the active tool and grayColor for the rest. An unknown
    /// element runs only the closing part.
    /// </summary>
    public void SwitchDesignElement(string element, bool dontclosepopup = false)
    {
        Color grayColor = new Color(219, 219, 219);

        #region Close all popmenu & highlight

        //Floor
        dlv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(false);
        //Wall
        dlv.PopupMenu_Wall_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(false);
        //furniture
        dlv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(false);
        //Wall furniture
        dlv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);

        //Ceiling
        dlv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(false);
        #endregion

        switch (element)
        {
            case "material":
                dlv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Wall_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(true);

                dlv.DesingElementPanel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                dlv.MatBtn.GetComponent<TranslucentImage>().color = Color.black;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;
                break;
            case "toilet":
                dlv.DesingElementPanel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = Color.black;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;
                break;
            case "furniture":
                dlv.DesingElementPanel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                // In a bathroom, "furniture" marks the toilet button as active instead of the
                // furniture button.
                if (_dc.CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom)
                {
                    dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.ToiletBtn.GetComponent<TranslucentImage>().color = Color.black;
                    dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;
                }
                else
                {
                    dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = Color.black;
                    dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                    dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;
                }
                break;
            // Opens the furniture category lists in all three structure popups and clears the item
            // highlights in the floor and wall lists.
            case "furniture_pop":
                dlv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(true);
                dlv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(true);
                dlv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(true);
                foreach (Transform t in dlv.PopupMenu_Floor_Full.Find("FunitureBG"))
                {
                    t.Find("highlight").gameObject.SetActive(false);
                }
                foreach (Transform t in dlv.PopupMenu_Wall_Full.Find("FunitureBG"))
                {
                    t.Find("highlight").gameObject.SetActive(false);
                }
                break;
            case "structure":
                dlv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(true);
                dlv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(true);
                break;
            case "copyFuniture":
                dlv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
                dlv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(true);
                dlv.PopupMenu_Furniture_Full.Find("CopyBG").gameObject.SetActive(true);
                break;
            case "window":
                dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = Color.black;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;

                dlv.ClickWindowHint.gameObject.SetActive(true);
                break;
            // Window and curtain sub-tabs: the selected tab's text takes the selected-green colour
            // from AppConfig, the other tab's text turns white, and the matching scroll is shown.
            case "window_cat":
                dlv.WindowScroll.Find("CatScroll/Viewport/Content/PreCatBtn").GetComponentInChildren<Text>().color = AppConfig.HomeyCatSelectedGreen;
                dlv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponentInChildren<Text>().color = Color.white;
                dlv.WindowScroll.Find("BtnScroll").gameObject.SetActive(true);
                dlv.WindowScroll.Find("CurtainScroll").gameObject.SetActive(false);
                dlv.ClickWindowHint.gameObject.SetActive(true);

                dlv.CurtainPanel.gameObject.SetActive(false);
                break;
            case "curtain":
                dlv.WindowScroll.Find("CatScroll/Viewport/Content/PreCatBtn").GetComponentInChildren<Text>().color = Color.white;
                dlv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponentInChildren<Text>().color = AppConfig.HomeyCatSelectedGreen;
                dlv.WindowScroll.Find("BtnScroll").gameObject.SetActive(false);
                dlv.WindowScroll.Find("CurtainScroll").gameObject.SetActive(true);
                break;
            case "door":
                dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = Color.black;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;

                dlv.ClickDoorHint.gameObject.SetActive(true);
                break;
            case "falseceiling":
                dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = Color.black;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = grayColor;
                break;
            case "groudline":
                dlv.MatBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FurnitureBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.ToiletBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.WindowBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.DoorBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = grayColor;
                dlv.GroundLineBtn.GetComponent<TranslucentImage>().color = Color.black;
                break;
        }
    }

    /// <summary>
    /// Opens the curtain panel only when the selected window has a Curtain child; otherwise nothing
    /// changes.
    /// </summary>
    public void ActiveCurtainPanel()
    {
        if (Window.SelectedWindow != null && Window.SelectedWindow.GetComponentInChildren<Curtain>())
        {
            Curtain cur = Window.SelectedWindow.GetComponentInChildren<Curtain>();

            dlv.CurtainPanel.gameObject.SetActive(true);

            dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);

            //height
            Slider heightSlider = dlv.CurtainPanel.Find("HeightSlider/Slider").GetComponent<Slider>();
            // Listeners are removed before the value is set, so the initial assignment does not
            // fire handlers left over from the previous window.
            heightSlider.onValueChanged.RemoveAllListeners();
            heightSlider.value = cur.transform.localScale.y;
            // Labels show the size times 1000 with format F0, which rounds, so a height of 1.2347
            // reads "1235mm".
            dlv.CurtainPanel.Find("HeightSlider/value").GetComponent<Text>().text = (cur.Height * 1000).ToString("F0") + "mm";
            // Each change is copied to the same slider in _dc.dv's curtain panel, and the height
            // label is refreshed from cur.Height.
            heightSlider.onValueChanged.AddListener((a) =>
            {
                _dc.dv.CurtainPanel.Find("HeightSlider/Slider").GetComponent<Slider>().value = heightSlider.value;
                dlv.CurtainPanel.Find("HeightSlider/value").GetComponent<Text>().text = (cur.Height * 1000).ToString("F0") + "mm";
            });

            //Width
            Slider widthSlider = dlv.CurtainPanel.Find("WidthSlider/Slider").GetComponent<Slider>();
            widthSlider.onValueChanged.RemoveAllListeners();

            widthSlider.value = cur.transform.localScale.y;
            dlv.CurtainPanel.Find("WidthSlider/value").GetComponent<Text>().text = (cur.Width * 1000).ToString("F0") + "mm";

            widthSlider.onValueChanged.AddListener((a) =>
            {
                _dc.dv.CurtainPanel.Find("WidthSlider/Slider").GetComponent<Slider>().value = widthSlider.value;
                dlv.CurtainPanel.Find("WidthSlider/value").GetComponent<Text>().text = (cur.Width * 1000).ToString("F0") + "mm";
            });

            // The curtain controls and the furniture controls are not shown together.
            dlv.FurnitureControlPanel.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Resets every popup: it clears the highlight and sub-panel children, then hides the full and
    /// compact popups for floor, wall, ceiling, furniture and window, the furniture scroll
    /// highlight and the curtain panel. Several methods here call it first so that only one popup
    /// shows at a time.
    /// </summary>
    public void CloseFurniturePopup()
    {
        //Floor
        dlv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(false);
        //Wall
        dlv.PopupMenu_Wall_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(false);
        //Furniture
        dlv.PopupMenu_Furniture_Full.Find("CopyBG").gameObject.SetActive(false);
        dlv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
        dlv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(false);
        //Wall furniture
        dlv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        //Ceiling
        dlv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(false);

        dlv.PopupMenu_Floor_Full.gameObject.SetActive(false);
        dlv.PopupMenu_Wall_Full.gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling_Full.gameObject.SetActive(false);
        dlv.PopupMenu_Furniture_Full.gameObject.SetActive(false);

        dlv.PopupMenu_Floor.gameObject.SetActive(false);
        dlv.PopupMenu_Furniture.gameObject.SetActive(false);
        dlv.PopupMenu_Ceiling.gameObject.SetActive(false);
        dlv.PopupMenu_Window.gameObject.SetActive(false);
        dlv.PopupMenu_Wall.gameObject.SetActive(false);

        dlv.FurnitureScrollHighlight.gameObject.SetActive(false);

        dlv.CurtainPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates the camera buttons for the dollhouse view. It hides the minimap and its open button,
    /// sets the aerial button's highlight from state, and highlights either the current-room or the
    /// all-rooms button according to FocusCurrentRoom.
    /// </summary>
    public void ChangeCamDollHouse(bool state, bool isChangeState, bool FocusCurrentRoom)
    {
        dlv.MinimapView.gameObject.SetActive(false);
        dlv.OpenMinimapBtn.gameObject.SetActive(false);

        dlv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(state);
        dlv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(false);
        dlv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(false);
        if (FocusCurrentRoom)
        {
            dlv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlv.Doll_CurrentRoomBtn.transform.Find("highlight").gameObject.SetActive(true);
        }
        else
        {
            dlv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(true);
            dlv.Doll_CurrentRoomBtn.transform.Find("highlight").gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Sets up the UI for the 3D room view: it closes popups and dollhouse settings, hides the
    /// snap-wall panels and highlights the 3D camera button. It also passes isLockMoving to the
    /// Camera3DController on the first Camera under _dc.CameraArray, inactive cameras included.
    /// </summary>
    public void CameraToRoomCenter(bool isLockMoving = true, bool posRecord = false, bool toTargetPoint = false)
    {
        CloseFurniturePopup();

        Camera cam = _dc.CameraArray.GetComponentInChildren<Camera>(true);
        dlv.DollHouseSettingPanel.gameObject.SetActive(false);
        if (dlv.FurnitureControlPanel.gameObject.activeSelf && dlv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.activeSelf)
        {
            dlv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.SetActive(false);
        }

        //just trigger ui and unlock touch
        cam.gameObject.GetComponent<Camera3DController>().isLockMove = isLockMoving;

        if (_dc.RoomStep == DesignController.RoomStepEnum.Pattern)
        {
            dlv.SnapWallPanel.gameObject.SetActive(false);
        }
        dlv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(false);
        dlv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(true);

        dlv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(false);
        dlv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(false);
    }

    /// <summary>
    /// Counterpart for the 2D top view: snap-wall controls come back, in the furniture panel only
    /// for furniture that is not a wall object and the main snap panel only in the Pattern step,
    /// and the 2D camera button is highlighted.
    /// </summary>
    public void CameraTo3DTopViewGroupedRoom(List<Room> Group, bool kepOrth = true)
    {
        CloseFurniturePopup();

        dlv.DollHouseSettingPanel.gameObject.SetActive(false);
        if (dlv.FurnitureControlPanel.gameObject.activeSelf && Furniture.SelectedFurniture != null)
        {
            dlv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        }
        if (_dc.RoomStep == DesignController.RoomStepEnum.Pattern)
        {
            dlv.SnapWallPanel.gameObject.SetActive(true);
        }

        dlv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(true);
        dlv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(false);

        dlv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(false);
        dlv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables both camera buttons for 1.5 s; WaitForSeconds uses scaled time, so a time scale of
    /// 0 keeps them disabled.
    /// </summary>
    public IEnumerator CamBtnCoolDown()
    {
        dlv.CamBtn.interactable = false;
        dlv.CamCloseBtn.interactable = false;
        yield return new WaitForSeconds(1.5f);
        dlv.CamBtn.interactable = true;
        dlv.CamCloseBtn.interactable = true;
    }


    /// <summary>
    /// Shows exactly one apply-way panel: the floor panel for a Floor, the ceiling panel for a
    /// Ceiling, and the general panel for anything else, walls and a null selection included.
    /// </summary>
    public void TriggerMatApplyWayPan()
    {
        if (_dc.SelectedFlatStructure is Floor)
        {
            dlv.ApplyWayPanel.gameObject.SetActive(false);
            dlv.ApplyFloorWayPanel.gameObject.SetActive(true);
            dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        }
        else if (_dc.SelectedFlatStructure is Ceiling)
        {
            dlv.ApplyWayPanel.gameObject.SetActive(false);
            dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
            dlv.ApplyCeilingWayPanel.gameObject.SetActive(true);
        }
        else
        {
            dlv.ApplyWayPanel.gameObject.SetActive(true);
            dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
            dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the highlights on the active pattern buttons and shows the pattern panel.
    /// </summary>
    public void SetMaterialPattern()
    {
        foreach (Button b in dlv.PatternWayBtnContent.GetComponentsInChildren<Button>())
        {
            b.transform.Find("highlight").gameObject.SetActive(false);
        }
        dlv.PatternWayBtnPanel.gameObject.SetActive(true);

    }
    /// <summary>
    /// Highlights the pattern button whose sibling index equals buttonIndex. Sibling indices count
    /// within each button's own parent, so the buttons must be direct children of
    /// PatternWayBtnContent for the index to line up. The method then resets the apply-way panels.
    /// </summary>
    public void SetMaterialPattern(int index, int buttonIndex)
    {
        foreach (Button b in dlv.PatternWayBtnContent.GetComponentsInChildren<Button>())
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
        CheckActiveMatApplyWayPan();
    }

    /// <summary>
    /// Hides all three apply-way panels and puts each back in its neutral state, with every option
    /// button visible and every highlight twin hidden; TriggerMatApplyWayPan shows one of them
    /// again.
    /// </summary>
    public void CheckActiveMatApplyWayPan()
    {
        dlv.ApplyWayPanel.gameObject.SetActive(false);
        dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
        dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);

        dlv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dlv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
        dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

        dlv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dlv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
        dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

        dlv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
        dlv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

        dlv.ApplyCeilingWayPanel.Find("ThisBtn").gameObject.SetActive(true);
        dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
        dlv.ApplyCeilingWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
        dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);
    }

    /// <summary>
    /// Each option exists as a button plus a "...Highlight" twin, and choosing a way hides the
    /// button and shows its twin. This maps to ThisBtn, All to ApplyToThisRoomBtn and Group to
    /// ApplyToOtherRoomBtn. The floor and ceiling panels have no this-room option, so All changes
    /// only the general panel. None resets all three panels.
    /// </summary>
    public void SwitchApplyWay(DesignController.ApplyWayEnum way)
    {
        switch (way)
        {
            case DesignController.ApplyWayEnum.None:
                dlv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dlv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);


                dlv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
                dlv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                dlv.ApplyCeilingWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
                dlv.ApplyCeilingWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);
                break;
            case DesignController.ApplyWayEnum.This:
                dlv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dlv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);


                dlv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(false);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
                dlv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(true);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                dlv.ApplyCeilingWayPanel.Find("ThisBtn").gameObject.SetActive(false);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);
                dlv.ApplyCeilingWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(true);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);
                break;
            case DesignController.ApplyWayEnum.All:
                dlv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dlv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);


                break;
            case DesignController.ApplyWayEnum.Group:
                dlv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(false);

                dlv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(true);


                dlv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(false);
                dlv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(true);

                dlv.ApplyCeilingWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(false);
                dlv.ApplyCeilingWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dlv.ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(true);
                break;
        }
    }




    /// <summary>
    /// Opens the full furniture popup at the touch position after closing every other popup, with
    /// the replace highlight and the scroll highlight off.
    /// </summary>
    public void ActiveFurniturePopup(TouchObject touchObject)
    {
        CloseFurniturePopup();
        dlv.PopupMenu_Furniture_Full.gameObject.SetActive(true);
        dlv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(false);
        dlv.FurnitureScrollHighlight.gameObject.SetActive(false);
        dlv.PopupMenu_Furniture_Full.position = touchObject.Touch.position;
    }

    public void SetCurtainMountPoint(int LCR)
    {
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
            return;
        }
        dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
    }


    public void ActiveCurtain()
    {
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
            return;
        }
        dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
    }

    public void RemoveCurtain()
    {
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
            return;
        }
        dlv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
        dlv.CurtainPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets panel visibility for the current step in three passes: hide the shared elements, show
    /// what _dc.DesignStep needs, then show the sub-scroll for _dc.RoomStep. Pass dontclosepopup to
    /// keep open popups as they are.
    /// </summary>
    public void UpdateUIPattern(bool keepFlatStructureUI = false, bool dontclosepopup = false)
    {
        dlv.MaterialSet.gameObject.SetActive(false);
        dlv.CameraSet.gameObject.SetActive(false);
        dlv.RenderHintMeg.gameObject.SetActive(false);
        dlv.SnapWallPanel.gameObject.SetActive(false);
        dlv.SetCameraHintMeg.gameObject.SetActive(false);
        dlv.UseCoinPan.gameObject.SetActive(false);
        dlv.MaterialInfoBtn.gameObject.SetActive(false);
        if (!dontclosepopup)
        {
            CloseFurniturePopup();
        }
        dlv.ToiletBtn.gameObject.SetActive(false);
        dlv.FurnitureBtn.gameObject.SetActive(false);
        dlv.FalseCeilingBtn.gameObject.SetActive(false);
        dlv.StyleBottom.gameObject.SetActive(false);
        dlv.WindowScroll.gameObject.SetActive(false);
        dlv.DoorScroll.gameObject.SetActive(false);
        dlv.FalseCeilingScroll.gameObject.SetActive(false);
        dlv.CamBtnPanel.gameObject.SetActive(true);
        dlv.ClickDoorHint.gameObject.SetActive(false);
        dlv.ClickWindowHint.gameObject.SetActive(false);
        dlv.FurnitureScrollHighlight.gameObject.SetActive(false);

        dlv.CurrentRoomText.gameObject.SetActive(true);
        dlv.GroundLineBtn.gameObject.SetActive(true);

        dlv.CurtainPanel.gameObject.SetActive(false);

        dlv.SearchBtn.gameObject.SetActive(false);
        //switch
        switch (_dc.DesignStep)
        {
            // Room steps show the material set, furniture button, room list and the window and
            // door scrolls. The false-ceiling button appears only for living, office and meeting
            // rooms, and kitchens hide the ground-line button.
            case DesignController.DesignStepEnum.LivingRoom:
            case DesignController.DesignStepEnum.Officeroom:
            case DesignController.DesignStepEnum.Meetingroom:
            case DesignController.DesignStepEnum.Bedroom:
            case DesignController.DesignStepEnum.Kitchen:
            case DesignController.DesignStepEnum.Serverroom:
            case DesignController.DesignStepEnum.Publictoilet:
                {
                    dlv.MaterialSet.gameObject.SetActive(true);
                    dlv.FurnitureBtn.gameObject.SetActive(true);
                    dlv.RoomBtnListContent.gameObject.SetActive(true);
                    dlv.WindowScroll.gameObject.SetActive(true);
                    dlv.DoorScroll.gameObject.SetActive(true);
                    if (_dc.DesignStep == DesignController.DesignStepEnum.LivingRoom
                        || _dc.DesignStep == DesignController.DesignStepEnum.Officeroom
                        || _dc.DesignStep == DesignController.DesignStepEnum.Meetingroom)
                    {
                        dlv.FalseCeilingBtn.gameObject.SetActive(true);
                    }
                    if (_dc.DesignStep == DesignController.DesignStepEnum.Kitchen)
                    {
                        dlv.GroundLineBtn.gameObject.SetActive(false);
                    }
                    break;
                }
            // Bathrooms use the toilet button in place of the furniture button, and show the
            // false-ceiling button but not the ground-line button.
            case DesignController.DesignStepEnum.Bathroom:
                {
                    dlv.MaterialSet.gameObject.SetActive(true);
                    dlv.ToiletBtn.gameObject.SetActive(true);
                    dlv.RoomBtnListContent.gameObject.SetActive(true);
                    dlv.WindowScroll.gameObject.SetActive(true);
                    dlv.DoorScroll.gameObject.SetActive(true);
                    dlv.FalseCeilingBtn.gameObject.SetActive(true);
                    dlv.GroundLineBtn.gameObject.SetActive(false);
                    break;
                }
            case DesignController.DesignStepEnum.Camera:
                // Entering the camera step resets RoomStep to Floor, so the sub-UI pass below
                // takes its Floor case.
                _dc.RoomStep = DesignController.RoomStepEnum.Floor;
                dlv.CameraSet.gameObject.SetActive(true);
                dlv.CameraBottomSelector.gameObject.SetActive(true);
                dlv.ProjectSettingPanel.gameObject.SetActive(false);
                dlv.CameraNextBtn.gameObject.SetActive(true);
                dlv.FinishBtn.gameObject.SetActive(false);
                dlv.RoomBtnListContent.gameObject.SetActive(false);
                dlv.CamBtnPanel.gameObject.SetActive(false);
                break;
            // Render returns early after showing the finish button and the render hint, which
            // skips the sub-UI pass and the room name update.
            case DesignController.DesignStepEnum.Render:
                dlv.CameraSet.gameObject.SetActive(true);
                dlv.CameraBottomSelector.gameObject.SetActive(false);
                dlv.ProjectSettingPanel.gameObject.SetActive(false);
                dlv.CameraNextBtn.gameObject.SetActive(false);
                dlv.FinishBtn.gameObject.SetActive(true);
                dlv.RenderHintMeg.gameObject.SetActive(true);
                dlv.CamBtnPanel.gameObject.SetActive(false);
                dlv.ProgressTitle.text = "渲染場景";
                return;

            case DesignController.DesignStepEnum.Style:
                {
                    dlv.MaterialSet.gameObject.SetActive(true);
                    dlv.RoomBtnListContent.gameObject.SetActive(false);
                    dlv.CurrentRoomText.gameObject.SetActive(false);
                    dlv.StyleBottom.gameObject.SetActive(true);
                    break;
                }
        }

        //sub-UI
        dlv.MaterialCatScroll.gameObject.SetActive(false);
        // Every sub-scroll is hidden here, including the WindowScroll and DoorScroll turned on
        // above, so only the RoomStep switch decides which scroll stays visible.
        dlv.MaterialBtnScroll.gameObject.SetActive(false);
        dlv.BathroomPatternScroll.gameObject.SetActive(false);
        dlv.FurnitureScroll.gameObject.SetActive(false);
        dlv.WindowScroll.gameObject.SetActive(false);
        dlv.DoorScroll.gameObject.SetActive(false);
        dlv.GroundLineScroll.gameObject.SetActive(false);
        dlv.KitchenPatternScroll.gameObject.SetActive(false);
        dlv.PatternWayBtnPanel.gameObject.SetActive(false);

        switch (_dc.RoomStep)
        {
            case DesignController.RoomStepEnum.Pattern:
                dlv.ApplyWayPanel.gameObject.SetActive(false);
                dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
                dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);
                break;
            case DesignController.RoomStepEnum.Floor:
                dlv.MaterialCatScroll.gameObject.SetActive(true);
                dlv.MaterialBtnScroll.gameObject.SetActive(true);
                dlv.SnapWallPanel.gameObject.SetActive(false);
                break;
            case DesignController.RoomStepEnum.Wall:
                dlv.MaterialCatScroll.gameObject.SetActive(true);
                dlv.MaterialBtnScroll.gameObject.SetActive(true);
                dlv.SnapWallPanel.gameObject.SetActive(false);
                break;
            case DesignController.RoomStepEnum.Furniture:
                dlv.FurnitureScroll.gameObject.SetActive(true);
                dlv.SnapWallPanel.Find("FailMeg").gameObject.SetActive(false);
                dlv.SnapWallPanel.gameObject.SetActive(false);
                break;
            case DesignController.RoomStepEnum.Window:
                dlv.WindowScroll.gameObject.SetActive(true);
                dlv.ClickWindowHint.gameObject.SetActive(true);
                break;
            case DesignController.RoomStepEnum.Door:
                dlv.DoorScroll.gameObject.SetActive(true);
                dlv.ClickDoorHint.gameObject.SetActive(true);
                break;
            case DesignController.RoomStepEnum.FalseCeiling:
                dlv.FalseCeilingScroll.gameObject.SetActive(true);
                break;
            // The ground-line step also builds its list, which UpdateGroudLineCat does only once.
            case DesignController.RoomStepEnum.GroudLine:
                dlv.GroundLineScroll.gameObject.SetActive(true);
                UpdateGroudLineCat();
                break;
        }
        // Requires _dc.CurrentRoom and shows its TypeName.
        dlv.CurrentRoomText.text = _dc.CurrentRoom.TypeName;
    }

    /// <summary>
    /// Saves in two stages. If the project settings panel is hidden, a call switches to the camera
    /// set and shows that panel. A later call checks that project name, client name and contact are
    /// all non-empty; if so, a logged-out user is sent to login with DesigningLogin set, and a
    /// logged-in user saves the design and renders in the callback. Otherwise a warning appears
    /// next to each empty field.
    /// </summary>
    public void SaveSetting()
    {
        dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PNWarning").gameObject.SetActive(false);
        dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/CNWarning").gameObject.SetActive(false);
        dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PHWarning").gameObject.SetActive(false);
        if (dlv.ProjectSettingPanel.gameObject.activeSelf)
        {
            if (dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text != ""
            && dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text != ""
            && dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text != ""
            )
            {

                if (!GetComponent<MainController>().IsLogined)
                {
                    GetComponent<MainController>().DesigningLogin = true;
                    GetComponent<MainController>().GoLoginPage();
                }
                else
                {
                    // Render runs only after SaveDesign invokes the callback.
                    System.Action callback = new System.Action(() =>
                    {
                        _dc.Render();
                    });
                    StartCoroutine(_dc.SaveDesign(callback));
                }
            }
            else
            {
                if (dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text == "")
                {
                    dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PNWarning").gameObject.SetActive(true);
                }
                if (dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text == "")
                {
                    dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/CNWarning").gameObject.SetActive(true);
                }
                if (dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text == "")
                {
                    dlv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PHWarning").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            dlv.MaterialSet.gameObject.SetActive(false);
            dlv.CameraSet.gameObject.SetActive(true);

            dlv.SetCameraHintMeg.gameObject.SetActive(false);
            dlv.RenderHintMeg.gameObject.SetActive(false);
            dlv.CameraBottomSelector.gameObject.SetActive(false);
            dlv.ProjectSettingPanel.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Slides the material bottom selector horizontally to a pivot's x over one second, keeping its
    /// y and z. A value of 2 uses BottomPivot_normal_under, 0 leaves the selector still, and 1, 3
    /// and every other value use BottomPivot_land_under.
    /// </summary>
    public void SetMaterialBottom(int heightSet = 1)
    {
        Debug.LogError("SetMaterialBottom, heightSet " + heightSet.ToString());
        switch (heightSet)
        {
            case 1:
                iTween.MoveTo(dlv.MaterialBottomSelector.gameObject, iTween.Hash(
                "position", new Vector3(dlv.BottomPivot_land_under.position.x,
                                        dlv.MaterialBottomSelector.transform.position.y,
                                        dlv.MaterialBottomSelector.transform.position.z),
                "time", 1.0f));
                break;
            case 2:
                iTween.MoveTo(dlv.MaterialBottomSelector.gameObject, iTween.Hash(
                "position", new Vector3(dlv.BottomPivot_normal_under.position.x,
                                        dlv.MaterialBottomSelector.transform.position.y,
                                        dlv.MaterialBottomSelector.transform.position.z),
                "time", 1.0f));
                break;
            case 3:
                iTween.MoveTo(dlv.MaterialBottomSelector.gameObject, iTween.Hash(
                "position", new Vector3(dlv.BottomPivot_land_under.position.x,
                                        dlv.MaterialBottomSelector.transform.position.y,
                                        dlv.MaterialBottomSelector.transform.position.z),
                "time", 1.0f));
                break;
            case 0:
                break;
            default:
                iTween.MoveTo(dlv.MaterialBottomSelector.gameObject, iTween.Hash(
                "position", new Vector3(dlv.BottomPivot_land_under.position.x,
                                        dlv.MaterialBottomSelector.transform.position.y,
                                        dlv.MaterialBottomSelector.transform.position.z),
                "time", 1.0f));
                break;
        }
    }
}
