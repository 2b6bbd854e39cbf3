/*
 * Runs an on-screen joystick that moves a camera rig. Pointer events or TouchObject callbacks turn
 * a screen position into input, an offset from the background's center scaled so its edge is 1.
 * Each fixed step reads Horizontal and Vertical and translates the camera's parent. Before moving,
 * a short raycast checks each axis and may zero it, which can also trigger door, window or wall
 * messages on DesignController. Start, or SetTargetCamera, must run before any input event,
 * because they set canvas and handle.
 */
using System;
using Assets.Scripts.CameraControl;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// FixedUpdate moves the camera rig only when the type is Move.
/// </summary>
public enum JoystickType
{
    Move,
	Rotate
}

public class Joystick_Port : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IDragHandler
{
	/// <summary>
	/// Static, so every joystick instance shares it; it holds whatever the last Move joystick's
	/// fixed step decided.
	/// </summary>
	public static bool IsMoving;
	
	/// <summary>
	/// Handle travel as a multiple of the background radius.
	/// </summary>
	[SerializeField] private float handleRange = 1;
	/// <summary>
	/// Input magnitude, with 1 at the background edge, at or below which input is zeroed.
	/// </summary>
	[SerializeField] private float deadZone = 0;
	[SerializeField] private AxisOptions axisOptions = AxisOptions.Both;
	[SerializeField] private JoystickType joystickType = JoystickType.Move;
	/// <summary>
	/// When set, the matching axis is rounded to -1, 0 or 1 through SnapFloat.
	/// </summary>
	[SerializeField] private bool snapX = false;
	[SerializeField] private bool snapY = false;

	[SerializeField] protected RectTransform background = null;
	[SerializeField] private RectTransform handle = null;
	private RectTransform baseRect = null;
	/// <summary>
	/// When false, the two axes are swapped before they become movement.
	/// </summary>
	[SerializeField] public bool PortraitMode = true;
    private Canvas canvas;
	
	private Camera cam;
	private Vector2 input = Vector2.zero;

	
	/// <summary>
	/// A helper object created at the camera parent's pose and kept facing the same way as that
	/// parent.
	/// </summary>
	public GameObject joyRef;
	public Camera targetCamera;

	public JoystickType JoystickType
	{
		get => joystickType;
		set => joystickType = value;
	}

    public AxisOptions AxisOptions
	    {
		    get { return axisOptions; }
		    set { axisOptions = value; }
	    }

	public bool SnapX
	{
		get => snapX;
		set => snapX = value;
	}

	public bool SnapY
	{
		get => snapY;
		set => snapY = value;
	}

    public float Vertical
    {
        get
        {
	        if (!snapY)
	        {
		        return input.y;
	        }

	        return SnapFloat(input.y, AxisOptions.Vertical);
        }
        
    }

    public float Horizontal
    {
        get
        {
	        if (!snapX)
	        {
		        return input.x;
	        }

	        return SnapFloat(input.x, AxisOptions.Horizontal);
        }
        
    }

	public Vector2 Direction
	{
		get { return new Vector2(Horizontal, Vertical); }
	}

	public float HandleRange
	{
		get { return handleRange; }
		// Stores the absolute value, so -2 becomes 2.
		set { handleRange = Mathf.Abs(value); }
	}

	public float DeadZone
	{
		get { return deadZone; }
		set { deadZone = Mathf.Abs(value); }
	}

	void Start()
	{
		// The "Rotate" check runs second, so a name containing both words ends up as Rotate.
		if (transform.name.Contains("Move") )
		{
			JoystickType = JoystickType.Move;
		}
		if (transform.name.Contains("Rotate") )
		{
			JoystickType = JoystickType.Rotate;
		}
		
		// Both background and baseRect are this object's own RectTransform, which overrides any
		// serialized background.
		background = GetComponent<RectTransform>();
		// A child named exactly "Handle" is required; otherwise Find returns null and the
		// GetComponent call throws.
		handle = transform.Find("Handle").GetComponent<RectTransform>();
		
		// Assigning through the properties applies Mathf.Abs to values set in the inspector.
		HandleRange = handleRange;
		DeadZone = deadZone;

		baseRect = GetComponent<RectTransform>();
		
		
		canvas = GetComponentInParent<Canvas>();
		if (canvas == null)
		{
			Debug.LogError("The Joystick is not placed inside a canvas");
		}

		// Centered pivots and anchors make handle.anchoredPosition an offset from the background
		// center, which the drag code relies on.
		Vector2 center = new Vector2(0.5f, 0.5f);
		background.pivot = center;
		handle.anchorMin = center;
		handle.anchorMax = center;
		handle.pivot = center;
		handle.anchoredPosition = Vector2.zero;

		if (cam != null)
		{
			cam = Camera.main;
		}
		
		HideJoystick();
	}

