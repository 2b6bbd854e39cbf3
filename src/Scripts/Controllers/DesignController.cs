/*
 * Switches the design view's camera rig between an interior first-person view and a top-down
 * orthographic view, and restores camera poses copied from a transform or read from JSON.
 * ChangeCamView is the button entry point: before leaving the 2D view it saves the rig position,
 * camera offset and zoom into fields that CameraTo3DTopViewGroupedRoom reads back on the next
 * switch to 2D. Each mode swaps controller components on the frame camera and toggles culling
 * layers, directional lights, button highlights and joysticks. Each mode then calls the dlc method
 * of the same name. Interior moves animate a second rig, MovementAniCameraArray, with iTween while
 * CameraArray stays hidden. SwitchFocusFlatStructure changes the selected floor or wall and then
 * picks the matching view.
 */
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using SimpleJSON;
using Assets.Scripts;
using Newtonsoft.Json;
using Assets.Scripts.CameraControl;

public partial class DesignController : Controller
{
    /// <summary>
    /// Puts the camera at eye height inside CurrentRoom. With isLockMoving false, CurrentRoom is
    /// first reset to the flat's first room, and the flag is later copied to
    /// Camera3DController.isLockMove. posRecord is only passed on to dlc. With toTargetPoint true,
    /// the last touch point replaces the default target.
    /// </summary>
    public void CameraToRoomCenter(bool isLockMoving = true, bool posRecord = false, bool toTargetPoint = false, JSONObject cameraJsonData = null)
    {
        if (NoFunctionDoorGiz != null)
            NoFunctionDoorGiz.SetActive(false);

        Camera frameCamera = CameraArray.GetComponentInChildren<Camera>();
        Camera FrameMovementCamera = MovementAniCameraArray.GetComponentInChildren<Camera>();

        SetPopupWindow(false);

        // The aerial pose is saved before anything moves, because the aerial controller is
        // destroyed further down.
        if (frameCamera.GetComponent<CameraAerialController>())
        {
            CurrentRoom.DollHouseRecord.SaveDollHouseCamPosition(CameraArray);
        }

        // A non-zero Camera3DPosition is treated as a stored interior position; Vector3.zero means
        // none has been stored.
        if (Camera3DPosition != Vector3.zero)
        {
            Debug.Log(Camera3DPosition);
            CameraArray.position = Camera3DPosition;
        }

        // Turns every wall, floor, door, window and furniture item back on, since other modes may
        // have hidden them.
        foreach (Room r in CurrentFlat.GetRooms())
        {
            r.SetAllWalls(true);
            r.SetAllFloors(true);
            r.SetAllDoors(true);
            r.SetAllWindows(true);
            r.SetAllFurniture(true);
        }

        foreach (GameObject go in uselessPart)
        {
            go.SetActive(true);
        }

        Flatbase.SetActive(false);

        CloseFurniturePopup();

        // This needs a non-empty room list, and CurrentRoom needs at least one wall and one floor
        // for the next two lines.
        if (!isLockMoving)
            CurrentRoom = CurrentFlat.GetRooms()[0];


        // By default the target is the centre of the room's first floor at y 0, facing its first
        // wall.
        GameObject TargetWall = CurrentRoom.GetWallList()[0].ByObject;        
        Vector3 TargetPoint = new Vector3(CurrentRoom.GetFloorList()[0].Center.x, 0, CurrentRoom.GetFloorList()[0].Center.z);

        if (Camera3DPosition != Vector3.zero)
        {
            TargetPoint = new Vector3(Camera3DPosition.x, 0, Camera3DPosition.z);
        }

        // A touch target overrides both the default and the stored position, and it is also
        // written to CurrentRoom.CameraPoint.
        if (toTargetPoint)
        {
            if (lastTouchHit.transform.gameObject != null)
            {
                TargetPoint = lastTouchHit.point;
                CurrentRoom.CameraPoint = TargetPoint;
            }
        }

        // This is the area of the first floor's bounding box in x and z. For example, a 2 by 1.8
        // floor gives 3.6, which is at most 4 and so takes the small-room branch.
        float RoomSize = CurrentRoom.GetFloorList()[0].MyBounds.size.x * CurrentRoom.GetFloorList()[0].MyBounds.size.z;

        // One shared reference object is found by name and reused, and it is created only when
        // none exists.
        Transform MovementRef;
        if (GameObject.Find("CameraMovementRef"))
            MovementRef = GameObject.Find("CameraMovementRef").transform;
        else
            MovementRef = new GameObject("CameraMovementRef").transform;

        MovementRef.SetParent(null);
        MovementRef.transform.position = new Vector3(TargetPoint.x, TargetWall.transform.position.y, TargetPoint.z);
        MovementRef.LookAt(TargetWall.transform);

        frameCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
        FrameMovementCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
        FrameMovementCamera.transform.localPosition = Vector3.zero;

        // In a room this small, the first door wall found wins because of the break. The camera
        // then stands at that door at height 1.5 and faces the floor centre, and
        // SetDoorAndAdjWall(false, false) runs only if a door wall was found.
        if (RoomSize <= 4)
        {
            bool isDoorWallError = false;
            foreach (Wall w in CurrentRoom.GetWallList()) 
            {
                if (w.isDoorWall)
                {
                    isDoorWallError = true;
                    TargetPoint = w.Door.position;

                    GameObject OfficeDoor = new GameObject("floorRef");
                    OfficeDoor.transform.position = TargetPoint;
                    MovementRef.position = new Vector3(TargetPoint.x, 1.5f, TargetPoint.z);
                    MovementRef.LookAt(new Vector3(CurrentRoom.GetFloorList()[0].Center.x, 1.5f, CurrentRoom.GetFloorList()[0].Center.z));           
                    break;
                }
            }

            if (!isDoorWallError)
            {
                Debug.LogError("small room but can't find doorwall ");
            }
            else
            {
                SetDoorAndAdjWall(false, false);
            }
        }

        // The main rig is hidden, and the animation rig starts from the main rig's current pose.
        // Only then is the main rig moved to the destination, so the tween has a correct start
        // point.
        CameraArray.gameObject.SetActive(false);
        MovementAniCameraArray.gameObject.SetActive(true);
        MovementAniCameraArray.transform.position = CameraArray.transform.position;
        MovementAniCameraArray.transform.rotation = CameraArray.transform.rotation;


        FrameMovementCamera.transform.rotation = frameCamera.transform.rotation;
        MovementAniCameraArray.transform.position = CameraArray.transform.position;
        CameraArray.transform.position = new Vector3(TargetPoint.x, 1.5f, TargetPoint.z);

        // The animation camera moves in a straight line to the target at height 1.5 over 0.6 s,
        // and then CameraMovementOnComplete is called on this object.
        Hashtable cameraMove = new Hashtable();
        cameraMove.Add("position", new Vector3(TargetPoint.x, 1.5f, TargetPoint.z));
        cameraMove.Add("time", 0.6f);
        cameraMove.Add("easeType", iTween.EaseType.linear);
        cameraMove.Add("onComplete", "CameraMovementOnComplete");
        cameraMove.Add("onCompleteTarget", this.gameObject);
        iTween.MoveTo(FrameMovementCamera.gameObject, cameraMove);        

        // The rotation tween takes 1 s, so it keeps turning after the 0.6 s move has finished.
        iTween.RotateTo(FrameMovementCamera.transform.gameObject, frameCamera.transform.rotation.eulerAngles, 1);

        ShowFalseCeiling(true);
        frameCamera.transform.localPosition = Vector3.zero;


        // The projection becomes perspective, but orthographicSize is still kept in step using
        // FloorExtents, which the top-view method computes.
        frameCamera.orthographic = false;
        frameCamera.orthographicSize = Mathf.Max(FloorExtents.x, FloorExtents.z) + 6.8f;
        FrameMovementCamera.transform.localPosition = Vector3.zero;
        FrameMovementCamera.orthographic = false;
        FrameMovementCamera.orthographicSize = Mathf.Max(FloorExtents.x, FloorExtents.z) + 6.8f;

        // Landscape or wide screens get an 80 degree field of view; portrait screens get 130
        // degrees.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft
            || Screen.orientation == ScreenOrientation.LandscapeRight
            || Screen.width > Screen.height)
        {
            frameCamera.fieldOfView = 80;
            FrameMovementCamera.fieldOfView = 80;
        }
        else
        {
            frameCamera.fieldOfView = 130;
            FrameMovementCamera.fieldOfView = 130;
        }

