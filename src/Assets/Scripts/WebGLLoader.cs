/*
 * Moves the main camera's parent with WASD or the arrow keys in FixedUpdate, unless the main
 * camera has a Camera2DController, in which case the scroll wheel changes its orthographic size
 * instead. Before each step, the matching CheckCollide method casts a 0.4-unit ray from the camera
 * along the direction of travel. It returns the signed direction to allow the move or 0 to block
 * it. Doors other than the main door let the camera through. Main doors, windows and walls trigger
 * DesignController messages, and walls are settled by CheckWallCanPass.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Linq;
using System;
using Assets.Scripts.CameraControl;


public class WebGLLoader : MonoBehaviour {
    /// <summary>
    /// SetCamera_LandscapeSubController checks this against None to relabel its add-camera button.
    /// </summary>
    public enum LoadOption
    {
        None,
        CityOneShatin
    }

    [SerializeField]
    private LoadOption projectOption = LoadOption.None;

    public string SpecialFurnitureTag;

    private string loadsceneid = "";

    // Start is called before the first frame update
    void Start()
    {




    }
    public LoadOption ProjectOption
    {
        get { return projectOption; }
        set { projectOption = value; }
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Scrolling up gives a positive axis value and shrinks orthographicSize, zooming in; the
        // early return turns off keyboard movement in this mode.
        if (Camera.main != null && Camera.main.GetComponent<Camera2DController>())
        {
            Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel");
            return;
        }
        // The camera moves only when the check returns the same sign as the request, and 0 means
        // blocked. This path assumes a main camera that has a parent.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            var speed = CheckCollideVertical(1);
            if (speed > 0)
            {
                // Translate uses the parent's own axes, so forward is the direction the parent
                // faces; each fixed step moves fixedDeltaTime * 2, e.g. 0.04 with a 0.02 s step.
                Camera.main.transform.parent.Translate(Vector3.forward * Time.fixedDeltaTime * 2);
            }
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            var speed = CheckCollideVertical(-1);
            if (speed < 0)
            {
                Camera.main.transform.parent.Translate(-Vector3.forward * Time.fixedDeltaTime * 2);
            }
        }
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            var speed = CheckCollideHorizontal(-1);
            if (speed < 0)
            {
                Camera.main.transform.parent.Translate(-Vector3.right * Time.fixedDeltaTime * 2);
            }
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            var speed = CheckCollideHorizontal(1);
            if (speed > 0)
            {
                Camera.main.transform.parent.Translate(Vector3.right * Time.fixedDeltaTime * 2);
            }
        }
    }




    /// <summary>
    /// Returns horizontal to allow the move or 0 to block it; the ray starts at the camera, follows
    /// its right or left axis and reaches 0.4 units.
    /// </summary>
    private float CheckCollideHorizontal(float horizontal)
    {
        var cameraTransform = Camera.main.transform;
        RaycastHit hit;
        //Horizontal MOVE +
        if (horizontal > 0)
        {
            if (Physics.Raycast(cameraTransform.position, cameraTransform.right, out hit, 0.4f))
            {
                // A hit anywhere under a Door counts. A non-main door returns at once so the
                // camera passes through it. A main door shows the outer message and then goes on
                // to the wall and block checks.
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
                    // A window shows its message, then goes through the same wall check and
                    // otherwise ends in the block below.
                    GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWindowMeg();
                }
                // For a Wall-layer hit, the rooms of the current flat are searched for the wall
                // whose ByObject is the hit object. The first match decides through
                // CheckWallCanPass, and an unmatched wall falls through to a block.
                if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
                {
                    foreach (var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
                    {
                        foreach (var w in r.GetWallList())
                        {
                            if (w.ByObject == hit.transform.gameObject)
                            {

                                return CheckWallCanPass(r, w, horizontal);
                            }
                        }
                    }
                }

                // Any other hit within 0.4 units blocks the move; no hit allows it.
                return 0;
            }
            return horizontal;

        } //Horizontal MOVE -                     
        else if (horizontal < 0)
        {

            if (Physics.Raycast(cameraTransform.position, -cameraTransform.right, out hit, 0.4f))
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
                    foreach (var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
                    {
                        foreach (var w in r.GetWallList())
                        {
                            if (w.ByObject == hit.transform.gameObject)
                            {


                                return CheckWallCanPass(r, w, horizontal);
                            }
                        }
                    }
                }


                return 0;
            }
            return horizontal;
        }


        // A zero request casts no ray and comes back as 0.
        return horizontal;
    }



    /// <summary>
    /// Follows the same rules as CheckCollideHorizontal, along the camera's forward axis for
    /// positive values and its backward axis for negative ones.
    /// </summary>
    private float CheckCollideVertical(float vertical)
    {
        var cameraTransform = Camera.main.transform;
        RaycastHit hit;
        // Vertical MOVE +
        if (vertical > 0)
        {

            if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, 0.4f))
            {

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


                if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
                {
                    foreach (var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
                    {
                        foreach (var w in r.GetWallList())
                        {
                            if (w.ByObject == hit.transform.gameObject)
                            {


                                return CheckWallCanPass(r, w, vertical);
                            }
                        }
                    }
                }


                return 0;
            }
            return vertical;


        } //Vertical MOVE -
        else if (vertical < 0)
        {

            if (Physics.Raycast(cameraTransform.position, -cameraTransform.forward, out hit, 0.4f))
            {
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


                if (LayerMask.LayerToName(hit.transform.gameObject.layer) == "Wall")
                {
                    foreach (var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
                    {
                        foreach (var w in r.GetWallList())
                        {
                            if (w.ByObject == hit.transform.gameObject)
                            {


                                return CheckWallCanPass(r, w, vertical);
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
    /// Returns value to allow passing this wall, or returns 0 and shows the wall message to block
    /// it. A wall with two or more materials whose names contain outside always blocks.
    /// </summary>
    public float CheckWallCanPass(Room rm, Wall w, float value)
    {
        bool hitOtherRoom = false;
        int outsideMatCount = 0;
        foreach (var item in w.ByObject.GetComponent<MeshRenderer>().materials)
        {
            if (item.name.Contains("outside"))
            {
                outsideMatCount++;
            }
        }

        //判断碰到的墙壁是否是外墙，以及是不是其他房间，留有一定空间防止过于贴墙
        if (outsideMatCount < 2)
        {
            // Otherwise the wall blocks only if another room that is not a living room shares it
            // and that room's centre is more than 3 units from the camera. For example, a bedroom
            // centre 4 units away blocks, and one 2 units away lets the camera through.
            foreach (var r in GameObject.Find("ControllerContainer").GetComponent<DesignController>().CurrentFlat.GetRooms())
            {
                if (r.RoomType != Room.RoomTypeEnum.LivingRoom && r != rm)
                {
                    foreach (var wr in r.GetWallList())
                    {
                        if (wr.ByObject == w.ByObject)
                        {
                            if (Vector3.Distance(r.CenterPoint.position, Camera.main.transform.position) > 3)
                            {
                                hitOtherRoom = true;
                            }

                            // Once the wall is found in this room's list, the inner search stops
                            // whether or not the distance test passed; the outer loop stops only
                            // after a block is decided.
                            break;
                        }
                    }
                    if (hitOtherRoom)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            hitOtherRoom = true;
        }

        if (hitOtherRoom)
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleHitWallMeg();
            return 0;
        }
        else
        {
            return value;
        }
    }
}
