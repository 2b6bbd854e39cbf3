/*
 * Builds a material entry from one JSON record: it copies the ids and names, maps the material and
 * wall type codes to a place and a type, and forms the icon and file URLs from the API root.
 * setTexture later attaches the loaded texture and an icon sprite made from it.
 */
using UnityEngine;
using SimpleJSON;


public class MaterialData
{
    public string place = "Wall";
    public string type = "";
    public string FileID;
    public string FileName;
    public string TextureName;
    public Texture2D tex;
    public Material mat;
    public Color OriginColor;
    public Sprite icon;
    public string FileURL;
    public string IconURL;
    public string Detail;
    public bool IsTemplate;

    public MaterialData(JSONObject json, bool isTemp)
    {
        FileID = (string)json["fileId"];
        // FileName is read from fileId as well, so it equals FileID after construction.
        FileName = (string)json["fileId"];
        Detail = (string)json["detail"];
        TextureName = (string)json["displayName"];
        if(json["materialType"]!="" || json["materialType"]!=null){
            // Only "f" gives Floor; any other value gives Wall.
            if((string)json["materialType"]=="f"){
                place = "Floor";
            }else{
                place = "Wall";
            }
        }else{
            place = "Wall";
        }

        // "w" gives WallPaper; "p" gives Paint, or FloorPaint when the display name contains
        // "floor"; any other code leaves type empty.
        string temp = (string)json["wallType"];
        if(temp=="w"){type="WallPaper";}else if(temp=="p"){type = "Paint";
            if(TextureName.Contains("floor")){type = "FloorPaint";}
        }
        IsTemplate = isTemp;
        IconURL = AppConfig.CalnotiaAPIRoot+"/"+(string)json["icon"];
        // The file URL depends only on the platform, not on this record.
        FileURL = AppConfig.CalnotiaAPIRoot+"/Actions/getTemplateFileById@"+AppConfig.GetPlatform;
    }

    public void setTexture(Texture2D texture)
    {
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Sprite spt = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        icon = spt;
        tex = texture;
    }
}