        // Layers 11 and 10 are turned on and layer 6 is turned off. This is the reverse of the top
        // view's mask changes.
        frameCamera.cullingMask = frameCamera.cullingMask | (1 << 11);
        frameCamera.cullingMask = frameCamera.cullingMask | (1 << 10);
        frameCamera.cullingMask = frameCamera.cullingMask & ~(1 << 6);

        FrameMovementCamera.cullingMask = frameCamera.cullingMask | (1 << 11);
        FrameMovementCamera.cullingMask = frameCamera.cullingMask | (1 << 10);
        FrameMovementCamera.cullingMask = frameCamera.cullingMask & ~(1 << 6);

        frameCamera.useOcclusionCulling = true;
        FrameMovementCamera.useOcclusionCulling = true;

        // Directional lights are turned on for the interior view, and the top view turns them off.
        // This search covers only active objects.
        foreach (GameObject go in FindObjectsOfType<GameObject>())
        {
            if (go.GetComponent<Light>() != null && go.GetComponent<Light>().type == LightType.Directional)
                go.GetComponent<Light>().enabled = true;
        }

        CameraArray.transform.rotation = Quaternion.Euler(0, 0, 0);

        if (GameObject.Find("WallShinging"))
        {
            Destroy(GameObject.Find("WallShinging"));
        }

