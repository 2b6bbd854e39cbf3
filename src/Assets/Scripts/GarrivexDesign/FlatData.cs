/*
 * Describes one flat template or address record built from server JSON, with URLs built on
 * AppConfig.CalnotiaAPIRoot. The three constructors read template fields, template fields plus a
 * separate address object, or an address-only object. setTexture turns a downloaded texture into
 * the icon sprite, and ContainTag searches the tags.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Linq;

public class FlatData
{
    public string FileID;
    public string FileName;
    public string DisplayName;
    public string Region;
    public string District;
    public string Estate;
    public string Phase;
    public string Tower;
    public string Floor;
    public string Room;
    public string Detail;
    public Sprite icon;
    public string FileURL;
    public string IconURL;
    public string[] Tags;

    public FlatData()
    {

    }

    public FlatData(JSONObject json)
    {
        FileID = (string)json["fileId"];
        FileName = (string)json["fileName"];
        DisplayName = (string)json["displayName"];
        // Each tagsList element is an object whose text field becomes one tag, in order.
        JSONArray tagsarr = (JSONArray)json["tagsList"];
        Tags = new string[tagsarr.Count];
        for (int i = 0; i < (Tags.Length); i++)
        {
            Tags[i] = (string)tagsarr[i]["text"];
        }
        Detail = (string)json["detail"];
        IconURL = AppConfig.CalnotiaAPIRoot + "/" + (string)json["icon"];
        // FileURL does not include the file id; it is the same endpoint for every template, with
        // the platform appended.
        FileURL = AppConfig.CalnotiaAPIRoot + "/Actions/getTemplateFileById@" + AppConfig.GetPlatform;
    }

    public FlatData(JSONObject json, JSONObject addressjson)
    {
        FileID = (string)json["fileId"];
        FileName = (string)json["fileName"];
        DisplayName = (string)json["displayName"];
        JSONArray tagsarr = (JSONArray)json["tagsList"];
        Tags = new string[tagsarr.Count];
        for (int i = 0; i < (Tags.Length); i++)
        {
            Tags[i] = (string)tagsarr[i]["text"];
        }
        Region = (string)addressjson["region"];
        District = (string)addressjson["district"];
        Estate = (string)addressjson["estate"];
        Phase = (string)addressjson["phase"];
        Tower = (string)addressjson["tower"];
        Floor = (string)addressjson["floor"];
        Room = (string)addressjson["room"];
        Detail = (string)json["detail"];
        IconURL = AppConfig.CalnotiaAPIRoot + "/" + (string)json["icon"];
        FileURL = AppConfig.CalnotiaAPIRoot + "/Actions/getTemplateFileById@" + AppConfig.GetPlatform;
    }

    /// <summary>
    /// For an address-only record, addressId fills the id, file name and display name, and the
    /// single tag json marks it, so ContainTag("json") separates it from templates; the URLs and
    /// detail are empty strings.
    /// </summary>
    public FlatData(JSONObject json, bool isJson)
    {
        FileID = (string)json["addressId"];
        FileName = (string)json["addressId"];
        DisplayName = (string)json["addressId"];
        Tags = new string[1];
        Tags[0] = "json";

        Region = (string)json["region"];
        District = (string)json["district"];
        Estate = (string)json["estateName"];
        Phase = (string)json["phase"];
        Tower = (string)json["tower"];
        Floor = (string)json["floor"];
        Room = (string)json["room"];
        Detail = "";
        IconURL = "";
        FileURL = "";
    }

    public void setTexture(Texture2D texture)
    {
        if (texture == null)
            return;
        // The sprite covers the whole texture with its pivot at the bottom-left corner; a null
        // texture leaves the current icon.
        Sprite spr = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        this.icon = spr;

    }

    public bool ContainTag(string tag)
    {
        // Matches the tags exactly, case included.
        return Tags.ToList().Contains(tag);
    }
}
