/*
 * Holds the design scene's data. It provides prefab and material lookups by Resources path,
 * material type names per surface and room, and furniture category lists, each English array
 * paired by index with an array of display labels. The floor, wall and ceiling furniture getters
 * read VersionSelect.Instance.Version every time they are called. They return the Normal or Office
 * set, so a version change shows up on the next read. Floor state is FloorDataList plus the floor
 * held in SelectedFloor. FloorParent, WindowList and DoorList are left for other code to assign.
 */
using System.Collections.Generic;
using UnityEngine;

public class DesignModel : Model
{

    /// <summary>
    /// Hidden from the Inspector, so it is set from code rather than in the editor.
    /// </summary>
    [HideInInspector]public GameObject FloorParent;
    //目前選的樓層
    private FloorData _selectedFloor;
    /// <summary>
    /// Starts empty. FillTestFloorData swaps in a new list, so a reference held to the old list
    /// stops seeing updates.
    /// </summary>
    public List<FloorData> FloorDataList = new List<FloorData>();

    

    /// <summary>
    /// Every prefab property here calls Resources.Load on each read and returns null when no
    /// GameObject exists at that path. A caller that needs one often can keep the returned object.
    /// </summary>
    public GameObject FlatStructureUI{
        get{ return Resources.Load<GameObject>("UIPrefabs/FlatStructure/FlatStructureUI"); }
    }
    public GameObject MaterialBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/MaterialBtn_prefab"); }
    }
    public GameObject WallBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/WallBtn_prefab"); }
    }
    public GameObject RoomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomToggle"); }
    }
    public GameObject LivingRoomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/LivingRoomToggle"); }
    }
    public GameObject BedroomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/BedroomToggle"); }
    }
    public GameObject BathroomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/BathroomToggle"); }
    }
    public GameObject KitchenToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/KitchenToggle"); }
    }
    public GameObject FurnitureBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/FurnitureBtn"); }
    }
    public GameObject WallShingPrefab{
        get{ return Resources.Load<GameObject>("UIPrefabs/WallShingPrefab"); }
    }

    /// <summary>
    /// Material names and labels come in pairs: the name at index i in an English array goes with
    /// index i of its _chit partner. Each pair must keep the same length and order.
    /// </summary>
    public string[] floorNormalArray = new string[]{
        "Wood", "Brick", "Stone"
    };
    public string[] floorNormalArray_chit = new string[]{
        "木板", "磁磚", "石材"
    };
    public string[] wallNormalArray = new string[]{
        "Paint", "WallPaper", "Wood", "Brick", "Stone"
    };
    public string[] wallNormalArray_chit = new string[]{
        "油漆","牆紙", "木板", "磁磚", "石材"
    };
    /// <summary>
    /// Bathroom and kitchen floors and walls offer only Brick and Stone, spelled exactly as in the
    /// general arrays.
    /// </summary>
    public string[] tolietFloorArray = new string[]{
        "Brick", "Stone"
    };
    public string[] tolietFloorArray_chit = new string[]{
        "磁磚", "石材"
    };
    public string[] tolietWallArray = new string[]{
        "Brick", "Stone"
    };
    public string[] tolietWallArray_chit = new string[]{
        "磁磚", "石材"
    };
    public string[] kitchenFloorArray = new string[]{
        "Brick", "Stone"
    };
    public string[] kitchenFloorArray_chit = new string[]{
        "磁磚", "石材"
    };
    public string[] kitchenWallArray = new string[]{
        "Brick", "Stone"
    };
    public string[] kitchenWallArray_chit = new string[]{
        "磁磚", "石材"
    };
    /// <summary>
    /// Ceilings share the Paint and WallPaper names with walls and have no Wood, Brick or Stone
    /// option.
    /// </summary>
    public string[] ceilingArray = new string[]{
        "Paint","WallPaper"
    };
    public string[] ceilingArray_chit = new string[]{
        "油漆","牆紙"
    };

    /// <summary>
    /// These getters return the fields themselves, not copies. A caller that changes an element
    /// changes it for every other reader of the model.
    /// </summary>
    public string[] FloorNormalArray{
        get{ return floorNormalArray; }
    }
    public string[] WallNormalArray{
        get{ return wallNormalArray; }
    }
    public string[] TolietFloorArray{
        get{ return tolietFloorArray; }
    }
    public string[] TolietWallArray{
        get{ return tolietWallArray; }
    }
    public string[] KitchenFloorArray{
        get{ return kitchenFloorArray; }
    }
    public string[] KitchenWallArray{
        get{ return kitchenWallArray; }
    }
    public string[] CeilingArray{
        get{ return ceilingArray; }
    }

    /// <summary>
    /// Chooses by the current app version on each read. Normal gives the ten-entry _normal list,
    /// Office gives the three-entry _office list, and any other version gives null, which callers
    /// must check for.
    /// </summary>
    public string[] FloorFurnitureCatArray{
        get{ 
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return FloorFurnitureCatArray_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return FloorFurnitureCatArray_office;
            }
            return null;
        }
    }
    /// <summary>
    /// Uses the same version test as FloorFurnitureCatArray, so index i in both results names the
    /// same category. Under Office, index 0 pairs the key "Dining Table" with that set's own label.
    /// </summary>
    public string[] FloorFurnitureCat_Tranlate_CHT{
        get{
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return FloorFurnitureCat_Tranlate_CHT_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return FloorFurnitureCat_Tranlate_CHT_office;
            }
            return null;
        }
    }
    /// <summary>
    /// Wall and ceiling sets hold a single entry under both versions, so Normal and Office return
    /// the same key with their own label arrays.
    /// </summary>
    public string[] WallFurnitureCatArray{
        get{ 
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return WallFurnitureCatArray_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return WallFurnitureCatArray_office;
            }
            return null;
        }
    }
    public string[] WallFurnitureCat_Tranlate_CHT{
        get{ 
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return WallFurnitureCat_Tranlate_CHT_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return WallFurnitureCat_Tranlate_CHT_office;
            }
            return null;
        }
    }
    public string[] CeilingFurnitureCatArray{
        get{ 
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return CeilingFurnitureCatArray_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return CeilingFurnitureCatArray_office;
            }
            return null;
        }
    }
    public string[] CeilingFurnitureCat_Tranlate_CHT{
        get{ 
            if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Normal){
                return CeilingFurnitureCat_Tranlate_CHT_normal;
            }else if(VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office){
                return CeilingFurnitureCat_Tranlate_CHT_office;
            }
            return null;
        }
    }