        if (frameCamera.GetComponent<CameraAerialController>())
        {
            CameraArray.transform.rotation = Quaternion.Euler(0, 0, 0);
            Destroy(frameCamera.GetComponent<CameraAerialController>());
        }

        // A stored head and body rotation on CurrentRoom replaces the zero yaw set above.
        // Vector3.zero means no rotation is stored.
        if (CurrentRoom.CameraHeadRotate != Vector3.zero)
        {
            CameraArray.transform.rotation = Quaternion.Euler(CurrentRoom.CameraHeadRotate);
            frameCamera.transform.rotation = Quaternion.Euler(CurrentRoom.CameraBodyRotate);
            FrameMovementCamera.transform.rotation = Quaternion.Euler(CurrentRoom.CameraBodyRotate);
        }

        // Destroy takes effect at the end of the frame, so the component swap finishes then. The
        // AddComponent is immediate, so the GetComponent call below finds the 3D controller.
        if (frameCamera.GetComponent<Camera2DController>())
        {
            Destroy(frameCamera.GetComponent<Camera2DController>());
        }

        if (!frameCamera.GetComponent<Camera3DController>())
        {
            frameCamera.gameObject.AddComponent<Camera3DController>();
        }

        dv.JoysickGu.gameObject.SetActive(true);
        dlc.dlv.JoysickGu.gameObject.SetActive(true);
        dv.JoysickGu.GetComponent<Joystick_Port>().SetTargetCamera(frameCamera);

        if (dv.FurnitureControlPanel.gameObject.activeSelf)
        {
            if (dv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.activeSelf)
            {
                dv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.SetActive(false);
            }
        }

        frameCamera.gameObject.GetComponent<Camera3DController>().isLockMove = isLockMoving;

        if (RoomStep == RoomStepEnum.Pattern)
        {
            dv.SnapWallPanel.gameObject.SetActive(false);
        }

        dv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(false);
        dv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(true);
        dv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(false);
        // Pitch and roll are removed so that only yaw is kept, and the animation camera is matched
        // to it.
        frameCamera.transform.localRotation = Quaternion.Euler(0, frameCamera.transform.localRotation.eulerAngles.y, 0);
        FrameMovementCamera.transform.localRotation = frameCamera.transform.localRotation;

        // The minimap camera is placed 20 units above the frame camera's x and z.
        Vector3 pos = frameCamera.transform.position;
        pos.y = 20f;
        MinimapCamera.transform.position = pos;
        dv.DollHouseSettingPanel.gameObject.SetActive(false);

        StartCoroutine(ProgressBarCoolDown());

