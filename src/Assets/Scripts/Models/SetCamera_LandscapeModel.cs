// Project class missing from the sources, rewritten from its caller (SetCamera_LandscapeSubController: the camera list buttons).
using UnityEngine;

public class SetCamera_LandscapeModel : Model
{
    public GameObject CamBtn_perfab{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/CamBtn_landscape"); }
    }
    public GameObject AddCamBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/AddCamBtn_landscape"); }
    }
    public GameObject EmptySlot{
        get{ return Resources.Load<GameObject>("UIPrefabs/Camera/EmptySlot_landscape"); }
    }
}