//慣用
public string[] FloorFurnitureCatArray_normal = new string[]{
        "Dining Table","Side Table",
        "Coffee Table","Dining Chair",
        "Sofa","Sideboard",
        "Floor Object","TV Stand",
        "Bed","Floor Lamp",
};
/// <summary>
/// Ten labels matching FloorFurnitureCatArray_normal one for one. A new category needs its label at
/// the same position here.
/// </summary>
public string[] FloorFurnitureCat_Tranlate_CHT_normal = new string[]{
        "餐桌","邊桌",
        "茶几","餐椅",
        "梳化","櫥櫃", 
        "地板物品","電視櫃",
        "睡床","落地燈",
};

public string[] WallFurnitureCatArray_normal = new string[]{
        "Wall Object"
    };
public string[] WallFurnitureCat_Tranlate_CHT_normal = new string[]{
        "雜項"
    };

public string[] CeilingFurnitureCatArray_normal = new string[]{
        "Ceiling Lamp"
    };
public string[] CeilingFurnitureCat_Tranlate_CHT_normal = new string[]{
        "天花燈"
    };

//慣用-------------------------
//廁所
public string[] Bathroom_WallFurnitureCatArray = new string[]{
        "Basin"
    };
/// <summary>
/// No version getter returns the bathroom arrays, so code that needs them reads these fields
/// directly. Each key pairs with the label at the same index.
/// </summary>
public string[] Bathroom_WallFurnitureCat_Tranlate_CHT = new string[]{
        "面盆"
    };
public string[] Bathroom_FloorFurnitureCatArray = new string[]{
        "Tub","Toilet"
    };
public string[] Bathroom_FloorFurnitureCat_Tranlate_CHT = new string[]{
        "浴缸","廁所"
    };

//慣用web
public string[] FloorFurnitureCatArray_web = new string[]{
        "Side Table","Sideboard","TV Stand",
};
/// <summary>
/// The web label arrays hold English text instead of Chinese, and these floor labels repeat their
/// keys word for word.
/// </summary>
public string[] FloorFurnitureCat_Tranlate_CHT_web = new string[]{
        "Side Table","Sideboard","TV Stand",
};
public string[] WallFurnitureCatArray_web = new string[]{
        "Wall Object"
    };
/// <summary>
/// Here the label differs from its key, so lookups must go by index rather than by matching text.
/// </summary>
public string[] WallFurnitureCat_Tranlate_CHT_web = new string[]{
        "Misc"
    };
public string[] CeilingFurnitureCatArray_web = new string[]{
        "Ceiling Lamp"
    };
public string[] CeilingFurnitureCat_Tranlate_CHT_web = new string[]{
        "Lamp"
    };
//慣用web-------------------------

public string[] FloorFurnitureCatArray_office = new string[]{
        "Dining Table","Dining Chair","Floor Object",
    };
/// <summary>
/// Office keys are a subset of the normal floor keys. Only the labels here differ from the normal
/// ones.
/// </summary>
public string[] FloorFurnitureCat_Tranlate_CHT_office = new string[]{
        "辦公桌", "辦公椅", "檔案櫃"
    };
public string[] WallFurnitureCatArray_office = new string[]{
        "Wall Object"
    };
