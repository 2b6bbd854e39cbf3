/*
 * Turns each frame's mouse or touch input into TouchObject entries and routes them to ITouchable
 * handlers. TouchUpdate builds one entry per finger, or one for the mouse. Each entry is tagged
 * with the first UI hit carrying an ITouchable, or else with a physics hit from the main camera;
 * touches over UI overlay layers are dropped. The array goes to FloorplanerController.Instance
 * when one exists, otherwise to HandleTouch. HandleTouch keeps the owner of the gesture in the
 * static InteractingTouchHandler across frames, dispatching one finger by touch phase and two
 * fingers to OnTwoTouch.
 */
using Assets.Plugins.UnitHelper;
using Assets.Scripts;
using Assets.Scripts.CameraControl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// Singleton

public class InputManager : MonoBehaviour
{
    RaycastHit _hit;
    RaycastHit _hit2;
    Ray _ray;
    Ray _ray2;
    /// <summary>
    /// Set by the first InputManager whose Start runs; later instances leave it unchanged.
    /// </summary>
    public static InputManager Instance;

    ITouchable _firstTouchable;
    ITouchable _secondTouchable;

    /// <summary>
    /// Shared by IsPointerOverUIObject and UiObjectsUnderPointer, which overwrite its position on
    /// each call.
    /// </summary>
    PointerEventData _eventDataCurrentPosition = new PointerEventData(EventSystem.current);

    float _touchdownTime;
    const float _tapTreshold = 0.2f;

    public bool isMouseEnabled;

    /// <summary>
    /// Entry count HandleTouch saw last frame. When the count changes, the running drag ends.
    /// </summary>
    public static int PreviousFrameTouchCount = 0;
    public static ITouchable InteractingTouchHandler;
    public static Vector2 inputPosition;

    TouchObject _lastTouchObject;
    float _tapDistanceThreshold;

    float _lastTouchDownTime;
    Vector2 _lastTouchDownPosition;

    /// <summary>
    /// Seconds a finger must stay on an unselected Furniture to count as a hold. Moving beyond the
    /// tap distance sooner hands the gesture to the camera.
    /// </summary>
    float _holdToSelectThreshold = 0.8f;

    /// <summary>
    /// A release counts as a tap only within 0.25 seconds of touch down and within
    /// _tapDistanceThreshold of the down position.
    /// </summary>
    float _tapTimeThreshold = 0.25f;
    // Use this for initialization
    void Start () {
        if (Instance == null)
            Instance = this;

        isMouseEnabled = true;

        _tapDistanceThreshold = UnitHelper.InchesToScreenUnits(0.3f); // released finger cannot be further then x from touch down position (thumb removal adjustment) 

        PreviousFrameTouchCount = 0;
    }

    /// <summary>
    /// Counts frames spent in the hold branch; Select is called once it exceeds 4.
    /// </summary>
    int touchTime;
    // Update is called once per frame
    void Update()
    {
        TouchUpdate();
    }

    bool IsPointerOverUIObject()
    {
        _eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(_eventDataCurrentPosition, results);
        return results.Count > 0;
    }


    List<RaycastResult> UiObjectsUnderPointer(Touch touch)
    {
        List<RaycastResult> results = new List<RaycastResult>();
        _eventDataCurrentPosition.position = new Vector2(touch.position.x,  touch.position.y);
        EventSystem.current.RaycastAll(_eventDataCurrentPosition, results);
        return results;
    }

    public void RefreshSecondTouchable()
    {
        _secondTouchable = null;
    }

