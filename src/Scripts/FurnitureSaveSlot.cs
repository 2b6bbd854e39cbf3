/*
 * Stores saved placements of one furniture item, keyed by FileID, as room, position and rotation
 * entries, and rebuilds them. LoadFurniture finds the item's FurnitureData through the
 * MainController beside the DesignController, then starts a download coroutine whose callback
 * places one object per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft;
using Newtonsoft.Json;
using Unity.Services.Analytics;
using UnityEngine.SceneManagement;

[Serializable]
public class FurnitureSaveSlot
{
    public string FileID;
    public List<FurnitureSaveData> FurnitureList;

    public FurnitureSaveSlot(string id)
    {
        FileID = id;
        FurnitureList = new List<FurnitureSaveData>();
    }


    public void AddFurniture(Room byRoom, Vector3 pos, Quaternion ro)
    {
        FurnitureList.Add(new FurnitureSaveData(byRoom, pos, ro));
    }

    public IEnumerator LoadFurniture(DesignController designController)
    {
        // With no FileID match, Find yields null, so nothing is placed and only the wait runs.
        FurnitureData furnitureData = designController.GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == FileID);
        Debug.Log("LoadFurniture - " + furnitureData?.FileName + "  ,Amout = " + FurnitureList.Count);
        if (furnitureData != null)
        {
            FurnitureBtn btn = new FurnitureBtn();
            btn.BtnFurntirueData = furnitureData;

            // Callback for the download; all entries share one btn and its furniture data.
            Action error = () =>
            {
                foreach (FurnitureSaveData item in FurnitureList)
                {
                    GameObject obj = item.myRoom.AddNewFurniture(btn, null, null, "", null, "");
                    obj.transform.position = item.pos;
                    obj.transform.rotation = item.ro;


                }
            };

            // Runs on designController and is not awaited, so the 0.1 second wait below does not
            // track the download.
            designController.StartCoroutine(btn.DownloadFurntiure(error, true));
        }
        yield return new WaitForSeconds(0.1f);
    }
}

[Serializable]
public class FurnitureSaveData
{
    public Room myRoom;
    public Vector3 pos;
    public Quaternion ro;

    public FurnitureSaveData(Room myRoom, Vector3 pos, Quaternion ro)
    {
        this.myRoom = myRoom;
        this.pos = pos;
        this.ro = ro;
    }
}
