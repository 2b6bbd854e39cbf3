// Project class missing from the sources, rewritten from its caller (SetCameraSubController: room cameras and the camera list buttons).
using UnityEngine;

public class SetCameraModel : Model
{
    public GameObject RoomCamera{
        get{ return Resources.Load<GameObject>("Prefabs/Camera/RoomCamera"); }
    }
    public GameObject Room360Camera{
        get{ return Resources.Load<GameObject>("Prefabs/Camera/Room360Camera"); }
    }
    public GameObject TopCamera{
        get{ return Resources.Load<GameObject>("Prefabs/Camera/TopCamera"); }
    }
    public GameObject CamBtn_perfab{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/CamBtn"); }
    }
    public GameObject AddCamBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/AddCamBtn"); }
    }
    public GameObject EmptySlot{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/EmptySlot"); }
    }
}
