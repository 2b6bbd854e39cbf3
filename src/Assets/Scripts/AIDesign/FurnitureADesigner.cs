/*
 * Places furniture in a flat's rooms and keeps track of every piece so it can later be saved,
 * restored, swapped or hidden. AutoDesign is the entry coroutine. It waits until the
 * MainController has furniture catalogue data, then either rebuilds every room from a preset JSON
 * resource through PresetDesign, or runs the raycast heuristics: DesignLivingroom directly, and
 * DesignBedroom, DesignKitchen and DesignBathroom as coroutines on the DesignController. The
 * heuristics all rely on GenLinedWall, which groups a room's walls into LinedWalls, and on lookups
 * that filter those groups by door, window and split flags. Placed objects are recorded in LivSet,
 * kitchenSet, bedRmSets and bathRmSets, which JsonOutput, ResetFurniturePos, ShowDesigned and
 * ChangeLivingRoomBrand read back. Downloaded models are placed inside callbacks handed to
 * FurnitureBtn.DownloadFurntiure, so they can appear later than the code around them.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A plain class, not a MonoBehaviour, so it cannot run coroutines itself. Every coroutine it
/// needs, including the download coroutines, is started through FunctionController, and prefabs are
/// created with the static MonoBehaviour.Instantiate.
/// </summary>
public class FurniturePlaceDesigner
{
    private Flat _designFlat;
    private Room _designRoom;
    /// <summary>
    /// Besides starting coroutines, this object must carry a MainController and a HomeController.
    /// AutoDesign and the design methods fetch both with GetComponent and use them for the
    /// catalogue list, the auto-design switches and the selected flat's FileID.
    /// </summary>
    private DesignController _functionController;
    /// <summary>
    /// Completion flags. FinishLiving is set by DesignLivingroom, by the preset path of AutoDesign
    /// and at the end of ChangeLivingRoomBrand. FinishBedroom and FinishBathroom are set only at
    /// the end of their own design coroutines, after every room has been visited.
    /// </summary>
    private bool _finishLiving;
    private bool _finishBedroom;
    private bool _finishBathroom;
    public bool DesignFinish;
    private Room _livingRoom;
    /// <summary>
    /// Every living-room piece placed by PresetDesign or DesignLivingroom is stored here.
    /// JsonOutput, ResetFurniturePos, ShowDesigned and ChangeLivingRoomBrand all reach the pieces
    /// through this object, and ChangeLivingRoomBrand swaps in the replacement objects.
    /// </summary>
    public LivingRoomDesignedSet LivSet = new LivingRoomDesignedSet();
    /// <summary>
    /// One BedRoomDesignedSet per bedroom processed, appended by PresetDesign and DesignBedroom;
    /// this class only ever adds to it. ResetFurniturePos finds an entry by RoomName and JsonOutput
    /// writes one array element per entry, in list order.
    /// </summary>
    public List<BedRoomDesignedSet> bedRmSets = new List<BedRoomDesignedSet>();
    /// <summary>
    /// One BathroomDesignedSet per bathroom. PresetDesign appends a set as soon as its room loop
    /// step ends. DesignBathroom appends a set only inside the basin download callback, so a
    /// bathroom shows up here only after its basin has been placed.
    /// </summary>
    public List<BathroomDesignedSet> bathRmSets = new List<BathroomDesignedSet>();
    /// <summary>
    /// Only Cabinet is filled, by DesignKitchen; nothing else in this class reads this set back.
    /// </summary>
    public KitchenDesignedSet kitchenSet = new KitchenDesignedSet();
    public Flat DesignFlat
    {
        get => _designFlat;
        set => _designFlat = value;
    }

    public Room DesignRoom
    {
        get => _designRoom;
        set => _designRoom = value;
    }

    public DesignController FunctionController
    {
        get => _functionController;
        set => _functionController = value;
    }

    public bool FinishLiving { get => _finishLiving; set => _finishLiving = value; }
    public bool FinishBedroom { get => _finishBedroom; set => _finishBedroom = value; }
    public bool FinishBathroom { get => _finishBathroom; set => _finishBathroom = value; }

    /// <summary>
    /// Only stores the flat and the controller; no design work happens here. A caller must start
    /// AutoDesign as a coroutine, for example through FunctionController.StartCoroutine, for
    /// anything to be placed.
    /// </summary>
    public FurniturePlaceDesigner(Flat DesignFlat, DesignController functionController)
    {
        this.DesignFlat = DesignFlat;
        this.FunctionController = functionController;
    }

    /// <summary>
    /// Entry point for automatic furnishing, run as a coroutine. It polls until the catalogue
    /// exists, chooses the preset or heuristic path for the selected flat, starts the per-room work
    /// and then keeps running as described at its final loop.
    /// </summary>
    public IEnumerator AutoDesign()
    {
        while (true)
        {
            // Checked every 0.2 s until the catalogue list is non-empty. Every FileID lookup below
            // uses List.Find on this list, and Find returns null rather than throwing when an
            // entry is missing, so designing before the list loads would hand empty data to the
            // downloads.
            if (FunctionController.GetComponent<MainController>().GetFurnitureData().Count > 0)
            {
                break;
            }
            yield return new WaitForSeconds(0.2f);
        }
        // A preset takes precedence. If a TextAsset named after the selected flat's FileID exists
        // under Resources/PresetFlatDesign, all rooms come from that file and none of the
        // heuristic methods or the MainController auto-design switches are used.
        if (CheckHavePresetDesign(FunctionController.GetComponent<HomeController>().SelectedFlatData.FileID)) //is JSON ready?
        {
            
            PresetDesign(FunctionController.GetComponent<HomeController>().SelectedFlatData.FileID);
            // Set here because PresetDesign never sets FinishLiving itself; its downloaded items
            // may still be pending at this point.
            FinishLiving = true;
        }
        else
        {
            // The living room runs synchronously as a plain method, so LivSet is fully filled,
            // apart from downloaded pieces, before the bedroom, kitchen and bathroom coroutines
            // are started. Those three then interleave across frames.
            if (FunctionController.GetComponent<MainController>().AutoDesignLivingroom)
            {

                DesignLivingroom();
            }
            if (FunctionController.GetComponent<MainController>().AutoDesignBedroom)
            {
                FunctionController.StartCoroutine(DesignBedroom());
            }
            if (FunctionController.GetComponent<MainController>().AutoDesignKitchen)
            {
                FunctionController.StartCoroutine(DesignKitchen());
            }
            // The bathroom step is started whenever the preset path is not taken, with no
            // MainController switch checked first.
            FunctionController.StartCoroutine(DesignBathroom());
        }
        // After the work is started, the coroutine keeps yielding every 0.2 s for as long as
        // FinishLiving stays true. It ends only once FinishLiving is false at this check.
        while (FinishLiving) { yield return new WaitForSeconds(0.2f); }
       
    }
    /// <summary>
    /// Rebuilds furniture from a preset file. The root object may hold a "LivingRoom" object whose
    /// optional item keys (Sofa, DiningTable, Bed, TV, Table, Sit, CCabinet) each contain
    /// "Position", "Rotation" and "Scale" objects with x, y and z. It may also hold "Bathroom" and
    /// "Bedroom" arrays, where array entry j belongs to the j-th room of that type as returned by
    /// GetRoomByType. All numbers go through float.Parse, so they must read as floats under the
    /// current culture.
    /// </summary>
    public void PresetDesign(string id)
    {
        // Uses the same Resources path as CheckHavePresetDesign, so the two must stay in step for
        // AutoDesign's check to mean the file will load here.
        TextAsset textAsset = Resources.Load<TextAsset>("PresetFlatDesign/" + id);
        if(textAsset == null)
        {
            Debug.LogError("Can't find textAsset - "+ id);
            return;
        }
        // The cast assumes the document's root is a JSON object; a file whose root is an array
        // would fail this cast.
        JSONObject JsonData = (JSONObject)JSON.Parse(textAsset.text);
        Debug.LogError(JsonData);
        if (JsonData["LivingRoom"]!= null)
        {
            JSONNode LivJson = JsonData["LivingRoom"];
            // There is one living room lookup, and every living-room branch below places its piece
            // into this room.
            Room rm = DesignFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom);
           
            if (LivJson["Sofa"] != null)
            {
                
                // Generic prefabs are loaded from Resources and instantiated immediately, unlike
                // the downloaded catalogue items below. Each gets the room, its floor and wall
                // lists and a fresh FurnitureBtn whose Type, along with PromptSet, labels the
                // piece.
                GameObject sofa = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Sofa"));
                sofa.GetComponent<Furniture>().ByRoom = rm;
                sofa.GetComponent<Furniture>().Floors = rm.GetFloorList();
                sofa.GetComponent<Furniture>().Walls = rm.GetWallList();
                sofa.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                sofa.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Sofa";
                sofa.GetComponent<Furniture>().PromptSet = "Sofa";
                LivSet.Sofa = sofa;
                // The stored transform is copied verbatim: world position, Euler rotation in
                // degrees, and local scale.
                sofa.transform.position = new Vector3(float.Parse(LivJson["Sofa"]["Position"]["x"]), float.Parse(LivJson["Sofa"]["Position"]["y"]), float.Parse(LivJson["Sofa"]["Position"]["z"]));
                sofa.transform.rotation = Quaternion.Euler(float.Parse(LivJson["Sofa"]["Rotation"]["x"]), float.Parse(LivJson["Sofa"]["Rotation"]["y"]), float.Parse(LivJson["Sofa"]["Rotation"]["z"]));
                sofa.transform.localScale = new Vector3(float.Parse(LivJson["Sofa"]["Scale"]["x"]), float.Parse(LivJson["Sofa"]["Scale"]["y"]), float.Parse(LivJson["Sofa"]["Scale"]["z"]));
            }
            if (LivJson["DiningTable"] != null)
            {
                GameObject diningtable = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_DinningTable"));
                diningtable.GetComponent<Furniture>().ByRoom = rm;
                diningtable.GetComponent<Furniture>().Floors = rm.GetFloorList();
                diningtable.GetComponent<Furniture>().Walls = rm.GetWallList();
                diningtable.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                diningtable.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                diningtable.GetComponent<Furniture>().PromptSet = "Dining Table";
                LivSet.DiningTable = diningtable;
                diningtable.transform.position = new Vector3(float.Parse(LivJson["DiningTable"]["Position"]["x"]), float.Parse(LivJson["DiningTable"]["Position"]["y"]), float.Parse(LivJson["DiningTable"]["Position"]["z"]));
                diningtable.transform.rotation = Quaternion.Euler(float.Parse(LivJson["DiningTable"]["Rotation"]["x"]), float.Parse(LivJson["DiningTable"]["Rotation"]["y"]), float.Parse(LivJson["DiningTable"]["Rotation"]["z"]));
                diningtable.transform.localScale = new Vector3(float.Parse(LivJson["DiningTable"]["Scale"]["x"]), float.Parse(LivJson["DiningTable"]["Scale"]["y"]), float.Parse(LivJson["DiningTable"]["Scale"]["z"]));

                // The dining-table prefab is expected to carry its chairs as its first four
                // children; GetChild throws if it has fewer.
                GameObject cr1 = diningtable.transform.GetChild(0).gameObject;
                GameObject cr2 = diningtable.transform.GetChild(1).gameObject;
                GameObject cr3 = diningtable.transform.GetChild(2).gameObject;
                GameObject cr4 = diningtable.transform.GetChild(3).gameObject;


                cr1.GetComponent<Furniture>().ByRoom = rm;
                // Each chair is reparented to the table's parent, which makes it a sibling that no
                // longer moves with the table. The table was instantiated without a parent, so
                // here the chairs move to the scene root. DesignLivingroom does not do this, so
                // its chairs stay children of the table.
                cr1.transform.SetParent(diningtable.transform.parent);
                cr1.GetComponent<Furniture>().Floors = rm.GetFloorList();
                cr1.GetComponent<Furniture>().Walls = rm.GetWallList();
                cr1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                cr1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                cr1.GetComponent<Furniture>().PromptSet = "Dining Chair";

                cr2.GetComponent<Furniture>().ByRoom = rm;
                cr2.transform.SetParent(diningtable.transform.parent);
                cr2.GetComponent<Furniture>().Floors = rm.GetFloorList();
                cr2.GetComponent<Furniture>().Walls = rm.GetWallList();
                cr2.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                cr2.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                cr2.GetComponent<Furniture>().PromptSet = "Dining Chair";

                cr3.GetComponent<Furniture>().ByRoom = rm;
                cr3.transform.SetParent(diningtable.transform.parent);
                cr3.GetComponent<Furniture>().Floors = rm.GetFloorList();
                cr3.GetComponent<Furniture>().Walls = rm.GetWallList();
                cr3.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                cr3.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                cr3.GetComponent<Furniture>().PromptSet = "Dining Chair";

                cr4.GetComponent<Furniture>().ByRoom = rm;
                cr4.transform.SetParent(diningtable.transform.parent);
                cr4.GetComponent<Furniture>().Floors = rm.GetFloorList();
                cr4.GetComponent<Furniture>().Walls = rm.GetWallList();
                cr4.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                cr4.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                cr4.GetComponent<Furniture>().PromptSet = "Dining Chair";

                // Chairs are recorded in child order. JsonOutput writes them and ResetFurniturePos
                // restores them by this same index order.
                LivSet.DiningChair.Add(cr1);
                LivSet.DiningChair.Add(cr2);
                LivSet.DiningChair.Add(cr3);
                LivSet.DiningChair.Add(cr4);

            }
            if(LivJson["Bed"] != null) 
            {
                // Downloaded items follow one pattern. A FurnitureBtn points at a catalogue entry
                // with a fixed FileID, and a lambda that creates and places the object is handed
                // to DownloadFurntiure. The lambda captures LivJson and rm, so it still sees them
                // whenever the download calls it.
                FurnitureBtn bedBtn = new FurnitureBtn();
                bedBtn.Type = "Bed";
                // Find returns the first catalogue entry with exactly this FileID, or null when
                // there is none.
                bedBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_dd9a10df-506e-4134-b8e5-5b7c9be446ab");
                System.Action btnAc = () =>
                {
                    // AddNewFurniture is called with its other arguments null or empty. The last
                    // string is "" here, "wall" for the wall-hung items and "ceiling" for the
                    // ceiling light elsewhere in this class.
                    GameObject bed = rm.AddNewFurniture(bedBtn, null, null, "", null, "");
                    bed.GetComponent<Furniture>().ByRoom = rm;
                    bed.GetComponent<Furniture>().Floors = rm.GetFloorList();
                    bed.GetComponent<Furniture>().Walls = rm.GetWallList();
                    bed.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                    bed.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                    bed.GetComponent<Furniture>().PromptSet = "Bed";
                    LivSet.Bed = bed;
                    bed.transform.position = new Vector3(float.Parse(LivJson["Bed"]["Position"]["x"]), float.Parse(LivJson["Bed"]["Position"]["y"]), float.Parse(LivJson["Bed"]["Position"]["z"]));
                    bed.transform.rotation = Quaternion.Euler(float.Parse(LivJson["Bed"]["Rotation"]["x"]), float.Parse(LivJson["Bed"]["Rotation"]["y"]), float.Parse(LivJson["Bed"]["Rotation"]["z"]));
                    bed.transform.localScale = new Vector3(float.Parse(LivJson["Bed"]["Scale"]["x"]), float.Parse(LivJson["Bed"]["Scale"]["y"]), float.Parse(LivJson["Bed"]["Scale"]["z"]));
                };
                // Every DownloadFurntiure call in this class passes true as the second argument,
                // together with the placement callback.
                FunctionController.StartCoroutine(bedBtn.DownloadFurntiure(btnAc, true));
            }

            if(LivJson["TV"] != null) 
            {
                FurnitureBtn tvb = new FurnitureBtn();
                tvb.Type = "Wall Object";
                tvb.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_ab80ad5c-49fd-4924-bb26-26c35a768a22");
                System.Action btnAc = () =>
                {
                    // The TV is created with "wall" as the last argument. Its Furniture fields are
                    // filled before the stored transform is applied.
                    GameObject TV = rm.AddNewFurniture(tvb, null, null, "", null, "wall");
                    
                    LivSet.TV = TV;
                    TV.GetComponent<Furniture>().ByRoom = rm;
                    TV.GetComponent<Furniture>().Floors = rm.GetFloorList();
                    TV.GetComponent<Furniture>().Walls = rm.GetWallList();
                    TV.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                    TV.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Wall Object";
                    TV.GetComponent<Furniture>().PromptSet = "Smart TV";

                    TV.transform.position = new Vector3(float.Parse(LivJson["TV"]["Position"]["x"]), float.Parse(LivJson["TV"]["Position"]["y"]), float.Parse(LivJson["TV"]["Position"]["z"]));
                    TV.transform.rotation = Quaternion.Euler(float.Parse(LivJson["TV"]["Rotation"]["x"]), float.Parse(LivJson["TV"]["Rotation"]["y"]), float.Parse(LivJson["TV"]["Rotation"]["z"]));
                    TV.transform.localScale = new Vector3(float.Parse(LivJson["TV"]["Scale"]["x"]), float.Parse(LivJson["TV"]["Scale"]["y"]), float.Parse(LivJson["TV"]["Scale"]["z"]));
                };
                FunctionController.StartCoroutine(tvb.DownloadFurntiure(btnAc, true));
            }
            if (LivJson["Table"] != null) 
            {
                // "Table" in the preset maps to the generic desk prefab, labelled Desk.
                GameObject table = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Desk"));
                LivSet.Table = table;
                table.GetComponent<Furniture>().ByRoom = rm;
                table.GetComponent<Furniture>().Floors = rm.GetFloorList();
                table.GetComponent<Furniture>().Walls = rm.GetWallList();
                table.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                table.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Desk";
                table.GetComponent<Furniture>().PromptSet = "Desk";

                table.transform.position = new Vector3(float.Parse(LivJson["Table"]["Position"]["x"]), float.Parse(LivJson["Table"]["Position"]["y"]), float.Parse(LivJson["Table"]["Position"]["z"]));
                table.transform.rotation = Quaternion.Euler(float.Parse(LivJson["Table"]["Rotation"]["x"]), float.Parse(LivJson["Table"]["Rotation"]["y"]), float.Parse(LivJson["Table"]["Rotation"]["z"]));
                table.transform.localScale = new Vector3(float.Parse(LivJson["Table"]["Scale"]["x"]), float.Parse(LivJson["Table"]["Scale"]["y"]), float.Parse(LivJson["Table"]["Scale"]["z"]));
            }
            if (LivJson["Sit"] != null) 
            {
                GameObject chair = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Chair"));
                LivSet.Sit = chair;
                chair.GetComponent<Furniture>().ByRoom = rm;
                chair.GetComponent<Furniture>().Floors = rm.GetFloorList();
                chair.GetComponent<Furniture>().Walls = rm.GetWallList();
                chair.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                chair.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                // The later assignment wins, so FollowFurnitureBtn.Type ends as "chair". PromptSet
                // is not assigned in this branch, so it keeps the prefab's value.
                chair.GetComponent<Furniture>().FollowFurnitureBtn.Type = "chair";

                chair.transform.position = new Vector3(float.Parse(LivJson["Sit"]["Position"]["x"]), float.Parse(LivJson["Sit"]["Position"]["y"]), float.Parse(LivJson["Sit"]["Position"]["z"]));
                chair.transform.rotation = Quaternion.Euler(float.Parse(LivJson["Sit"]["Rotation"]["x"]), float.Parse(LivJson["Sit"]["Rotation"]["y"]), float.Parse(LivJson["Sit"]["Rotation"]["z"]));
                chair.transform.localScale = new Vector3(float.Parse(LivJson["Sit"]["Scale"]["x"]), float.Parse(LivJson["Sit"]["Scale"]["y"]), float.Parse(LivJson["Sit"]["Scale"]["z"]));

            }
            // The "CCabinet" key downloads the catalogue item typed as Sideboard. Only its
            // transform is set; its Furniture fields keep whatever AddNewFurniture gave them.
            if(LivJson["CCabinet"] != null) 
            {
                FurnitureBtn cabinetBtn = new FurnitureBtn();
                cabinetBtn.Type = "Sideboard";
                cabinetBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_21e594bf-3318-4ddb-8e75-fb63c4ff891b");
                System.Action btnAc = () =>
                {
                    GameObject cabinet = rm.AddNewFurniture(cabinetBtn, null, null, "", null, "");
                   
                    LivSet.CCabinet = cabinet;
                    cabinet.transform.position = new Vector3(float.Parse(LivJson["CCabinet"]["Position"]["x"]), float.Parse(LivJson["CCabinet"]["Position"]["y"]), float.Parse(LivJson["CCabinet"]["Position"]["z"]));
                    cabinet.transform.rotation = Quaternion.Euler(float.Parse(LivJson["CCabinet"]["Rotation"]["x"]), float.Parse(LivJson["CCabinet"]["Rotation"]["y"]), float.Parse(LivJson["CCabinet"]["Rotation"]["z"]));
                    cabinet.transform.localScale = new Vector3(float.Parse(LivJson["CCabinet"]["Scale"]["x"]), float.Parse(LivJson["CCabinet"]["Scale"]["y"]), float.Parse(LivJson["CCabinet"]["Scale"]["z"]));

                };
                FunctionController.StartCoroutine(cabinetBtn.DownloadFurntiure(btnAc, true));


            }
        }
        
        #region BathRoom
        // Bathroom entry j is matched to the j-th bathroom of the flat. Every entry produces one
        // BathroomDesignedSet, added even if none of Toilet, Basin or Tub is present.
        for (int j = 0; j < JsonData["Bathroom"].Count; j++)
        {
            JSONNode ba = JsonData["Bathroom"][j];
            Room rm = DesignFlat.GetRoomByType(Room.RoomTypeEnum.Bathroom, j);
            BathroomDesignedSet bds = new BathroomDesignedSet();
            if (ba["Toilet"] != null) 
            {
                // RoomName is filled only inside the Toilet branch, so a bathroom entry without a
                // toilet keeps the set's default RoomName. ResetFurniturePos depends on that name
                // to find the set.
                bds.RoomName = rm.RoomName;
                GameObject toilet = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Toilet"));
                bds.Toilet = toilet;
                toilet.GetComponent<Furniture>().ByRoom = rm;
                toilet.GetComponent<Furniture>().Floors = rm.GetFloorList();
                toilet.GetComponent<Furniture>().Walls = rm.GetWallList();
                toilet.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                toilet.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Toilet";
                toilet.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Toilet";

                toilet.transform.position = new Vector3(float.Parse(ba["Toilet"]["Position"]["x"]), float.Parse(ba["Toilet"]["Position"]["y"]), float.Parse(ba["Toilet"]["Position"]["z"]));
                toilet.transform.rotation = Quaternion.Euler(float.Parse(ba["Toilet"]["Rotation"]["x"]), float.Parse(ba["Toilet"]["Rotation"]["y"]), float.Parse(ba["Toilet"]["Rotation"]["z"]));
                toilet.transform.localScale = new Vector3(float.Parse(ba["Toilet"]["Scale"]["x"]), float.Parse(ba["Toilet"]["Scale"]["y"]), float.Parse(ba["Toilet"]["Scale"]["z"]));
            }
            if (ba["Basin"] != null) 
            {
                FurnitureBtn basinBtn = new FurnitureBtn();
                basinBtn.Type = "Basin";
                basinBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_2d289dcd-31c2-4359-82cf-0f1c0cdc8ca1");
                System.Action btnAc = () =>
                {
                    // The basin is written into bds later, when the download finishes. bds, rm and
                    // ba are declared inside the loop body, so each iteration's lambda captures
                    // its own copies and not the last room's. The set is already in bathRmSets by
                    // then.
                    bds.Basin = rm.AddNewFurniture(basinBtn, null, null, "", null, "");
                    // The basin's label is set on a BasinFloor component rather than on Furniture.
                    bds.Basin.GetComponent<BasinFloor>().PromptSet = "Basin";
                    bds.Basin.transform.position = new Vector3(float.Parse(ba["Basin"]["Position"]["x"]), float.Parse(ba["Basin"]["Position"]["y"]), float.Parse(ba["Basin"]["Position"]["z"]));
                    bds.Basin.transform.rotation = Quaternion.Euler(float.Parse(ba["Basin"]["Rotation"]["x"]), float.Parse(ba["Basin"]["Rotation"]["y"]), float.Parse(ba["Basin"]["Rotation"]["z"]));
                    bds.Basin.transform.localScale = new Vector3(float.Parse(ba["Basin"]["Scale"]["x"]), float.Parse(ba["Basin"]["Scale"]["y"]), float.Parse(ba["Basin"]["Scale"]["z"]));
                };
                FunctionController.StartCoroutine(basinBtn.DownloadFurntiure(btnAc, true));
            }
            if(ba["Tub"] != null) 
            {
                // The tub comes from the "Stand Bath Area" prefab.
                GameObject tub = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Stand Bath Area"));
                bds.Tub = tub;
                tub.GetComponent<Furniture>().ByRoom = rm;
                tub.GetComponent<Furniture>().Floors = rm.GetFloorList();
                tub.GetComponent<Furniture>().Walls = rm.GetWallList();
                tub.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                tub.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Tub";
                // The second assignment wins, so Type ends as "Shower cubicle"; PromptSet is left
                // at the prefab's value.
                tub.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Shower cubicle";

                bds.Tub.transform.position = new Vector3(float.Parse(ba["Tub"]["Position"]["x"]), float.Parse(ba["Tub"]["Position"]["y"]), float.Parse(ba["Tub"]["Position"]["z"]));
                bds.Tub.transform.rotation = Quaternion.Euler(float.Parse(ba["Tub"]["Rotation"]["x"]), float.Parse(ba["Tub"]["Rotation"]["y"]), float.Parse(ba["Tub"]["Rotation"]["z"]));
                bds.Tub.transform.localScale = new Vector3(float.Parse(ba["Tub"]["Scale"]["x"]), float.Parse(ba["Tub"]["Scale"]["y"]), float.Parse(ba["Tub"]["Scale"]["z"]));
            
            }
            bathRmSets.Add(bds);
        }
        
        #endregion
        // Bedroom entry j is matched to the j-th bedroom. A set is added for every entry, but
        // RoomName is never filled on this path.
        for (int j = 0; j < JsonData["Bedroom"].Count; j++)
        {
            JSONNode ba = JsonData["Bedroom"][j];
            Room rm = DesignFlat.GetRoomByType(Room.RoomTypeEnum.Bedroom, j);
            BedRoomDesignedSet bds = new BedRoomDesignedSet();

            if (ba["Bed"] != null)
            {
                FurnitureBtn bedBtn = new FurnitureBtn();
                bedBtn.Type = "Bed";
                // Uses the same bed FileID as the living-room "Bed" branch and as DesignBedroom.
                bedBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_dd9a10df-506e-4134-b8e5-5b7c9be446ab");
                System.Action btnAc = () =>
                {
                    GameObject bed = rm.AddNewFurniture(bedBtn, null, null, "", null, "");
                    bed.GetComponent<Furniture>().ByRoom = rm;
                    bed.GetComponent<Furniture>().Floors = rm.GetFloorList();
                    bed.GetComponent<Furniture>().Walls = rm.GetWallList();
                    bed.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                    bed.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                    bed.GetComponent<Furniture>().PromptSet = "Bed";
                    bds.Bed = bed;
                    bed.transform.position = new Vector3(float.Parse(ba["Bed"]["Position"]["x"]), float.Parse(ba["Bed"]["Position"]["y"]), float.Parse(ba["Bed"]["Position"]["z"]));
                    bed.transform.rotation = Quaternion.Euler(float.Parse(ba["Bed"]["Rotation"]["x"]), float.Parse(ba["Bed"]["Rotation"]["y"]), float.Parse(ba["Bed"]["Rotation"]["z"]));
                    bed.transform.localScale = new Vector3(float.Parse(ba["Bed"]["Scale"]["x"]), float.Parse(ba["Bed"]["Scale"]["y"]), float.Parse(ba["Bed"]["Scale"]["z"]));
                };
                FunctionController.StartCoroutine(bedBtn.DownloadFurntiure(btnAc, true));
            }
            if (ba["Table"] != null) 
            {
                GameObject table = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Desk"));
                bds.Table = table;
                table.GetComponent<Furniture>().ByRoom = rm;
                table.GetComponent<Furniture>().Floors = rm.GetFloorList();
                table.GetComponent<Furniture>().Walls = rm.GetWallList();
                table.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                table.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                table.GetComponent<Furniture>().PromptSet = "Desk";

                table.transform.position = new Vector3(float.Parse(ba["Table"]["Position"]["x"]), float.Parse(ba["Table"]["Position"]["y"]), float.Parse(ba["Table"]["Position"]["z"]));
                table.transform.rotation = Quaternion.Euler(float.Parse(ba["Table"]["Rotation"]["x"]), float.Parse(ba["Table"]["Rotation"]["y"]), float.Parse(ba["Table"]["Rotation"]["z"]));
                table.transform.localScale = new Vector3(float.Parse(ba["Table"]["Scale"]["x"]), float.Parse(ba["Table"]["Scale"]["y"]), float.Parse(ba["Table"]["Scale"]["z"]));
            }
            if (ba["Sit"] != null) 
            {
                GameObject chair = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Chair"));
                bds.Sit = chair;
                chair.GetComponent<Furniture>().ByRoom = rm;
                chair.GetComponent<Furniture>().Floors = rm.GetFloorList();
                chair.GetComponent<Furniture>().Walls = rm.GetWallList();
                chair.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                chair.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                chair.GetComponent<Furniture>().PromptSet = "chair";
               

                chair.transform.position = new Vector3(float.Parse(ba["Sit"]["Position"]["x"]), float.Parse(ba["Sit"]["Position"]["y"]), float.Parse(ba["Sit"]["Position"]["z"]));
                chair.transform.rotation = Quaternion.Euler(float.Parse(ba["Sit"]["Rotation"]["x"]), float.Parse(ba["Sit"]["Rotation"]["y"]), float.Parse(ba["Sit"]["Rotation"]["z"]));
                chair.transform.localScale = new Vector3(float.Parse(ba["Sit"]["Scale"]["x"]), float.Parse(ba["Sit"]["Scale"]["y"]), float.Parse(ba["Sit"]["Scale"]["z"]));

            }
            // Bedroom "Cabinet" uses the same Sideboard-typed catalogue item as the living room's
            // CCabinet, but is labelled Wardrobe once it has been placed.
            if (ba["Cabinet"] != null) 
            {
                FurnitureBtn cabinetBtn = new FurnitureBtn();
                cabinetBtn.Type = "Sideboard";
                cabinetBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_21e594bf-3318-4ddb-8e75-fb63c4ff891b");
                System.Action btnAc = () =>
                {
                    GameObject cabinet = rm.AddNewFurniture(cabinetBtn, null, null, "", null, "");
                   
                    bds.Cabinet = cabinet;
                    cabinet.transform.position = new Vector3(float.Parse(ba["Cabinet"]["Position"]["x"]), float.Parse(ba["Cabinet"]["Position"]["y"]), float.Parse(ba["Cabinet"]["Position"]["z"]));
                    cabinet.transform.rotation = Quaternion.Euler(float.Parse(ba["Cabinet"]["Rotation"]["x"]), float.Parse(ba["Cabinet"]["Rotation"]["y"]), float.Parse(ba["Cabinet"]["Rotation"]["z"]));
                    cabinet.transform.localScale = new Vector3(float.Parse(ba["Cabinet"]["Scale"]["x"]), float.Parse(ba["Cabinet"]["Scale"]["y"]), float.Parse(ba["Cabinet"]["Scale"]["z"]));
                    cabinet.GetComponent<Furniture>().PromptSet = "Wardrobe";

                };
                FunctionController.StartCoroutine(cabinetBtn.DownloadFurntiure(btnAc, true));

            }
            bedRmSets.Add(bds);
        }
        
    }
    /// <summary>
    /// Heuristic living-room layout. It picks the widest wall run, backs the sofa onto one of its
    /// segments and hangs a painting above it. It stands the TV cabinet, and a TV when a wall was
    /// found, on the opposite side, and sets the coffee table between sofa and cabinet. The dining
    /// table goes on the best side wall, reached by sideways rays, and a ceiling light is hung
    /// above it. Sizes come from each prefab's MeshFilter mesh bounds, which are in the mesh's own
    /// units before scaling.
    /// </summary>
    private void DesignLivingroom()
    {
        Room rm = DesignFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom);
        List<LinedWalls> walllines = GenLinedWall(rm);

        // With no wall groups, the method returns before anything is created and without setting
        // FinishLiving.
        if (walllines.Count == 0)
        {
            Debug.Log("");
            return;
        }
        // Bit masks selecting only layer 10 and only layer 11. Every wall raycast below passes the
        // first mask, so only colliders on that layer can be hit; the second is used only for the
        // upward ceiling cast.
        int wallLayer = (1 << 10);
        int groundLayer = (1 << 11);

        // First choice is the widest group with no door, no window and no split segment. If every
        // group is excluded, the widest group of any kind is used.
        LinedWalls pickedLinedWall2 = GetWidestWall(walllines, true, true);
        if (pickedLinedWall2 == null)
        {
            pickedLinedWall2 = GetWidestWall(walllines, false, false);
        }

        RaycastHit Hit = new RaycastHit();
        RaycastHit doorHit = new RaycastHit();

        GameObject wallObj = null;

        GameObject sofa = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Sofa"));
        FurnitureBtn sofaBtn = new FurnitureBtn();
        sofa.GetComponent<Furniture>().ByRoom = rm;
        sofa.GetComponent<Furniture>().Floors = rm.GetFloorList();
        sofa.GetComponent<Furniture>().Walls = rm.GetWallList();
        sofa.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        sofa.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Sofa";
        sofa.GetComponent<Furniture>().PromptSet = "Sofa";
        sofa.GetComponent<Furniture>().IsPreset = true;
        LivSet.Sofa = sofa;
        // The sofa faces along the chosen group's shared HitData normal, the value GenLinedWall
        // grouped the walls by.
        sofa.transform.forward = pickedLinedWall2.Direction;
        float sofaCastDist = 0f;
        Wall pickedWall = null;
        // Each segment of the group casts up to 5 m along its normal, and the segment whose ray
        // travels farthest to a wall in a door- and window-free, unsplit group wins. Example:
        // segment A reaches a plain wall at 3.2 m and segment B a door wall at 4 m. B is rejected
        // by the lookup, so A is chosen and sofaCastDist becomes 3.2.
        foreach (var wall in pickedLinedWall2.Walllist)
        {
            if (Physics.Raycast(wall.HitData.point, wall.HitData.normal, out Hit, 5f, wallLayer))
            {
                LinedWalls hitLinedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);

                // wallObj and doorHit record the wall on the far side. That hit point later
                // anchors the TV cabinet and the TV.
                if (Hit.distance > sofaCastDist && hitLinedWall != null)
                {
                    sofaCastDist = Hit.distance;
                    pickedWall = wall;
                    wallObj = Hit.transform.gameObject;
                    doorHit = Hit;
                }
            }
        }
        if (pickedWall != null)
        {
            Debug.LogError("Picked wall = "+ pickedWall.ByObject.name);
            // Only x and z move to the wall point; y keeps the prefab's instantiated height.
            sofa.transform.position = new Vector3(pickedWall.HitData.point.x, sofa.transform.position.y, pickedWall.HitData.point.z);
        }
        else
        {
            // Reached when no segment's ray hit a qualifying wall within 5 m. The sofa then sits
            // at the widest segment of the chosen group.
            pickedWall = GetWidestWallByLinedWall(pickedLinedWall2);
            sofa.transform.position = new Vector3(pickedWall.HitData.point.x, sofa.transform.position.y, pickedWall.HitData.point.z);
        }

        FurnitureBtn wallstand = new FurnitureBtn();
        wallstand.Type = "Wall Object";
        wallstand.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_742502c7-d7da-426c-938f-969c75975f64");
        // The painting callback runs when the download finishes. It places the piece on the sofa's
        // wall segment at a fixed height of 1.7, facing along that segment's normal. pickedWall is
        // not reassigned after this point, so the captured value is final.
        System.Action btnAc = () =>
        {
            GameObject Wallstand = rm.AddNewFurniture(wallstand, null, null, "", null, "wall");
            LivSet.Painting = Wallstand;
            Wallstand.transform.position = new Vector3(pickedWall.HitData.point.x, 1.7f, pickedWall.HitData.point.z);
            Wallstand.transform.forward = pickedWall.HitData.normal;
            Wallstand.GetComponent<Furniture>().ByRoom = rm;
            Wallstand.GetComponent<Furniture>().Floors = rm.GetFloorList();
            Wallstand.GetComponent<Furniture>().Walls = rm.GetWallList();
            Wallstand.GetComponent<Furniture>().IsPreset = true;
        };
        FunctionController.StartCoroutine(wallstand.DownloadFurntiure(btnAc, true));

        // wallObj and sofaCastDist are only ever set together, so when wallObj is null
        // sofaCastDist is still 0. This retry casts once more from the chosen segment and accepts
        // a hit on any wall group, with no door or window filter.
        if (wallObj == null)
        {
            if (Physics.Raycast(pickedWall.HitData.point, pickedWall.HitData.normal, out Hit, 5f, wallLayer))
            {
                LinedWalls hitLinedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);

                if (Hit.distance > sofaCastDist && hitLinedWall != null)
                {
                   
                    wallObj = Hit.transform.gameObject;
                    doorHit = Hit;
                }
            }
        }


        // Translate reads its vector in local space by default, so the wall normal is first
        // converted with InverseTransformDirection. The sofa then moves half its mesh depth off
        // the wall. Example: a mesh depth of 0.9 moves it 0.45, so the back rests on the wall
        // point instead of straddling it.
        sofa.transform.Translate(sofa.transform.InverseTransformDirection(pickedWall.HitData.normal) * (sofa.GetComponent<MeshFilter>().mesh.bounds.size.z / 2f));

        

        // The TV cabinet faces opposite to the sofa and is set at the far-wall hit. It is then
        // moved half its own depth back along the reversed normal, toward the sofa, so its back
        // touches that wall.
        GameObject Wallstanf = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_TVCabinet"));
        Wallstanf.GetComponent<Furniture>().ByRoom = rm;
        Wallstanf.GetComponent<Furniture>().Floors = rm.GetFloorList();
        Wallstanf.GetComponent<Furniture>().Walls = rm.GetWallList();
        Wallstanf.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        Wallstanf.GetComponent<Furniture>().FollowFurnitureBtn.Type = "TV Stand";
        Wallstanf.GetComponent<Furniture>().PromptSet = "TV Cabinet";
        Wallstanf.GetComponent<Furniture>().IsPreset = true;
        LivSet.TVStand = Wallstanf;
        Wallstanf.transform.forward = -sofa.transform.forward;
        // When no far wall was found, doorHit is still a default RaycastHit with a zero point, but
        // the branch below then overrides this position.
        Wallstanf.transform.position = new Vector3(doorHit.point.x, Wallstanf.transform.position.y, doorHit.point.z);
        Wallstanf.transform.Translate(Wallstanf.transform.InverseTransformDirection(-pickedWall.HitData.normal) * (Wallstanf.GetComponent<MeshFilter>().mesh.bounds.size.z / 2f));

        Vector3 tvstandsize = sofa.GetComponent<MeshFilter>().mesh.bounds.size;
        Vector3 tvstandsize2 = Wallstanf.GetComponent<MeshFilter>().mesh.bounds.size;

        // With no far wall, the cabinet is set at the sofa and moved by 1.5 plus the sofa's half
        // depth. Example: extents.z of 0.45 gives 1.95. Translate reads the sofa's forward vector
        // in the cabinet's own local axes, because it defaults to Space.Self.
        if (wallObj == null)
        {
            Wallstanf.transform.position = sofa.transform.position;
            Wallstanf.transform.Translate(sofa.transform.forward * (1.5f + sofa.GetComponent<MeshFilter>().mesh.bounds.extents.z));
        }
        else
        {
            // Only when a far wall exists is a TV downloaded and hung there at height 2, facing
            // back into the room against the chosen segment's normal.
            FurnitureBtn tvb = new FurnitureBtn();
            tvb.Type = "Wall Object";
            tvb.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_0f6ad8c1-adc7-4b51-a3b3-01400142e30c");
            System.Action fbtnAc = () =>
            {
                GameObject TV = rm.AddNewFurniture(tvb, null, null, "", null, "wall");
                LivSet.TV = TV;
                TV.transform.forward = -pickedWall.HitData.normal;
                TV.transform.position = new Vector3(doorHit.point.x, 2f, doorHit.point.z);
                TV.GetComponent<Furniture>().PromptSet = "";
            };
            FunctionController.StartCoroutine(tvb.DownloadFurntiure(fbtnAc, true));
        }



        // The coffee table starts at the sofa's position, faces the sofa, and moves along the wall
        // normal by half its depth, plus half the sofa's depth, plus 0.1. Example: depths of 0.6
        // and 0.9 give 0.3 + 0.45 + 0.1 = 0.85.
        GameObject Table = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_TeaTable"));
        Table.GetComponent<Furniture>().ByRoom = rm;
        Table.GetComponent<Furniture>().Floors = rm.GetFloorList();
        Table.GetComponent<Furniture>().Walls = rm.GetWallList();
        Table.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        Table.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Coffee Table";
        Table.GetComponent<Furniture>().PromptSet = "Coffee Table";
        Table.GetComponent<Furniture>().IsPreset = true;
        LivSet.TeaTable = Table;
        Table.transform.position = sofa.transform.position;
        Table.transform.forward = -sofa.transform.forward;

        
        Table.transform.Translate(Table.transform.InverseTransformDirection(pickedWall.HitData.normal) * (Table.GetComponent<MeshFilter>().mesh.bounds.size.z / 2f + sofa.GetComponent<MeshFilter>().mesh.bounds.size.z / 2f + 0.1f));

        GameObject DinningTable = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_DinningTable"));

       
        GameObject checkedDinWall = null;
        RaycastHit wallHit = new RaycastHit();
        bool checkLastHalf = false;
        float castDist = 0f;


        // Ray origins for the dining-wall search: the cabinet, sofa and coffee-table positions,
        // each lowered or raised to a height of 0.5.
        Vector3 located_tvstand = new Vector3(Wallstanf.transform.position.x, 0.5f, Wallstanf.transform.position.z);
        Vector3 locate_sofa = new Vector3(sofa.transform.position.x, 0.5f, sofa.transform.position.z);
        Vector3 located_table = new Vector3(Table.transform.position.x, 0.5f, Table.transform.position.z);
        LinedWalls linedWall = null;
        // The dining-wall search casts left and right from the cabinet and the sofa, and from the
        // coffee table only when those found nothing. It keeps the hit with the largest distance
        // minus the caster's half width, on a group wider than 1. The first pass excludes groups
        // with doors, windows or splits; if nothing is found, one unfiltered pass follows. The
        // loop therefore runs at most twice.
        do
        {
            if (Physics.Raycast(located_tvstand, Wallstanf.transform.right, out Hit, Mathf.Infinity, wallLayer))
            {
                linedWall = null;
                if (!checkLastHalf)
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                }
                else
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                }

                // The score is the distance to the wall minus the caster's half width. Example:
                // the sofa's half width is 1.0 and its ray hits at 3.5, scoring 2.5; the cabinet's
                // half width is 0.8 and its ray hits at 2.9, scoring 2.1. The sofa's hit is kept.
                if ((Hit.distance - Wallstanf.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                {
                    wallHit = Hit;
                    checkedDinWall = Hit.transform.gameObject;
                    castDist = (Hit.distance - Wallstanf.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                }
            }
            linedWall = null;
            if (Physics.Raycast(located_tvstand, -Wallstanf.transform.right, out Hit, Mathf.Infinity, wallLayer))
            {
                linedWall = null;
                if (!checkLastHalf)
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                }
                else
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                }

                if ((Hit.distance - Wallstanf.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                {
                    wallHit = Hit;
                    checkedDinWall = Hit.transform.gameObject;
                    castDist = (Hit.distance - Wallstanf.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                }
            }
            linedWall = null;

            if (Physics.Raycast(locate_sofa, sofa.transform.right, out Hit, Mathf.Infinity, wallLayer))
            {
                linedWall = null;
                if (!checkLastHalf)
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                }
                else
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                }

                if ((Hit.distance - sofa.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                {
                    wallHit = Hit;
                    checkedDinWall = Hit.transform.gameObject;
                    castDist = (Hit.distance - sofa.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                }
            }
            linedWall = null;
            if (Physics.Raycast(locate_sofa, -sofa.transform.right, out Hit, Mathf.Infinity, wallLayer))
            {
                linedWall = null;
                if (!checkLastHalf)
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                }
                else
                {
                    linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                }

                if ((Hit.distance - sofa.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                {
                    wallHit = Hit;
                    checkedDinWall = Hit.transform.gameObject;
                    castDist = (Hit.distance - sofa.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                }
            }
            linedWall = null;

            // The coffee table's rays are a fallback, used only when neither the cabinet nor the
            // sofa found a wall in this pass.
            if (checkedDinWall == null)
            {
                if (Physics.Raycast(located_table, Table.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    linedWall = null;
                    if (!checkLastHalf)
                    {
                        linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                    }
                    else
                    {
                        linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                    }

                    if ((Hit.distance - Table.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                    {
                        wallHit = Hit;
                        checkedDinWall = Hit.transform.gameObject;
                        castDist = (Hit.distance - Table.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                    }
                }
                linedWall = null;
                if (Physics.Raycast(located_table, -Table.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    linedWall = null;
                    if (!checkLastHalf)
                    {
                        linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);
                    }
                    else
                    {
                        linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, false, false);
                    }

                    if ((Hit.distance - Table.GetComponent<MeshFilter>().mesh.bounds.extents.x) > castDist && linedWall != null && linedWall.GetTotalWidth() > 1f)
                    {
                        wallHit = Hit;
                        checkedDinWall = Hit.transform.gameObject;
                        castDist = (Hit.distance - Table.GetComponent<MeshFilter>().mesh.bounds.extents.x);
                    }
                }
                linedWall = null;
            }

            // The first empty pass switches to the unfiltered pass. Any other outcome leaves the
            // loop: a wall was found, or the unfiltered pass also found none.
            if (checkedDinWall == null && !checkLastHalf)
            {
                Debug.LogError("checkedDinWall == null reCheck");
                checkLastHalf = true;
            }
            else
            {
                break;
            }
            


        } while (true);

        LivSet.DiningTable = DinningTable;
        DinningTable.GetComponent<Furniture>().ByRoom = rm;
        DinningTable.GetComponent<Furniture>().Floors = rm.GetFloorList();
        DinningTable.GetComponent<Furniture>().Walls = rm.GetWallList();
        DinningTable.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        DinningTable.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
        DinningTable.GetComponent<Furniture>().PromptSet = "Dining Table";
        DinningTable.GetComponent<Furniture>().IsPreset = true;
        // The dining table stands at the chosen wall point with its local right axis along the
        // wall normal. It is then pushed out by half its mesh width (size.x / 2, for example 0.8
        // for a width of 1.6) so that its side meets the wall.
        DinningTable.transform.position = new Vector3(wallHit.point.x, DinningTable.transform.position.y, wallHit.point.z);
        DinningTable.transform.right = wallHit.normal;
        DinningTable.transform.Translate(DinningTable.transform.InverseTransformDirection(wallHit.normal) * (DinningTable.GetComponent<MeshFilter>().mesh.bounds.size.x / 2f));

        
        Vector3 locDown = new Vector3(DinningTable.transform.position.x, 0.2f, DinningTable.transform.position.z);


        GameObject PosRef = new GameObject("Posref");
        PosRef.transform.position = locDown;
        // Clearance check to the front and back of the table from a point at height 0.2. When a
        // wall is closer than half the table's depth plus 0.3, the table shifts by the shortfall.
        // Example: extents.z of 0.5 and a hit at 0.6 give 0.5 + 0.3 − 0.6 = 0.2. The vector passed
        // is a world axis read in local space, since Translate defaults to Space.Self.
        if (Physics.Raycast(locDown, DinningTable.transform.forward, out Hit, Mathf.Infinity, wallLayer))
        {
            if (Hit.distance < (DinningTable.GetComponent<MeshFilter>().mesh.bounds.extents.z + 0.3f))
            {
                DinningTable.transform.Translate(-DinningTable.transform.right * (DinningTable.GetComponent<MeshFilter>().mesh.bounds.extents.z - Hit.distance + 0.3f));
            }
        }
        if (Physics.Raycast(locDown, -DinningTable.transform.forward, out Hit, Mathf.Infinity, wallLayer))
        {
            if (Hit.distance < (DinningTable.GetComponent<MeshFilter>().mesh.bounds.extents.z + 0.3f))
            {
                DinningTable.transform.Translate(DinningTable.transform.right * (DinningTable.GetComponent<MeshFilter>().mesh.bounds.extents.z - Hit.distance + 0.3f));
            }
        }

        // The chairs here stay children of the table, so they follow any later move of the table.
        GameObject cr1 = DinningTable.transform.GetChild(0).gameObject;
        GameObject cr2 = DinningTable.transform.GetChild(1).gameObject;
        GameObject cr3 = DinningTable.transform.GetChild(2).gameObject;
        GameObject cr4 = DinningTable.transform.GetChild(3).gameObject;


        cr1.GetComponent<Furniture>().ByRoom = rm;
        cr1.GetComponent<Furniture>().Floors = rm.GetFloorList();
        cr1.GetComponent<Furniture>().Walls = rm.GetWallList();
        cr1.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        cr1.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
        cr1.GetComponent<Furniture>().PromptSet = "Dining Chair";
        cr1.GetComponent<Furniture>().GetComponent<Furniture>().IsPreset = true;

        cr2.GetComponent<Furniture>().ByRoom = rm;
        cr2.GetComponent<Furniture>().Floors = rm.GetFloorList();
        cr2.GetComponent<Furniture>().Walls = rm.GetWallList();
        cr2.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        cr2.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
        cr2.GetComponent<Furniture>().PromptSet = "Dining Chair";
        cr2.GetComponent<Furniture>().GetComponent<Furniture>().IsPreset = true;

        cr3.GetComponent<Furniture>().ByRoom = rm;
        cr3.GetComponent<Furniture>().Floors = rm.GetFloorList();
        cr3.GetComponent<Furniture>().Walls = rm.GetWallList();
        cr3.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        cr3.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
        cr3.GetComponent<Furniture>().PromptSet = "Dining Chair";
        cr3.GetComponent<Furniture>().GetComponent<Furniture>().IsPreset = true;

        cr4.GetComponent<Furniture>().ByRoom = rm;
        cr4.GetComponent<Furniture>().Floors = rm.GetFloorList();
        cr4.GetComponent<Furniture>().Walls = rm.GetWallList();
        cr4.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        cr4.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
        cr4.GetComponent<Furniture>().GetComponent<Furniture>().IsPreset = true;
        cr4.GetComponent<Furniture>().PromptSet = "Dining Chair";

        // An upward ray from the table's position, on the layer-11 mask, decides whether a ceiling
        // light is hung. The callback reads Hit when it runs, and nothing later in this method
        // reassigns Hit, so it still holds this hit.
        if(Physics.Raycast(DinningTable.transform.position, Vector3.up, out Hit,  Mathf.Infinity, groundLayer))
        {

            FurnitureBtn Dclb = new FurnitureBtn();
            Dclb.Type = "Ceiling Object";
            Dclb.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_f8a38bae-838d-4661-9998-228475d44bda");
            System.Action dclp = () =>
            {
                GameObject dinningCeilingLight = rm.AddNewFurniture(Dclb, null, null, "", null, "ceiling");
                LivSet.DinningCeilingLight = dinningCeilingLight;
                dinningCeilingLight.transform.position = Hit.point;
                dinningCeilingLight.GetComponent<Furniture>().PromptSet = "";
            };
            FunctionController.StartCoroutine(Dclb.DownloadFurntiure(dclp, true));
        }

        // Chairs are recorded in child order, which JsonOutput and ResetFurniturePos both rely on.
        LivSet.DiningChair.Add(cr1);
        LivSet.DiningChair.Add(cr2);
        LivSet.DiningChair.Add(cr3);
        LivSet.DiningChair.Add(cr4);

        // Set once the synchronous placement is done; the painting, TV and ceiling-light downloads
        // may still be pending.
        this.FinishLiving = true;
        Debug.Log("");
    }
    /// <summary>
    /// Kitchen layout, run as a coroutine, though all of its work happens before its single final
    /// yield. One cabinet is set against the widest wall run without a door, then stretched in x to
    /// span the two side walls and centred between them.
    /// </summary>
    private IEnumerator DesignKitchen()
    {
        Room kit = DesignFlat.GetRoomByType(Room.RoomTypeEnum.Kitchen);
        List<LinedWalls> walllines = GenLinedWall(kit);
        Debug.Log("rm.WallList "+ kit.WallList.Count);
        Debug.Log("LinedWallGroup " + walllines.Count);
        int wallLayer = (1 << 10);

        // With only the first flag set, doors are excluded but windows and split groups are not.
        // If no door-free group has any width, the widest group of any kind is used.
        LinedWalls pickedLinedWall2 = GetWidestWall(walllines, true);
        if (pickedLinedWall2 == null)
        {
           pickedLinedWall2 = GetWidestWall(walllines, false);
        }




        RaycastHit Hit = new RaycastHit();

        GameObject cabinet = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Kitchen_Cabinet_2"));
        FurnitureBtn cabinetBtn = new FurnitureBtn();
        cabinet.GetComponent<Furniture>().ByRoom = kit;
        cabinet.GetComponent<Furniture>().Floors = kit.GetFloorList();
        cabinet.GetComponent<Furniture>().Walls = kit.GetWallList();
        cabinet.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
        cabinet.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Sideboard";
        cabinet.GetComponent<Furniture>().PromptSet = "Sideboard";
        cabinet.GetComponent<Furniture>().IsPreset = true;
        cabinet.transform.forward = pickedLinedWall2.Direction;
        kitchenSet.Cabinet = cabinet;
        float cabnetCastDist = 0f;
        Wall pickedWall = null;
        // The same farthest-opposite-wall selection as for the sofa, using the strict door-,
        // window- and split-free lookup on the hit wall.
        foreach (var wall in pickedLinedWall2.Walllist)
        {
            if (Physics.Raycast(wall.HitData.point, wall.HitData.normal, out Hit, 5f, wallLayer))
            {
                LinedWalls linedWall = SreachLinedWallByWall(walllines, Hit.transform.gameObject, true, true);

                if (Hit.distance > cabnetCastDist && linedWall != null)
                {
                    cabnetCastDist = Hit.distance;
                    pickedWall = wall;
                }
            }
        }
        if(pickedWall != null)
        {
            cabinet.transform.position = new Vector3(pickedWall.HitData.point.x, cabinet.transform.position.y, pickedWall.HitData.point.z);
        }
        else
        {
            pickedWall = GetWidestWallByLinedWall(pickedLinedWall2);
            cabinet.transform.position = new Vector3(pickedWall.HitData.point.x, cabinet.transform.position.y, pickedWall.HitData.point.z);
        }
        
        // Moves the cabinet half its mesh depth away from the wall along the normal, so that its
        // back sits on the wall.
        cabinet.transform.Translate(cabinet.transform.InverseTransformDirection(pickedWall.HitData.normal) * (cabinet.GetComponent<MeshFilter>().mesh.bounds.size.z / 2f));

        // Side rays of up to 10 in each direction. Their bool results are not checked, so a ray
        // that misses leaves its hit at the default zero point.
        Physics.Raycast(cabinet.transform.position, -cabinet.transform.right, out RaycastHit hit1, 10, wallLayer);
        Physics.Raycast(cabinet.transform.position, cabinet.transform.right, out RaycastHit hit2, 10, wallLayer);

        // The new x scale is the wall-to-wall gap divided by the mesh width. Example: side walls
        // 3.0 apart and a mesh width of 1.2 give a scale of 2.5, so the cabinet spans the gap
        // exactly.
        float dist = Vector3.Distance(hit1.point, hit2.point) / cabinet.GetComponent<MeshFilter>().mesh.bounds.size.x;
        Vector3 scale = cabinet.transform.localScale;
        scale.x = dist;
        cabinet.transform.localScale = scale;

        // Centres the cabinet midway between the two side hits in x and z, keeping its height.
        // localPosition equals world position here because the cabinet was instantiated without a
        // parent.
        Vector3 pos = cabinet.transform.localPosition;
        pos.x = (Vector3.Lerp(hit1.point, hit2.point, 0.5f).x);
        pos.z = (Vector3.Lerp(hit1.point, hit2.point, 0.5f).z);
        cabinet.transform.localPosition = pos;
        yield return null;
    }

    /// <summary>
    /// Scans the flat's PresetJSON entries in order and returns the first one whose "room" matches
    /// roomname and whose "type" matches type. For "Basin", an entry with an empty type also
    /// matches, and whichever of the two comes first wins. It returns null when there is no
    /// PresetJSON or no entry matches.
    /// </summary>
    private JSONObject GetPresetPosition(string roomname, string type)
    {
        Debug.LogError(roomname);

        if(_designFlat.PresetJSON != null)
        {
            foreach (var item in _designFlat.PresetJSON)
            {
                JSONObject roomData = (JSONObject)item;
                if (roomData["room"] == roomname)
                {
                    if (roomData["type"] == type)
                    {
                        return roomData;
                    }
                    else if (type == "Basin" && roomData["type"] == "")
                    {
                        return roomData;
                    }

                }

            }
        }
        

        return null;
    }

    /// <summary>
    /// Bathroom layout for every room whose TypeName equals the literal below. For each it places a
    /// tub and a toilet, applies PresetJSON overrides, then downloads a basin whose callback places
    /// it and records the room's set. The coroutine waits 1 s after each room of the flat, bathroom
    /// or not, and 1 s more before setting FinishBathroom.
    /// </summary>
    private IEnumerator DesignBathroom()
    {
        if(_designFlat.PresetJSON != null)
        {
            Debug.Log(_designFlat.PresetJSON);
        }

        

        foreach (Room rm in DesignFlat.GetRooms())
        {
            if (rm.TypeName == "浴室")
            {
                // num is the room list's count minus this room's index. Example: with five rooms,
                // index 0 gives 5, "Room_05", and index 4 gives 1, "Room_01". The two-digit format
                // pads single digits, and GetPresetPosition looks up preset entries by this name.
                int num = Mathf.Abs((DesignFlat.GetRooms().IndexOf(rm) - DesignFlat.GetRooms().Count));
                string rmname = "Room_" + string.Format("{0:00}", num);
                BathroomDesignedSet bds = new BathroomDesignedSet();
                bds.RoomName = rm.RoomName;

                List<LinedWalls> LinedWallGroup = GenLinedWall(rm);
                // break leaves the whole foreach, so later rooms are not designed either; the
                // method still goes on to wait and set FinishBathroom.
                if(LinedWallGroup.Count == 0)
                {
                    break;
                }
                RaycastHit Hit;


                GameObject tub = null;
                GameObject toilet = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Toilet"));
                bds.Toilet = toilet;
                toilet.GetComponent<Furniture>().ByRoom = rm;
                toilet.GetComponent<Furniture>().Floors = rm.GetFloorList();
                toilet.GetComponent<Furniture>().Walls = rm.GetWallList();
                toilet.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                toilet.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Toilet";
                toilet.GetComponent<Furniture>().PromptSet = "Toilet";
                toilet.GetComponent<Furniture>().IsPreset = true;

                GameObject bscn = null;
                FurnitureBtn tubBtn = new FurnitureBtn();
                tubBtn.Type = "Tub";
                FurnitureBtn toilletBtn = new FurnitureBtn();
                FurnitureBtn basinBtn = new FurnitureBtn();
                basinBtn.Type = "Basin";
                tubBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_81d5d84f-2cb4-4806-a966-a74ed22adbe8");
                toilletBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_c5f223a8-9681-4509-857e-a983ac55840b");
                basinBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_2d289dcd-31c2-4359-82cf-0f1c0cdc8ca1");


                tub = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Stand Bath Area"));
                bds.Tub = tub;
                tub.GetComponent<Furniture>().ByRoom = rm;
                tub.GetComponent<Furniture>().Floors = rm.GetFloorList();
                tub.GetComponent<Furniture>().Walls = rm.GetWallList();
                tub.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                tub.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Tub";
                tub.GetComponent<Furniture>().PromptSet = "Shower cubicle";
                tub.GetComponent<Furniture>().IsPreset = true;

                int wallLayer = (1 << 10);
                // The wall run is chosen like the living room's, with a further fallback to the
                // first group. The tub is then anchored on that group's widest segment.
                LinedWalls pickedLinedWall2 = GetWidestWall(LinedWallGroup, true, true);
                if (pickedLinedWall2 == null)
                {
                    pickedLinedWall2 = GetWidestWall(LinedWallGroup, false, false);
                }
                if (pickedLinedWall2 == null)
                {
                    pickedLinedWall2 = LinedWallGroup[0];
                }
                Wall pickedWall2 = GetWidestWallByLinedWall(pickedLinedWall2);

                // The tub faces along the segment's normal, sits at floor height 0.05 and moves
                // 0.4 along its forward axis.
                tub.transform.forward = pickedWall2.HitData.normal;
                tub.transform.position = new Vector3(pickedWall2.HitData.point.x, 0.05f, pickedWall2.HitData.point.z);
                tub.transform.Translate(tub.transform.forward * 0.4f);

                bool isHead = false;
                RaycastHit headHit = new RaycastHit();
                RaycastHit tailHit = new RaycastHit();
                // Casts sideways from the tub to find the wall it will sit beside. The left hit is
                // preferred when it lands on any wall group; otherwise the right hit is used.
                if (Physics.Raycast(tub.transform.position, -tub.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                    {
                        isHead = true;
                        headHit = Hit;
                    }
                }
                if (Physics.Raycast(tub.transform.position, tub.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                    {
                        tailHit = Hit;
                    }
                }

                // If neither side ray hit a grouped wall, tubHit is a default RaycastHit with zero
                // point and normal.
                RaycastHit tubHit;
                if (isHead)
                    tubHit = headHit;
                else
                    tubHit = tailHit;


                // The toilet starts at the tub's side wall, facing that wall's normal and nudged
                // 0.1. The side search below may replace this position.
                toilet.transform.forward = tubHit.normal;
                toilet.transform.position = new Vector3(tubHit.point.x, 0.05f, tubHit.point.z);
                toilet.transform.Translate(-tubHit.normal * 0.1f);

                // A value of -1 marks a side with no usable wall. The right side counts only when
                // its wall group is not split. On the left, a split group records the fixed value
                // 3 with no hit point.
                float distCheck = -1;
                float distCheck1 = -1;
                RaycastHit pair1 = new RaycastHit();
                RaycastHit pair2 = new RaycastHit();
                if (Physics.Raycast(toilet.transform.position, toilet.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false).IsSplitedWall == false)
                    {
                        distCheck = Hit.distance;
                        pair1 = Hit;
                    }

                }
                if (Physics.Raycast(toilet.transform.position, -toilet.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                    {
                        if (!SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false).IsSplitedWall)
                        {
                            distCheck1 = Hit.distance;
                            pair2 = Hit;
                        }
                        else
                        {
                            distCheck1 = 3;
                        }
                    }
                }

                // The nearer valid side wins. Example: right 1.2 and left 2.0 puts the toilet
                // against the right wall. Right -1 and left 0.8 puts it against the left wall.
                // When neither branch applies, it goes back to the tub's side wall.
                if (distCheck <= distCheck1 && distCheck >= 0)
                {
                    tubHit = pair1;
                    toilet.transform.forward = pair1.normal;
                    toilet.transform.position = new Vector3(pair1.point.x, 0.05f, pair1.point.z);

                }
                else if (distCheck1 <= distCheck && distCheck1 >= 0)
                {
                    tubHit = pair2;
                    toilet.transform.forward = pair2.normal;
                    toilet.transform.position = new Vector3(pair2.point.x, 0.05f, pair2.point.z);
                }
                else
                {
                    toilet.transform.forward = tubHit.normal;
                    toilet.transform.position = new Vector3(tubHit.point.x, 0.05f, tubHit.point.z);
                }
                // A final 0.02 nudge along the chosen wall's normal.
                toilet.transform.Translate(tubHit.normal * 0.02f);


                // Keeps the toilet's body clear of the side walls. If a wall is closer than half
                // the toilet's width, it moves away by the overlap plus 0.1. Example: extents.x of
                // 0.25 and a wall at 0.1 give 0.25 − 0.1 + 0.1 = 0.25.
                if (Physics.Raycast(toilet.transform.position, toilet.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (Hit.distance < toilet.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                    {
                        toilet.transform.Translate(toilet.transform.InverseTransformDirection(-toilet.transform.right) * (toilet.GetComponent<MeshFilter>().mesh.bounds.extents.x - System.Math.Abs(Hit.distance) + 0.1f));
                    }
                }
                if (Physics.Raycast(toilet.transform.position, -toilet.transform.right, out Hit, Mathf.Infinity, wallLayer))
                {
                    if (Hit.distance < toilet.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                    {
                        toilet.transform.Translate(toilet.transform.InverseTransformDirection(toilet.transform.right) * (toilet.GetComponent<MeshFilter>().mesh.bounds.extents.x - System.Math.Abs(Hit.distance) + 0.1f));
                    }
                }


                // A matching PresetJSON entry overrides only x, z and the y rotation; height and
                // the other rotation axes keep the computed values.
                JSONObject theJsonSet = GetPresetPosition(rmname, "Toilet");
                if(theJsonSet != null)
                {
                    float toilet_x = theJsonSet["position"]["x"].AsFloat;
                    float toilet_z = theJsonSet["position"]["z"].AsFloat;
                    float toilet_roty = theJsonSet["rotation"]["y"].AsFloat;
                    toilet.transform.position = new Vector3(toilet_x, toilet.transform.position.y, toilet_z);
                    Vector3 rot = toilet.transform.eulerAngles;
                    rot.y = toilet_roty;
                    toilet.transform.eulerAngles = rot;
                }
               
                JSONObject theJsonSet2 = GetPresetPosition(rmname, "Tub");
                if (theJsonSet2 != null)
                {
                    float tub_x = theJsonSet2["position"]["x"].AsFloat;
                    float tub_z = theJsonSet2["position"]["z"].AsFloat;
                    float tub_roty = theJsonSet2["rotation"]["y"].AsFloat;
                    tub.transform.position = new Vector3(tub_x, tub.transform.position.y, tub_z);
                    Vector3 rot = tub.transform.eulerAngles;
                    rot.y = tub_roty;
                    tub.transform.eulerAngles = rot;
                }


                // Runs when the basin download finishes. The basin goes on the wall straight ahead
                // of the toilet if that wall's group is free of doors, windows and splits.
                // Otherwise it goes to one of the walls ahead of two corners of the tub. It then
                // gets a fixed height, side clearance and optional preset overrides, and the
                // room's set is recorded.
                System.Action toiletAc = () =>
                {
                    
                    GameObject basin = rm.AddNewFurniture(basinBtn, null, null, "", null, "");
                    basin.GetComponent<Furniture>().PromptSet = "Basin";
                    basin.GetComponent<Furniture>().IsPreset = true;
                    bds.Basin = basin;
                    bool isFront = false;
                    RaycastHit FronHit = new RaycastHit(); 
                    if (Physics.Raycast(toilet.transform.position, toilet.transform.forward, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, true, true) != null)
                        {
                            FronHit = Hit;
                            basin.transform.forward = FronHit.normal;
                            basin.transform.position = FronHit.point;
                            isFront = true;
                        }
                    }
                    if (!isFront)
                    {
                        float Hist = 0;
                        float Hist2 = 0;
                        // Two tub corners in world space: the mesh bounds' maximum, and the
                        // minimum moved 0.1 in x. The bounds come from the tub's child MeshFilter
                        // but are converted with the tub's own transform.
                        Vector3 loc = tub.transform.TransformPoint(tub.GetComponentInChildren<MeshFilter>().mesh.bounds.max);
                        Vector3 loc2 = tub.transform.TransformPoint(new Vector3(tub.GetComponentInChildren<MeshFilter>().mesh.bounds.min.x + 0.1f, tub.GetComponentInChildren<MeshFilter>().mesh.bounds.min.y, tub.GetComponentInChildren<MeshFilter>().mesh.bounds.min.z));
                        if (Physics.Raycast(loc, tub.transform.forward, out Hit, Mathf.Infinity, wallLayer))
                        {
                            if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                            {
                                Hist = Vector3.Distance(toilet.transform.position, Hit.point);
                                headHit = Hit;

                            }
                        }
                        if (Physics.Raycast(loc2, tub.transform.forward, out Hit, Mathf.Infinity, wallLayer))
                        {
                            if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                            {
                                Hist2 = Vector3.Distance(toilet.transform.position, Hit.point);
                                tailHit = Hit;
                            }
                        }

                        // The corner whose wall hit is farther from the toilet wins. Example: hits
                        // 2.0 and 1.1 away from the toilet choose the first corner's wall. headHit
                        // and tailHit are the outer method's variables, reused here.
                        if (Hist > Hist2)
                        {
                            isFront = true;
                            FronHit = headHit;
                        }
                        else if (Hist < Hist2)
                        {
                            isFront = true;
                            FronHit = tailHit;
                        }
                        basin.transform.forward = FronHit.normal;
                        basin.transform.position = FronHit.point;
                    }
                    // The basin's height is fixed at 0.3, whichever wall it was placed on.
                    basin.transform.position = new (basin.transform.position.x, 0.3f, basin.transform.position.z);



                    // The same side-wall clearance rule as for the toilet: when a side wall is
                    // within half the basin's width, the basin moves away by the overlap plus 0.1.
                    if (Physics.Raycast(basin.transform.position, basin.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (Hit.distance < basin.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                        {
                            basin.transform.Translate(basin.transform.InverseTransformDirection(-basin.transform.right) * (basin.GetComponent<MeshFilter>().mesh.bounds.extents.x - System.Math.Abs(Hit.distance) + 0.1f));
                        }
                    }
                    if (Physics.Raycast(basin.transform.position, -basin.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (Hit.distance < basin.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                        {
                            basin.transform.Translate(basin.transform.InverseTransformDirection(basin.transform.right) * (basin.GetComponent<MeshFilter>().mesh.bounds.extents.x - System.Math.Abs(Hit.distance) + 0.1f));
                        }
                    }
                    // Preset override for the basin. GetPresetPosition also accepts an entry with
                    // an empty type here.
                    JSONObject theJsonSet3 = GetPresetPosition(rmname, "Basin");
                    if (theJsonSet3 != null)
                    {
                        float da_x = theJsonSet3["position"]["x"].AsFloat;
                        float da_z = theJsonSet3["position"]["z"].AsFloat;
                        float da_roty = theJsonSet3["rotation"]["y"].AsFloat;
                        basin.transform.position = new Vector3(da_x, basin.transform.position.y, da_z);
                        Vector3 rot = basin.transform.eulerAngles;
                        rot.y = da_roty;
                        basin.transform.eulerAngles = rot;
                    }

                    // The set is recorded only here. A bathroom whose basin callback never runs
                    // does not appear in bathRmSets, so JsonOutput, ResetFurniturePos and
                    // ShowDesigned never see it.
                    bathRmSets.Add(bds);
                };
                FunctionController.StartCoroutine(basinBtn.DownloadFurntiure(toiletAc, true));

            }
            // This wait sits outside the room-type check, so it runs once for every room in the
            // flat.
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(1f);
        this.FinishBathroom = true;
        Debug.Log("");
    }
    /// <summary>
    /// Bedroom layout for every room whose TypeName equals the literal below. A bed is set against
    /// a wall found from a door segment and slid sideways until it meets a wall. A wardrobe follows
    /// the bed's download, and a desk with a chair is added in rooms larger than 8 square units.
    /// Each bedroom's set is appended once its room has been handled.
    /// </summary>
    private IEnumerator DesignBedroom()
    {
        foreach (Room rm in DesignFlat.GetRooms())
        {
            if (rm.TypeName == "睡房")
            {
                BedRoomDesignedSet bds = new BedRoomDesignedSet();
                bds.RoomName = rm.RoomName;
                bool bigroom = false;
                List<LinedWalls> LinedWallGroup = GenLinedWall(rm);
                if (LinedWallGroup.Count == 0)
                {
                    break;
                }
                int wallLayer = (1 << 10);

                // The floor area comes from the combined renderer bounds of every floor piece.
                // Example: floors spanning 3 by 3 give 9, which is greater than 8, so the room
                // counts as big.
                Bounds bounds = new Bounds();
                foreach (Floor f in rm.GetFloorList())
                {
                    bounds.Encapsulate(f.ByObject.GetComponent<MeshRenderer>().bounds);
                }
                if (bounds.size.x * bounds.size.z > 8f)
                {
                    bigroom = true;
                }
                Wall pickedWall = null;
                float bedCastDist = 0f;
                RaycastHit pickedWallHit = new RaycastHit();
                RaycastHit Hit = new RaycastHit();
                foreach (var linedwall in LinedWallGroup)
                {
                    if (linedwall.HaveDoor)
                    {
                        foreach (var wall in linedwall.Walllist)
                        {
                            // A door segment is one whose name splits on '_' into more than two
                            // parts with the third part equal to 2; int.Parse throws if that part
                            // is not numeric. From such a segment the ray runs without a length
                            // limit, and the farthest grouped wall hit across all door groups is
                            // kept.
                            if (wall.ByObject.name.Split('_').Length > 2 && int.Parse(wall.ByObject.name.Split('_')[2]) == 2)
                            {
                                if (Physics.Raycast(wall.HitData.point, wall.HitData.normal, out Hit, Mathf.Infinity, wallLayer))
                                {
                                    if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > bedCastDist)
                                    {
                                        bedCastDist = Hit.distance;
                                        pickedWall = wall;
                                        pickedWallHit = Hit;
                                    }
                                }
                                // Only the first qualifying segment in each door group is cast
                                // from.
                                break;
                            }
                        }

                    }
                }
                // If no door segment yielded a hit, nothing is placed in this room, but its empty
                // set is still added below.
                if (pickedWall != null)
                {
                    // A helper object at the door segment's hit point, facing its normal and moved
                    // 0.2 along it. It probes the room and marks the final bed anchor.
                    GameObject checkPr = new GameObject("bedroo pos ref");
                    checkPr.transform.forward = pickedWall.HitData.normal;
                    checkPr.transform.position = pickedWall.HitData.point;
                    checkPr.transform.Translate(checkPr.transform.InverseTransformDirection(checkPr.transform.forward) * 0.2f);

                    float castDist = 0f;
                    RaycastHit checkHit = new RaycastHit();
                    // Sideways probes. The right hit must belong to a wall group, while the left
                    // hit is taken on distance alone; the longer is kept. If it beats the door
                    // ray, it is used instead. Example: a door ray of 3.0 and side rays of 2.2 and
                    // 3.4 choose the 3.4 wall.
                    if (Physics.Raycast(checkPr.transform.position, checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > castDist)
                        {
                            castDist = Hit.distance;
                            checkHit = Hit;
                        }
                    }
                    if (Physics.Raycast(checkPr.transform.position, -checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (Hit.distance > castDist)
                        {
                            castDist = Hit.distance;
                            checkHit = Hit;
                        }
                    }

                    RaycastHit pickedHit = new RaycastHit();
                    if (castDist > bedCastDist)
                    {
                        pickedHit = checkHit;
                    }
                    else
                    {
                        pickedHit = pickedWallHit;
                    }

                    checkPr.transform.position = pickedHit.point;
                    checkPr.transform.forward = pickedHit.normal;
                    checkPr.transform.Translate(checkPr.transform.InverseTransformDirection(checkPr.transform.forward) * 0.2f);

                    // Records the first chosen wall pose; the desk is placed from this pose later.
                    GameObject deskref = new GameObject("deskref");
                    deskref.transform.position = checkPr.transform.position;
                    deskref.transform.forward = checkPr.transform.forward;

                    // A second sideways probe from the new position, replacing the choice when it
                    // is longer than the first probe or at least 1. Example: temp 1.2 against
                    // castDist 3.4 still replaces it, because 1.2 ≥ 1.
                    float temp = 0f;
                    RaycastHit temHit = new RaycastHit();
                    if (Physics.Raycast(checkPr.transform.position, checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > temp)
                        {
                            temp = Hit.distance;
                            temHit = Hit;
                        }
                    }
                    if (Physics.Raycast(checkPr.transform.position, -checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                    {
                        if (Hit.distance > temp)
                        {
                            temp = Hit.distance;
                            temHit = Hit;
                        }
                    }

                    if (temp > castDist || temp >= 1f)
                    {
                        pickedHit = temHit;
                    }
                    checkPr.transform.position = pickedHit.point;
                    checkPr.transform.forward = pickedHit.normal;
                    checkPr.transform.Translate(checkPr.transform.InverseTransformDirection(checkPr.transform.forward) * 0.2f);



                    FurnitureBtn bedBtn = new FurnitureBtn();
                    bedBtn.Type = "Bed";
                    bedBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_dd9a10df-506e-4134-b8e5-5b7c9be446ab");
                    // Bed callback. It sets the bed at the chosen wall hit on the floor, facing
                    // the wall normal, turns it if the room is wide enough, pulls it off the wall
                    // and slides it sideways to the walls. It then starts the wardrobe download.
                    // checkPr is read when this runs, by which time it holds its final pose.
                    System.Action btnAc = () =>
                    {
                        GameObject bed = rm.AddNewFurniture(bedBtn, null, null, "", null, "");
                        bed.GetComponent<Furniture>().PromptSet = "Bed";
                        bed.GetComponent<Furniture>().IsPreset = true;
                        bed.transform.forward = pickedHit.normal;
                        bed.transform.position = new Vector3(pickedHit.point.x, 0f, pickedHit.point.z);
                        bds.Bed = bed;

                        // checkedTem3 adds the right hit and, only when it is longer, the left
                        // hit. When that sum exceeds 1.7, the bed turns to face against headHit's
                        // normal. Example: 1.0 and 1.2 sum to 2.2, so the bed turns toward that
                        // side.
                        float upCheck = 0;
                        float checkedTem3 = 0;
                        RaycastHit headHit = new RaycastHit();
                        if (Physics.Raycast(checkPr.transform.position, checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                        {
                            if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > upCheck)
                            {
                                upCheck = Hit.distance;
                                checkedTem3 += Hit.distance;
                                headHit = Hit;
                            }
                        }
                        if (Physics.Raycast(checkPr.transform.position, -checkPr.transform.right, out Hit, Mathf.Infinity, wallLayer))
                        {
                            if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > upCheck)
                            {
                                upCheck = Hit.distance;
                                checkedTem3 += Hit.distance;
                                headHit = Hit;
                            }
                        }

                        if (checkedTem3 > 1.7f)
                        {
                            bed.transform.forward = -headHit.normal;
                        }


                        // Moves the bed half its depth along its forward axis, so its head rests
                        // at the wall hit.
                        bed.transform.Translate(bed.transform.InverseTransformDirection(bed.transform.forward) * bed.GetComponent<MeshFilter>().mesh.bounds.extents.z);
                        Vector3 lrpos = new Vector3(bed.transform.position.x, checkPr.transform.position.y, bed.transform.position.z);
                        bool checked2 = false;
                        // Slides the bed left until its side wall is reached. lrpos stays fixed
                        // inside this loop, and every branch either breaks or sets checked2 first,
                        // so the loop ends within two passes. A grouped wall closer than half the
                        // bed's width pushes the bed by the overlap; a missing or ungrouped wall
                        // adds a 0.2 jump once.
                        while (true)
                        {
                            bed.transform.Translate(bed.transform.InverseTransformDirection(-bed.transform.right) * 0.01f);
                            if (Physics.Raycast(lrpos, bed.transform.right, out Hit, Mathf.Infinity, wallLayer))
                            {
                                if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                                {
                                    if (Hit.distance < bed.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                                    {
                                        bed.transform.Translate(bed.transform.InverseTransformDirection(-bed.transform.right) * (bed.GetComponent<MeshFilter>().mesh.bounds.extents.x - Hit.distance));
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else if (checked2 == true)
                                {
                                    break;
                                }
                                else
                                {
                                    bed.transform.Translate(bed.transform.InverseTransformDirection(-bed.transform.right) * 0.2f);
                                    checked2 = true;
                                }
                            }
                            else
                            {
                                if (checked2 == true)
                                {
                                    break;
                                }
                                else
                                {
                                    bed.transform.Translate(bed.transform.InverseTransformDirection(-bed.transform.right) * 0.2f);
                                    checked2 = true;
                                }
                            }
                        }

                        // The same slide to the right, except that lrpos is recomputed after each
                        // step. It likewise ends within two passes, since every branch breaks or
                        // sets checked3.
                        bool checked3 = false;
                        while (true)
                        {
                            bed.transform.Translate(bed.transform.InverseTransformDirection(bed.transform.right) * 0.01f);

                            lrpos = new Vector3(bed.transform.position.x, checkPr.transform.position.y, bed.transform.position.z);

                            if (Physics.Raycast(lrpos, -bed.transform.right, out Hit, Mathf.Infinity, wallLayer))
                            {
                                if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null)
                                {
                                    if (Hit.distance < bed.GetComponent<MeshFilter>().mesh.bounds.extents.x)
                                    {
                                        bed.transform.Translate(bed.transform.InverseTransformDirection(bed.transform.right) * (bed.GetComponent<MeshFilter>().mesh.bounds.extents.x - Hit.distance));
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else if (checked3 == true)
                                {
                                    break;
                                }
                                else
                                {
                                    bed.transform.Translate(bed.transform.InverseTransformDirection(bed.transform.right) * 0.2f);
                                    checked3 = true;
                                }
                            }
                            else
                            {
                                if (checked3 == true)
                                {
                                    break;
                                }
                                else
                                {
                                    bed.transform.Translate(bed.transform.InverseTransformDirection(bed.transform.right) * 0.2f);
                                    checked3 = true;
                                }
                            }
                        }


                        // The wardrobe is downloaded only after the bed exists. Its callback sets
                        // it against the farther grouped side wall seen from the bed's centre,
                        // 0.01 off the floor, and pushes it out by half its depth. It is then slid
                        // along that wall toward a corner.
                        FurnitureBtn cabinetBtn = new FurnitureBtn();
                        cabinetBtn.Type = "Sideboard";
                        cabinetBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == "F_5a09ea3b-a36a-4f70-80ec-e24ab5262852");
                        System.Action cAct = () =>
                        {
                            GameObject cabinet = rm.AddNewFurniture(cabinetBtn, null, null, "", null, "");
                            cabinet.GetComponent<Furniture>().PromptSet = "Wardrobe";
                            cabinet.GetComponent<Furniture>().IsPreset = true;

                            float cabnetCastDist = 0f;
                            RaycastHit cHit = new RaycastHit();
                            lrpos = new Vector3(bed.transform.position.x, checkPr.transform.position.y, bed.transform.position.z);
                            if (Physics.Raycast(lrpos, bed.transform.right, out Hit, Mathf.Infinity, wallLayer))
                            {
                                if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > cabnetCastDist)
                                {
                                    cabnetCastDist = Hit.distance;
                                    cHit = Hit;
                                }
                            }
                            if (Physics.Raycast(lrpos, -bed.transform.right, out Hit, Mathf.Infinity, wallLayer))
                            {
                                if (SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, false, false) != null && Hit.distance > cabnetCastDist)
                                {
                                    cabnetCastDist = Hit.distance;
                                    cHit = Hit;
                                }
                            }

                            cabinet.transform.position = new Vector3(cHit.point.x, 0.01f, cHit.point.z);
                            cabinet.transform.forward = cHit.normal;

                            cabinet.transform.Translate(cabinet.transform.InverseTransformDirection(cabinet.transform.forward) * cabinet.GetComponent<MeshFilter>().mesh.bounds.extents.z);

                            bds.Cabinet = cabinet;

                            // Searches along the wall for a corner. The right ray counts only on a
                            // door-free group. Because ckWd starts at 0, the left ray can only
                            // replace a right hit that is farther away.
                            lrpos = new Vector3(cabinet.transform.position.x, checkPr.transform.position.y, cabinet.transform.position.z);
                            float ckWd = 0;
                            // ckHt2 starts as a copy of the last ray result and is used only when
                            // ckWd was set.
                            RaycastHit ckHt2 = Hit;
                            if (Physics.Raycast(lrpos, cabinet.transform.right, out Hit, Mathf.Infinity, wallLayer) && SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, true, false) != null && Hit.distance > ckWd)
                            {
                                ckWd = Hit.distance;
                                ckHt2 = Hit;
                            }
                            if (Physics.Raycast(lrpos, -cabinet.transform.right, out Hit, Mathf.Infinity, wallLayer) && SreachLinedWallByWall(LinedWallGroup, Hit.transform.gameObject, true, false) != null && Hit.distance < ckWd)
                            {
                                ckWd = Hit.distance;
                                ckHt2 = Hit;
                            }

                            // Moves the wardrobe by the corner distance less half its width, so
                            // its edge meets the side wall. Example: a corner 1.5 away and a half
                            // width of 0.5 give 1.0.
                            if (ckWd > 0)
                            {
                                cabinet.transform.Translate(cabinet.transform.InverseTransformDirection(-ckHt2.normal) * (ckWd - cabinet.GetComponent<MeshFilter>().mesh.bounds.extents.x));
                            }
                        };
                        FunctionController.StartCoroutine(cabinetBtn.DownloadFurntiure(cAct, true));
                    };
                    FunctionController.StartCoroutine(bedBtn.DownloadFurntiure(btnAc, true));


                    // Big rooms also get a desk at the first recorded wall pose, 0.01 off the
                    // floor. deskref already stands 0.2 off the wall, and the desk moves a further
                    // half depth minus 0.2, so its back lands on the wall. Example: extents.z of
                    // 0.3 moves it 0.1.
                    if (bigroom == true)
                    {
                        FurnitureBtn nullBtn = new FurnitureBtn();
                        GameObject table = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Desk"));
                        bds.Table = table;
                        table.GetComponent<Furniture>().ByRoom = rm;
                        table.GetComponent<Furniture>().Floors = rm.GetFloorList();
                        table.GetComponent<Furniture>().Walls = rm.GetWallList();
                        table.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                        table.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Table";
                        table.GetComponent<Furniture>().PromptSet = "Desk";
                        table.GetComponent<Furniture>().IsPreset = true;
                        table.transform.position = new Vector3(deskref.transform.position.x, 0.01f, deskref.transform.position.z);
                        table.transform.forward = deskref.transform.forward;
                        table.transform.Translate(table.transform.InverseTransformDirection(table.transform.forward) * (table.GetComponent<MeshFilter>().mesh.bounds.extents.z - 0.2f));

                        FurnitureBtn fButton = new FurnitureBtn();

                        // The chair starts at the desk, moves half its depth plus 0.2 further
                        // along the desk's forward axis, then turns around to face the desk.
                        GameObject cur = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Generic Furniture/prefab/Generic_Chair"));
                        bds.Sit = cur;
                        cur.GetComponent<Furniture>().ByRoom = rm;
                        cur.GetComponent<Furniture>().Floors = rm.GetFloorList();
                        cur.GetComponent<Furniture>().Walls = rm.GetWallList();
                        cur.GetComponent<Furniture>().FollowFurnitureBtn = new FurnitureBtn();
                        cur.GetComponent<Furniture>().FollowFurnitureBtn.Type = "Dining Chair";
                        cur.GetComponent<Furniture>().PromptSet = "chair";
                        cur.GetComponent<Furniture>().IsPreset = true;
                        cur.transform.position = table.transform.position;
                        cur.transform.forward = table.transform.forward;
                        cur.transform.Translate(cur.transform.InverseTransformDirection(cur.transform.forward) * (cur.GetComponent<MeshFilter>().mesh.bounds.extents.z + 0.2f));
                        cur.transform.forward = -table.transform.forward;
                    }

                    // This 1.5 s wait happens only for bedrooms where a bed wall was found.
                    yield return new WaitForSeconds(1.5f);
                }
                

                // Added for every matching room that got past the wall-group check, including
                // rooms where nothing was placed.
                bedRmSets.Add(bds);
                
            }


        }
        this.FinishBedroom = true;
        Debug.Log("");
    }
    /// <summary>
    /// Swaps the living room's sofa, coffee table and TV cabinet for random pieces from the given
    /// brand, in that fixed order: each download's callback starts the next. Each new piece takes
    /// over the old one's position and rotation. The old piece is removed from the room and then
    /// from the scene, and LivSet is updated. LivSet.Sofa, TeaTable and TVStand must already exist,
    /// so a living-room design has to have run first.
    /// </summary>
    public IEnumerator ChangeLivingRoomBrand(string brand)
    {
        Debug.LogError("ChangeBrand - " + brand);
        yield return new WaitForSeconds(0.5f);
        // The brand list is a Resources JSON whose brand key holds arrays of furniture names under
        // "Sofa", "TeaTable" and "TVCabinet".
        JSONObject AIjson = (JSONObject)JSON.Parse(Resources.Load<TextAsset>("Sample/AIJson/AIFurnitureList").text);
        JSONNode brandData = AIjson[brand];

        Room rm = DesignFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom);

        JSONNode sofaAry = brandData["Sofa"].AsArray;
        int sofaRanIndex = UnityEngine.Random.Range(0, sofaAry.Count - 1);
        
        FurnitureBtn sofaBtn = new FurnitureBtn();
        // Catalogue entries are matched by FurnitureName equal to the chosen array entry; Find
        // gives null when no name matches.
        sofaBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FurnitureName == sofaAry[sofaRanIndex]);
        System.Action sofaac = () =>
        {
            GameObject sofa = rm.AddNewFurniture(sofaBtn, null, null, "", null, "");
            // The pose is copied from the old piece before that piece is removed in the next
            // lines.
            sofa.transform.position = LivSet.Sofa.transform.position;
            sofa.transform.rotation = LivSet.Sofa.transform.rotation;
            
            // The room's record is dropped first, then the Furniture itself is removed.
            // GetComponentInChildren finds that component on the object or on one of its children.
            rm.RemoveFurniture(this.LivSet.Sofa.GetComponentInChildren<Furniture>());
            this.LivSet.Sofa.GetComponentInChildren<Furniture>().Remove();


            this.LivSet.Sofa = sofa;
            

            // The coffee-table swap is started only from inside the sofa callback, so the three
            // swaps never overlap.
            JSONNode teatableAry = brandData["TeaTable"].AsArray;
            int index = UnityEngine.Random.Range(0, teatableAry.Count - 1);
            FurnitureBtn teatableBtn = new FurnitureBtn();
            teatableBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FurnitureName == teatableAry[index]);
            System.Action teatableAc = () =>
            {
                GameObject teatable = rm.AddNewFurniture(teatableBtn, null, null, "", null, "");
                teatable.transform.position = LivSet.TeaTable.transform.position;
                teatable.transform.rotation = LivSet.TeaTable.transform.rotation;
                
                rm.RemoveFurniture(this.LivSet.TeaTable.GetComponentInChildren<Furniture>());
                this.LivSet.TeaTable.GetComponentInChildren<Furniture>().Remove();
                this.LivSet.TeaTable = teatable;

                //tv cabinet
                JSONNode tvstandAry = brandData["TVCabinet"].AsArray;
                int tvIndex = UnityEngine.Random.Range(0, tvstandAry.Count - 1);
                FurnitureBtn tvstandBtn = new FurnitureBtn();
                tvstandBtn.BtnFurntirueData = FunctionController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FurnitureName == tvstandAry[tvIndex]);
                System.Action tvStandAc = () =>
                {
                    GameObject tvstand = rm.AddNewFurniture(tvstandBtn, null, null, "", null, "");
                    tvstand.transform.position = LivSet.TVStand.transform.position;
                    tvstand.transform.rotation = LivSet.TVStand.transform.rotation;
                    
                    rm.RemoveFurniture(this.LivSet.TVStand.GetComponentInChildren<Furniture>());
                    this.LivSet.TVStand.GetComponentInChildren<Furniture>().Remove();
                    this.LivSet.TVStand = tvstand;
                    // Runs after the last swap; it hides the bounds renderer of whatever
                    // Furniture.SelectedFurniture holds and marks the living room finished.
                    Furniture.SelectedFurniture.ShowBoundsRenderer(false);
                    this.FinishLiving = true;
                };
                FunctionController.StartCoroutine(tvstandBtn.DownloadFurntiure(tvStandAc, true));
            };
            FunctionController.StartCoroutine(teatableBtn.DownloadFurntiure(teatableAc, true));
        };
        FunctionController.StartCoroutine(sofaBtn.DownloadFurntiure(sofaac, true));
        
    }
    /// <summary>
    /// Groups a room's walls into LinedWalls in three phases. First, walls with the same HitData
    /// normal join a group when they share a centre or sit end to end along a shared x or z line.
    /// Next, single split segments merge into another group that holds a wall whose name contains
    /// the segment's second name part. Last, groups without a door are marked as having one when
    /// their segment names imply a door.
    /// </summary>
    public static List<LinedWalls> GenLinedWall(Room room)
    {
        List<LinedWalls> LinedWallGroup = new List<LinedWalls>();
        foreach (var wallNM in room.GetWallList())
        {
            if(room.RoomType == Room.RoomTypeEnum.Bedroom)
            {
                Debug.Log(wallNM.ByObject.name);
            }

            bool added = false;
            LinedWalls linedWalls;
            foreach (var MultiListNM in LinedWallGroup)
            {
                // Vector3 == in Unity compares approximately, so normals that differ only by float
                // noise still count as the same direction.
                if (wallNM.HitData.normal == MultiListNM.Direction)
                {
                    foreach (var popdWallNM in MultiListNM.Walllist)
                    {
                        // The outside-material count runs on each member visited during this
                        // search. Only members checked before a match, or all members when there
                        // is no match, can flip IsOutSideWall.
                        if (MultiListNM.IsOutSideWall == false)
                        {
                            int count = 0;
                            foreach (var mt in popdWallNM.ByObject.GetComponent<MeshRenderer>().materials)
                            {
                                if (mt.name.Contains("outside"))
                                {
                                    count++;
                                }
                            }
                            if (count >= 2)
                            {
                                MultiListNM.IsOutSideWall = true;
                            }
                        }

                        // Exact float equality on x and z. Walls with the same centre join the
                        // group straight away.
                        if (popdWallNM.ByObject.transform.position.x == wallNM.ByObject.transform.position.x && popdWallNM.ByObject.transform.position.z == wallNM.ByObject.transform.position.z)
                        {
                            MultiListNM.Walllist.Add(wallNM);
                            if (wallNM.isWindowWall)
                            {
                                MultiListNM.HaveWindow = true;
                            }

                            if (wallNM.isDoorWall)
                            {
                                MultiListNM.HaveDoor = true;
                            }
                            if (wallNM.ByObject.name.Split('_').Length > 2)
                            {
                                MultiListNM.IsSplitedWall = true;
                            }
                            added = true;
                            break;
                        }
                        else if (popdWallNM.ByObject.transform.position.x == wallNM.ByObject.transform.position.x || popdWallNM.ByObject.transform.position.z == wallNM.ByObject.transform.position.z)
                        {
                            // An end-to-end test: the centre distance must be within 0.5 of the
                            // sum of half-widths. Example: widths 2 and 1 with centres 1.5 apart
                            // give |1.5 − 1.5| = 0, so the wall joins; centres 2.5 apart give 1.0
                            // and it does not.
                            if (Mathf.Abs(Vector3.Distance(popdWallNM.ByObject.transform.position, new Vector3(wallNM.ByObject.transform.position.x, popdWallNM.ByObject.transform.position.y, wallNM.ByObject.transform.position.z)) - (popdWallNM.Width + wallNM.Width) / 2) < 0.5f)
                            {
                                MultiListNM.Walllist.Add(wallNM);
                                if (wallNM.isWindowWall)
                                {
                                    MultiListNM.HaveWindow = true;
                                }

                                if (wallNM.isDoorWall)
                                {
                                    MultiListNM.HaveDoor = true;
                                }
                                if (wallNM.ByObject.name.Split('_').Length > 2)
                                {
                                    MultiListNM.IsSplitedWall = true;
                                }
                                added = true;
                                break;
                            }
                        }
                    }
                }

                

                // A wall joins the first group that accepts it and stops searching. Groups are
                // never joined to each other in this phase.
                if (added == true)
                {
                    break;
                }
            }
            
            // A wall that fits no group starts a new one. That group's direction is this wall's
            // normal, and it is marked split when the name has more than two '_' parts.
            if (added == false)
            {
                linedWalls = new LinedWalls();
                linedWalls.Walllist = new List<Wall>();
                linedWalls.Walllist.Add(wallNM);
                if (wallNM.ByObject.name.Split('_').Length > 2)
                {
                    linedWalls.IsSplitedWall = true;
                }
                linedWalls.Direction = wallNM.HitData.normal;

                LinedWallGroup.Add(linedWalls);
            }
        }


        // Each merge removes an entry, which shifts indices, so the scan restarts from the
        // beginning after every merge. Every merge shrinks the list by one, so the loop ends.
        bool merged = true;
        while (merged)
        {
            merged = false;
            for (int i = 0; i < LinedWallGroup.Count && !merged; i++)
            {
                if (LinedWallGroup[i].Walllist.Count == 1 && LinedWallGroup[i].Walllist[0].ByObject.name.Split('_').Length >= 3)
                {
                    string wallnma = LinedWallGroup[i].Walllist[0].ByObject.name.Split('_')[1];
                    for (int j = 0; j < LinedWallGroup.Count && !merged; j++)
                    {
                        if (LinedWallGroup[j] != LinedWallGroup[i])
                        {
                            for (int h = 0; h < LinedWallGroup[j].Walllist.Count; h++)
                            {
                                // The match is a substring test on the other wall's full name, not
                                // a test on its name parts.
                                if (LinedWallGroup[j].Walllist[h].ByObject.name.Contains(wallnma))
                                {
                                    LinedWallGroup[j].Walllist.Add(LinedWallGroup[i].Walllist[0]);
                                    if (LinedWallGroup[i].Walllist[0].isWindowWall)
                                    {
                                        LinedWallGroup[j].HaveWindow = true;
                                    }
                                    if (LinedWallGroup[i].Walllist[0].isDoorWall)
                                    {
                                        LinedWallGroup[j].HaveDoor = true;
                                    }
                                    LinedWallGroup.RemoveAt(i);
                                    merged = true;
                                    break;
                                }
                            }
                        }

                    }
                }
            }
        }

        // A group without a door is given one when it holds a segment whose third name part is 2
        // and no other segment in the group has the same second part with third part 3. Example: a
        // lone "X_A_2" marks a door, while "X_A_2" alongside "X_A_3" does not.
        foreach (var item in LinedWallGroup)
        {
            if (item.HaveDoor == false)
            {
                for (int p = 0; p < item.Walllist.Count; p++)
                {
                    if (item.Walllist[p].ByObject.name.Split('_').Length >= 3)
                    {
                        string[] names = item.Walllist[p].ByObject.name.Split('_');
                        if (int.Parse(names[2]) == 2)
                        {
                            bool desc = false;
                            for (int d = 0; d < item.Walllist.Count; d++)
                            {
                                if (item.Walllist[d] != item.Walllist[p])
                                {
                                    if (item.Walllist[d].ByObject.name.Split('_').Length >= 3)
                                    {
                                        string[] names2 = item.Walllist[d].ByObject.name.Split('_');
                                        if (names2[1] == names[1])
                                        {
                                            if (int.Parse(names2[2]) == 3)
                                            {
                                                desc = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                            }
                            if (!desc)
                            {
                                item.HaveDoor = true;
                            }

                        }
                    }
                }
            }
            
        }


        return LinedWallGroup;
    }
    /// <summary>
    /// Returns the segment with the largest Width. Ties keep the earliest, and if no width is above
    /// 0 the first segment is returned. An empty group returns null.
    /// </summary>
    public static Wall GetWidestWallByLinedWall(LinedWalls linedwalls)
    {
        float widest = 0f;
        if(linedwalls.Walllist.Count == 0)
        {
            return null;
        }
        Wall widestWall = linedwalls.Walllist[0];
        foreach (var wall in linedwalls.Walllist)
        {
            if(wall.Width > widest)
            {
                widest = wall.Width;
                widestWall = wall;
            }
        }
        return widestWall;
    }
    /// <summary>
    /// Returns the first group, after filtering, that contains a Wall whose ByObject is this exact
    /// GameObject. The flags skip groups with a door or with a window, and split groups are skipped
    /// only when both flags are true. Callers use the strict (true, true), the unfiltered (false,
    /// false) and the door-only (true, false) forms.
    /// </summary>
    public static LinedWalls SreachLinedWallByWall(List<LinedWalls> list, GameObject wall, bool notHaveDoor = false, bool notHaveWindow = false)
    {
        foreach (var linedWalls in list)
        {
            if (notHaveDoor == true && linedWalls.HaveDoor == true)
            {
                continue;
            }
            if (notHaveWindow == true && linedWalls.HaveWindow == true)
            {
                continue;
            }
            if (notHaveDoor == true && notHaveWindow == true && linedWalls.IsSplitedWall == true)
            {
                continue;
            }
            if (linedWalls.Walllist.Find(x => x.ByObject == wall) != null)
            {
                return linedWalls;
            }
        }
        return null;
    }
    /// <summary>
    /// Uses the same filters as SreachLinedWallByWall and keeps the group with the strictly largest
    /// total width, starting from 0. It returns null for an empty list, when every group is
    /// filtered out, or when no remaining group is wider than 0.
    /// </summary>
    public static LinedWalls GetWidestWall(List<LinedWalls> list, bool notHaveDoor = false, bool notHaveWindow = false)
    {
        float widest = 0;
        LinedWalls widestWall = null;
        foreach (var lwalls in list)
        {
            if (notHaveDoor == true && lwalls.HaveDoor == true)
            {
                continue;
            }
            if (notHaveWindow == true && lwalls.HaveWindow == true)
            {
                continue;
            }
            if (notHaveDoor == true && notHaveWindow == true && lwalls.IsSplitedWall == true)
            {
                continue;
            }
            float gets = lwalls.GetTotalWidth();
            if (gets > widest)
            {
                widest = gets;
                widestWall = lwalls;
            }
        }
        return widestWall;
    }
    /// <summary>
    /// Returns a new list of the groups with a door, in input order; the input list is not changed.
    /// </summary>
    public static List<LinedWalls> GetDoorWall(List<LinedWalls> list)
    {
        List<LinedWalls> llws = new List<LinedWalls>();
        foreach (var lwalls in list)
        {
            if (lwalls.HaveDoor)
            {
                llws.Add(lwalls);
            }
        }
        return llws;
    }

    /// <summary>
    /// Returns a new list of the groups with a window, in input order.
    /// </summary>
    public static List<LinedWalls> GetWindowWall(List<LinedWalls> list)
    {
        List<LinedWalls> llws = new List<LinedWalls>();
        foreach (var lwalls in list)
        {
            if (lwalls.HaveWindow)
            {
                llws.Add(lwalls);
            }
        }
        return llws;
    }
    #region JSONControl
    /// <summary>
    /// Restores poses from the format JsonOutput writes: a "Livingroom" object of flat keys, and
    /// "Bedroom" and "Bathroom" arrays of objects carrying "Name" and "Position". Only pieces
    /// already held in LivSet, bedRmSets and bathRmSets are moved; nothing is created here.
    /// </summary>
    public void ResetFurniturePos(TextAsset data)
    {
        JSONObject jsonData = (JSONObject)JSON.Parse(data.text);
        if (jsonData["Livingroom"] != null)
        {
            JSONObject Livingroom = jsonData["Livingroom"].AsObject;
            // Each living-room piece is gated on its Posx key through SimpleJSON's implicit bool
            // conversion of that node. Its other five keys are then parsed unconditionally, so
            // they must be present as well.
            if (Livingroom["sofaPosx"])
            {
                LivSet.Sofa.transform.position = new Vector3(float.Parse(Livingroom["sofaPosx"]),
                    float.Parse(Livingroom["sofaPosy"]),
                    float.Parse(Livingroom["sofaPosz"]));
                LivSet.Sofa.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["sofaRox"]),
                    float.Parse(Livingroom["sofaRoy"]),
                    float.Parse(Livingroom["sofaRoz"]));
            }
            if (Livingroom["teaPosx"])
            {
                LivSet.TeaTable.transform.position = new Vector3(float.Parse(Livingroom["teaPosx"]),
                    float.Parse(Livingroom["teaPosy"]),
                    float.Parse(Livingroom["teaPosz"]));
                LivSet.TeaTable.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["teaRox"]),
                    float.Parse(Livingroom["teaRoy"]),
                    float.Parse(Livingroom["teaRoz"]));
            }
            if (Livingroom["TVStandPosx"])
            {
                LivSet.TVStand.transform.position = new Vector3(float.Parse(Livingroom["TVStandPosx"]),
                    float.Parse(Livingroom["TVStandPosy"]),
                    float.Parse(Livingroom["TVStandPosz"]));
                LivSet.TVStand.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["TVStandRox"]),
                    float.Parse(Livingroom["TVStandRoy"]),
                    float.Parse(Livingroom["TVStandRoz"]));
            }
            if (Livingroom["tvPosx"])
            {
                LivSet.TV.transform.position = new Vector3(float.Parse(Livingroom["tvPosx"]),
                    float.Parse(Livingroom["tvPosy"]),
                    float.Parse(Livingroom["tvPosz"]));
                LivSet.TV.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["tvRox"]),
                    float.Parse(Livingroom["tvRoy"]),
                    float.Parse(Livingroom["tvRoz"]));
            }
            if (Livingroom["diningTablePosx"])
            {
                LivSet.DiningTable.transform.position = new Vector3(float.Parse(Livingroom["diningTablePosx"]),
                    float.Parse(Livingroom["diningTablePosy"]),
                    float.Parse(Livingroom["diningTablePosz"]));
                LivSet.DiningTable.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["diningTableRox"]),
                    float.Parse(Livingroom["diningTableRoy"]),
                    float.Parse(Livingroom["diningTableRoz"]));
            }
            if (Livingroom["plantPosx"])
            {
                LivSet.Plant.transform.position = new Vector3(float.Parse(Livingroom["plantPosx"]),
                    float.Parse(Livingroom["plantPosy"]),
                    float.Parse(Livingroom["plantPosz"]));
                LivSet.Plant.transform.rotation = Quaternion.Euler(float.Parse(Livingroom["plantRox"]),
                    float.Parse(Livingroom["plantRoy"]),
                    float.Parse(Livingroom["plantRoz"]));
            }
            if (Livingroom["DinningSits"])
            {
                int i = 0;
                // Chair entries are applied by position, so the array must not have more entries
                // than LivSet.DiningChair; index i is used directly.
                foreach (KeyValuePair<string, JSONNode> DSt in Livingroom["DinningSits"].AsArray)
                {
                    JSONObject DS = (JSONObject)DSt;

                    LivSet.DiningChair[i].transform.position = new Vector3(float.Parse(DS["Posx"]),
                        float.Parse(DS["Posy"]),
                        float.Parse(DS["Posz"]));
                    LivSet.DiningChair[i].transform.rotation = Quaternion.Euler(float.Parse(DS["Rox"]),
                        float.Parse(DS["Roy"]),
                        float.Parse(DS["Roz"]));
                    i++;

                }
            }

        }

        // Each saved bedroom updates the first set whose RoomName its name contains, then stops
        // looking. The bed keys are always parsed; table, sit and cabinet are applied only when
        // their Posx key is present.
        foreach (KeyValuePair<string, JSONNode> rmst in jsonData["Bedroom"].AsArray)
        {
            JSONObject rm = (JSONObject)rmst;
            foreach (var bedrooms in bedRmSets)
            {

                // ToString gives the node in JSON form, with quotes around a string, so Contains
                // is used rather than equality.
                if (rm["Name"].ToString().Contains(bedrooms.RoomName))
                {
                    bedrooms.Bed.transform.position = new Vector3(float.Parse(rm["Position"]["bedPosx"]),
                       float.Parse(rm["Position"]["bedPosy"]),
                       float.Parse(rm["Position"]["bedPosz"]));
                    bedrooms.Bed.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["bedRox"]),
                        float.Parse(rm["Position"]["bedRoy"]),
                        float.Parse(rm["Position"]["bedRoz"]));
                    if (rm["Position"]["tablePosx"] != null)
                    {

                        bedrooms.Table.transform.position = new Vector3(float.Parse(rm["Position"]["tablePosx"]),
                           float.Parse(rm["Position"]["tablePosy"]),
                           float.Parse(rm["Position"]["tablePosz"]));
                        bedrooms.Table.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["tableRox"]),
                            float.Parse(rm["Position"]["tableRoy"]),
                            float.Parse(rm["Position"]["tableRoz"]));
                    }
                    if (rm["Position"]["sitPosx"] != null)
                    {

                        bedrooms.Sit.transform.position = new Vector3(float.Parse(rm["Position"]["sitPosx"]),
                           float.Parse(rm["Position"]["sitPosy"]),
                           float.Parse(rm["Position"]["sitPosz"]));
                        bedrooms.Sit.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["sitRox"]),
                            float.Parse(rm["Position"]["sitRoy"]),
                            float.Parse(rm["Position"]["sitRoz"]));
                    }
                    if (rm["Position"]["cabinetPosx"] != null)
                    {

                        bedrooms.Cabinet.transform.position = new Vector3(float.Parse(rm["Position"]["cabinetPosx"]),
                           float.Parse(rm["Position"]["cabinetPosy"]),
                           float.Parse(rm["Position"]["cabinetPosz"]));
                        bedrooms.Cabinet.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["cabinetRox"]),
                            float.Parse(rm["Position"]["cabinetRoy"]),
                            float.Parse(rm["Position"]["cabinetRoz"]));
                    }
                    break;
                }



            }


        }


        // The same matching for bathrooms. The tub keys are always parsed; basin and toilet are
        // applied only when their Posx key is present.
        foreach (KeyValuePair<string, JSONNode> rmst in jsonData["Bathroom"].AsArray)
        {
            JSONObject rm = (JSONObject)rmst;
            foreach (var bathroom in bathRmSets)
            {
                if (rm["Name"].ToString().Contains(bathroom.RoomName))
                {
                    bathroom.Tub.transform.position = new Vector3(float.Parse(rm["Position"]["TubPosx"]),
                       float.Parse(rm["Position"]["TubPosy"]),
                       float.Parse(rm["Position"]["TubPosz"]));
                    bathroom.Tub.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["TubRox"]),
                        float.Parse(rm["Position"]["TubRoy"]),
                        float.Parse(rm["Position"]["TubRoz"]));
                    if (rm["Position"]["BasinPosx"] != null)
                    {

                        bathroom.Basin.transform.position = new Vector3(float.Parse(rm["Position"]["BasinPosx"]),
                           float.Parse(rm["Position"]["BasinPosy"]),
                           float.Parse(rm["Position"]["BasinPosz"]));
                        bathroom.Basin.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["BasinRox"]),
                            float.Parse(rm["Position"]["BasinRoy"]),
                            float.Parse(rm["Position"]["BasinRoz"]));
                    }
                    if (rm["Position"]["ToiletPosx"] != null)
                    {

                        bathroom.Toilet.transform.position = new Vector3(float.Parse(rm["Position"]["ToiletPosx"]),
                           float.Parse(rm["Position"]["ToiletPosy"]),
                           float.Parse(rm["Position"]["ToiletPosz"]));
                        bathroom.Toilet.transform.rotation = Quaternion.Euler(float.Parse(rm["Position"]["ToiletRox"]),
                            float.Parse(rm["Position"]["ToiletRoy"]),
                            float.Parse(rm["Position"]["ToiletRoz"]));
                    }

                    break;
                }



            }


        }

    }

    /// <summary>
    /// Writes each recorded piece's world position and Euler rotation under the key names
    /// ResetFurniturePos reads. LivSet.Sofa and every bathroom's Tub are written without a null
    /// check, so they must exist; other pieces are skipped when absent.
    /// </summary>
    public JSONObject JsonOutput()
    {
        JSONObject forout = new JSONObject();
        JSONObject Livingroom = new JSONObject();
        Livingroom.Add("sofaPosx", LivSet.Sofa.transform.position.x);
        Livingroom.Add("sofaPosy", LivSet.Sofa.transform.position.y);
        Livingroom.Add("sofaPosz", LivSet.Sofa.transform.position.z);
        // eulerAngles gives each angle in the 0 to 360 range. Example: a −90° turn about y is
        // saved as 270, which Quaternion.Euler turns back into the same orientation.
        Livingroom.Add("sofaRox", LivSet.Sofa.transform.rotation.eulerAngles.x);
        Livingroom.Add("sofaRoy", LivSet.Sofa.transform.rotation.eulerAngles.y);
        Livingroom.Add("sofaRoz", LivSet.Sofa.transform.rotation.eulerAngles.z);
        if (LivSet.TeaTable != null)
        {
            Livingroom.Add("teaPosx", LivSet.TeaTable.transform.position.x);
            Livingroom.Add("teaPosy", LivSet.TeaTable.transform.position.y);
            Livingroom.Add("teaPosz", LivSet.TeaTable.transform.position.z);
            Livingroom.Add("teaRox", LivSet.TeaTable.transform.rotation.eulerAngles.x);
            Livingroom.Add("teaRoy", LivSet.TeaTable.transform.rotation.eulerAngles.y);
            Livingroom.Add("teaRoz", LivSet.TeaTable.transform.rotation.eulerAngles.z);
        }
        if (LivSet.TVStand != null)
        {
            Livingroom.Add("TVStandPosx", LivSet.TVStand.transform.position.x);
            Livingroom.Add("TVStandPosy", LivSet.TVStand.transform.position.y);
            Livingroom.Add("TVStandPosz", LivSet.TVStand.transform.position.z);
            Livingroom.Add("TVStandRox", LivSet.TVStand.transform.rotation.eulerAngles.x);
            Livingroom.Add("TVStandRoy", LivSet.TVStand.transform.rotation.eulerAngles.y);
            Livingroom.Add("TVStandRoz", LivSet.TVStand.transform.rotation.eulerAngles.z);
        }
        if (LivSet.TV != null)
        {
            Livingroom.Add("tvPosx", LivSet.TV.transform.position.x);
            Livingroom.Add("tvPosy", LivSet.TV.transform.position.y);
            Livingroom.Add("tvPosz", LivSet.TV.transform.position.z);
            Livingroom.Add("tvRox", LivSet.TV.transform.rotation.eulerAngles.x);
            Livingroom.Add("tvRoy", LivSet.TV.transform.rotation.eulerAngles.y);
            Livingroom.Add("tvRoz", LivSet.TV.transform.rotation.eulerAngles.z);
        }

        if (LivSet.DiningTable != null)
        {
            Livingroom.Add("diningTablePosx", LivSet.DiningTable.transform.position.x);
            Livingroom.Add("diningTablePosy", LivSet.DiningTable.transform.position.y);
            Livingroom.Add("diningTablePosz", LivSet.DiningTable.transform.position.z);
            Livingroom.Add("diningTableRox", LivSet.DiningTable.transform.rotation.eulerAngles.x);
            Livingroom.Add("diningTableRoy", LivSet.DiningTable.transform.rotation.eulerAngles.y);
            Livingroom.Add("diningTableRoz", LivSet.DiningTable.transform.rotation.eulerAngles.z);
        }
        if (LivSet.Plant != null)
        {
            Livingroom.Add("plantPosx", LivSet.Plant.transform.position.x);
            Livingroom.Add("plantPosy", LivSet.Plant.transform.position.y);
            Livingroom.Add("plantPosz", LivSet.Plant.transform.position.z);
            Livingroom.Add("plantRox", LivSet.Plant.transform.rotation.eulerAngles.x);
            Livingroom.Add("plantRoy", LivSet.Plant.transform.rotation.eulerAngles.y);
            Livingroom.Add("plantRoz", LivSet.Plant.transform.rotation.eulerAngles.z);
        }
        // Chairs are written in DiningChair order, the order ResetFurniturePos uses to restore
        // them.
        JSONArray dinningsit = new JSONArray();
        foreach (var item in LivSet.DiningChair)
        {
            JSONObject DingObj = new JSONObject();
            DingObj.Add("Posx", item.transform.position.x);
            DingObj.Add("Posy", item.transform.position.y);
            DingObj.Add("Posz", item.transform.position.z);
            DingObj.Add("Rox", item.transform.rotation.eulerAngles.x);
            DingObj.Add("Roy", item.transform.rotation.eulerAngles.y);
            DingObj.Add("Roz", item.transform.rotation.eulerAngles.z);
            dinningsit.Add(DingObj);
        }
        Livingroom.Add("DinningSits", dinningsit);

        forout.Add(Livingroom);
        JSONArray bedroomsit = new JSONArray();
        foreach (var item in bedRmSets)
        {
            JSONObject rm = new JSONObject();
            rm.Add("Name", item.RoomName);
            JSONObject bedroomposit = new JSONObject();
            if (item.Bed != null)
            {
                bedroomposit.Add("bedPosx", item.Bed.transform.position.x);
                bedroomposit.Add("bedPosy", item.Bed.transform.position.y);
                bedroomposit.Add("bedPosz", item.Bed.transform.position.z);
                bedroomposit.Add("bedRox", item.Bed.transform.rotation.eulerAngles.x);
                bedroomposit.Add("bedRoy", item.Bed.transform.rotation.eulerAngles.y);
                bedroomposit.Add("bedRoz", item.Bed.transform.rotation.eulerAngles.z);
            }
            if (item.Table != null)
            {
                bedroomposit.Add("tablePosx", item.Table.transform.position.x);
                bedroomposit.Add("tablePosy", item.Table.transform.position.y);
                bedroomposit.Add("tablePosz", item.Table.transform.position.z);
                bedroomposit.Add("tableRox", item.Table.transform.rotation.eulerAngles.x);
                bedroomposit.Add("tableRoy", item.Table.transform.rotation.eulerAngles.y);
                bedroomposit.Add("tableRoz", item.Table.transform.rotation.eulerAngles.z);
            }
            if (item.Sit != null)
            {
                bedroomposit.Add("sitPosx", item.Sit.transform.position.x);
                bedroomposit.Add("sitPosy", item.Sit.transform.position.y);
                bedroomposit.Add("sitPosz", item.Sit.transform.position.z);
                bedroomposit.Add("sitRox", item.Sit.transform.rotation.eulerAngles.x);
                bedroomposit.Add("sitRoy", item.Sit.transform.rotation.eulerAngles.y);
                bedroomposit.Add("sitRoz", item.Sit.transform.rotation.eulerAngles.z);
            }
            if (item.Cabinet != null)
            {
                bedroomposit.Add("cabinetPosx", item.Cabinet.transform.position.x);
                bedroomposit.Add("cabinetPosy", item.Cabinet.transform.position.y);
                bedroomposit.Add("cabinetPosz", item.Cabinet.transform.position.z);
                bedroomposit.Add("cabinetRox", item.Cabinet.transform.rotation.eulerAngles.x);
                bedroomposit.Add("cabinetRoy", item.Cabinet.transform.rotation.eulerAngles.y);
                bedroomposit.Add("cabinetRoz", item.Cabinet.transform.rotation.eulerAngles.z);
            }
            rm.Add("Position", bedroomposit);
            bedroomsit.Add(rm);


        }

        JSONArray bathroomsit = new JSONArray();
        foreach (var item in bathRmSets)
        {
            JSONObject rm = new JSONObject();
            rm.Add("Name", item.RoomName);
            JSONObject bathroompos = new JSONObject();
            bathroompos.Add("TubPosx", item.Tub.transform.position.x);
            bathroompos.Add("TubPosy", item.Tub.transform.position.y);
            bathroompos.Add("TubPosz", item.Tub.transform.position.z);
            bathroompos.Add("TubRox", item.Tub.transform.rotation.eulerAngles.x);
            bathroompos.Add("TubRoy", item.Tub.transform.rotation.eulerAngles.y);
            bathroompos.Add("TubRoz", item.Tub.transform.rotation.eulerAngles.z);
            if (item.Toilet != null)
            {
                bathroompos.Add("ToiletPosx", item.Toilet.transform.position.x);
                bathroompos.Add("ToiletPosy", item.Toilet.transform.position.y);
                bathroompos.Add("ToiletPosz", item.Toilet.transform.position.z);
                bathroompos.Add("ToiletRox", item.Toilet.transform.rotation.eulerAngles.x);
                bathroompos.Add("ToiletRoy", item.Toilet.transform.rotation.eulerAngles.y);
                bathroompos.Add("ToiletRoz", item.Toilet.transform.rotation.eulerAngles.z);
            }
            if (item.Basin != null)
            {
                bathroompos.Add("BasinPosx", item.Basin.transform.position.x);
                bathroompos.Add("BasinPosy", item.Basin.transform.position.y);
                bathroompos.Add("BasinPosz", item.Basin.transform.position.z);
                bathroompos.Add("BasinRox", item.Basin.transform.rotation.eulerAngles.x);
                bathroompos.Add("BasinRoy", item.Basin.transform.rotation.eulerAngles.y);
                bathroompos.Add("BasinRoz", item.Basin.transform.rotation.eulerAngles.z);
            }
            rm.Add("Position", bathroompos);
            bathroomsit.Add(rm);
        }

        // The returned object has the three top-level keys ResetFurniturePos reads: "Livingroom",
        // "Bedroom" and "Bathroom".
        JSONObject output = new JSONObject();
        output.Add("Livingroom", Livingroom);
        output.Add("Bedroom", bedroomsit);
        output.Add("Bathroom", bathroomsit);

        return output;
    }
    #endregion
    /// <summary>
    /// Shows or hides every recorded living, bedroom and bathroom piece. Unity's bool conversion
    /// skips entries that are null or already destroyed, such as the pieces ChangeLivingRoomBrand
    /// removed.
    /// </summary>
    public void ShowDesigned(bool state)
    {
        if (LivSet.Sofa)
        {
            LivSet.Sofa.gameObject.SetActive(state);
        }
        if (LivSet.TeaTable)
        {
            LivSet.TeaTable.gameObject.SetActive(state);
        }
        if (LivSet.Plant)
        {
            LivSet.Plant.gameObject.SetActive(state);
        }
        if (LivSet.TV)
        {
            LivSet.TV.gameObject.SetActive(state);
        }
        if (LivSet.TVStand)
        {
            LivSet.TVStand.gameObject.SetActive(state);
        }
        if (LivSet.DiningTable)
        {
            LivSet.DiningTable.gameObject.SetActive(state);
        }
        // Only the first four dining chairs are toggled, each guarded by the list's count.
        if (LivSet.DiningChair.Count > 0 && LivSet.DiningChair[0])
        {

            LivSet.DiningChair[0].gameObject.SetActive(state);
        }
        if (LivSet.DiningChair.Count > 1 && LivSet.DiningChair[1])
        {
            LivSet.DiningChair[1].gameObject.SetActive(state);
        }
        if (LivSet.DiningChair.Count > 2 && LivSet.DiningChair[2])
        {
            LivSet.DiningChair[2].gameObject.SetActive(state);
        }
        if (LivSet.DiningChair.Count > 3 && LivSet.DiningChair[3])
        {
            LivSet.DiningChair[3].gameObject.SetActive(state);
        }

        foreach (BedRoomDesignedSet bedroom in bedRmSets)
        {
            if (bedroom.Bed)
            {
                bedroom.Bed.gameObject.SetActive(state);
            }
            if (bedroom.Cabinet)
            {
                bedroom.Cabinet.gameObject.SetActive(state);
            }
            if (bedroom.Sit)
            {
                bedroom.Sit.gameObject.SetActive(state);
            }
            if (bedroom.Table)
            {
                bedroom.Table.gameObject.SetActive(state);
            }
        }
        foreach (BathroomDesignedSet bathRm in bathRmSets)
        {
            if (bathRm.Toilet)
            {
                bathRm.Toilet.gameObject.SetActive(state);
            }
            if (bathRm.Basin)
            {
                bathRm.Basin.gameObject.SetActive(state);
            }
            if (bathRm.Tub)
            {
                bathRm.Tub.gameObject.SetActive(state);
            }
        }

    }

    /// <summary>
    /// Tests whether a preset exists by loading it from the same path PresetDesign uses;
    /// Resources.Load returns null when there is no such TextAsset.
    /// </summary>
    public bool CheckHavePresetDesign(string sceneId)
    {
        if(Resources.Load<TextAsset>("PresetFlatDesign/" + sceneId) != null)
        {
            return true;
        }
        return false;
    }
}