        dlc.CameraToRoomCenter(isLockMoving, posRecord, toTargetPoint);
    }

    /// <summary>
    /// Copies the target's x and z with a fixed height of 1.5, plus its rotation. The child
    /// camera's rotation and field of view are copied too, so the target must have a Camera among
    /// its children.
    /// </summary>
    public void MainCameraToCameraPR(Transform tarCam)
    {
        CameraArray.position = new Vector3(tarCam.position.x, 1.5f, tarCam.position.z);
        CameraArray.rotation = tarCam.rotation;
        CameraArray.GetComponentInChildren<Camera>().transform.rotation = tarCam.GetComponentInChildren<Camera>().transform.rotation;
        CameraArray.GetComponentInChildren<Camera>().fieldOfView = tarCam.GetComponentInChildren<Camera>().fieldOfView;
    }

    /// <summary>
    /// Uses the first entry in json["Camera"] whose Name contains roomName as a substring. If no
    /// entry matches, the camera is unchanged. Numbers are parsed with the invariant culture, so
    /// "1.5" parses the same on any device locale, and a missing or non-numeric field throws. The
    /// position's y is ignored in favour of 1.5. Rotation x/y/z sets the rig, and xin/yin/zin sets
    /// the child camera.
    /// </summary>
    public void CameraJsonDataMovement(JSONObject json, string roomName)
    {
        foreach (KeyValuePair<string, JSONNode> kvp in json["Camera"].AsArray)
        {
            JSONObject camRoot = (JSONObject)kvp.Value;
            if (camRoot["Name"].ToString().Contains(roomName))
            {
                CameraArray.position = new Vector3(float.Parse((string)camRoot["Position"]["x"], CultureInfo.InvariantCulture), 1.5f, float.Parse((string)camRoot["Position"]["z"], CultureInfo.InvariantCulture));
                CameraArray.rotation = Quaternion.Euler(float.Parse((string)camRoot["Rotation"]["x"], CultureInfo.InvariantCulture), float.Parse((string)camRoot["Rotation"]["y"], CultureInfo.InvariantCulture), float.Parse((string)camRoot["Rotation"]["z"], CultureInfo.InvariantCulture));
                CameraArray.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(float.Parse((string)camRoot["Rotation"]["xin"], CultureInfo.InvariantCulture), float.Parse((string)camRoot["Rotation"]["yin"], CultureInfo.InvariantCulture), float.Parse((string)camRoot["Rotation"]["zin"], CultureInfo.InvariantCulture));
                CameraArray.GetComponentInChildren<Camera>().fieldOfView = float.Parse((string)camRoot["Fov"], CultureInfo.InvariantCulture);
                break;
            }
        }
    }

    /// <summary>
    /// Group is used only for the log line and for the call to dlc, and Group[0] throws on an empty
    /// list. The framed area comes from every renderer on the Floor layer, including inactive ones,
    /// not just the rooms in the group.
    /// </summary>
    public void CameraTo3DTopViewGroupedRoom(List<Room> Group)
    {
        string debugLog = "CameraTo3DTopViewGroupedRoom() ";

        int groupNumber = Group.Count;
        Debug.LogError(debugLog + groupNumber.ToString() + " " + Group[0].RoomName);

        float camHeight = 30;
        Camera frameCamera = CameraArray.GetComponentInChildren<Camera>();
        Camera FrameMovementCamera = MovementAniCameraArray.GetComponentInChildren<Camera>();
        // The current pose is saved according to the controller that is active, before the
        // controller is replaced below.
        if (frameCamera.GetComponent<CameraAerialController>())
        {
            CurrentRoom.DollHouseRecord.SaveDollHouseCamPosition(CameraArray);
        }
        else if (frameCamera.GetComponent<Camera3DController>())
        {
            SaveRoom3DCamPos();
        }

        Flatbase.SetActive(true);
        CloseFurniturePopup();

        dv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(false);
        dlc.dlv.AINowBtn.gameObject.SetActive(false);

        Bounds bound = new Bounds();

        if (NoFunctionDoorGiz != null)
            NoFunctionDoorGiz.SetActive(true);


        foreach (GameObject go in FindObjectsOfType<GameObject>(true))
        {
            if (LayerMask.LayerToName(go.layer) == "Floor" && go.GetComponent<MeshRenderer>())
            {
                bound.Encapsulate(go.GetComponent<MeshRenderer>().bounds);
            }
        }

        // FloorExtents is stored so that CameraToRoomCenter can size its cameras from the same
        // bounds.
        FloorExtents = bound.extents;

        // For example, extents (6, 0, 4) give 6 + 7.8 = 13.8. Extents with z 6 give max(6, 6) +
        // 12.8 = 18.8, because a deep plan adds a larger margin.
        float SizeSize = Mathf.Max(FloorExtents.x, FloorExtents.z) + 7.8f;

        if (bound.extents.z > 5)
        {
            SizeSize = Mathf.Max(FloorExtents.x, FloorExtents.z) + 12.8f;
        }

        Vector3 BoundCenter = new Vector3(bound.center.x, 0, bound.center.z);

        Transform MovementRef;
        if (GameObject.Find("CameraMovementRef"))
            MovementRef = GameObject.Find("CameraMovementRef").transform;
        else
            MovementRef = new GameObject("CameraMovementRef").transform;

        MovementRef.SetParent(null);

        frameCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
        FrameMovementCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        MovementAniCameraArray.transform.position = CameraArray.transform.position;
        MovementAniCameraArray.transform.rotation = CameraArray.transform.rotation;

        MovementRef.transform.position = new Vector3(BoundCenter.x, 5, BoundCenter.z);

        frameCamera.orthographicSize = SizeSize;
        FrameMovementCamera.orthographicSize = SizeSize;

        // The rig is placed 30 units up and set back in z: by 4.6 for plans deeper than 5,
        // otherwise by 3.6.
        if (bound.extents.z > 5)
        {
            CameraArray.transform.position = new Vector3(BoundCenter.x, camHeight, BoundCenter.z - 4.6f);
        }
        else
        {
            CameraArray.transform.position = new Vector3(BoundCenter.x, camHeight, BoundCenter.z - 3.6f);
        }

        // Tilts the rig over 1 s to look straight down.
        iTween.RotateTo(CameraArray.transform.gameObject, new Vector3(90, 0, 0), 1);

        frameCamera.orthographic = true;
        frameCamera.fieldOfView = 60;
        // Layers 10 and 11 are turned off and layer 6 is turned on, which is the reverse of the
        // interior view.
        frameCamera.cullingMask = CameraArray.GetComponentInChildren<Camera>().cullingMask & ~(1 << 10);
        frameCamera.cullingMask = CameraArray.GetComponentInChildren<Camera>().cullingMask & ~(1 << 11);
        frameCamera.cullingMask = CameraArray.GetComponentInChildren<Camera>().cullingMask | (1 << 6);
        frameCamera.useOcclusionCulling = true;

        foreach (GameObject go in FindObjectsOfType<GameObject>())
        {
            if (go.GetComponent<Light>() != null && go.GetComponent<Light>().type == LightType.Directional)
                go.GetComponent<Light>().enabled = false;
        }

        // In landscape the zoom is divided by 1.8; for example, 13.8 gives about 7.67. In deep
        // plans the frame camera uses 2.5 instead, so 18.8 gives 7.52, while the animation camera
        // keeps the 1.8 value. The rig's x becomes 0, and z moves forward by 1 on the first view
        // of the flat, otherwise by 3.7 or 1.7.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft 
            || Screen.orientation == ScreenOrientation.LandscapeRight
            || Screen.width > Screen.height)
        {
            frameCamera.orthographicSize = SizeSize / 1.8f;
            FrameMovementCamera.orthographicSize = SizeSize / 1.8f;

            if (bound.extents.z > 5)
            {
                frameCamera.orthographicSize = SizeSize / 2.5f;
            }

            if (isFirstTimeWatchFlat)
                CameraArray.transform.position = new Vector3(0, camHeight, BoundCenter.z + 1f);
            else
            {
                if (bound.extents.z > 5)
                {
                    CameraArray.transform.position = new Vector3(0, camHeight, BoundCenter.z + 3.7f);
                }
                else
                {
                    CameraArray.transform.position = new Vector3(0, camHeight, BoundCenter.z + 1.7f);
                }
            }
        }

        // The 2D state saved by ChangeCamView replaces the computed framing: rig x and z, camera
        // local offset, and zoom.
        if (cam2dPosition != Vector3.zero)
        {
            CameraArray.transform.position = new Vector3(CameraArrayPos.x, camHeight, CameraArrayPos.z);
            Debug.LogError("cam2dPosition = " + cam2dPosition);
            frameCamera.transform.localPosition = cam2dPosition;
            FrameMovementCamera.transform.localPosition = cam2dPosition;

            frameCamera.orthographicSize = camZoomValue;
            FrameMovementCamera.orthographicSize = camZoomValue;
        }
        else
        {
            frameCamera.transform.localPosition = Vector3.zero;
            FrameMovementCamera.transform.localPosition = Vector3.zero;
        }

        if (frameCamera.GetComponent<Camera3DController>())
        {
            Destroy(frameCamera.GetComponent<Camera3DController>());
        }

        if (frameCamera.GetComponent<CameraAerialController>())
        {
            Destroy(frameCamera.GetComponent<CameraAerialController>());
        }

        // Only the 2D controller is left on the frame camera, because the 3D and aerial
        // controllers are removed.
        if (!frameCamera.GetComponent<Camera2DController>())
        {
            frameCamera.gameObject.AddComponent<Camera2DController>();
        }

        // The snap-wall panel is shown only when the selected furniture is not a WallObject.
        if (dv.FurnitureControlPanel.gameObject.activeSelf)
        {
            if (Furniture.SelectedFurniture != null)
                dv.FurnitureControlPanel.Find("SnapWallPanel").gameObject.SetActive( !(Furniture.SelectedFurniture as WallObject));
        }

        if (RoomStep == RoomStepEnum.Pattern)
        {
            dv.SnapWallPanel.gameObject.SetActive(true);
        }

        dv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(true);
        dv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(false);
        dv.DollHouseSettingPanel.gameObject.SetActive(false);

        StartCoroutine(ProgressBarCoolDown());

        ResetRoomTag();

        foreach (Room r in CurrentFlat.GetRooms())
        {
            r.SetAllWalls(true);
            r.SetAllFloors(true);
            r.SetAllDoors(true);
            r.SetAllWindows(true);
            r.SetAllFurniture(true);
        }

        foreach (GameObject go in uselessPart)
        {
            go.SetActive(true);
        }

        // The top view is also passed on to dlc, with true. The joysticks are then hidden, since
        // they are only used in the interior view.
        dlc.CameraTo3DTopViewGroupedRoom(Group, true);

        dv.JoysickGu.gameObject.SetActive(false);
        dlc.dlv.JoysickGu.gameObject.SetActive(false);

    }


    /// <summary>
    /// Accepts "3d" or "2d". Any other string skips both branches but still clears
    /// FlatStructureUIMount and calls dlc.ChangeCamView.
    /// </summary>
    public void ChangeCamView(string cam)
    {
        StartCoroutine(CamBtnCoolDown());

        Camera frameCamera = CameraArray.GetComponentInChildren<Camera>();

        if (cam == "3d")
        {
            // Leaving 2D stores the rig position, camera offset and zoom.
            // CameraTo3DTopViewGroupedRoom reads these back when the view returns to 2D.
            if (frameCamera.GetComponent<Camera2DController>())
            {
                Debug.LogError("Save 2DCamerPos = " + frameCamera.transform.localPosition);
                CameraArrayPos = CameraArray.transform.position;
                cam2dPosition = frameCamera.transform.localPosition;
                camZoomValue = frameCamera.orthographicSize;
            }

            CameraToRoomCenter(true, true);
            dlc.dlv.MinimapView.gameObject.SetActive(true);
            dlc.dlv.OpenMinimapBtn.gameObject.SetActive(false);

            frameCamera.clearFlags = CameraClearFlags.Skybox;
        }
        else if (cam == "2d")
        {
            // The Office version passes only the current room as the group. Other versions pass
            // all rooms in the flat.
            if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
            {
                List<Room> GroupSameBC = new List<Room>();
                GroupSameBC.Add(CurrentRoom);
                CameraTo3DTopViewGroupedRoom(GroupSameBC);
            }
            else
            {
                CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
            }

            dlc.dlv.MinimapView.gameObject.SetActive(false);
            dlc.dlv.OpenMinimapBtn.gameObject.SetActive(false);

            // The 2D view clears to flat grey instead of the skybox that the 3D branch restores.
            frameCamera.backgroundColor = new Color(0.75f, 0.75f, 0.75f);
            frameCamera.clearFlags = CameraClearFlags.Color;
        }

        // Every child under the flat-structure UI mount is destroyed on each view change.
        foreach (Transform child in dv.FlatStructureUIMount)
        {
            Destroy(child.gameObject);
        }
        dlc.ChangeCamView();
    }

    /// <summary>
    /// Does nothing if the view object is inactive or the flat has no rooms. Accessing .material
    /// gives each renderer its own material instance, so the texture and tint change per floor.
    /// </summary>
    public void ShowFloorGraphics(bool active)
    {
        if (dv.gameObject == null) return;
        if (!dv.gameObject.activeSelf) return;

        if (CurrentFlat == null || CurrentFlat.GetRooms().Count == 0)
        {
            return;
        }

        foreach (Room r in CurrentFlat.GetRooms())
        {
            foreach (Floor f in r.GetFloorList())
            {
                if (active)
                {
                    Debug.Log(f.ByObject.name + " " + f.ByObject.GetComponent<MeshRenderer>().material.name );

                    // Turning the graphics on loads the texture from Resources and tints it light
                    // grey (200, 200, 200). Turning them off only clears the texture and leaves
                    // the tint.
                    f.ByObject.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture>("MaterialsIcons/wood_06");
                    f.ByObject.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color32(200, 200, 200, 255));
                }
                else f.ByObject.GetComponent<MeshRenderer>().material.mainTexture = null;
            }
        }

    }

    /// <summary>
    /// Accepts "floor" or "wall", and returns early if that button is already highlighted, so
    /// repeated taps do nothing. The selection changes only when the current selection is not
    /// already of the requested kind.
    /// </summary>
    public void SwitchFocusFlatStructure(string str)
    {
        StartCoroutine(ProgressBarCoolDown());

        if (str == "floor")
        {
            if (dv.FloorBtn.transform.Find("highlight").gameObject.activeSelf) return;

            dv.WallBtn.transform.Find("highlight").gameObject.SetActive(false);
            dv.FloorBtn.transform.Find("highlight").gameObject.SetActive(true);

            // A non-floor selection is replaced by the room's first floor. Material panels are
            // refreshed only in the Wall or Floor step, and then the view switches to the top view
            // of all rooms.
            if ((SelectedFlatStructure as Floor) == null)
            {
                SelectedFlatStructure.SetHightlight(false);
                SelectedFlatStructure = CurrentRoom.GetFloorList()[0];
                SelectedFlatStructure.SetHightlight(true);
                if (RoomStep == RoomStepEnum.Wall || RoomStep == RoomStepEnum.Floor)
                {
                    CheckActiveMatApplyWayPan();
                    UpdateMaterialCat();
                    HighlightMaterialsList();
                }
                CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
            }
        }
        else if (str == "wall")
        {
            if (dv.WallBtn.transform.Find("highlight").gameObject.activeSelf) return;
            dv.WallBtn.transform.Find("highlight").gameObject.SetActive(true);
            dv.FloorBtn.transform.Find("highlight").gameObject.SetActive(false);

            if ((SelectedFlatStructure as Wall) == null)
            {
                // Picks the first wall wider than 1.5 that has no door. For example, widths 1.2,
                // 3.0 and 2.5 select the 3.0 wall, and the method then returns after moving to the
                // interior view.
                foreach (Wall w in CurrentRoom.GetWallList())
                {
                    if (w.Width > 1.5f && !w.isDoorWall)
                    {
                        SelectedFlatStructure.SetHightlight(false);
                        SelectedFlatStructure = w;
                        SelectedFlatStructure.SetHightlight(true);
                        if (RoomStep == RoomStepEnum.Wall || RoomStep == RoomStepEnum.Floor)
                        {
                            CheckActiveMatApplyWayPan();
                            UpdateMaterialCat();
                            HighlightMaterialsList();
                        }
                        CameraToRoomCenter();
                        return;
                    }
                }

                // If no wall qualifies, the third wall is used, so the room needs at least three
                // walls. In this case the material panels are refreshed whatever the room step is.
                SelectedFlatStructure.SetHightlight(false);
                SelectedFlatStructure = CurrentRoom.GetWallList()[2];
                SelectedFlatStructure.SetHightlight(true);
                CheckActiveMatApplyWayPan();
                UpdateMaterialCat();
                HighlightMaterialsList();

                CameraToRoomCenter();
            }
        }

    }
}
