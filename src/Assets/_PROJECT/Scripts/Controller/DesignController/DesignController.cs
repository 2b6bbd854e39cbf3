/*
 * Saves the current design as a JSON text file. A SaveLoader is built either from the
 * project-setting form fields or from a timestamp name, and its serialized project is wrapped with
 * the selected flat's file id. The result is written as UTF-8 under the app's persistent data
 * folder, and then the caller's callback runs.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;


public partial class DesignController : Controller
{
    public enum DesignStepEnum { LivingRoom = 1, Bedroom = 2, Bathroom = 3, Kitchen = 4, Officeroom = 5, Meetingroom = 6, Serverroom = 7, Publictoilet = 8, Camera=99, Render = 100, Style=999 }
    public enum RoomStepEnum { Pattern = 1, Floor =2, Wall = 3, FeatureWall = 4, Style = 5, Furniture = 6, Window = 7, Door = 8, FalseCeiling = 9, GroudLine = 10 }
    public enum ApplyWayEnum { None = 1, This= 2, All = 3, Group = 4}

    /// <summary>
    /// The body never yields before its end, so the whole save runs synchronously on the
    /// coroutine's first step.
    /// </summary>
    public IEnumerator SaveDesign(System.Action Callback, bool finished = false, bool quickSave = false)
    {

        // The block panel is turned on before SaveProject and off again right after it returns.
        dv.BlockPanel.gameObject.SetActive(true);
        SaveLoader sl;
        if (finished == true)
        {
            string projectName = dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text;
            string address = dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/AddressField").GetComponent<InputField>().text;
            string clientname = dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text;
            string contact = dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text;
            sl = new SaveLoader(projectName, address, clientname, contact);
        }
        else
        {
            Debug.LogError("not finished save");
            // The name joins the culture-formatted long date and long time with no separator
            // between them.
            sl = new SaveLoader(System.DateTime.Now.ToLongDateString() + System.DateTime.Now.ToLongTimeString(), "", "", "");
        }

        
        JSONObject j = sl.SaveProject();

        dv.BlockPanel.gameObject.SetActive(false);

        JSONObject json = new JSONObject();
        json.Add("SaveJson", j);
        // This needs a HomeController on the same GameObject with SelectedFlatData set; otherwise
        // this line throws.
        json.Add("TargetSceneId", GetComponent<HomeController>().SelectedFlatData.FileID);

        Debug.LogError(json);
        var fileFullPath = Path.Combine(Application.persistentDataPath, "SavedDesignFloorPlan");
        if (!Directory.Exists(fileFullPath))
        {
            Directory.CreateDirectory(fileFullPath);
        }
        DateTime e = DateTime.Now;
        // File names have minute resolution, for example a save at 09:42 ends in "-0942.txt", so a
        // second save within the same minute replaces the first.
        string fileName = e.ToString("yyyyMMdd-HHmm") + ".txt";
        fileFullPath = Path.Combine(fileFullPath, fileName);
        if (File.Exists(fileFullPath)) File.Delete(fileFullPath);
        string dataString = json.ToString();
        byte[] bytebuf = System.Text.Encoding.UTF8.GetBytes(dataString);
        File.WriteAllBytes(fileFullPath, bytebuf);
        Debug.Log(fileFullPath);
        // The callback is invoked only after the file is written.
        Callback.Invoke();
        yield break;
    }
}
