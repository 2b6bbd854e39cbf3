/*
 * Holds one saved design project, filled either field by field when a project is created or from a
 * server listing JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
using SimpleJSON;

public class DesignProject
{
    public string SaveId;
    public string DesignerName;
    public string CompanyName;
    public string ProjectName;
    public string FlatAddress;
    public string DesignSceneId;
    public bool Finished;
    public bool Rendered;

    public JSONObject SavedDesignJSON;

    public DesignProject() { }

    public DesignProject(string designerName, string companyName, string name, string address, string sceneId, JSONObject designJson, bool finish = false)
    {
        DesignerName = designerName;
        CompanyName = companyName;
        ProjectName = name;
        FlatAddress = address;
        DesignSceneId = sceneId;
        SavedDesignJSON = designJson;
        Finished = finish;
    }

    /// <summary>
    /// Only the id, name, scene id and the two status flags come from this JSON; designer, company,
    /// address and the design JSON stay null.
    /// </summary>
    public DesignProject(JSONObject projectjson)
    {
        SaveId = (string)projectjson["saveId"];
        ProjectName = (string)projectjson["name"];
        DesignSceneId = (string)projectjson["targetSceneId"];
        Finished = (bool)projectjson["isDesignFinished"];
        Rendered = (bool)projectjson["doneRender"];
    }
}