    /// <summary>
    /// Without a main camera it returns before PreviousFrameTouchCount is updated. When the entry
    /// count differs from last frame (for example, a second finger lands or a touch is dropped over
    /// UI), the running handler gets OnTouchDragEnd with the previous frame's entry and is cleared.
    /// A DraggableButton is the exception and keeps its gesture.
    /// </summary>
    public void HandleTouch(TouchObject[] touchObjects)
    {
        if (Camera.main == null)
            return;

        int cullingMask = Camera.main.cullingMask;

        if (touchObjects.Length != PreviousFrameTouchCount && InteractingTouchHandler != null && !(InteractingTouchHandler is DraggableButton))
        {
            InteractingTouchHandler.OnTouchDragEnd(_lastTouchObject);
            InteractingTouchHandler = null;
        }

        ITouchable touchable;

        switch (touchObjects.Length)
        {
            case 0:
                break;
            case 1: //single touch
                Touch touch = touchObjects[0].Touch;
                // A UI entry uses the ITouchable on the hit UI object and a physics entry uses the
                // one on the hit collider. Anything else falls back to the camera's ITouchable, so
                // touches on empty space drive the camera.
                touchable = (touchObjects[0].IsHit) ? (touchObjects[0].Is2D) ? touchObjects[0].RaycastResult.gameObject.GetComponent<ITouchable>() : touchObjects[0].RaycastHit.collider.gameObject.GetComponent<ITouchable>() : null;
                if (touchable == null)
                    touchable = Camera.main.GetComponent<ITouchable>();

                switch (touch.phase)
                {
                    case TouchPhase.Began: //down
                        AppConfig.PointPointEffect(touchObjects[0]);
                        InteractingTouchHandler = touchable;

                         
                        // If OnTouchDown throws, the exception is swallowed and the down time and
                        // position are not recorded, so the later tap and hold checks use the
                        // older values.
                        try
                        {
                            touchable.OnTouchDown(touchObjects[0]);
                        }catch(System.Exception)
                        {
                            break;
                        }

                        _lastTouchDownPosition = touch.position;
                        _lastTouchDownTime = Time.time; //save for threshold calculation
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                    {
                            if (InteractingTouchHandler != null)
                        {
                            //select other object logic
                                if (InteractingTouchHandler is Furniture &&
                                (Furniture)InteractingTouchHandler != Furniture.SelectedFurniture)
                            {
                                    // A quick slide that starts on an unselected Furniture passes
                                    // the gesture to the camera, which gets its own touch down so
                                    // it starts from here.
                                    if (Vector2.Distance(_lastTouchDownPosition, touchObjects[0].Touch.position) > _tapDistanceThreshold && Time.time - _lastTouchDownTime < _holdToSelectThreshold)
                                    {
                                        Debug.Log("Vector2.Distance(_lastTouchDownPosition, touchObjects[0].Touch.position)");
                                        InteractingTouchHandler = Camera.main.GetComponent<ITouchable>();
                                        InteractingTouchHandler.OnTouchDown(touchObjects[0]);
                                    }
                                    else if (Time.time - _lastTouchDownTime >= _holdToSelectThreshold)
                                    {
                                        // From 0.8 seconds of holding on, OnTap and OnTouchDown
                                        // repeat on the furniture every frame, and from the fifth
                                        // such frame it is also selected.
                                        touchTime++;
                                        Debug.Log("_lastTouchDownTime >= _holdToSelectThreshold) " + touchTime);


                                        if (touchTime > 4) 
                                        {
                                            ((Furniture)InteractingTouchHandler).Select(touchObjects[0]);
                                        }

                                        ((Furniture)InteractingTouchHandler).OnTap();
                                        ((Furniture)InteractingTouchHandler).OnTouchDown(touchObjects[0]);
                                    }

                            }
                                    

                            InteractingTouchHandler.OnTouchDrag(touchObjects[0]);

                            if (touchObjects.Length > 1)
                            {
                                if (Camera.main.GetComponent<Camera3DController>())
                                {
                                        Camera.main.GetComponent<Camera3DController>().OnTouchDrag(touchObjects[1]);
                                    }
                            }
                        }
                    }
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        // The drag end goes to the gesture owner, while OnTouchUp goes to whatever
                        // is under the finger at release, which may be another object.
                        if (InteractingTouchHandler != null)
                        {
                            InteractingTouchHandler.OnTouchDragEnd(touchObjects[0]);
                            InteractingTouchHandler = null;
                        }

                        if (touchable != null)
                            touchable.OnTouchUp(touchObjects[0]);

                        if(Time.time - _lastTouchDownTime < _tapTimeThreshold)
                        {
                            if (Vector2.Distance(_lastTouchDownPosition, touchObjects[0].Touch.position) < _tapDistanceThreshold)
                            {
                                Tap(touchable, touchObjects[0]);
                            }
                        }
                        break;
                }
                break;
            case 2: //double touch
                if (touchObjects[0].Touch.phase == TouchPhase.Began)
                {
                    AppConfig.PointPointEffect(touchObjects[0]);
                    AppConfig.PointPointEffect(touchObjects[1]);
                }

                bool is2DOr3D = false;                
                List<ITouchable> htlist = new List<ITouchable>();

                for (int i = 0; i < touchObjects.Length; i++)
                {
                    if(touchObjects[i].IsHit)
                    {
                        touchable = (touchObjects[i].Is2D) ? touchObjects[i].RaycastResult.gameObject.GetComponent<ITouchable>() : touchObjects[i].RaycastHit.collider.gameObject.GetComponent<ITouchable>();

                        if (touchable != null)
                        {
                            htlist.Add(touchable);
                            is2DOr3D = true;    //Is Hit Vis And 2D
                        }
                    }
                }

                // The first ITouchable under either finger wins, else the camera. An existing
                // handler is kept, so the one chosen on the first two-finger frame keeps receiving
                // OnTwoTouch.
                var newTouchable = is2DOr3D == true ? htlist[0] : Camera.main.GetComponent<ITouchable>();
                if (InteractingTouchHandler == null)
                    InteractingTouchHandler = newTouchable;

                InteractingTouchHandler.OnTwoTouch(touchObjects);

                break;
        }

        // With two fingers and a Joystick_Port handler, the second finger also drags the 3D
        // camera.
        if (touchObjects.Length == 2)
        {
            if (((Component)(ITouchableUI)InteractingTouchHandler).GetComponent<Joystick_Port>())
            {
                if (Camera.main.GetComponent<Camera3DController>())
                {
                    Camera.main.GetComponent<Camera3DController>().OnTouchDrag(touchObjects[1]);
                }
            }
        }

        // Recorded after dispatch so the next frame can detect a change in finger count.
        // _lastTouchObject supplies the entry for the drag end sent on that change.
        PreviousFrameTouchCount = touchObjects.Length;

        if (PreviousFrameTouchCount > 0)
            _lastTouchObject = touchObjects[0];
    }