public string[] WallFurnitureCat_Tranlate_CHT_office = new string[]{
        "雜項"
    };
public string[] CeilingFurnitureCatArray_office = new string[]{
        "Ceiling Lamp"
    };
public string[] CeilingFurnitureCat_Tranlate_CHT_office = new string[]{
        "天花燈"
    };

/*********************************
設計之家Json
**********************************/

    public List<Window> WindowList;
    /// <summary>
    /// Neither this nor WindowList has an initializer, so both are null until assigned elsewhere.
    /// </summary>
    public List<Door> DoorList;
    
    /// <summary>
    /// Discards the current list and builds a new one with thirteen entries. They share the same
    /// two numbers, an empty string and false, and differ only in the first argument. SelectedFloor
    /// is not touched, so it may still refer to an entry of the old list.
    /// </summary>
    public void FillTestFloorData(){
        FloorDataList = new List<FloorData>();
        FloorDataList.Add(new FloorData("JYS0911",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0871",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0879",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0885",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0896",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0937",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0949",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0953",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0960",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0966",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0970",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JSY0838",2190f,200f,"",false));
        FloorDataList.Add(new FloorData("JYSY0992",2190f,200f,"",false));

    }

    /// <summary>
    /// From here on, loads use an as-cast, which yields null both when the path is missing and when
    /// the asset is not a GameObject.
    /// </summary>
    public GameObject FadeTitle{
        get{ return Resources.Load("UIPrefabs/FadeTitle") as GameObject; }
    }
    public GameObject RoomBtn{
        get{ return Resources.Load("UIPrefabs/RoomBtn2/RoomBtnSeed") as GameObject; }
    }
    public GameObject RoomBtn_num{
        get{ return Resources.Load("UIPrefabs/RoomBtn2/RoomBtnSeed_num") as GameObject; }
    }
    /// <summary>
    /// A folder prefix ending in a slash, meant to have an asset name appended before loading.
    /// </summary>
    public string RoomImgPath{
        get{ return "UIPrefabs/RoomBtn2/"; }
    }

    public GameObject WallFade{
        get{ return Resources.Load("UIPrefabs/WallFade") as GameObject; }
    }

    public GameObject FlatBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/FlatBtn") as GameObject; }
    }
    public GameObject LivingroomBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/LivingroomBtn") as GameObject; }
    }
    public GameObject BedroomBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/BedroomBtn") as GameObject; }
    }
    public GameObject BathroomBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/BathroomBtn") as GameObject; }
    }
    public GameObject KitchenBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/KitchenBtn") as GameObject; }
    }
    public GameObject CameraBtn{
        get{ return Resources.Load("UIPrefabs/ProgressBar/CameraBtn") as GameObject; }
    }
    public GameObject StepBox{
        get{ return Resources.Load("UIPrefabs/ProgressBar/StepBox") as GameObject; }
    }
    public GameObject StepBox2{
        get{ return Resources.Load("UIPrefabs/ProgressBar/DesignStepBtnList") as GameObject; }
    }
    public GameObject DefaultToilet{
        get{ return Resources.Load("Prefabs/DefaultFurnitureSet/DefaultToilet") as GameObject; }
    }
    public GameObject DefaultBasin{
        get{ return Resources.Load("Prefabs/DefaultFurnitureSet/DefaultBasin") as GameObject; }
    }
    public GameObject DefaultTub{
        get{ return Resources.Load("Prefabs/DefaultFurnitureSet/DefaultTub") as GameObject; }
    }
    public GameObject PopupFurnitureCatBtn{
        get{ return Resources.Load("UIPrefabs/popupFurnitureCatBtn") as GameObject; }
    }
    public GameObject FurniturePricingList{
        get{ return Resources.Load("UIPrefabs/Price/FurniturePriceList") as GameObject; }
    }
    /// <summary>
    /// A separate prefab in the same folder as FurniturePricingList. The caller decides which of
    /// the two to load.
    /// </summary>
    public GameObject FurniturePricingList_port{
        get{ return Resources.Load("UIPrefabs/Price/FurniturePriceList_port") as GameObject; }
    }

    /// <summary>
    /// Loads the material on every read and yields null if none exists at that path.
    /// </summary>
    public Material OutlineMaterial
    {
        get => Resources.Load<Material>("Materials/outlineMaterial");
    }


    /// <summary>
    /// Same literal as ARSceneModel.MaterailCatResources, but a separate copy, so editing one does
    /// not change the other.
    /// </summary>
    public string MaterailCatResources{
        get{ return "UIPrefabs/MaterialCatBtn/"; }
    }

    /// <summary>
    /// Plain wrapper over _selectedFloor with no check that the value belongs to FloorDataList.
    /// </summary>
    public FloorData SelectedFloor
    {
        get{ return  _selectedFloor; }
        set{ _selectedFloor = value; }
    }
}