	/// <summary>
	/// When no joyRef exists yet, this calls Start directly and creates joyRef from the camera's
	/// parent, so the camera must have a parent.
	/// </summary>
	public void SetTargetCamera(Camera camera)
	{
		targetCamera = camera;
		
        if (!joyRef)
        {
	        Start();
	        joyRef = new GameObject("JoystickPosRef");
	        joyRef.transform.position = targetCamera.transform.parent.position;
	        joyRef.transform.forward = targetCamera.transform.parent.forward;
        }
	}

    private void ShowJoystick()
    {
    }

    private void HideJoystick()
    {
    }

    private void FixedUpdate()
    {
	    // While either reference is missing, the step only falls back to Camera.main and creates
	    // joyRef; movement starts on the next fixed step.
	    if (targetCamera == null || joyRef == null)
	    {
		    targetCamera = Camera.main;

		    if (targetCamera != null && joyRef == null)
		    {
			    joyRef = new GameObject("JoystickPosRef");
			    joyRef.transform.position = targetCamera.transform.parent.position;
			    joyRef.transform.forward = targetCamera.transform.parent.forward;
		    }
		    
		    return;
	    }
	    
        Transform camPos = targetCamera.transform.parent;

        if (JoystickType==JoystickType.Move)
        {
	        Vector3 moveDir;
	        
	        // Each axis goes through its collision check, which returns 0 to block that axis.
	        // Portrait maps Vertical to forward and Horizontal to right, and landscape swaps them.
	        if (PortraitMode)
	        {
		         moveDir = Vector3.forward * CheckCollideVertical(Vertical) +
		                        Vector3.right * CheckCollideHorizontal(Horizontal);
	        }
	        
	        else
	        {
		         moveDir = Vector3.forward * CheckCollideVertical(Horizontal) +
		                        Vector3.right * CheckCollideHorizontal(Vertical);
	        }
	        
			joyRef.transform.forward = targetCamera.transform.parent.forward;
			
            // No movement clears IsMoving and skips the translation.
            if (moveDir == Vector3.zero)
            {
	            IsMoving = false;
	            return;
            }
            
            IsMoving = true;
            
            if (targetCamera.GetComponent<CameraAerialController>())
            {
	            // Translate works in the parent's local space. At full deflection the speed is 5
	            // units per second with an aerial controller and 2 otherwise; for example,
	            // Vertical 0.5 with a fixed step of 0.02 gives 0.5 × 0.02 × 2 = 0.02 units per
	            // step.
	            targetCamera.transform.parent.Translate(moveDir*Time.fixedDeltaTime*5.0f);
	            return;
            }
            
			targetCamera.transform.parent.Translate(moveDir*Time.fixedDeltaTime*2.0f);
			
            return;
        }
        
    }

    /// <summary>
    /// Clamps the camera pitch to the range 300–360 or 0–60 degrees: 250 becomes 300, 90 becomes
    /// 60, and 30 stays 30.
    /// </summary>
    private float FixAngle()
    {
	    float angle = targetCamera.transform.localEulerAngles.x;

	    if (angle < 300 && angle > 180)
	    {
		    return 300;
	    }

	    if (angle > 60 && angle < 180)
	    {
		    return 60;
	    }
	    
	    return angle;
    }
    
