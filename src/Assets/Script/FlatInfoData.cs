/*
 * Builds a JSON description of the active scene's rooms and collects scene objects into
 * UselessPart as it goes. GetFlatJsonData makes sure a "FlatBase" object exists, then walks every
 * non-root scene object, including inactive ones, sorting them by layer. Objects on the "Floor"
 * layer whose names match a room type become room entries. Each entry gets a numeric room type,
 * the index of its matching floor material, and every wall material slot whose name contains the
 * same room key. Other walls and mesh objects are added to UselessPart, a list that grows over
 * repeated calls. The JSON object is a field, so each call adds to the same FlatInfoJson.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class FlatInfoData : MonoBehaviour
{
    public SimpleJSON.JSONObject FlatInfoJson = new JSONObject();
    GameObject _flatbase;
    List<GameObject> uselessPart = new List<GameObject>();
    public GameObject Flatbase
    {
        get
        {
            return _flatbase;
        }
        set
        {
            _flatbase = value;
        }
    }
    public List<GameObject> UselessPart
    {
        get
        {
            return uselessPart;
        }
        set
        {
            uselessPart = value;
        }
    }
    public JSONObject GetFlatJsonData()
    {
        // GameObject.Find only sees active objects, so the base is created when no active
        // "FlatBase" exists; Flatbase is assigned only in that case.
        if (!GameObject.Find("FlatBase"))
        {
            Flatbase = (GameObject)UnityEngine.Object.Instantiate(AppConfig.FlatBase);
            Flatbase.name = "FlatBase";
            Flatbase.transform.position = new Vector3(0, -0.1f, 0);
        }

        FlatInfoJson.Add("FlatName", SceneManager.GetActiveScene().name);
        JSONArray RoomsData = new JSONArray();
        // The `true` argument includes inactive objects in the scan.
        foreach (var floor in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
        {
            if (floor.name == "FlatBase")
                continue;
            // Root objects are skipped, so only children of some parent are classified.
            if (floor.transform.parent == null)
                continue;
            if (LayerMask.LayerToName(floor.layer) == "Floor")
            {
                // A floor name splits on '_' into parts; e.g. "floor_bedroom_a" gives
                // ["floor","bedroom","a"], and the second part is the room key.
                var FloorInfo = floor.name.Split('_');
                if (FloorInfo.Length > 1)
                {
                    var targetName = FloorInfo[1];
                    // A two-part name is kept only for kitchen or livingroom; e.g. "floor_bedroom"
                    // is skipped while "floor_kitchen" and "floor_bedroom_a" go on.
                    if (FloorInfo[1].ToLower() != "kitchen" && FloorInfo[1].ToLower() != "livingroom" && FloorInfo.Length < 3)
                    {

                    }
                    else
                    {
                        JSONObject RoomInfo = new JSONObject();

                        int roomType = 0;
                        switch (targetName.ToLower())
                        {
                            case "livingroom": roomType = 1; break;
                            case "bedroom": roomType = 2; break;
                            case "bathroom": roomType = 3; break;
                            case "kitchen": roomType = 4; break;
                            case "officeroom": roomType = 5; break;
                            case "meetingroom": roomType = 6; break;
                            case "serverroom": roomType = 7; break;
                            case "publictoilet": roomType = 8; break;
                            // Names that only contain a known key still match; e.g. "meetingroom2"
                            // gives 6. Anything else is logged and marked useless, and `continue`
                            // skips the rest of this floor, so it gets no room entry.
                            default:
                                {
                                    if (targetName.ToLower().Contains("meetingroom"))
                                    {
                                        roomType = 6;
                                    }
                                    else if (targetName.ToLower().Contains("publictoilet"))
                                    {
                                        roomType = 8;
                                    }
                                    else
                                    {
                                        Debug.LogError("not defined room - " + targetName);
                                        uselessPart.Add(floor);
                                        continue;
                                    }
                                } break;
                        };
                        RoomInfo.Add("RoomType", roomType); // needed
                        RoomInfo.Add("ExtraData", targetName);
                        RoomInfo.Add("Floor", floor.name); // needed
                        int MaterialsIndex = 0;
                        var MatName = "";
                        // The material key includes the third name part when there is one; e.g.
                        // "floor_bedroom_a" gives "bedroom_a" and "floor_kitchen" gives "kitchen".
                        if (FloorInfo.Length >= 3)
                        {
                            MatName = FloorInfo[1] + "_" + FloorInfo[2];
                        }
                        else
                        {
                            MatName = FloorInfo[1];
                        }
                        MatName = MatName.ToLower();

                        // Counts slots until a material name contains the key; if none matches,
                        // the index ends equal to the material count.
                        foreach (var mat in floor.GetComponent<MeshRenderer>().materials)
                        {
                            if (mat.name.ToLower().Contains(MatName))
                            {
                                break;
                            }
                            else
                                MaterialsIndex++;
                        }

                        RoomInfo.Add("MaterialsIndex", MaterialsIndex); // needed

                        JSONArray RoomWallContext = new JSONArray();

                        // Rescans the whole scene for each room, taking objects on the "Wall"
                        // layer or with "wall" in their name.
                        foreach (var wall in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
                        {
                            if (LayerMask.LayerToName(wall.layer) == "Wall" || wall.name.ToLower().Contains("wall"))
                            {
                                if (wall.GetComponent<MeshRenderer>())
                                {
                                    var wallmaterials = wall.GetComponent<MeshRenderer>().materials;
                                    var j = 0;
                                    // j tracks the material slot index and advances on both
                                    // branches, so each recorded entry is the slot of a material
                                    // matching this room.
                                    foreach (var wallmat in wallmaterials)
                                    {
                                        if (wall.name == "wall_072" && MatName.Contains("meetingroom"))
                                        {
                                            Debug.Log(wall.name + " " + wallmat.name.Contains(MatName));
                                        }
                                        if (wallmat.name.ToLower().Contains(MatName) || wallmat.name.Contains(MatName))
                                        {
                                            var WallData = new JSONObject();
                                            WallData.Add("Name", wall.name);
                                            WallData.Add("MaterialsIndex", j++);
                                            RoomWallContext.Add(WallData);
                                        }
                                        else
                                            j++;
                                    }
                                }
                            }
                        }

                        RoomInfo.Add("Walls", RoomWallContext);
                        RoomsData.Add(RoomInfo);
                    }
                }
            }
            else if (LayerMask.LayerToName(floor.layer) == "Wall")
            {
                // Wall-layer objects without a MeshRenderer are skipped.
                if (!floor.GetComponent<MeshRenderer>())
                    continue;
                foreach (var wallMat in floor.GetComponent<MeshRenderer>().materials)
                {
                    // Strips Unity's " (instance)" suffix so the material name can be compared to
                    // the eight room keys; any other material marks the wall as useless, and the
                    // check prevents duplicates.
                    switch (wallMat.name.ToLower().Replace(" (instance)", ""))
                    {
                        case "livingroom" or "bedroom" or "bathroom" or "kitchen" or "officeroom" or "meetingroom" or "serverroom" or "publictoilet": break;
                        default:
                            if (!uselessPart.Contains(floor))
                                uselessPart.Add(floor);
                            break;
                    }
                }
            }
            else if (floor.GetComponent<MeshFilter>() && !GameObject.Find("ControllerContainer").GetComponent<MainController>().IsTemplateScene)
            {
                if (!floor.activeSelf)
                    continue;
                uselessPart.Add(floor);
            }
        }

        FlatInfoJson.Add("Room", RoomsData);

        Debug.Log(FlatInfoJson.ToString());

        return FlatInfoJson;
    }

    // Start is called before the first frame update
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }

}
