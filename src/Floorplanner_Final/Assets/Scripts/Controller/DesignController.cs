/*
 * Drives the design-mode UI from string keys. SwitchDesignElement first clears the highlights and
 * sub-panels of the floor, wall, furniture and ceiling popups, then, per key, recolours the bottom
 * category buttons, moves to a room step, adjusts window or structure highlights and may reframe
 * the camera. ActiveCurtainPanel binds the curtain sliders to the selected window's curtain,
 * CloseFurniturePopup hides every popup, ActiveFurniturePopup reopens the furniture popup at a
 * touch, and PreReplaceFurniture toggles replace mode. Four of these finish by calling the
 * same-named method on dlc, while PreReplaceFurniture writes to dlc.dlv itself, so both views stay
 * in step.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using UnityEngine.Localization;
using LeTai.Asset.TranslucentImage;

public partial class DesignController : Controller
{
    /// <summary>
    /// Unless dontclosepopup is true, all popups are closed first, and that flag is also passed on
    /// to dlc. dontchangecamera only matters for "window" and "door" and is not forwarded. An
    /// unknown key still runs the reset below and the dlc call.
    /// </summary>
    public void SwitchDesignElement(string element,bool dontclosepopup=false, bool dontchangecamera = false)
    {
        // 219/255 is about 0.859 per channel, a light grey for unselected category buttons. The
        // selected button is set to black.
        Color GreyColor = new Color(219f / 255f, 219f / 255f, 219f / 255f);
            if(!dontclosepopup)
            CloseFurniturePopup();

        // This reset runs for every key, so each case below only switches on what it shows. It
        // leaves the popup roots open, unlike CloseFurniturePopup, and it does not touch the
        // furniture popup's FunitureBG or ReplaceBtn highlight.
        dv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(false);

        dv.PopupMenu_Wall_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(false);

        dv.PopupMenu_Furniture_Full.Find("CopyBG").gameObject.SetActive(false);
        dv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(false);

        dv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);

        dv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(false);

        switch(element)
        {
            // Hands the style panel this controller and steps to Floor. The category buttons are
            // not recoloured here.
            case "material":
                FlatStructureStylePanel.Instance.TriggerPanel(this);
                ToRoomStep(DesignController.RoomStepEnum.Floor);
                break;
            case "toilet":
                // Resets the design element panel's anchored position to the origin before marking
                // the toilet button as selected.
                dv.DesingElementPanel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FurnitureBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.ToiletBtn.GetComponent<TranslucentImage>().color = Color.black;
                dv.WindowBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.GroundLineBtn.GetComponent<TranslucentImage>().color = GreyColor;

                ToRoomStep(DesignController.RoomStepEnum.Pattern);
                break;
            case "furniture":
                dv.DesingElementPanel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                
                // In a bathroom the furniture key acts like the toilet key: ToiletBtn turns black
                // and the step is Pattern. Other rooms mark FurnitureBtn and go to Furniture.
                if (CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom)
                {
                    dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.FurnitureBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.ToiletBtn.GetComponent<TranslucentImage>().color = Color.black;
                    dv.WindowBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.GroundLineBtn.GetComponent<TranslucentImage>().color = GreyColor;

                    ToRoomStep(DesignController.RoomStepEnum.Pattern, false, true);
                }
                else
                {
                    dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.FurnitureBtn.GetComponent<TranslucentImage>().color = Color.black;
                    dv.ToiletBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.WindowBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = GreyColor;
                    dv.GroundLineBtn.GetComponent<TranslucentImage>().color = GreyColor;

                    ToRoomStep(DesignController.RoomStepEnum.Furniture, false, true);
                }
                break;
            // Opens the furniture sub-panel in the floor, wall and ceiling popups. It then clears
            // the highlight of each entry in the floor and wall lists, but not in the ceiling
            // list. Every child of those lists needs a "highlight" child, or Find returns null and
            // SetActive throws.
            case "furniture_pop":
                dv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(true);

                dv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(true);


                dv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(true);
                dv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(true);

                foreach (Transform child in dv.PopupMenu_Floor_Full.Find("FunitureBG"))
                {
                    child.Find("highlight").gameObject.SetActive(false);
                }
                foreach (Transform child in dv.PopupMenu_Wall_Full.Find("FunitureBG"))
                {
                    child.Find("highlight").gameObject.SetActive(false);
                }
                SetupFuniturePopupCat();

                ToRoomStep(DesignController.RoomStepEnum.Furniture, false, true);
                break;
            // Only the floor and ceiling popups get a structure sub-panel here. No room step
            // change is made.
            case "structure":
                dv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(true);
                dv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(true);

                dv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(true);
                dv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(true);
                break;
            case "settingFuniture":
                FurntiureScalePanel.Instance.OpenPanel();
                break;
            case "infoFuniture":
                 SetFurnitureInfo();
                break;
            // Swaps the furniture popup from its furniture list to its copy list and lights the
            // copy button.
            case "copyFuniture":
                 dv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
                 dv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(true);
                 dv.PopupMenu_Furniture_Full.Find("CopyBG").gameObject.SetActive(true);
                break;
            case "window":
                dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FurnitureBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.ToiletBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.WindowBtn.GetComponent<TranslucentImage>().color = Color.black;
                dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.GroundLineBtn.GetComponent<TranslucentImage>().color = GreyColor;

                // The nested call runs the full method again with "window_cat": the reset,
                // CloseFurniturePopup (its dontclosepopup defaults to false) and
                // dlc.SwitchDesignElement("window_cat"). So dlc sees "window_cat" before "window".
                dv.ClickWindowHint.gameObject.SetActive(true);
                SwitchDesignElement("window_cat");

                // Clears any flat structure highlight so that only the selected window, if any,
                // shows as selected.
                if(SelectedFlatStructure!=null)
                SelectedFlatStructure.SetHightlight(false);

                if(Window.SelectedWindow!=null)
                {
                    Window.SelectedWindow.ShowSelected(true);
                }
                ToRoomStep(RoomStepEnum.Window);
                // Frames all rooms of the current flat in a 3D top view unless the caller asked to
                // keep the camera.
                if(!dontchangecamera)
                CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
                break;
            // Selects the Window tab, shown green with its ball point, and sets the Curtain tab to
            // white. It shows the window button list and hides the curtain list and curtain panel.
            case "window_cat":
                dv.WindowScroll.Find("CatScroll/Viewport/Content/WindowCatBtn").GetComponentInChildren<Text>().color = AppConfig.HomeyCatSelectedGreen;
                dv.WindowScroll.Find("CatScroll/Viewport/Content/WindowCatBtn/BallPoint").gameObject.SetActive(true);

                dv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponentInChildren<Text>().color = Color.white;
                dv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain/BallPoint").gameObject.SetActive(false);

                dv.ClickWindowHint.gameObject.SetActive(true);
                dv.WindowScroll.Find("BtnScroll").gameObject.SetActive(true);
                dv.WindowScroll.Find("CurtainScroll").gameObject.SetActive(false);
                dv.CurtainPanel.gameObject.SetActive(false);

                if (SelectedFlatStructure != null)
                    SelectedFlatStructure.SetHightlight(false);

                if (Window.SelectedWindow != null)
                {
                    Window.SelectedWindow.ShowSelected(true);
                    // GetComponentInChildren with true also finds an inactive curtain. Deselecting
                    // it ends curtain editing when going back to the window tab.
                    if(Window.SelectedWindow.GetComponentInChildren<Curtain>(true))
                        Window.SelectedWindow.GetComponentInChildren<Curtain>(true).OnDisselect();
                }
                break;
            // Mirror of "window_cat": the Curtain tab becomes green, and the curtain list and
            // panel are shown through ActiveCurtainPanel.
            case "curtain":
                dv.WindowScroll.Find("CatScroll/Viewport/Content/WindowCatBtn").GetComponentInChildren<Text>().color = Color.white;
                dv.WindowScroll.Find("CatScroll/Viewport/Content/WindowCatBtn/BallPoint").gameObject.SetActive(false);

                dv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponentInChildren<Text>().color = AppConfig.HomeyCatSelectedGreen;
                dv.WindowScroll.Find("CatScroll/Viewport/Content/Curtain/BallPoint").gameObject.SetActive(true);

                dv.WindowScroll.Find("BtnScroll").gameObject.SetActive(false);
                dv.WindowScroll.Find("CurtainScroll").gameObject.SetActive(true);
                ActiveCurtainPanel();
                if (SelectedFlatStructure != null)
                    SelectedFlatStructure.SetHightlight(false);

                if (Window.SelectedWindow != null)
                {
                    // Selection moves from the window to its curtain, so the window is shown as
                    // unselected while its curtain is selected.
                    Window.SelectedWindow.ShowSelected(false);
                    if (Window.SelectedWindow.GetComponentInChildren<Curtain>(true))
                        Window.SelectedWindow.GetComponentInChildren<Curtain>(true).OnSelect();
                }
                break;
            // Unlike "window", this case does not recolour the category buttons before stepping to
            // Door.
            case "door":
                dv.ClickDoorHint.gameObject.SetActive(true);

                if (SelectedFlatStructure != null)
                    SelectedFlatStructure.SetHightlight(false);

                ToRoomStep(RoomStepEnum.Door);
                if (!dontchangecamera)
                    CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
                break;
            // The false-ceiling and "groudline" cases differ in the room step and in the flags
            // passed to SetPopupWindow. Both open the popup at the current room's centre point.
            case "falseceiling":
                dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FurnitureBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.ToiletBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.WindowBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = Color.black;
                dv.GroundLineBtn.GetComponent<TranslucentImage>().color = GreyColor;

                ToRoomStep(RoomStepEnum.FalseCeiling);

                if (SelectedFlatStructure != null)
                    SelectedFlatStructure.SetHightlight(false);

                SetPopupWindow(true, CurrentRoom.CenterPoint, true);
                break;
            // The key is matched exactly as spelled, "groudline".
            case "groudline":
                dv.MatBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FurnitureBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.ToiletBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.WindowBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.DoorBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.FalseCeilingBtn.GetComponent<TranslucentImage>().color = GreyColor;
                dv.GroundLineBtn.GetComponent<TranslucentImage>().color = Color.black;

                if (SelectedFlatStructure != null)
                    SelectedFlatStructure.SetHightlight(false);

                ToRoomStep(RoomStepEnum.GroudLine);
                SetPopupWindow(true, CurrentRoom.CenterPoint, false, true);
                break;
            case "copyRoomTemp":
              // Opens the apply-material-to-other-room panel with fixed flags. No room step or
              // button colour changes.
              SetApplyMatToOtherRoomPanel(true, false, true,true);
              break;
            default:
                break;
        }

        // Runs after the local switch, so dlc sees the state this view has just set.
        dlc.SwitchDesignElement(element,dontclosepopup);
        
        
    }

    /// <summary>
    /// Works only when a window is selected and has an active Curtain child. GetComponentInChildren
    /// without true skips inactive ones, unlike the calls in SwitchDesignElement.
    /// dlc.ActiveCurtainPanel is called in every case.
    /// </summary>
    public void ActiveCurtainPanel()
    {
        if (Window.SelectedWindow != null && Window.SelectedWindow.GetComponentInChildren<Curtain>())
        {
            var cur = Window.SelectedWindow.GetComponentInChildren<Curtain>();
            cur.OnSelect();

            dv.CurtainPanel.gameObject.SetActive(true);
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);

            var heightSlider = dv.CurtainPanel.Find("HeightSlider/Slider").GetComponent<Slider>();
            // Listeners are removed before the value is set, so loading this curtain's scale does
            // not fire a listener left over from an earlier call. It also keeps repeated calls
            // from stacking listeners.
            heightSlider.onValueChanged.RemoveAllListeners();
            // The slider works directly in local scale. The label shows Height times 1000 with no
            // decimals, so a Height of 2.4 reads "2400mm".
            heightSlider.value = cur.transform.localScale.y;
            dv.CurtainPanel.Find("HeightSlider/value").GetComponent<Text>().text = (cur.Height*1000).ToString("F0") + "mm";
            heightSlider.onValueChanged.AddListener((float a) => {
                // The curtain is fetched again from Window.SelectedWindow on each change, so the
                // slider edits whichever window is selected at that moment, not the one captured
                // when the panel opened. The slider's value is read instead of the argument a.
                cur = Window.SelectedWindow.GetComponentInChildren<Curtain>();
                cur.transform.localScale = new Vector3(cur.transform.localScale.x,heightSlider.value, cur.transform.localScale.z);
                dv.CurtainPanel.Find("HeightSlider/value").GetComponent<Text>().text = (cur.Height*1000).ToString("F0") + "mm";
            });

            var widthSlider = dv.CurtainPanel.Find("WidthSlider/Slider").GetComponent<Slider>();
            widthSlider.onValueChanged.RemoveAllListeners();
            widthSlider.value = cur.transform.localScale.x;
            dv.CurtainPanel.Find("WidthSlider/value").GetComponent<Text>().text = (cur.Width*1000).ToString("F0") + "mm";
            // Same pattern as the height slider, but on the x scale and the Width label.
            widthSlider.onValueChanged.AddListener((float a) => {
                cur = Window.SelectedWindow.GetComponentInChildren<Curtain>();
                cur.transform.localScale = new Vector3(widthSlider.value,cur.transform.localScale.y, cur.transform.localScale.z);
                dv.CurtainPanel.Find("WidthSlider/value").GetComponent<Text>().text = (cur.Width*1000).ToString("F0") + "mm";
            });

            // Copies only the width value to dlc's slider, and only when it differs. Setting it
            // fires any listeners bound on that slider.
            if (dlc.dlv.CurtainPanel.Find("WidthSlider/Slider").GetComponent<Slider>().value != widthSlider.value)
                dlc.dlv.CurtainPanel.Find("WidthSlider/Slider").GetComponent<Slider>().value = widthSlider.value;

            // The hint text comes from the language table by a fixed row and the current language
            // index.
            SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[117][VersionSelect.Instance.GetLangIndex()]);
            // Hides the furniture control panel while the curtain panel is open.
            dv.FurnitureControlPanel.gameObject.SetActive(false);
        }

        dlc.ActiveCurtainPanel();
    }

    /// <summary>
    /// Called at the start of SwitchDesignElement unless suppressed, and by ActiveFurniturePopup.
    /// It hides sub-panels and highlights, then the popup roots, then forwards to dlc.
    /// </summary>
    public void CloseFurniturePopup()
    {
        dv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("FunitureBG").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Floor_Full.Find("StruBG").gameObject.SetActive(false);
        
        dv.PopupMenu_Wall_Full.Find("BG/MatBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Wall_Full.Find("FunitureBG").gameObject.SetActive(false);

        dv.PopupMenu_Furniture_Full.Find("CopyBG").gameObject.SetActive(false);
        dv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
        dv.PopupMenu_Furniture_Full.Find("BG/CopyBtn/highlight").gameObject.SetActive(false);

        dv.PopupMenu_Wall_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);

        dv.PopupMenu_Ceiling_Full.Find("BG/StruBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("BG/FuniBtn/highlight").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("FunitureBG").gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.Find("StruBG").gameObject.SetActive(false);

        // Hides the full popup roots, then below them the compact popup variants, including the
        // window popup.
        dv.PopupMenu_Floor_Full.gameObject.SetActive(false);
        dv.PopupMenu_Wall_Full.gameObject.SetActive(false);
        dv.PopupMenu_Ceiling_Full.gameObject.SetActive(false);
        dv.PopupMenu_Furniture_Full.gameObject.SetActive(false);

        dv.PopupMenu_Floor.gameObject.SetActive(false);
        dv.PopupMenu_Furniture.gameObject.SetActive(false);
        dv.PopupMenu_Wall.gameObject.SetActive(false);
        dv.PopupMenu_Ceiling.gameObject.SetActive(false);
        dv.PopupMenu_Window.gameObject.SetActive(false);

        dv.FurnitureScrollHighlight.gameObject.SetActive(false);
        dlc.CloseFurniturePopup();
    }

    public void ActiveFurniturePopup(TouchObject touchObject)
    {
        // Closes everything first so that only the furniture popup ends up open.
        CloseFurniturePopup();

        dv.PopupMenu_Furniture_Full.gameObject.SetActive(true);
        // The replace highlight is cleared so that replace mode starts off. PreReplaceFurniture
        // reads this highlight as its toggle state.
        dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(false);
        dv.FurnitureScrollHighlight.gameObject.SetActive(false);

        // The popup is placed at the touch position given by touchObject.
        dv.PopupMenu_Furniture_Full.position = touchObject.Touch.position;

        if (SelectedFlatStructure != null)
            SelectedFlatStructure.SetHightlight(false);

        // Moves the dlc view's sub-panels to a scene object named "MenuPoint". GameObject.Find
        // looks it up by name four times, and the lookup returns null if no such object is active.
        dlc.dlv.PopupMenu_Furniture_Full.Find("BG").position = GameObject.Find("MenuPoint").transform.position;
        dlc.dlv.PopupMenu_Furniture_Full.Find("StruBG").position = GameObject.Find("MenuPoint").transform.position;
        dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG").position = GameObject.Find("MenuPoint").transform.position;
        dlc.dlv.PopupMenu_Furniture_Full.Find("CopyBG").position = GameObject.Find("MenuPoint").transform.position;

        dlc.ActiveFurniturePopup(touchObject);
    }

    /// <summary>
    /// Needs Furniture.SelectedFurniture to be set. A locked piece only shows the lock hint on both
    /// views and returns. Otherwise the call toggles replace mode, with the dv replace highlight as
    /// the current state.
    /// </summary>
    public void PreReplaceFurniture(FurnitureBtn fb)
    {
        if (Furniture.SelectedFurniture.IsLock)
        {
            dv.LockFurnitureHint.gameObject.SetActive(true);
            dlc.dlv.LockFurnitureHint.gameObject.SetActive(true);
            return;
        }

        // Replace mode is on, so it is turned off on both views. The bottom material bar is set to
        // 3 and the pending target is cleared.
        if (dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.activeSelf)
        {
            dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(false);
            dv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
            dv.FurnitureScrollHighlight.gameObject.SetActive(false);

            dlc.dlv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(false);
            dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(false);
            dlc.dlv.FurnitureScrollHighlight.gameObject.SetActive(false);

            SetMaterialBottom(3);
            PreReplaceFurni = null;
        }
        else
        {
            dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(true);
            dv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(true);
            dv.FurnitureScrollHighlight.gameObject.SetActive(true);

            dlc.dlv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/highlight").gameObject.SetActive(true);
            dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG").gameObject.SetActive(true);
            dlc.dlv.FurnitureScrollHighlight.gameObject.SetActive(true);

            // Records the furniture to be replaced before the category list is built.
            PreReplaceFurni = Furniture.SelectedFurniture.transform;

            SetupReplaceFunitureCat();
            // dontclosepopup is true so the furniture popup just opened stays open. The reset in
            // SwitchDesignElement does not touch the furniture popup's FunitureBG or ReplaceBtn
            // highlight, so replace mode stays visible.
            SwitchDesignElement("furniture",true);
        }
    }


    
    
}
