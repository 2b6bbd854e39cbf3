/*
 * Handles touches in the 3D interior view. The hit object decides which popup opens: curtain or
 * window, door, wall, floor or ceiling. Each popup opens in both the dv view and the dlc.dlv view,
 * and the hit wall, floor or ceiling becomes SelectedFlatStructure and is highlighted. When the
 * hit structure belongs to another room, ToStep switches to that room before popup titles are
 * built, so the titles read CurrentRoom after the switch. The other methods toggle measurement
 * overlays, switch the material apply mode with its button highlights, and paint the selected
 * material over every wall or floor of CurrentRoom.
 */
#define ENABLE_LOGS
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using Assets.Scripts.CameraControl;
using TMPro;
using UnityEngine.Networking;
using static UnityEngine.UI.GridLayoutGroup;
using static UnityEngine.UI.Dropdown;
using static Room;
using UnityEngine.EventSystems;
using static Door;
using ScreenOrientation = UnityEngine.ScreenOrientation;
using static Ceiling;
using Unity.Services.Analytics;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using static Design_LandscapeController;

public partial class DesignController : Controller
{
    /// <summary>
    /// 點擊室內3D區域
    /// </summary>
    /// <param name="touchObject"></param>
    public void Cam3Dtouch(TouchObject touchObject, bool select = true)
    {
        // A raycast that hit nothing leaves every panel and popup untouched.
        if (touchObject.RaycastHit.transform == null) return;

        // Every real touch first closes furniture panels and popups, whether or not a new
        // selection follows.
        SetFurnitureControlPanel(false);
        CloseFurniturePopup();

        // Clears the highlight on selectedFlatStructure before any new selection; this runs even
        // when select is false.
        selectedFlatStructure.SetHightlight(false);
        // Hides the apply-way, pattern and colour panels so a new touch starts with no material
        // options open.
        dv.ApplyFloorWayPanel.gameObject.SetActive(false);
        dv.ApplyWayPanel.gameObject.SetActive(false);
        dv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        dv.PatternWayBtnPanel.gameObject.SetActive(false);
        dv.ColorBtnConent.gameObject.SetActive(false);

        // Mirrors the panel hiding into the dlc.dlv view.
        dlc.dlv.ApplyFloorWayPanel.gameObject.SetActive(false);
        dlc.dlv.ApplyWayPanel.gameObject.SetActive(false);
        dlc.dlv.ApplyCeilingWayPanel.gameObject.SetActive(false);
        dv.PatternWayBtnPanel.gameObject.SetActive(false);
        dv.ColorBtnConent.gameObject.SetActive(false);

        // Only the Floor and Furniture steps reset the material bottom area here; other steps keep
        // their current state.
        if (RoomStep == RoomStepEnum.Floor || RoomStep == RoomStepEnum.Furniture)
        {
            SetMaterialBottom(3);
        }

        // With select false, the touch only closes panels; no popup opens and no structure is
        // selected.
        if (!select) return;

        FlatStructure selectFlatStructure = null;
        // Resets all three touch points to the origin, so only the branch matched below records a
        // real hit point.
        FloorTouchPoint = new Vector3(0, 0, 0);
        WallTouchPoint = new Vector3(0, 0, 0);
        CeilingTouchPoint = new Vector3(0, 0, 0);
        // This curtain check does not depend on the layer checks below, so a curtain hit can also
        // enter the wall, floor or ceiling branch if its layer matches. OnTouchDown goes to the
        // Window found on the curtain or one of its parents.
        if (touchObject.RaycastHit.transform.GetComponent<Curtain>())
        {
            touchObject.RaycastHit.transform.GetComponentInParent<Window>().OnTouchDown(touchObject);
            SwitchDesignElement("curtain", false);

            dv.PopupMenu_Window.gameObject.SetActive(true);
            // The dv popup follows the finger, while the dlc.dlv copy is then moved to the scene
            // object named MenuPoint.
            dv.PopupMenu_Window.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Window.gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Window.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Window.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
            // CloseBtn is placed where BG was just moved, so both sit on MenuPoint.
            dlc.dlv.PopupMenu_Window.Find("CloseBtn").position = dlc.dlv.PopupMenu_Window.Find("BG").position;
        }

        // A door component on the hit object itself is checked first; only if it is missing is one
        // searched for in the parents.
        if (touchObject.RaycastHit.transform.GetComponent<Door>() || touchObject.RaycastHit.transform.GetComponentInParent<Door>())
        {
            SwitchDesignElement("door", false);

            if (touchObject.RaycastHit.transform.GetComponent<Door>())
                touchObject.RaycastHit.transform.GetComponent<Door>().OnTouchDown(touchObject);
            else if (touchObject.RaycastHit.transform.GetComponentInParent<Door>())
                touchObject.RaycastHit.transform.GetComponentInParent<Door>().OnTouchDown(touchObject);
        }

        //牆壁雙擊的Popup控制
        if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Wall")
        {
            // sfs records whether a wall was matched; it decides the early return below.
            var sfs = false;
            WallTouchPoint = touchObject.RaycastHit.point;

            // The wall popup opens before the search, so it stays open even if no wall matches and
            // the method returns.
            dv.PopupMenu_Wall_Full.gameObject.SetActive(true);
            dv.PopupMenu_Wall_Full.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Wall_Full.gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Wall_Full.position = touchObject.Touch.position;

            // The current room is searched first. A wall matches only if it owns the hit
            // GameObject and its CheckRayIsInIndex accepts the hit, so one mesh can serve several
            // wall entries.
            foreach (var wall in CurrentRoom.GetWallList())
            {
                if (wall.ByObject == touchObject.RaycastHit.transform.gameObject && wall.CheckRayIsInIndex(touchObject.RaycastHit))
                {
                    sfs = true;
                    selectFlatStructure = wall;

                    break;
                }
            }

            if (!sfs)
            {
                // Falls back to every room of the flat, including the current one again. In the
                // Office version, view-only rooms are skipped so their walls cannot be selected.
                foreach (var rm in CurrentFlat.GetRooms())
                {
                    if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office && rm.ViewOnly)
                        continue;

                    foreach (var wall in rm.GetWallList())
                    {
                        if (wall.ByObject == touchObject.RaycastHit.transform.gameObject && wall.CheckRayIsInIndex(touchObject.RaycastHit))
                        {
                            sfs = true;
                            selectFlatStructure = wall;

                            //跨房選牆
                            int index = 0;
                            // The room index comes from the first run of digits in RoomName, for
                            // example "Bedroom2" gives 2, so ToStep receives index 1. A name with
                            // no digits fails TryParse, index stays 0, and ToStep receives -1.
                            int.TryParse(Regex.Match(rm.RoomName, @"\d+").Value, out index);
                            ToStep((int)rm.RoomType, index - 1, false);

                            // This break leaves only the wall loop; the room loop goes on to later
                            // rooms.
                            break;
                        }
                    }
                }
            }


            // No matching wall means no selection, so highlight and material updates are skipped.
            if (!sfs)
            {
                return;
            }

            // Title is the room type name, a letter from RoomIndex and the localized row 107 label
            // for the current language. It is built after ToStep, so it names the room just
            // switched to.
            dv.PopupMenu_Wall_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[107][(int)VersionSelect.Instance.GetLangIndex()] + ")";
            dlc.dlv.PopupMenu_Wall_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[107][(int)VersionSelect.Instance.GetLangIndex()] + ")";

            // In the dlc.dlv view, all four popup parts are anchored to MenuPoint instead of the
            // touch position.
            dlc.dlv.PopupMenu_Wall_Full.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
            dlc.dlv.PopupMenu_Wall_Full.Find("CloseBtn").position = GameObject.Find("MenuPoint").transform.position;
            dlc.dlv.PopupMenu_Wall_Full.Find("StruBG").position = GameObject.Find("MenuPoint").transform.position;
            dlc.dlv.PopupMenu_Wall_Full.Find("FunitureBG").position = GameObject.Find("MenuPoint").transform.position;

            dv.PopupMenu_Wall_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[107][(int)VersionSelect.Instance.GetLangIndex()] + ")";
            dlc.dlv.PopupMenu_Wall_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[107][(int)VersionSelect.Instance.GetLangIndex()] + ")";
        }
        else
        {
            //雙擊地板才針對整體進行作用
            if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Floor")
            {
                // This loop has no break, so if several floors share the hit object, the last one
                // wins.
                var sfs = false;
                foreach (var fr in CurrentRoom.GetFloorList())
                {
                    if (fr.ByObject == touchObject.RaycastHit.transform.gameObject)
                    {
                        sfs = true;
                        selectFlatStructure = fr;
                    }
                }

                if (!sfs)
                {
                    foreach (var rm in CurrentFlat.GetRooms())
                    {
                        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office && rm.ViewOnly) continue;

                        // Only the first floor of each room is compared, so each room is expected
                        // to have at least one floor.
                        if (rm.GetFloorList()[0].ByObject == touchObject.RaycastHit.transform.gameObject)
                        {
                            sfs = true;

                            int index = 0;
                            int.TryParse(Regex.Match(rm.RoomName, @"\d+").Value, out index);
                            // Same digit-based room index as for walls: "Kitchen3" leads to
                            // ToStep(type, 2, false).
                            ToStep((int)rm.RoomType, index - 1, false);

                            selectFlatStructure = rm.GetFloorList()[0];
                            break;
                        }
                    }
                }

                if (!sfs)
                {
                    return;
                }

                // Only floor touches store the last touch and hit, together with the floor touch
                // point.
                lastTouchObj = touchObject;
                lastTouchHit = touchObject.RaycastHit;
                FloorTouchPoint = touchObject.RaycastHit.point;

                // Unlike the wall and ceiling branches, the floor popup opens only after a floor
                // was found.
                dv.PopupMenu_Floor_Full.gameObject.SetActive(true);
                dv.PopupMenu_Floor_Full.position = touchObject.Touch.position;

                dlc.dlv.PopupMenu_Floor_Full.gameObject.SetActive(true);
                dlc.dlv.PopupMenu_Floor_Full.position = touchObject.Touch.position;

                // When the camera under CameraArray carries a Camera2DController, the move button
                // label gets a "(3D)" suffix; otherwise it uses the plain row 109 label.
                if (CameraArray.GetComponentInChildren<Camera>().GetComponent<Camera2DController>())
                {
                    dv.PopupMenu_Floor_Full.Find("BG/MoveBtn/text").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[109][(int)VersionSelect.Instance.GetLangIndex()] + "(3D)";
                    dlc.dlv.PopupMenu_Floor_Full.Find("BG/MoveBtn/text").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[109][(int)VersionSelect.Instance.GetLangIndex()] + "(3D)";
                }
                else
                {
                    dv.PopupMenu_Floor_Full.Find("BG/MoveBtn/text").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[109][(int)VersionSelect.Instance.GetLangIndex()];
                    dlc.dlv.PopupMenu_Floor_Full.Find("BG/MoveBtn/text").GetComponent<Text>().text = VersionSelect.Instance.GetLangContext()[109][(int)VersionSelect.Instance.GetLangIndex()];

                    dv.PopupMenu_Floor_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[105][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                    dlc.dlv.PopupMenu_Floor_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[105][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                }

                // Anchors the dlc.dlv floor popup parts to MenuPoint.
                dlc.dlv.PopupMenu_Floor_Full.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Floor_Full.Find("CloseBtn").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Floor_Full.Find("StruBG").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Floor_Full.Find("FunitureBG").position = GameObject.Find("MenuPoint").transform.position;

                // This assignment runs in every case and replaces any title set above, so the
                // final floor title has the room type and row 105 label but no room letter.
                dv.PopupMenu_Floor_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + "(" + VersionSelect.Instance.GetLangContext()[105][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                dlc.dlv.PopupMenu_Floor_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + "(" + VersionSelect.Instance.GetLangContext()[105][(int)VersionSelect.Instance.GetLangIndex()] + ")";
            }
            else if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Ceiling")
            {
                // The ceiling popup opens before the search, the same way as the wall branch.
                var sfs = false;

                CeilingTouchPoint = touchObject.RaycastHit.point;

                dv.PopupMenu_Ceiling_Full.gameObject.SetActive(true);
                dv.PopupMenu_Ceiling_Full.position = touchObject.Touch.position;

                dlc.dlv.PopupMenu_Ceiling_Full.gameObject.SetActive(true);
                dlc.dlv.PopupMenu_Ceiling_Full.position = touchObject.Touch.position;

                // Matches by owning GameObject only, with no ray index check as walls use.
                foreach (var wall in CurrentRoom.GetCeilingList())
                {
                    if (wall.ByObject == touchObject.RaycastHit.transform.gameObject)
                    {
                        sfs = true;
                        selectFlatStructure = wall;

                        break;
                    }
                }

                if (!sfs)
                {
                    foreach (var rm in CurrentFlat.GetRooms())
                    {
                        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office && rm.ViewOnly) continue;

                        // Only the first ceiling of each room is compared, so each searched room
                        // is expected to have at least one ceiling.
                        if (rm.GetCeilingList()[0].ByObject == touchObject.RaycastHit.transform.gameObject)
                        {
                            sfs = true;

                            int index = 0;
                            int.TryParse(Regex.Match(rm.RoomName, @"\d+").Value, out index);
                            // Switches to the ceiling's room with the digit-based index, so the
                            // title below reads that room.
                            ToStep((int)rm.RoomType, index - 1, false);

                            selectFlatStructure = rm.GetCeilingList()[0];
                            break;
                        }
                    }
                }

                if (!sfs)
                {
                    return;
                }

                // Title uses localized row 106 with the room letter from RoomIndex.
                dv.PopupMenu_Ceiling_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[106][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                dlc.dlv.PopupMenu_Ceiling_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[106][(int)VersionSelect.Instance.GetLangIndex()] + ")";

                dlc.dlv.PopupMenu_Ceiling_Full.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Ceiling_Full.Find("CloseBtn").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Ceiling_Full.Find("StruBG").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Ceiling_Full.Find("FunitureBG").position = GameObject.Find("MenuPoint").transform.position;

                dv.PopupMenu_Ceiling_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[106][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                dlc.dlv.PopupMenu_Ceiling_Full.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[106][(int)VersionSelect.Instance.GetLangIndex()] + ")";
            }
            else if (touchObject.RaycastHit.transform.gameObject.GetComponent<Window>())
            {
                // Window hits are handled only when the layer is none of Wall, Floor or Ceiling.
                // They set RoomStep to Window but select no structure, so the method stops at the
                // null check.
                RoomStep = RoomStepEnum.Window;

                dv.PopupMenu_Window.gameObject.SetActive(true);
                dv.PopupMenu_Window.position = touchObject.Touch.position;

                dlc.dlv.PopupMenu_Window.gameObject.SetActive(true);
                dlc.dlv.PopupMenu_Window.position = touchObject.Touch.position;

                dlc.dlv.PopupMenu_Window.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
                dlc.dlv.PopupMenu_Window.Find("CloseBtn").position = dlc.dlv.PopupMenu_Window.Find("BG").position;

                dv.PopupMenu_Window.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[108][(int)VersionSelect.Instance.GetLangIndex()] + ")";
                dlc.dlv.PopupMenu_Window.Find("title").GetComponent<Text>().text = CurrentRoom.TypeName + AppConfig.GetIntToAlphabets(CurrentRoom.RoomIndex) + "(" + VersionSelect.Instance.GetLangContext()[108][(int)VersionSelect.Instance.GetLangIndex()] + ")";
            }
        }

        // Curtain, door and window touches, and touches with no match, end here with only their
        // popups shown.
        if (selectFlatStructure == null) return;

        if (SelectedFlatStructure != null)
        {
            // Touching the selected structure again only re-highlights it and returns, skipping
            // the material list refresh and the popup reopening below.
            if (SelectedFlatStructure == selectFlatStructure)
            {
                SelectedFlatStructure = selectFlatStructure;
                SelectedFlatStructure.SetHightlight(true);
                return;
            }
            // On a change of structure, the old one loses its highlight and its pattern options
            // are hidden.
            dv.PatternWayBtnPanel.gameObject.SetActive(false);
            SelectedFlatStructure.SetHightlight(false);
        }

        // Stores the new selection, then refreshes the apply-way panel, material category and list
        // highlight for it. The other-room panel is reset with the same flags that SwitchApplyWay
        // uses for None, This and All.
        SelectedFlatStructure = selectFlatStructure;
        CheckActiveMatApplyWayPan();
        dv.MatBtn.gameObject.SetActive(true);
        SelectedFlatStructure.SetHightlight(true);
        UpdateMaterialCat();
        HighlightMaterialsList();
        SetApplyMatToOtherRoomPanel(false, false, true, false);

        // Re-opens the popup for the hit layer at the touch position in both views after the
        // selection work.
        if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Wall")
        {
            dv.PopupMenu_Wall_Full.gameObject.SetActive(true);
            dv.PopupMenu_Wall_Full.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Wall_Full.gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Wall_Full.position = touchObject.Touch.position;
        }
        else if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Floor")
        {
            dv.PopupMenu_Floor_Full.gameObject.SetActive(true);
            dv.PopupMenu_Floor_Full.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Floor_Full.gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Floor_Full.position = touchObject.Touch.position;
        }
        else if (LayerMask.LayerToName(touchObject.RaycastHit.transform.gameObject.layer) == "Ceiling")
        {
            dv.PopupMenu_Ceiling_Full.gameObject.SetActive(true);
            dv.PopupMenu_Ceiling_Full.position = touchObject.Touch.position;

            dlc.dlv.PopupMenu_Ceiling_Full.gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Ceiling_Full.position = touchObject.Touch.position;
        }
    }

    public void SwitchFurnitureMeaurement(bool state)
    {
        // Keeps the new state, which this method does not compare with the old one, so every call
        // goes through all objects again.
        showFurntiureMeaurement = state;

        // FindObjectsOfType with true also returns inactive objects, so hidden furniture gets the
        // new measurement state too.
        foreach (var go in FindObjectsOfType<GameObject>(true))
        {
            if (go.GetComponent<Furniture>() != null)
            {
                go.GetComponent<Furniture>().ShowMeaurement(state);
            }
        }

        // The "hightlight" child on the measurement button shows the state in both views.
        dv.FurnitureMeaurementBtn.transform.Find("hightlight").gameObject.SetActive(state);
        dlc.dlv.FurnitureMeaurementBtn.transform.Find("hightlight").gameObject.SetActive(state);
    }

    public void SwitchWalleMeaurement(bool state)
    {
        // Calls with an unchanged state return at once, so walls and buttons are not updated
        // again.
        if (ShowWallMeaurement == state)
            return;

        ShowWallMeaurement = state;

        // Walls of every room in the flat are updated, not only CurrentRoom.
        foreach (var rm in CurrentFlat.GetRooms())
        {
            foreach (var wall in rm.GetWallList())
            {
                wall.ShowMeaurement(state);
            }
        }

        dv.WallMeaurementBtn.transform.Find("hightlight").gameObject.SetActive(state);
        dlc.dlv.WallMeaurementBtn.transform.Find("hightlight").gameObject.SetActive(state);
    }

    public void SwitchApplyWay(ApplyWayEnum way)
    {
        // ApplyWay is stored before the UI changes. In each case the active mode's button is
        // hidden and its highlight child shown in its place.
        ApplyWay = way;
        switch (way)
        {
            // None shows all plain buttons and hides every highlight, which clears the visible
            // mode.
            case ApplyWayEnum.None:
                dv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                // The floor panel has only This and other-room buttons, so it tracks just those
                // two modes.
                dv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                SetApplyMatToOtherRoomPanel(false, false, true, false);
                break;
            // This re-runs the selected material button's ApplyFunction, which expects
            // SelectedMaterialButton to be set.
            case ApplyWayEnum.This:
                dv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                dv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(false);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(true);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                SetApplyMatToOtherRoomPanel(false, false, true, false);
                SelectedMaterialButton.ApplyFunction.Invoke();
                break;
            // All leaves the floor panel as it was and applies the material to every wall or floor
            // of CurrentRoom.
            case ApplyWayEnum.All:
                dv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(true);

                dv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(false);

                ApplyMaterialToAllWallInRoom();

                SetApplyMatToOtherRoomPanel(false, false, true, false);
                break;
            // Group opens the other-room panel; its first flag is true only in this case.
            case ApplyWayEnum.Group:
                dv.ApplyWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtn").gameObject.SetActive(true);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(false);

                dv.ApplyWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").gameObject.SetActive(false);
                dv.ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(true);

                dv.ApplyFloorWayPanel.Find("ThisBtn").gameObject.SetActive(true);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").gameObject.SetActive(false);

                dv.ApplyFloorWayPanel.Find("ThisBtnHighlight").gameObject.SetActive(false);
                dv.ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").gameObject.SetActive(true);

                SetApplyMatToOtherRoomPanel(true, false, true, false);
                break;
        }
        // Passes the same mode to dlc so that its panel matches the dv panel.
        dlc.SwitchApplyWay(way);
    }
    /// <summary>
    /// Paints the selected material over every wall or floor of CurrentRoom, starting from
    /// SelectedFlatStructure. Ceilings and any other structure type get nothing.
    /// </summary>
    public void ApplyMaterialToAllWallInRoom()
    {
        if (SelectedFlatStructure is Wall)
        {
            // Floor data is checked before material data, so a button carrying both paints as
            // wallpaper with CurrentFloorPattern.
            if (SelectedMaterialButton.BtnFloorData != null)
            {
                StartCoroutine(((Wall)SelectedFlatStructure).GourpToGenWallPaper(SelectedMaterialButton.BtnFloorData, CurrentFloorPattern, CurrentRoom.GetWallList()));
            }
            else if (SelectedMaterialButton.btnMaterialData != null)
            {
                // Sub-colour buttons paint at once with their SubColor; plain material buttons
                // paint through a coroutine, so the walls change over later frames.
                if (SelectedMaterialButton.IsSubColorBtn)
                {
                    ((Wall)SelectedFlatStructure).PaintSubColor(SelectedMaterialButton.btnMaterialData, SelectedMaterialButton.SubColor, CurrentRoom.GetWallList());
                }
                else
                {
                    StartCoroutine(((Wall)SelectedFlatStructure).PaintMaterial(SelectedMaterialButton.btnMaterialData, CurrentRoom.GetWallList()));
                }
            }
        }
        else if (SelectedFlatStructure is Floor)
        {
            // Floors react only to floor data; a button with material data alone changes nothing
            // here.
            if (SelectedMaterialButton.BtnFloorData != null)
            {
                StartCoroutine(((Floor)SelectedFlatStructure).GourpToGenFloor(SelectedMaterialButton.BtnFloorData, CurrentFloorPattern, CurrentRoom.GetFloorList()));
            }
        }
    }
}
