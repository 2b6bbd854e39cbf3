// Project class missing from the sources, rewritten from its caller (Design_LandscapeController), in the shape of DesignModel.
using UnityEngine;

public class Design_LandscapeModel : Model
{
    public GameObject MaterialBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/MaterialBtn_prefab_landscape"); }
    }
    public GameObject LivingRoomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/LivingRoomToggle_landscape"); }
    }
    public GameObject BedroomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/BedroomToggle_landscape"); }
    }
    public GameObject BathroomToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/BathroomToggle_landscape"); }
    }
    public GameObject KitchenToggle{
        get{ return Resources.Load<GameObject>("UIPrefabs/RoomBtn/KitchenToggle_landscape"); }
    }
    public GameObject FurnitureBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/FurnitureBtn_landscape"); }
    }
    public GameObject PopupFurnitureCatBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/popupFurnitureCatBtn_landscape"); }
    }

    //the controller adds the category name and "_landscape"
    public string MaterailCatResources{
        get{ return "UIPrefabs/MaterialCatBtn/"; }
    }
}
