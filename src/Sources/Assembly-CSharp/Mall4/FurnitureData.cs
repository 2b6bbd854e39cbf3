/*
 * Turns JSON records from the catalogue service into category and furniture objects. Each
 * constructor copies string fields from the record's keys. FurnitureData also builds an absolute
 * icon URL and a file URL from AppConfig and collects the tag texts. The icon sprite is filled in
 * later through setTexture.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class FurnitureCategory
{
    public string CategoryName;
    public string ID;
    public string ModifiedDate;
    public FurnitureCategory(JSONObject json)
    {
        CategoryName = json["categoryName"];
        ID = json["categoryId"];
        ModifiedDate = json["modifiedDate"];
    }
}
public class FurnitureData
{
    public string FileID;
    public string FileName;
    public string FurnitureName;
    public string CategoryId;
    public string price;
    public string detail;
    public string IconURL;
    public string FileURL;
    public Sprite icon;
    public GameObject prefab;
    public List<string> Tags;

    public FurnitureData(JSONObject json)
    {

        FileID = json["fileId"];
        FileName = json["fileName"];
        FurnitureName = json["displayName"];
        CategoryId = json["categoryId"];
        price = json["price"];
        detail = json["detail"];
        IconURL = AppConfig.CalnotiaAPIRoot + "/" + json["icon"];
        FileURL = AppConfig.CalnotiaAPIRoot + "/Actions/getTemplateFileById@" + AppConfig.GetPlatform;


        // Each tagsList element must be a JSON object, and its "text" value is appended; a
        // non-object element makes the cast throw.
        JSONArray Tagscontent = json["tagsList"].AsArray;
        Tags = new List<string>();
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> item in Tagscontent)
        {
            JSONObject tmp = (JSONObject)item.Value;
            Tags.Add(tmp["text"].Value);
        }
    }
    public void setTexture(Texture2D texture)
    {
        // The sprite spans the whole texture, with its pivot at the bottom-left corner.
        Sprite sp = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0f, 0f));
        this.icon = sp;
    }
}