    //check wall on vertical axis
    private float CheckCollideVertical(float vertical)
    {
	    Transform camTransform = targetCamera.transform;
	    
	    if (vertical > 0)
	    {
		    if (Physics.Raycast(camTransform.position, camTransform.forward, out RaycastHit hit, 0.4f))
		    {
			    Debug.Log(hit.transform.gameObject.name);
			    
			    if (hit.transform.gameObject.GetComponentInParent<Door>())
			    {
				    if (hit.transform.gameObject.GetComponentInParent<Door>().IsMainDoor)
				    {
					    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitOuterMeg();
				    }
				    
				    else
				    {
					    return vertical;
				    }
			    }
			    
			    else if (hit.transform.gameObject.GetComponent<Window>())
			    {
				    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWindowMeg();
			    }
			    
			    // A main door or window on the Wall layer still reaches this check after its
			    // message.
			    if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
			    {
				    // Looks for the wall whose ByObject is the hit object; if no room lists it,
				    // the axis is blocked by the return 0 below.
				    foreach (var room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
				    {
					    foreach (var wall in room.GetWallList())
					    {
						    if (wall.ByObject == hit.transform.gameObject)
						    {
							    return CheckWallCanPass(room, wall, vertical);
						    }
					    }
				    }
			    }

			    return 0;
		    }

		    return vertical;
	    }

		// Mirrors the forward branch using a backward ray.
		if (vertical < 0)
		{
			if (Physics.Raycast(camTransform.position, -camTransform.forward, out RaycastHit hit, 0.4f))
			{
				if (hit.transform.gameObject.GetComponentInParent<Door>())
				{
					if (hit.transform.gameObject.GetComponentInParent<Door>().IsMainDoor)
					{
						GameObject.Find("ControllerContainer").GetComponentInParent<DesignController>().ToggleHitOuterMeg();
					}
				    
					else
					{
						return vertical;
					}
				}
			    
				else if (hit.transform.gameObject.GetComponent<Window>())
				{
					GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWindowMeg();
				}
			    
				if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
				{
					foreach (var room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
					{
						foreach (var wall in room.GetWallList())
						{
							if (wall.ByObject == hit.transform.gameObject)
							{
								return CheckWallCanPass(room, wall, vertical);
							}
						}
					}
				}

				return 0;
			}

			return vertical;
		}

		return vertical;
    }

    /// <summary>
    /// Same rules as CheckCollideVertical, but the ray goes along the camera's right or left.
    /// </summary>
    private float CheckCollideHorizontal(float horizontal)
    {
	    Transform camTransform = targetCamera.transform;
	    
	    if (horizontal > 0)
	    {
		    if (Physics.Raycast(camTransform.position, camTransform.right, out RaycastHit hit, 0.4f))
		    {
			    if (hit.transform.gameObject.GetComponentInParent<Door>())
			    {
				    if (hit.transform.gameObject.GetComponentInParent<Door>().IsMainDoor)
				    {
					    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitOuterMeg();
				    }
				    
				    else
				    {
					    return horizontal;
				    }
			    }
			    
			    else if (hit.transform.gameObject.GetComponent<Window>())
			    {
				    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWindowMeg();
			    }
			    
			    if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
			    {
				    foreach (var room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
				    {
					    foreach (var wall in room.GetWallList())
					    {
						    if (wall.ByObject == hit.transform.gameObject)
						    {
							    return CheckWallCanPass(room, wall, horizontal);
						    }
					    }
				    }
			    }

			    return 0;
		    }

		    return horizontal;
	    }

		if (horizontal < 0)
		{
			if (Physics.Raycast(camTransform.position, -camTransform.right, out RaycastHit hit, 0.4f))
			{
				if (hit.transform.gameObject.GetComponentInParent<Door>())
				{
					if (hit.transform.gameObject.GetComponentInParent<Door>().IsMainDoor)
					{
						GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitOuterMeg();
					}
				    
					else
					{
						return horizontal;
					}
				}
			    
				else if (hit.transform.gameObject.GetComponent<Window>())
				{
					GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWindowMeg();
				}
			    
				if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
				{
					foreach (var room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
					{
						foreach (var wall in room.GetWallList())
						{
							if (wall.ByObject == hit.transform.gameObject)
							{
								return CheckWallCanPass(room, wall, horizontal);
							}
						}
					}
				}

				return 0;
			}

			return horizontal;
		}

		return horizontal;
    }
    
    //check wall is valid can pass
    public float CheckWallCanPass	(Room rm, Wall w, float value)
    {
	    bool result = false;
	    
		int c = 0;

		foreach (var item in w.ByObject.GetComponent<MeshRenderer>().materials)
		{
			if (item.name.Contains("outside"))
			{
				c ++;
			}
		}

		if (c < 2)
		{
			foreach (var room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
			{
				if (room.RoomType != Room.RoomTypeEnum.LivingRoom && room != rm)
				{
					foreach (var wall in room.GetWallList())
					{
						if (wall.ByObject == w.ByObject)
						{
							if (Vector3.Distance(room.CenterPoint.position, Camera.main.transform.position) <= 3.0f)
							{
								break;
							}
							result = true;
							break;
						}
					}

					if (result)
					{
						break;
					}
				}
			}
		}
		else
		{
			result = true;
		}

		if (!result)
	    {
		    return value;
	    }
	    
	    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWallMeg();

	    return 0;
    }

    /// <summary>
    /// A first touch is handled exactly like a drag.
    /// </summary>
    public void OnTouchDown(TouchObject touchObject)
    {
	    OnTouchDrag(touchObject);
    }
    
    public void OnTouchDrag(TouchObject touchObject)
    {
	    Debug.LogError("OnTouchDrag");
	    
	    ShowJoystick();

	    cam = null;

        // A Screen Space - Camera canvas needs its camera to convert the background position to
        // screen space; for an overlay canvas the camera stays null.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
	        cam = canvas.worldCamera;
        }
	        
	    Vector2 position = RectTransformUtility.WorldToScreenPoint(cam, background.position);
	    Vector2 radius = background.sizeDelta / 2;
	    // Dividing by the radius in screen pixels puts the background edge at 1. For example, a
	    // 200×200 background at scale factor 1 has radius 100, so a touch 50 px right of center
	    // gives (0.5, 0) and puts the handle 50 × handleRange units out.
	    input = (touchObject.Touch.position - position) / (radius * canvas.scaleFactor);
	    
	    FormatInput();
	    HandleInput(input.magnitude, input.normalized, radius, cam);
	    handle.anchoredPosition = input * radius * handleRange;
    }
    
    /// <summary>
    /// With deadZone 0.1, a magnitude of 0.05 becomes zero, 0.5 is kept, and 1.5 is scaled back to
    /// length 1.
    /// </summary>
    protected virtual void HandleInput(float magnitude, Vector2 normalised, Vector2 radius, Camera cam)
    {
	    if (magnitude > deadZone)
	    {
		    if (magnitude > 1)
		    {
			    input = normalised;
		    }
		    
		    return;
	    }
	    
	    input = Vector2.zero;
    }

    /// <summary>
    /// Runs before HandleInput, so the dead zone and the clamp apply to the axis that remains.
    /// </summary>
    private void FormatInput()
    {
        if (axisOptions == AxisOptions.Horizontal)
		{
			input = new Vector2(input.x, 0f);
		}
		else if (axisOptions == AxisOptions.Vertical)
		{
			input = new Vector2(0f, input.y);
		}
    }

    /// <summary>
    /// Resetting input makes the next fixed step see no movement and clear IsMoving.
    /// </summary>
    public void OnTouchUp(TouchObject touchObject)
    {
	    input = Vector2.zero;
	    handle.anchoredPosition = Vector2.zero;
	    HideJoystick();
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
	    input = Vector2.zero;
	    handle.anchoredPosition = Vector2.zero;
	    HideJoystick();
    }

    public void OnTwoTouch(TouchObject[] touchRaycastHits)
    {
	    Debug.LogError("OnTwoTouch");
    }

    public void OnMultiTouchDown(TouchObject[] touchObject)
    {
	    Debug.LogError("OnMultiTouchDown");
    }
    
    public void OnMultiTouchDrag(TouchObject[] touchObject)
    {
	    
    }

    public void OnMultiTouchUp(TouchObject[] touchObject)
    {
	    
    }
    
    public void OnTap()
    {
	    
    }
    
    /// <summary>
    /// The angle is measured from straight up. With both axes on, horizontal is zero within 22.5°
    /// of the vertical line and vertical is zero within 22.5° of the horizontal line. So (0.7,
    /// 0.7), at 45°, snaps to 1 on both axes, while (0.9, 0.2), at about 77°, gives horizontal 1
    /// and vertical 0. With a single axis, only the sign counts.
    /// </summary>
    private float SnapFloat(float value, AxisOptions snapAxis)
    {
	    if (value == 0f)
	    {
		    return value;
	    }

	    if (axisOptions == AxisOptions.Both)
	    {
		    float angle = Vector2.Angle(input, Vector2.up);

		    if (snapAxis == AxisOptions.Horizontal)
		    {
			    if (angle < 22.5f || angle > 157.5f)
			    {
				    return 0f;
			    }

			    return (value > 0f) ? 1 : -1;
		    }

		    if (snapAxis == AxisOptions.Vertical)
		    {
			    if (angle > 67.5f && angle < 112.5f)
			    {
				    return 0f;
			    }

			    return (value > 0f) ? 1 : -1;
		    }

		    return value;
	    }

	    if (value > 0f)
	    {
		    return 1;
	    }
	    
	    if (value < 0f)
	    {
		    return -1;
	    }

	    return 0f;
    }

    /// <summary>
    /// A press is handled like a drag, so the handle jumps at once to the pressed point.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
	{
		OnDrag(eventData);
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		input = Vector2.zero;
		handle.anchoredPosition = Vector2.zero;
		HideJoystick();
	}

	public void OnDrag(PointerEventData eventData)
	{
		ShowJoystick();
		
        cam = null;

		if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
		{
			cam = canvas.worldCamera;
		}
		
		Vector2 position = RectTransformUtility.WorldToScreenPoint(cam, background.position);
		Vector2 radius = background.sizeDelta / 2;
		input = (eventData.position - position) / (radius * canvas.scaleFactor);
		
		FormatInput();
		HandleInput(input.magnitude, input.normalized, radius, cam);
		handle.anchoredPosition = input * radius * handleRange;
	}
}