    void Tap(ITouchable ith, TouchObject touchObject)
    {

    }

    /// <summary>
    /// With the mouse enabled, real touches are ignored, and the left button down, up or held
    /// becomes one touch from TouchToMouse. With no input, an empty array is still dispatched,
    /// which lets HandleTouch end a running drag when the count drops to zero.
    /// </summary>
    public void TouchUpdate()
    {
        int touchCount = Input.touchCount;
        bool touchOccured = touchCount > 0;

        if (isMouseEnabled == true)
        {
            touchOccured = Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0);
            touchCount = 1;
        }

        List<TouchObject> touchObjects = new List<TouchObject>();

        if (touchOccured == false)
        {
            if (FloorplanerController.Instance != null)
                FloorplanerController.Instance.HandleTouch(touchObjects.ToArray());
            else
                HandleTouch(touchObjects.ToArray());
            return;
        }

        int cullingMask = 0;
        if (Camera.main != null)
            cullingMask = Camera.main.cullingMask;

        for (int i = 0; i < touchCount; i++)
        {
            Touch touch = new Touch();
            if (isMouseEnabled == false)
            {
                touch = Input.GetTouch(i);
                inputPosition = touch.position;

                int fingerId = touch.fingerId;
            }

            if (isMouseEnabled == true)
            {
                touch = TouchToMouse.MouseTouch();
                inputPosition = touch.position;
            }

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = inputPosition;
            EventSystem.current.RaycastAll(eventData, raycastResults);

            bool touchedOnFurniture = false;

            // Only the first UI hit decides. An ITouchable there becomes a UI entry. Otherwise, a
            // first hit on the UI, PageOverlay or SceneOverlay layer drops this touch unless a
            // DraggableButton owns the gesture. A dropped touch shortens the array.
            if (raycastResults.Count > 0)
            {
                RaycastResult first = raycastResults[0];
                int firstLayer = first.gameObject.layer;

                if (first.gameObject.GetComponent<ITouchable>() != null)
                {
                    touchedOnFurniture = true;
                    touchObjects.Add(new TouchObject(touch, first));
                }
                else
                {
                    if
                    (
                        firstLayer == Layers.UI
                        ||
                        firstLayer == Layers.PageOverlay
                        ||
                        firstLayer == Layers.SceneOverlay
                    )
                        if (!(InteractingTouchHandler is DraggableButton))
                            continue;
                }
            }

            if (!touchedOnFurniture)
            {
                if (Camera.main == null)
                {
                    Debug.Log("Current Camera is Null!");
                    touchObjects.Add(new TouchObject(touch));
                }
                else
                if (Physics.Raycast(Camera.main.ScreenPointToRay(inputPosition), out RaycastHit hit, Mathf.Infinity, cullingMask))
                {
                    touchObjects.Add(new TouchObject(touch, hit));
                }
                else
                {
                    touchObjects.Add(new TouchObject(touch));
                }

            }
        }


        if (FloorplanerController.Instance != null)
            FloorplanerController.Instance.HandleTouch(touchObjects.ToArray());
        else
            HandleTouch(touchObjects.ToArray());

    }

    /// <summary>
    /// Uses inputPosition as last set by TouchUpdate; returns true when any UI raycaster reports a
    /// hit there.
    /// </summary>
    public static bool IsHitUI()
    {
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = inputPosition;
        EventSystem.current.RaycastAll(eventData, raycastResults);

        if (raycastResults.Count > 0)
        {
            return true;
        }
        return false;
    }
}
