/*
 * Connects the landscape design screen's UI hierarchy to the design controllers. Start first
 * resolves the UI references by path under the "Landscape" child. It then creates the
 * "Design_Landscape" controller and the "SetCamera_Landscape" sub-controller, and registers click,
 * scroll and edit listeners that forward to DesignController (through dc) or to
 * SetCameraSubController. It ends by applying the current language through UpdateLang.
 * _setCameraController is looked up on "ControllerContainer" on every access, and dc is too unless
 * a value has been assigned to it. Many toggles keep their on/off state only in whether a
 * "highlight" child is active, and the handlers read that state to decide what to request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Start overwrites every field it assigns with a path lookup, so for those fields an Inspector
/// value does not outlast Start. Fields that Start never assigns, such as MaterialConent,
/// FurnitureConent, WallScroll and WallContent, keep whatever they were given elsewhere.
/// </summary>
public class Design_LandscapeView: View
{
    /// <summary>
    /// MaterialSet, FurnitureSet and CameraSet are the three groups under "Landscape/Group". Most
    /// other references are found relative to one of them, so each group has to be assigned before
    /// any of its children are looked up.
    /// </summary>
    public Transform MaterialSet, 
        FurnitureSet, 
        CameraSet, 
        MaterialCatScroll,
        MaterialBtnScroll, 
        FurnitureScroll, 
        FurnitureScrollHighlight,
        BathroomPatternScroll,
        BathroomFurnitureCatScroll, 
        KitchenPatternScroll,
        WindowScroll,
        DoorScroll,
        FalseCeilingScroll,
        GroundLineScroll,
        MaterialCatConent,
        FurnitureCatConent,
        MaterialBtnConent,
        ColorBtnConent, 
        MaterialBottomSelector,
        CameraBottomSelector,
        ProjectSettingPanel,
        StyleBottom;
    /// <summary>
    /// This carousel's CurrentPanel index is the value that both the swipe listener and the apply
    /// button pass to ApplyStyle.
    /// </summary>
    public DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap StyleScroll;

    /// <summary>
    /// Start looks up all six of these under MaterialBottomSelector (the "BotBG" child of
    /// MaterialSet).
    /// </summary>
    public Button MaterialInfoBtn,
        MaterialInfoCloseBtn,
        CamBtn,
        CamCloseBtn,
        SearchBtn,
        SearchCloseBtn;

    /// <summary>
    /// These are the "SelectedBall" markers inside the category scrolls. This file only locates
    /// them and leaves their movement to other code.
    /// </summary>
    public Transform 
        MaterialCatSelectedBall,
        FurnitureCatSelectBall,
        BathroomFurnitureCatBall,
        FurnitureCatBall;

    /// <summary>
    /// ProgressTitle is the same "TopBG/Title" text that UpdateLang rewrites by path.
    /// ProgressPercent lives under FlowBar instead of MaterialSet.
    /// </summary>
    public Text
        ProgressTitle,
        ProgressPercent,
        CurrentRoomText;

    /// <summary>
    /// Most hint and hit messages are found directly under Landscape, not under Landscape/Group.
    /// </summary>
    public Transform 
        ConfirmQuitMeg,
        MaterialConent,
        FurnitureConent,
        MaterialInfo,
        SetCameraHintMeg,
        RenderHintMeg,
        HitWallMeg,
        HitOuterMeg,
        HitWindowMeg,
        QuickSaveMeg,
        FirstHintMeg,
        FirstStyleHintMeg;

    /// <summary>
    /// Each of these receives a listener in Start that forwards to dc, either to change step, close
    /// a hint or render.
    /// </summary>
    public Button 
        BackBtn, 
        closeCameraHintMegBtn,
        CameraBackBtn, 
        CameraNextBtn, 
        FinishBtn, 
        closeRenderHintMegBtn; 

    /// <summary>
    /// Start only locates the BottomPivot transforms. No handler in this file reads them.
    /// </summary>
    public Transform
        UseCoinPan,
        BottomPivot,
        BottomPivot2,
        BottomPivot_under,
        BottomPivot_land_under, 
        BottomPivot_normal_under,
        PatternContent,
        WallScroll,
        WallContent,
        ApplyMatToOtherRoomPanel,
        FunctionConfirmMeg,
        FunctionConfirmPivot,
        FadeTitle,
        WallTag,
        SearchPanel,
        SearchPanelPivot,
        SnapWallPanel;
    public InputField 
        MaterialSearchIF;
    public Button
        CloseSearchBtn,
        CleanSerachBtn;
    public Transform
        BathroomTutorialSlide,
        CoolDownBlock,
        LoadingPanel,
        SelectRoomPanel,
        FurnitureWindow,
        FurnitureControlPanel,
        FlowBar;
    /// <summary>
    /// These are the flow-bar step tabs. Each one has a "highlight" child whose active state marks
    /// the current step, and a click on an already highlighted tab is ignored.
    /// </summary>
    public Button
        FlatBtn,
        DesignBtn,
        CameraBtn,
        StyleBtn;
    public Transform
        DesingElementPanel;
    /// <summary>
    /// Each button sends a fixed key string to SwitchDesignElement. The keys must match the strings
    /// that method accepts, "groudline" included.
    /// </summary>
    public Button
        MatBtn,
        ToiletBtn,
        FurnitureBtn,
        WindowBtn,
        DoorBtn,
        FalseCeilingBtn,
        GroundLineBtn;
    /// <summary>
    /// The "_Full" popup menus carry more buttons (structure, copy, info and so on) than the
    /// compact menus of the same name.
    /// </summary>
    public Transform
        FlatStructureUIMount,
        ApplyWayPanel,
        ApplyCeilingWayPanel,
        ApplyFloorWayPanel,
        PatternWayBtnPanel,
        PatternWayBtnContent,
        RoomBtnListContent,
        FlatStructureSwitchPanel,
        PopupMenu_Floor,
        PopupMenu_Wall,
        PopupMenu_Furniture,
        PopupMenu_Ceiling,
        PopupMenu_Window,
        PopupMenu_Floor_Full,
        PopupMenu_Wall_Full,
        PopupMenu_Furniture_Full,
        PopupMenu_Ceiling_Full,
        PopupWindow;
    public Button
        FloorBtn,
        WallBtn;
    public Transform
        CamBtnPanel,
        DollHouseSettingPanel,
        ClickDoorHint,
        ClickWindowHint,
        LockFurnitureHint;
    /// <summary>
    /// Cam2DBtn and Cam3DBtn act only when their own "highlight" child is off. The doll-house
    /// buttons read Cam3DBtn's highlight to choose a mode.
    /// </summary>
    public Button
        Cam2DBtn,
        Cam3DBtn,
        CamAerialBtn,
        Doll_AllRoomBtn,
        Doll_CurrentRoomBtn,
        FurnitureMeaurementBtn,
        WallMeaurementBtn;
    /// <summary>
    /// Only UpdateLang reads this reference, to set the label on the joystick handle.
    /// </summary>
    public Transform 
        JoysickGu;

    /// <summary>
    /// There is no caching: each access searches the scene for "ControllerContainer" and fetches
    /// the component again. If that object is missing, the access throws NullReferenceException.
    /// </summary>
    protected SetCameraSubController _setCameraController
    {
        get { return GameObject.Find("ControllerContainer").GetComponent<SetCameraSubController>();}
    }

    /// <summary>
    /// When set, this holds an explicitly assigned controller that takes priority over the scene
    /// lookup in dc.
    /// </summary>
    private DesignController _dc;
    /// <summary>
    /// The getter returns _dc when it has been assigned. Otherwise it runs a scene search on every
    /// access and does not store the result, which lets handlers registered in Start reach the
    /// controller even if it appears later.
    /// </summary>
    public DesignController dc
    {
        get{
            if(_dc == null){
                return GameObject.Find("ControllerContainer").GetComponent<DesignController>();
            }else{return _dc;}
        }set{
            _dc = value;
        }
    }

    public Button
        OpenMinimapBtn;
    public Transform 
        MinimapView;

    public Transform
        CameraScrollContent,
        PreviewTitle,
        SizeSettingPan,
        FOVSettingPan;
    public Button
        SizeBtn,
        FOVBtn,
        RemoveBtn,
        FullscreenBtn,
        CloseFullscreenBtn;
    /// <summary>
    /// FOVSlider sits on the camera bottom bar and FOVSlider_fullscreen on the fullscreen preview.
    /// Both drive the same SetCameraFOV call.
    /// </summary>
    public Slider
        FOVSlider,
        FOVSlider_fullscreen,
        HeightSlider;
    public Text
        FOVValue,
        FOVValue_fullscreen;
    /// <summary>
    /// Both fields are read together whenever either one finishes editing, so the pair always
    /// reaches SetCameraSize as width and height.
    /// </summary>
    public InputField 
        HeightIF,
        WidthIF;
    public RawImage
        CameraPreview;
    public Transform
        FullscreenPreviewBroad;
    public Transform
        AddCamPanel,
        DelCamPanel;
    /// <summary>
    /// HideUIBtn and ShowUIBtn call the same HideUI method and differ only in its first argument.
    /// </summary>
    public Button
        HideUIBtn,
        ShowUIBtn,
        WallHideBtn,
        AINowBtn,
        QuickSaveBtn;
    public Transform
        CurtainPanel;
    public Button
        PriceBtn;
    public Transform
        PricingWindow;
    /// <summary>
    /// The direct and point light buttons toggle based on their "highlight" child. FShaderLightBtn
    /// always triggers the same call.
    /// </summary>
    public Button
        DirectLightBtn,
        PointLightBtn,
        FShaderLightBtn;

    public Transform
        LoadingRoll;
    public Transform 
        GoAIHint;

    /// <summary>
    /// Unity runs Start once, before the component's first frame update. When a path is missing,
    /// Find returns null and the next Find or GetComponent throws. That aborts the rest of Start,
    /// so none of the later listeners or the UpdateLang call take effect.
    /// </summary>
    private void Start()
    {
        // Every later lookup is relative to Landscape or to one of its descendants, so this
        // assignment has to come first.
        Landscape = transform.Find("Landscape");
        MaterialSet = Landscape.Find("Group/MaterialSet");
        MaterialCatScroll = MaterialSet.Find("BotBG/Layout/MaterialCatScroll");
        MaterialBtnScroll = MaterialSet.Find("BotBG/Layout/MaterialBtnScroll");
        BathroomPatternScroll = MaterialSet.Find("BotBG/BathroomPatternScroll");
        FurnitureScroll = MaterialSet.Find("BotBG/FurnitureScroll");
        FurnitureScrollHighlight = MaterialSet.Find("BotBG/FurnitureScroll/BtnScroll/Highlight");
        WindowScroll = MaterialSet.Find("BotBG/WindowScroll");
        DoorScroll = MaterialSet.Find("BotBG/DoorScroll");
        FalseCeilingScroll = MaterialSet.Find("BotBG/FalseCeilingScroll");
        GroundLineScroll = MaterialSet.Find("BotBG/GroundLineScroll");

        // This depends on BathroomPatternScroll having been assigned a few lines above, and the
        // bathroom ball in turn depends on this scroll.
        BathroomFurnitureCatScroll = BathroomPatternScroll.Find("CatScroll");
        BathroomFurnitureCatBall = BathroomFurnitureCatScroll.Find("SelectedBall");
        FurnitureCatBall = FurnitureScroll.Find("CatScroll/SelectedBall");
        KitchenPatternScroll = MaterialSet.Find("BotBG/KitchenPatternScroll");
        MaterialInfo = MaterialSet.Find("MaterialInfo");
        MaterialCatConent = MaterialSet.Find("BotBG/Layout/MaterialCatScroll/Viewport/Content");
        MaterialBtnConent = MaterialBtnScroll.Find("Viewport/Content");
        ColorBtnConent = MaterialSet.Find("ColorBtnScroll/Viewport/Content");
        MaterialBottomSelector = MaterialSet.Find("BotBG");
        LoadingRoll = MaterialSet.Find("BotBG/roll");

        StyleBottom = MaterialSet.Find("StyleBot");
        // The carousel is the "ContentSlide" child of StyleBottom, so StyleBottom must be resolved
        // just before it.
        StyleScroll = StyleBottom.Find("ContentSlide").GetComponent<DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap>();


        // These are looked up through MaterialBottomSelector, which is why that selector is
        // assigned earlier in this block.
        MaterialInfoBtn = MaterialBottomSelector.Find("MatInfoBtn").GetComponent<Button>();
        MaterialInfoCloseBtn = MaterialBottomSelector.Find("MatInfoCloseBtn").GetComponent<Button>();
        CamBtn = MaterialBottomSelector.Find("CamBtn").GetComponent<Button>();
        CamCloseBtn = MaterialBottomSelector.Find("CamCloseBtn").GetComponent<Button>();
        SearchBtn = MaterialBottomSelector.Find("SearchBtn").GetComponent<Button>();
        SearchCloseBtn = MaterialBottomSelector.Find("SearchCloseBtn").GetComponent<Button>();
        MaterialCatSelectedBall = MaterialSet.Find("BotBG/Layout/MaterialCatScroll/SelectedBall");
        BackBtn = MaterialSet.Find("TopBG/BackBtn").GetComponent<Button>();
        ConfirmQuitMeg = MaterialSet.Find("ConfirmQuitMeg");

        // FurnitureSet is a sibling group of MaterialSet. Its category content list is what Start
        // iterates later to wire each furniture category button.
        FurnitureSet = Landscape.Find("Group/FurnitureSet");
        FurnitureCatConent = FurnitureSet.Find("BotBG/FurnitureCatScroll/Viewport/Content");
        FurnitureCatSelectBall = FurnitureSet.Find("BotBG/FurnitureCatScroll/SelectedBall");


        // Because UpdateLang writes this same object through its "TopBG/Title" path, the title
        // text can be set through either route.
        ProgressTitle = MaterialSet.Find("TopBG/Title").GetComponent<Text>();
        CurrentRoomText = MaterialSet.Find("TopBG/CurrentRoomText").GetComponent<Text>();

        CameraSet = Landscape.Find("Group/CameraSet");
        CameraBottomSelector = CameraSet.Find("BotBG");
        ProjectSettingPanel = CameraSet.Find("ProjectSettingPanel");
        SetCameraHintMeg = CameraSet.Find("HintMeg");
        // The close buttons are children of their messages, so SetCameraHintMeg and RenderHintMeg
        // must be found before their buttons are.
        closeCameraHintMegBtn = SetCameraHintMeg.Find("CloseBtn").GetComponent<Button>();
        CameraBackBtn = CameraSet.Find("TopBG/BackBtn").GetComponent<Button>();
        CameraNextBtn = CameraSet.Find("TopBG/NextBtn").GetComponent<Button>();
        FinishBtn = CameraSet.Find("TopBG/FinishBtn").GetComponent<Button>();
        RenderHintMeg = CameraSet.Find("RenderHintMeg");
        closeRenderHintMegBtn = RenderHintMeg.Find("CloseBtn").GetComponent<Button>();
        UseCoinPan = CameraSet.Find("UseCoinPan");

        BottomPivot = MaterialSet.Find("BottomPivot");
        BottomPivot2 = MaterialSet.Find("BottomPivot2");
        BottomPivot_under = MaterialSet.Find("BottomPivot_under");
        BottomPivot_land_under = MaterialSet.Find("BottomPivot_land_under");
        BottomPivot_normal_under = MaterialSet.Find("BottomPivot_normal_under");

        // This second pattern list lives inside MaterialBtnScroll. Later it gets the same nine
        // pattern handlers as PatternWayBtnContent.
        PatternContent = MaterialBtnScroll.Find("PatternBtnScroll/Viewport/Content");
        ApplyMatToOtherRoomPanel = MaterialSet.Find("ApplyMatToOtherRoomPanel");
        FunctionConfirmMeg = MaterialSet.Find("FunctionConfirmMeg");
        FunctionConfirmPivot = MaterialSet.Find("FunctionConfirmPivot");

        //add search control
        SearchPanel = MaterialBottomSelector.Find("SearchPanel");
        // The search field and its two buttons share the "SearchIFBackground" parent inside
        // SearchPanel.
        MaterialSearchIF = SearchPanel.Find("SearchIFBackground/SearchIF").GetComponent<InputField>();
        CloseSearchBtn = SearchPanel.Find("SearchIFBackground/SearchBtn").GetComponent<Button>();
        CleanSerachBtn = SearchPanel.Find("SearchIFBackground/CleanBtn").GetComponent<Button>();
        SearchPanelPivot = MaterialBottomSelector.Find("SearchPivot");

        FadeTitle = Landscape.Find("Group/FadeTitle");
        WallTag = Landscape.Find("Group/WallTag");

        BathroomTutorialSlide = Landscape.Find("Group/BathroomTutorialSlide");
        CoolDownBlock = Landscape.Find("Group/CoolDownBlock");
        SnapWallPanel = MaterialBottomSelector.Find("SnapWallPanel");
        // The light buttons read the "highlight" child of each button later, so every one of them
        // needs such a child.
        DirectLightBtn = MaterialBottomSelector.Find("DirectLightBtn").GetComponent<Button>();
        PointLightBtn = MaterialBottomSelector.Find("PointLightBtn").GetComponent<Button>();
        FShaderLightBtn = MaterialBottomSelector.Find("FShaderLightBtn").GetComponent<Button>();

        LoadingPanel = Landscape.Find("Group/LoadingPanel");

        FlowBar = Landscape.Find("Group/FlowBar") ;
        DesingElementPanel = MaterialBottomSelector.Find("DesignElement/Viewport/Content") ;
        // ProgressPercent and the four step tabs all hang off FlowBar, so FlowBar has to be
        // resolved just before them.
        ProgressPercent = FlowBar.Find("Scroll/ProgressPercent/Text").GetComponent<Text>();
        FlatBtn = FlowBar.Find ("Scroll/Viewport/Content/FlatBtn").GetComponent<Button>();
        StyleBtn = FlowBar.Find ("Scroll/Viewport/Content/StyleBtn").GetComponent<Button>();
        DesignBtn = FlowBar.Find("Scroll/Viewport/Content/DesignBtn").GetComponent<Button>();
        CameraBtn = FlowBar.Find("Scroll/Viewport/Content/CameraBtn").GetComponent<Button>();
        // These element buttons live in the DesignElement scroll content, which DesingElementPanel
        // points to.
        MatBtn = DesingElementPanel.Find("MatBtn").GetComponent<Button>();
        ToiletBtn = DesingElementPanel.Find("ToiletBtn").GetComponent<Button>();
        FurnitureBtn = DesingElementPanel.Find("FurnitureBtn").GetComponent<Button>();
        WindowBtn = DesingElementPanel.Find("WindowBtn").GetComponent<Button>();
        DoorBtn = DesingElementPanel.Find("DoorBtn").GetComponent<Button>();
        FalseCeilingBtn = DesingElementPanel.Find("FalseCeilingBtn").GetComponent<Button>();
        GroundLineBtn = DesingElementPanel.Find("GroundLineBtn").GetComponent<Button>();
        FlatStructureUIMount = Landscape.Find("Group/FlatStructureUIMount");
        ApplyWayPanel = MaterialSet.Find ("ApplyWayPanel");
        ApplyCeilingWayPanel = MaterialSet.Find("ApplyCeilingWayPanel");
        ApplyFloorWayPanel = MaterialSet.Find("ApplyFloorWayPanel") ;
        PatternWayBtnPanel = MaterialSet.Find ("PatternWayBtnPanel");
        RoomBtnListContent = MaterialSet.Find ("RoomBtnList/Viewport/Content");
        FlatStructureSwitchPanel = MaterialSet.Find ("TopBG/FlatStructureSwitchPanel");
        // FloorBtn and WallBtn are children of the switch panel resolved on the line above.
        FloorBtn = FlatStructureSwitchPanel.Find ("FloorBtn").GetComponent<Button>();
        WallBtn = FlatStructureSwitchPanel.Find("WallBtn").GetComponent<Button>();
        CamBtnPanel = MaterialSet.Find ("CameraSwitchPanel");
        // Doll_CurrentRoomBtn is found under DollHouseSettingPanel. The other camera buttons sit
        // directly under CamBtnPanel.
        DollHouseSettingPanel = CamBtnPanel.Find("DollHouseSettingPanel");
        Cam2DBtn = CamBtnPanel.Find ("2DBtn").GetComponent<Button>();
        Cam3DBtn = CamBtnPanel.Find ("3DBtn").GetComponent<Button>();
        Doll_AllRoomBtn = CamBtnPanel.Find ("AllRmBtn").GetComponent<Button>();
        Doll_CurrentRoomBtn = DollHouseSettingPanel.Find("CurRmBtn").GetComponent<Button>();
        CamAerialBtn = CamBtnPanel.Find ("AerialBtn").GetComponent<Button>();
        FurnitureMeaurementBtn = MaterialBottomSelector.Find("FurnitureMeaurementBtn").GetComponent<Button>();
        WallMeaurementBtn = MaterialBottomSelector.Find("WallMeaurementBtn").GetComponent<Button>();
        JoysickGu = Landscape.Find ("Joystick");

        HideUIBtn = Landscape.Find ("HideUIBtn").GetComponent<Button>();
        ShowUIBtn = Landscape.Find ("ShowUIBtn").GetComponent<Button>();
        WallHideBtn = Landscape.Find ("WallHideBtn").GetComponent<Button>();
        AINowBtn = Landscape.Find ("AINowBtn").GetComponent<Button>();

        MinimapView = Landscape.Find ("Minimap");
        OpenMinimapBtn = Landscape.Find ("OpenMinimap").GetComponent<Button>();

        PopupMenu_Floor = MaterialSet.Find ("PopupMenu_Floor");
        PopupMenu_Wall = MaterialSet.Find ("PopupMenu_Wall");
        PopupMenu_Furniture = MaterialSet.Find ("PopupMenu_Furniture");
        PopupMenu_Ceiling = MaterialSet.Find ("PopupMenu_Ceiling");

        PopupMenu_Window = MaterialSet.Find ("PopupMenu_Window");

        PopupWindow = Landscape.Find("Group/PopupWindow");
        FurnitureWindow = Landscape.Find("Group/FurnitureWindow");

        PopupMenu_Floor_Full = MaterialSet.Find ("PopupMenu_Floor_Full");
        PopupMenu_Wall_Full = MaterialSet.Find ("PopupMenu_Wall_Full");
        PopupMenu_Ceiling_Full = MaterialSet.Find ("PopupMenu_Ceiling_Full");
        PopupMenu_Furniture_Full = MaterialSet.Find ("PopupMenu_Furniture_Full");

        FurnitureControlPanel = MaterialSet.Find ("FurnitureControlPanel");

        ClickDoorHint = MaterialSet.Find("ClickDoorHint");
        ClickWindowHint = MaterialSet.Find("ClickWindowHint");
        LockFurnitureHint =MaterialSet.Find("LockFurnitureHint");

        PreviewTitle = CameraBottomSelector.Find("layout/PreviewTitle");
        SizeSettingPan = CameraBottomSelector.Find("layout/SizeSettingPan");
        // FOVSettingPan is nested deep inside the camera function buttons, and FOVValue and
        // FOVSlider are found relative to it.
        FOVSettingPan = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/FOVSettingPan");
            FOVValue = FOVSettingPan.Find("FOVValue").GetComponent<Text>();
            FOVSlider = FOVSettingPan.Find("FOVSlider").GetComponent<Slider>();
        SizeBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/SizeBtn").GetComponent<Button>();
        FOVBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/FOVBtn").GetComponent<Button>();
        RemoveBtn = CameraBottomSelector.Find("layout/CameraFunctionBtnContainer/CameraFunctionBtn/RemoveBtn").GetComponent<Button>();

        CameraScrollContent = CameraBottomSelector.Find("layout/CameraScroll/Viewport/Content");

        // HeightIF and WidthIF both sit under SizeSettingPan, so that panel must be resolved
        // first.
        HeightIF = SizeSettingPan.Find("HeightIF").GetComponent<InputField>();
        WidthIF = SizeSettingPan.Find("WidthIF").GetComponent<InputField>();
        CameraPreview = CameraBottomSelector.Find("layout/PreviewBroad/PreviewImg").GetComponent<RawImage>();

        // The fullscreen preview has its own close button and FOV controls, which are found
        // relative to this board.
        FullscreenPreviewBroad = Landscape.Find("Group/FullscreenPreviewBroad");
        FullscreenBtn = CameraBottomSelector.Find("layout/PreviewBroad/FullscreenBtn").GetComponent<Button>();
        CloseFullscreenBtn = FullscreenPreviewBroad.Find("CloseBtn").GetComponent<Button>();
        FOVValue_fullscreen = FullscreenPreviewBroad.Find("FOVSettingPan/FOVValue").GetComponent<Text>();
        FOVSlider_fullscreen = FullscreenPreviewBroad.Find("FOVSettingPan/FOVSlider").GetComponent<Slider>();
        HeightSlider = CameraBottomSelector.Find("layout/PreviewBroad/HeightPan/Slider").GetComponent<Slider>();

        AddCamPanel = CameraSet.Find("AddCamPanel");
        DelCamPanel = CameraSet.Find("ConfirmDelCamPanel");

        // These messages are found directly under Landscape, beside the minimap and the UI hide
        // buttons.
        HitWallMeg = Landscape.Find("HitWallMeg");
        HitOuterMeg = Landscape.Find("HitOuterMeg");
        HitWindowMeg = Landscape.Find("HitWindowMeg"); 
        FirstHintMeg = Landscape.Find("FirstHintMeg");
        FirstStyleHintMeg = Landscape.Find("FirstStyleHintMeg");
        QuickSaveMeg = Landscape.Find("QuickSaveMeg");
        QuickSaveBtn = MaterialSet.Find("TopBG/QuickSaveBtn").GetComponent<Button>();
        CurtainPanel = MaterialSet.Find("CurtainPanel");

        PriceBtn = MaterialBottomSelector.Find("PriceBtn").GetComponent<Button>();
        PricingWindow = Landscape.Find("Group/PricingWindow");
        GoAIHint = Landscape.Find("GoAIHint");
        // Both controllers are created after all references above are resolved and before any
        // listener is registered.
        createController("Design_Landscape");
        Design_LandscapeController c = (Design_LandscapeController)_myController;
        createSubController("SetCamera_Landscape");

        // Each bathroom category button passes its own transform, fetched again by name when
        // clicked, to ActiveBathroomFurnitureCat with false.
        Transform BathroomFurnitureCatBtnContent = BathroomFurnitureCatScroll.Find("Viewport/Content");
        BathroomFurnitureCatBtnContent.Find("Toilet").GetComponent<Button>().onClick.AddListener(delegate { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Toilet"), false); });
        BathroomFurnitureCatBtnContent.Find("Basin").GetComponent<Button>().onClick.AddListener(delegate { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Basin"), false); });
        BathroomFurnitureCatBtnContent.Find("Tub").GetComponent<Button>().onClick.AddListener(delegate { dc.ActiveBathroomFurnitureCat(BathroomFurnitureCatBtnContent.Find("Tub"), false); });

        // Toilet snapping uses the four direction strings "Up", "Down", "Right" and "Left".
        // Furniture snapping further down uses the same strings.
        SnapWallPanel.Find("UpBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ToiletSnapDirection("Up"); });
        SnapWallPanel.Find("DownBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ToiletSnapDirection("Down"); });
        SnapWallPanel.Find("RightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ToiletSnapDirection("Right"); });
        SnapWallPanel.Find("LeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ToiletSnapDirection("Left"); });

        // In C# 5 and later each foreach iteration gets its own variable, so every button's
        // closure captures its own transform rather than the last one in the loop.
        foreach(Transform furnitureCatBtn in FurnitureCatConent)
        {
            furnitureCatBtn.GetComponent<Button>().onClick.AddListener(delegate { dc.ActiveFurntiureCat(furnitureCatBtn, false); });
        }

        // Opening material info calls ShowInfo, while closing calls HideMaterialInfo(false). The
        // two search buttons and the panel's own close button toggle SetSearchPanel.
        MaterialInfoBtn.onClick.AddListener(delegate { dc.ShowInfo(); });
        MaterialInfoCloseBtn.onClick.AddListener(delegate { dc.HideMaterialInfo(false); });
        SearchBtn.onClick.AddListener(delegate { dc.SetSearchPanel(true); });
        // The search runs again on every text change, using the field's full current text instead
        // of the delegate argument.
        MaterialSearchIF.onValueChanged.AddListener(delegate(string a){ dc.SearchCurrent(MaterialSearchIF.text);});
        SearchCloseBtn.onClick.AddListener(delegate { dc.SetSearchPanel(false); });
        CloseSearchBtn.onClick.AddListener(delegate { dc.SetSearchPanel(false); });
        // Setting InputField.text raises onValueChanged when the text actually changes, so
        // clearing the field also reruns SearchCurrent with an empty string.
        CleanSerachBtn.onClick.AddListener(delegate { MaterialSearchIF.text = "";  });

        // BackBtn and FlatBtn both lead to step 0. CameraBackBtn returns to step 1.
        BackBtn.onClick.AddListener(delegate { dc.ToStep(0); });
        closeCameraHintMegBtn.onClick.AddListener(delegate { dc.CloseCameraHint(); });
        closeRenderHintMegBtn.onClick.AddListener(delegate { dc.CloseRenderHint(); });
        // The quit confirmation has three exits: close hides the message, confirm quits without
        // saving, and save saves before quitting.
        ConfirmQuitMeg.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetConfirmQuitMeg(false); });
        ConfirmQuitMeg.Find("ConfirmBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.QuitScene(); });
        ConfirmQuitMeg.Find("SaveBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SaveAndQuit(); });
        CameraBackBtn.onClick.AddListener(delegate { dc.ToStep(1); });
        // On the camera screen, Next saves the settings and Finish starts a render.
        CameraNextBtn.onClick.AddListener(delegate { dc.SaveSetting(); });
        FinishBtn.onClick.AddListener(delegate { dc.Render(); });
        RemoveBtn.onClick.AddListener(delegate { _setCameraController.SetDelCamPanel(true); });
        // The slider value is truncated to int before use, so 59.7 becomes 59. Both sliders send
        // the same call.
        FOVSlider.onValueChanged.AddListener(delegate (float a) { _setCameraController.SetCameraFOV((int)FOVSlider.value); });
        FOVSlider_fullscreen.onValueChanged.AddListener(delegate (float a) { _setCameraController.SetCameraFOV((int)FOVSlider_fullscreen.value); });

        // The two creation buttons differ only in CreateCam's flag: normalBtn passes false and
        // 360Btn passes true.
        AddCamPanel.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.SetCreateCamPanel(false); });
        AddCamPanel.Find("normalBtn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.CreateCam(false); });
        AddCamPanel.Find("360Btn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.CreateCam(true); });

        DelCamPanel.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.SetDelCamPanel(false); });
        DelCamPanel.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.SetDelCamPanel(false); });
        // The delete button removes the camera first and closes the confirmation panel afterwards.
        // Close and cancel only hide the panel.
        DelCamPanel.Find("DetelBtn").GetComponent<Button>().onClick.AddListener(delegate { _setCameraController.RemoveCamera(); _setCameraController.SetDelCamPanel(false); });

        // Either field finishing an edit parses both fields. If either field is empty or not an
        // integer, int.Parse throws FormatException and SetCameraSize is never reached. For
        // example, a width of "1920" with an empty height sends nothing.
        HeightIF.onEndEdit.AddListener(delegate (string a) { _setCameraController.SetCameraSize(int.Parse(WidthIF.text), int.Parse(HeightIF.text));});
        WidthIF.onEndEdit.AddListener(delegate (string a) { _setCameraController.SetCameraSize(int.Parse(WidthIF.text), int.Parse(HeightIF.text));});

        FullscreenBtn.onClick.AddListener(delegate { _setCameraController.SetFullScene(true); });
        CloseFullscreenBtn.onClick.AddListener(delegate { _setCameraController.SetFullScene(false); });
        // The close and cancel buttons both call SetFunctionMeg(false). This file adds no confirm
        // handler.
        FunctionConfirmMeg.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetFunctionMeg(false); });
        FunctionConfirmMeg.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetFunctionMeg(false); });

        // Textures load lazily: after each scroll move, every material button is tested against
        // the viewport. Visible buttons start downloading and hidden ones stop. Children without a
        // MaterialBtn component are skipped.
        MaterialBtnScroll.GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 a) {
            foreach (Transform btn in MaterialBtnConent)
            {
                // The button's world position is tested as a screen point against the viewport
                // rect, which is the content's parent. A button therefore counts as visible when
                // its pivot lies inside the viewport, even if the rest of it is clipped.
                if ( RectTransformUtility.RectangleContainsScreenPoint(MaterialBtnConent.parent.GetComponent<RectTransform>(), btn.GetComponent<RectTransform>().position))
                {
                    if (btn.GetComponent<MaterialBtn>())
                    {
                        btn.GetComponent<MaterialBtn>().DownloadMaterialTexture(false);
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

        // Furniture icons use the same visibility test as materials. Here the scroll, its content
        // and its viewport are all looked up again by path on every scroll event.
        FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 a) {
            foreach (Transform btn in FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content)
            {
                if(RectTransformUtility.RectangleContainsScreenPoint(FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content.parent.GetComponent<RectTransform>(), btn.GetComponent<RectTransform>().position))
                {
                    if (btn.GetComponent<FurnitureBtn>())
                    {
                        btn.GetComponent<FurnitureBtn>().DownloadIcon(false);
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

        // Both the swipe and the apply button pass the current panel index to ApplyStyle. They
        // differ only in the flag: true on a swipe, false on apply.
        StyleScroll.onPanelChanged.AddListener(delegate { dc.ApplyStyle(StyleScroll.CurrentPanel, true);  });
        StyleBottom.Find("ApplyBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ApplyStyle(StyleScroll.CurrentPanel, false); });
        FlatBtn.onClick.AddListener(delegate { dc.ToStep(0);  });
        // Clicking the style tab while it is already highlighted does nothing. Otherwise it
        // requests step 999 with -1 and true.
        StyleBtn.onClick.AddListener(delegate { if(!StyleBtn.transform.Find("highlight").gameObject.activeSelf) dc.ToStep(999, -1, true); });
        // The step the design tab opens depends on the version: Standard goes to step 1 and Office
        // goes to step 5. Any other version, or a click on an already highlighted tab, does
        // nothing.
        DesignBtn.onClick.AddListener(delegate {
            if(!DesignBtn.transform.Find("highlight").gameObject.activeSelf){
                if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Standard){
                    dc.ToStep(1, -1, true);
                }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                    dc.ToStep(5, -1, true);
                }
            }
        });
        // Like the other tabs, the camera tab is ignored while highlighted. Otherwise it requests
        // step 99.
        CameraBtn.onClick.AddListener(delegate { if(!CameraBtn.transform.Find("highlight").gameObject.activeSelf) {dc.ToStep(99);} });
        MatBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("material");});
        ToiletBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("toilet"); });
        FurnitureBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("furniture"); });
        WindowBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("window"); });
        DoorBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("door"); });
        FalseCeilingBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("falseceiling"); });
        GroundLineBtn.onClick.AddListener(delegate { dc.SwitchDesignElement("groudline"); });

        // The floor and wall buttons switch the focused flat structure using the keys "floor" and
        // "wall".
        FloorBtn.onClick.AddListener(delegate { dc.SwitchFocusFlatStructure("floor"); });
        WallBtn.onClick.AddListener(delegate { dc.SwitchFocusFlatStructure("wall");});

        // The compact floor and wall menus map their MatBtn and FuniBtn to the same "material" and
        // "furniture" keys as the bottom-bar buttons.
        PopupMenu_Floor.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("material"); });
        PopupMenu_Wall.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("material"); });

        PopupMenu_Floor.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("furniture");});
        PopupMenu_Wall.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("furniture");});
        // MoveBtn on both floor menus calls the same CameraToRoomCenter(true, false, true).
        PopupMenu_Floor.Find("BG/MoveBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.CameraToRoomCenter(true, false, true);});

        // The full menus pass true as the second argument, and their furniture buttons use the
        // "furniture_pop" key instead of "furniture". The wall menu's material button is the
        // exception and uses the single-argument form.
        PopupMenu_Floor_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(delegate { Debug.LogError("BG/MatBtn");dc.SwitchDesignElement("material", true); });
        PopupMenu_Wall_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("material"); });
        PopupMenu_Floor_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("furniture_pop", true);});
        PopupMenu_Wall_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("furniture_pop", true); });
        PopupMenu_Floor_Full.Find("BG/StruBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("structure", true); });
        PopupMenu_Floor_Full.Find("BG/CopyRoomBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("copyRoomTemp");});

        // The structure sub-buttons reuse the element keys of the bottom bar ("door", "window",
        // "falseceiling").
        PopupMenu_Floor_Full.Find("StruBG/doorBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("door");});
        PopupMenu_Floor_Full.Find("StruBG/windowBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("window");});
        PopupMenu_Floor_Full.Find("StruBG/falseCeilingBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("falseceiling");});
        // The skirting button opens SkirtingInfoPanel only when an instance exists. In every case
        // it then switches to the same "groudline" key as GroundLineBtn.
        PopupMenu_Floor_Full.Find("StruBG/skirtingBtn").GetComponent<Button>().onClick.AddListener(delegate {  
            if(SkirtingInfoPanel.Instance != null){
                SkirtingInfoPanel.Instance.OpenPanel();
            }
            dc.SwitchDesignElement("groudline");
            });
        PopupMenu_Floor_Full.Find("BG/MoveBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.CameraToRoomCenter(true, false, true); });

        PopupMenu_Furniture_Full.Find("BG/InfoBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("infoFuniture"); });
        PopupMenu_Furniture_Full.Find("BG/CopyBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("copyFuniture", true); });
        // Copying near or mirrored reads the static Furniture.SelectedFurniture and its
        // FollowFurnitureBtn at click time. With no selection, the call throws
        // NullReferenceException.
        PopupMenu_Furniture_Full.Find("CopyBG/nearBtn").GetComponent<Button>().onClick.AddListener( delegate{ dc.CurrentRoom.AddNewFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn, null, Furniture.SelectedFurniture, "near"); });
        PopupMenu_Furniture_Full.Find("CopyBG/mirrorBtn").GetComponent<Button>().onClick.AddListener( delegate{ dc.CurrentRoom.AddNewFurniture(Furniture.SelectedFurniture.FollowFurnitureBtn, null, Furniture.SelectedFurniture, "mirror"); });
        PopupMenu_Furniture_Full.Find("BG/SettingBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("settingFuniture"); });

        // Replace opens the info panel for the currently selected furniture and does not check
        // that FurnitureInfoPanel.Instance exists.
        PopupMenu_Furniture_Full.Find("BG/ReplaceBtn").GetComponent<Button>().onClick.AddListener(delegate { FurnitureInfoPanel.Instance.OpenPanel(Furniture.SelectedFurniture);});

        PopupMenu_Ceiling_Full.Find("BG/MatBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("material", true); });
        PopupMenu_Ceiling_Full.Find("BG/FuniBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("furniture_pop", true); });
        PopupMenu_Ceiling_Full.Find("BG/StruBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("structure", true); });
        PopupMenu_Ceiling_Full.Find("StruBG/falseCeilingBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("falseceiling");});

        // The floor, wall and ceiling close handlers are identical. Each one clears the highlight
        // of the selected flat structure, and does so only when one is selected.
        PopupMenu_Floor_Full.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate {
            if( dc.GetComponent<DesignController>().SelectedFlatStructure != null)
                dc.GetComponent<DesignController>().SelectedFlatStructure.SetHightlight(false);
            });
        PopupMenu_Wall_Full.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate {
            if( dc.GetComponent<DesignController>().SelectedFlatStructure != null)
                dc.GetComponent<DesignController>().SelectedFlatStructure.SetHightlight(false);
            });
        PopupMenu_Ceiling_Full.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate {
            if( dc.GetComponent<DesignController>().SelectedFlatStructure != null)
                dc.GetComponent<DesignController>().SelectedFlatStructure.SetHightlight(false);
            });
        // Closing the furniture menu hides the selected furniture's bounds and measurement. With
        // no selection it does nothing.
        PopupMenu_Furniture_Full.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate {
            if(Furniture.SelectedFurniture != null){
                Furniture.SelectedFurniture.ShowBoundsRenderer(false);
                Furniture.SelectedFurniture.ShowMeaurement(false);
            }
            });
        // Only when a window is selected does closing deselect it and its curtain and hide the
        // window menu and the curtain panel. With no selection even the menu stays open.
        PopupMenu_Window.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(delegate {
            if(Window.SelectedWindow != null){
                Window.SelectedWindow.ShowSelected(false);
                Window.SelectedWindow.DeselectCurtain();
                PopupMenu_Window.gameObject.SetActive(false);
                CurtainPanel.gameObject.SetActive(false);
            }
        });
        PopupWindow.Find("close").GetComponent<Button>().onClick.AddListener(delegate {dc.SetPopupWindow(false, null); });
        // Each window button first switches the design element and then opens its info panel, if
        // an instance exists, for the selected window.
        PopupMenu_Window.Find("BG/StyleBtn").GetComponent<Button>().onClick.AddListener( delegate { dc.SwitchDesignElement("window_cat"); 
            if(WindowInfoPanel.Instance != null){
                WindowInfoPanel.Instance.OpenPanel(Window.SelectedWindow);
            }
        });
        PopupMenu_Window.Find("BG/CurtainBtn").GetComponent<Button>().onClick.AddListener( delegate { dc.SwitchDesignElement("curtain");
            if(CurtainInfoPanel.Instance != null){
                CurtainInfoPanel.Instance.OpenPanel(Window.SelectedWindow);
            }
        });


        // A view button that is already highlighted is ignored, so ChangeCamView runs only when
        // the view really changes.
        Cam2DBtn.onClick.AddListener(delegate {if (!Cam2DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamView("2d");} );
        Cam3DBtn.onClick.AddListener(delegate {if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamView("3d");  } );
        CamAerialBtn.onClick.AddListener(delegate { dc.ChangeCamDollHouse(true, true); });
        // The 3D camera position is saved before any doll-house change. The all-rooms view is
        // entered with (true, true), and if 3D is not the active view, ChangeCamDollHouse(false,
        // false) follows straight away.
        Doll_AllRoomBtn.onClick.AddListener(delegate {
            dc.SaveCamera3DPosition();
            dc.ChangeCamDollHouse(true, true);
            if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamDollHouse( false, false); 
        });
        // The current-room button acts only while the 3D button is not highlighted, and then calls
        // ChangeCamDollHouse(false, true).
        Doll_CurrentRoomBtn.onClick.AddListener(delegate {
            if (!Cam3DBtn.transform.Find("highlight").gameObject.activeSelf) dc.ChangeCamDollHouse( false, true);
        });
        // Each measurement toggle sends the opposite of its "hightlight" child's state. The child
        // must carry that exact name, unlike the "highlight" children the other buttons use.
        FurnitureMeaurementBtn.onClick.AddListener(delegate { dc.SwitchFurnitureMeaurement(! FurnitureMeaurementBtn.transform.Find("hightlight").gameObject.activeSelf); });
        WallMeaurementBtn.onClick.AddListener(delegate { dc.SwitchWalleMeaurement(! WallMeaurementBtn.transform.Find("hightlight").gameObject.activeSelf); });

        // Each option has a plain button and a "Highlight" twin. The plain one selects This, All
        // or Group, and the twin resets to None, so clicking a selected option clears it. The
        // ceiling panel wires only the plain This and Group buttons.
        ApplyWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyWayPanel.Find("ThisBtnHighlight").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyWayPanel.Find("ApplyToThisRoomBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.All); });
        ApplyWayPanel.Find("ApplyToThisRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });
        ApplyWayPanel.Find("ApplyToOtherRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });

        ApplyCeilingWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyCeilingWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });

        ApplyFloorWayPanel.Find("ThisBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.This); });
        ApplyFloorWayPanel.Find("ThisBtnHighlight").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });
        ApplyFloorWayPanel.Find("ApplyToOtherRoomBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.Group); });
        ApplyFloorWayPanel.Find("ApplyToOtherRoomBtnHighlight").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchApplyWay(DesignController.ApplyWayEnum.None); });

        // These buttons snap furniture using the same four direction strings as the toilet snap
        // panel.
        FurnitureControlPanel.Find("SnapWallPanel/UpBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.FurnitureSnapDirection("Up"); });
        FurnitureControlPanel.Find("SnapWallPanel/DownBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.FurnitureSnapDirection("Down"); });
        FurnitureControlPanel.Find("SnapWallPanel/LeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.FurnitureSnapDirection("Left"); });
        FurnitureControlPanel.Find("SnapWallPanel/RightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.FurnitureSnapDirection("Right"); });

        //btn scroll button
        MaterialBtnScroll.GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            // Each arrow shows only when there is room to scroll that way. For example, hnp 0
            // hides left and shows right, 0.5 shows both, and 0.995 hides right. The 0.99 bound
            // counts a position close to the end as the end.
            float hnp = MaterialBtnScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                MaterialBtnScroll.Find("ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                MaterialBtnScroll.Find("ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                MaterialBtnScroll.Find("ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                MaterialBtnScroll.Find("ToRightBtn").gameObject.SetActive(true);
            }
        });

        // The same arrow logic is repeated for the furniture, window, door, false ceiling, ground
        // line and bathroom pattern scrolls. Their arrows sit under "BtnScroll", whereas the
        // material scroll's arrows are its direct children.
        FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                FurnitureScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                FurnitureScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                FurnitureScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                FurnitureScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                WindowScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                WindowScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                WindowScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                WindowScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                DoorScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                DoorScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                DoorScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                DoorScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                FalseCeilingScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                FalseCeilingScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                GroundLineScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                GroundLineScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                GroundLineScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                GroundLineScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        BathroomPatternScroll.Find("BtnScroll").GetComponent<ScrollRect>().onValueChanged.AddListener(
        delegate (Vector2 Vector2) {
            float hnp = BathroomPatternScroll.Find("BtnScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition;
            if (hnp <= 0.0f)
            {
                BathroomPatternScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(false);
            }
            else
            {
                BathroomPatternScroll.Find("BtnScroll/ToLeftBtn").gameObject.SetActive(true);
            }
            if (hnp >= 0.99f)
            {
                BathroomPatternScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(false);
            }
            else
            {
                BathroomPatternScroll.Find("BtnScroll/ToRightBtn").gameObject.SetActive(true);
            }
        });

        //scroll button btn
        MaterialBtnScroll.Find("ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", MaterialBtnScroll.GetComponent<ScrollRect>().content); });
        // Each arrow sends a direction and its scroll's content transform to ScrollContent. The
        // arrows are hidden at the ends by the listeners above.
        MaterialBtnScroll.Find("ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", MaterialBtnScroll.GetComponent<ScrollRect>().content); });
        FurnitureScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        FurnitureScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", FurnitureScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        WindowScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        WindowScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", WindowScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        DoorScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        DoorScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", DoorScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        FalseCeilingScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        FalseCeilingScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", FalseCeilingScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        GroundLineScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        GroundLineScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", GroundLineScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        BathroomPatternScroll.Find("BtnScroll/ToLeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Left", BathroomPatternScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });
        BathroomPatternScroll.Find("BtnScroll/ToRightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ScrollContent("Right", BathroomPatternScroll.Find("BtnScroll").GetComponent<ScrollRect>().content); });

        // Both pattern lists send identical argument pairs for the same button name, so a change
        // to one mapping must be repeated in the other.
        PatternWayBtnContent = PatternWayBtnPanel.Find("Scroll/Viewport/Content");
        PatternWayBtnContent.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(6, 0); });
        PatternWayBtnContent.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(7, 1); });
        PatternWayBtnContent.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(8, 2); });
        PatternWayBtnContent.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(3, 3); });
        PatternWayBtnContent.Find("random-vertical").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(4, 4); });
        PatternWayBtnContent.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(5, 5); });
        PatternWayBtnContent.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(9, 6); });
        PatternWayBtnContent.Find("random-slope").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(10, 7); });
        PatternWayBtnContent.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(11, 8); });

        PatternContent.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(6, 0); });
        PatternContent.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(7, 1); });
        PatternContent.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(8, 2); });
        PatternContent.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(3, 3); });
        PatternContent.Find("random-vertical").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(4, 4); });
        PatternContent.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(5, 5); });
        PatternContent.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(9, 6); });
        PatternContent.Find("random-slope").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(10, 7); });
        PatternContent.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(delegate { dc.SetMaterialPattern(11, 8); });

        // The remove button turns the false ceiling off. Each size button starts GenFalseCeiling
        // with its value and 300 as a coroutine on this view, and Unity stops that coroutine if
        // this view's GameObject is deactivated or destroyed.
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/remove").GetComponent<Button>().onClick.AddListener(delegate { dc.ToggleFalseCeiling(false); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/100").GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(dc.GenFalseCeiling(false, 100f, 300f)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/200").GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(dc.GenFalseCeiling(false, 200f, 300f)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/300").GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(dc.GenFalseCeiling(false, 300f, 300f)); });
        FalseCeilingScroll.Find("BtnScroll/Viewport/Content/400").GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(dc.GenFalseCeiling(false, 400f, 300f)); });

        // Every child except "remove" gets a second listener that turns all non-remove highlights
        // off and then its own on, so exactly one size shows as selected. Each such child needs a
        // "highlight" child.
        foreach (Transform tf in FalseCeilingScroll.Find("BtnScroll/Viewport/Content"))
        {
            if (tf.name == "remove")
            {
                continue;
            }
            tf.GetComponent<Button>().onClick.AddListener(delegate
            {
                foreach (Transform t in FalseCeilingScroll.Find("BtnScroll/Viewport/Content"))
                {
                    if(t.name != "remove")
                    {
                        t.transform.Find("highlight").gameObject.SetActive(false);
                    }
                }
                tf.transform.Find("highlight").gameObject.SetActive(true);
            });
        }

        // The window category list switches between the "window_cat" and "curtain" elements.
        WindowScroll.Find("CatScroll/Viewport/Content/PreCatBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("window_cat"); });
        WindowScroll.Find("CatScroll/Viewport/Content/Curtain").GetComponent<Button>().onClick.AddListener(delegate { dc.SwitchDesignElement("curtain"); });
        // The mount point index follows button order: left is 0, center is 1 and right is 2.
        CurtainPanel.Find("LeftBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetCurtainMountPoint(0); });
        CurtainPanel.Find("CenterBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetCurtainMountPoint(1); });
        CurtainPanel.Find("RightBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.SetCurtainMountPoint(2); });
        CurtainPanel.Find("RemoveBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.RemoveCurtain(); });
        CurtainPanel.Find("ActionBtn").GetComponent<Button>().onClick.AddListener(delegate { dc.ActiveCurtain(); });

        // Only the remove button of the ground line list is wired here. It turns the ground line
        // off.
        GroundLineScroll.Find("BtnScroll/Viewport/Content/remove").GetComponent<Button>().onClick.AddListener(delegate { dc.ToggleGroundLine(false); });

        HideUIBtn.onClick.AddListener(delegate { dc.HideUI(false, false); });
        ShowUIBtn.onClick.AddListener(delegate { dc.HideUI(true, false); });
        // The wall-hide toggle sends the opposite of its own "highlight" child's state.
        WallHideBtn.onClick.AddListener(delegate { dc.Hide3DMovemetWallHide(!WallHideBtn.transform.Find("highlight").gameObject.activeSelf); });
        AINowBtn.onClick.AddListener(delegate { dc.GoAINow(); });

        // Text from each project field is copied into the field at the same path on the DesignView
        // component on this GameObject. The copy happens only when the texts differ, which skips
        // needless writes and the extra change event a write would raise. This requires a
        // DesignView component on this object.
        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().onValueChanged.AddListener(delegate(string a) {
            if(this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text)
                this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text;
        });

        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().onValueChanged.AddListener(delegate(string a) {
            if(this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text)
                this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text;
        });

        ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().onValueChanged.AddListener(delegate(string a) {
            if(this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text != ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text)
                this.GetComponent<DesignView>().ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text = ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text;
        });

        // The price toggle passes false to Pricing when highlighted and true otherwise. The
        // pricing window's close button always passes false.
        PriceBtn.onClick.AddListener(delegate {
            if(PriceBtn.transform.Find("highlight").gameObject.activeSelf){
                dc.Pricing(false);
            }else{
                dc.Pricing(true);
            }
        });
        PricingWindow.Find("close").GetComponent<Button>().onClick.AddListener(delegate { dc.Pricing(false); });
        // When editing ends, the discount text is first copied into the matching field of dc.dv's
        // pricing window if it differs, and Accounting runs afterwards.
        PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().onEndEdit.AddListener(delegate(string a) {
            if(dc.dv.PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text != PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text){
                dc.dv.PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text = PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text;
            }
            dc.Accounting();
        });
        // The direct and point light buttons follow the same rule: a lit "highlight" child means
        // turn off, otherwise turn on.
        DirectLightBtn.onClick.AddListener(delegate {
            if(DirectLightBtn.transform.Find("highlight").gameObject.activeSelf){
                dc.SetDirectLight(false);
            }else{
                dc.SetDirectLight(true);
            }
        });
        PointLightBtn.onClick.AddListener(delegate {
            if(PointLightBtn.transform.Find("highlight").gameObject.activeSelf){
                dc.SetPointLight(false);
            }else{
                dc.SetPointLight(true);
            }
        });
        FShaderLightBtn.onClick.AddListener(delegate {
            dc.ReplaceGIFurnitureShader();
        });

        QuickSaveBtn.onClick.AddListener(delegate {
            dc.QuickSave();
        });

        // The open button and the minimap swap visibility: opening hides the button, and the
        // minimap's Close button restores it.
        OpenMinimapBtn.onClick.AddListener(delegate{
            OpenMinimapBtn.gameObject.SetActive(false); 
            MinimapView.gameObject.SetActive(true);});
        MinimapView.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate{
            OpenMinimapBtn.gameObject.SetActive(true); 
            MinimapView.gameObject.SetActive(false);});

        // The language is applied last, once every reference UpdateLang uses has been assigned.
        this.UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());    }
    /// <summary>
    /// UpdateLang reads lang[row][index]: the row selects a string and index selects the language
    /// column, so index 1 takes the second entry of every row used. A row or column missing from
    /// the table throws ArgumentOutOfRangeException.
    /// </summary>
    public override void UpdateLang(List<string[]> lang, int index)
    {
        // If UpdateLang is called before Start has resolved MaterialSet, it returns without doing
        // anything. Start then calls it again at its own end.
        if(MaterialSet == null)
            return;
        //step
        MaterialSet.Find("TopBG/Title").GetComponent<Text>().text = lang[103][index];
        // Rows 7 to 11 label step bar entries 1 to 5 in order.
        MaterialSet.Find("TopBG/StepBar/1/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[7][index];
        MaterialSet.Find("TopBG/StepBar/2/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[8][index];
        MaterialSet.Find("TopBG/StepBar/3/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[9][index];
        MaterialSet.Find("TopBG/StepBar/4/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[10][index];
        MaterialSet.Find("TopBG/StepBar/5/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[11][index];

        //hint msg
        FirstHintMeg.Find("text").GetComponent<Text>().text = lang[113][index];
        // The first hint's message and its button label come from rows 113 and 114.
        FirstHintMeg.Find("Button (1)/Text").GetComponent<Text>().text = lang[114][index];


        //left bottom
        PopupMenu_Floor_Full.Find("BG/MatBtn/text").GetComponent<Text>().text = lang[110][index];
        // The floor menu's structure, furniture, door, window and skirting labels use rows 111,
        // 112, 145, 146 and 147. Its material label, set on the line above, uses row 110.
        PopupMenu_Floor_Full.Find("BG/StruBtn/text").GetComponent<Text>().text = lang[111][index];
        PopupMenu_Floor_Full.Find("BG/FuniBtn/text").GetComponent<Text>().text = lang[112][index];
        PopupMenu_Floor_Full.Find("StruBG/doorBtn/text").GetComponent<Text>().text = lang[145][index];
        PopupMenu_Floor_Full.Find("StruBG/windowBtn/text").GetComponent<Text>().text = lang[146][index];
        PopupMenu_Floor_Full.Find("StruBG/skirtingBtn/text").GetComponent<Text>().text = lang[147][index];
        // The wall and ceiling menus reuse rows 110 and 112, so their material and furniture
        // labels always match the floor menu's.
        PopupMenu_Wall_Full.Find("BG/MatBtn/text").GetComponent<Text>().text = lang[110][index];
        PopupMenu_Wall_Full.Find("BG/FuniBtn/text").GetComponent<Text>().text = lang[112][index];
        PopupMenu_Ceiling_Full.Find("BG/MatBtn/text").GetComponent<Text>().text = lang[110][index];
        PopupMenu_Ceiling_Full.Find("BG/FuniBtn/text").GetComponent<Text>().text = lang[112][index];
        PopupMenu_Window.Find("BG/StyleBtn/text").GetComponent<Text>().text = lang[116][index];
        PopupMenu_Window.Find("BG/CurtainBtn/text").GetComponent<Text>().text = lang[117][index];
        // Row 116 is shared by the furniture Replace label and the window Style label set just
        // above.
        PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/text").GetComponent<Text>().text = lang[116][index];
        PopupMenu_Furniture_Full.Find("BG/CopyBtn/text").GetComponent<Text>().text = lang[119][index];
        PopupMenu_Furniture_Full.Find("BG/RoSlider/RoLeft45Btn/text").GetComponent<Text>().text = lang[120][index];
        PopupMenu_Furniture_Full.Find("BG/RoSlider/RoRight45Btn/text").GetComponent<Text>().text = lang[121][index];
        PopupMenu_Furniture_Full.Find("BG/SettingBtn/text").GetComponent<Text>().text = lang[122][index];
        PopupMenu_Furniture_Full.Find("BG/RemoveBtn/text").GetComponent<Text>().text = lang[123][index];
        PopupMenu_Furniture_Full.Find("BG/InfoBtn/text").GetComponent<Text>().text = lang[124][index];
        PopupMenu_Furniture_Full.Find("BG/LockBtn/text").GetComponent<Text>().text = lang[125][index];
        // The lock button and its highlighted state both use row 125, so the label stays the same
        // when locked.
        PopupMenu_Furniture_Full.Find("BG/LockBtn/highlight/text").GetComponent<Text>().text = lang[125][index];
        PopupMenu_Furniture_Full.Find("BG/RoSlider/title").GetComponent<Text>().text = lang[126][index];
        PopupMenu_Furniture_Full.Find("BG/LockHeightBtn/text").GetComponent<Text>().text = lang[134][index];
        PopupMenu_Furniture_Full.Find("BG/RemoveMeg/text").GetComponent<Text>().text = lang[135][index];
        PopupMenu_Furniture_Full.Find("CopyBG/nearBtn/text").GetComponent<Text>().text = lang[127][index];
        PopupMenu_Furniture_Full.Find("CopyBG/mirrorBtn/text").GetComponent<Text>().text = lang[128][index];

        //Popup menu window
        PopupWindow.Find("Title").GetComponent<Text>().text = lang[152][index];

        // The joystick handle and the 3D button read rows 118 and 115.
        JoysickGu.Find("Handle/Image/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[118][index];
        Cam3DBtn.transform.Find("Text (1)").GetComponent<Text>().text = lang[115][index];

        //Exit Confirm Message
        ConfirmQuitMeg.Find("Meg").GetComponent<Text>().text = lang[158][index];
        // The quit message and its confirm button use rows 158 and 159.
        ConfirmQuitMeg.Find("ConfirmBtn/Text (1)").GetComponent<Text>().text = lang[159][index];
        // The AI hint text comes from row 178.
        GoAIHint.Find("text").GetComponent<Text>().text = lang[178][index];
    }
}
