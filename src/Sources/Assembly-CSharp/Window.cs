/*
 * Turns an imported window into an interactive element of the design scene. Start sizes a box
 * collider from WindowBounds and registers the window with rooms whose first floor object is hit
 * by downward probes. It then finds a camera viewpoint, creates center, left and right curtain
 * mount points plus a Furniture holder, prepares a hidden outline and swaps in the default window
 * model. Touch handlers select the window through the DesignController, time taps in fixed steps
 * and pass drags to the camera. Curtains live as child 0 of the holder; AddCurtain replaces it,
 * and the other curtain methods act on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Window : MonoBehaviour, ITouchable, ITouchHandler
{
    /// <summary>
    /// The window currently selected; selecting a different one turns the old one off in
    /// OnTouchDown.
    /// </summary>
    public static Window SelectedWindow;
    private bool isDown;
    /// <summary>
    /// Fixed-update steps counted while a touch is held; OnTouchUp uses it to tell a tap from a
    /// hold.
    /// </summary>
    private int downTime = 0;
    public string SelectedType;
    public GameObject DefaultModel;
    public GameObject SelectedGizmo;
    public Bounds WindowBounds { get { return _windowBounds; } set { _windowBounds = value; } }
    private Bounds _windowBounds;

    public float Width;
    public float Thinness;

    public GameObject ChangedType;

    public string CurrentWindowType = "";

    public EPOOutline.Outlinable Outlineable;

    public Transform Detector;
    public Transform CamPoint;
    public Transform FurnitureGroup;
    public Transform centerMountPoint;
    public Transform leftMountPoint;
    public Transform rightMountPoint;

    private void Start()
    {
        //Add the collider
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.size = WindowBounds.size;
        // Only a forward pointing along +x passes this test, since forward has unit length; the
        // bounds' x and z are then swapped for the box size.
        if (transform.forward.x >= 1.0f)
        {
            collider.size = new Vector3(WindowBounds.size.z, WindowBounds.size.y, WindowBounds.size.x);
        }
        collider.center = transform.InverseTransformPoint(WindowBounds.center);
        // The first BoxCollider returned (the one just added when no other exists) gets its
        // center's x and z swapped and its y raised by 0.5.
        GetComponents<BoxCollider>()[0].center = new Vector3(GetComponents<BoxCollider>()[0].center.z , GetComponents<BoxCollider>()[0].center.y + 0.5f, GetComponents<BoxCollider>()[0].center.x);
        
        //Create the detector
        Detector = new GameObject("dectector").transform;
        Detector.SetParent(transform);
        // Detector is a probe at the bounds center. CheckRoomInclude and CreateCamPoint tilt it
        // about local x to cast rays, so it must exist before they run.
        Detector.position = WindowBounds.center;
        Detector.forward = transform.forward;
        //Create the cam position
        CamPoint = new GameObject("CamPoint").transform;
        CamPoint.SetParent(transform);
        CheckRoomInclude();
        CreateCamPoint();
        //Create the furniture point
        //centerMountPoint
        centerMountPoint = new GameObject("CenterMountPoint").transform;
        centerMountPoint.SetParent(transform);
        centerMountPoint.forward = transform.forward;
        // The center mount point sits 5% of the half height above the collider's top, on the +z
        // face; a center y of 1 and a height of 2 give y 2.05.
        centerMountPoint.localPosition = new Vector3(collider.center.x, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z + collider.size.z/2.0f);
        //leftMountPoint
        leftMountPoint = new GameObject("LeftMountPoint").transform;
        leftMountPoint.SetParent(transform);
        //rightMountPoint
        rightMountPoint = new GameObject("RightMountPoint").transform;
        rightMountPoint.SetParent(transform);

        RaycastHit hit;
        // A downward ray on layer 8 from the center mount point decides the side. On a hit, the
        // mount points stay on the +z face facing forward. Otherwise all three move to the -z face
        // and turn backward, with the left and right x offsets mirrored.
        if (Physics.Raycast(centerMountPoint.position, Vector3.down, out hit, Mathf.Infinity, (1 << 8)))
        {
            leftMountPoint.forward = transform.forward;
            leftMountPoint.localPosition = new Vector3(collider.center.x + collider.size.x / 2.0f * 1.05f, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z + collider.size.z/2.0f);
            rightMountPoint.forward = transform.forward;
            rightMountPoint.localPosition = new Vector3(collider.center.x - collider.size.x / 2.0f * 1.05f, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z + collider.size.z/2.0f);
        }
        else
        {
            centerMountPoint.forward = -transform.forward;
            leftMountPoint.forward = -transform.forward;
            rightMountPoint.forward = -transform.forward;
            centerMountPoint.localPosition = new Vector3(collider.center.x, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z - collider.size.z/2.0f);
            leftMountPoint.localPosition = new Vector3(collider.center.x - collider.size.x / 2.0f * 1.05f, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z - collider.size.z/2.0f);
            rightMountPoint.localPosition = new Vector3(collider.center.x + collider.size.x / 2.0f * 1.05f, collider.center.y + collider.size.y / 2.0f * 1.05f, collider.center.z - collider.size.z/2.0f);
        }
        //Create furniture group
        FurnitureGroup = new GameObject("Furniture").transform;
        FurnitureGroup.SetParent(transform);
        FurnitureGroup.localPosition = Vector3.zero;
        FurnitureGroup.forward = centerMountPoint.forward;

        // An existing Outlinable is reused as is; a new one gets every child Renderer as a target,
        // submesh 0, numbered in order.
        if (GetComponent<EPOOutline.Outlinable>())
        {
            Outlineable = GetComponent<EPOOutline.Outlinable>();
        }
        else
        {
            Outlineable = gameObject.AddComponent<EPOOutline.Outlinable>();
            int index = 0;
            foreach (Renderer render in GetComponentsInChildren<Renderer>())
            {
                EPOOutline.OutlineTarget target = new EPOOutline.OutlineTarget(render, index++);
                target.SubmeshIndex = 0;
                Outlineable.TryAddTarget(target);
            }
        }
        Outlineable.OutlineParameters.Color = new Color(0f, 203f, 255f);
        Outlineable.enabled = false;
        // Replaces the default model with the "normal window" prefab right away.
        UpdateWindowType("normal window");
    }
    private void FixedUpdate()
    {
        // Counting in FixedUpdate ties the tap threshold to physics steps: at Unity's default 0.02
        // s step, the 15 steps checked in OnTouchUp are 0.3 s.
        if (isDown)
        {
            downTime += 1;
        }
    }
    private void CheckRoomInclude()
    {
        // Two rays are cast from Detector, one tilted 70 degrees down to the front and one 100
        // degrees, just past straight down toward the back, so floors on both sides are probed.
        // Each hit is compared with the first floor object of every room in the current flat, and
        // a match adds this window to that room. Each ray is matched on its own, so both can
        // register.
        bool containFlag = false;
        LayerMask PlaneMask = 1 << 8;
        Detector.localRotation = Quaternion.Euler(70f, 0f, 0f);
        RaycastHit detecterHit;
        if (Physics.Raycast(Detector.position, Detector.forward, out detecterHit, Mathf.Infinity, PlaneMask))
        {
            foreach (Room room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
            {
                if (room.GetFloorList()[0].ByObject == detecterHit.transform.gameObject)
                {
                    room.AddWindow(this);
                    containFlag = true;
                    break;
                }
            }
        }
        Detector.localRotation = Quaternion.Euler(100f, 0f, 0f);
        if (Physics.Raycast(Detector.position, Detector.forward, out detecterHit, Mathf.Infinity, PlaneMask))
        {
            foreach (Room room in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
            {
                if (room.GetFloorList()[0].ByObject == detecterHit.transform.gameObject)
                {
                    room.AddWindow(this);
                    containFlag = true;
                    break;
                }
            }
        }
        // A window beside no room floor is handed to the controller's uselessPart list.
        if (containFlag == false)
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().uselessPart.Add(gameObject);
        }
    }

    private void CreateCamPoint()
    {
        LayerMask PlaneMask = 1 << 8;
        LayerMask DefaultMask = 1 << 10;
        // First the camera tries a 40 degree ray forward-down on layer 8, and failing that a 130
        // degree ray back-down. A hit places the camera at the hit's x and z but at the window's
        // center height, looking at the window. The point is kept only if no layer 10 object lies
        // along Detector.forward within the camera-to-window distance.
        Detector.localRotation = Quaternion.Euler(40f, 0f, 0f);
        RaycastHit detecterHit;
        if (Physics.Raycast(Detector.position, Detector.forward, out detecterHit, Mathf.Infinity, PlaneMask))
        {
            CamPoint.position = new Vector3(detecterHit.point.x, WindowBounds.center.y, detecterHit.point.z);
            CamPoint.LookAt(WindowBounds.center);
            if (!Physics.Raycast(CamPoint.position, Detector.forward, out detecterHit, Vector3.Distance(CamPoint.position, WindowBounds.center), DefaultMask))
            {
                return;
            }
        }
        Detector.localRotation = Quaternion.Euler(130f, 0f, 0f);
        if (Physics.Raycast(Detector.position, Detector.forward, out detecterHit, Mathf.Infinity, PlaneMask))
        {
            CamPoint.position = new Vector3(detecterHit.point.x, WindowBounds.center.y, detecterHit.point.z);
            CamPoint.LookAt(WindowBounds.center);
            if (!Physics.Raycast(CamPoint.position, Detector.forward,out detecterHit, Vector3.Distance(CamPoint.position, WindowBounds.center), DefaultMask))
            {
                return;
            }
        }
        // When both tries fail or are blocked, level rays go forward and backward on layer 10, and
        // the camera goes to the farther hit at window height. Hits at 3.2 forward and 1.5 back
        // choose the forward point; with no hits both distances stay 0 and the camera is left at
        // the world origin.
        float hotDistance = 0;
        float coldDistance = 0;
        Vector3 hotPoint = Vector3.zero;
        Vector3 coldPoint = Vector3.zero;
        Detector.localRotation = Quaternion.Euler(0f, 0f, 0f);
        if (Physics.Raycast(Detector.position, Detector.forward, out detecterHit, Mathf.Infinity, DefaultMask))
        {
            hotDistance = detecterHit.distance;
            hotPoint = new Vector3(detecterHit.point.x, WindowBounds.center.y, detecterHit.point.z);
        }
        if (Physics.Raycast(Detector.position, -Detector.forward, out detecterHit, Mathf.Infinity, DefaultMask))
        {
            coldDistance = detecterHit.distance;
            coldPoint = new Vector3(detecterHit.point.x, WindowBounds.center.y, detecterHit.point.z);
        }
        if (hotDistance >= coldDistance)
        {
            CamPoint.position = hotPoint;
        }
        else
        {
            CamPoint.position = coldPoint;
        }
        CamPoint.LookAt(WindowBounds.center);
    }
    public void OnTap()
    {
    }
    public void OnTouchDown(TouchObject touchObject)
    {

        // The counters are reset before the design step check, so tap timing still works in the
        // Camera and Style steps, where selection is refused.
        downTime = 0;
        isDown = true;

        //if select camera step the window cannot be selected
        if(GameObject.Find("ControllerContainer").GetComponent<DesignController>().DesignStep == DesignController.DesignStepEnum.Camera ||
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().DesignStep == DesignController.DesignStepEnum.Style)
        {
            return ;   
        }

        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SwitchDesignElement("window", false, true);
        if (SelectedWindow != null && SelectedWindow != this)
        {
            SelectedWindow.ShowSelected(false);
        }
        SelectedWindow = this;

        // The hint text is entry 108 of the language table, read at the current language index.
        SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[108][VersionSelect.Instance.GetLangIndex()]);
        ShowSelected(true);
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetPopupWindow(true, CamPoint, false, false);
        SoundManager.Instance.ClickSound();
    }
    public void ShowSelected(bool show)
    {
        // Without a SelectedGizmo nothing changes, the outline included.
        if (SelectedGizmo != null)
        {
            if (show)
            {
                SelectedGizmo.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
                SelectedGizmo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIPrefabs/FlatStructure/windowIcon_highlight");
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetWindowScrollHighlight(true);
                Outlineable.enabled = true;
            }
            else
            {
                SelectedGizmo.GetComponent<SpriteRenderer>().color = new Color32(255, 148, 84, 255);
                SelectedGizmo.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIPrefabs/FlatStructure/windowIcon");
                // Deselecting also deselects the curtain hanging on this window, if there is one.
                if (GetComponentInChildren<Curtain>())
                {
                    GetComponentInChildren<Curtain>().OnDisselect();
                }
                Outlineable.enabled = false;
            }
        }
    }
    public void OnTouchDrag(TouchObject touchObject)
    {
        // Drags on a window are passed to the camera controller when the main camera has one, so
        // dragging over a window drives the camera.
        if (Camera.main.GetComponent<Assets.Scripts.CameraControl.Camera3DController>())
        {
            Camera.main.GetComponent<Assets.Scripts.CameraControl.Camera3DController>().OnTouchDrag(touchObject);
        }
    }
    public void OnTouchDragEnd(TouchObject touchObject)
    {
    }

    public void OnTouchUp(TouchObject touchObject)
    {

        // A release within 15 fixed steps of a touch that began on this window counts as a tap and
        // goes to Cam3Dtouch; HideUI runs on every release.
        if(downTime < 15 && GameObject.Find("ControllerContainer").GetComponent<DesignController>() && isDown)
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().Cam3Dtouch(touchObject, true);
        }
        isDown = false;
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().HideUI(true, true);
    }

    public void OnTwoTouch(TouchObject[] touchObjects)
    {
    }
    public IEnumerator SetDefaultCurtain()
    {
        // Polls every 0.2 s until MainController has some furniture data, then looks up the preset
        // curtain by FileID.
        while (true)
        {
            if (GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureData().Count > 0)
            {
                break;
            }
            yield return new WaitForSeconds(0.2f);
        }
        FurnitureBtn curtainBtn = new FurnitureBtn();
        curtainBtn.Type = "Curtain";
        curtainBtn.BtnFurntirueData = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_53473bd4-909a-42e0-a940-2084cd6510d2");
        // The download runs on MainController's coroutine runner; when it completes, the curtain
        // is added and marked as a preset.
        GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(curtainBtn.DownloadFurntiure(delegate { AddCurtain(curtainBtn).GetComponent<Curtain>().IsPreset = true; }, true));
    }
    public GameObject AddCurtain(FurnitureBtn furnitureBtn)
    {
        // DestroyImmediate is needed because the new curtain must be child 0 when
        // SetCurtainMountPoint runs below. A deferred Destroy would leave the old child in place
        // until the end of the frame.
        if (FurnitureGroup.childCount > 0)
        {
            //Remove the all child objects
            DestroyImmediate(FurnitureGroup.GetChild(0).gameObject);
        }
        GameObject returnObject = Instantiate(furnitureBtn.BtnFurntirueData.prefab, FurnitureGroup);
        returnObject.name = furnitureBtn.BtnFurntirueData.FileID;
        returnObject.AddComponent<Curtain>();
        // Names containing the text checked here go to the left mount point; all others go to the
        // center.
        if (furnitureBtn.BtnFurntirueData.FurnitureName.Contains("Kaiser"))
        {
            SetCurtainMountPoint(0);
        }
        else
        {
            SetCurtainMountPoint(1);
        }
        // Set after the mount point call, this overrides the facing chosen there.
        returnObject.transform.forward = -centerMountPoint.forward;
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().ActiveCurtainPanel();
        int SelectMask = 1 << 8;
        RaycastHit hit;
        if (Physics.Raycast(returnObject.transform.position, Vector3.down, out hit, Mathf.Infinity, SelectMask))
        {
            // The curtain is scaled to 65% of the window width and, in y, to the distance down to
            // layer 8; Width 2 and a drop of 2.4 give x 1.3 and y 2.4.
            returnObject.transform.localScale = new Vector3(Width * 0.65f, hit.distance, returnObject.transform.localScale.z);
        }
        return returnObject;
    }
    public void SetCurtainMountPoint(int LCR)
    {
        // 0 picks the left mount point, 1 the center and any other value the right, and every case
        // faces rightMountPoint.forward. The holder must already have a child.
        switch (LCR)
        {
            case 0:
                FurnitureGroup.GetChild(0).position = leftMountPoint.position;
                FurnitureGroup.GetChild(0).transform.forward = rightMountPoint.forward;
                break;
            case 1:
                FurnitureGroup.GetChild(0).position = centerMountPoint.position;
                FurnitureGroup.GetChild(0).transform.forward = rightMountPoint.forward;
                break;
            default:
                FurnitureGroup.GetChild(0).position = rightMountPoint.position;
                FurnitureGroup.GetChild(0).transform.forward = rightMountPoint.forward;
                break;
        }
        int FloorMask = 1 << 11;
        RaycastHit hit;
        // An upward ray on layer 11 then moves the curtain to the hit point, if there is one.
        if (Physics.Raycast(FurnitureGroup.GetChild(0).position, Vector3.up, out hit, Mathf.Infinity, FloorMask))
        {
            FurnitureGroup.GetChild(0).position = hit.point;
        }
    }

    public void RemoveCurtain()
    {
        // Expects a child in the holder; Destroy removes it at the end of the frame.
        Destroy(FurnitureGroup.GetChild(0).gameObject);
    }

    public void DeselectCurtain()
    {
        // DeselectCurtain and ActiveCurtain expect the holder's first child to carry a Curtain
        // somewhere in its hierarchy.
        if (FurnitureGroup.GetChild(0) != null)
        {
            FurnitureGroup.GetChild(0).GetComponentInChildren<Curtain>().OnDisselect();
        }
    }

    public void ActiveCurtain()
    {
        FurnitureGroup.GetChild(0).GetComponentInChildren<Curtain>().Interactive();
    }
    public void UpdateWindowType(string Target)
    {
        // An empty type name leaves the current model untouched.
        if(Target == "")
        {
            return ;
        }
        CurrentWindowType = Target;
        // The ChangedType holder is created once and reused; each call hides DefaultModel and
        // empties the holder.
        if (ChangedType == null)
        {
            ChangedType = new GameObject("ChangedType");
            ChangedType.transform.parent = transform;
            ChangedType.transform.localPosition = new Vector3(0, WindowBounds.center.y, 0);
            ChangedType.transform.localEulerAngles = Vector3.zero;
        }
        DefaultModel.gameObject.SetActive(false);
        foreach (Transform child in ChangedType.transform)
        {
            Destroy(child.gameObject);
        }

        GameObject model = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/3DModels/Window/Model/" + Target));
        Renderer[] targetRendes = model.GetComponentsInChildren<Renderer>();
        // Combined bounds of all renderers in the loaded prefab; at least one renderer is
        // required.
        Bounds targetBounds = targetRendes[0].bounds;
        for (int i = 1; i < targetRendes.Length; i++)
        {
            targetBounds.Encapsulate(targetRendes[i].bounds);
        }

        // Each axis is scaled so the model fills the window. A Width of 1.2 over a model 0.6 wide
        // gives an x scale of 2; height comes from WindowBounds and depth from Thinness.
        float widthScale = Width / targetBounds.size.x;
        float heightScale = WindowBounds.size.y / targetBounds.size.y;
        float thinScale = Thinness / targetBounds.size.z;

        model.transform.localScale = new Vector3(widthScale, heightScale, thinScale);
        model.transform.parent = ChangedType.transform;
        model.transform.localPosition = Vector3.zero;
        model.transform.localEulerAngles = Vector3.zero;

        // Outline targets are added again for every MeshRenderer under the window, numbered from 0
        // and passed through TryAddTarget.
        int index = 0;
        foreach (MeshRenderer render in GetComponentsInChildren<MeshRenderer>())
        {
            EPOOutline.OutlineTarget target = new EPOOutline.OutlineTarget(render, index++);
            target.SubmeshIndex = 0;
            Outlineable.TryAddTarget(target);

        }
        Outlineable.OutlineParameters.Color = new Color(0f, 203f, 255f);
        SoundManager.Instance.ApplySound();
    }
 }
