/*
 * Builds an editable floor plan from JSON and later turns it into a static flat. LoadFromJSON
 * creates node objects, walls linked to pairs of nodes, and doors and windows placed on those
 * walls. BuildAndEnterFlat runs the room scanner, then in final mode converts walls and the fill
 * pieces above openings into ProBuilder meshes under FlatObject and destroys the editing
 * components. It also renames room floors from LoadedJSON, which FixMaterial needs: FixMaterial
 * probes down from each side of every wall to find the floor under it and gives that wall side a
 * material named after the floor. FlatBuilt reports when the build has finished, and ClearUp and
 * DestroyAll reset the generated objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ProBuilder;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.ProBuilder.MeshOperations;
using System.Collections;
using SimpleJSON;

public class Floorplaner : MonoBehaviour
{
    /// <summary>
    /// Static handle other scripts can use to reach a Floorplaner; nothing in this class sets or
    /// reads it.
    /// </summary>
    public static Floorplaner Instance;
    /// <summary>
    /// Every node made by CreateNode is appended here in creation order; ClearUp, DestroyAll and
    /// CheckNodeIsDeleteable iterate it.
    /// </summary>
    public List<Node> AllNodes = new List<Node>();
    public List<FloorplanerWall> AllWalls = new List<FloorplanerWall>();
    /// <summary>
    /// LoadFromJSON adds the object of each wall whose JSON entry has isoutside set to true.
    /// </summary>
    public List<GameObject> OutsideWall = new List<GameObject>();
    public List<GameObject> FloorList = new List<GameObject>();
    public GameObject FloorplanerParent;
    public List<Node> OutsideNode = new List<Node>();
    public List<Node> NodesCreated = new List<Node>();
    /// <summary>
    /// Y scale given to every wall in the final build, and the top height the fill pieces above
    /// doors and windows are stretched to; balcony walls get 0.8 instead.
    /// </summary>
    public float WallHeight = 2.9f;
    public float OutsideWallThinness = 0.1f;
    public float InsideWallThinness = 0.1f;
    /// <summary>
    /// Parent of the built flat: wall meshes, opening frames and fill pieces are moved here,
    /// FixMaterial searches its Wall-tagged descendants, and DestroyAll deletes its children.
    /// </summary>
    public Transform FlatObject;
    /// <summary>
    /// LoadFromJSON raises this past the trailing number of every loaded node name.
    /// </summary>
    public int NodeId = 0;
    public bool ShowMeasurements = false;
    /// <summary>
    /// Set true right away by a non-final build and at the end of FixMaterial after a final build;
    /// a fastbuild or a failed build leaves it unchanged.
    /// </summary>
    public bool FlatBuilt = false;
    //floorplan JSON
    public JSONObject LoadedJSON;
    public JSONObject FulldataJSON;
    /// <summary>
    /// Taken from the "ToiletSet" entry when the loaded JSON has one; otherwise it keeps its
    /// earlier value.
    /// </summary>
    public JSONArray ToiletSetJSON;

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Removes nodes, walls, every object tagged Room, Floor, Ceiling or WallOpening, and all
    /// children of FlatObject. The lists are not emptied.
    /// </summary>
    public void DestroyAll()
    {
        foreach (Node node in AllNodes)
        {
            Destroy(node.gameObject);
        }
        foreach (var wall in AllWalls)
        {
            Destroy(wall.gameObject);
        }
        var rooms = GameObject.FindGameObjectsWithTag("Room");
        foreach (var item in rooms.ToList())
        {
            Destroy(item);
        }
        var floors = GameObject.FindGameObjectsWithTag("Floor");
        foreach (var item in floors.ToList())
        {
            Destroy(item);
        }
        var ceilings = GameObject.FindGameObjectsWithTag("Ceiling");
        foreach (var item in ceilings.ToList())
        {
            Destroy(item);
        }
        var openings = GameObject.FindGameObjectsWithTag("WallOpening");
        foreach (var item in openings.ToList())
        {
            Destroy(item);
        }

        // Unity's Destroy runs at the end of the frame, so the children can be enumerated while
        // they are being destroyed.
        foreach (Transform child in FlatObject)
        {
            Destroy(child.gameObject);
        }

    }

    /// <summary>
    /// Resets generated output so the plan can be rebuilt, keeping nodes, walls and openings. Each
    /// node merges its adjacent wall vertices and loses its trim flag. Rooms, floors, ceilings and
    /// ShadowBlocker children of FlatObject are destroyed, and FloorList is emptied.
    /// </summary>
    public void ClearUp()
    {
        foreach (Node node in AllNodes)
        {
            node.MergeAdjacentWallsVertices();
            node.IsTrimmed = false;
        }
        foreach (FloorplanerWall wall in AllWalls)
        {
            // Only walls that still have a Mesh/WallGizmo child are unhighlighted and untrimmed;
            // other walls keep their IsTrimmed value.
            if (wall.transform.Find("Mesh/WallGizmo") != null)
            {
                wall.Highlight(false);
                wall.IsTrimmed = false;
            }
        }

        var rooms = GameObject.FindGameObjectsWithTag("Room");
        foreach (var item in rooms.ToList())
        {
            Destroy(item);
        }
        var floors = GameObject.FindGameObjectsWithTag("Floor");
        foreach (var item in floors.ToList())
        {
            Destroy(item);
        }
        var ceilings = GameObject.FindGameObjectsWithTag("Ceiling");
        foreach (var item in ceilings.ToList())
        {
            Destroy(item);
        }


        foreach (Transform child in FlatObject.transform)
        {
            if(child.name== "ShadowBlocker")
            {
                Destroy(child.gameObject);
            }
        }


        FloorList.Clear();
    }

    /// <summary>
    /// The scanner always runs first. If it or the wall fragmenting throws, the error is logged and
    /// the whole build stops. fastbuild stops right after scanning. final converts the editable
    /// plan into static meshes and then starts FixMaterial. Otherwise only the floors are renamed
    /// and FlatBuilt is set at once.
    /// </summary>
    public void BuildAndEnterFlat(bool final = false, bool fastbuild = false)
    {
        try
        {
            // The scanner is found by object name; if it is missing, the resulting exception is
            // caught below.
            GameObject.Find("RoomScanner").GetComponent<RoomScanner>().Init(true);
            GameObject.Find("RoomScanner").GetComponent<RoomScanner>().GetFirstPillar();
            if (final)
            {
                FloorplanerWall.FragmentateAllWalls(false);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
            return;
        }
        if (fastbuild)
        {
            return;
        }
        if (final)
        {
            // Node objects keep their merged wall vertices, then lose the Node component and are
            // destroyed after 0.02 s. Node-tagged objects without that component are kept and
            // moved to the Wall layer and tag.
            foreach (var n in GameObject.FindGameObjectsWithTag("Node"))
            {
                var node = n.GetComponent<Node>();
                if (node != null)
                {
                    node.MergeAdjacentWallsVertices(false);
                    Destroy(node);
                    Destroy(n, 0.02f);
                }
                else
                {
                    n.layer = Layers.Wall;
                    n.tag = "Wall";

                }
            }
            foreach (var w in GameObject.FindGameObjectsWithTag("Wall"))
            {
                var wall = w.GetComponent<FloorplanerWall>();
                if (wall != null)
                {

                    // Walls named "destroyable" are removed without being converted.
                    if (w.name == "destroyable")
                    {
                        Destroy(w);
                        continue;
                    }
                    // Example: a wall named "\"Wall_3\"" that is outside gives a mesh named
                    // "Wall_3_outside" and a wall object named "_3". FixMaterial later strips the
                    // "_outside" suffix.
                    w.name = w.name.Replace("\"", "");
                    var mesh = w.transform.Find("Mesh");
                    mesh.name = w.name;
                    if (wall.IsOutside)
                    {
                        mesh.name += "_outside";
                    }
                    w.name = w.name.Replace("Wall", "");
                    // The height is set on the parent while the mesh is still its child, so the
                    // mesh keeps that world scale when reparented and ImportProbuilderProcess
                    // bakes it into the vertices.
                    w.transform.localScale = new Vector3(w.transform.localScale.x, WallHeight, w.transform.localScale.z);
                    if (wall.IsBalWall)
                        w.transform.localScale = new Vector3(w.transform.localScale.x, 0.8f, w.transform.localScale.z);
                    var root = w.transform.GetChild(0);
                    Debug.Log("Process " + w.name);

                    // The gizmo is moved to the default layer and untagged, and parked under
                    // FlatObject so the child cleanup below does not destroy it. It is reattached
                    // to the mesh after the import.
                    mesh.transform.Find("WallGizmo").gameObject.layer = 0;
                    foreach (Transform wallchild in mesh.transform.Find("WallGizmo"))
                    {
                        wallchild.gameObject.layer = 0;
                    }
                    var gizmo = mesh.transform.Find("WallGizmo");
                    gizmo.gameObject.tag = "Untagged";
                    gizmo.SetParent(FlatObject);
                    // Only the GroudLineGroup child and children whose names contain CeilingLine
                    // survive the conversion.
                    foreach (Transform child in mesh)
                    {
                        if (child.name != "GroudLineGroup" && !child.name.Contains("CeilingLine"))
                        {
                            Destroy(child.gameObject);
                        }
                    }
                    Debug.Log(mesh.GetComponent<MeshRenderer>().bounds);
                    // The mesh leaves the wall object before that object is destroyed, so it lives
                    // on under FlatObject as a standalone ProBuilder mesh.
                    mesh.SetParent(FlatObject);
                    ImportProbuilderProcess(mesh.gameObject);
                    gizmo.SetParent(mesh);
                    Destroy(w.GetComponent<BoxCollider>());
                    Destroy(wall.gameObject);
                }
            }

            // Every WallOpening-tagged object is lowered by 0.03, even one without an opening
            // component.
            foreach (var openingobj in GameObject.FindGameObjectsWithTag("WallOpening"))
            {
                var opening = openingobj.GetComponent<FloorplanerWallOpening>();
                var pos = openingobj.transform.position;
                openingobj.transform.position = new Vector3(pos.x, pos.y - 0.03f, pos.z);
                if (opening != null)
                {
                    if (opening is FloorplanerDoor)
                    {
                        openingobj.name = "Door_frame";
                        // Wall-tagged children of a door are fill pieces. A piece with zero height
                        // is dropped. The others move to FlatObject and are stretched from the top
                        // of the door's remaining renderers up to WallHeight.
                        var children = MonoHelper.FindChildrenWithTag(openingobj.transform, "Wall");
                        foreach (var child in children)
                        {
                            if (child.localScale.y == 0)
                            {
                                Destroy(child.gameObject);
                            }
                            else
                            {
                                child.gameObject.name = child.gameObject.name.Replace("\"", "");
                                child.SetParent(FlatObject);

                                // Bounds starts as a zero box at the origin, so max.y is never
                                // below 0. The child has already left the door, so its own
                                // renderer is not included.
                                Bounds b = new Bounds();
                                foreach (var r in openingobj.GetComponentsInChildren<MeshRenderer>())
                                {
                                    b.Encapsulate(r.bounds);
                                }
                                // Example: WallHeight 2.9 and bounds top 2.1 give a scale of 0.801
                                // and a center of 2.1 + 0.4005 = 2.5005. The heights come from
                                // world-space bounds but are written as local values under
                                // FlatObject.
                                child.localScale = new Vector3(child.localScale.x, WallHeight - b.max.y + 0.001f, child.localScale.z);
                                child.localPosition = new Vector3(child.localPosition.x, (b.max.y + child.localScale.y / 2), child.localPosition.z);
                            }

                            ImportProbuilderProcess(child.gameObject);
                        }
                        openingobj.transform.SetParent(FlatObject);
                        Destroy(openingobj.GetComponent<FloorplanerDoor>());
                    }
                    else if (opening is FloorplanerWindow)
                    {
                        // For a window the BaseBoard is removed and the frame moves under
                        // FlatObject first. Only the first Wall-tagged child is stretched up to
                        // WallHeight; the rest are reparented and converted unchanged.
                        openingobj.name = "Window_frame";
                        Destroy(openingobj.transform.Find("Root/BaseBoard").gameObject);
                        openingobj.transform.SetParent(FlatObject);

                        var children = MonoHelper.FindChildrenWithTag(openingobj.transform, "Wall");
                        bool issetTop = false;
                        foreach (var child in children)
                        {
                            child.SetParent(FlatObject);
                            Debug.Log("Top___ " + child.name);

                            if (!issetTop)
                            {
                                issetTop = true;
                                Bounds b = new Bounds();
                                foreach (var r in openingobj.GetComponentsInChildren<MeshRenderer>())
                                {
                                    b.Encapsulate(r.bounds);
                                }
                                child.localScale = new Vector3(child.localScale.x, WallHeight - b.max.y + 0.001f, child.localScale.z);
                                child.localPosition = new Vector3(child.localPosition.x, (b.max.y + child.localScale.y / 2), child.localPosition.z);
                            }
                            child.gameObject.name = child.gameObject.name.Replace("\"", "");
                            ImportProbuilderProcess(child.gameObject);
                        }
                        Destroy(openingobj.GetComponent<FloorplanerWindow>());


                    }

                    // The editor gizmos and the "Fake Occlusion" child are removed from each
                    // converted opening.
                    foreach (var child in MonoHelper.FindChildrenWithTag(openingobj.transform, "Gizmo"))
                    {
                        Destroy(child.gameObject);
                    }
                    Destroy(openingobj.transform.Find("Fake Occlusion").gameObject);
                }
            }

            // Any FakeOcclusion-tagged objects left anywhere in the scene are removed as well.
            foreach (var opening in GameObject.FindGameObjectsWithTag("FakeOcclusion"))
            {
                Destroy(opening);
            }
        }

        //RenameFloorslab
        if ((FloorplanerController.Instance == null || (FloorplanerController.Instance != null && FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.Editing)) && LoadedJSON != null && LoadedJSON["Rooms"] != null)
        {
            List<string> renamedTypeList = new List<string>();
            foreach (JSONObject room in (JSONArray)LoadedJSON["Rooms"])
            {
                var name = (string)room["name"];
                var type = (string)room["type"];
                Debug.Log(name + " / " + type);
                int typevalue = 1;
                if (!string.IsNullOrEmpty(type))
                {
                    var roomobj = GameObject.Find(name);
                    if (roomobj != null)
                    {
                        typevalue = renamedTypeList.FindAll(r => r == type).Count + 1;
                        Debug.Log(roomobj.GetComponent<FloorplanerRoom>().RoomFloor.name);
                        roomobj.GetComponent<FloorplanerRoom>().RoomFloor.name = "floor_" + type + "_" + typevalue.ToString();
                        Debug.Log(roomobj.GetComponent<FloorplanerRoom>().RoomFloor.name);
                        renamedTypeList.Add(type);
                    }
                }
            }
        }

        if (final)
        {
            // Gizmo-tagged descendants of FlatObject, including the wall gizmos reattached above,
            // are destroyed. FlatBuilt stays as it was until FixMaterial finishes.
            var wallgizmos = MonoHelper.FindChildrenWithTag(FlatObject.transform, "Gizmo");
            if (wallgizmos != null && wallgizmos.Length > 0)
            {
                foreach (var item in wallgizmos)
                {
                    Destroy(item.gameObject);
                }
            }

            StartCoroutine(FixMaterial());
        }
        else
        {
            FlatBuilt = true;
        }

    }

    /// <summary>
    /// Starts FixMaterial as a coroutine so wall materials can be reassigned outside a full build.
    /// </summary>
    public void FixWallMaterial()
    {
        StartCoroutine(FixMaterial());
    }

    /// <summary>
    /// Each Wall-tagged renderer under FlatObject gets a collider if it lacks one, then has every
    /// slot set to the outside material. Two probes, 0.2 in front of and behind the wall, cast down
    /// onto the Floor layer to find a room floor. They then cast toward the wall to find which
    /// submesh faces that room. That slot gets a copy of the base wall material named after the
    /// floor without "floor_", so floor_kitchen_1 gives "kitchen_1".
    /// </summary>
    public IEnumerator FixMaterial()
    {
        Material wallmat = Resources.Load<Material>("Prefabs/Scenes/StageCreator/wall");
        Material wallmatoutside = Resources.Load<Material>("Prefabs/Scenes/StageCreator/wall_outside");
        Material wallmatinside = Resources.Load<Material>("Prefabs/Scenes/StageCreator/wall_inside");
        // By the time the coroutine resumes, objects destroyed during the build are gone and are
        // not picked up by the search below.
        yield return new WaitForSeconds(0.01f);
        List<Material> materialList = new List<Material>();
        var walls = MonoHelper.FindChildrenWithTag(FlatObject.transform, "Wall");
        foreach (var wall in walls)
        {
            if (wall.GetComponent<Renderer>() != null)
            {
                if (wall.GetComponent<Collider>() == null)
                {
                    wall.gameObject.AddComponent<MeshCollider>();
                }
                // Waits one frame per wall, so the pass takes at least as many frames as there are
                // walls.
                yield return null;
                var materials = wall.GetComponent<Renderer>().materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = wallmatoutside;
                }
                wall.name = wall.name.Replace("_outside", "");
                wall.GetComponent<Renderer>().materials = materials;
                var rayobj = new GameObject();
                // Each probe sits 0.2 along the wall's forward axis from its center and is turned
                // to face the wall. The downward ray uses the probe's negative up axis and the
                // inner ray uses its forward axis.
                rayobj.transform.position = wall.transform.position + wall.transform.forward * 0.2f;
                rayobj.transform.LookAt(wall.transform.position);
                rayobj.transform.parent = wall.transform;
                // Layer masks limit the first ray to floors and the second to walls.
                int onlyFloor = 1 << Layers.Floor;
                int onlyWall = 1 << Layers.Wall;
                Physics.Raycast(rayobj.transform.position, -rayobj.transform.up, out var hit, 20f, onlyFloor);

                if (hit.transform != null)
                {
                    rayobj.name = hit.transform.gameObject.name;
                    Physics.Raycast(rayobj.transform.position, rayobj.transform.forward, out var hitInner, 1f, onlyWall);
                    var matindex = GetMaterialIndexOfRayHitMesh(hitInner);
                    rayobj.name += "_matindex " + matindex.ToString();
                    var forwardmatName = hit.transform.gameObject.name.Replace("floor_", "");
                    // A floor named exactly "floor_" gives an empty name and ends this wall's
                    // iteration at this point.
                    if (forwardmatName == "")
                        continue;
                    var forwardmat = materialList.Find(m => m.name == forwardmatName);
                    if (forwardmat == null)
                    {
                        forwardmat = new Material(wallmat);
                        forwardmat.name = forwardmatName;
                    }
                    materials[matindex] = forwardmat;
                }

                // The back side repeats the front probe mirrored through the wall center, giving
                // the slot that faces the room behind a material for that room.
                var rayobjBehind = new GameObject();
                rayobjBehind.transform.position = wall.transform.position - wall.transform.forward * 0.2f;
                rayobjBehind.transform.LookAt(wall.transform.position);
                rayobjBehind.transform.parent = wall.transform;
                Physics.Raycast(rayobjBehind.transform.position, -rayobjBehind.transform.up, out hit, 20f, onlyFloor);
                if (hit.transform != null)
                {
                    rayobjBehind.name = hit.transform.gameObject.name;
                    Physics.Raycast(rayobjBehind.transform.position, rayobjBehind.transform.forward, out var hitInner, 1f, onlyWall);
                    var matindex = GetMaterialIndexOfRayHitMesh(hitInner);
                    rayobjBehind.name += "_matindex " + matindex.ToString();
                    var backwardmatName = hit.transform.gameObject.name.Replace("floor_", "");
                    var backwardmat = materialList.Find(m => m.name == backwardmatName);
                    if (backwardmat == null)
                    {
                        backwardmat = new Material(wallmat);
                        backwardmat.name = backwardmatName;
                    }
                    materials[matindex] = backwardmat;
                }
                //Destroy rayobj
                Destroy(rayobj);
                Destroy(rayobjBehind);
                // Assigning the modified array back is what makes the slot changes visible,
                // because the renderer's materials property returns an array.
                wall.GetComponent<Renderer>().materials = materials;
            }
        }
        yield return new WaitForSeconds(0.1f);
        FlatBuilt = true;
    }

    /// <summary>
    /// Maps a raycast hit to the submesh that contains the hit triangle. It reads that triangle's
    /// three vertex indices from the full triangle list and scans each submesh for the same three
    /// indices in the same order. It returns the first matching submesh, or -1 when none matches.
    /// Example: triangleIndex 5 compares against triangles[15], [16] and [17]. The hit collider
    /// must be a MeshCollider.
    /// </summary>
    int GetMaterialIndexOfRayHitMesh(RaycastHit rayHit)
    {
        MeshCollider meshCollider = rayHit.collider as MeshCollider;
        int result = -1;

        Mesh mesh = meshCollider.sharedMesh;
        int triangleIndex = rayHit.triangleIndex;

        for (int i = 0; i < mesh.subMeshCount; i++)
        {

            int[] originTris = mesh.triangles;

            int[] tris = mesh.GetTriangles(i);

            for (int j = 0; j < tris.Length; j += 3)
            {
                if (tris[j] == originTris[triangleIndex * 3] && tris[j + 1] == originTris[triangleIndex * 3 + 1] && tris[j + 2] == originTris[triangleIndex * 3 + 2])
                {
                    result = i;
                    break;
                }
            }
            if (result != -1)
                return result;
        }
        return -1;
    }

    /// <summary>
    /// Adds to the existing plan: nodes first, then walls that name their two nodes, then openings
    /// that name their parent wall. Matching is by name, and the first match wins. scale applies
    /// only to x and z positions; heights, wall thickness, and opening rotation and size are taken
    /// as stored. Node names must end in "_&lt;integer&gt;", and moveable and deleteable must be
    /// parseable booleans.
    /// </summary>
    public void LoadFromJSON(JSONObject loadJson ,float scale = 1, bool showMeasurement = true)
    {
        LoadedJSON = loadJson;
        NodeId = 1;
        ShowMeasurements = showMeasurement;
        if (!ShowMeasurements)
        {
            // With measurements off, the FloorplanerPlane child is hidden.
            transform.Find("FloorplanerPlane").gameObject.SetActive(false);
        }
        List<Node> nodeList = new List<Node>();
        foreach (JSONObject nodeData in (JSONArray)loadJson["nodeData"])
        {
            float x = (float)nodeData["position"]["x"] * scale;
            float y = (float)nodeData["position"]["y"];
            float z = (float)nodeData["position"]["z"] * scale;
            var node = CreateNode(new Vector3(x, y, z));
            node.name = nodeData["name"];
            nodeList.Add(node);
            var nameArray = node.name.Split('_');
            var nodeIdInJson = int.Parse(nameArray[nameArray.Length - 1]);
            // Example: names Node_5 then Node_2 give max(5,1)+1 = 6, then max(2,6)+1 = 7. The
            // result is at least one more per node than the start value of 1.
            NodeId = Mathf.Max(nodeIdInJson, NodeId) + 1;
            if (!bool.Parse(nodeData["moveable"]))
            {
                node.Moveable = false;
            }
            if (!bool.Parse(nodeData["deleteable"]))
            {
                node.Deleteable = false;
            }
        }
        List<FloorplanerWall> wallList = new List<FloorplanerWall>();
        foreach (JSONObject wallOpening in (JSONArray)loadJson["wallData"])
        {
            var index1 = (string)wallOpening["node_0"];
            var index2 = (string)wallOpening["node_1"];
            bool isout = false;
            if (wallOpening["isoutside"] != null && bool.Parse(wallOpening["isoutside"]))
            {
                isout = true;
            }
            var wall = CreateWall(nodeList.Find(listItem => listItem.name == index1), nodeList.Find(listItem => listItem.name == index2), isout);
            wall.name = wallOpening["name"];
            // The JSON scale.z value is parsed as the wall thickness.
            wall.SetThickness(float.Parse(wallOpening["scale"]["z"]));
            if (wallOpening["isoutside"] != null && bool.Parse(wallOpening["isoutside"]))
            {
                OutsideWall.Add(wall.gameObject);
                wall.IsOutside = true;
                foreach (var node in wall.AdjacentNodes)
                {
                    node.isOutside = true;
                }
            }
            if (wallOpening["isbalwall"] != null)
            {
                wall.IsBalWall = bool.Parse(wallOpening["isbalwall"]);
            }
            wallList.Add(wall);
        }
        if (loadJson["wallOpeningData"] != null)
        {
            foreach (JSONObject wallOpeningJsonObject in (JSONArray)loadJson["wallOpeningData"])
            {
                var parentWall = wallList.Find((FloorplanerWall wall) => wall.name == wallOpeningJsonObject["parentWall"]);
                FloorplanerWallOpening wallOpening = null;
                var name = (string)wallOpeningJsonObject["name"];
                float x = (float)wallOpeningJsonObject["position"]["x"] * scale;
                float y = (float)wallOpeningJsonObject["position"]["y"];
                float z = (float)wallOpeningJsonObject["position"]["z"] * scale;
                float rx = (float)wallOpeningJsonObject["rotation"]["x"] * 1;
                float ry = (float)wallOpeningJsonObject["rotation"]["y"] * 1;
                float rz = (float)wallOpeningJsonObject["rotation"]["z"] * 1;
                float sx = (float)wallOpeningJsonObject["scale"]["x"] * 1;
                float sy = (float)wallOpeningJsonObject["scale"]["y"] * 1;
                // Any opening whose name contains "Door" becomes a door; every other opening
                // becomes a window.
                if (name.Contains("Door"))
                {
                    wallOpening = parentWall.CreateDoor(parentWall.transform.position);
                    wallOpening.gameObject.name = name;
                }
                else
                {
                    wallOpening = parentWall.CreateWindow(parentWall.transform.position);
                    wallOpening.gameObject.name = name;
                }
                wallOpening.transform.position = new Vector3(x, y, z);
                wallOpening.transform.eulerAngles = new Vector3(rx, ry, rz);
                if (wallOpeningJsonObject["length"] != null)
                    wallOpening.SetWidth(float.Parse(wallOpeningJsonObject["length"]) / 100f);
                if (wallOpeningJsonObject["FlipedH"] != null)
                    wallOpening.FlipedH = (bool)wallOpeningJsonObject["FlipedH"];
                if (wallOpeningJsonObject["FlipedV"] != null)
                    wallOpening.FlipedV = (bool)wallOpeningJsonObject["FlipedV"];

                // Standard_door_Gizmo is flipped on both axes; Highlight_Sprite follows only the
                // vertical flip.
                wallOpening.transform.Find("Gizmo/Standard_door_Gizmo").GetComponent<SpriteRenderer>().flipY = wallOpening.FlipedV;
                wallOpening.transform.Find("Gizmo/Highlight_Sprite").GetComponent<SpriteRenderer>().flipY = wallOpening.FlipedV;

                wallOpening.transform.Find("Gizmo/Standard_door_Gizmo").GetComponent<SpriteRenderer>().flipX = wallOpening.FlipedH;

                // The stored scale is turned into a size by its ratio to the current Root scale.
                // Example: sy 1.2, Height 2 and Root y scale 1 give SetHeight(2.4).
                float nowHeight = sy * wallOpening.Height / wallOpening.transform.Find("Root").transform.localScale.y; 
                wallOpening.SetHeight(nowHeight);
                float nowWidth = sx * wallOpening.Width / wallOpening.transform.Find("Root").transform.localScale.x;
                wallOpening.SetWidth(nowWidth);
                // The parent wall is linked last, after the position, rotation and size are final.
                wallOpening.SetParentWall(parentWall);
            }
        }
        // Rooms are only logged here; BuildAndEnterFlat reads them later through LoadedJSON.
        if (loadJson["Rooms"] != null)
        {
            foreach (JSONObject room in (JSONArray)loadJson["Rooms"])
            {
                var name = (string)room["name"];
                var type = (string)room["type"];
                Debug.Log(name + "|" + type);
            }
        }
        if (loadJson["ToiletSet"] != null)
        {
            ToiletSetJSON = (JSONArray)loadJson["ToiletSet"];
        }
    }

    /// <summary>
    /// Loads and instantiates the node prefab on every call, registers the node in AllNodes and
    /// parents it under this object. The caller assigns the name.
    /// </summary>
    private Node CreateNode(Vector3 position)
    {
        var nodePrefab = Resources.Load("Prefabs/Scenes/StageCreator/Node_Prefab") as GameObject;
        var instantiatedNodePrefab = Instantiate(nodePrefab);
        // The y coordinate is dropped, so every node lies on the ground plane whatever height the
        // JSON holds.
        instantiatedNodePrefab.transform.position = new Vector3(position.x, 0, position.z);//z-axis == y-axis of 2D cords
        var node = instantiatedNodePrefab.GetComponent<Node>();
        AllNodes.Add(node);
        instantiatedNodePrefab.transform.parent = this.gameObject.transform;
        return node;
    }

    /// <summary>
    /// Links the wall and both nodes in both directions before Initialize runs. The name is left
    /// empty for the caller to set.
    /// </summary>
    private FloorplanerWall CreateWall(Node node1, Node node2, bool isoutside = false)
    {
        var wallPrefab = Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab") as GameObject;
        var instantiatedWallPrefab = Instantiate(wallPrefab);
        var wall = instantiatedWallPrefab.GetComponent<FloorplanerWall>();
        wall.IsOutside = isoutside;
        wall.name = string.Empty;
        wall.AdjacentNodes.Add(node1);
        wall.AdjacentNodes.Add(node2);
        node1.AdjacentWalls.Add(wall);
        node2.AdjacentWalls.Add(wall);
        wall.Initialize();
        return wall;
    }

    /// <summary>
    /// Imports a plain mesh object into a ProBuilderMesh and gives its MeshFilter a new empty mesh
    /// for ToMesh to rebuild into. Freezing the scale bakes the transform scale into the vertices,
    /// and CenterPivot recenters the object. Then every face is switched to world-space tiled UVs
    /// with no offset and unit scale, so texture density depends on world size, not mesh size.
    /// </summary>
    private void ImportProbuilderProcess(GameObject obj)
    {
        var importer = new MeshImporter(obj.gameObject);
        importer.Import();
        obj.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        var pmesh = obj.GetComponent<ProBuilderMesh>();
        MeshTransform.FreezeScaleTransform(pmesh);

        MeshTransform.CenterPivot(pmesh, null);
        pmesh.ToMesh();
        pmesh.RefreshUV(pmesh.faces);
        // Renumbers vertices and extracts unique indices, updating sharedIndices.
        // Also forces vertex and face attributes to update - UVs, normals, etc.
        pmesh.Refresh(RefreshMask.All);
        foreach (var f in pmesh.faces)
        {
            f.manualUV = false;
            AutoUnwrapSettings auto = f.uv;
            auto.useWorldSpace = true;
            auto.offset = Vector2.zero;
            auto.scale = Vector2.one;
            auto.fill = AutoUnwrapSettings.Fill.Tile;
            f.uv = auto;
        }
        pmesh.RefreshUV(pmesh.faces);
        pmesh.Refresh(RefreshMask.All);
    }

    /// <summary>
    /// Inside nodes are always deletable. An outside node is deletable only when exactly two
    /// outside walls meet there and both have the same rotation, so it lies in the middle of a
    /// straight outer wall. Example: a corner whose walls are rotated 0° and 90° stays undeletable,
    /// as does any node with one or more than two outside walls.
    /// </summary>
    public void CheckNodeIsDeleteable()
    {
        foreach (var node in AllNodes)
        {
            if (node.isOutside)
            {
                var cwalls = node.AdjacentWalls.FindAll(w => w.IsOutside);
                if (cwalls.Count > 2)
                {
                    node.Deleteable = false;
                }
                else
                {
                    Debug.Log(node.gameObject.name);
                    if (cwalls.Count == 2 && cwalls[0].gameObject.transform.rotation == cwalls[1].gameObject.transform.rotation)
                    {
                        node.Deleteable = true;
                    }
                    else
                    {
                        node.Deleteable = false;
                    }
                }
            }
            else
            {
                node.Deleteable = true;
            }
        }
    }
}
