/*
 * Holds one floor or wall tile: catalog attributes, size, lists of colour, normal and metallic
 * textures, an icon sprite and the allowed laying methods. Constructors take values directly or
 * read one of two JSON record shapes, and each one orders the size so width is the longer side.
 * Textures are appended one at a time after construction and read back by index. GetRandom picks a
 * colour texture index different from the previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using System.IO;
using Newtonsoft.Json;
using SimpleJSON;
using TMPro;
using UnityEngine.UI;

public class FloorData
{
    public string id;
    public string name;
    public string production;
    public string size;
    public string LocalResourcesPath = "";
    public string color;
    public string pattern;
    public string textureList;
    public int textureCount;
    public bool reflect;
    public float width;
    public float height;
    public List<Texture2D> floorTexture;
    public List<Texture2D> normalTexture;
    public List<Texture2D> metallicTexture;
    public Sprite Icon;
    public bool longSizeIcon;
    public bool downloadedAll;
    public bool IsLocal;
    public bool IsWall;
    public List<PlaceMethod> placeMethod;

    /// <summary>
    /// Leaves name, size and placeMethod unset; in every constructor placeMethod stays null until
    /// AddPlaceMethod first runs.
    /// </summary>
    public FloorData() {
        floorTexture = new List<Texture2D>();
        normalTexture = new List<Texture2D>();
        metallicTexture = new List<Texture2D>();
    }
    public FloorData(string name, float width, float height, string localResPath = "", bool downloadall = false)
    {
        this.name = name;
        this.width = width;
        this.height = height;
        SetWidthHeight(this.width, this.height);
        // Uses the parameters, not the swapped fields, so 30 by 60 stores size 30x60 while width
        // becomes 60 and height 30.
        this.size = width + "x" + height;
        floorTexture = new List<Texture2D>();
        normalTexture = new List<Texture2D>();
        metallicTexture = new List<Texture2D>();
        Icon = null;
        LocalResourcesPath = localResPath;
        downloadedAll = downloadall;
        // A tile created as fully downloaded is also marked local.
        IsLocal = downloadall;
    }
    public FloorData(string id, string name, string production, string color, string pattern, float width, float height)
    {
        this.id = id;
        this.name = name;
        this.production = production;
        this.color = color;
        this.pattern = pattern;
        this.width = width;
        this.height = height;
        SetWidthHeight(this.width, this.height);
        this.size = width + "x" + height;
        floorTexture = new List<Texture2D>();
        normalTexture = new List<Texture2D>();
        metallicTexture = new List<Texture2D>();
        Icon = null;
    }

    /// <summary>
    /// Reads the catalog record whose size is a cmsize string such as 60x120; int.Parse throws if
    /// either side is missing or not an integer.
    /// </summary>
    public FloorData(JSONObject json) {
        this.production = "Spain";
        this.color = "D";
        this.pattern = "";
        this.id = (string)json["model"];
        this.name = this.id;
        // reflect is set when the name contains hd or hc in any letter case.
        if (this.name.ToLower().Contains("hd") || this.name.ToLower().Contains("hc")) {
            this.reflect = true;
        } else {
            this.reflect = false;
        }
        // Replaces the Spain default set above, so an empty productionplace ends up as Null.
        this.production = (string)json["productionplace"];
        this.size = (string)json["cmsize"];
        this.size = this.size.Trim();
        this.color = (string)json["color"];
        this.textureList = (string)json["image"];
        this.textureCount = (int)json["imagescount"];
        // Splits on x or X; e.g. 60 x 120 gives sides 60 and 120, and SetWidthHeight then swaps
        // them to width 120, height 60.
        string[] splite = Regex.Split(this.size, "x", RegexOptions.IgnoreCase);
        width = int.Parse(splite[0].Trim());
        height = int.Parse(splite[1].Trim());
        SetWidthHeight(width, height);
        floorTexture = new List<Texture2D>();
        normalTexture = new List<Texture2D>();
        metallicTexture = new List<Texture2D>();
        Icon = null;
        // Each flag is compared with the string Y. Align adds the three parallel methods and
        // random adds the three random ones. Offset gates the three staggered directions, each by
        // its own flag.
        if (json["align"] == "Y") {
            AddPlaceMethod(PlaceMethod.parallelVertical); AddPlaceMethod(PlaceMethod.parallelHorizontal); AddPlaceMethod(PlaceMethod.parallelSlope);
        }
        if (json["random"] == "Y") {
            AddPlaceMethod(PlaceMethod.randomVertical); AddPlaceMethod(PlaceMethod.randomHorizontal); AddPlaceMethod(PlaceMethod.randomSlope);
        }
        if (json["offset"] == "Y") {
            if (json["vertical"] == "Y") {
                AddPlaceMethod(PlaceMethod.staggeredVertical);
            }
            if (json["horizontal"] == "Y") {
                AddPlaceMethod(PlaceMethod.staggeredHorizontal); 
            }
            if (json["oblique"] == "Y") {
                AddPlaceMethod(PlaceMethod.staggeredSlope);
            }
        }
        // Pattern collects names with trailing spaces, e.g. Stone Wood followed by a space, and
        // becomes Null when no flag is set.
        if (json["stone"] == "Y") {
            this.pattern += "Stone ";
        }
        if (json["wood"] == "Y") {
            this.pattern += "Wood ";
        }
        if (json["brick"] == "Y") {
            this.pattern += "Brick ";
        }
        if (this.production == "") {
            this.production = "Null";
        }
        // An empty color becomes D; otherwise only its first character is kept, so Grey becomes G.
        if (this.color == "") {
            this.color = "D";
        } else {
            this.color = this.color.Substring(0,1);
        }
        if (this.pattern == "") {
            this.pattern = "Null";
        }
        downloadedAll = false;
    }
    /// <summary>
    /// Reads the newer record shape. fileList is kept as JSON text and counted by parsing it again,
    /// and size comes from a width/height object. placeTypeJson and patternJson are JSON strings
    /// parsed a second time, with flags compared to true and the staggered methods gated by
    /// offset68.
    /// </summary>
    public FloorData(JSONObject json, bool isRevamp) {
        this.production = "Spain";
        this.color = "D";
        this.pattern = "";
        this.id = (string)json["sku"];
        this.name = (string)json["displayName"];
        if (this.name.ToLower().Contains("hd") || this.name.ToLower().Contains("hc")) {
            this.reflect = true;
        } else {
            this.reflect = false;
        }
        this.color = (string)json["color"];
        this.textureList = json["fileList"].ToString();
        this.textureCount = ((JSONArray)JSON.Parse(this.textureList)).Count;
        this.width = int.Parse((string)json["size"]["width"]);
        this.height = int.Parse((string)json["size"]["height"]);
        SetWidthHeight(width, height);
        floorTexture = new List<Texture2D>();
        normalTexture = new List<Texture2D>();
        metallicTexture = new List<Texture2D>();
        Icon = null;
        JSONObject placeTypeJson = (JSONObject)JSON.Parse((string)json["placeTypeJson"]);
        if (placeTypeJson["align"] == true) {
            AddPlaceMethod(PlaceMethod.parallelVertical); AddPlaceMethod(PlaceMethod.parallelHorizontal); AddPlaceMethod(PlaceMethod.parallelSlope);
        }
        if (placeTypeJson["random"] == true) {
            AddPlaceMethod(PlaceMethod.randomVertical); AddPlaceMethod(PlaceMethod.randomHorizontal); AddPlaceMethod(PlaceMethod.randomSlope);
        }
        if (placeTypeJson["offset68"] == true) {
            if (placeTypeJson["vertical"] == true) {
                AddPlaceMethod(PlaceMethod.staggeredVertical);
            }
            if (placeTypeJson["horizontal"] == true) {
                AddPlaceMethod(PlaceMethod.staggeredHorizontal);
            }
            if (placeTypeJson["oblique"] == true) {
                AddPlaceMethod(PlaceMethod.staggeredSlope);
            }
        }
        JSONObject patternObj = (JSONObject)JSON.Parse((string)json["patternJson"]);
        if (patternObj["stone"] == true) {
            this.pattern += "Stone ";
        }
        if (patternObj["wood"] == true) {
            this.pattern += "Wood ";
        }
        if (patternObj["brick"] == true) {
            this.pattern += "Brick ";
        }
        // production is never read from this record, so it stays Spain; color is kept whole,
        // unlike in the other JSON constructor.
        if (this.production == "") { this.production = "Null"; }
        if (this.pattern == "") { this.pattern = "Null"; }

        this.downloadedAll = false;
    }

    public void SetIcon(Texture2D iconTexture) {
        // Uses integer division: 300 by 100 gives 3 and marks the icon long, while 199 by 100
        // gives 1 and does not.
        if (iconTexture.width / iconTexture.height >= 2) {
            longSizeIcon = true;
        }
        if (iconTexture.height / iconTexture.width >= 2) {
            longSizeIcon = true;
        }
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Icon = Sprite.Create(iconTexture, new Rect(0f, 0f, iconTexture.width, iconTexture.height), new Vector2(0,0));
    }

    /// <summary>
    /// Orders the pair so width is the larger: (30, 60) becomes width 60, height 30; equal sides
    /// stay as given.
    /// </summary>
    public void SetWidthHeight(float w, float h) {
        if (h > w) {
            this.width = h;
            this.height = w;
            return;
        }
        this.width = w;
        this.height = h;
    }

    public void AddTexture(Texture2D texture) {
        floorTexture.Add(texture);
    }

    public void AddNormalTexture(Texture2D texture) {
        normalTexture.Add(texture);
    }

    public void AddMetallic(Texture2D texture) {
        metallicTexture.Add(texture);
    }

    /// <summary>
    /// Throws if no colour texture has been added yet.
    /// </summary>
    public Texture2D GetFirstTexture() {
        return floorTexture[0];
    }
    /// <summary>
    /// Draws indices in [0, count) until one differs from last; e.g. with 3 textures and last 1 it
    /// retries until it gets 0 or 2. A last outside that range is accepted on the first draw.
    /// </summary>
    public int GetRandom(int last) {
        int count = floorTexture.Count;
        if (count == 1) {
            return 0;
        }
        int rand = 0;
        do {
            rand = UnityEngine.Random.Range(0, count);
        }
        while (last == rand);
        return rand;
    }

    public Texture2D GetTexture(int index) {
        return floorTexture[index];
    }
    public Texture2D GetNormalTexture(int index) {
        return normalTexture[index];
    }

    public Texture2D GetMetallicTexture(int index) {
        return metallicTexture[index];
    }

    public bool HasNormalTexture() {
        return normalTexture.Count > 0;
    }

    public bool HasMetallicTexture() {
        return metallicTexture.Count > 0;
    }

    /// <summary>
    /// Creates the list on first use; duplicates are not checked, so a repeated call adds the
    /// method again.
    /// </summary>
    public void AddPlaceMethod(PlaceMethod method) {
        if (this.placeMethod == null) {
            placeMethod = new List<PlaceMethod>();
        }
        this.placeMethod.Add(method);

    }
}
