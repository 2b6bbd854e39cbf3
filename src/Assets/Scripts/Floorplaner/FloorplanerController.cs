/*
 * Runs a touch-driven floorplan editor. Touch input is sorted into taps, holds, drags and
 * two-finger gestures and routed to the touched ITouchable or to the active camera controller, and
 * those events create nodes, walls, doors and windows held in Floorplaner.Instance. DrawStep and
 * DrawState decide what each tap does, and NextStep and BackStep move through scaling, outer
 * walls, inner walls, openings, rooms and viewing. SaveJson snapshots the plan as JSON that
 * LoadFromJson rebuilds for undo and back steps. BuildAndEnterFlat turns the drawing into room
 * geometry, then FinishEditing and SaveAndGo name rooms, optionally write files and pass a
 * FlatData to the design page.
 */
using Assets.Plugins.UnitHelper;
using Assets.Scripts.CameraControl;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 戶型自訂器的 Controller
/// </summary>
public class FloorplanerController : Controller
{
    /// <summary>
    /// 自訂器狀態
    /// <para>縮放 > 外牆 > 內牆 > 物體 > 房間</para>
    /// </summary>
    public enum DrawStep
    {
        /// <summary>
        /// NextStep walks these in order: Scaling goes to OuterWall, OuterWall to InnerWall,
        /// InnerWall's room confirmation to Object, Object through FinishEditing to Room, and Room
        /// to Viewing. BackStep walks the same chain in reverse.
        /// </summary>
        Scaling,
        OuterWall,
        InnerWall,
        Object,
        Room,
        None,
        //新編輯模式
        Viewing,
        /// <summary>
        /// Edit-mode steps. Enter(true) starts in EditingThinness, where taps only select walls.
        /// ToEditStep switches to Editing, which draws inner walls on top of the built flat, or to
        /// EditingOuter, where only outer nodes respond to taps.
        /// </summary>
        Editing,
        EditingOuter,
        EditingThinness
    }
    /// <summary>
    /// 自訂器自訂模式
    /// <para>牆 > 房間 > 門 > 窗戶</para>
    /// </summary>
    public enum DrawState
    {
        /// <summary>
        /// With Wall, taps create nodes. With Door or Window, taps on a wall create that opening.
        /// Room does nothing on a wall tap. None and Scaling make OnTap return before any handling.
        /// </summary>
        Wall,
        None,
        Room,
        Door,
        Window, Scaling
    }

    /// <summary>
    /// Set by OnActive and EnterThread, and set back to null by Exit and ToDesign.
    /// </summary>
    public static FloorplanerController Instance;
    /// <summary>
    /// Found by name in EnterThread. Exit, NextStep and BackStep move it without a null check, so
    /// EnterThread must have run before them.
    /// </summary>
    Transform CameraArray;

    /// <summary>
    /// Seconds a still press must add up in _totalHoldTime before OnHold is called.
    /// </summary>
    private float _holdTimeTreshold = 0.45f;
    /// <summary>
    /// A release within this many seconds of its Began time counts as a tap, however far the finger
    /// moved.
    /// </summary>
    private float _tapTimeTreshold = 0.15f;

    /// <summary>
    /// Hold timer for the current press. It grows by Time.deltaTime while the finger stays within
    /// 0.1 inch of the down point. -1 marks the press as already held or turned into a drag, so it
    /// stops growing. Ended and Canceled reset it to 0.
    /// </summary>
    private float _totalHoldTime;
    /// <summary>
    /// 按下時間
    /// </summary>
    private float _lastTouchDownTime;
    /// <summary>
    /// 按下的時候位置
    /// </summary>
    private Vector2 _lastTouchDownPosition;
    /// <summary>
    /// 上次建立節點的時間
    /// </summary>
    private float _lastCreateNodeTime = 0;

    /// <summary>
    /// 之前畫面按下的點數量
    /// </summary>
    public int PreviousFrameTouchCount
    {
        // Touch count of the last non-empty frame. HandleTouch compares it with the current count
        // to end a gesture when fingers are added or lifted.
        get;
        private set;
    }
    private int _lastStep = 1;

    /// <summary>
    /// First touch of the most recent non-empty frame, stored at the end of HandleTouch.
    /// </summary>
    public static TouchObject _lastTouchObject;
    /// <summary>
    /// Handler that gets drag and two-finger calls for the gesture in progress. It is set at
    /// touch-down or at the first two-finger frame, and cleared on release or when the finger count
    /// changes.
    /// </summary>
    public static ITouchHandler InteractingTouchHandler;

    ///<summary>
    /// <para>目前 Camera 介面</para>
    /// <para>2D / 3D / Aerial </para>
    /// </summary>
    public static Assets.Scripts.CameraControl.ICameraController ActiveCameraController;
    public Camera3DController Camera3dController;

    /// <summary>
    /// 戶型圖
    /// </summary>
    private Texture2D floorplanTexture;
    /// <summary>
    /// 戶型圖
    /// </summary>
    private GameObject FloorplanImg;
    /// <summary>
    /// GameObject scaler
    /// </summary>
    private GameObject scaler;

    /// <summary>
    /// Latest snapshot from SaveJson, overwritten on every call. BackStepLoadJSON reloads it when
    /// going back to Object, and SaveAndGo adds room types to it and embeds it as floorPlanJson.
    /// </summary>
    private JSONObject _buildflatJson;
    /// <summary>
    /// Snapshot taken while the step is OuterWall. BackStepLoadJSON reloads it when going back from
    /// InnerWall.
    /// </summary>
    private JSONObject _outsidewallJson;

    /// <summary>
    /// 自訂器狀態
    /// </summary>
    private DrawStep _drawStep;

    /// <summary>
    /// 自訂器模式
    /// </summary>
    private DrawState _drawState;

    /// <summary>
    /// The draw state that was active when StartImageScale switched to Scaling.
    /// </summary>
    private DrawState PreDrawState;

    public DrawStep NowDrawStep { get { return _drawStep; } set { _drawStep = value; } }
    public DrawState NowDrawState { get { return _drawState; } set { _drawState = value; } }

    /// <summary>
    /// Casts the base MyView on every access, so MyView must be a FloorplanerView or the cast
    /// throws InvalidCastException.
    /// </summary>
    private FloorplanerView View { get { return (FloorplanerView)MyView; } }

    /// <summary>
    /// Gate checked first by NewCreateNodesOnTop. It is cleared when the outer outline closes, in
    /// the thinness step, when the room confirmation is accepted and in FinishEditing.
    /// ToggleDeleteMode sets it to the opposite of DeleteMode.
    /// </summary>
    public bool IsTapToDraw = true;
    /// <summary>
    /// Set whenever NewCreateNodesOnTop gets past its early returns. In the Editing step,
    /// FinishEditing reads it to choose between rebuilding the floating room buttons and going
    /// straight on to naming rooms and SaveAndGo.
    /// </summary>
    public bool EditedWall = false;
    public bool EditMode = false;
    /// <summary>
    /// While on, taps create no nodes, and a wall tap in the Editing step selects only interior
    /// walls.
    /// </summary>
    public bool DeleteMode = false;
    #region Unity Callback
    void Start()
    {
        
    }

    void Update()
    {
        
        // The scaler panel follows the scaler only while scaling is active and the scaler object
        // still exists. ApplyImageScale destroys the scaler, which stops this each frame.
        if (NowDrawState == DrawState.Scaling && scaler!=null)
        {
            UpdateScalerPanelPos();
        }
    }

    #endregion

    /// <summary>
    /// UpdateUIOnSelect sizes panel placement from this transform's parent, and EnterThread looks
    /// for Landscape/WallLengths under it.
    /// </summary>
    public Transform FloorplanerOverlay()
    {
        return MyView.transform;
    }
    public void OpenRightPanel(Transform targetPanel)
    {
    }

    /// <summary>
    /// 把Camera的畫面自定義
    /// </summary>
    public void SetCameraFullView(Camera camera = null)
    {
        if (camera != null)
        {
            // Viewport rect in 0–1 units: full width and the bottom 90% of the height, leaving the
            // top 10% of the screen to the UI.
            camera.rect = new Rect(0, 0, 1f, 0.9f);
        }
        else
        {
            // With no camera passed, the active controller's camera is changed, so
            // ActiveCameraController must already be set.
            ActiveCameraController.CameraComponent.rect = new Rect(0, 0, 1f, 0.9f);
        }
    }
    /// <summary>
    /// 把Camera的畫面自定義
    /// </summary>
    public void SetCameraWithMenuView(Camera camera = null)
    {
        if (camera != null)
        {
            // Same 90% height as SetCameraFullView but only the left 70% of the width, so the
            // right 30% is free for the menu.
            camera.rect = new Rect(0, 0, 0.7f, 0.9f);
        }
        else
        {
            ActiveCameraController.CameraComponent.rect = new Rect(0, 0, 0.7f, 0.9f);
        }
    }
    /// <summary>
    /// 觸控的處理
    /// </summary>
    /// <param name="touchObjects"></param>
    public void HandleTouch(TouchObject[] touchObjects)
    {
        bool isTouchOnUI = InputManager.IsHitUI();
        // An empty frame returns here, before PreviousFrameTouchCount is updated. The count
        // therefore keeps the last non-empty value, and the switch's case 0 is never reached.
        if (touchObjects.Length == 0)
        {
            return;
        }

        var cullMask = ActiveCameraController.CameraComponent.cullingMask;

        // When fingers are added or lifted, the current handler's drag is ended with the first
        // touch and the handler is dropped. Going from one finger to two thus ends the one-finger
        // drag before the two-finger branch picks a handler.
        if (touchObjects.Length != PreviousFrameTouchCount && InteractingTouchHandler != null)
        {
            if (touchObjects.Length != 0)
            {
                InteractingTouchHandler.OnTouchDragEnd(touchObjects[0]);
            }
            InteractingTouchHandler = null;
        }

        switch (touchObjects.Length)
        {
            case 0:
                break;
            case 1:
                {
                    // A single touch over UI returns here, before the bookkeeping at the end of
                    // the method, so PreviousFrameTouchCount and _lastTouchObject keep their older
                    // values for this frame.
                    if (isTouchOnUI)
                    {
                        return;
                    }

                    var touch = touchObjects[0].Touch;
                    // For 2D hits the ITouchable comes from the UI raycast result, for 3D hits
                    // from the collider's GameObject. A hit object without an ITouchable gives
                    // null, the same as no hit.
                    var hit = touchObjects[0].IsHit ? (touchObjects[0].Is2D ? touchObjects[0].RaycastResult.gameObject.GetComponent<ITouchable>() : touchObjects[0].RaycastHit.collider.gameObject.GetComponent<ITouchable>()) : null;
                    // Touches on empty space go to the camera controller, so panning and
                    // empty-space taps are handled there.
                    ITouchHandler h = (hit == null) ? ActiveCameraController : hit;

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:

                            // The handler chosen at touch-down keeps the drag for the whole press.
                            // Down position and time are the start points for the later tap and
                            // hold checks.
                            InteractingTouchHandler = h;

                            InteractingTouchHandler.OnTouchDown(touchObjects[0]);

                            _lastTouchDownPosition = touch.position;
                            _lastTouchDownTime = Time.time;
                            break;
                        case TouchPhase.Stationary:

                            // Accumulates hold time only while the timer has not been set to -1.
                            if (_totalHoldTime >= 0)
                            {
                                _totalHoldTime += Time.deltaTime;
                            }

                            if (_totalHoldTime > _holdTimeTreshold)
                            {
                                // Setting -1 makes the hold fire once here. In the same frame the
                                // test below then sees -1 and handles the rest of the frame as a
                                // drag.
                                _totalHoldTime = -1;
                                OnHold(h);
                            }

                            // Distance from the down point, converted from screen units to inches,
                            // so the 0.1 inch limit is the same physical distance on any screen
                            // density.
                            var holdDistance = UnitHelper.ScreenUnitsToInches(Vector3.Distance(_lastTouchDownPosition, (Vector2)touch.position));
                            // Once the hold has fired (-1), or the finger is 0.1 inch or more from
                            // the down point, the frame is handled as a drag instead of a possible
                            // hold.
                            if (_totalHoldTime != -1 && holdDistance < 0.1f)
                            {
                                if (_totalHoldTime >= 0)
                                {
                                    _totalHoldTime += Time.deltaTime;
                                }

                                if (_totalHoldTime > _holdTimeTreshold)
                                {
                                    OnHold(h);
                                }
                            }
                            else
                            {
                                _totalHoldTime = -1;
                                OnDrag(touchObjects[0].Touch);

                                if (InteractingTouchHandler != null)
                                {
                                    InteractingTouchHandler.OnTouchDrag(touchObjects[0]);
                                }
                            }
                            break;
                        case TouchPhase.Moved:
                            // The same 0.1 inch test as for stationary frames. For example, a
                            // finger 0.05 inch from its down point still adds to the hold, while
                            // one 0.2 inch away sets -1 and drags for the rest of the press.
                            var moveDistance = UnitHelper.ScreenUnitsToInches(Vector3.Distance(_lastTouchDownPosition, (Vector2)touch.position));
                            if (_totalHoldTime != -1 && moveDistance < 0.1f)
                            {
                                if (_totalHoldTime >= 0)
                                {
                                    _totalHoldTime += Time.deltaTime;
                                }

                                if (_totalHoldTime > _holdTimeTreshold)
                                {
                                    // The timer is not set to -1 here, so OnHold is called again
                                    // on each later Moved frame that stays within 0.1 inch once
                                    // the threshold has passed.
                                    OnHold(h);
                                }
                            }
                            else
                            {
                                _totalHoldTime = -1;
                                OnDrag(touchObjects[0].Touch);

                                if (InteractingTouchHandler != null)
                                {
                                    InteractingTouchHandler.OnTouchDrag(touchObjects[0]);
                                }
                            }

                            break;
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:

                            // Resets the hold timer for the next press, including after -1.
                            _totalHoldTime = 0;

                            // _lastScalerValue goes back to 0.5 at every release.
                            _lastScalerValue = 0.5f;

                            if (InteractingTouchHandler != null)
                            {
                                InteractingTouchHandler.OnTouchDragEnd(touchObjects[0]);
                                InteractingTouchHandler = null;
                            }

                            // h was worked out from this frame's raycast, so OnTouchUp goes to
                            // whatever is under the finger at release, which can differ from the
                            // handler picked at touch-down.
                            h.OnTouchUp(touchObjects[0]);

                            // For example, down at 10.00 s and up at 10.12 s is a tap, but up at
                            // 10.20 s is not. The moved distance is not checked.
                            if (Time.time - _lastTouchDownTime < _tapTimeTreshold)
                            {
                                OnTap(h, touch);
                            }

                            break;
                    }
                }
                break;

            case 2:
                {
                    // Set when at least one finger hit an ITouchable. In that case the first such
                    // hit, in touch order, handles the gesture; otherwise the camera controller
                    // does.
                    bool b = false;

                    List<ITouchHandler> TwoTouchList = new List<ITouchHandler>();

                    Debug.Log(ActiveCameraController.CameraGameObject.name);

                    //試圖找出雙指焦點物件
                    for (int i = 0; i < touchObjects.Length; i++)
                    {
                        if (touchObjects[i].IsHit)
                        {
                            var hit = (touchObjects[i].Is2D ? touchObjects[i].RaycastResult.gameObject.GetComponent<ITouchable>() : touchObjects[i].RaycastHit.collider.gameObject.GetComponent<ITouchable>());
                            Debug.Log("Try touch");
                            if (hit != null)
                            {
                                TwoTouchList.Add(hit);
                                b = true;
                            }
                        }
                    }

                    var InteractingTouchHandlerTemp = (!b) ? ActiveCameraController : TwoTouchList[0];

                    // Only the first two-finger frame sets the handler, because the count change
                    // cleared it. Later frames of the same gesture keep that handler even if the
                    // fingers move over other objects.
                    if (InteractingTouchHandler == null)
                    {
                        InteractingTouchHandler = InteractingTouchHandlerTemp;
                    }

                    InteractingTouchHandler.OnTwoTouch(touchObjects);
                }
                break;
        }

