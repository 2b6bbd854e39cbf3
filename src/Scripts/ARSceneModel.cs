/*
 * Supplies the AR scene with a folder path for material category buttons, a furniture button
 * prefab and furniture category names with Chinese labels paired by index.
 */
using UnityEngine;

public class ARSceneModel : Model
{
    public string MaterailCatResources{
        get{ return "UIPrefabs/MaterialCatBtn/"; }
    }
    public GameObject FurnitureBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/FurnitureBtn"); }
    }
    /// <summary>
    /// Each name at index i goes with the label at index i in FurnitureCat_Tranlate_CHT. Both
    /// arrays hold eight entries, so any change must keep the two in step.
    /// </summary>
    public string[] FurnitureCatArray = new string[]{
        "Side Table","Sofa","Sideboard","Floor Object","TV Stand","Bed","Ceiling Lamp","Wall Object"
    };
    public string[] FurnitureCat_Tranlate_CHT = new string[]{
        "邊桌","沙發","櫥櫃","地板物品","電視櫃","睡床","天花燈","雜項"
    };
}
