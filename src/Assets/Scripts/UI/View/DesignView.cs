/*
 * Finds the portrait-layout UI of the design screen by fixed child paths and stores each node in a
 * public field. It then creates the "Design" controller and a "SetCamera" sub-controller, and
 * gives the sub-controller to the DesignController. After that it binds the buttons, sliders,
 * input fields, toggles and scroll views to methods on those two controllers. Almost no logic
 * lives here. Listeners mostly forward a fixed string, number or enum, and several read a
 * "highlight" child to choose a toggle direction. Scroll callbacks start or stop downloads for
 * buttons by whether they are inside the viewport, and show or hide the arrow buttons at the
 * scroll ends. Three project-setting fields are copied into the Design_LandscapeView on the same
 * object.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DanielLochner.Assets.SimpleScrollSnap;

/// <summary>
/// Holds references to the design screen's UI nodes and binds their events. Every field that Start
/// assigns is overwritten at runtime, so a value set in the Inspector for such a field does not
/// survive Start.
/// </summary>
public class DesignView : View
{
    /// <summary>
    /// Unity calls this once before the first frame. The lookups must come first because the
    /// lambdas below read these fields and local transforms. createController must run before
    /// _myController is cast to DesignController.
    /// </summary>
    private void Start()
    {
        #region find
        // Portrait and Landscape are direct children of this view's transform. Most of the nodes
        // found below are reached through Portrait.
        Portrait = transform.Find("Portrait");
        Landscape = transform.Find("Landscape");

        // These two panels hang directly off the view root, not off Portrait.
        BlockPanel = transform.Find("BlockPanel");
        SaveBlockPanel = transform.Find("SaveBlockPanel");

        // MaterialSet anchors most lookups below. Transform.Find with a slash path matches child
        // names level by level and returns null on a miss, so the first Find or GetComponent on
        // that null throws a NullReferenceException.
        MaterialSet = Portrait.Find("Group/MaterialSet");
        MaterialCatScroll = MaterialSet.Find("BotBG/Layout/MaterialCatScroll");
        MaterialBtnScroll = MaterialSet.Find("BotBG/Layout/MaterialBtnScroll");
        BathroomPatternScroll = MaterialSet.Find("BotBG/BathroomPatternScroll");
        FurnitureScroll = MaterialSet.Find("BotBG/FurnitureScroll");
        // The path goes through FurnitureScroll's BtnScroll again from MaterialSet, so it is the
        // Highlight child of the same BtnScroll that the scroll listeners use.
        FurnitureScrollHighlight = MaterialSet.Find("BotBG/FurnitureScroll/BtnScroll/Highlight");
        WindowScroll = MaterialSet.Find("BotBG/WindowScroll");
        DoorScroll = MaterialSet.Find("BotBG/DoorScroll");
        FalseCeilingScroll = MaterialSet.Find("BotBG/FalseCeilingScroll");
        GroundLineScroll = MaterialSet.Find("BotBG/GroundLineScroll");

        // This lookup chains off BathroomPatternScroll, so it must run after that field is set.
        // The ball is in turn found under the category scroll.
        BathroomFurnitureCatScroll = BathroomPatternScroll.Find("CatScroll");
        BathroomFurnitureCatBall = BathroomFurnitureCatScroll.Find("SelectedBall");
        FurnitureCatBall = FurnitureScroll.Find("CatScroll/SelectedBall");

        KitchenPatternScroll = MaterialSet.Find("BotBG/KitchenPatternScroll");
        
        MaterialInfo = MaterialSet.Find("MaterialInfo");

        

        // This is the same node as MaterialCatScroll's Viewport/Content, written out as a full
        // path from MaterialSet.
        MaterialCatConent = MaterialSet.Find("BotBG/Layout/MaterialCatScroll/Viewport/Content");
        MaterialBtnConent = MaterialBtnScroll.Find("Viewport/Content");
        // Color buttons sit in a ColorBtnScroll nested inside MaterialBtnScroll, apart from the
        // main material button content.
        ColorBtnConent = MaterialBtnScroll.Find("ColorBtnScroll/Viewport/Content");
        // MaterialBottomSelector is the BotBG node. The info, camera, search, measurement, price,
        // light, snap and curtain controls are all found directly beneath it.
        MaterialBottomSelector = MaterialSet.Find("BotBG");
        StyleBottom = MaterialSet.Find("StyleBot");
        // SimpleScrollSnap comes from the imported package. Its onPanelChanged event is subscribed
        // further down to apply the style for the panel now shown.
        StyleScroll = StyleBottom.Find("ContentSlide").GetComponent<SimpleScrollSnap>();
        MaterialInfoBtn = MaterialBottomSelector.Find("MatInfoBtn").GetComponent<Button>();
        MaterialInfoCloseBtn = MaterialBottomSelector.Find("MatInfoCloseBtn").GetComponent<Button>();
        CamBtn = MaterialBottomSelector.Find("CamBtn").GetComponent<Button>();
        CamCloseBtn = MaterialBottomSelector.Find("CamCloseBtn").GetComponent<Button>();
        SearchBtn = MaterialBottomSelector.Find("SearchBtn").GetComponent<Button>();
        SearchCloseBtn = MaterialBottomSelector.Find("SearchCloseBtn").GetComponent<Button>();
        
        // This indicator sits beside the category scroll's viewport. It is not part of the
        // scrolled content.
        MaterialCatSelectedBall = MaterialSet.Find("BotBG/Layout/MaterialCatScroll/SelectedBall");
        
        // BackBtn later sends the controller to step 0, the same step FlatBtn uses.
        BackBtn = MaterialSet.Find("TopBG/BackBtn").GetComponent<Button>();
        ConfirmQuitMeg = MaterialSet.Find("ConfirmQuitMeg");

        // FurnitureSet is a sibling of MaterialSet under Portrait/Group. Its category content is
        // enumerated once below to attach listeners.
        FurnitureSet = Portrait.Find("Group/FurnitureSet");
        FurnitureCatConent = FurnitureSet.Find("BotBG/FurnitureCatScroll/Viewport/Content");
        FurnitureCatSelectBall = FurnitureSet.Find("BotBG/FurnitureCatScroll/SelectedBall");
        // These two Text labels live in MaterialSet's TopBG, even though they are found after the
        // FurnitureSet nodes.
        ProgressTitle = MaterialSet.Find("TopBG/Title").GetComponent<Text>();
        CurrentRoomText = MaterialSet.Find("TopBG/CurrentRoomText").GetComponent<Text>();

        // Camera-step nodes are all resolved relative to CameraSet or its BotBG
        // (CameraBottomSelector).
        CameraSet = Portrait.Find("Group/CameraSet");
        CameraBottomSelector = CameraSet.Find("BotBG");
        ProjectSettingPanel = CameraSet.Find("ProjectSettingPanel");
        SetCameraHintMeg = CameraSet.Find("HintMeg");
        // The close button is found inside SetCameraHintMeg, so that field must be resolved first.
        closeCameraHintMegBtn = SetCameraHintMeg.Find("CloseBtn").GetComponent<Button>();
        CameraBackBtn = CameraSet.Find("TopBG/BackBtn").GetComponent<Button>();
        CameraNextBtn = CameraSet.Find("TopBG/NextBtn").GetComponent<Button>();
        FinishBtn = CameraSet.Find("TopBG/FinishBtn").GetComponent<Button>();
        RenderHintMeg = CameraSet.Find("RenderHintMeg");
        // RenderHintMeg's close button is bound below to CloseRenderHint, just as the camera
        // hint's is bound to CloseCameraHint.
        closeRenderHintMegBtn = RenderHintMeg.Find("CloseBtn").GetComponent<Button>();

        UseCoinPan = CameraSet.Find("UseCoinPan");

        // Three pivot transforms under MaterialSet. This method only looks them up and does not
        // use them further.
        BottomPivot = MaterialSet.Find("BottomPivot");
        BottomPivot2 = MaterialSet.Find("BottomPivot2");
        BottomPivot_under = MaterialSet.Find("BottomPivot_under");

        // PatternContent sits under MaterialBtnScroll. It receives the same nine pattern listeners
        // as PatternWayBtnContent, so both lists make identical calls.
        PatternContent = MaterialBtnScroll.Find("PatternBtnScroll/Viewport/Content");

        ApplyMatToOtherRoomPanel = MaterialSet.Find("ApplyMatToOtherRoomPanel");
        FunctionConfirmMeg = MaterialSet.Find("FunctionConfirmMeg");
        FunctionConfirmPivot = MaterialSet.Find("FunctionConfirmPivot");
        // The search input field and its two buttons sit one level deeper, under
        // SearchIFBackground.
        SearchPanel = MaterialBottomSelector.Find("SearchPanel");
        MaterialSearchIF = SearchPanel.Find("SearchIFBackground/SearchIF").GetComponent<InputField>();
        CloseSearchBtn = SearchPanel.Find("SearchIFBackground/SearchBtn").GetComponent<Button>();
        CleanSerachBtn = SearchPanel.Find("SearchIFBackground/CleanBtn").GetComponent<Button>();
        SearchPanelPivot = MaterialBottomSelector.Find("SearchPivot");
        FadeTitle = Portrait.Find("Group/FadeTitle");
        WallTag = Portrait.Find("Group/WallTag");
        BathroomTutorialSlide = Portrait.Find("Group/BathroomTutorialSlide");
        CoolDownBlock = Portrait.Find("Group/CoolDownBlock");

        SnapWallPanel = MaterialBottomSelector.Find("SnapWallPanel");

        LoadingPanel = Portrait.Find("Group/LoadingPanel");
        FlowBar = Portrait.Find("Group/FlowBar");
        // DesingElementPanel (spelled as in the code) is the content node holding the seven
        // design-element buttons resolved just below.
        DesingElementPanel = MaterialBottomSelector.Find("DesignElement/Viewport/Content");

        // Each of the four FlowBar step buttons is expected to have a child named "highlight". The
        // step listeners read it to skip clicks on the step already shown.
        ProgressPercent = FlowBar.Find("Scroll/ProgressPercent/Text").GetComponent<Text>();
        FlatBtn = FlowBar.Find("Scroll/Viewport/Content/FlatBtn").GetComponent<Button>();
        StyleBtn = FlowBar.Find("Scroll/Viewport/Content/StyleBtn").GetComponent<Button>();
        DesignBtn = FlowBar.Find("Scroll/Viewport/Content/DesignBtn").GetComponent<Button>();
        CameraBtn = FlowBar.Find("Scroll/Viewport/Content/CameraBtn").GetComponent<Button>();
        // Each of these buttons is bound below to SwitchDesignElement with its own fixed string
        // key.
        MatBtn = DesingElementPanel.Find("MatBtn").GetComponent<Button>();
        ToiletBtn = DesingElementPanel.Find("ToiletBtn").GetComponent<Button>();
        FurnitureBtn = DesingElementPanel.Find("FurnitureBtn").GetComponent<Button>();
        WindowBtn = DesingElementPanel.Find("WindowBtn").GetComponent<Button>();
        DoorBtn = DesingElementPanel.Find("DoorBtn").GetComponent<Button>();
        FalseCeilingBtn = DesingElementPanel.Find("FalseCeilingBtn").GetComponent<Button>();
        GroundLineBtn = DesingElementPanel.Find("GroundLineBtn").GetComponent<Button>();

        FlatStructureUIMount = Portrait.Find("Group/FlatStructureUIMount");

        // The three apply-way panels differ in contents: the general one has six buttons, the
        // floor one four, and the ceiling one two. The listeners below find them by those exact
        // names.
        ApplyWayPanel = MaterialBtnScroll.Find("ApplyWayPanel");
        ApplyCeilingWayPanel = MaterialBtnScroll.Find("ApplyCeilingWayPanel");
        ApplyFloorWayPanel = MaterialBtnScroll.Find("ApplyFloorWayPanel");
        PatternWayBtnPanel = MaterialBtnScroll.Find("PatternWayBtnPanel");
        // Room button list content under MaterialSet, looked up only.
        RoomBtnListContent = MaterialSet.Find("RoomBtnList/Viewport/Content");

        // FloorBtn and WallBtn sit under this panel in TopBG and call SwitchFocusFlatStructure
        // with "floor" or "wall".
        FlatStructureSwitchPanel = MaterialSet.Find("TopBG/FlatStructureSwitchPanel");
        FloorBtn = FlatStructureSwitchPanel.Find("FloorBtn").GetComponent<Button>();
        WallBtn = FlatStructureSwitchPanel.Find("WallBtn").GetComponent<Button>(); ;

        // CamBtnPanel holds the 2D, 3D and aerial buttons, and DollHouseSettingPanel holds the
        // all-room and current-room buttons. Both are children of TopBG.
        CamBtnPanel = MaterialSet.Find("TopBG/CameraSwitchPanel");
        DollHouseSettingPanel = MaterialSet.Find("TopBG/DollHouseSettingPanel");
        Cam2DBtn = CamBtnPanel.Find("2DBtn").GetComponent<Button>();
        Cam3DBtn = CamBtnPanel.Find("3DBtn").GetComponent<Button>();
        Doll_AllRoomBtn = DollHouseSettingPanel.Find("AllRmBtn").GetComponent<Button>();
        Doll_CurrentRoomBtn = DollHouseSettingPanel.Find("CurRmBtn").GetComponent<Button>();
        CamAerialBtn = CamBtnPanel.Find("AerialBtn").GetComponent<Button>();


        // The two measurement buttons are read through a child named "hightlight", spelled that
        // way. The price and light buttons use "highlight". Renaming either child in the scene
        // breaks the matching listener.
        FurnitureMeaurementBtn = MaterialBottomSelector.Find("FurnitureMeaurementBtn").GetComponent<Button>();
        WallMeaurementBtn = MaterialBottomSelector.Find("WallMeaurementBtn").GetComponent<Button>();
        PriceBtn = MaterialBottomSelector.Find("PriceBtn").GetComponent<Button>();
        DirectLightBtn = MaterialBottomSelector.Find("DirectLightBtn").GetComponent<Button>();
        PointLightBtn = MaterialBottomSelector.Find("PointLightBtn").GetComponent<Button>();

        PricingWindow = Portrait.Find("Group/PricingWindow");

        // Found directly under Portrait, not under Portrait/Group like most other panels.
        JoysickGu = Portrait.Find("Joystick");

        // HideUIBtn is a direct child of Portrait. Its listener reads a "hightlight" child.
        HideUIBtn = Portrait.Find("HideUIBtn").GetComponent<Button>();

        // Each popup menu has a plain and a "_Full" variant, except the window menu. The variants
        // wire different button sets and arguments below.
        PopupMenu_Floor = MaterialSet.Find("PopupMenu_Floor");
        PopupMenu_Floor_Full = MaterialSet.Find("PopupMenu_Floor_Full");
        PopupMenu_Wall = MaterialSet.Find("PopupMenu_Wall");
        PopupMenu_Wall_Full = MaterialSet.Find("PopupMenu_Wall_Full");
        PopupMenu_Furniture = MaterialSet.Find("PopupMenu_Furniture");
        PopupMenu_Furniture_Full = MaterialSet.Find("PopupMenu_Furniture_Full");
        PopupMenu_Ceiling = MaterialSet.Find("PopupMenu_Ceiling");
        PopupMenu_Ceiling_Full = MaterialSet.Find("PopupMenu_Ceiling_Full");
        PopupMenu_Window = MaterialSet.Find("PopupMenu_Window");

        PopupWindow = Portrait.Find("Group/PopupWindow");
        FurnitureWindow = Portrait.Find("Group/FurnitureWindow");

        // FurnitureControlPanel has its own SnapWallPanel child. It is distinct from the
        // SnapWallPanel field, which is BotBG's direct child used for toilet snapping.
        FurnitureControlPanel = MaterialBottomSelector.Find("FurnitureControlPanel");

        ClickDoorHint = MaterialSet.Find("ClickDoorHint");
        ClickWindowHint = MaterialSet.Find("ClickWindowHint");
        LockFurnitureHint = MaterialSet.Find("LockFurnitureHint");

        // Camera function controls sit under layout/CameraFunctionBtnContainer/CameraFunctionBtn,
        // and FOVSettingPan sits there as well.
        PreviewTitle = CameraBottomSelector.Find("layout/PreviewTitle");
        SizeSettingPan = CameraBottomSelector.Find("layout/SizeSettingPan");
        FOVSettingPan = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/FOVSettingPan");

        // FOVValue and FOVSlider are resolved relative to FOVSettingPan, so that lookup must come
        // first.
        FOVValue = FOVSettingPan.Find("FOVValue").GetComponent<Text>();
        FOVSlider = FOVSettingPan.Find("FOVSlider").GetComponent<Slider>();

        SizeBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/SizeBtn").GetComponent<Button>();
        FOVBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/FOVBtn").GetComponent<Button>();
        RemoveBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/RemoveBtn").GetComponent<Button>();

        CameraScrollContent = CameraBottomSelector.Find("layout/CameraScroll/Viewport/Content");
        // The width and height fields are resolved relative to SizeSettingPan. Both feed the
        // shared size handler below.
        HeightIF = SizeSettingPan.Find("HeightIF").GetComponent<InputField>();
        WidthIF = SizeSettingPan.Find("WidthIF").GetComponent<InputField>();

        // The fullscreen board carries its own FOV slider and value text. Both sliders are bound
        // to the same SetCameraFOV call.
        CameraPreview = CameraBottomSelector.Find("layout/PreviewBroad/PreviewImg").GetComponent<RawImage>();
        FullscreenPreviewBroad = Portrait.Find("Group/FullscreenPreviewBroad");
        FullscreenBtn = CameraBottomSelector.Find("layout/PreviewBroad/FullscreenBtn").GetComponent<Button>();
        CloseFullscreenBtn = FullscreenPreviewBroad.Find("CloseBtn").GetComponent<Button>();
        FOVValue_fullscreen = FullscreenPreviewBroad.Find("FOVSettingPan/FOVValue").GetComponent<Text>();
        FOVSlider_fullscreen = FullscreenPreviewBroad.Find("FOVSettingPan/FOVSlider").GetComponent<Slider>();
        HeightSlider = CameraBottomSelector.Find("layout/PreviewBroad/HeightPan/Slider").GetComponent<Slider>();

        // DelCamPanel is the scene node named ConfirmDelCamPanel. Its buttons close it or delete
        // the camera.
        AddCamPanel = CameraSet.Find("AddCamPanel");
        DelCamPanel = CameraSet.Find("ConfirmDelCamPanel");

        // The hit messages and first-run hints are direct children of Portrait.
        HitWallMeg = Portrait.Find("HitWallMeg");
        HitOuterMeg = Portrait.Find("HitOuterMeg");

        FirstHintMeg = Portrait.Find("FirstHintMeg");

        FirstStyleHintMeg = Portrait.Find("FirstStyleHintMeg");

        HitWindowMeg = Portrait.Find("HitWindowMeg");

        // CurtainPanel is under BotBG. Its five buttons map to mount points 0 to 2, removal and
        // ActiveCurtain.
        CurtainPanel = MaterialBottomSelector.Find("CurtainPanel");

        #endregion. 
        // createController is inherited from View. Right after it, _myController is read and cast
        // to DesignController, and the explicit cast throws InvalidCastException if it holds
        // another type.
        createController("Design");

        // The sub-controller is kept in a protected field for the camera listeners. It is also
        // handed to dc.cameraSetController, so the design controller and this view share one
        // instance.
        _setCameraController = (SetCameraSubController)createSubController("SetCamera", false);
        // dc is a local captured by every lambda below. Those closures keep this instance even if
        // _myController is reassigned later.
        DesignController dc = (DesignController)_myController;
        dc.cameraSetController = _setCameraController;

        #region BathroomFurnitureSetting
        // This local transform is captured by the three category lambdas. Each click looks its
        // child up again by name and passes it to ActiveBathroomFurnitureCat with true.
        Transform BathroomFurnitureCatBtnContent = BathroomFurnitureCatScroll.Find("Viewport/Content");
        BathroomFurnitureCatBtnContent.Find("Toilet").GetComponent<Button>().onClick.AddListener(() => { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Toilet"), true); });
        BathroomFurnitureCatBtnContent.Find("Basin").GetComponent<Button>().onClick.AddListener(() => { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Basin"), true); });
        BathroomFurnitureCatBtnContent.Find("Tub").GetComponent<Button>().onClick.AddListener(() => { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Tub"), true); });

        // The direction strings "Up", "Down", "Right" and "Left" are passed as-is.
        // FurnitureControlPanel's snap buttons use the same four strings with
        // FurnitureSnapDirection.
        SnapWallPanel.Find("UpBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ToiletSnapDirection("Up"); });
        SnapWallPanel.Find("DownBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ToiletSnapDirection("Down"); });
        SnapWallPanel.Find("RightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ToiletSnapDirection("Right"); });
        SnapWallPanel.Find("LeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ToiletSnapDirection("Left"); });
        #endregion.

        #region FurnitureSetting
        // Enumerating a Transform walks its direct children as they exist now, so a category
        // button added later gets no listener here. Each child must carry a Button, or the null
        // from GetComponent throws on AddListener.
        foreach (Transform furnitureCatBtn in FurnitureCatConent)
        {
            furnitureCatBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Since C# 5 each foreach iteration has its own variable, so every lambda passes
                // the button it was created for and not the last one.
                dc.ActiveFurntiureCat(furnitureCatBtn);
            });
        }


        #endregion.

        #region MaterialSetting
        // Info and search open and close through dc. SearchCurrent runs on every edit of the
        // search field with the field's full current text.
        MaterialInfoBtn.onClick.AddListener(() => { dc.ShowInfo(); });
        MaterialInfoCloseBtn.onClick.AddListener(() => { dc.HideMaterialInfo(); });
        SearchBtn.onClick.AddListener(() => { dc.SetSearchPanel(true); });
        MaterialSearchIF.onValueChanged.AddListener((string a) =>
        {
            dc.SearchCurrent(MaterialSearchIF.text);
        });
        SearchCloseBtn.onClick.AddListener(() => { dc.SetSearchPanel(false); });
        CloseSearchBtn.onClick.AddListener(() => { dc.SetSearchPanel(false); });
        // Assigning InputField.text raises onValueChanged, so clearing the field also calls
        // SearchCurrent with an empty string.
        CleanSerachBtn.onClick.AddListener(() => { MaterialSearchIF.text = ""; });
        // ToStep receives 0 from BackBtn and FlatBtn, 1 from CameraBackBtn and DesignBtn, 99 from
        // CameraBtn, and 999 from StyleBtn.
        BackBtn.onClick.AddListener(() => { dc.ToStep(0); });
        closeCameraHintMegBtn.onClick.AddListener(() => { dc.CloseCameraHint(); });
        closeRenderHintMegBtn.onClick.AddListener(() => { dc.CloseRenderHint(); });

        // Close only hides the message, Confirm quits the scene, and Save calls SaveAndQuit.
        ConfirmQuitMeg.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetConfirmQuitMeg(false); });
        ConfirmQuitMeg.Find("ConfirmBtn").GetComponent<Button>().onClick.AddListener(() => { dc.QuitScene(); });
        ConfirmQuitMeg.Find("SaveBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SaveAndQuit(); });
        #endregion.

        #region CameraSetting
        // The camera step's back button returns to step 1, Next calls SaveSetting, and Finish
        // calls Render.
        CameraBackBtn.onClick.AddListener(() => { dc.ToStep(1); });
        CameraNextBtn.onClick.AddListener(() => { dc.SaveSetting(); });
        FinishBtn.onClick.AddListener(() => { dc.Render(); });

        // RemoveBtn only opens the delete confirmation. The actual removal happens from
        // DelCamPanel's DetelBtn.
        RemoveBtn.onClick.AddListener(() => { _setCameraController.SetDelCamPanel(true); });
        // The float slider value is truncated by the int cast, so 59.8 becomes 59. The lambda
        // ignores its parameter and reads the slider's value instead.
        FOVSlider.onValueChanged.AddListener((float a) => { _setCameraController.SetCameraFOV((int)FOVSlider.value); });
        FOVSlider_fullscreen.onValueChanged.AddListener((float a) => { _setCameraController.SetCameraFOV((int)FOVSlider_fullscreen.value); });

        // normalBtn and 360Btn both call CreateCam and differ only in the bool: false for normal,
        // true for 360.
        AddCamPanel.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.SetCreateCamPanel(false); });
        AddCamPanel.Find("normalBtn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.CreateCam(false); });
        AddCamPanel.Find("360Btn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.CreateCam(true); });

        DelCamPanel.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.SetDelCamPanel(false); });
        DelCamPanel.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.SetDelCamPanel(false); });
        // The delete button removes the camera first and then closes the panel. Close and Cancel
        // only close it.
        DelCamPanel.Find("DetelBtn").GetComponent<Button>().onClick.AddListener(() => { _setCameraController.RemoveCamera(); _setCameraController.SetDelCamPanel(false); });

        // Both size fields share this body. When editing ends in either field, both texts are
        // parsed, and SetCameraSize runs only if both are integers. For example, "1920" and "1080"
        // call SetCameraSize(1920, 1080), while "1920" with an empty or "19.5" height does
        // nothing.
        HeightIF.onEndEdit.AddListener((string a) => { int w, h; if (int.TryParse(WidthIF.text, out w) && int.TryParse(HeightIF.text, out h)) _setCameraController.SetCameraSize(w, h); });
        WidthIF.onEndEdit.AddListener((string a) => { int w, h; if (int.TryParse(WidthIF.text, out w) && int.TryParse(HeightIF.text, out h)) _setCameraController.SetCameraSize(w, h); });

        // Fullscreen open and close both go through SetFullScene with true or false.
        FullscreenBtn.onClick.AddListener(() => { _setCameraController.SetFullScene(true); });
        CloseFullscreenBtn.onClick.AddListener(() => { _setCameraController.SetFullScene(false); });
        #endregion.
        #region  function check
        // Close and Cancel both hide the function message through SetFunctionMeg(false).
        FunctionConfirmMeg.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetFunctionMeg(false); });
        FunctionConfirmMeg.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetFunctionMeg(false); });
        #endregion.
        #region Content Scroll
        // GetComponentInParent looks from the content upward for the nearest ScrollRect. On every
        // scroll change, each child's RectTransform position is tested as a screen point, with no
        // camera, against the content's parent rect (the viewport). Buttons inside start their
        // texture download and the rest stop it. Children without a MaterialBtn are skipped.
        MaterialBtnConent.GetComponentInParent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            foreach (Transform btn in MaterialBtnConent)
            {
                // Only the button's pivot position is tested. A button that is partly visible
                // counts as inside or outside depending on where its pivot falls.
                if (RectTransformUtility.RectangleContainsScreenPoint(MaterialBtnConent.parent.GetComponent<RectTransform>(), btn.GetComponent<RectTransform>().position))
                {
                    if (btn.GetComponent<MaterialBtn>())
                    {
                        btn.GetComponent<MaterialBtn>().DownloadMaterialTexture();
                    }
                }
                else
                {
                    if (btn.GetComponent<MaterialBtn>())
                    {
                        btn.GetComponent<MaterialBtn>().StopDownloadTexture();
                    }
                }
            }
        });

        // This is the furniture version of the visibility pass, calling DownloadIcon or
        // StopDownloadIcon. It looks up BtnScroll and its ScrollRect again on each callback and
        // for each button.
        FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            foreach (Transform btn in FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content.parent.GetComponent<RectTransform>(), btn.GetComponent<RectTransform>().position))
                {
                    if (btn.GetComponent<FurnitureBtn>())
                    {
                        btn.GetComponent<FurnitureBtn>().DownloadIcon();
                    }
                }
                else
                {
                    if (btn.GetComponent<FurnitureBtn>())
                    {
                        btn.GetComponent<FurnitureBtn>().StopDownloadIcon();
                    }
                }
            }
        });


        #endregion.
        // On every page change of the style snap, the slide is updated first. Then the style for
        // CurrentPanel is applied with true. The Apply button instead passes -1 and false.
        StyleScroll.onPanelChanged.AddListener(() =>
        {
            dc.UpdateStyleSlide(true);
            dc.ApplyStyle(StyleScroll.CurrentPanel, true);
        });
        StyleBottom.Find("ApplyBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ApplyStyle(-1, false); });

        #region HeaderButton

        // FlatBtn always calls ToStep(0). The other three call ToStep only while their own
        // "highlight" child is inactive, so clicking the step already highlighted does nothing.
        FlatBtn.onClick.AddListener(() => { dc.ToStep(0); });
        StyleBtn.onClick.AddListener(() => { if (!StyleBtn.transform.Find("highlight").gameObject.activeSelf) dc.ToStep(999); });
        DesignBtn.onClick.AddListener(() => { if (!DesignBtn.transform.Find("highlight").gameObject.activeSelf) dc.ToStep(1); });
        CameraBtn.onClick.AddListener(() => { if (!CameraBtn.transform.Find("highlight").gameObject.activeSelf) dc.ToStep(99); });
        #endregion.

        // These string keys go to SwitchDesignElement as written, including "groudline" and
        // "falseceiling", so they must match exactly what the controller compares against.
        MatBtn.onClick.AddListener(() => { dc.SwitchDesignElement("material"); });
        ToiletBtn.onClick.AddListener(() => { dc.SwitchDesignElement("toilet"); });
        FurnitureBtn.onClick.AddListener(() => { dc.SwitchDesignElement("furniture"); });
        WindowBtn.onClick.AddListener(() => { dc.SwitchDesignElement("window"); });
        DoorBtn.onClick.AddListener(() => { dc.SwitchDesignElement("door"); });
        FalseCeilingBtn.onClick.AddListener(() => { dc.SwitchDesignElement("falseceiling"); });
        GroundLineBtn.onClick.AddListener(() => { dc.SwitchDesignElement("groudline"); });

        FloorBtn.onClick.AddListener(() => { dc.SwitchFocusFlatStructure("floor"); });
        WallBtn.onClick.AddListener(() => { dc.SwitchFocusFlatStructure("wall"); });

        #region Floor&Wall Pop btn
        // Plain popup menus pass a single key. The _Full floor and ceiling variants pass true as
        // the second argument for material, and _Full menus use "furniture_pop" and "structure"
        // with true. The _Full wall MatBtn calls with the key alone.
        PopupMenu_Floor.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("material"); });
        PopupMenu_Floor_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("material", true); });
        PopupMenu_Wall.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("material"); });
        PopupMenu_Wall_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("material"); });

        PopupMenu_Floor.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture"); });
        PopupMenu_Floor_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture_pop", true); });
        PopupMenu_Wall_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture_pop", true); });
        PopupMenu_Wall.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture"); });

        // The StruBG buttons of the full floor menu forward to the door, window, falseceiling and
        // groudline elements without the extra flag.
        PopupMenu_Floor_Full.Find("BG/StruBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("structure", true); });
        PopupMenu_Floor_Full.Find("StruBG/doorBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("door"); });
        PopupMenu_Floor_Full.Find("StruBG/windowBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("window"); });
        PopupMenu_Floor_Full.Find("StruBG/falseCeilingBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("falseceiling"); });
        PopupMenu_Floor_Full.Find("StruBG/skirtingBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("groudline"); });

        // On both floor menus, the move button calls CameraToRoomCenter.
        PopupMenu_Floor.Find("BG/MoveBtn").GetComponent<Button>().onClick.AddListener(() => { dc.CameraToRoomCenter(); });
        PopupMenu_Floor_Full.Find("BG/MoveBtn").GetComponent<Button>().onClick.AddListener(() => { dc.CameraToRoomCenter(); });
        #endregion.

        #region Furniture pop btn
        // Furniture.SelectedFurniture is read when the click happens, so something must be
        // selected by then, or the member access throws on null. The copy passes that furniture's
        // FollowFurnitureBtn, null, and the furniture itself to CurrentRoom.AddNewFurniture.
        PopupMenu_Furniture.Find("BG/CopyBtn").GetComponent<Button>().onClick.AddListener(() => { dc.CurrentRoom.AddNewFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn, null, Furniture.SelectedFurniture); });

        PopupMenu_Furniture_Full.Find("BG/InfoBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("infoFuniture"); });
        PopupMenu_Furniture_Full.Find("BG/CopyBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("copyFuniture", true); });
        PopupMenu_Furniture_Full.Find("BG/CopyBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("copyFuniture", true); });
        // Near and mirror copies add a fourth string argument, "near" or "mirror", to the same
        // AddNewFurniture call.
        PopupMenu_Furniture_Full.Find("CopyBG/nearBtn").GetComponent<Button>().onClick.AddListener(() => { dc.CurrentRoom.AddNewFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn, null, Furniture.SelectedFurniture, "near"); });
        PopupMenu_Furniture_Full.Find("CopyBG/mirrorBtn").GetComponent<Button>().onClick.AddListener(() => { dc.CurrentRoom.AddNewFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn, null, Furniture.SelectedFurniture, "mirror"); });
        PopupMenu_Furniture_Full.Find("BG/SettingBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("settingFuniture"); });
        // Replace on both furniture menus passes the selected furniture's FollowFurnitureBtn to
        // PreReplaceFurniture.
        PopupMenu_Furniture_Full.Find("BG/ReplaceBtn").GetComponent<Button>().onClick.AddListener(() => { dc.PreReplaceFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn); });

        // Removal calls Remove on the selected furniture first, then hides the plain furniture
        // popup.
        PopupMenu_Furniture.Find("BG/RemoveBtn").GetComponent<Button>().onClick.AddListener(() => { Furniture.SelectedFurniture.Remove(); PopupMenu_Furniture.gameObject.SetActive(false); });
        PopupMenu_Furniture.Find("BG/ReplaceBtn").GetComponent<Button>().onClick.AddListener(() => { dc.PreReplaceFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn); });
        #endregion.

        #region Ceiling pop btn
        // Ceiling menus reuse the falseceiling, furniture, material, furniture_pop and structure
        // keys. The full variant adds true wherever it opens a sub-choice.
        PopupMenu_Ceiling.Find("BG/FalseCeilingBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("falseceiling"); });
        PopupMenu_Ceiling.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture"); });
        PopupMenu_Ceiling_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("material", true); });
        PopupMenu_Ceiling_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture_pop", true); });
        PopupMenu_Ceiling_Full.Find("BG/StruBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("structure", true); });
        PopupMenu_Ceiling_Full.Find("StruBG/falseCeilingBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("falseceiling"); });
        PopupMenu_Ceiling.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("furniture"); });

        #endregion
        #region Window pop btn
        // The window popup opens either the window category or the curtain element.
        PopupMenu_Window.Find("BG/StyleBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("window_cat"); });
        PopupMenu_Window.Find("BG/CurtainBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("curtain"); });

        #endregion
        #region Camera View
        // 2D and 3D each switch only when their own highlight is inactive. The two doll-house
        // buttons act only while Cam3DBtn's highlight is inactive. They pass (false) for all rooms
        // and (false, true) for the current room. The aerial button always calls
        // ChangeCamDollHouse(true, true).
        Cam2DBtn.onClick.AddListener(() => { if (!Cam2DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamView("2d"); });
        Cam3DBtn.onClick.AddListener(() => { if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamView("3d"); });
        Doll_AllRoomBtn.onClick.AddListener(() => { if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamDollHouse(false); });
        Doll_CurrentRoomBtn.onClick.AddListener(() => { if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamDollHouse(false,true); });
        CamAerialBtn.onClick.AddListener(() => { dc.ChangeCamDollHouse(true, true); });
        #endregion.
        #region Measurement
        // Each measurement toggle passes the negation of its "hightlight" child's state. An
        // inactive highlight asks to turn measurement on, and an active one asks to turn it off.
        FurnitureMeaurementBtn.onClick.AddListener(() => { dc.SwitchFurnitureMeaurement(!FurnitureMeaurementBtn.transform.Find("hightlight").gameObject.activeSelf); });
        WallMeaurementBtn.onClick.AddListener(() => { dc.SwitchWalleMeaurement(!WallMeaurementBtn.transform.Find("hightlight").gameObject.activeSelf); });
        // The price button toggles pricing off when its highlight is active and on otherwise. The
        // window's close button always turns it off.
        PriceBtn.onClick.AddListener(() => {
            if (PriceBtn.transform.Find("highlight").gameObject.activeSelf)
                dc.Pricing(false);
            else
                dc.Pricing(true);
        });
        PricingWindow.Find("close").GetComponent<Button>().onClick.AddListener(() => { dc.Pricing(false); });

        // When discount editing ends, this text is copied into the PricingWindow reached through
        // dc.dlc.dlv, only if the two differ. Accounting then runs in either case.
        PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().onEndEdit.AddListener((string a) =>
        {
            if (dc.dlc.dlv.PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text != PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text)
            {
                dc.dlc.dlv.PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text = PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text;
            }
            dc.Accounting();
        });
        #endregion

        #region Apply ways
        // Each mode button (This, All, Group) has a "Highlight" twin that sends None, so clicking
        // the highlighted version clears the mode. The ceiling panel has only This and Group and
        // no twins.
        ApplyWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyWayPanel.Find("ThisBtnHighlight").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyWayPanel.Find("ApplyToThisRoomBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.All); });
        ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });
        ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });

        ApplyCeilingWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });

        ApplyFloorWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyFloorWayPanel.Find("ThisBtnHighlight").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });
        ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        #endregion.

        // Furniture snapping reuses the four direction strings, sent to FurnitureSnapDirection.
        FurnitureControlPanel.Find("SnapWallPanel/UpBtn").GetComponent<Button>().onClick.AddListener(() => { dc.FurnitureSnapDirection("Up"); });
        FurnitureControlPanel.Find("SnapWallPanel/DownBtn").GetComponent<Button>().onClick.AddListener(() => { dc.FurnitureSnapDirection("Down"); });
        FurnitureControlPanel.Find("SnapWallPanel/LeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.FurnitureSnapDirection("Left"); });
        FurnitureControlPanel.Find("SnapWallPanel/RightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.FurnitureSnapDirection("Right"); });

        PopupWindow.Find("close").GetComponent<Button>().onClick.AddListener(() => { dc.SetPopupWindow(false); });
        // Same toggle pattern as the price button: an active highlight turns the directional light
        // off, otherwise it is turned on. The point light button below works the same way.
        DirectLightBtn.onClick.AddListener(() =>
         {
             if (DirectLightBtn.transform.Find("highlight").gameObject.activeSelf)
                 dc.SetDirectLight(false);
             else
                 dc.SetDirectLight(true);
         });
        PointLightBtn.onClick.AddListener(() =>
        {
            if (PointLightBtn.transform.Find("highlight").gameObject.activeSelf)
                dc.SetPointLight(false);
            else
                dc.SetPointLight(true);
        });



        #region Scroll Btn Appear
        // The arrows follow horizontalNormalizedPosition. The left arrow hides at or below 0 and
        // the right arrow hides at 0.99 or above. For example, 0.5 shows both arrows, while 0.995
        // hides the right one. Elastic scrolling can push the value past either end, and the
        // comparisons cover that.
        MaterialBtnScroll.GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = MaterialBtnScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                MaterialBtnScroll.Find("ToLeftBtn").gameObject.SetActive(false);
            else
                MaterialBtnScroll.Find("ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                MaterialBtnScroll.Find("ToRightBtn").gameObject.SetActive(false);
            else
                MaterialBtnScroll.Find("ToRightBtn").gameObject.SetActive(true);
        });

        // Furniture, window, door, false ceiling and ground line repeat the same logic on their
        // BtnScroll child, with the arrows found under BtnScroll.
        FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                FurnitureScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            else
                FurnitureScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                FurnitureScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            else
                FurnitureScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
        });

        WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                WindowScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            else
                WindowScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                WindowScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            else
                WindowScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
        });

        DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                DoorScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            else
                DoorScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                DoorScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            else
                DoorScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
        });

        FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            else
                FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                FalseCeilingScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            else
                FalseCeilingScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
        });

        GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                GroundLineScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            else
                GroundLineScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 0.99f)
                GroundLineScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            else
                GroundLineScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
        });



        // The bathroom scroll keeps its arrows directly under itself and hides the right arrow
        // only at 1 or above, not 0.99.
        BathroomPatternScroll.GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 a) =>
        {
            float nomalPosition = BathroomPatternScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition;

            if (nomalPosition <= 0)
                BathroomPatternScroll.Find("ToLeftBtn").gameObject.SetActive(false);
            else
                BathroomPatternScroll.Find("ToLeftBtn").gameObject.SetActive(true);

            if (nomalPosition >= 1)
                BathroomPatternScroll.Find("ToRightBtn").gameObject.SetActive(false);
            else
                BathroomPatternScroll.Find("ToRightBtn").gameObject.SetActive(true);
        });

        // Each arrow passes a direction string and its ScrollRect's content to ScrollContent.
        // Showing or hiding the arrows is left to the scroll listeners above.
        MaterialBtnScroll.Find("ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", MaterialBtnScroll.GetComponent<ScrollRect>().content); });
        MaterialBtnScroll.Find("ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", MaterialBtnScroll.GetComponent<ScrollRect>().content); });

        FurnitureScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        FurnitureScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        WindowScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        WindowScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });

        DoorScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        DoorScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });

        FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        FalseCeilingScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });

        GroundLineScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        GroundLineScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });

        BathroomPatternScroll.Find("ToLeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Left", BathroomPatternScroll.GetComponent<ScrollRect>().content); });
        BathroomPatternScroll.Find("ToRightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ScrollContent("Right", BathroomPatternScroll.GetComponent<ScrollRect>().content); });
        #endregion.
        #region Pattern Way BtnPanel
        // PatternWayBtnContent is assigned here, not in the find block. The first argument is 6,
        // 7, 8 for the horizontal row, 3, 4, 5 for vertical and 9, 10, 11 for slope. The second
        // runs 0 to 8 in button order, so "random-vertical" sends (4, 4).
        PatternWayBtnContent = PatternWayBtnPanel.Find("Scroll/Viewport/Content");
        PatternWayBtnContent.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(6, 0); });
        PatternWayBtnContent.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(7, 1); });
        // Find compares names literally, so the space in "staggered_horizontal 6-8" must match the
        // scene object's name exactly.
        PatternWayBtnContent.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(8, 2); });
        PatternWayBtnContent.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(3, 3); });
        PatternWayBtnContent.Find("random-vertical").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(4, 4); });
        PatternWayBtnContent.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(5, 5); });
        PatternWayBtnContent.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(9, 6); });
        PatternWayBtnContent.Find("random-slope").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(10, 7); });
        PatternWayBtnContent.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(11, 8); });

        // The same nine mappings are bound on PatternContent, so both pattern lists produce
        // identical SetMaterialPattern calls.
        PatternContent.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(6, 0); });
        PatternContent.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(7, 1); });
        PatternContent.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(8, 2); });
        PatternContent.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(3, 3); });
        PatternContent.Find("random-vertical").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(4, 4); });
        PatternContent.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(5, 5); });
        PatternContent.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(9, 6); });
        PatternContent.Find("random-slope").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(10, 7); });
        PatternContent.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(() => { dc.SetMaterialPattern(11, 8); });
        #endregion
        #region FalseCeilingScrollBtn
        // "remove" turns the false ceiling off. Each numbered button starts GenFalseCeiling as a
        // coroutine on this view with its own number and 300. Because the coroutine runs on this
        // MonoBehaviour, it stops if this GameObject is deactivated or destroyed.
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/remove").GetComponent<Button>().onClick.AddListener(() => { dc.ToggleFalseCeiling(false); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/100").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(dc.GenFalseCeiling(false, 100, 300)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/200").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(dc.GenFalseCeiling(false, 200, 300)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/300").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(dc.GenFalseCeiling(false, 300, 300)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/400").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(dc.GenFalseCeiling(false, 400, 300)); });
        // Every non-"remove" child gets a second listener that turns off all other "highlight"
        // children and then turns on its own. This keeps at most one size highlighted. Each of
        // these children must have a "highlight" child.
        foreach (Transform tf in FalseCeilingScroll.Find("BtnScroll/Viewport/Content"))
        {
            if (tf.name != "remove")
            {
                tf.GetComponent<Button>().onClick.AddListener(() =>
                {
                    foreach (Transform tf2 in FalseCeilingScroll.Find("BtnScroll/Viewport/Content"))
                    {
                        if (tf2.name != "remove")
                        {
                            tf2.transform.Find("highlight").gameObject.SetActive(false);
                        }
                    }
                    tf.transform.Find("highlight").gameObject.SetActive(true);
                });
            }
        }
        #endregion.
        #region WindowScrollBtn
        // The window category scroll's two buttons use the same keys as the window popup menu.
        WindowScroll.Find("CatScroll/Viewport/Content/WindowCatBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SwitchDesignElement("window_cat"); });
        WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponent<Button>().onClick.AddListener(() => {  dc.SwitchDesignElement("curtain"); });
        #endregion.
        #region CurtainPanel
        // Curtain mount points are indexed 0, 1 and 2 for the left, center and right buttons.
        CurtainPanel.Find("LeftBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetCurtainMountPoint(0); });
        CurtainPanel.Find("CenterBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetCurtainMountPoint(1); });
        CurtainPanel.Find("RightBtn").GetComponent<Button>().onClick.AddListener(() => { dc.SetCurtainMountPoint(2); });
        CurtainPanel.Find("RemoveBtn").GetComponent<Button>().onClick.AddListener(() => { dc.RemoveCurtain(); });
        CurtainPanel.Find("ActionBtn").GetComponent<Button>().onClick.AddListener(() => { dc.ActiveCurtain(); });
        #endregion.
        // Toggle.onValueChanged passes the new state, and it also fires when isOn is set from
        // code. The ground line "remove" button calls ToggleGroundLine(false) directly without
        // changing the Toggle.
        FalseCeilingScroll.Find("Toggle").GetComponent<Toggle>().onValueChanged.AddListener((bool value) => { dc.ToggleFalseCeiling(value); });
        GroundLineScroll.Find("Toggle").GetComponent<Toggle>().onValueChanged.AddListener((bool value) => { dc.ToggleGroundLine(value); });

        GroundLineScroll.Find("BtnScroll/Viewport/Content/remove").GetComponent<Button>().onClick.AddListener(() => { dc.ToggleGroundLine(false); });
        // HideUI receives the highlight state itself: true when the "hightlight" child is active,
        // false when it is not.
        HideUIBtn.onClick.AddListener(() =>
        {
            if (HideUIBtn.transform.Find("hightlight").gameObject.activeSelf)
            {
                dc.HideUI(true);
            }
            else
            {
                dc.HideUI(false);
            }
        });
        // Every edit to the project name is copied into the matching field of the
        // Design_LandscapeView on this GameObject, and that component must exist or the access
        // throws. Assigning text raises onValueChanged, so the inequality check keeps a matching
        // listener on the landscape side from bouncing the value back forever.
        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().onValueChanged.AddListener((string a) =>
        {
            if (GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text)
            {
                GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text;
            }
        });

        // Same mirroring for the client name field.
        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().onValueChanged.AddListener((string a) =>
        {
            if(GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text)    
            {
                GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text;
            }
        });

        // Same mirroring for the contact field.
        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().onValueChanged.AddListener((string a) =>
       {
           if (GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text)
           {
               GetComponent<Design_LandscapeView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text;
           }
       });
    }

    #region variable
    /// <summary>
    /// The three step roots sit under Portrait/Group and are assigned in Start.
    /// </summary>
    public Transform MaterialSet;
    public Transform FurnitureSet;
    public Transform CameraSet;
    public Transform MaterialCatScroll;
    public Transform MaterialBtnScroll;
    public Transform FurnitureScroll;
    public Transform FurnitureScrollHighlight;
    public Transform BathroomPatternScroll;
    public Transform BathroomFurnitureCatScroll;
    public Transform KitchenPatternScroll;
    public Transform WindowScroll;
    public Transform DoorScroll;
    public Transform FalseCeilingScroll;
    public Transform GroundLineScroll;

    public Transform MaterialCatConent;
    public Transform FurnitureCatConent;

    public Transform MaterialBtnConent;
    public Transform ColorBtnConent;
    public Transform MaterialBottomSelector;

    public Transform CameraBottomSelector;
    public Transform ProjectSettingPanel;
    public Transform StyleBottom;
    /// <summary>
    /// Assigned in Start from StyleBot/ContentSlide. Its CurrentPanel index is what ApplyStyle
    /// receives when the page changes.
    /// </summary>
    public SimpleScrollSnap StyleScroll;
    public Button MaterialInfoBtn;
    public Button MaterialInfoCloseBtn;
    public Button CamBtn;
    public Button CamCloseBtn;
    public Button SearchBtn;
    public Button SearchCloseBtn;

    /// <summary>
    /// Selection indicators for the category scrolls, each found beside or inside its scroll.
    /// </summary>
    public Transform MaterialCatSelectedBall;
    public Transform FurnitureCatSelectBall;
    public Transform BathroomFurnitureCatBall;
    public Transform FurnitureCatBall;


    /// <summary>
    /// ProgressTitle and CurrentRoomText come from MaterialSet's TopBG, and ProgressPercent from
    /// the FlowBar.
    /// </summary>
    public Text ProgressTitle;
    public Text ProgressPercent;
    public Text CurrentRoomText;

    public Transform ConfirmQuitMeg;

    public Transform MaterialConent;
    public Transform FurnitureConent;

    public Transform MaterialInfo;

    public Transform SetCameraHintMeg;
    public Transform RenderHintMeg;

    public Transform HitWallMeg;
    public Transform HitOuterMeg;
    public Transform HitWindowMeg;

    public Transform FirstHintMeg;
    public Transform FirstStyleHintMeg;

    public Button BackBtn;
    public Button closeCameraHintMegBtn;
    public Button CameraBackBtn;
    public Button CameraNextBtn;
    public Button FinishBtn;
    public Button closeRenderHintMegBtn;

    public Transform UseCoinPan;
    public Transform BottomPivot;
    public Transform BottomPivot2;
    public Transform BottomPivot_under;

    public Transform PatternContent;
    public Transform WallScroll;
    public Transform WallContent;
    public Transform ApplyMatToOtherRoomPanel;
    public Transform FunctionConfirmMeg;
    public Transform FunctionConfirmPivot;

    public Transform FadeTitle;
    public Transform WallTag;

    public Transform SearchPanel;
    public Transform SearchPanelPivot;
    public Transform SnapWallPanel;
    public InputField MaterialSearchIF;
    public Button CloseSearchBtn;
    public Button CleanSerachBtn;


    public Transform BathroomTutorialSlide;
    public Transform CoolDownBlock;

    public Transform LoadingPanel;
    
    public Transform SelectRoomPanel;
    public Transform FurnitureControlPanel;

    public Button HideUIBtn;

    public Transform FlowBar;
    public Button FlatBtn;
    public Button DesignBtn;
    public Button CameraBtn;
    public Button StyleBtn;

    public Transform DesingElementPanel;
    public Button MatBtn;
    public Button ToiletBtn;
    public Button FurnitureBtn;
    public Button WindowBtn;
    public Button DoorBtn;
    public Button FalseCeilingBtn;
    public Button GroundLineBtn;

    public Transform FlatStructureUIMount;

    public Transform ApplyWayPanel;
    public Transform ApplyCeilingWayPanel;
    public Transform ApplyFloorWayPanel;
    public Transform PatternWayBtnPanel;
    /// <summary>
    /// Set in Start just before the pattern listeners that are bound through it.
    /// </summary>
    public Transform PatternWayBtnContent;
    public Transform RoomBtnListContent;

    public Transform FlatStructureSwitchPanel;
    public Transform PopupMenu_Floor;
    public Transform PopupMenu_Wall;
    public Transform PopupMenu_Furniture;
    public Transform PopupMenu_Ceiling;
    public Transform PopupMenu_Window;
    public Transform PopupMenu_Floor_Full;
    public Transform PopupMenu_Wall_Full;
    public Transform PopupMenu_Furniture_Full;
    public Transform PopupMenu_Ceiling_Full;
    public Transform PopupWindow;

    public Button FloorBtn;
    public Button WallBtn;

    public Transform CamBtnPanel;
    public Transform DollHouseSettingPanel;
    public Transform ClickDoorHint;
    public Transform ClickWindowHint;
    public Transform LockFurnitureHint;

    public Button Cam2DBtn;
    public Button Cam3DBtn;
    public Button CamAerialBtn;

    public Button Doll_AllRoomBtn;
    public Button Doll_CurrentRoomBtn;

    public Button FurnitureMeaurementBtn;
    public Button WallMeaurementBtn;

    public Transform JoysickGu;

    public Transform FurnitureWindow;
    #endregion
    /// <summary>
    /// Created in Start by createSubController and shared with DesignController through
    /// dc.cameraSetController. The camera listeners call it directly.
    /// </summary>
    protected SetCameraSubController _setCameraController;
    public Transform CameraScrollContent;
    public Transform PreviewTitle;
    public Transform SizeSettingPan;
    public Transform FOVSettingPan;

    public Button SizeBtn;
    public Button FOVBtn;
    public Button RemoveBtn;

    public Button FullscreenBtn;
    public Button CloseFullscreenBtn;

    /// <summary>
    /// The inline and fullscreen FOV sliders both drive SetCameraFOV. HeightSlider is only looked
    /// up in Start.
    /// </summary>
    public Slider FOVSlider;
    public Slider FOVSlider_fullscreen;
    public Slider HeightSlider;
    public Text FOVValue;
    public Text FOVValue_fullscreen;
    /// <summary>
    /// Parsed together whenever editing ends in either field, so a size is sent only when both hold
    /// integers.
    /// </summary>
    public InputField HeightIF;
    public InputField WidthIF;
    public RawImage CameraPreview;
    public Transform FullscreenPreviewBroad;

    public Transform AddCamPanel;
    public Transform DelCamPanel;

    public Transform CurtainPanel;
    public Transform BlockPanel;
    public Transform SaveBlockPanel;

    public Button PriceBtn;

    public Transform PricingWindow;

    public Button DirectLightBtn;
    public Button PointLightBtn;
}