        // Saved after handling, so the next frame's comparison sees this frame's count.
        PreviousFrameTouchCount = touchObjects.Length;
        if (PreviousFrameTouchCount > 0)
        {
            _lastTouchObject = touchObjects[0];
        }
    }

    /// <summary>
    /// Drag 事件，更新牆的尺寸
    /// </summary>
    /// <param name="touch"></param>
    private void OnDrag(Touch touch)
    {
        // Each drag frame refreshes the measurements of every wall, not only the dragged one,
        // because moving one node changes the lengths of all walls that share it.
        foreach (FloorplanerWall wall in Floorplaner.Instance.AllWalls)
        {
            wall.UpdateMeasure();
        }
    }
    /// <summary>
    /// 長按事件觸發。選取節點與牆
    /// </summary>
    /// <param name="touchHandler"></param>
    private void OnHold(ITouchHandler touchHandler)
    {
        // Any earlier selection is cleared first, so at most one item is selected after a hold.
        DeselectEverything();
        Debug.Log("Call OnHold " + touchHandler);

        if (touchHandler is FloorplanerWall)
        {
            Debug.Log("Wall Hold");
            // Only interior walls can be picked by holding, and only while drawing or editing
            // inner walls.
            if (NowDrawStep == DrawStep.InnerWall || NowDrawStep == DrawStep.Editing)
            {
                FloorplanerWall wall = (FloorplanerWall)touchHandler;
                if (!wall.IsOutside)
                {
                    DeselectEverything();
                    wall.Select();
                }
            }
        }
        else if (touchHandler is Node)
        {
            // In the inner-wall and editing steps a node is selected only in Wall state. In the
            // OuterWall step any held node is selected whatever the state.
            if (NowDrawStep == DrawStep.Editing || NowDrawStep == DrawStep.InnerWall)
            {
                if (NowDrawState == DrawState.Wall)
                {
                    Node node = (Node)touchHandler;
                    node.Select();
                    return;
                }
            }
            if (NowDrawStep == DrawStep.OuterWall)
            {
                Node node = (Node)touchHandler;
                node.Select();
            }
        }
    }
    /// <summary>
    /// 輕觸畫面會觸發的事件。
    /// </summary>
    private void OnTap(ITouchHandler touchHandler, Touch touch)
    {
        // None and Scaling ignore taps. This also keeps taps from creating nodes while the
        // reference image is being scaled.
        if (NowDrawState == DrawState.None)
        {
            return;
        }
        if (NowDrawState == DrawState.Scaling)
        {
            return;
        }
        // An empty-space tap reaches the camera controller. In the Room step it first toggles the
        // floor under the touch, using a physics raycast from Camera.main.
        if (touchHandler is ICameraController)
        {
            if (NowDrawStep == DrawStep.Room)
            {
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, Mathf.Infinity))
                {

                    if (hit.collider.gameObject.GetComponent<FloorplanerFloor>() != null)
                    {
                        // Tapping the selected floor again deselects it and hides the room panel;
                        // tapping another floor selects it and points
                        // FloorplanerFloor.FoatingRoomPanel at the panel.
                        if (FloorplanerFloor.Selected == hit.collider.gameObject.GetComponent<FloorplanerFloor>())
                        {
                            FloorplanerFloor.Selected.DeSelect();
                            View.FoatingRoomSelectPanel.gameObject.SetActive(false);
                        }
                        else
                        {
                            hit.collider.gameObject.GetComponent<FloorplanerFloor>().Select();
                            View.FoatingRoomSelectPanel.gameObject.SetActive(true);
                            FloorplanerFloor.FoatingRoomPanel = View.FoatingRoomSelectPanel.transform;
                        }
                    }
                }
            }

            // After any Room handling, an empty-space tap in Wall state adds a node at the touch,
            // unless delete mode is on.
            if (DeleteMode == false)
            {
                if (NowDrawState == DrawState.Wall)
                { 
                    NewCreateNodesOnTop(touch.position);
                }
            }
        }
        else if (touchHandler is FloorplanerWall)
        {
            // Clears the earlier selection before deciding what the wall tap does.
            DeselectEverything();
            FloorplanerWall hitWall = (FloorplanerWall)touchHandler;
            // In delete mode only interior walls in the Editing step can be selected. Other
            // combinations do nothing.
            if (DeleteMode)
            {
                if (NowDrawStep == DrawStep.Editing && !hitWall.IsOutside)
                {
                    hitWall.Select();
                }
            }
            else
            {
                // The thinness step selects any tapped wall, outer ones included, so its thickness
                // can be edited.
                if (this.NowDrawStep == DrawStep.EditingThinness)
                {
                    hitWall.Select();
                }
                else
                {
                    switch (this.NowDrawState)
                    {
                        case DrawState.Room:
                            break;
                        case DrawState.Wall:
                            // In Wall state a tap on a wall adds a node at the touch point.
                            // NewCreateNodesOnTop then tries to split the wall there.
                            NewCreateNodesOnTop(touch.position);
                            break;
                        case DrawState.Door:
                            // Door and Window create the opening on the tapped wall at the touch's
                            // world position and select it.
                            CreateDoorOnWall((FloorplanerWall)touchHandler, touch.position);
                            break;
                        case DrawState.Window:
                            CreateWindowOnWall((FloorplanerWall)touchHandler, touch.position);
                            break;

                    }
                }
            }
        }
        else if (touchHandler is Node)
        {
            // EditingOuter only selects outer nodes. Taps on inner nodes do nothing.
            if (NowDrawStep == DrawStep.EditingOuter)
            {
                var hitNode = (Node)touchHandler;
                if (hitNode.isOutside)
                {
                    hitNode.Select();
                }                
            }
            else if (NowDrawStep == DrawStep.Editing)
            {
                if (NowDrawState != DrawState.Wall)
                {
                    return;
                }
                if (!DeleteMode)
                {
                    var handlerCamera = ActiveCameraController.CameraComponent;
                    // The node's world position is projected back to the screen and passed in as a
                    // tap, so the new point lands on the existing node and can join the chain to
                    // it.
                    NewCreateNodesOnTop(handlerCamera.WorldToScreenPoint(((Node)touchHandler).transform.position));
                }
            }
            else
            {
                if (NowDrawState == DrawState.Wall)
                {
                    var handlerCamera = ActiveCameraController.CameraComponent;
                    NewCreateNodesOnTop(handlerCamera.WorldToScreenPoint(((Node)touchHandler).transform.position));
                }
            }
        }
        else if (touchHandler is FloorplanerWallOpening)
        {
            if (!DeleteMode)
            {
                Debug.Log(NowDrawState);
                Debug.Log(((FloorplanerWallOpening)touchHandler).gameObject.GetComponent<FloorplanerDoor>());
                Debug.Log(((FloorplanerWallOpening)touchHandler).gameObject.GetComponent<FloorplanerWindow>());

                // An opening is selected only when its type matches the state: in Door state taps
                // on windows are ignored, and the other way round.
                if (NowDrawState == DrawState.Door)
                {
                    var h = (FloorplanerWallOpening)touchHandler;
                    if (h.gameObject.GetComponent<FloorplanerDoor>()) 
                    {                          
                        DeselectEverything();
                        h.Select();
                    }
                }
                else if(NowDrawState == DrawState.Window)
                {
                    var h = (FloorplanerWallOpening)touchHandler;
                    if (h.gameObject.GetComponent<FloorplanerWindow>())
                    {
                        DeselectEverything();
                        h.Select();
                    }
                }
            }
        }
    }

    /// <summary>
    /// screenPos becomes a Vector3 with z = 0, so the world point lies at the camera's own depth.
    /// With the top-down orthographic camera set in EnterThread, its x and z still match the tapped
    /// spot.
    /// </summary>
    void CreateDoorOnWall(FloorplanerWall wall, Vector2 screenPos)
    {
        var handlerCamera = ActiveCameraController.CameraComponent;
        var worldPos = handlerCamera.ScreenToWorldPoint(screenPos);
        wall.CreateDoor(worldPos).Select();
    }

    void CreateWindowOnWall(FloorplanerWall wall, Vector2 screenPos)
    {
        var handlerCamera = ActiveCameraController.CameraComponent;
        var worldPos = handlerCamera.ScreenToWorldPoint(screenPos);
        wall.CreateWindow(worldPos).Select();
    }



    /// <summary>
    /// Adds one point to the chain in Floorplaner.Instance.NodesCreated and joins it to the
    /// previous point with a wall. It closes the loop when the tap is near the first point, and
    /// ends the chain when the new point joins existing walls. Taps on empty space, walls and nodes
    /// all arrive here as screen positions.
    /// </summary>
    void NewCreateNodesOnTop(Vector2 screenPos)
    {
        if (!IsTapToDraw)
        {
            return;
        }
        var handlerCamera = ActiveCameraController.CameraComponent;
        var worldPos = handlerCamera.ScreenToWorldPoint(screenPos);

        // Debounce against double events. The timestamp is stored below, before the UI check, so
        // even a tap that lands on UI starts a new 0.1 s window.
        if (Time.time - _lastCreateNodeTime < 0.1f)
        {
            return;
        }
       
        _lastCreateNodeTime = Time.time;

        if (InputManager.IsHitUI())
            return;

        // All nodes lie on the ground plane, so the camera height in y is dropped.
        worldPos = new Vector3(worldPos.x, 0, worldPos.z);
        if (Floorplaner.Instance.NodesCreated.Count > 0)
        {
            Debug.Log(Vector3.Distance(worldPos, Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position));
            Debug.Log(UnitHelper.InchesToWorldUnits(0.03f, ActiveCameraController.CameraComponent));
            // A tap within 0.2 world units of the chain's last node returns without creating
            // anything.
            if (Vector3.Distance(worldPos, Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position) < 0.2f)
            {
                Debug.Log("End this batch of nodes if tap again on the current node");
                return;
            }
        }
        if (NowDrawStep == DrawStep.InnerWall)
        {
            // In the inner-wall step a snapshot is pushed onto the undo stack before every
            // accepted point, so one Undo restores the plan as it was before this tap.
            SaveJson();
        }
        Ray ray = ActiveCameraController.CameraComponent.ScreenPointToRay(screenPos);
        RaycastHit hit;
        int floorMask = 1 << Layers.Floor;
        int wallMask = 1 << Layers.Wall;
        // In the Editing step the tap must hit the floor or wall layer, so taps outside the built
        // flat add nothing.
        if (NowDrawStep == DrawStep.Editing && !Physics.Raycast(ray, out hit, Mathf.Infinity, floorMask) && !Physics.Raycast(ray, out hit, Mathf.Infinity, wallMask))
        {
            return;
        }
        EditedWall = true;            

        // Tapping close to the chain's first node closes the loop with a wall from the last node
        // to the first. The limit is 0.055 inch on screen, converted to world units at the current
        // zoom, so it grows in world size when zoomed out.
        if (Floorplaner.Instance.NodesCreated.Count > 0 && Vector3.Distance(worldPos, Floorplaner.Instance.NodesCreated[0].transform.position) < UnitHelper.InchesToWorldUnits(0.055f, ActiveCameraController.CameraComponent))
        {

            CreateWall(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1], Floorplaner.Instance.NodesCreated[0]);
            DeselectEverything();
           
            // Closing the outer outline stops drawing and enables the finish button. NodesCreated
            // is kept, so Undo in this step can remove the closing wall again.
            if (NowDrawStep == DrawStep.OuterWall)
            {
                IsTapToDraw = false;
                Floorplaner.Instance.NodesCreated[0].UpdateColorHint();
                UpdateAllNodeColorHint();

                View.FinishBtn.interactable = true;
            }
            else
            {
                Floorplaner.Instance.NodesCreated[0].UpdateColorHint();
                // Inner loops clear the chain, so the next tap starts a new run of walls.
                Floorplaner.Instance.NodesCreated.Clear();
            }

        }
        else
        {

            // Angle snapping applies only when the tap is more than 0.03 inch from the last node.
            // Within maxSlant, x is snapped before z, to the last node and then to the first one.
            // For example, with the last node at x = 2 and a tap at x = 2.05, any maxSlant above
            // 0.05 moves the tap to x = 2, which makes the wall parallel to the z axis.
            if (Floorplaner.Instance.NodesCreated.Count > 0 && Vector3.Distance(worldPos, Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position) > UnitHelper.InchesToWorldUnits(0.03f, ActiveCameraController.CameraComponent))
            {
                //門檻 斜度修正
                float maxSlant = UnitHelper.InchesToWorldUnits(0.15f, ActiveCameraController.CameraComponent);
                if (Mathf.Abs(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position.x - worldPos.x) < maxSlant)
                {
                    worldPos = new Vector3(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position.x, worldPos.y, worldPos.z);
                }
                else if (Mathf.Abs(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position.z - worldPos.z) < maxSlant)
                {
                    worldPos = new Vector3(worldPos.x, worldPos.y, Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].transform.position.z);
                }
                if (Mathf.Abs(Floorplaner.Instance.NodesCreated[0].transform.position.x - worldPos.x) < maxSlant)
                {
                    worldPos = new Vector3(Floorplaner.Instance.NodesCreated[0].transform.position.x, worldPos.y, worldPos.z);
                }
                else if (Mathf.Abs(Floorplaner.Instance.NodesCreated[0].transform.position.z - worldPos.z) < maxSlant)
                {
                    worldPos = new Vector3(worldPos.x, worldPos.y, Floorplaner.Instance.NodesCreated[0].transform.position.z);
                }
            }
            // Hidden here; the branches below show it again only for an open interior chain end.
            View.FinishWallBtn.gameObject.SetActive(false);
            var newNode = CreateNode(worldPos);
            // Names come from a counter that never goes back during drawing. LoadFromJson rebuilds
            // the counter from the number after the last underscore, so names must keep the
            // Node_<n> form.
            newNode.name = "Node_" + Floorplaner.Instance.NodeId;
            Floorplaner.Instance.NodeId++;

            if (NowDrawStep == DrawStep.OuterWall)
            {
                // Outer-wall nodes are flagged as outside and cannot be deleted.
                newNode.isOutside = true;
                newNode.Deleteable = false;
            }
            // The && operators decide which calls run. TryMerge runs only outside the OuterWall
            // step, and DivideWall runs only when TryMerge returns false. This branch is taken
            // when the node split an existing wall and a chain is in progress.
            if (NowDrawStep != DrawStep.OuterWall && (newNode.TryMerge() == false && newNode.DivideWall()) && Floorplaner.Instance.NodesCreated.Count > 0)
            {
                Debug.Log("!newNode.TryMerge() && newNode.DivideWall() && (NodesCreated.Count > 0)");
                //如果TryMerge失敗，且Divide成功，就會有新牆生成
                //如果TryMerge失敗，且Divide不成功，就代表這個點無法分割牆，檢查牆是否重複，重複則銷毀
                CreateWall(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1], newNode);
                // Counts the distinct walls at the new node. The guard on the next lines stops
                // counting after the first duplicate is found, so the result is the real count or
                // one less. For example, splitting A–B at N with the chain ending at A gives walls
                // A–N, N–B and a second A–N, so the count drops from 3 to 2.
                int adjacentWallCount = newNode.AdjacentWalls.Count;

                var adjacentWalls = newNode.AdjacentWalls;
                foreach (var wall1 in adjacentWalls)
                {
                    foreach (var wall2 in adjacentWalls)
                    {
                        if (wall1 != wall2)
                        {
                            if (adjacentWallCount != newNode.AdjacentWalls.Count)
                            {
                                break;
                            }
                            if ((wall1.AdjacentNodes[0] == wall2.AdjacentNodes[0] && wall1.AdjacentNodes[1] == wall2.AdjacentNodes[1])
                                || (wall1.AdjacentNodes[1] == wall2.AdjacentNodes[0] && wall1.AdjacentNodes[0] == wall2.AdjacentNodes[1]))
                            {
                                adjacentWallCount -= 1;
                                break;
                            }
                        }
                    }
                }
                // if adjacentWallCount>2 two of the walls are the same.
                if (adjacentWallCount > 2)
                {
                    Floorplaner.Instance.NodesCreated.Clear();
                }
                else
                {
                    Floorplaner.Instance.NodesCreated.Add(newNode);
                }
                // Runs before the return so duplicate walls left by the split are removed and
                // every node's colour hint is refreshed.
                newNode.RemoveOverlappingWalls();
                Debug.Log("new node create TryMerge");
                UpdateAllNodeColorHint();
                return;
            }
            else
            {
                // Reached in the OuterWall step, when the node merged into an existing one, when
                // it split no wall, or when no chain is in progress.
                Debug.Log("Try to merge the node to a another node NodesCreated " + Floorplaner.Instance.NodesCreated.Count);
                //如果有創造出node，則會建一面牆，且不會有unfinish wall
                if (Floorplaner.Instance.NodesCreated.Count > 0)
                {
                    FloorplanerWall newWall = CreateWall(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1], newNode);
                    // The finish-wall button appears only for interior drawing when the new node
                    // has fewer than two walls, which means the chain ends in a free end.
                    if (NowDrawStep != DrawStep.EditingOuter && NowDrawStep != DrawStep.OuterWall && newNode.AdjacentWalls.Count < 2)
                    {
                        View.FinishWallBtn.gameObject.SetActive(true);
                    }

                    //If there is already a wall between the two nodes, the new wall is destroyed

                    foreach (FloorplanerWall wall in newNode.AdjacentWalls)
                    {
                        if (wall != newWall)
                        {
                            if (wall.AdjacentNodes.Contains(Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1]))
                            {
                                newWall.OnGameObjectDestroy();
                            }
                        }
                    }
                }
                newNode.Select();
                Debug.Log("NodesCreated " + Floorplaner.Instance.NodesCreated.Count);
                Floorplaner.Instance.NodesCreated.Add(newNode);
                
                // A node with two or more walls after the Add has joined existing structure, so
                // the selection and the chain are cleared and the next tap starts fresh.
                if (Floorplaner.Instance.NodesCreated.Count > 1 && Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count-1] == newNode && newNode.AdjacentWalls.Count > 1)
                {
                    DeselectEverything();
                    Floorplaner.Instance.NodesCreated.Clear();
                }
            }
        }
    }

    public void UpdateAllNodeColorHint()
    {
        foreach (var node in Floorplaner.Instance.AllNodes)
        {
            node.UpdateColorHint();
        }
    }
    /// <summary>
    /// Links are set both ways, wall to nodes and nodes to wall, before Initialize runs. Undo and
    /// the duplicate checks read those links from both sides.
    /// </summary>
    private FloorplanerWall CreateWall(Node node1, Node node2, bool isoutside = false)
    {
        var prefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab") as GameObject);

        var wall = prefab.GetComponent<FloorplanerWall>();
        wall.IsOutside = isoutside;
        // In the OuterWall step every new wall is an outer wall and is added to OutsideWall,
        // whatever isoutside says.
        if (NowDrawStep == DrawStep.OuterWall)
        {
            wall.IsOutside = true;
            Floorplaner.Instance.OutsideWall.Add(prefab);
        }

        // Starts with an empty name. LoadFromJson sets the saved name right after creating the
        // wall.
        wall.name = string.Empty;
        wall.AdjacentNodes.Add(node1);
        wall.AdjacentNodes.Add(node2);

        node1.AdjacentWalls.Add(wall);
        node2.AdjacentWalls.Add(wall);

        wall.Initialize();

        return wall;
    }

    /// <summary>
    /// y is forced to 0, the node is added to AllNodes and placed under FloorplanerParent. Callers
    /// add it to NodesCreated themselves when it joins the chain.
    /// </summary>
    private Node CreateNode(Vector3 position)
    {
        var prefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Node_Prefab") as GameObject);
        prefab.transform.position = new Vector3(position.x, 0, position.z);

        var node = prefab.GetComponent<Node>();
        Floorplaner.Instance.AllNodes.Add(node);

        prefab.transform.parent = Floorplaner.Instance.FloorplanerParent.transform;
        return node;
    }

    /// <summary>
    /// Clears each selection kind through its static Selected field. Deselecting a floor also hides
    /// the floating room panel.
    /// </summary>
    public void DeselectEverything()
    {

        if (FloorplanerWall.Selected != null)
        {
            FloorplanerWall.Selected.Deselect();
        }

        if (Node.Selected != null)
        {
            Node.Selected.Deselect();
        }

        if (FloorplanerWallOpening.Selected != null)
        {
            FloorplanerWallOpening.Selected.Deselect();
        }
        if(FloorplanerFloor.Selected != null)
        {
            FloorplanerFloor.Selected.DeSelect();
            View.FoatingRoomSelectPanel.gameObject.SetActive(false);
        }
    }

    public override void OnActive()
    {
        base.OnActive();
        Instance = this;
    }
    /// <summary>
    /// Skips the Scaling step and starts outer-wall drawing straight away. The finish button stays
    /// disabled until NewCreateNodesOnTop closes the outline.
    /// </summary>
    public void StartDrawWithoutFloorplan()
    {
        NowDrawState = DrawState.Wall;
        NowDrawStep = DrawStep.OuterWall;

        View.FinishBtn.interactable = false;
        View.OuterWallStep.gameObject.SetActive(true);
        View.FinishBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[102][VersionSelect.Instance.GetLangIndex()];
    }
    /// <summary>
    /// 進入自訂戶型場景前的呼叫
    /// </summary>
    public void Enter(bool editmode = false)
    {
        // Stores the mode and leaves the setup to the EnterThread coroutine, which first waits one
        // frame.
        EditMode = editmode;
        StartCoroutine(EnterThread(editmode));

    }

    private IEnumerator EnterThread(bool editmode = false)
    {
        yield return null;
        //Reset Scene 2D
        //Destroy old camera controller add new 2d controller
        CameraArray = GameObject.Find("CameraArray").transform;
        // The camera rig is placed 20 units up and rotated over 1 second to look straight down,
        // giving the top-down view that the screen-to-world conversions rely on.
        CameraArray.transform.position = new Vector3(0, 20, 0);
        Camera.main.transform.localRotation = Quaternion.Euler(0, 0, 0);
        iTween.RotateTo(CameraArray.transform.gameObject, new Vector3(90, 0, 0), 1);
        // The 3D and aerial controllers are removed, and the existing 2D controller is reused or a
        // new one added. Either way ActiveCameraController points at it.
        if (Camera.main.GetComponent<Camera3DController>())
        {
            Destroy(Camera.main.GetComponent<Camera3DController>());
        }
        if (Camera.main.GetComponent<CameraAerialController>())
        {
            Destroy(Camera.main.GetComponent<CameraAerialController>());
        }
        if (!Camera.main.GetComponent<Camera2DController>())
        {
            ActiveCameraController = Camera.main.gameObject.AddComponent<Camera2DController>();
        } else
        {
            ActiveCameraController = Camera.main.GetComponent<Camera2DController>();
        }
        Instance = this;

        View.SubscribeBtn.gameObject.SetActive(false);
        // Cleanup
        View.CloseAllUI();

        // An orthographic size of 8 shows 16 world units of height. fieldOfView has no effect
        // while orthographic is true.
        Camera.main.orthographicSize = 8f;
        Camera.main.orthographic = true;
        Camera.main.fieldOfView = 60f;

        Camera.main.useOcclusionCulling = true;
        Camera.main.clearFlags = CameraClearFlags.SolidColor;
        Camera.main.backgroundColor = new Color32(195, 195, 195, 255);
        DeleteMode = false;
        IsTapToDraw = true;

        //remove floorplaner mask in normal mode
        Camera.main.cullingMask &= ~(1 << 11);
        //set floorplaner mask
        Camera.main.cullingMask |= (1 << 10);

        // Removes room labels left from an earlier session before new ones are made.
        foreach (Transform child in View.FoatingRoomBtnPanel)
        {
            Destroy(child.gameObject);
        }

        yield return new WaitForSeconds(0.1f);

        //在場景結束出現的NormalFilter處裡
        GetComponent<MainController>().EnableNormalFilter();
        // Edit mode starts in EditingThinness with tap drawing off, so taps only select walls.
        if (editmode)
        {
            View.Menu.gameObject.SetActive(false);
            View.DeleteWallBtn.gameObject.SetActive(false);
            View.EditStep.gameObject.SetActive(true);
            View.EditThinness.gameObject.SetActive(true);
            View.EditThinness.transform.Find("OuterThinness").GetComponent<InputField>().text = "";
            View.EditThinness.transform.Find("InnerThinness").GetComponent<InputField>().text = "";
            NowDrawState = DrawState.Wall;
            NowDrawStep = DrawStep.EditingThinness;
            IsTapToDraw = false;
            Debug.Log("Enter Scene");
            //拼湊語言
            foreach (var f in Floorplaner.Instance.FloorList)
            {
                // The room type is the floor name without "floor_", checked for livingroom,
                // bedroom, bathroom and kitchen in that order, and the first match wins. For
                // example, floor_bedroom_2 matches bedroom. A floor matching none of them gets no
                // label.
                string type = f.transform.name.Replace("floor_", "");
                string typestr = "";
                if (type.Contains("livingroom"))
                {
                    typestr = VersionSelect.Instance.GetLangContext()[88][VersionSelect.Instance.GetLangIndex()];
                }
                else if (type.Contains("bedroom"))
                {
                    typestr = VersionSelect.Instance.GetLangContext()[90][VersionSelect.Instance.GetLangIndex()];
                }
                else if (type.Contains("bathroom"))
                {
                    typestr = VersionSelect.Instance.GetLangContext()[92][VersionSelect.Instance.GetLangIndex()];
                }
                else if (type.Contains("kitchen"))
                {
                    typestr = VersionSelect.Instance.GetLangContext()[93][VersionSelect.Instance.GetLangIndex()];
                }

                if (typestr != "")
                {
                    // Labels sit at each floor's screen position. raycastTarget false on the image
                    // and the text lets touches pass through them to the scene.
                    GameObject go2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/FoatingRoomBtn") as GameObject);
                    go2.transform.parent = View.FoatingRoomBtnPanel;
                    Vector3 screenpos = Camera.main.WorldToScreenPoint(f.transform.position);
                    go2.transform.position = screenpos;
                    f.GetComponent<FloorplanerFloor>().FoatingButton = go2.transform;
                    go2.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = typestr;
                    go2.GetComponent<Image>().raycastTarget = false;
                    go2.transform.Find("Text").GetComponent<TextMeshProUGUI>().raycastTarget = false;
                    go2.transform.Find("Image").gameObject.SetActive(false);
                }
            }

            // Set here, but SkipForLunch sets it back to false before FinishEditing runs.
            EditedWall = true;

            View.FinishBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[102][VersionSelect.Instance.GetLangIndex()];

            //Direction
            Debug.Log(Floorplaner.Instance.FulldataJSON);
            // The north marker is shown only when the loaded data has a direction, and it is
            // rotated about z by that value.
            if (Floorplaner.Instance.FulldataJSON["direction"]!=null)
            {
                var direction = (float)Floorplaner.Instance.FulldataJSON["direction"];
                View.NorthPoint.transform.Find("Image").localRotation = Quaternion.Euler(0, 0, direction);
                View.NorthPoint.gameObject.SetActive(true);
            }
            else
            {
                View.NorthPoint.gameObject.SetActive(false);
            }

            // Without an advanced subscription the subscribe button is shown and the finish button
            // is left as the earlier UI set it. With one, the finish button is enabled.
            if (GetComponent<MainController>().UserData.Subscription.IsAdvanced == false)
            {
                View.SubscribeBtn.gameObject.SetActive(true);
            }else
            {
                View.FinishBtn.interactable = true;
            }


            //Open touch handle
            var allobjects = GameObject.FindObjectsOfType<GameObject>(true);
            foreach (GameObject go in allobjects)
            {
                //room doors windows will have component: Window
                //UI gameobject have parent

                if (go.GetComponent<Window>() == null &&
                    LayerMask.LayerToName(go.layer) != "UI" &&
                    LayerMask.LayerToName(go.layer) != "Mirror" &&
                    !go.name.Contains("Wall_") &&
                    !go.name.Contains("floor_") &&
                    !go.name.Contains("ceiling") && //in furniture
                    go.GetComponent<ITouchableUI>() == null &&
                    !go.name.Contains("Wall_") &&
                    !go.name.Contains("floor_") &&
                    !go.name.Contains("ceiling") //in furniture
                )
                {
                    {
                        go.AddComponent<ITouchableUI>();
                    }
                }
            }

            // Wall length labels are created only if none exist yet, and they start hidden.
            if (FloorplanerOverlay().transform.Find("Landscape/WallLengths").childCount == 0)
            {
                foreach (var wall in Floorplaner.Instance.AllWalls)
                {
                    wall.CreateWallMeasurements();
                    wall.ShowDimension(false);
                }
            }
            StartCoroutine(SkipForLunch());
        }
        else
        {
            View.CloseAllUI();
            View.Menu.gameObject.SetActive(true);
            View.DeleteWallBtn.gameObject.SetActive(false);

            View.FinishBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[102][VersionSelect.Instance.GetLangIndex()];

            if (File.Exists(Path.Combine(Application.persistentDataPath, "MyFloorPlan.txt")))
            {
                View.Menu.transform.Find("Save").GetComponent<Button>().interactable = true;
            }
            else
            {
                View.Menu.transform.Find("Save").GetComponent<Button>().interactable = false;
            }
        }
    }

    IEnumerator SkipForLunch()
    {
        // After two short waits the step becomes Editing with EditedWall false. With those values
        // FinishEditing rebuilds the flat, normalizes floor names, moves to Room, numbers the
        // rooms and calls SaveAndGo(false) if there is a living room.
        yield return new WaitForSeconds(0.01f);
        NowDrawStep = DrawStep.Editing;
        EditedWall = false;
        yield return new WaitForSeconds(0.01f);
        Debug.LogError(NowDrawStep.ToString() + " : " + EditedWall.ToString());
        StartCoroutine(FinishEditing());
    }
    public IEnumerator Exit()
    {
        // Restores the full-width viewport and removes room labels before the scene change.
        SetCameraFullView();
        foreach (Transform child in View.FoatingRoomBtnPanel)
        {
            Destroy(child.gameObject);
        }

        Camera.main.orthographic = true;

        // Puts the rig back to the top-down pose used in EnterThread.
        CameraArray.transform.position = new Vector3(0, 20, 0);
        CameraArray.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera.main.transform.localRotation = Quaternion.Euler(0, 0, 0);
        Camera.main.transform.localPosition = new Vector3(0, 0, 0);

        ClearUp();
        // Loads scene build index 1 and waits until loading finishes before clearing Instance and
        // going to the home page.
        AsyncOperation loadscene = SceneManager.LoadSceneAsync(1);
        while (!loadscene.isDone)
        {
            yield return null;
        }

        Instance = null;

        View.CloseAllUI();
        GetComponent<MainController>().GoHomePage();
    }

    public void DeleteUselessNode()
    {
        // Deletes every node that has no walls, so loose points from unfinished chains are not
        // saved.
        foreach (Node node in Floorplaner.Instance.AllNodes)
        {
            if (node.AdjacentWalls.Count==0)
            {
                node.Delete(true);
            }
        }
    }

    public IEnumerator FinishEditing()
    {
        // BlockPanel stays up while the flat is rebuilt. The normal path hides it after the hint;
        // the living-room check and the final SaveAndGo path leave that to later code.
        View.BlockPanel.gameObject.SetActive(true);
        DeleteUselessNode();
        IsTapToDraw = false;
        DeselectEverything();
        DeleteMode = false;
        View.FinishBtn.interactable = false;


        //Trim wall
        while (NowDrawStep == DrawStep.Editing || NowDrawStep == DrawStep.Object)
        {                
            // Each pass snapshots the plan, clears room objects, waits 0.01 s and runs a final
            // build. The loop continues only while the step is still Editing or Object, and every
            // path below either ends the coroutine or changes the step to Room.
            SaveJson();
            Floorplaner.Instance.FlatBuilt = false;
            Floorplaner.Instance.ClearUp();
            yield return new WaitForSeconds(0.01f);
            Floorplaner.Instance.BuildAndEnterFlat(true);
            if (NowDrawStep == DrawStep.Object)
            {
                NowDrawStep = DrawStep.Room;
                UpdateStepUI();
            }

            // Waits for the builder to set FlatBuilt back to true after it was cleared above.
            yield return new WaitUntil(() => Floorplaner.Instance.FlatBuilt);

            View.LeftPanel.gameObject.SetActive(false);
            View.FinishBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[104][VersionSelect.Instance.GetLangIndex()];
            // Taken from the Object step, or from Editing when walls were changed. It rebuilds the
            // floating room buttons and ends the coroutine after the hint, without naming rooms or
            // saving.
            if (NowDrawStep != DrawStep.Editing || EditedWall == true)
            {
                //Normal flow
                foreach (Transform child in View.FoatingRoomBtnPanel)
                {
                    Destroy(child.gameObject);
                }
                foreach (var f in Floorplaner.Instance.FloorList)
                {
                    GameObject go2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/FoatingRoomBtn") as GameObject);
                    go2.transform.parent = View.FoatingRoomBtnPanel;
                    Vector3 screenpos = Camera.main.WorldToScreenPoint(f.transform.position);
                    go2.transform.position = screenpos;
                    FloorplanerFloor targetfloor = f.GetComponent<FloorplanerFloor>();
                    targetfloor.FoatingButton = go2.transform;
                    // Each button toggles its own floor: a second tap on the selected floor
                    // deselects it and hides the panel.
                    go2.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if (FloorplanerFloor.Selected == targetfloor)
                        {
                            targetfloor.DeSelect();
                            View.FoatingRoomSelectPanel.gameObject.SetActive(false);
                        }
                        else
                        {
                            targetfloor.Select();
                            View.FoatingRoomSelectPanel.gameObject.SetActive(true);
                            FloorplanerFloor.FoatingRoomPanel = View.FoatingRoomSelectPanel.transform;
                        }

                    });
                    // The same type matching as in EnterThread. Matched floors are also renamed to
                    // their bare type, and buttons for unmatched floors keep the prefab's text.
                    string type = f.transform.name.Replace("floor_", "");
                    string typestr = "";
                    if (type.Contains("livingroom"))
                    {
                        typestr = "客飯廳";
                        f.transform.name = "floor_livingroom";
                    }
                    else if (type.Contains("bedroom"))
                    {
                        typestr = "睡房";
                        f.transform.name = "floor_bedroom";
                    }
                    else if (type.Contains("bathroom"))
                    {
                        typestr = "浴室";
                        f.transform.name = "floor_bathroom";
                    }
                    else if (type.Contains("kitchen"))
                    {
                        typestr = "廚房";
                        f.transform.name = "floor_kitchen";
                    }

                    if (typestr != "")
                    {
                        go2.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = typestr;
                    }
                }
                View.FinishBtn.interactable = true;
                View.RoomHintPanel.gameObject.SetActive(true);
                yield return new WaitForSeconds(2);
                View.RoomHintPanel.gameObject.SetActive(false);
                View.BlockPanel.gameObject.SetActive(false);
                yield break;
            }

            Debug.LogError("NowDrawStep == DrawStep.Editing && !EditedWall");
            // Editing without wall changes renames floors to their bare type and moves to Room,
            // which ends the loop and goes on to room naming.
            foreach (var f in Floorplaner.Instance.FloorList)
            {
                var name = f.transform.name.Replace("floor_", "");
                if (name.Contains("livingroom"))
                {
                    f.transform.name = "floor_livingroom";
                }
                else if (name.Contains("bedroom"))
                {
                    f.transform.name = "floor_bedroom";
                }
                else if (name.Contains("bathroom"))
                {
                    f.transform.name = "floor_bathroom";
                }
                else if (name.Contains("kitchen"))
                {
                    f.transform.name = "floor_kitchen";
                }
            }
            NowDrawStep = DrawStep.Room;
        }

        #region HandleRoomName
        List<string> roomNameList = new List<string>();
        bool haslivingroom = false;
        // At least one floor whose name contains "living" is required. Otherwise the hint is shown
        // for 2 s and the coroutine ends here.
        foreach (var f in Floorplaner.Instance.FloorList)
        {
            if (f.transform.name.Contains("living"))
            {
                haslivingroom = true;
                break;
            }
        }

        if (!haslivingroom)
        {
            View.FinishBtn.interactable = true;
            View.RoomHintPanel.gameObject.SetActive(true);
            yield return new WaitForSeconds(2);
            View.RoomHintPanel.gameObject.SetActive(false);
            yield break;
        }
        foreach (var f in Floorplaner.Instance.FloorList)
        {
            string type = f.transform.name.Replace("floor_", "");

            int count = 1;
            // Numbers rooms per type in list order. For example, bedroom, bedroom, kitchen become
            // floor_bedroom_1, floor_bedroom_2 and floor_kitchen_1. This assumes names were
            // reduced to their bare type above.
            count = roomNameList.FindAll(r => r == type).Count + 1;
            f.transform.name = "floor_" + type + "_" + count;
            roomNameList.Add(type);
        }
        #endregion
        View.SavePanel.gameObject.SetActive(true);
        View.InputSaveInfoPanel.gameObject.SetActive(false);
        View.AskSavePanel.gameObject.SetActive(true);
        View.BlockPanel.gameObject.SetActive(false);
        View.FinishBtn.interactable = true;


        // The save panels are hidden again in the same frame they were shown, and SaveAndGo(false)
        // goes on to the design page without writing files.
        View.InputSaveInfoPanel.gameObject.SetActive(false);
        View.AskSavePanel.gameObject.SetActive(false);
        View.SavePanel.gameObject.SetActive(false);
        StartCoroutine(SaveAndGo(false));
    }

    public void ToDesign()
    {
        // Removes the editor's flat base if one is tagged, along with the room labels and the
        // reference image.
        GameObject FlatBase = GameObject.FindGameObjectWithTag("FlatBase");
        if (FlatBase)
        {
            Destroy(FlatBase);
        }

        foreach (Transform child in View.FoatingRoomBtnPanel)
        {
            Destroy(child.gameObject);
        }

        if (FloorplanImg != null)
        {
            FloorplanImg.gameObject.SetActive(false);
        }

        if (GameObject.Find("Directional Light") != null)
        {
            GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Hard;
        }
      

        //temp boundary turn off
        if (Floorplaner.Instance.FloorplanerParent.transform.Find("FloorplanerPlane") != null)
        {
            Floorplaner.Instance.FloorplanerParent.transform.Find("FloorplanerPlane").gameObject.SetActive(false);
        }

        // Leaves the editor look for the design page: skybox background, Instance cleared, and
        // MonoFilter enabled before switching pages.
        Camera.main.clearFlags = CameraClearFlags.Skybox;
        // Dispose.
        EditedWall = false;
        Instance = null;
        GetComponent<MainController>().EnableMonoFilter();
        GetComponent<MainController>().GoDesignPage();
        View.BlockPanel.gameObject.SetActive(false);
    }

    public IEnumerator SaveAndGo(bool save,string savefilename = "")
    {
        View.BlockPanel.gameObject.SetActive(true);
        // Starts FixMaterial and waits on FlatBuilt. If the flag is already true, the wait ends at
        // once.
        StartCoroutine(Floorplaner.Instance.FixMaterial());
        //先做新的JSON
        yield return new WaitUntil(() => Floorplaner.Instance.FlatBuilt);
        // Adds a type to each room entry of the latest snapshot, taken from its floor's name in
        // lower case without "floor_". For example, floor_Bedroom_2 gives bedroom_2. A room whose
        // saved name finds no active object gets no type.
        if (_buildflatJson["Rooms"] != null)
        {
            foreach (KeyValuePair<string, JSONNode> item in (JSONArray)_buildflatJson["Rooms"])
            {
                //Rooms. delete/rename
                var o = (JSONObject)item.Value;
                GameObject room = GameObject.Find((string)o["name"]);
                if (room != null)
                {
                    var floorplanerroom = room.GetComponent<FloorplanerRoom>();
                    o.Add("type", ((UnityEngine.Object)floorplanerroom.RoomFloor).name.ToLower().Replace("floor_", ""));
                }
            }
        }
        JSONObject flatjson = new JSONObject();
        // The envelope's addressId is the selected flat's FileID when there is one, otherwise
        // "Draw". The other address fields are empty strings.
        flatjson.Add("addressId", GetComponent<HomeController>().SelectedFlatData != null ? GetComponent<HomeController>().SelectedFlatData.FileID : "Draw");
        flatjson.Add("region", "");
        flatjson.Add("district", "");
        flatjson.Add("estateName", "");
        flatjson.Add("phase", "");
        flatjson.Add("tower", "");
        flatjson.Add("floor", "");
        flatjson.Add("room", "");
        flatjson.Add("floorPlanJson", _buildflatJson);


        if (save)
        {
            // The index file's List array is kept, the file is deleted and later rewritten with
            // one more entry. Saving the same name twice overwrites the plan file but adds a
            // second index entry.
            string savemapfile_filepath = Path.Combine(Application.persistentDataPath, "SavedFloorPlanList.txt");
            string jsontext = "";
            var Jsonarray = new JSONArray();
            if (File.Exists(savemapfile_filepath))
            {
                jsontext = File.ReadAllText(Path.Combine(Application.persistentDataPath, "SavedFloorPlanList.txt"));                
                if (!String.IsNullOrEmpty(jsontext))
                {
                    var json = (JSONObject)JSON.Parse(jsontext);
                    if (json["List"]!=null)
                    {
                        Jsonarray = (JSONArray)json["List"];
                    }                
                }
                File.Delete(savemapfile_filepath);
            }
            string folderpath = Path.Combine(Application.persistentDataPath, "SavedFloorPlan");
            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }
            DateTime now = DateTime.UtcNow;
            string indifilepath = Path.Combine(folderpath, savefilename+ ".txt");

            JSONObject o = new JSONObject();
            o.Add("FileName", savefilename);
            // SaveTime is stored as a Windows file time: 100-nanosecond ticks since 1601 UTC,
            // written as a decimal string.
            o.Add("SaveTime", now.ToFileTime().ToString());
            Jsonarray.Add(o);

            var filejsontext = flatjson.ToString();
            var filedata = System.Text.Encoding.UTF8.GetBytes(filejsontext);
            File.WriteAllBytes(indifilepath, filedata);

            JSONObject savejson = new JSONObject();
            savejson.Add("List", Jsonarray);

            jsontext = savejson.ToString();
            var data = System.Text.Encoding.UTF8.GetBytes(jsontext);
            File.WriteAllBytes(savemapfile_filepath, data);
        }
        View.BlockPanel.gameObject.SetActive(false);
        // The envelope becomes the selected flat, which ToDesign's page switch then works with.
        FlatData flat = new FlatData(flatjson, true);
        GetComponent<HomeController>().SelectedFlatData = flat;
        ToDesign();
    }
    /// <summary>
    /// 更新編輯UI,按下右UI更新與接受值修改 
    /// </summary>
    public void UpdateUIOnDeselect(ITouchHandler touchHandler)
    {
        // Hides every floating panel, whichever handler was deselected.
        View.FoatingWindowPanel.gameObject.SetActive(false);
        View.FoatingDoorPanel.gameObject.SetActive(false);
        View.FoatingWallPanel.gameObject.SetActive(false);
        View.FoatingNodePanel.gameObject.SetActive(false);
        View.FoatingRoomSelectPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// 更新編輯UI,按下右UI更新與接受值修改 
    /// </summary>
    public void UpdateUIOnSelect(ITouchHandler touchHandler)
    {
        // Door is tested before Window and Wall, so the most specific panel is chosen.
        if (touchHandler is FloorplanerDoor)
        {
            var door = (FloorplanerDoor)touchHandler;
            View.FoatingDoorPanel.gameObject.SetActive(true);
            var width = View.FoatingDoorPanel.Find("Width").GetComponent<InputField>();
            // Values are shown in millimetres: metres times 1000, so a 0.9 width shows as 900.
            width.text = $"{(door.Width * 1000)}" ?? "";
            // Listeners are replaced, not added, so edits never reach items selected earlier.
            width.onEndEdit.RemoveAllListeners();
            width.onEndEdit.AddListener((string value) =>
            {
                var thickness = 0f;
                // Input is read as millimetres. Typing 900 calls SetWidth(0.9); text that does not
                // parse is ignored.
                if(float.TryParse(value,out thickness))
                {
                    door.SetWidth(thickness / 1000);
                }
            });
        }
        else if (touchHandler is FloorplanerWindow)
        {
            var window = (FloorplanerWindow)touchHandler;
            View.FoatingWindowPanel.gameObject.SetActive(true);
            var width = View.FoatingWindowPanel.Find("Width").GetComponent<InputField>();
            width.text = $"{(window.Width * 1000)}" ?? "";
            width.onEndEdit.RemoveAllListeners();
            width.onEndEdit.AddListener((string value) =>
            {
                var thickness = 0f;
                if (float.TryParse(value, out thickness))
                {
                    window.SetWidth(thickness / 1000);
                }
            });
        }
        else if (touchHandler is FloorplanerWall)
        {
            var wall = (FloorplanerWall)touchHandler;
            View.FoatingWallPanel.gameObject.SetActive(true);
            var width = View.FoatingWallPanel.Find("Width").GetComponent<InputField>();
            width.text = $"{(wall.WallWidth * 1000)}" ?? "";
            width.onEndEdit.RemoveAllListeners();
            width.onEndEdit.AddListener((string value) =>
            {
                var thickness = 0f;
                if (float.TryParse(value, out thickness))
                {
                    // The wall panel's Width field sets the wall's length, and the Thinness field
                    // below sets its thickness, both given in millimetres.
                    wall.SetLength(thickness / 1000);
                }
            });
            var thinness = View.FoatingWallPanel.Find("Thinness").GetComponent<InputField>();
            thinness.text = $"{(wall.Thickness * 1000)}" ?? "";
            thinness.onEndEdit.RemoveAllListeners();
            thinness.onEndEdit.AddListener((string value) =>
            {
                var thickness = 0f;
                if (float.TryParse(value, out thickness))
                {
                    wall.SetThickness(thickness / 1000);
                }
            });

            // Outer walls and the thinness step hide the wall's Delete button.
            if (wall.IsOutside || NowDrawStep == DrawStep.EditingThinness)
            {
                View.FoatingWallPanel.Find("Delete").gameObject.SetActive(false);
            }
            else
            {
                View.FoatingWallPanel.Find("Delete").gameObject.SetActive(true);
            }

            // The panel is anchored at the wall's position converted to canvas coordinates for the
            // overlay parent's size.
            View.FoatingWallPanel.GetComponent<RectTransform>().anchoredPosition = UnitHelper.WorldToCanvasPoint(wall.transform.position, FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta);
        }
        else if (touchHandler is Node)
        {
            // The node panel is shown only for interior nodes with at most two walls, and never
            // during the OuterWall step. Its Delete button follows the node's Deleteable flag.
            if (NowDrawStep != DrawStep.OuterWall && ((Node)touchHandler).AdjacentWalls.Count <= 2 && !((Node)touchHandler).isOutside)
            {
                View.FoatingNodePanel.gameObject.SetActive(true);
            }
            if (((Node)touchHandler).Deleteable == true)
            {
                View.FoatingNodePanel.Find("Delete").gameObject.SetActive(true);
            }else
            {
                View.FoatingNodePanel.Find("Delete").gameObject.SetActive(false);
            }
        }
    }


    public IEnumerator WaitToStartTapToDraw()
    {
        // Drawing turns on only after the current frame ends, so touch handling later in this same
        // frame still sees the old IsTapToDraw value.
        yield return new WaitForEndOfFrame();
        IsTapToDraw = true;
    }
    /// <summary>
    /// 從外牆到內牆的的進度條
    /// </summary>
    public void NextStep()
    {
        if (NowDrawStep == DrawStep.Scaling)
        {
            NowDrawState = DrawState.Wall;
            NowDrawStep = DrawStep.OuterWall;
            UpdateStepUI();
            StartCoroutine(WaitToStartTapToDraw());
            View.FinishBtn.interactable = false;

        }
        else if (NowDrawStep == DrawStep.OuterWall)
        {
            // At least one wall is needed. The snapshot taken here is kept as _outsidewallJson
            // before the flat is built and the step moves to InnerWall with a new chain.
            if(Floorplaner.Instance.AllWalls.Count == 0)
            {
                return;
            }
            SaveJson();
            ClearUp();
            BuildAndEnterFlat();
            NowDrawStep = DrawStep.InnerWall; //from now on no fill no wall
            UpdateStepUI();
            IsTapToDraw = true;
            Floorplaner.Instance.NodesCreated.Clear();
        }
        else if (NowDrawStep == DrawStep.InnerWall)
        {
            // Building from the inner-wall step opens the room confirmation in BuildAndEnterFlat.
            // Its OK button, not this method, moves on to Object.
            if (Floorplaner.Instance.AllWalls.Count == 0)
            {
                return;
            }
            
            SaveJson();
            ClearUp();
            BuildAndEnterFlat();
        }
        else if (NowDrawStep == DrawStep.Object)
        {
            SaveJson();
            StartCoroutine(FinishEditing());
        }
        else if (NowDrawStep == DrawStep.Room)
        {
            if(FloorplanerFloor.Selected!=null)
            {
                FloorplanerFloor.Selected.DeSelect();
            }

            // Viewing swaps the 2D controller for an aerial one with a perspective camera. The rig
            // sits at the origin tilted -42.3 degrees and turned 45 degrees, with the camera 10
            // units out along its local axis.
            NowDrawStep = DrawStep.Viewing;
            UpdateStepUI();
            if (Camera.main.GetComponent<Camera2DController>())
            {
                Destroy(Camera.main.GetComponent<Camera2DController>());
            }
            ActiveCameraController = Camera.main.gameObject.AddComponent<CameraAerialController>();
            ActiveCameraController.CameraComponent = Camera.main;
            ActiveCameraController.CameraGameObject = Camera.main.gameObject;

            Camera.main.orthographic = false;
            CameraArray.transform.position = new Vector3(0, 0, 0);
            CameraArray.transform.rotation = Quaternion.Euler(-42.3f, 45f, 0);
            Camera.main.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Camera.main.transform.localPosition = new Vector3(0, 10, 0);

            SetCameraFullView(Camera.main);
        }
    }
    /// <summary>
    /// 自訂器退後的進度條
    /// </summary>
    public void BackStep()
    {
        // Each branch sets the target step before BackStepLoadJSON, because that method picks
        // which snapshot to reload from NowDrawStep.
        if (NowDrawStep == DrawStep.InnerWall)
        {
            ClearUp();
            NowDrawStep = DrawStep.OuterWall;
            BackStepLoadJSON();
            UpdateStepUI();
            // The restored outer outline is already closed, so drawing stays off.
            IsTapToDraw = false;
        }
        else if (NowDrawStep == DrawStep.Object)
        {
            ClearUp();           
            NowDrawStep = DrawStep.InnerWall;
            NowDrawState = DrawState.Wall;
            BackStepLoadJSON();
            UpdateStepUI();            
            IsTapToDraw = true;
        }
        else if (NowDrawStep == DrawStep.Room)
        {
            ClearUp();
            NowDrawStep = DrawStep.Object;
            BackStepLoadJSON();
            UpdateStepUI();
        }
        else if (NowDrawStep == DrawStep.Viewing)
        {
            NowDrawStep = DrawStep.Room;
            UpdateStepUI();
            if (Camera.main.GetComponent<CameraAerialController>())
            {
                Destroy(Camera.main.GetComponent<CameraAerialController>());
            }
            ActiveCameraController = Camera.main.gameObject.AddComponent<Camera2DController>();

            // Restores the top-down orthographic rig and the 70% viewport that leaves room for the
            // menu.
            Camera.main.orthographic = true;
            CameraArray.transform.position = new Vector3(0, 20, 0);
            CameraArray.transform.rotation = Quaternion.Euler(90, 0, 0);
            Camera.main.transform.localRotation = Quaternion.Euler(0, 0, 0);
            Camera.main.transform.localPosition = new Vector3(0, 0, 0);
            SetCameraWithMenuView(Camera.main);
        }
    }
    /// <summary>
    /// 玩家按下上一步或下一步時更新玩家UI
    /// </summary>
    public void UpdateStepUI()
    {
        // Closes every panel first, then opens only the current step's panels. Thickness fields
        // show millimetres.
        View.CloseAllUI();
        switch (NowDrawStep)
        {
            case DrawStep.OuterWall:
                View.OuterWallStep.transform.Find("Thinness").GetComponent<InputField>().text = $"{(Floorplaner.Instance.OutsideWallThinness * 1000)}" ?? "";
                View.OuterWallStep.gameObject.SetActive(true);
                View.OuterWallStepInfo.gameObject.SetActive(true);
                if (FloorplanImg != null)
                {
                    View.OpacityInput.gameObject.SetActive(true);
                }
                break;
            case DrawStep.InnerWall:
                View.InnerWallStep.transform.Find("Thinness").GetComponent<InputField>().text = $"{(Floorplaner.Instance.InsideWallThinness * 1000)}" ?? "";
                View.InnerWallStep.gameObject.SetActive(true);
                View.InnerWallStepInfo.gameObject.SetActive(true);
                if (FloorplanImg != null)
                {
                    View.OpacityInput.gameObject.SetActive(true);
                }
                break;
            case DrawStep.Object:
                View.WallOpStep.gameObject.SetActive(true);
                View.WallOpStep.transform.Find("Selection/Door").GetComponent<Toggle>().isOn = true;
                View.WallOpStepInfo.gameObject.SetActive(true);
                // Entering the Object step always makes Door the active state, matching the toggle
                // set above.
                NowDrawState = DrawState.Door;
                if (FloorplanImg != null)
                {
                    View.ToggleFloorplanBtn.gameObject.SetActive(true);
                }
                break;
            case DrawStep.Room:
                View.RoomStep.gameObject.SetActive(true);
                View.RoomStepInfo.gameObject.SetActive(true);

                break;
            case DrawStep.Viewing:
                // Viewing swaps the drawing panel for the buttons that return to each drawing
                // mode, and hides the next-step button and the room labels.
                View.DrawPanel.gameObject.SetActive(false);
                View.DrawBtn.gameObject.SetActive(true);

                View.DrawWallBtn.gameObject.SetActive(true);

                View.DrawWallOPBtn.gameObject.SetActive(true);

                View.DrawRoomBtn.gameObject.SetActive(true);

                View.RoomPanel.gameObject.SetActive(true);
                View.NextStepBtn.gameObject.SetActive(false);

                View.PreStepBtn.gameObject.SetActive(true);
                View.FoatingRoomBtnPanel.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// 全部刪掉
    /// </summary>
    public void DestroyAll()
    {
        // Removes all plan objects: nodes, walls, tagged rooms, floors, ceilings and openings,
        // room labels and everything under FlatObject. LoadFromJson is then used to rebuild.
        foreach (Node node in Floorplaner.Instance.AllNodes)
        {
            Destroy(node.gameObject);
        }
        foreach (FloorplanerWall wall in Floorplaner.Instance.AllWalls)
        {
            Destroy(wall.gameObject);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Room").ToList())
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Floor").ToList())
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Ceiling").ToList())
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("WallOpening").ToList())
        {
            Destroy(go);
        }
        foreach (Transform child in View.FoatingRoomBtnPanel)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in Floorplaner.Instance.FlatObject)
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// 清除
    /// </summary>
    private void ClearUp()
    {
        // Unlike DestroyAll, nodes and walls are kept. Their trimming is undone and gizmos
        // recoloured so the flat can be built again from the same drawing.
        foreach (Node node in Floorplaner.Instance.AllNodes)
        {
            node.MergeAdjacentWallsVertices(true);
            node.IsTrimmed = false;
        }
        foreach (FloorplanerWall wall in Floorplaner.Instance.AllWalls)
        {
            if (wall.transform.Find("Mesh/WallGizmo") != null)
            {
                wall.transform.Find("Mesh/WallGizmo").GetComponent<SpriteRenderer>().color = FloorplanerColors.NormalWall;

                wall.IsTrimmed = false;
            }
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Room").ToList())
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Floor").ToList())
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Ceiling").ToList())
        {
            Destroy(go);
        }
        foreach (Transform go in Floorplaner.Instance.FlatObject)
        {
            if (go.name == "ShadowBlocker")
            {
                Destroy(go.gameObject);
            }
        }
        // Emptied here because the floor objects listed in it were destroyed above.
        Floorplaner.Instance.FloorList.Clear();
    }
    /// <summary>
    /// 上一步選項
    /// </summary>
    public void Undo()
    {
        if (NowDrawStep == DrawStep.OuterWall)
        {
            // Expects at least one node in the chain. When the last node has two walls the outline
            // is closed, so only the closing wall, the one also attached to the first node, is
            // removed and drawing turns back on.
            Node last = Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1];
            if (last.AdjacentWalls.Count == 2)
            {
                Node first = Floorplaner.Instance.NodesCreated[0];
                FloorplanerWall wall1 = last.AdjacentWalls[0];
                FloorplanerWall wall2 = last.AdjacentWalls[1];
                if (first.AdjacentWalls.Contains(wall1))
                {
                    last.AdjacentWalls.Remove(wall1);
                    first.AdjacentWalls.Remove(wall1);
                    wall1.OnGameObjectDestroy();
                }
                else if (first.AdjacentWalls.Contains(wall2))
                {
                    last.AdjacentWalls.Remove(wall2);
                    first.AdjacentWalls.Remove(wall2);
                    wall2.OnGameObjectDestroy();
                }
                IsTapToDraw = true;
                View.FinishBtn.interactable = false;
            }
            else
            {
                // Otherwise the last point itself is deleted and taken off the chain, and the new
                // last point is selected so drawing continues from there.
                last.Delete(true);
                Floorplaner.Instance.NodesCreated.Remove(last);
            }
            if (Floorplaner.Instance.NodesCreated.Count > 0)
            {
                Floorplaner.Instance.NodesCreated[0].UpdateColorHint();
                Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].Select();
            }
        }
        else
        {
            // Other steps undo by rebuilding the whole plan from the newest inner-wall snapshot.
            // Because NewCreateNodesOnTop pushes one per accepted tap, each Undo reverts one tap.
            if (_drawWallJsonList.Count>0)
            {
                DeselectEverything();
                Floorplaner.Instance.NodesCreated.Clear();
                var jsonobj = this._drawWallJsonList.Pop();
                Floorplaner.Instance.OutsideWall.Clear();
                DestroyAll();
                LoadFromJson(jsonobj);
            }
        }
    }


    /// <summary>
    /// 上一步到建立房間之前的選項
    /// </summary>
    public void BackStepLoadJSON()
    {

        // Clears the selection, the chain, the outer-wall list and every plan object before
        // reloading, so nothing from the current plan is left next to the restored one.
        DeselectEverything();
        Floorplaner.Instance.NodesCreated.Clear();
        Floorplaner.Instance.OutsideWall.Clear();
        DestroyAll();
        if (NowDrawStep == DrawStep.Object)
        {

            var jsonobj = _buildflatJson;
            LoadFromJson(jsonobj);
        }
        else if (NowDrawStep == DrawStep.InnerWall)
        {
            // Going back to InnerWall pops the newest inner-wall snapshot, so it is used only
            // once.
            var jsonobj = this._drawWallJsonList.Pop();
            LoadFromJson(jsonobj);
        }
        else if(NowDrawStep == DrawStep.OuterWall)
        {
            // Going back to OuterWall also removes the flat base built in the inner-wall step.
            GameObject FlatBase = GameObject.FindGameObjectWithTag("FlatBase");
            if (FlatBase!=null)
            {
                Destroy(FlatBase);
            }
            var jsonobj = this._outsidewallJson;
            LoadFromJson(jsonobj);
        }
    }
    /// <summary>
    /// 讀取JSON
    /// </summary>
    /// <param name="loadJson"></param>
    /// <param name="scale"></param>
    /// <param name="isReview"></param>
    /// <param name="isFengShui"></param>
    public void LoadFromJson(JSONObject loadJson, float scale = 1F, bool isReview = false, bool isFengShui = false)
    {
        //  #region Nodes
        Floorplaner.Instance.NodeId = 1;
        // Lookup list for this load only. Walls find their end nodes in it by name.
        var nodesCreated = new List<Node>();
        foreach (KeyValuePair<string, JSONNode> item in (JSONArray)loadJson["nodeData"])
        {
            var o = (JSONObject)item.Value;

            // Only x and z are multiplied by scale; y keeps its saved value.
            float position_x = (float)((JSONObject)o["position"])["x"] * scale;
            float position_y = (float)((JSONObject)o["position"])["y"];
            float position_z = (float)((JSONObject)o["position"])["z"] * scale;
            var node = CreateNode(new Vector3(position_x, position_y, position_z));
            node.name = (string)o["name"];
            nodesCreated.Add(node);

            var nameSplit = node.name.Split('_');
            // The counter is rebuilt from each name's last number. For Node_1, Node_5, Node_3 it
            // becomes 2, 6 and then 7, so it ends above the highest id and new names do not
            // collide.
            int id = int.Parse(nameSplit[nameSplit.Length - 1]);
            Floorplaner.Instance.NodeId = Math.Max(id, Floorplaner.Instance.NodeId) + 1;

            // In the OuterWall step the loaded nodes become the chain in saved order, so the
            // outline can be undone or continued.
            if (NowDrawStep == DrawStep.OuterWall)
            {
                Floorplaner.Instance.NodesCreated.Add(node);
            }

            // moveable and deleteable are parsed as text, so both keys must be present and hold
            // true or false, or bool.Parse throws.
            if ((bool.Parse((string)o["moveable"])) == false)
            {
                node.Moveable = false;
            }

            if ((bool.Parse((string)o["deleteable"])) == false)
            {
                node.Deleteable = false;
            }
        }
        //  #endregion

        // #region Walls
        var allloadwall = new List<FloorplanerWall>();

        foreach (KeyValuePair<string, JSONNode> item in (JSONArray)loadJson["wallData"])
        {
            var o = (JSONObject)item.Value;

            var node1 = (string)o["node_0"];
            var node2 = (string)o["node_1"];
            bool isOutsideWall = false;
            if (o["isoutside"] != null && bool.Parse((string)o["isoutside"]) == true)
            {
                isOutsideWall = true;
            }
            // End nodes are found by name among the nodes just loaded. Thickness comes from the
            // wall's saved scale z.
            var wall = CreateWall(nodesCreated.Find(listItem => listItem.name == node1), nodesCreated.Find(listItem => listItem.name == node2), isOutsideWall);
            wall.name = (string)o["name"];
            wall.SetThickness(float.Parse((string)o["scale"]["z"]));
            // Outer walls lock both end nodes: outside, not movable and not deletable.
            if (o["isoutside"] != null && bool.Parse((string)o["isoutside"]) == true)
            {
                Floorplaner.Instance.OutsideWall.Add(wall.gameObject);
                wall.IsOutside = true;
                foreach (Node node in wall.AdjacentNodes)
                {
                    node.isOutside = true;
                    node.Moveable = false;
                    node.Deleteable = false;
                }
            }

            allloadwall.Add(wall);
        }

        //  #region WallOpening
        if (loadJson["wallOpeningData"] != null)
        {
            var wallOpeningDataList = (JSONArray)loadJson["wallOpeningData"];
            foreach (var wallOpeningJsonNode in wallOpeningDataList)
            {
                var wallOpeningJsonObject = (JSONObject)wallOpeningJsonNode;

                var parentWall = allloadwall.Find(wall => wall.name == wallOpeningJsonObject["parentWall"]);
                FloorplanerWallOpening wallopeningobject = null;
                var name = (string)wallOpeningJsonObject["name"];
                float wallopening_x = wallOpeningJsonObject["position"]["x"].AsFloat * scale;
                float wallopening_y = wallOpeningJsonObject["position"]["y"].AsFloat;
                float wallopening_z = wallOpeningJsonObject["position"]["z"].AsFloat * scale;
                float rotation_x = wallOpeningJsonObject["rotation"]["x"].AsFloat * 1F;
                float rotation_y = wallOpeningJsonObject["rotation"]["y"].AsFloat * 1F;
                float rotation_z = wallOpeningJsonObject["rotation"]["z"].AsFloat * 1F;
                float scale_x = wallOpeningJsonObject["scale"]["x"].AsFloat * 1F;
                float scale_y = wallOpeningJsonObject["scale"]["y"].AsFloat * 1F;

                // The type is taken from the name: names containing Door become doors, all others
                // windows. Each is created at its parent wall's centre and then moved and rotated
                // to the saved values.
                if (name.Contains("Door"))
                {
                    wallopeningobject = parentWall.CreateDoor(parentWall.transform.position);
                    wallopeningobject.name = name;
                }
                else
                {
                    wallopeningobject = parentWall.CreateWindow(parentWall.transform.position);
                    wallopeningobject.name = name;
                }

                wallopeningobject.transform.position = new Vector3(wallopening_x, wallopening_y, wallopening_z);
                wallopeningobject.transform.eulerAngles = new Vector3(rotation_x, rotation_y, rotation_z);
                if (wallOpeningJsonObject["length"] != null)
                {
                    // An optional length value, divided by 100, sets an initial width before the
                    // scale-based sizing below.
                    wallopeningobject.SetWidth(float.Parse((string)wallOpeningJsonObject["length"]) / 100);
                }

                // Size is rescaled by the ratio of saved Root scale to current Root scale. For
                // example, saved scale x 1.2, current Width 0.8 and current Root scale x 1.0 give
                // a width of 0.96.
                float heightscale = scale_y * wallopeningobject.Height / wallopeningobject.transform.Find("Root").transform.localScale.y;

                wallopeningobject.SetHeight(heightscale);

                float widthscale = scale_x * wallopeningobject.Width / wallopeningobject.transform.Find("Root").transform.localScale.x;
                wallopeningobject.SetWidth(widthscale);

                wallopeningobject.SetParentWall(parentWall);
            }
        }

        if (loadJson["Rooms"] != null)
        {
            // Room entries are only logged. Rooms themselves are rebuilt by the flat builder, not
            // here.
            foreach (KeyValuePair<string, JSONNode> item3 in (JSONArray)loadJson["Rooms"])
            {

                //Rooms. delete/rename
                var o2 = (JSONObject)item3.Value;
                var name = (string)o2["name"];
                var type = (string)o2["type"];
                Debug.Log(name + "|" + type);
            }
        }

        // The saved focus node becomes the chain's end and is selected after the next fixed
        // update, so drawing can continue from it.
        if (loadJson["LastFocus"] != null)
        {
            var name = (string)loadJson["LastFocus"];
            StartCoroutine(findFocus(name));
        }
    }


    private IEnumerator findFocus(string nodeName)
    {
        yield return new WaitForFixedUpdate();
        // GameObject.Find returns only active objects, so the focus node must be active by then.
        Debug.Log("step3FlatJsonList = loaded and find focus:" + GameObject.Find(nodeName).GetComponent<Node>());
        Floorplaner.Instance.NodesCreated.Add(GameObject.Find(nodeName).GetComponent<Node>());
        GameObject.Find(nodeName).GetComponent<Node>().Select();
    }

    /// <summary>
    /// 為了確保戶型圖可以返回,做的Json系统
    /// </summary>
    public void SaveJson()
    {
        // Builds one snapshot of nodes, walls, openings, room names, the chain's last node and
        // wall height. The target depends on the step: InnerWall pushes onto the undo stack,
        // OuterWall replaces _outsidewallJson, and every completed call replaces _buildflatJson.
        var json = new JSONObject();
        //(nodeData)
        var jsonNodeData = new JSONArray();
        foreach (var item in Floorplaner.Instance.AllNodes)
        {
            if (item == null)
            {
                continue;
            }
            var data = new JSONObject();
            data.Add("name", item.name);
            var position = new JSONObject();
            position.Add("x", item.transform.position.x);
            // y is always written as 0, because nodes and openings lie on the ground plane.
            position.Add("y", 0);
            position.Add("z", item.transform.position.z);
            data.Add("position", position);
            data.Add("moveable", item.Moveable);
            data.Add("deleteable", item.Deleteable);

            jsonNodeData.Add(data);
        }
        Debug.Log("Output:" + jsonNodeData.ToString());
        json.Add("nodeData", jsonNodeData);

        //{wallData}
        var jsonWallData = new JSONArray();
        foreach (var item in Floorplaner.Instance.AllWalls)
        {
            if (item == null)
            {
                continue;
            }
            var data = new JSONObject();
            data.Add("name2", "wallname");
            data.Add("name", item.name);
            Debug.Log("Output:" + item.name);
            var position = new JSONObject();
            position.Add("x",item.transform.position.x);
            position.Add("y",0);
            position.Add("z", item.transform.position.z);
            data.Add("position", position);
            var scale = new JSONObject();
            scale.Add("x", item.transform.localScale.x);
            scale.Add("y", item.transform.localScale.y);
            scale.Add("z", item.transform.localScale.z);
            data.Add("scale", scale);
            // A wall with fewer than two nodes ends the method before any snapshot is stored, so
            // all earlier snapshots stay as they were.
            if (item.AdjacentNodes.Count < 2)
            {
                Debug.LogError("Save error ROLL BACKKK -- WALL adjacentNode less than 2. Wall the fuck?");
                return;
            }
            data.Add("node_0", item.AdjacentNodes[0].name);
            data.Add("node_1", item.AdjacentNodes[1].name);
            data.Add("haswallopening", item.WallOpenings.Count > 0);
            data.Add("isoutside", item.IsOutside);
            jsonWallData.Add(data);
        }
        json.Add("wallData", jsonWallData);


        var jsonWallOpeningData = new JSONArray();
        List<GameObject> list = new List<GameObject>();
        foreach (var WallOpeningObject in GameObject.FindGameObjectsWithTag("WallOpening").ToList())
        {
            list.Add(WallOpeningObject);
        }
        foreach (var item in list)
        {
            FloorplanerWallOpening WallOpeningObject = item.GetComponent<FloorplanerWallOpening>();
            var data = new JSONObject();
            data.Add("name", WallOpeningObject.name);
            var position = new JSONObject();
            position.Add("x", WallOpeningObject.transform.position.x);
            position.Add("y", 0);
            position.Add("z", WallOpeningObject.transform.position.z);
            data.Add("position", position);
            var scale = new JSONObject();
            // Opening scale comes from the Root child, which LoadFromJson compares against when
            // sizing. Rotation is the local Euler angles.
            scale.Add("x", WallOpeningObject.transform.Find("Root").localScale.x);
            scale.Add("y", WallOpeningObject.transform.Find("Root").localScale.y);
            scale.Add("z", WallOpeningObject.transform.Find("Root").localScale.z);
            data.Add("scale", scale);
            var rotation = new JSONObject();
            rotation.Add("x", WallOpeningObject.transform.localEulerAngles.x);
            rotation.Add("y", WallOpeningObject.transform.localEulerAngles.y);
            rotation.Add("z", WallOpeningObject.transform.localEulerAngles.z);
            data.Add("rotation", rotation);
            data.Add("Width", WallOpeningObject.Width);
            data.Add("Height", WallOpeningObject.Height);
            data.Add("FlipedV", WallOpeningObject.FlipedV);
            data.Add("FlipedH", WallOpeningObject.FlipedH);
            data.Add("parentWall", WallOpeningObject.GetParentWallName());
            jsonWallOpeningData.Add(data);
        }
        json.Add("wallOpeningData", jsonWallOpeningData);

        var jsonRoom = new JSONArray();
        List<GameObject> rooms = new List<GameObject>();
        foreach (var roomGameObject in GameObject.FindGameObjectsWithTag("Room").ToList())
        {
            rooms.Add(roomGameObject);
        }
        foreach (var item in rooms)
        {
            FloorplanerRoom room = item.GetComponent<FloorplanerRoom>();
            var data = new JSONObject();
            data.Add("name", room.name);
            jsonRoom.Add(data);
        }
        json.Add("Rooms", jsonRoom);
        // The chain's last node is stored so LoadFromJson can select it and continue the chain.
        if (Floorplaner.Instance.NodesCreated.Count>0)
        {
            json.Add("LastFocus",Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].name);
        }
        json.Add("WallHeight", Floorplaner.Instance.WallHeight);
        if (NowDrawStep == DrawStep.InnerWall)
        {
            _drawWallJsonList.Push(json);
        }
        else if (NowDrawStep == DrawStep.OuterWall)
        {
            _outsidewallJson = json;
        }

        Debug.Log(json);

        _buildflatJson = json;
    }
    #region col fill circle but steal


    private void ApplyRefFloorPlan()
    {
        if (FloorplanImg)
        {
            Destroy(FloorplanImg);
        }

        FloorplanImg = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Floorplan"));
        float imgWidth = floorplanTexture.width;
        float imgHeight = floorplanTexture.height;

        // The image is sized to 12 world units wide with its aspect kept. A 1200×800 image gives
        // multiplier 0.01 and a 12×8 quad.
        float multiplier = 12f / imgWidth;

        FloorplanImg.transform.localScale = new Vector3(imgWidth * multiplier, imgHeight * multiplier, 1);
        FloorplanImg.GetComponent<MeshRenderer>().material.mainTexture = floorplanTexture;
        FloorplanImg.transform.position = Vector3.zero;

        StartImageScale();
    }

    /// <summary>
    /// Only the scaler's yaw around y is set; the other angles are kept.
    /// </summary>
    public void UpdateScaleRotate(float value)
    {
        Vector3 eulerAngle = scaler.transform.eulerAngles;
        eulerAngle.y = value;
        scaler.transform.eulerAngles = eulerAngle;
    }

    public void UpdateScalerPanelPos()
    {
        Vector3 screenpos = Camera.main.WorldToScreenPoint(scaler.transform.Find("refpos").position);
    }

    /// <summary>
    /// 戶型圖縮放模式
    /// </summary>
    public void StartImageScale()
    {
        // Scaling state makes OnTap ignore taps while the image is measured.
        PreDrawState = NowDrawState;
        NowDrawState = DrawState.Scaling;
        NowDrawStep = DrawStep.Scaling;
        scaler = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Scaler"), Floorplaner.Instance.FloorplanerParent.transform);
        scaler.name = "Scaler";
        scaler.transform.position = Vector3.zero;
        Vector3 screenpos = Camera.main.WorldToScreenPoint(scaler.transform.position);
        View.FoatingScalerPanel.gameObject.SetActive(true);
        // An orthographic size is half the visible height, so half the larger image side fits it.
        // A 12×8 image gives size 6 and a 12-unit-high view.
        ActiveCameraController.CameraComponent.orthographicSize = Mathf.Max(FloorplanImg.transform.localScale.x, FloorplanImg.transform.localScale.y) / 2;
        View.FinishBtn.interactable = true;
        View.Menu.gameObject.SetActive(false);

    }
    /// <summary>
    /// 把底圖大小套用於戶型圖上
    /// </summary>
    public void ApplyImageScale()
    {
        if (scaler == null)
        {
            scaler = GameObject.Find("Scaler");
        }
        FloorplanerScaler floorplanerScaler = scaler.GetComponent<FloorplanerScaler>();

        // The entered width is read as millimetres. float.Parse throws if the field is empty or
        // not a number.
        floorplanerScaler.Width = float.Parse(View.FoatingScalerPanel.Find("InputField").GetComponent<InputField>().text);

        float rootscale = floorplanerScaler.Root.transform.localScale.x;

        // The image is scaled by 1/rootscale times the width in metres. For example, Root scale x
        // 2 and input 4000 give 0.5 × 4 = 2, so a 12×8 image becomes 24×8 doubled to 24×16.
        var times = 1 / rootscale;

        var tempWidth = floorplanerScaler.Width / 1000;

        FloorplanImg.transform.localScale = new Vector3(FloorplanImg.transform.localScale.x * times * tempWidth
          , FloorplanImg.transform.localScale.y * times * tempWidth, 1);
        // The camera is refitted to the new size, the scaler destroyed, and NextStep moves from
        // Scaling to OuterWall.
        ActiveCameraController.CameraComponent.orthographicSize = Mathf.Max(FloorplanImg.transform.localScale.x, FloorplanImg.transform.localScale.y) / 2;
        Destroy(scaler);
        NextStep();
    }

    private IEnumerator CropImage(Texture2D source)
    {
        // The cropper opens after the frame ends. On success the cropped texture is used as the
        // reference image. The picked source texture is destroyed in both cases.
        yield return new WaitForEndOfFrame();
        ImageCropper.Instance.Show(source, (result, originalImage, croppedImage) =>
        {
            if (result)
            {
                floorplanTexture = croppedImage;
                ApplyRefFloorPlan();
            }
            else
            {
                Debug.Log("cancel crop image");
            }
            UnityEngine.Object.DestroyImmediate(source, false);

        }, new ImageCropper.Settings()
        {
            markTextureNonReadable = false,
            visibleButtons = (ImageCropper.Button)4,
            selectionInitialPaddingLeft = 0f,
            selectionInitialPaddingTop = 0f,
            selectionInitialPaddingRight = 0f,
            selectionInitialPaddingBottom = 0f
        }, (ref int width, ref int height) => { });
    }


    public void PickImage(int maxSize)
    {
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            Debug.Log("Image path: " + path);
            // A null path means the gallery returned no image. maxSize limits the size of the
            // loaded texture.
            if (path != null)
            {
                // Create Texture from selected image
                Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize);
                if (texture == null)
                {
                    Debug.Log("Couldn't load texture from " + path);
                    return;
                }
                StartCoroutine(CropImage(texture));
            }
        }, "", "image/*");

        Debug.Log("Permission result: " + permission);
    }


    /// <summary>
    /// 變成房間
    /// </summary>
    public void BuildAndEnterFlat(bool final = false,bool fastbuild = false)
    {
        DeselectEverything();

        try
        {
            // Runs the room scanner and snapshots the plan. When final, the walls are also
            // fragmented after the first pillar is found. Any exception is logged and ends the
            // method before the steps below.
            GameObject.Find("RoomScanner").GetComponent<RoomScanner>().Init(true);
            GameObject.Find("RoomScanner").GetComponent<RoomScanner>().GetFirstPillar();
            SaveJson();
            //fix Trim after get first pillar
            if (final)
            {
                FloorplanerWall.FragmentateAllWalls(false);
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return;
        }

        // fastbuild stops after the scan and snapshot, without dialogs or final cleanup.
        if (fastbuild)
        {
            return;
        }

        if (_drawStep == DrawStep.InnerWall)
        {
            TextMeshProUGUI text = View.ConfirmRoomPanel.Find("Panel/Text").GetComponent<TextMeshProUGUI>();
            // The room count shown is the number of Floor-tagged objects the scan produced.
            string room = "根據你繪畫的平面圖\n系統分析出住宅有 ";

            int roomnumber = GameObject.FindGameObjectsWithTag("Floor").Length;
            text.text = room + roomnumber + " 個房間";

            View.ConfirmRoomPanel.gameObject.SetActive(true);

            // OK moves to the Object step with no draw state and drawing off. Back removes the
            // scanned rooms and the starting point and returns to drawing.
            View.ConfirmRoomPanel.Find("Panel/ok").GetComponent<Button>().onClick.RemoveAllListeners();
            View.ConfirmRoomPanel.Find("Panel/ok").GetComponent<Button>().onClick.AddListener(() =>
            {
                NowDrawStep = DrawStep.Object;
                NowDrawState = DrawState.None;
                View.ConfirmRoomPanel.gameObject.SetActive(false);
                UpdateStepUI();
                IsTapToDraw = false;
            });
            View.ConfirmRoomPanel.Find("Panel/back").GetComponent<Button>().onClick.AddListener(() =>
            {
                View.ConfirmRoomPanel.gameObject.SetActive(false);
                foreach (var roomGameObject in GameObject.FindGameObjectsWithTag("Room").ToList())
                {
                    Destroy(roomGameObject);
                }
                ClearUp();
                if (GameObject.Find("starting_point")!=null)
                {
                    Destroy(GameObject.Find("starting_point"));
                }
            });
        }


        Debug.Log("_drawState " + _drawState);


        if (final)
        {
            // Clean Nodes
            foreach (var nodeGameObject in GameObject.FindGameObjectsWithTag("Node"))
            {
                // Final build: Node components merge their wall vertices and are removed, and
                // their objects are destroyed 0.02 s later. Node-tagged objects without a Node
                // component become walls by layer and tag.
                var node = nodeGameObject.GetComponent<Node>();
                if (node != null)
                {
                    node.MergeAdjacentWallsVertices(false);
                    UnityEngine.Object.Destroy(node);
                    UnityEngine.Object.Destroy(nodeGameObject, 0.02f);
                }
                else
                {
                    nodeGameObject.layer = Layers.Wall;
                    nodeGameObject.tag = "Wall";
                }
            }

            foreach (GameObject wallgameObject in GameObject.FindGameObjectsWithTag("Wall"))
            {
                FloorplanerWall floorplanerWall = wallgameObject.GetComponent<FloorplanerWall>();
                if (floorplanerWall != null)
                {
                    if (wallgameObject.name == "destroyable")
                    {
                        UnityEngine.Object.Destroy(wallgameObject);
                        continue;
                    }
                    // Quotes are stripped, the mesh takes the wall's name and the wall object
                    // drops "Wall" from its own. For example, "Wall_3" in quotes gives a mesh
                    // named Wall_3 and an object named _3.
                    wallgameObject.name = wallgameObject.name.Replace("\"", "");
                    Transform mesh = wallgameObject.transform.Find("Mesh");
                    mesh.name = wallgameObject.name;
                    wallgameObject.name = wallgameObject.name.Replace("Wall", "");
                    // Wall height is applied only here, at the final build, from WallHeight.
                    wallgameObject.transform.localScale = new Vector3(wallgameObject.transform.localScale.x, Floorplaner.Instance.WallHeight, wallgameObject.transform.localScale.z);
                    Transform FloorplanerWall = wallgameObject.transform.GetChild(0);

                    Debug.Log("Process " + wallgameObject.name);
                    foreach (Transform t in MonoHelper.FindChildrenWithTag(FloorplanerWall, "Gizmo"))
                    {
                        UnityEngine.Object.Destroy(t.gameObject);
                    }

                    // Mesh children other than the ground line group and ceiling lines are removed
                    // before the mesh is moved under FlatObject and the wall object destroyed.
                    foreach (Transform t in mesh)
                    {
                        if (t.name != "GroudLineGroup" && !t.name.Contains("CeilingLine"))
                        {
                            UnityEngine.Object.Destroy(t.gameObject);
                        }
                    }
                    Debug.Log(mesh.GetComponent<MeshRenderer>().bounds);
                    mesh.SetParent(Floorplaner.Instance.FlatObject);
                    UnityEngine.Object.Destroy(wallgameObject.GetComponent<BoxCollider>());
                    UnityEngine.Object.Destroy(floorplanerWall.gameObject);
                }
            }
            foreach(GameObject wallOpeningGameObject in GameObject.FindGameObjectsWithTag("WallOpening"))
            {
                var floorplanerWallOpening = wallOpeningGameObject.GetComponent<FloorplanerWallOpening>();
                var pos = wallOpeningGameObject.transform.position;
                // Every opening is lowered by 0.03 units.
                wallOpeningGameObject.transform.position = new Vector3(pos.x, pos.y - 0.03f,pos.z);
                if (floorplanerWallOpening != null)
                {
                    if (floorplanerWallOpening is FloorplanerDoor)
                    {
                        foreach (Transform t in MonoHelper.FindChildrenWithTag(wallOpeningGameObject.transform, "Wall"))
                        {
                            // Door wall pieces with zero height are removed. The others fill the
                            // gap from the top of the opening to the wall height.
                            if(t.localScale.y == 0)
                            {
                                Destroy(t.gameObject);
                                continue;
                            }
                            t.gameObject.name = t.gameObject.name.Replace("\"", "");
                            t.SetParent(Floorplaner.Instance.FlatObject);
                            // A default Bounds starts at the origin with zero size, so b.max.y is
                            // never below 0.
                            Bounds b = new Bounds();
                            foreach (MeshRenderer m in wallOpeningGameObject.GetComponentsInChildren<MeshRenderer>())
                            {
                                b.Encapsulate(m.bounds);                                
                            }                            
                            // Height is WallHeight minus the opening top plus 0.001, centred above
                            // the top. With WallHeight 2.8 and top 2.1 the piece is 0.701 tall
                            // with its centre at y 2.4505.
                            t.localScale = new Vector3(t.localScale.x, Floorplaner.Instance.WallHeight - b.max.y + 0.001f, t.localScale.z);
                            t.localPosition = new Vector3(t.localPosition.x, b.max.y+t.localScale.y/2, t.localPosition.z);
                        }
                        wallOpeningGameObject.transform.SetParent(Floorplaner.Instance.FlatObject);
                    }
                    else if (floorplanerWallOpening is FloorplanerWindow)
                    {
                        // Windows lose their baseboard, and only the first Wall-tagged piece is
                        // resized to fill up to the wall height.
                        Destroy(wallOpeningGameObject.transform.Find("Root/BaseBoard").gameObject);
                        wallOpeningGameObject.transform.SetParent(Floorplaner.Instance.FlatObject);
                        Transform[] wallwindow = MonoHelper.FindChildrenWithTag(wallOpeningGameObject.transform, "Wall");
                        bool first = false;
                        foreach (Transform t in wallwindow)
                        {
                            t.SetParent(Floorplaner.Instance.FlatObject);
                            Debug.Log("Top___ " + t.name);
                            if (!first)
                            {
                                first = true;
                                Bounds b = new Bounds();
                                foreach (MeshRenderer m in wallOpeningGameObject.GetComponentsInChildren<MeshRenderer>())
                                {
                                    b.Encapsulate(m.bounds);
                                }
                                t.localScale = new Vector3(t.localScale.x, Floorplaner.Instance.WallHeight - b.max.y + 0.001f, t.localScale.z);
                                t.localPosition = new Vector3(t.localPosition.x, b.max.y + t.localScale.y / 2, t.localPosition.z);                                
                            }
                            t.gameObject.name = t.gameObject.name.Replace("\"", "");
                        }
                    }
                    foreach (Transform t in MonoHelper.FindChildrenWithTag(wallOpeningGameObject.transform, "Gizmo"))
                    {
                        Destroy(t.gameObject);
                    }
                    Destroy(wallOpeningGameObject.transform.Find("Fake Occlusion").gameObject);
                }
                
            }
            // FakeOcclusion-tagged objects are removed after the per-opening ones.
            foreach (var fakeOclusionGameObject in GameObject.FindGameObjectsWithTag("FakeOcclusion"))
            {
                Destroy(fakeOclusionGameObject);
            }
        }



        if (final)
        {
            foreach (Transform t in MonoHelper.FindChildrenWithTag(Floorplaner.Instance.FlatObject.transform, "Gizmo"))
            {
                Destroy(t.gameObject);
            }

            // Each floor gets a floating button that toggles its selection, as in FinishEditing.
            foreach (GameObject f in Floorplaner.Instance.FloorList)
            {
                GameObject go2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/FoatingRoomBtn") as GameObject);
                go2.transform.parent = View.FoatingRoomBtnPanel;
                Vector3 screenpos = Camera.main.WorldToScreenPoint(f.transform.position);
                go2.transform.position = screenpos;
                FloorplanerFloor targetfloor = f.GetComponent<FloorplanerFloor>();
                targetfloor.FoatingButton = go2.transform;
                go2.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (FloorplanerFloor.Selected == targetfloor)
                    {
                        targetfloor.DeSelect();
                        View.FoatingRoomSelectPanel.gameObject.SetActive(false);
                    }
                    else
                    {
                        View.FoatingRoomSelectPanel.gameObject.SetActive(true);
                        FloorplanerFloor.FoatingRoomPanel = View.FoatingRoomSelectPanel.transform;
                        targetfloor.Select();
                    }

                });
            }
        }
    }
    #endregion
    #region Floorplan Settings
    /// <summary>
    /// 角落牆壁寬度
    /// </summary>
    /// <param name="thinness"></param>
    public void UpdateOutsideWallThinness(float thinness)
    {
        // Input is millimetres, stored as metres: 240 becomes 0.24, applied to every outer wall.
        Floorplaner.Instance.OutsideWallThinness = (thinness / 1000);
        foreach (var wall in Floorplaner.Instance.AllWalls)
        {
            if (wall != null && wall.IsOutside)
            {
                wall.SetThickness(Floorplaner.Instance.OutsideWallThinness);
            }
        }
    }
    /// <summary>
    /// 牆壁寬度
    /// </summary>
    /// <param name="thinness"></param>
    public void UpdateInsideWallThinness(float thinness)
    {
        // The same conversion for interior walls only.
        Floorplaner.Instance.InsideWallThinness = (thinness / 1000);
        foreach (var wall in Floorplaner.Instance.AllWalls)
        {
            if (wall != null && !wall.IsOutside)
            {
                wall.SetThickness(Floorplaner.Instance.InsideWallThinness);
            }
        }
    }
    /// <summary>
    /// 按下UI後會變更牆壁寬度
    /// </summary>
    /// <param name="thinness"></param>
    public void ChangeSelectedWallThinness(float thinness)
    {
        if (FloorplanerWall.Selected == null)
        {
            return;
        }
        // The field is refilled from the thickness the wall reports after the call.
        FloorplanerWall.Selected.SetThickness(thinness / 1000);
        View.FoatingWallPanel.Find("Thinness").GetComponent<InputField>().text = $"{(FloorplanerWall.Selected.Thickness * 1000)}" ?? "";
    }
    /// <summary>
    /// 牆壁高度
    /// </summary>
    /// <param name="height"></param>
    public void UpdateWallHeight(float height)
    {
        // Stored in metres. Walls pick it up only at the final build.
        Floorplaner.Instance.WallHeight = (height / 1000);
    }
    /// <summary>
    /// 戶型底圖的透光程度
    /// </summary>
    public void UpdateFloorplanTransparent(float value)
    {
        if (FloorplanImg == null)
        {
            return;
        }
        // value is used directly as alpha in the 0–1 range and written to _BaseColor.
        // ChangeFloorplanImgOpacity instead takes a percentage and sets Material.color.
        Color color = FloorplanImg.GetComponent<Renderer>().material.color;
        color.a = value;
        FloorplanImg.GetComponent<Renderer>().material.SetColor("_BaseColor", color);
    }
    #endregion
    /// <summary>
    /// 建造外牆時上一步
    /// </summary>
    public void OuterWallUndo()
    {
        // Needs at least two chain nodes. A last node with two or more walls loses its second
        // wall; otherwise the node is deleted. The chain's last entry is then selected.
        if (Floorplaner.Instance.NodesCreated.Count > 1)
        {
            Debug.Log("OuterWallUndo " + Floorplaner.Instance.NodesCreated.Count);
            Node last = Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1];
            if (last.AdjacentWalls.Count > 1)
            {
                Destroy(last.AdjacentWalls[1].gameObject);
            }
            else
            {
                Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].Delete(true);
            }

            Floorplaner.Instance.NodesCreated[Floorplaner.Instance.NodesCreated.Count - 1].Select();
        }
    }
    /// <summary>
    /// 切換尺寸訊息
    /// </summary>
    public void SwitchWallDimension(bool show)
    {
        // In EditingOuter only outer walls change visibility; other steps change all walls.
        Floorplaner.Instance.ShowMeasurements = show;
        foreach (var wall in Floorplaner.Instance.AllWalls)
        {
            if (NowDrawStep == DrawStep.EditingOuter)
            {
                if (wall.IsOutside)
                {
                    wall.ShowDimension(show);
                }
            }
            else
            {
                wall.ShowDimension(show);
            }
        }
    }

    #region Delete the wall
    /// <summary>
    /// 刪牆功能的開關
    /// </summary>
    public void ToggleDeleteMode()
    {
        // Drawing is always the opposite of delete mode, and the On indicator follows the mode.
        // Interior wall highlights are cleared either way.
        DeselectEverything();
        DeleteMode = !DeleteMode;
        IsTapToDraw = !DeleteMode;
        if (DeleteMode)
        {
            View.DeleteWallBtn.transform.Find("On").gameObject.SetActive(true);
        }
        else
        {
            View.DeleteWallBtn.transform.Find("On").gameObject.SetActive(false);
        }
        foreach (var wall in Floorplaner.Instance.AllWalls)
        {
            if (!wall.IsOutside)
            {
                wall.Highlight(false);
            }
        }
    }

    public void ReDrawInnerWall()
    {
        // Removes every interior wall, then rebuilds floors from the outer walls that remain.
        foreach (var wall in Floorplaner.Instance.AllWalls)
        {
            if (!wall.IsOutside)
            {
                wall.OnGameObjectDestroy();
            }
        }
        ReBuildFloor();
    }
    public void ReBuildFloor()
    {
        // Clears room labels and room objects before a non-final build.
        foreach (Transform child in View.FoatingRoomBtnPanel)
        {
            Destroy(child.gameObject);
        }
        ClearUp();
        BuildAndEnterFlat();
    }
    #endregion

    #region Forceclose room

    public void ToEditStep(DrawStep toStep)
    {
        // Editing turns drawing on, opens the inner-wall editor with Wall selected, shows the
        // delete button and clears all wall highlights.
        if (toStep == DrawStep.Editing)
        {
            DeselectEverything();
            NowDrawStep = DrawStep.Editing;
            IsTapToDraw = true;
            View.EditInnerWall.Find("Note").gameObject.SetActive(true);
            View.EditInnerWall.Find("Selection/Wall").GetComponent<Toggle>().isOn = true;
            View.DeleteWallBtn.interactable = true;
            View.DeleteWallBtn.gameObject.SetActive(true);
            View.EditThinness.gameObject.SetActive(false);
            View.EditOuterWall.gameObject.SetActive(false);
            View.EditInnerWall.gameObject.SetActive(true);
            foreach (var wall in Floorplaner.Instance.AllWalls)
            {
                wall.Highlight(false);
            }
        }
        else if (toStep == DrawStep.EditingOuter)
        {
            // EditingOuter opens only the outer-wall editor and leaves IsTapToDraw unchanged.
            DeselectEverything();
            NowDrawStep = DrawStep.EditingOuter;
            View.DeleteWallBtn.gameObject.SetActive(false);
            View.EditThinness.gameObject.SetActive(false);
            View.EditInnerWall.gameObject.SetActive(false);
            View.EditOuterWall.gameObject.SetActive(true);
        }
    }
    #endregion
    /// <summary>
    /// 完成牆壁客製化,套用到房間
    /// </summary>
    public void FinishSingleWall()
    {
        // Ends the current chain only when a node is selected. The next tap then starts a new
        // chain.
        if (Node.Selected != null)
        {
            Node.Selected.Deselect();
            Floorplaner.Instance.NodesCreated.Clear();
        }
    }
    /// <summary>
    /// 停用自動設計
    /// </summary>
    public void DisableAutoDesign()
    {
        GetComponent<MainController>().AutoDesignLivingroom = false;
        GetComponent<MainController>().AutoDesignBedroom = false;
        GetComponent<MainController>().AutoDesignKitchen = false;
    }

    public void ToggleFloorplanImg()
    {
        // The On indicator is shown while the image is hidden, and Off while it is shown.
        if (this.FloorplanImg != null)
        {
            if (FloorplanImg.gameObject.activeSelf)
            {
                FloorplanImg.gameObject.SetActive(false);
                View.ToggleFloorplanBtn.transform.Find("On").gameObject.SetActive(true);
                View.ToggleFloorplanBtn.transform.Find("Off").gameObject.SetActive(false);
            }
            else
            {
                FloorplanImg.gameObject.SetActive(true);
                View.ToggleFloorplanBtn.transform.Find("On").gameObject.SetActive(false);
                View.ToggleFloorplanBtn.transform.Find("Off").gameObject.SetActive(true);
            }
        }
    }
    public void ChangeFloorplanImgOpacity(float value)
    {
        if (this.FloorplanImg != null)
        {
            Color color = FloorplanImg.GetComponent<Renderer>().material.color;
            // value is a percentage: 50 gives alpha 0.5.
            color.a = value * 0.01f;
            FloorplanImg.GetComponent<Renderer>().material.color = color;
        }
    }

    #region private , QA

    /// <summary>
    /// HandleTouch resets this to 0.5 at every touch release.
    /// </summary>
    public float _lastScalerValue = 0.5f;
    /// <summary>
    /// Undo stack of inner-wall snapshots, newest on top. SaveJson pushes during InnerWall; Undo
    /// and going back to InnerWall pop.
    /// </summary>
    private Stack<JSONObject> _drawWallJsonList = new Stack<JSONObject>();

    #endregion
}
