/*
 * Connects the floorplan editor's Unity UI to its FloorplanerController. Start first looks up
 * panels and buttons by hierarchy path, then creates and activates the controller, and then
 * attaches listeners. Those listeners change the controller's draw state and step, act on
 * whichever wall, node, opening or floor is held in that type's static Selected field, and show or
 * hide dialogs. Once wiring is done it applies the current language. The public helpers hide or
 * show groups of panels and move the outline highlight between object buttons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// View for the floorplanning screen. It holds references to UI objects and forwards user actions
/// to the controller it creates in Start.
/// </summary>
public class FloorplanerView : View
{
    /// <summary>
    /// These fields are public, so they can be set in the Inspector, but Start overwrites most of
    /// them by path lookup. DrawWallPanel, DrawWallOPPanel, RoomPanel and DrawSettingPanel are
    /// never assigned here, so the methods that use them depend on the Inspector values.
    /// </summary>
    public Button ExitBtn, UndoBtn, SettingBtn, DrawBtn;
    public Button SaveBtn, NextStepBtn, PreStepBtn;
    public Button DrawWallBtn, DrawWallOPBtn;
    public Button DrawRoomBtn, ShowWallLengthBtn, DeleteWallBtn;
    public Transform OuterWallStep, InnerWallStep, WallOpStep, RoomStep;
    public Transform OuterWallStepInfo, InnerWallStepInfo, WallOpStepInfo, RoomStepInfo;
    public Transform ConfirmRoomPanel, ScalerPanel, DrawPanel, SettingPanel, ImportPlanPanel;
    public Transform FoatingScalerPanel, FoatingDoorPanel, FoatingWindowPanel, FoatingRoomSelectPanel, FoatingRoomBtnPanel;
    public Transform FoatingWallPanel, FoatingNodePanel;
    public Transform DrawWallPanel, DrawWallOPPanel, RoomPanel, DrawSettingPanel;
    public InputField OutsideWallInput, InsideWallInput, WallHeightInput;
    public Slider FloorplanSlider;
    public Transform EditStep, EditOuterWall, EditThinness, EditInnerWall;
    public Transform SavePanel, AskSavePanel, InputSaveInfoPanel;
    public Transform AutoDesignPanel;
    public Transform OpacityInput;
    public Transform LeftPanel, RoomHintPanel, NorthPoint, WallList;
    public Button FinishBtn, ShowMeasurementBtn, FinishWallBtn, SubscribeBtn, ToggleFloorplanBtn;
    public Transform BlockPanel, Menu;
    
    /// <summary>
    /// The order matters: every Find runs before any listener is attached, and the controller
    /// exists before the lambdas capture it.
    /// </summary>
    void Start()
    {
        //UI Pages
        Menu = transform.Find("Landscape/Menu");
        BlockPanel = transform.Find("BlockPanel");
        ExitBtn = transform.Find("Landscape/Header/Home").GetComponent<Button>();
        
        //Floorplaner
        NorthPoint = transform.Find("Landscape/NorthPoint");
        FoatingScalerPanel = transform.Find("Landscape/FoatingScalerPanel");
        FoatingWallPanel = transform.Find("Landscape/FoatingWallPanel");
        FoatingNodePanel = transform.Find("Landscape/FoatingNodePanel");
        FoatingDoorPanel = transform.Find("Landscape/FoatingDoorPanel");
        FoatingWindowPanel = transform.Find("Landscape/FoatingWindowPanel");
        FoatingRoomSelectPanel = transform.Find("Landscape/FoatingRoomPanel");
        FoatingRoomBtnPanel = transform.Find("Landscape/FoatingRoomBtnPanel");
        LeftPanel = transform.Find("Landscape/LeftPanel");
        // WallList is searched under LeftPanel, so LeftPanel has to be found first.
        WallList = LeftPanel.Find("Content/WallList");
        RoomHintPanel = transform.Find("Landscape/RoomHint");
        ShowMeasurementBtn = transform.Find("Landscape/ShowMeasurement").GetComponent<Button>();
        FinishBtn = transform.Find("Landscape/Finish").GetComponent<Button>();
        DeleteWallBtn = transform.Find("Landscape/DeleteWall").GetComponent<Button>();
        FinishWallBtn = transform.Find("Landscape/FinishWall").GetComponent<Button>();
        SubscribeBtn = transform.Find("Landscape/Subscribe").GetComponent<Button>();
        // This button is a child of the StepWallOp page, so it is only visible while that page is
        // active.
        ToggleFloorplanBtn = transform.Find("Landscape/StepWallOp/ToggleFloorplanBtn").GetComponent<Button>();
        OpacityInput = transform.Find("Landscape/Opacity");
        
        OuterWallStep = transform.Find("Landscape/StepOuterWall");
        OuterWallStepInfo = OuterWallStep.Find("Info");
        
        InnerWallStep = transform.Find("Landscape/StepInnerWall");
        InnerWallStepInfo = InnerWallStep.Find("Info");
        // The room confirmation panel is nested inside the inner-wall step, so it can only show
        // while that step is active.
        ConfirmRoomPanel = InnerWallStep.Find("RoomConfirm");
        
        WallOpStep = transform.Find("Landscape/StepWallOp");
        WallOpStepInfo = WallOpStep.Find("Info");
        
        RoomStep = transform.Find("Landscape/StepRoom");
        RoomStepInfo = RoomStep.Find("Info");
        
        EditStep = transform.Find("Landscape/StepEdit");
        EditThinness = EditStep.transform.Find("Thinness");
        EditOuterWall = EditStep.transform.Find("OuterWall");
        EditInnerWall = EditStep.transform.Find("InnerWall");
        
        SavePanel = transform.Find("Landscape/SavePanel");
        AskSavePanel = SavePanel.Find("Ask");
        InputSaveInfoPanel = SavePanel.Find("SaveInfo");
        
        AutoDesignPanel = transform.Find("Landscape/AutoDesignPanel");

        
        // Creates the controller and stores it in the base class's _myController. The cast below
        // depends on that.
        createController("Floorplaner");

        // This is a hard cast, so it throws InvalidCastException if the created controller is not
        // a FloorplanerController. The local dc is captured by every listener below.
        FloorplanerController dc = (FloorplanerController)_myController;

        // Activates the controller before any button can fire.
        _myController.OnActive();
        
        //Button Function
        ExitBtn.onClick.AddListener(delegate
        {
            // Resets the draw state, step, edit flag and delete mode before leaving, so the editor
            // opens in a clean state next time.
            dc.NowDrawState = FloorplanerController.DrawState.Scaling;
            dc.NowDrawStep = FloorplanerController.DrawStep.Editing;

            FloorplanerController.Instance.EditedWall = false;

            FloorplanerController.Instance.DeleteMode = false;

            // Puts the main camera back to skybox clearing for the page being navigated to.
            Camera.main.clearFlags = CameraClearFlags.Skybox;

            GameObject.Find("ControllerContainer").GetComponent<MainController>().GoHomePage();
        });
        // Runs the same reset as Exit, goes to the home page, and then moves on to the account
        // detail page. GoHomePage must be called before ToAccountDetailPage.
        SubscribeBtn.onClick.AddListener(delegate
        {
            dc.NowDrawState = FloorplanerController.DrawState.Scaling;
            dc.NowDrawStep = FloorplanerController.DrawStep.Editing;

            FloorplanerController.Instance.EditedWall = false;

            FloorplanerController.Instance.DeleteMode = false;

            Camera.main.clearFlags = CameraClearFlags.Skybox;

            GameObject.Find("ControllerContainer").GetComponent<MainController>().GoHomePage();

            GameObject.Find("ControllerContainer").GetComponent<HomeController>().ToAccountDetailPage();
        });
        
        // Wall
        FoatingWallPanel.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate
        {
            // The edit flag is set before the wall is destroyed, so the controller treats the plan
            // as changed.
            dc.EditedWall = true;
            
            
            // Acts on the static FloorplanerWall.Selected, which is the wall currently selected in
            // the scene.
            FloorplanerWall.Selected.OnGameObjectDestroy();
            
        });
        FoatingWallPanel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            FloorplanerWall.Selected.Deselect();
        });
        
        // Node
        FoatingNodePanel.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.EditedWall = true;
            
            
            // The node-creation list is cleared before the selected node is deleted. The Close
            // handler below clears it in the same way.
            Floorplaner.Instance.NodesCreated.Clear();

            Node.Selected.Delete(true);
            
        });
        FoatingNodePanel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            Floorplaner.Instance.NodesCreated.Clear();
            Node.Selected.Deselect();
            
        });
        
        // Opening
        FoatingDoorPanel.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Door and window panels both delete through the shared static
            // FloorplanerWallOpening.Selected.
            FloorplanerWallOpening.Selected.Delete();
        });
        FoatingDoorPanel.transform.Find("VFlip").GetComponent<Button>().onClick.AddListener(delegate
        {
            FloorplanerWallOpening.Selected.FlipV();
        });
        FoatingDoorPanel.transform.Find("HFlip").GetComponent<Button>().onClick.AddListener(delegate
        {
            FloorplanerWallOpening.Selected.FlipH();
        });
        FoatingDoorPanel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            FloorplanerWallOpening.Selected.Deselect();
        });

        
        
        // Room Button
        var rooms = FoatingRoomSelectPanel.GetComponentsInChildren<Button>();
        // Each room button passes its object name as the room type and its child Text as the
        // label.
        for (int i = 0; i < rooms.Length; i++)
        {
            // Copying to a local gives each closure its own button. Capturing i instead would give
            // every handler the final value of i, which equals rooms.Length and is out of range.
            var roombtn = rooms[i];
            
            roombtn.onClick.AddListener(delegate
            {
                FloorplanerFloor.Selected.ChangeRoomType(roombtn.name, roombtn.transform.Find("Text").GetComponent<Text>().text);
            });    
        }
        
        
        
        
        // Left Panel
        LeftPanel.Find("Selection/Wall").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool on)
        {
            // Toggles in a group also fire with false when they are switched off, so only the true
            // case is handled. Unlike Window and Door, the Wall choice does not deselect anything
            // first.
            if (on)
            {
                dc.NowDrawState = FloorplanerController.DrawState.Wall;
            }
        });
        LeftPanel.Find("Selection/Window").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool on)
        {
            if (on)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Window;
            }
        });
        LeftPanel.Find("Selection/Door").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool on)
        {
            if (on)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Door;
            }
        });
        
        // Wall Thick
        WallList.transform.Find("Viewport/Content/60mm").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Each button passes its thickness as an integer matching the button's name, for
            // example 60 for "60mm".
            dc.ChangeSelectedWallThinness(60);
        });
        WallList.transform.Find("Viewport/Content/70mm").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.ChangeSelectedWallThinness(70);
        });
        WallList.transform.Find("Viewport/Content/90mm").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.ChangeSelectedWallThinness(90);
        });
        WallList.transform.Find("Viewport/Content/100mm").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.ChangeSelectedWallThinness(100);
        });
        
        ShowMeasurementBtn.onClick.AddListener(delegate
        {
            // Passes the inverse of the current flag, so each press flips the measurement labels
            // on or off.
            dc.SwitchWallDimension(!Floorplaner.Instance.ShowMeasurements);
        });
        FinishBtn.onClick.AddListener(delegate
        {
            Debug.Log(dc.NowDrawStep);
            // Finish does different work depending on the step. The thinness and outer-wall edit
            // steps open a confirmation dialog, Scaling applies the image scale, and Editing or
            // Room leave editing. Any other step moves to the next one.
            if (dc.NowDrawStep == FloorplanerController.DrawStep.EditingThinness)
            {
                EditThinness.transform.Find("NeedUpdate").gameObject.SetActive(true);
                
            }else if (dc.NowDrawStep == FloorplanerController.DrawStep.EditingOuter)
            {
                EditOuterWall.transform.Find("NeedUpdate").gameObject.SetActive(true);
            }else if (dc.NowDrawStep == FloorplanerController.DrawStep.Scaling)
            {
                dc.ApplyImageScale();
            }
            else if (dc.NowDrawStep == FloorplanerController.DrawStep.Editing || dc.NowDrawStep == FloorplanerController.DrawStep.Room)
            {
                // Delete mode is turned off before the edit tools are hidden, so it does not stay
                // on after editing ends.
                if (dc.DeleteMode)
                {
                    dc.ToggleDeleteMode();
                }
                DeleteWallBtn.gameObject.SetActive(false);
                EditThinness.gameObject.SetActive(false);
                EditOuterWall.gameObject.SetActive(false);
                EditInnerWall.gameObject.SetActive(false);
                

                // FinishEditing is an IEnumerator, so it runs as a coroutine on this view and
                // stops if this object is disabled or destroyed.
                StartCoroutine(dc.FinishEditing());
            }
            else
            {
                dc.NextStep();
            }
        });

        // Step Outer Wall
        OuterWallStepInfo.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            OuterWallStepInfo.gameObject.SetActive(false);
        });
        OuterWallStep.transform.Find("Undo").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.Undo();
        });
        OuterWallStep.transform.Find("Thinness/Update").GetComponent<Button>().onClick.AddListener(delegate
        {
            // The value is read from a Text label, not an input field, and is parsed with the
            // current culture's number format.
            float tness = float.Parse(OuterWallStep.transform.Find("Thinness/Text").GetComponent<Text>().text);
            dc.UpdateOutsideWallThinness(tness);
        });

        
        // Step Inner Wall
        InnerWallStepInfo.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            InnerWallStepInfo.gameObject.SetActive(false);
        });
        InnerWallStep.transform.Find("Thinness/Update").GetComponent<Button>().onClick.AddListener(delegate
        {
            float tness = float.Parse(InnerWallStep.transform.Find("Thinness/Text").GetComponent<Text>().text);
            dc.UpdateInsideWallThinness(tness);
        });
        InnerWallStep.transform.Find("Undo").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.Undo();
        });
        InnerWallStep.transform.Find("PreStep").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.BackStep();
        });
        
        
        // Step Opening
        WallOpStepInfo.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            WallOpStepInfo.gameObject.SetActive(false);
        });
        RoomStepInfo.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            RoomStepInfo.gameObject.SetActive(false);
        });
        // These handlers follow the same pattern as the left panel: only a switch to on takes
        // effect, and it first clears the selection so nothing selected carries over into the new
        // tool.
        WallOpStep.transform.Find("Selection/Door").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool select)
        {
            if (select)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Door;
            }
        });
        WallOpStep.transform.Find("Selection/Window").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool select)
        {
            if (select)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Window;
            }
        });
        WallOpStep.transform.Find("PreStep").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.BackStep();
        });
        
        //Step Room
        RoomStep.transform.Find("PreStep").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.BackStep();
        });
        
        
        // Window
        FoatingWindowPanel.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate
        {
            FloorplanerWallOpening.Selected.Delete();
        });
        FoatingWindowPanel.transform.Find("Scale").GetComponent<Button>().onClick.AddListener(delegate
        {
            // After the opening is fitted to its wall, its new width is shown multiplied by 1000.
            // For example, a width of 0.9 appears as "900".
            FloorplanerWallOpening.Selected.ScaleToWall();
            FoatingWindowPanel.Find("Width").GetComponent<InputField>().text = (FloorplanerWallOpening.Selected.Width * 1000f).ToString();
        });

        //Menu
        Menu.transform.Find("Picture").GetComponent<Button>().onClick.AddListener(delegate
        {
            dc.PickImage(2048);
        });
        Menu.transform.Find("Draw").GetComponent<Button>().onClick.AddListener(delegate
        {
            // The menu is hidden before drawing starts without a background image.
            Menu.gameObject.SetActive(false);
            dc.StartDrawWithoutFloorplan();
        });

        DeleteWallBtn.onClick.AddListener(delegate
        {
            dc.ToggleDeleteMode();
        });

        
        // The thinness confirmation has three outcomes. OK moves to outer-wall editing, NO returns
        // to plain Editing, and Close only hides the dialog and stays in the current step.
        EditThinness.transform.Find("NeedUpdate/Panel/OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditThinness.transform.Find("NeedUpdate").gameObject.SetActive(false);
            dc.ToEditStep(FloorplanerController.DrawStep.EditingOuter);
        });
        EditThinness.transform.Find("NeedUpdate/Panel/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditThinness.transform.Find("NeedUpdate").gameObject.SetActive(false);
            
        });
        EditThinness.transform.Find("NeedUpdate/Panel/NO").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditThinness.transform.Find("NeedUpdate").gameObject.SetActive(false);
            dc.ToEditStep(FloorplanerController.DrawStep.Editing);
        });
        
        EditThinness.transform.Find("OuterThinness/Update").GetComponent<Button>().onClick.AddListener(delegate
        {

            string val = EditThinness.transform.Find("OuterThinness").GetComponent<InputField>().text;
            float tness;
            // Text that TryParse cannot read is ignored, and neither wall thickness is changed.
            if (val != null
                && float.TryParse(val, out tness))
            {
                dc.UpdateOutsideWallThinness(tness);
            }
            
        });
        EditThinness.transform.Find("InnerThinness/Update").GetComponent<Button>().onClick.AddListener(delegate
        {
            string val = EditThinness.transform.Find("InnerThinness").GetComponent<InputField>().text;
            float tness;
            if (val != null
                && float.TryParse(val, out tness))
            {
                dc.UpdateInsideWallThinness(tness);
            }
        });
        
        
        // In the outer-wall confirmation, OK rebuilds the floor before returning to Editing. NO
        // redraws only the inner walls.
        EditOuterWall.transform.Find("NeedUpdate/Panel/OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditOuterWall.transform.Find("NeedUpdate").gameObject.SetActive(false);
            dc.ReBuildFloor();
            dc.ToEditStep(FloorplanerController.DrawStep.Editing);
        });
        EditOuterWall.transform.Find("NeedUpdate/Panel/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditOuterWall.transform.Find("NeedUpdate").gameObject.SetActive(false);
            
        });
        EditOuterWall.transform.Find("NeedUpdate/Panel/NO").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditOuterWall.transform.Find("NeedUpdate").gameObject.SetActive(false);
            dc.ReDrawInnerWall();
            dc.ToEditStep(FloorplanerController.DrawStep.Editing);
        });
        
        
        // Choosing Wall enables the delete button, because delete mode only applies to walls here.
        EditInnerWall.Find("Selection/Wall").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool select)
        {
            if (select)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Wall;

                DeleteWallBtn.interactable = true;
            }
        });
        EditInnerWall.Find("Selection/Door").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool select)
        {
            if (select)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Door;
                // Switching to doors turns delete mode off first and disables its button, so a
                // wall deletion cannot stay armed while placing openings.
                if (dc.DeleteMode)
                {
                    dc.ToggleDeleteMode();
                }

                DeleteWallBtn.interactable = false;
            }
        });
        EditInnerWall.Find("Selection/Window").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool select)
        {
            if (select)
            {
                dc.DeselectEverything();
                dc.NowDrawState = FloorplanerController.DrawState.Window;
                if (dc.DeleteMode)
                {
                    dc.ToggleDeleteMode();
                }

                DeleteWallBtn.interactable = false;
            }
        });
        EditInnerWall.Find("Note/Panel/OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            EditInnerWall.Find("Note").gameObject.SetActive(false);
        });

        // Save Page
        AskSavePanel.transform.Find("Panel/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            AskSavePanel.gameObject.SetActive(false);
            SavePanel.gameObject.SetActive(false);
        });
        
        AskSavePanel.transform.Find("Panel/OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            AskSavePanel.gameObject.SetActive(false);
            SavePanel.gameObject.SetActive(true);
            InputSaveInfoPanel.gameObject.SetActive(true);
            // Puts keyboard focus in the name field so the user can type right away.
            InputSaveInfoPanel.transform.Find("Panel/Scroll View/Viewport/Content/Floorplanname").GetComponent<TMP_InputField>().Select();
        });
        
        AskSavePanel.transform.Find("Panel/NO").GetComponent<Button>().onClick.AddListener(delegate
        {
            InputSaveInfoPanel.gameObject.SetActive(false);
            AskSavePanel.gameObject.SetActive(false);
            SavePanel.gameObject.SetActive(false);
            
            // NO saves without a name: false and an empty string are passed, and the controller
            // then navigates on.
            StartCoroutine(dc.SaveAndGo(false, ""));
        });

        InputSaveInfoPanel.transform.Find("Panel/Scroll View/Viewport/Content/Save").GetComponent<Button>().onClick.AddListener(delegate
        {
            string name = InputSaveInfoPanel.transform.Find("Panel/Scroll View/Viewport/Content/Floorplanname").GetComponent<TMP_InputField>().text;
            // An empty or null name does nothing, and the dialog stays open.
            if (!string.IsNullOrEmpty(name))
            {
                StartCoroutine(dc.SaveAndGo(true, name));
            }
        });
        
        InputSaveInfoPanel.transform.Find("Panel/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            InputSaveInfoPanel.gameObject.SetActive(false);
            AskSavePanel.gameObject.SetActive(false);
            SavePanel.gameObject.SetActive(false);
            
        });

        AutoDesignPanel.transform.Find("Ask/Panel/OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            AutoDesignPanel.gameObject.SetActive(false);
            dc.ToDesign();
        });
        AutoDesignPanel.transform.Find("Ask/Panel/NO").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Declining auto-design turns it off before switching to design. Accepting goes
            // straight to design with it still enabled.
            AutoDesignPanel.gameObject.SetActive(false);
            dc.DisableAutoDesign();
            dc.ToDesign();
        });
        
        // Finish Btn
        FinishWallBtn.onClick.AddListener(delegate
        {
            dc.FinishSingleWall();
            // The button is hidden after the wall is closed and shown again elsewhere.
            FinishWallBtn.gameObject.SetActive(false);
        });
        
        //ToggleFloorplanBtn
        ToggleFloorplanBtn.onClick.AddListener(delegate
        {
            dc.ToggleFloorplanImg();
        });
        // The slider sits under the opacity object, and that object's own InputField mirrors each
        // slider value as text. The same value is then sent to the controller as the image
        // opacity.
        OpacityInput.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener(delegate(float value)
        {
            OpacityInput.GetComponent<InputField>().text = value.ToString();
            dc.ChangeFloorplanImgOpacity(value);
        });

        // Runs last so that every element it relabels already exists. It also sets ExitBtn, which
        // UpdateLang checks.
        UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());
    }

    /// <summary>
    /// Removes the outline from every button in the draw-opening list, then enables it on the
    /// target. The net result is a single highlighted entry. The target must have an Outline
    /// component.
    /// </summary>
    public void SelectFloorplanObject(Transform target)
    {
        var li = DrawWallOPPanel.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Button>();
        foreach (var button in li)
        {
            button.transform.GetComponent<Outline>().enabled = false;
        }

        target.GetComponent<Outline>().enabled = true;
    }

    /// <summary>
    /// Same loop as SelectFloorplanObject, but it leaves every entry unhighlighted.
    /// </summary>
    public void DeSelectAllFloorplanObject()
    {
        var li = DrawWallOPPanel.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Button>();
        foreach (var button in li)
        {
            button.transform.GetComponent<Outline>().enabled = false;
        }
    }

    /// <summary>
    /// Hides step pages, edit sub-panels, save dialogs, floating panels and the image controls.
    /// EditOuterWall and EditInnerWall are children of EditStep. Switching them off too resets
    /// their own active flags, so they stay hidden when EditStep is shown again.
    /// </summary>
    public void CloseAllUI()
    {
        OuterWallStep.gameObject.SetActive(false);
        InnerWallStep.gameObject.SetActive(false);
        WallOpStep.gameObject.SetActive(false);
        RoomStep.gameObject.SetActive(false);
        EditStep.gameObject.SetActive(false);
        
        EditInnerWall.gameObject.SetActive(false);
        EditOuterWall.gameObject.SetActive(false);
        
        SavePanel.gameObject.SetActive(false);
        AskSavePanel.gameObject.SetActive(false);
        InputSaveInfoPanel.gameObject.SetActive(false);
        
        FoatingNodePanel.gameObject.SetActive(false);
        FoatingDoorPanel.gameObject.SetActive(false);
        FoatingWindowPanel.gameObject.SetActive(false);
        FoatingScalerPanel.gameObject.SetActive(false);
        FoatingRoomSelectPanel.gameObject.SetActive(false);
        FoatingWallPanel.gameObject.SetActive(false);
        FoatingRoomSelectPanel.gameObject.SetActive(false);

        OpacityInput.gameObject.SetActive(false);
        ToggleFloorplanBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides all four draw pages and then shows the target. Because of this, passing one of the
    /// four pages leaves exactly that page visible.
    /// </summary>
    public void ChangeDrawPage(Transform target)
    {
        DrawWallPanel.gameObject.SetActive(false);
        DrawWallOPPanel.gameObject.SetActive(false);
        RoomPanel.gameObject.SetActive(false);
        DrawSettingPanel.gameObject.SetActive(false);
        
        target.gameObject.SetActive(true);
    }


    /// <summary>
    /// The ExitBtn check skips calls made before Start has looked up the UI. Each row of lang holds
    /// one string per language, and index picks the column. For example, with index 1, step 1's
    /// label gets lang[7][1].
    /// </summary>
    public override void UpdateLang(List<string[]> lang, int index) {
        if (ExitBtn == null)
        {
            return;
        }
        
        ExitBtn.transform.Find("Text (Legacy)").GetComponent<TextMeshProUGUI>().text = lang[2][index];
        
        transform.Find("Landscape/StepBar/1/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[7][index];
        transform.Find("Landscape/StepBar/2/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[8][index];
        transform.Find("Landscape/StepBar/3/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[9][index];
        transform.Find("Landscape/StepBar/4/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[10][index];
        transform.Find("Landscape/StepBar/5/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[11][index];
        
        transform.Find("Landscape/LeftPanel/Selection/Wall/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[94][index];
        // The toggle's on and off labels use the same row, so both show the same text.
        transform.Find("Landscape/LeftPanel/Selection/Wall/On/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[94][index];
        transform.Find("Landscape/LeftPanel/Content/WallList/Viewport/Content/60mm/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[95][index];
        
        transform.Find("Landscape/LeftPanel/Content/WallList/Viewport/Content/70mm/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[96][index];
        transform.Find("Landscape/LeftPanel/Content/WallList/Viewport/Content/90mm/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[97][index];
        transform.Find("Landscape/LeftPanel/Content/WallList/Viewport/Content/100mm/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[98][index];
        
        // Only the Delete, VFlip and HFlip labels of the door panel are translated here.
        transform.Find("Landscape/FoatingDoorPanel/Delete/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[99][index];
        transform.Find("Landscape/FoatingDoorPanel/VFlip/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[100][index];
        transform.Find("Landscape/FoatingDoorPanel/HFlip/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[101][index];

    }

}
