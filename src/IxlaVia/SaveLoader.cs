/*
 * Turns a furnished flat design into a SimpleJSON tree and rebuilds a scene from such a tree, and
 * also captures a thumbnail image string. SaveProject reads several things from the
 * DesignController and writes them under fixed keys: the auto-designed living, bathroom, bedroom
 * and kitchen sets, each room's wall and floor finishes and free furniture, the windows, the doors
 * and the camera rig. LoadDesign is a coroutine that reads those keys back. It instantiates preset
 * prefabs, starts download coroutines whose callbacks place the results, and gathers free
 * furniture into FurnitureSaveSlot groups kept on the instance. Saved rooms are paired with scene
 * rooms by name. Bathroom sets, wall materials, windows and doors are paired by list position, so
 * those scene lists must be in the same order at load as at save. GetThumbnail works on its own:
 * it poses a temporary camera and returns the image string that camera produces.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Collections;
using System.Linq;
using System;
using System.Globalization;
using UnityEngine.UI;
using System.Security.Cryptography;
using UnityEngine.Rendering;

public class SaveLoader
{
    JSONObject savejson = new JSONObject();

    /// <summary>
    /// Project metadata set by the first constructor. Each value starts as an empty string, and the
    /// parameterless constructor leaves it that way.
    /// </summary>
    private string projectName = "";
    public string ProjectName { get { return projectName; } set { projectName = value; } }
    private string address = "";
    public string Address { get { return address; } set { address = value; } }
    private string clientName = "";
    public string ClientName { get { return clientName; } set { clientName = value; } }
    private string contact = "";
    public string Contact { get { return contact; } set { contact = value; } }

    /// <summary>
    /// FurnitureSaveSlot groups built by LoadDesign, one per distinct saved furniture name.
    /// LoadDesign only appends to this list and never clears it, then starts each group's own
    /// loading coroutine.
    /// </summary>
    private List<FurnitureSaveSlot> furnitureSaveSlot = new List<FurnitureSaveSlot>();
    public List<FurnitureSaveSlot> RoomFurnitureSaveSlot { get { return furnitureSaveSlot; } set { furnitureSaveSlot = value; } }

    /// <summary>
    /// Stamp written under the "Version" key as the last entry of every tree SaveProject builds.
    /// </summary>
    private const string _saveVersion = "0.125";
    
    /// <summary>
    /// Fills the four metadata properties. clientName and contact are optional and default to empty
    /// strings.
    /// </summary>
    public SaveLoader(string projectName, string address, string clientName = "", string contact="")
    {
        ProjectName = projectName;
        Address = address;
        ClientName = clientName;
        Contact = contact;
    }

    /// <summary>
    /// Leaves all four metadata values at their empty-string defaults.
    /// </summary>
    public SaveLoader()
    {
      
    }

    /// <summary>
    /// Builds a vector from an object with x, y and z members by parsing each member's string form
    /// with float.Parse. Callers get the object through an as-cast, so an absent key or a
    /// non-object value arrives here as null and yields Vector3.zero. For a Scale entry that means
    /// a zero scale.
    /// </summary>
    Vector3 ReadVector3(JSONObject json)
    {
        if (json == null)
        {
            return Vector3.zero;
        }
        float x = float.Parse(json["x"].ToString());
        float y = float.Parse(json["y"].ToString());
        float z = float.Parse(json["z"].ToString());
        return new Vector3(x, y, z);
    }
    /// <summary>
    /// Applies a saved Position, Rotation and Scale to the object as world position, Euler angles
    /// in degrees and local scale. These are the same three spaces SaveProject reads them from, so
    /// a save-and-load round trip puts the transform back where it was.
    /// </summary>
    void LoadFurnitureValue(JSONObject furnitureJson, GameObject furniture)
    {
        Vector3 pos = ReadVector3(furnitureJson["Position"] as JSONObject);
        Vector3 rot = ReadVector3(furnitureJson["Rotation"] as JSONObject);
        Vector3 sca = ReadVector3(furnitureJson["Scale"] as JSONObject);
        furniture.transform.position = pos;
        furniture.transform.eulerAngles = rot;
        furniture.transform.localScale = sca;
    }

    /// <summary>
    /// Coroutine that rebuilds the design from the selected project's SavedDesignJSON, taken from
    /// the MainController on the same GameObject as designController. It must be driven by
    /// StartCoroutine on a MonoBehaviour. Much of the work runs in further coroutines started on
    /// designController, and this method orders itself against them only through fixed delays, not
    /// by waiting for them to finish.
    /// </summary>
    public IEnumerator LoadDesign(DesignController designController)
    {
        // The blocking panel stays visible for the whole load and is hidden only after the final
        // delay at the end of this method.
        designController.dv.SaveBlockPanel.gameObject.SetActive(true);

        JSONObject savedJson = designController.GetComponent<MainController>().SelectedDesignProject.SavedDesignJSON;

        //LivingRoomAutoDesignedSet

        JSONObject LivingRmDesignJson = savedJson["LivingRoomAutoDesignedSet"] as JSONObject;
        // When the key is absent, the as-cast yields null and the whole living room set is
        // skipped.
        if (LivingRmDesignJson != null)
        {
            // The living room set always goes to the first living room of the design flat (index
            // 0).
            Room livingRm = designController.AutoDesigner.DesignFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom, 0);
            // Each living room piece follows one pattern. The generic prefab is instantiated and
            // its Furniture is bound to the room's floors and walls. It gets a new FurnitureBtn
            // whose Type names the category, and it is marked IsPreset and stored in LivSet. The
            // saved transform is applied last. IsPreset stops SaveProject from also writing the
            // piece into the room's FurnitureData list, since this set already stores it.
            if (LivingRmDesignJson["Sofa"] != null)
            {
                GameObject f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Sofa"));
                f1.GetComponent<Furniture>().ByRoom = livingRm;
                f1.GetComponent<Furniture>().Floors = livingRm.GetFloorList();
                f1.GetComponent<Furniture>().Walls = livingRm.GetWallList();
                f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Sofa";
                f1.GetComponent<Furniture>().PromptSet = "Sofa";
                f1.GetComponent<Furniture>().IsPreset = true;
                designController.AutoDesigner.LivSet.Sofa = f1;
                LoadFurnitureValue(LivingRmDesignJson["Sofa"] as JSONObject, f1);
            }
            // SaveProject writes LivSet.TVStand under the key "TVCabinet", and this block reads
            // that key back into LivSet.TVStand.
            if (LivingRmDesignJson["TVCabinet"] != null)
            {
                GameObject f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_TVCabinet"));
                f1.GetComponent<Furniture>().ByRoom = livingRm;
                f1.GetComponent<Furniture>().Floors = livingRm.GetFloorList();
                f1.GetComponent<Furniture>().Walls = livingRm.GetWallList();
                f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "TV Stand";
                f1.GetComponent<Furniture>().PromptSet = "TV Cabinet";
                f1.GetComponent<Furniture>().IsPreset = true;
                designController.AutoDesigner.LivSet.TVStand = f1;
                LoadFurnitureValue(LivingRmDesignJson["TVCabinet"] as JSONObject, f1);
            }
            if (LivingRmDesignJson["TeaTable"] != null)
            {
                GameObject f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_TeaTable"));
                f1.GetComponent<Furniture>().ByRoom = livingRm;
                f1.GetComponent<Furniture>().Floors = livingRm.GetFloorList();
                f1.GetComponent<Furniture>().Walls = livingRm.GetWallList();
                f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Coffee Table";
                f1.GetComponent<Furniture>().PromptSet = "Coffee Table";
                f1.GetComponent<Furniture>().IsPreset = true;
                designController.AutoDesigner.LivSet.TeaTable = f1;
                LoadFurnitureValue(LivingRmDesignJson["TeaTable"] as JSONObject, f1);
            }
            // Kept outside the table block so the chair loop below can reuse the children of the
            // instantiated dining table prefab.
            GameObject diningparent = null;
            if (LivingRmDesignJson["DiningTable"] != null)
            {
                // Built like the other pieces, but the instance is also held in diningparent for
                // the chairs.
                diningparent = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_DinningTable"));
                diningparent.GetComponent<Furniture>().ByRoom = livingRm;
                diningparent.GetComponent<Furniture>().Floors = livingRm.GetFloorList();
                diningparent.GetComponent<Furniture>().Walls = livingRm.GetWallList();
                diningparent.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                diningparent.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                diningparent.GetComponent<Furniture>().PromptSet = "Dining Table";
                diningparent.GetComponent<Furniture>().IsPreset = true;
                designController.AutoDesigner.LivSet.DiningTable = diningparent;
                LoadFurnitureValue(LivingRmDesignJson["DiningTable"] as JSONObject, diningparent);
            }
            // Chairs are saved as DiningChair1, DiningChair2 and so on, counting from 1. The loop
            // reads the keys in that order and stops at the first one whose lookup compares equal
            // to null. With three saved chairs, keys 1 to 3 are read and the check on DiningChair4
            // ends the loop.
            int dnCount = 1;
            while (LivingRmDesignJson["DiningChair" + dnCount] != null)
            {
                GameObject f1;
                // With a table present, the chair is the table's current first child. Moving it to
                // the last sibling slot makes the next pass pick a different child. For children
                // A, B, C, D: A is taken and the order becomes B, C, D, A; then B is taken, giving
                // C, D, A, B; and so on.
                if (diningparent != null)
                {
                    f1 = diningparent.transform.GetChild(0).gameObject;
                }
                else
                {
                    // Without a table, each chair is a standalone instance of the generic chair
                    // prefab.
                    f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_DinningChair"));
                }
                f1.GetComponent<Furniture>().ByRoom = livingRm;
                if (diningparent != null)
                {
                    // childCount - 1 is the last sibling index, so the chair just taken moves
                    // behind its siblings.
                    f1.transform.SetSiblingIndex(diningparent.transform.childCount - 1);
                }
                f1.GetComponent<Furniture>().Floors = livingRm.GetFloorList();
                f1.GetComponent<Furniture>().Walls = livingRm.GetWallList();
                f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                f1.GetComponent<Furniture>().PromptSet = "Dining Chair";
                f1.GetComponent<Furniture>().GetComponent<Furniture>().IsPreset = true;
                // Chairs are appended in key order, so LivSet.DiningChair keeps that order, and
                // SaveProject numbers them in that order again.
                designController.AutoDesigner.LivSet.DiningChair.Add(f1);
                LoadFurnitureValue(LivingRmDesignJson["DiningChair" + dnCount] as JSONObject, f1);
                dnCount++;
            }
        }

        //BathroomAutoDesignedSet
        JSONArray bathRmDesignJsonArr = savedJson["BathroomAutoDesignedSet"] as JSONArray;
        // One object per bathroom set, in the order SaveProject walked fd.bathRmSets.
        if (bathRmDesignJsonArr != null)
        {
            for (int I = 0; I < bathRmDesignJsonArr.Count; I++)
            {
                JSONObject singlebathjson = bathRmDesignJsonArr[I] as JSONObject;
                Room rm = designController.AutoDesigner.DesignFlat.GetRoomByType(Room.RoomTypeEnum.Bathroom, I);
                if (rm != null)
                {
                    var bds = new BathroomDesignedSet();
                    if (singlebathjson["Toilet"] != null)
                    {
                        var f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Toilet"));
                        bds.Toilet = f1;
                        f1.GetComponent<Furniture>().ByRoom = rm;
                        f1.GetComponent<Furniture>().Floors = rm.GetFloorList();
                        f1.GetComponent<Furniture>().Walls = rm.GetWallList();
                        f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                        f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Toilet";
                        f1.GetComponent<Furniture>().PromptSet = "Toilet";
                        f1.GetComponent<Furniture>().IsPreset = true;
                        LoadFurnitureValue(singlebathjson["Toilet"] as JSONObject, f1);
                    }
                    if (singlebathjson["Tub"] != null)
                    {
                        // The Tub slot uses the stand bath area prefab with the "Shower cubicle"
                        // prompt set, while its button type stays "Tub".
                        var f1 = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Stand Bath Area"));
                        bds.Tub = f1;
                        f1.GetComponent<Furniture>().ByRoom = rm;
                        f1.GetComponent<Furniture>().Floors = rm.GetFloorList();
                        f1.GetComponent<Furniture>().Walls = rm.GetWallList();
                        f1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                        f1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Tub";
                        f1.GetComponent<Furniture>().PromptSet = "Shower cubicle";
                        f1.GetComponent<Furniture>().IsPreset = true;
                        LoadFurnitureValue(singlebathjson["Tub"] as JSONObject, f1);
                    }
                    // Unlike the other fixtures, the basin is not a local prefab. A FurnitureBtn
                    // is pointed at the FurnitureData entry with a fixed FileID, and the room
                    // creates the object only when the download coroutine runs the callback. If no
                    // entry has that FileID, Find returns null and the button carries no data.
                    if (singlebathjson["Basin"] != null)
                    {
                        var basinBtn = new FurnitureBtn();
                        basinBtn.Type = "Basin";
                        GameObject basin = null;
                        basinBtn.BtnFurntirueData = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_2d289dcd-31c2-4359-82cf-0f1c0cdc8ca1");
                        // Runs after the download. It creates the basin through AddNewFurniture,
                        // marks it as a preset, stores it in bds and then applies the saved
                        // transform. Because this happens later, bds is already in bathRmSets when
                        // its Basin gets filled in.
                        Action action = () =>
                        {
                            basin = rm.AddNewFurniture(basinBtn, null, null, "", null, "");
                            basin.GetComponent<Furniture>().PromptSet = "Basin";
                            basin.GetComponent<Furniture>().IsPreset = true;
                            bds.Basin = basin;

                            LoadFurnitureValue(singlebathjson["Basin"] as JSONObject, basin);
                        };
                        designController.StartCoroutine(basinBtn.DownloadFurntiure(action, true));
                    }
                    // Added whether or not any fixture key was present, so every matched bathroom
                    // contributes one set, empty or not.
                    designController.AutoDesigner.bathRmSets.Add(bds);
                }
            }
        }

        //KitchenAutoDesignedSet

        JSONObject KitchenDesignJson = savedJson["KitchenAutoDesignedSet"] as JSONObject;
        if (KitchenDesignJson != null)
        {
            // There is a single kitchen set. It goes to the first kitchen and holds only the
            // cabinet.
            Room kitchenrm = designController.AutoDesigner.DesignFlat.GetRoomByType(Room.RoomTypeEnum.Kitchen, 0);
            if (KitchenDesignJson["Cabinet"] != null)
            {
                GameObject Cabinet = GameObject.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Kitchen_Cabinet_2"));
                Cabinet.GetComponent<Furniture>().ByRoom = kitchenrm;
                Cabinet.GetComponent<Furniture>().Floors = kitchenrm.GetFloorList();
                Cabinet.GetComponent<Furniture>().Walls = kitchenrm.GetWallList();
                Cabinet.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                Cabinet.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Sideboard";
                Cabinet.GetComponent<Furniture>().PromptSet = "Sideboard";
                Cabinet.GetComponent<Furniture>().IsPreset = true;
                designController.AutoDesigner.kitchenSet.Cabinet = Cabinet;

                LoadFurnitureValue(KitchenDesignJson["Cabinet"] as JSONObject, Cabinet);
            }
        }

        // Each room of the current flat is restored from the saved room whose Name equals its
        // RoomName. The saved Rooms array is flattened into key-value pairs and searched in order,
        // so when names repeat, the first saved room with that name is used.
        foreach (Room room in designController.CurrentFlat.RoomList)
        {
            var rm = savedJson["Rooms"].Linq.ToList().Find(x => x.Value["Name"] == room.RoomName);
            JSONObject roomjson = (JSONObject)rm.Value;
            // In the Office version, fixtures, wall finishes and floor finishes are not restored.
            // Only the free furniture list further down is read.
            if(VersionSelect.Instance.Version != VersionSelect.VersionEnum.Office)
            {
                // Each fixture entry names a FurnitureData FileID plus a Position and Rotation.
                // The room is flagged isLayoutSet straight away, while the model is applied and
                // posed only when the download callback runs.
                if (room.RoomType == Room.RoomTypeEnum.Bathroom)
                {
                    Bathroom bathroom = room as Bathroom;
                    if (roomjson["Toilet"] != null)
                    {
                        JSONObject Toilet = (JSONObject)roomjson["Toilet"];
                        string toiletid = (string)Toilet["Name"];

                        bathroom.isLayoutSet = true;
                        FurnitureData toiletdata = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == toiletid);
                        // The callback first lets the bathroom build the fixture with
                        // ApplyFeatureFurniture and then positions bathroom.Toilet, so the
                        // transform lands on the object that call produced.
                        Action downloadToilet = () =>
                        {
                            bathroom.ApplyFeatureFurniture(toiletdata, FurnitureTypeEnum.Toilet);
                            Vector3 pos = new Vector3((float)Toilet["Position"]["x"], (float)Toilet["Position"]["y"], (float)Toilet["Position"]["z"]);
                            Vector3 rot = new Vector3((float)Toilet["Rotation"]["x"], (float)Toilet["Rotation"]["y"], (float)Toilet["Rotation"]["z"]);
                            bathroom.Toilet.transform.position = pos;
                            bathroom.Toilet.transform.eulerAngles = rot;
                        };
                        designController.StartCoroutine(designController.DownloadFurntiureByLoadDesign(toiletdata, downloadToilet));
                    }
                    if (roomjson["Basin"] != null)
                    {
                        JSONObject Basin = (JSONObject)roomjson["Basin"];
                        string basinid = (string)Basin["Name"];

                        bathroom.isLayoutSet = true;
                        FurnitureData basindata = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == basinid);
                        Action downloadBasin = () =>
                        {
                            bathroom.ApplyFeatureFurniture(basindata, FurnitureTypeEnum.Basin);
                            Vector3 pos = new Vector3((float)Basin["Position"]["x"], (float)Basin["Position"]["y"], (float)Basin["Position"]["z"]);
                            Vector3 rot = new Vector3((float)Basin["Rotation"]["x"], (float)Basin["Rotation"]["y"], (float)Basin["Rotation"]["z"]);
                            bathroom.Basin.transform.position = pos;
                            bathroom.Basin.transform.eulerAngles = rot;
                        };
                        designController.StartCoroutine(designController.DownloadFurntiureByLoadDesign(basindata, downloadBasin));
                    }
                    if (roomjson["Tub"] != null)
                    {
                        JSONObject Tub = (JSONObject)roomjson["Tub"];
                        string tubid = (string)Tub["Name"];

                        bathroom.isLayoutSet = true;
                        FurnitureData tubdata = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == tubid);
                        Action downloadTub = () =>
                        {
                            bathroom.ApplyFeatureFurniture(tubdata, FurnitureTypeEnum.Tub);
                            Vector3 pos = new Vector3((float)Tub["Position"]["x"], (float)Tub["Position"]["y"], (float)Tub["Position"]["z"]);
                            Vector3 rot = new Vector3((float)Tub["Rotation"]["x"], (float)Tub["Rotation"]["y"], (float)Tub["Rotation"]["z"]);
                            bathroom.Tub.transform.position = pos;
                            bathroom.Tub.transform.eulerAngles = rot;
                        };
                        designController.StartCoroutine(designController.DownloadFurntiureByLoadDesign(tubdata, downloadTub));
                    }
                }

                // Pauses one frame after this room's fixtures are queued, before its surfaces are
                // handled.
                yield return null;

                // Per-wall finishes are read only when the room has no FeatureWallSet entry.
                if (roomjson["FeatureWallSet"] == null)
                {
                    JSONArray walldatajson = roomjson["WallData"] as JSONArray;
                    if (walldatajson != null)
                    {
                        // WallData entries follow the order of room.WallList, because SaveProject
                        // wrote them by iterating that list. Entry i therefore paints WallList[i].
                        for (int i = 0; i < walldatajson.Count; i++)
                        {
                            JSONObject singlewalldata = walldatajson[i] as JSONObject;
                            if (singlewalldata["MaterialUsing"] != null)
                            {
                                room.isWallSet = true;

                                string matid = (string)singlewalldata["MaterialUsing"];
                                // The material is looked up by FileID in MainController's material
                                // list, and Find gives null when no entry has that id. The list
                                // passed to PaintMaterial holds only WallList[i], so only this
                                // wall is painted.
                                MaterialData mat = designController.GetComponent<MainController>().GetMaterialsData().Find(x => x.FileID == matid);
                                List<Wall> walllist = new List<Wall>();
                                walllist.Add(room.WallList[i]);
                                designController.StartCoroutine(room.WallList[i].PaintMaterial(mat, walllist));
                            }

                            //Floor on Wall
                            if (singlewalldata["FloorDataUsing"] != null)
                            {
                                room.isWallSet = true;

                                // The tiles for the wall come from FloorData matched on id, which
                                // is what SaveProject writes as FloorDataUsing.
                                string floorid = (string)singlewalldata["FloorDataUsing"];
                                string placemethod = (string)singlewalldata["FloorPattern"];
                                FloorData floordata = designController.GetComponent<MainController>().GetFloorDataList().Find(x => x.id == floorid);
                                // The saved pattern is the enum member's ToString() name, and each
                                // branch maps one name back. An absent or unrecognised name leaves
                                // PlaceMethod.Null. For example, "staggeredSlope" gives
                                // PlaceMethod.staggeredSlope, while "StaggeredSlope" matches
                                // nothing because string equality is case-sensitive.
                                PlaceMethod pm = PlaceMethod.Null;
                                if (placemethod == "Format") { pm = PlaceMethod.Format; }
                                else if (placemethod == "Random") { pm = PlaceMethod.Random; }
                                else if (placemethod == "parallelVertical") { pm = PlaceMethod.parallelVertical; }
                                else if (placemethod == "randomVertical") { pm = PlaceMethod.randomVertical; }
                                else if (placemethod == "staggeredVertical") { pm = PlaceMethod.staggeredVertical; }
                                else if (placemethod == "parallelHorizontal") { pm = PlaceMethod.parallelHorizontal; }
                                else if (placemethod == "randomHorizontal") { pm = PlaceMethod.randomHorizontal; }
                                else if (placemethod == "staggeredHorizontal") { pm = PlaceMethod.staggeredHorizontal; }
                                else if (placemethod == "parallelSlope") { pm = PlaceMethod.parallelSlope; }
                                else if (placemethod == "randomSlope") { pm = PlaceMethod.randomSlope; }
                                else if (placemethod == "staggeredSlope") { pm = PlaceMethod.staggeredSlope; }
                                // Unlike the material case, the target wall is found by the object
                                // name stored in the save. Nothing is generated when no wall in
                                // the room has that name. The room's whole WallList is passed
                                // along with the chosen wall.
                                string wallname = (string)singlewalldata["name"];
                                Wall wall = room.WallList.Find(w => w.ByObject.name == wallname);
                                if (wall != null)
                                {
                                    designController.StartCoroutine(wall.GourpToGenWallPaper(floordata, pm, room.WallList));
                                }
                            }
                        }
                    }
                }


                // FloorDataUsing is checked first, so when a save holds both a tiled floor and a
                // floor material, only the tiles are applied.
                if (roomjson["FloorDataUsing"] != null)
                {
                    room.isFloorSet = true;

                    string floorid = (string)roomjson["FloorDataUsing"];
                    string placemethod = (string)roomjson["FloorPattern"];
                    // FloorData is matched on id here as well. The pattern mapping below works the
                    // same way as the one for walls.
                    FloorData FloorDataUsing = designController.GetComponent<MainController>().GetFloorDataList().Find(x => x.id == floorid);
                    PlaceMethod pm = PlaceMethod.Null;
                    if (placemethod == "Format") { pm = PlaceMethod.Format; }
                    else if (placemethod == "Random") { pm = PlaceMethod.Random; }
                    else if (placemethod == "parallelVertical") { pm = PlaceMethod.parallelVertical; }
                    else if (placemethod == "randomVertical") { pm = PlaceMethod.randomVertical; }
                    else if (placemethod == "staggeredVertical") { pm = PlaceMethod.staggeredVertical; }
                    else if (placemethod == "parallelHorizontal") { pm = PlaceMethod.parallelHorizontal; }
                    else if (placemethod == "randomHorizontal") { pm = PlaceMethod.randomHorizontal; }
                    else if (placemethod == "staggeredHorizontal") { pm = PlaceMethod.staggeredHorizontal; }
                    else if (placemethod == "parallelSlope") { pm = PlaceMethod.parallelSlope; }
                    else if (placemethod == "randomSlope") { pm = PlaceMethod.randomSlope; }
                    else if (placemethod == "staggeredSlope") { pm = PlaceMethod.staggeredSlope; }
                    // Tiles are generated only on the room's first floor object.
                    designController.StartCoroutine(room.FloorList[0].GenFloor(FloorDataUsing, pm, null));
                }
                else if (roomjson["MaterialUsing"] != null)
                {
                    room.isFloorSet = true;

                    string matid = (string)roomjson["MaterialUsing"];
                    // The material is looked up by FileID and painted starting from FloorList[0],
                    // with the room's full floor list passed in.
                    MaterialData mat = designController.GetComponent<MainController>().GetMaterialsData().Find(x => x.FileID == matid);
                    designController.StartCoroutine(room.FloorList[0].PaintMaterial(mat, room.FloorList));
                }

                // A second one-frame pause ends this room's surface work before its furniture
                // entries are grouped.
                yield return null;

            }

            // Free furniture is not placed here. Entries are grouped into FurnitureSaveSlot
            // objects by name and placed later, when each slot's LoadFurniture runs. This part
            // runs for every version, Office included.
            foreach (JSONObject fur in roomjson["FurnitureData"].AsArray)
            {
                // A slot is found by comparing its FileID with the saved name, so every saved
                // piece with the same name, across all rooms, ends up in one slot. Two pieces
                // named X in one room and one in another give a single X slot with three entries,
                // each recording its own room.
                var furgroup = RoomFurnitureSaveSlot.Find(x => x.FileID == fur["name"]);
                // Coordinates are stored as numbers, read back as strings and parsed with the
                // invariant culture, so '.' is the decimal separator whatever the device locale.
                // The Euler angles are turned into a Quaternion here.
                Vector3 pos = new Vector3(float.Parse((string)fur["posx"], CultureInfo.InvariantCulture), float.Parse((string)fur["posy"], CultureInfo.InvariantCulture), float.Parse((string)fur["posz"], CultureInfo.InvariantCulture));
                Quaternion rot = Quaternion.Euler(float.Parse((string)fur["rox"], CultureInfo.InvariantCulture), float.Parse((string)fur["roy"], CultureInfo.InvariantCulture), float.Parse((string)fur["roz"], CultureInfo.InvariantCulture));
                if (furgroup == null)
                {
                    var frs = new FurnitureSaveSlot((string)fur["name"]);
                    frs.AddFurniture(room, pos, rot);
                    RoomFurnitureSaveSlot.Add(frs);
                }
                else
                {
                    furgroup.AddFurniture(room, pos, rot);
                }
            }
        }


        //windows
        int winCount = 0;
        // Windows are paired with saved entries by position. If the save lists more entries than
        // the model has windows, the extra entries are dropped by the break below, and model
        // windows without an entry keep their current state.
        var winList = designController.GetDesignModle().WindowList;
        
        foreach (JSONObject win in savedJson["Windows"].AsArray)
        {
            Debug.Log(win["CurrentWindowType"]);
            if (winCount >= winList.Count) { break; }
            Window wid = winList[winCount]; winCount += 1;
            // The window type is applied at once, before any curtain download starts.
            wid.UpdateWindowType((string)win["CurrentWindowType"]);
            if (win["Curtain"] != null)
            {
                // The curtain is looked up by a FurnitureData FileID equal to the child name
                // SaveProject wrote. Find gives null when nothing matches, and the button is still
                // created and downloaded with that value.
                var curtaindata = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == (string)win["Curtain"]);
                FurnitureBtn btn = new FurnitureBtn();
                btn.BtnFurntirueData = curtaindata;
                // Runs after the download. It attaches the curtain and poses it from saved strings
                // parsed with the invariant culture. Rotation is assigned after forward, so the
                // saved Euler angles decide the final orientation.
                Action action = () =>
                {
                    var window = wid.AddCurtain(btn);
                    window.transform.position = new Vector3(float.Parse((string)win["posx"], CultureInfo.InvariantCulture), float.Parse((string)win["posy"], CultureInfo.InvariantCulture), float.Parse((string)win["posz"], CultureInfo.InvariantCulture));
                    window.transform.forward = new Vector3(float.Parse((string)win["forwardx"], CultureInfo.InvariantCulture), float.Parse((string)win["forwardy"], CultureInfo.InvariantCulture), float.Parse((string)win["forwardz"], CultureInfo.InvariantCulture));
                    window.transform.localScale = new Vector3(float.Parse((string)win["scalex"], CultureInfo.InvariantCulture), float.Parse((string)win["scaley"], CultureInfo.InvariantCulture), float.Parse((string)win["scalez"], CultureInfo.InvariantCulture));
                    window.transform.rotation = Quaternion.Euler(float.Parse((string)win["rox"], CultureInfo.InvariantCulture), float.Parse((string)win["roy"], CultureInfo.InvariantCulture), float.Parse((string)win["roz"], CultureInfo.InvariantCulture));
                };
                designController.StartCoroutine(btn.DownloadFurntiure(action, false));
            }
        }

        // Doors use the same positional pairing as windows. Each matched door gets its saved type
        // and is shown as not selected.
        int doorCount = 0;
        var doorList = designController.GetDesignModle().DoorList;
        foreach (JSONObject door in savedJson["Doors"].AsArray)
        {
            if (doorCount >= doorList.Count) { break; }
            Door wid = doorList[doorCount]; doorCount += 1;
            wid.UpdateWindowType((string)door["CurrentDoorType"]);
            wid.ShowSelected(false);
        }
        // Each grouped slot starts its own loading coroutine on designController. The coroutines
        // run side by side, and this method does not wait for them.
        foreach (FurnitureSaveSlot furgroup in RoomFurnitureSaveSlot)
        {
            designController.StartCoroutine(furgroup.LoadFurniture(designController));
        }

        // A fixed five-second pause gives the started coroutines time to run before the camera and
        // step change. Nothing checks for completion, so slow downloads can still be in progress
        // after it.
        yield return new WaitForSeconds(5);
        //Camera
        JSONObject camJson = savedJson["Camera"] as JSONObject;
        if (camJson != null)
        {
            // The view is switched to 3d and given three seconds before the saved pose is applied.
            designController.ChangeCamView("3d");
            yield return new WaitForSeconds(3);
            // Rotation holds both the rig's Euler angles (x, y, z) and the inner camera's (xin,
            // yin, zin), matching what SaveProject writes.
            float posX = (float)camJson["Position"]["x"];
            float posY = (float)camJson["Position"]["y"];
            float posZ = (float)camJson["Position"]["z"];

            float roX = (float)camJson["Rotation"]["x"];
            float roY = (float)camJson["Rotation"]["y"];
            float roZ = (float)camJson["Rotation"]["z"];

            float cam_roX = (float)camJson["Rotation"]["xin"];
            float cam_roY = (float)camJson["Rotation"]["yin"];
            float cam_roZ = (float)camJson["Rotation"]["zin"];

            Vector3 camPos = new Vector3(posX, posY, posZ);
            Vector3 camRo = new Vector3(roX, roY, roZ);

            Vector3 cam_camRo = new Vector3(cam_roX, cam_roY, cam_roZ);
            designController.CameraArray.transform.position = camPos;
            designController.CameraArray.transform.eulerAngles = camRo;
            // GetComponentInChildren finds the first Camera in the rig's hierarchy. Its world
            // Euler angles are set after the rig is rotated, so turning the rig does not disturb
            // the value just given.
            designController.CameraArray.GetComponentInChildren<Camera>().transform.eulerAngles = cam_camRo;
        }

        //toStep
        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Residential)
        {
            // The Residential and Office versions move to different steps after loading. Any other
            // version stays on its current step.
            designController.ToStep(1, -1, false);
        }
        else if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
        {
            designController.ToStep(5, -1, false);
        }
        

        // A final three-second pause before the blocking panel is hidden.
        yield return new WaitForSeconds(3);
        designController.dv.SaveBlockPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the save tree from the live scene. It finds the object named ControllerContainer and
    /// reads HomeController, DesignController and its FurniturePlaceDesigner from it; if that
    /// lookup throws, it logs an error and returns null. Every transform is written as world
    /// position, Euler angles and local scale, which LoadFurnitureValue sets back in the same
    /// spaces.
    /// </summary>
    public JSONObject SaveProject()
    {
        JSONObject savejson = new JSONObject();
        GameObject ControllerContainer;
        try
        {
            ControllerContainer = GameObject.Find("ControllerContainer");
        }
        catch (Exception)
        {
            Debug.LogError("Cant find the controller container");
            return null;
        }

        // DesignScene records the FileID of the flat selected in HomeController.
        savejson.Add("DesignScene", ControllerContainer.GetComponent<HomeController>().SelectedFlatData.FileID);

        //LivingRoomAutoDesignedSet
        FurniturePlaceDesigner fd = ControllerContainer.GetComponent<DesignController>().AutoDesigner;

        LivingRoomDesignedSet LivSet = fd.LivSet;
        JSONObject LivingRmDesignJson = new JSONObject();
        // Each living room piece is saved only when present, as Position, Rotation and Scale
        // objects of doubles. Rotation comes from eulerAngles, which Unity reports in the 0 to 360
        // range, so a piece turned -90 degrees about y is stored as y = 270 and reloads to the
        // same orientation.
        if (LivSet.Sofa != null)
        {
            JSONObject Sofa = new JSONObject();
            JSONObject SofaPos = new JSONObject();
            SofaPos.Add("x", (double)LivSet.Sofa.transform.position.x);
            SofaPos.Add("y", (double)LivSet.Sofa.transform.position.y);
            SofaPos.Add("z", (double)LivSet.Sofa.transform.position.z);
            Sofa.Add("Position", SofaPos);
            JSONObject SofaRot = new JSONObject();
            SofaRot.Add("x", (double)LivSet.Sofa.transform.eulerAngles.x);
            SofaRot.Add("y", (double)LivSet.Sofa.transform.eulerAngles.y);
            SofaRot.Add("z", (double)LivSet.Sofa.transform.eulerAngles.z);
            Sofa.Add("Rotation", SofaRot);
            JSONObject SofaScale = new JSONObject();
            SofaScale.Add("x", (double)LivSet.Sofa.transform.localScale.x);
            SofaScale.Add("y", (double)LivSet.Sofa.transform.localScale.y);
            SofaScale.Add("z", (double)LivSet.Sofa.transform.localScale.z);
            Sofa.Add("Scale", SofaScale);
            LivingRmDesignJson.Add("Sofa", Sofa);
        }
        // The painting is written under the key "Paint".
        if (LivSet.Painting != null)
        {
            JSONObject Painting = new JSONObject();
            JSONObject PaintingPos = new JSONObject();
            PaintingPos.Add("x", (double)LivSet.Painting.transform.position.x);
            PaintingPos.Add("y", (double)LivSet.Painting.transform.position.y);
            PaintingPos.Add("z", (double)LivSet.Painting.transform.position.z);
            Painting.Add("Position", PaintingPos);
            JSONObject PaintingRot = new JSONObject();
            PaintingRot.Add("x", (double)LivSet.Painting.transform.eulerAngles.x);
            PaintingRot.Add("y", (double)LivSet.Painting.transform.eulerAngles.y);
            PaintingRot.Add("z", (double)LivSet.Painting.transform.eulerAngles.z);
            Painting.Add("Rotation", PaintingRot);
            JSONObject PaintingScale = new JSONObject();
            PaintingScale.Add("x", (double)LivSet.Painting.transform.localScale.x);
            PaintingScale.Add("y", (double)LivSet.Painting.transform.localScale.y);
            PaintingScale.Add("z", (double)LivSet.Painting.transform.localScale.z);
            Painting.Add("Scale", PaintingScale);
            LivingRmDesignJson.Add("Paint", Painting);
        }
        if (LivSet.TeaTable != null)
        {
            JSONObject TeaTable = new JSONObject();
            JSONObject TeaTablePos = new JSONObject();
            TeaTablePos.Add("x", (double)LivSet.TeaTable.transform.position.x);
            TeaTablePos.Add("y", (double)LivSet.TeaTable.transform.position.y);
            TeaTablePos.Add("z", (double)LivSet.TeaTable.transform.position.z);
            TeaTable.Add("Position", TeaTablePos);
            JSONObject TeaTableRot = new JSONObject();
            TeaTableRot.Add("x", (double)LivSet.TeaTable.transform.eulerAngles.x);
            TeaTableRot.Add("y", (double)LivSet.TeaTable.transform.eulerAngles.y);
            TeaTableRot.Add("z", (double)LivSet.TeaTable.transform.eulerAngles.z);
            TeaTable.Add("Rotation", TeaTableRot);
            JSONObject TeaTableScale = new JSONObject();
            TeaTableScale.Add("x", (double)LivSet.TeaTable.transform.localScale.x);
            TeaTableScale.Add("y", (double)LivSet.TeaTable.transform.localScale.y);
            TeaTableScale.Add("z", (double)LivSet.TeaTable.transform.localScale.z);
            TeaTable.Add("Scale", TeaTableScale);
            LivingRmDesignJson.Add("TeaTable", TeaTable);
        }
        if (LivSet.TV != null)
        {
            JSONObject TV = new JSONObject();
            JSONObject TVTablePos = new JSONObject();
            TVTablePos.Add("x", (double)LivSet.TV.transform.position.x);
            TVTablePos.Add("y", (double)LivSet.TV.transform.position.y);
            TVTablePos.Add("z", (double)LivSet.TV.transform.position.z);
            TV.Add("Position", TVTablePos);
            JSONObject TVTableRot = new JSONObject();
            TVTableRot.Add("x", (double)LivSet.TV.transform.eulerAngles.x);
            TVTableRot.Add("y", (double)LivSet.TV.transform.eulerAngles.y);
            TVTableRot.Add("z", (double)LivSet.TV.transform.eulerAngles.z);
            TV.Add("Rotation", TVTableRot);
            JSONObject TVTableScale = new JSONObject();
            TVTableScale.Add("x", (double)LivSet.TV.transform.localScale.x);
            TVTableScale.Add("y", (double)LivSet.TV.transform.localScale.y);
            TVTableScale.Add("z", (double)LivSet.TV.transform.localScale.z);
            TV.Add("Scale", TVTableScale);
            LivingRmDesignJson.Add("TV", TV);
        }
        if (LivSet.DinningCeilingLight != null)
        {
            JSONObject DinningCeilingLight = new JSONObject();
            JSONObject DinningCeilingLightPos = new JSONObject();
            DinningCeilingLightPos.Add("x", (double)LivSet.DinningCeilingLight.transform.position.x);
            DinningCeilingLightPos.Add("y", (double)LivSet.DinningCeilingLight.transform.position.y);
            DinningCeilingLightPos.Add("z", (double)LivSet.DinningCeilingLight.transform.position.z);
            DinningCeilingLight.Add("Position", DinningCeilingLightPos);
            JSONObject DinningCeilingLightRot = new JSONObject();
            DinningCeilingLightRot.Add("x", (double)LivSet.DinningCeilingLight.transform.eulerAngles.x);
            DinningCeilingLightRot.Add("y", (double)LivSet.DinningCeilingLight.transform.eulerAngles.y);
            DinningCeilingLightRot.Add("z", (double)LivSet.DinningCeilingLight.transform.eulerAngles.z);
            DinningCeilingLight.Add("Rotation", DinningCeilingLightRot);
            JSONObject DinningCeilingLightScale = new JSONObject();
            DinningCeilingLightScale.Add("x", (double)LivSet.DinningCeilingLight.transform.localScale.x);
            DinningCeilingLightScale.Add("y", (double)LivSet.DinningCeilingLight.transform.localScale.y);
            DinningCeilingLightScale.Add("z", (double)LivSet.DinningCeilingLight.transform.localScale.z);
            DinningCeilingLight.Add("Scale", DinningCeilingLightScale);
            LivingRmDesignJson.Add("DinningCeilingLight", DinningCeilingLight);
        }
        // LivSet.TVStand is written under "TVCabinet", the key LoadDesign reads back into
        // LivSet.TVStand.
        if (LivSet.TVStand != null)
        {
            JSONObject TVC = new JSONObject();
            JSONObject TVCPos = new JSONObject();
            TVCPos.Add("x", (double)LivSet.TVStand.transform.position.x);
            TVCPos.Add("y", (double)LivSet.TVStand.transform.position.y);
            TVCPos.Add("z", (double)LivSet.TVStand.transform.position.z);
            TVC.Add("Position", TVCPos);
            JSONObject TVCRot = new JSONObject();
            TVCRot.Add("x", (double)LivSet.TVStand.transform.eulerAngles.x);
            TVCRot.Add("y", (double)LivSet.TVStand.transform.eulerAngles.y);
            TVCRot.Add("z", (double)LivSet.TVStand.transform.eulerAngles.z);
            TVC.Add("Rotation", TVCRot);
            JSONObject TVCScale = new JSONObject();
            TVCScale.Add("x", (double)LivSet.TVStand.transform.localScale.x);
            TVCScale.Add("y", (double)LivSet.TVStand.transform.localScale.y);
            TVCScale.Add("z", (double)LivSet.TVStand.transform.localScale.z);
            TVC.Add("Scale", TVCScale);
            LivingRmDesignJson.Add("TVCabinet", TVC);
        }
        if (LivSet.DiningTable != null)
        {
            JSONObject DiningTable = new JSONObject();
            JSONObject DiningTablePos = new JSONObject();
            DiningTablePos.Add("x", (double)LivSet.DiningTable.transform.position.x);
            DiningTablePos.Add("y", (double)LivSet.DiningTable.transform.position.y);
            DiningTablePos.Add("z", (double)LivSet.DiningTable.transform.position.z);
            DiningTable.Add("Position", DiningTablePos);
            JSONObject DiningTableRot = new JSONObject();
            DiningTableRot.Add("x", (double)LivSet.DiningTable.transform.eulerAngles.x);
            DiningTableRot.Add("y", (double)LivSet.DiningTable.transform.eulerAngles.y);
            DiningTableRot.Add("z", (double)LivSet.DiningTable.transform.eulerAngles.z);
            DiningTable.Add("Rotation", DiningTableRot);
            JSONObject DiningTableScale = new JSONObject();
            DiningTableScale.Add("x", (double)LivSet.DiningTable.transform.localScale.x);
            DiningTableScale.Add("y", (double)LivSet.DiningTable.transform.localScale.y);
            DiningTableScale.Add("z", (double)LivSet.DiningTable.transform.localScale.z);
            DiningTable.Add("Scale", DiningTableScale);
            LivingRmDesignJson.Add("DiningTable", DiningTable);
        }
        // Chairs are numbered from 1 in list order through the post-increment, giving
        // DiningChair1, DiningChair2 and so on. LoadDesign reads them back in that order until a
        // number is missing.
        int dnCount = 1;
        foreach (GameObject diningchair in LivSet.DiningChair)
        {
            JSONObject DiningChair = new JSONObject();
            JSONObject DiningChairPos = new JSONObject();
            DiningChairPos.Add("x", (double)diningchair.transform.position.x);
            DiningChairPos.Add("y", (double)diningchair.transform.position.y);
            DiningChairPos.Add("z", (double)diningchair.transform.position.z);
            DiningChair.Add("Position", DiningChairPos);
            JSONObject DiningChairRot = new JSONObject();
            DiningChairRot.Add("x", (double)diningchair.transform.eulerAngles.x);
            DiningChairRot.Add("y", (double)diningchair.transform.eulerAngles.y);
            DiningChairRot.Add("z", (double)diningchair.transform.eulerAngles.z);
            DiningChair.Add("Rotation", DiningChairRot);
            JSONObject DiningChairScale = new JSONObject();
            DiningChairScale.Add("x", (double)diningchair.transform.localScale.x);
            DiningChairScale.Add("y", (double)diningchair.transform.localScale.y);
            DiningChairScale.Add("z", (double)diningchair.transform.localScale.z);
            DiningChair.Add("Scale", DiningChairScale);
            LivingRmDesignJson.Add("DiningChair" + dnCount++, DiningChair);
        }
        savejson.Add("LivingRoomAutoDesignedSet", LivingRmDesignJson);

        //BathroomAutoDesignedSet
        JSONArray bathRmDesignJsonArr = new JSONArray();

        foreach (BathroomDesignedSet bathRmJson in fd.bathRmSets)
        {
            JSONObject BathDesign = new JSONObject();
            if (bathRmJson.Toilet != null)
            {
                JSONObject toilet = new JSONObject();
                JSONObject toiletpos = new JSONObject();
                toiletpos.Add("x", (double)bathRmJson.Toilet.transform.position.x);
                toiletpos.Add("y", (double)bathRmJson.Toilet.transform.position.y);
                toiletpos.Add("z", (double)bathRmJson.Toilet.transform.position.z);
                toilet.Add("Position", toiletpos);
                JSONObject toiletrot = new JSONObject();
                toiletrot.Add("x", (double)bathRmJson.Toilet.transform.eulerAngles.x);
                toiletrot.Add("y", (double)bathRmJson.Toilet.transform.eulerAngles.y);
                toiletrot.Add("z", (double)bathRmJson.Toilet.transform.eulerAngles.z);
                toilet.Add("Rotation", toiletrot);
                JSONObject toiletscale = new JSONObject();
                toiletscale.Add("x", (double)bathRmJson.Toilet.transform.localScale.x);
                toiletscale.Add("y", (double)bathRmJson.Toilet.transform.localScale.y);
                toiletscale.Add("z", (double)bathRmJson.Toilet.transform.localScale.z);
                toilet.Add("Scale", toiletscale);
                BathDesign.Add("Toilet", toilet);
            }
            if (bathRmJson.Basin != null)
            {
                JSONObject basin = new JSONObject();
                JSONObject basinpos = new JSONObject();
                basinpos.Add("x", (double)bathRmJson.Basin.transform.position.x);
                basinpos.Add("y", (double)bathRmJson.Basin.transform.position.y);
                basinpos.Add("z", (double)bathRmJson.Basin.transform.position.z);
                basin.Add("Position", basinpos);
                JSONObject basinrot = new JSONObject();
                basinrot.Add("x", (double)bathRmJson.Basin.transform.eulerAngles.x);
                basinrot.Add("y", (double)bathRmJson.Basin.transform.eulerAngles.y);
                basinrot.Add("z", (double)bathRmJson.Basin.transform.eulerAngles.z);
                basin.Add("Rotation", basinrot);
                JSONObject basinscale = new JSONObject();
                basinscale.Add("x", (double)bathRmJson.Basin.transform.localScale.x);
                basinscale.Add("y", (double)bathRmJson.Basin.transform.localScale.y);
                basinscale.Add("z", (double)bathRmJson.Basin.transform.localScale.z);
                basin.Add("Scale", basinscale);
                BathDesign.Add("Basin", basin);
            }
            if (bathRmJson.Tub != null)
            {
                JSONObject tub = new JSONObject();
                JSONObject tubpos = new JSONObject();
                tubpos.Add("x", (double)bathRmJson.Tub.transform.position.x);
                tubpos.Add("y", (double)bathRmJson.Tub.transform.position.y);
                tubpos.Add("z", (double)bathRmJson.Tub.transform.position.z);
                tub.Add("Position", tubpos);
                JSONObject tubrot = new JSONObject();
                tubrot.Add("x", (double)bathRmJson.Tub.transform.eulerAngles.x);
                tubrot.Add("y", (double)bathRmJson.Tub.transform.eulerAngles.y);
                tubrot.Add("z", (double)bathRmJson.Tub.transform.eulerAngles.z);
                tub.Add("Rotation", tubrot);
                JSONObject tubscale = new JSONObject();
                tubscale.Add("x", (double)bathRmJson.Tub.transform.localScale.x);
                tubscale.Add("y", (double)bathRmJson.Tub.transform.localScale.y);
                tubscale.Add("z", (double)bathRmJson.Tub.transform.localScale.z);
                tub.Add("Scale", tubscale);
                BathDesign.Add("Tub", tub);
            }
            bathRmDesignJsonArr.Add(BathDesign);
        }
        savejson.Add("BathroomAutoDesignedSet", bathRmDesignJsonArr);

        //Bedroom
        JSONArray bedRoomSetsArray = new JSONArray();
        // Bedroom sets are written one object per set, in fd.bedRmSets order, each holding only
        // the pieces that exist.
        foreach (BedRoomDesignedSet bedRmJson in fd.bedRmSets)
        {
            JSONObject BedRoomDesignSet = new JSONObject();
            if (bedRmJson.Bed != null)
            {
                JSONObject Bed = new JSONObject();
                JSONObject BedPos = new JSONObject();
                BedPos.Add("x", (double)bedRmJson.Bed.transform.position.x);
                BedPos.Add("y", (double)bedRmJson.Bed.transform.position.y);
                BedPos.Add("z", (double)bedRmJson.Bed.transform.position.z);
                Bed.Add("Position", BedPos);
                JSONObject BedRot = new JSONObject();
                BedRot.Add("x", (double)bedRmJson.Bed.transform.eulerAngles.x);
                BedRot.Add("y", (double)bedRmJson.Bed.transform.eulerAngles.y);
                BedRot.Add("z", (double)bedRmJson.Bed.transform.eulerAngles.z);
                Bed.Add("Rotation", BedRot);
                JSONObject BedScale = new JSONObject();
                BedScale.Add("x", (double)bedRmJson.Bed.transform.localScale.x);
                BedScale.Add("y", (double)bedRmJson.Bed.transform.localScale.y);
                BedScale.Add("z", (double)bedRmJson.Bed.transform.localScale.z);
                Bed.Add("Scale", BedScale);
                BedRoomDesignSet.Add("Bed", Bed);
            }
            if (bedRmJson.Table != null)
            {
                JSONObject Table = new JSONObject();
                JSONObject TablePos = new JSONObject();
                TablePos.Add("x", (double)bedRmJson.Table.transform.position.x);
                TablePos.Add("y", (double)bedRmJson.Table.transform.position.y);
                TablePos.Add("z", (double)bedRmJson.Table.transform.position.z);
                Table.Add("Position", TablePos);
                JSONObject TableRot = new JSONObject();
                TableRot.Add("x", (double)bedRmJson.Table.transform.eulerAngles.x);
                TableRot.Add("y", (double)bedRmJson.Table.transform.eulerAngles.y);
                TableRot.Add("z", (double)bedRmJson.Table.transform.eulerAngles.z);
                Table.Add("Rotation", TableRot);
                JSONObject TableScale = new JSONObject();
                TableScale.Add("x", (double)bedRmJson.Table.transform.localScale.x);
                TableScale.Add("y", (double)bedRmJson.Table.transform.localScale.y);
                TableScale.Add("z", (double)bedRmJson.Table.transform.localScale.z);
                Table.Add("Scale", TableScale);
                BedRoomDesignSet.Add("Table", Table);
            }
            if (bedRmJson.Sit != null)
            {
                JSONObject Sit = new JSONObject();
                JSONObject SitPos = new JSONObject();
                SitPos.Add("x", (double)bedRmJson.Sit.transform.position.x);
                SitPos.Add("y", (double)bedRmJson.Sit.transform.position.y);
                SitPos.Add("z", (double)bedRmJson.Sit.transform.position.z);
                Sit.Add("Position", SitPos);
                JSONObject SitRot = new JSONObject();
                SitRot.Add("x", (double)bedRmJson.Sit.transform.eulerAngles.x);
                SitRot.Add("y", (double)bedRmJson.Sit.transform.eulerAngles.y);
                SitRot.Add("z", (double)bedRmJson.Sit.transform.eulerAngles.z);
                Sit.Add("Rotation", SitRot);
                JSONObject SitScale = new JSONObject();
                SitScale.Add("x", (double)bedRmJson.Sit.transform.localScale.x);
                SitScale.Add("y", (double)bedRmJson.Sit.transform.localScale.y);
                SitScale.Add("z", (double)bedRmJson.Sit.transform.localScale.z);
                Sit.Add("Scale", SitScale);
                BedRoomDesignSet.Add("Sit", Sit);
            }
            if (bedRmJson.Cabinet != null)
            {
                JSONObject Cabinet = new JSONObject();
                JSONObject CabinetPos = new JSONObject();
                CabinetPos.Add("x", (double)bedRmJson.Cabinet.transform.position.x);
                CabinetPos.Add("y", (double)bedRmJson.Cabinet.transform.position.y);
                CabinetPos.Add("z", (double)bedRmJson.Cabinet.transform.position.z);
                Cabinet.Add("Position", CabinetPos);
                JSONObject CabinetRot = new JSONObject();
                CabinetRot.Add("x", (double)bedRmJson.Cabinet.transform.eulerAngles.x);
                CabinetRot.Add("y", (double)bedRmJson.Cabinet.transform.eulerAngles.y);
                CabinetRot.Add("z", (double)bedRmJson.Cabinet.transform.eulerAngles.z);
                Cabinet.Add("Rotation", CabinetRot);
                JSONObject CabinetScale = new JSONObject();
                CabinetScale.Add("x", (double)bedRmJson.Cabinet.transform.localScale.x);
                CabinetScale.Add("y", (double)bedRmJson.Cabinet.transform.localScale.y);
                CabinetScale.Add("z", (double)bedRmJson.Cabinet.transform.localScale.z);
                Cabinet.Add("Scale", CabinetScale);
                BedRoomDesignSet.Add("Cabinet", Cabinet);
            }
            bedRoomSetsArray.Add(BedRoomDesignSet);
        }
        savejson.Add("BedroomAutoDesignedSet", bedRoomSetsArray);

        //KitchenDesignedSet
        KitchenDesignedSet kichset = fd.kitchenSet;
        // The kitchen set is a single object with at most a Cabinet entry, which LoadDesign places
        // in the first kitchen.
        JSONObject KitchenDesignedSetJson = new JSONObject();
        if (kichset.Cabinet != null)
        {
            JSONObject Cabinet = new JSONObject();
            JSONObject CabinetPos = new JSONObject();
            CabinetPos.Add("x", (double)kichset.Cabinet.transform.position.x);
            CabinetPos.Add("y", (double)kichset.Cabinet.transform.position.y);
            CabinetPos.Add("z", (double)kichset.Cabinet.transform.position.z);
            Cabinet.Add("Position", CabinetPos);
            JSONObject CabinetRot = new JSONObject();
            CabinetRot.Add("x", (double)kichset.Cabinet.transform.eulerAngles.x);
            CabinetRot.Add("y", (double)kichset.Cabinet.transform.eulerAngles.y);
            CabinetRot.Add("z", (double)kichset.Cabinet.transform.eulerAngles.z);
            Cabinet.Add("Rotation", CabinetRot);
            JSONObject CabinetScale = new JSONObject();
            CabinetScale.Add("x", (double)kichset.Cabinet.transform.localScale.x);
            CabinetScale.Add("y", (double)kichset.Cabinet.transform.localScale.y);
            CabinetScale.Add("z", (double)kichset.Cabinet.transform.localScale.z);
            Cabinet.Add("Scale", CabinetScale);
            KitchenDesignedSetJson.Add("Cabinet", Cabinet);
        }
        savejson.Add("KitchenAutoDesignedSet", KitchenDesignedSetJson);

        //Rooms
        JSONArray roomArr = new JSONArray();
        // Each room is keyed by RoomName. The loader pairs saved rooms with scene rooms by that
        // name, taking the first saved room when a name repeats.
        foreach (Room room in ControllerContainer.GetComponent<DesignController>().CurrentFlat.RoomList)
        {
            JSONObject Room = new JSONObject();

            Room.Add("Name", room.RoomName);
            Room.Add("RoomType", room.RoomType.ToString());

            //wall
            JSONArray wallArr = new JSONArray();
            // Walls are written in WallList order. LoadDesign relies on that order when it paints
            // WallData entry i onto WallList[i].
            foreach (Wall wall in room.WallList)
            {
                JSONObject Wall = new JSONObject();
                // The wall object's name is the key LoadDesign uses to find the wall for tiled
                // finishes.
                Wall.Add("name", wall.ByObject.name);
                if (wall.MaterialUsing != null)
                {
                    Wall.Add("MaterialIndex", wall.MaterialIndex);
                    Wall.Add("MaterialUsing", wall.MaterialUsing.FileID);
                }
                // Tiled walls also carry the hit point and normal from HitData, along with the
                // FloorData id and the pattern's enum name.
                if (wall.FloorDataUsing != null)
                {
                    JSONObject HitDataPoint = new JSONObject();
                    HitDataPoint.Add("x", (double)wall.HitData.point.x);
                    HitDataPoint.Add("y", (double)wall.HitData.point.y);
                    HitDataPoint.Add("z", (double)wall.HitData.point.z);
                    Wall.Add("HitDataPoint", HitDataPoint);

                    JSONObject HitDataNormal = new JSONObject();
                    HitDataNormal.Add("x", (double)wall.HitData.normal.x);
                    HitDataNormal.Add("y", (double)wall.HitData.normal.y);
                    HitDataNormal.Add("z", (double)wall.HitData.normal.z);
                    Wall.Add("HitDataNormal", HitDataNormal);

                    Wall.Add("FloorDataUsing", wall.FloorDataUsing.id);
                    Wall.Add("FloorPattern", wall.FloorPattern.ToString());
                }

                wallArr.Add(Wall);
            }

            Room.Add("WallData", wallArr);
            // Only the first floor object's name and finishes are recorded.
            Room.Add("Floor", room.FloorList[0].ByObject.name);
            // A floor can record both FloorDataUsing and MaterialUsing. On load the FloorDataUsing
            // branch is taken and the material is left unused.
            if (room.FloorList[0].FloorDataUsing != null)
            {
                Room.Add("FloorDataUsing", room.FloorList[0].FloorDataUsing.id);
                Room.Add("FloorPattern", room.FloorList[0].FloorPattern.ToString());
            }
            if (room.FloorList[0].MaterialUsing != null)
            {
                Room.Add("FloorMaterialIndex", room.FloorList[0].MaterialIndex);
                Room.Add("MaterialUsing", room.FloorList[0].MaterialUsing.FileID);
            }
            JSONArray furnitureArray = new JSONArray();
            // Preset pieces are skipped because the auto-designed sets above already store them.
            // LoadDesign marks the pieces it recreates as presets, so they stay out of this list
            // on the next save as well.
            foreach (Furniture f in room.GetFurntiureList())
            {
                if (!f.IsPreset)
                {
                    JSONObject furnitureSingle = new JSONObject();
                    // The object name is what the loader compares with FurnitureSaveSlot.FileID
                    // when grouping pieces.
                    furnitureSingle.Add("name", f.name);
                    // Values are added as numbers. The loader reads their string form and parses
                    // it with the invariant culture.
                    furnitureSingle.Add("posx", f.transform.position.x);
                    furnitureSingle.Add("posy", f.transform.position.y);
                    furnitureSingle.Add("posz", f.transform.position.z);
                    furnitureSingle.Add("rox", f.transform.rotation.eulerAngles.x);
                    furnitureSingle.Add("roy", f.transform.rotation.eulerAngles.y);
                    furnitureSingle.Add("roz", f.transform.rotation.eulerAngles.z);
                    furnitureArray.Add(furnitureSingle);
                }
            }
            Room.Add("FurnitureData", furnitureArray);

            roomArr.Add(Room);
        }
        savejson.Add("Rooms", roomArr);


        //windows
        JSONArray windownArr = new JSONArray();
        
        // Windows are written in WindowList order, which LoadDesign uses to pair entries with
        // windows by index.
        foreach (Window wid in ControllerContainer.GetComponent<DesignController>().GetDesignModle().WindowList)
        {
            JSONObject window = new JSONObject();
            window.Add("CurrentWindowType", wid.CurrentWindowType);
            // Only the first child of FurnitureGroup is saved as the curtain. It is stored by
            // object name, with world position, forward vector, local scale and Euler angles.
            if (wid.FurnitureGroup.childCount > 0)
            {
                var curtain = wid.FurnitureGroup.GetChild(0);
                window.Add("Curtain", curtain.name);
                window.Add("posx", curtain.transform.position.x);
                window.Add("posy", curtain.transform.position.y);
                window.Add("posz", curtain.transform.position.z);
                window.Add("forwardx", curtain.transform.forward.x);
                window.Add("forwardy", curtain.transform.forward.y);
                window.Add("forwardz", curtain.transform.forward.z);
                window.Add("scalex", curtain.transform.localScale.x);
                window.Add("scaley", curtain.transform.localScale.y);
                window.Add("scalez", curtain.transform.localScale.z);
                window.Add("rox", curtain.transform.rotation.eulerAngles.x);
                window.Add("roy", curtain.transform.rotation.eulerAngles.y);
                window.Add("roz", curtain.transform.rotation.eulerAngles.z);
            }
            windownArr.Add(window);
        }

        savejson.Add("Windows", windownArr);

        JSONArray doorArr = new JSONArray();

        // Doors store only their type, in DoorList order, for positional pairing on load.
        foreach (Door door in ControllerContainer.GetComponent<DesignController>().GetDesignModle().DoorList)
        {
            JSONObject window = new JSONObject();
            window.Add("CurrentDoorType", door.CurrentDoorType);
            doorArr.Add(window);
        }

        savejson.Add("Doors", doorArr);

        //camera
        var c = ControllerContainer.GetComponent<DesignController>().CameraArray;
        // The camera rig's world position and Euler angles are saved together with the child
        // Camera's world Euler angles as xin, yin and zin. GetComponentInChildren is called
        // separately for each of those three values.
        JSONObject camjs = new JSONObject();
        JSONObject campos = new JSONObject();
        campos.Add("x", c.transform.position.x);
        campos.Add("y", c.transform.position.y);
        campos.Add("z", c.transform.position.z);
        camjs.Add("Position", campos);
        JSONObject camrot = new JSONObject();
        camrot.Add("x", c.transform.eulerAngles.x);
        camrot.Add("y", c.transform.eulerAngles.y);
        camrot.Add("z", c.transform.eulerAngles.z);
        camrot.Add("xin", c.GetComponentInChildren<Camera>().transform.eulerAngles.x);
        camrot.Add("yin", c.GetComponentInChildren<Camera>().transform.eulerAngles.y);
        camrot.Add("zin", c.GetComponentInChildren<Camera>().transform.eulerAngles.z);
        camjs.Add("Rotation", camrot);
        savejson.Add("Camera", camjs);
        // Version is the last key written.
        savejson.Add("Version", _saveVersion);

        return savejson;
    }

    /// <summary>
    /// Renders a thumbnail through a temporary camera and returns its ImgString. A ThumbnailCamera
    /// prefab is instantiated, given the pose of a matching room camera, asked to take a photo,
    /// read and then destroyed before the method returns. If finding ControllerContainer throws, it
    /// logs an error and returns null.
    /// </summary>
    public string GetThumbnail()
    {
        GameObject ControllerContainer;
        try
        {
            ControllerContainer = GameObject.Find("ControllerContainer");
        }
        catch (Exception)
        {
            Debug.LogError("Cant find the controller container");
            return null;
        }

        var camera = Resources.Load<GameObject>("Prefabs/Camera/ThumbnailCamera");
        var s = GameObject.Instantiate(camera);

        // Every room camera whose CamName contains the fixed substring copies its rig and inner
        // camera pose onto the temporary camera. The loop does not break, so with several matches
        // the last one wins; with none, the prefab's own pose is used.
        foreach (RoomCamera r in ControllerContainer.GetComponent<SetCameraSubController>().GetCameraList())
        {
            if (r.CamName.Contains("客飯廳")) // Living
            {
                s.transform.position = r.transform.position;
                s.transform.rotation = r.transform.rotation;
                s.GetComponentInChildren<Camera>().transform.rotation = r.GetComponentInChildren<Camera>().transform.rotation;
            }
        }

        // The image string is read right after TakeNormalPhoto returns, with no frame in between,
        // and the temporary camera is destroyed immediately afterwards.
        s.GetComponent<CameraNormal>().TakeNormalPhoto(false);
        string img =  s.GetComponent<CameraNormal>().ImgString;
        GameObject.Destroy(s);
        return img;

    }
}
