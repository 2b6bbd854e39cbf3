/*
 * Configures one material or tiling button in the design UI, and one of the three MaterialBtnSetup
 * overloads must run before the button is used. Each overload sets Type and its data field,
 * reparents the button, builds ApplyFunction, registers the click listener and adds ITouchableUI
 * to the button and all of its descendants. ApplyFunction gathers the selected structure, puts it
 * first, appends the matching walls, ceilings or floors of every grouped room, and asks the
 * structure at index 0 to paint the whole list. A click's effect depends on
 * DesignController.ApplyWay. DownloadMaterialTexture and StopDownloadTexture start and cancel the
 * lazy icon load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MaterialBtn: MonoBehaviour {
    /// <summary>
    /// Set only by the floor overload; DownloadMaterialTexture(bool) checks it before
    /// btnMaterialData.
    /// </summary>
    public FloorData BtnFloorData;

    /// <summary>
    /// Set by both material overloads.
    /// </summary>
    public MaterialData btnMaterialData;

    public Sprite FloorTexture;

    /// <summary>
    /// "material" or "floordata", depending on which overload ran.
    /// </summary>
    public string Type;

    /// <summary>
    /// Colour that the sub-colour overload passes to PaintSubColor.
    /// </summary>
    public Color SubColor;
    private bool _iconApplyed;

    /// <summary>
    /// Marks buttons built by the sub-colour overload.
    /// </summary>
    public bool IsSubColorBtn;

    /// <summary>
    /// Called from the click listener when ApplyWay is neither None nor All.
    /// </summary>
    public Action ApplyFunction;

    /// <summary>
    /// In the material overload, false makes a click generate sub-colour swatches instead of
    /// painting.
    /// </summary>
    public bool isWallPaper;

    public bool IconDownloading;
    public bool IconDownloaded;
    /// <summary>
    /// Kept so StopDownloadTexture stops the same enumerator it started.
    /// </summary>
    private IEnumerator TextureDEnum;


    /// <summary>
    /// Sub-colour overload: unlike the other two, it does not reset local scale, position or
    /// rotation after reparenting.
    /// </summary>
    public void MaterialBtnSetup(Transform functionPivotPoint, Transform parent, MaterialData md, Color subColor)
    {
        Type = "material";
        transform.SetParent(parent);
        SubColor = subColor;
        IsSubColorBtn = true;
        btnMaterialData = md;

        ApplyFunction = delegate ()
        {
            functionPivotPoint.GetComponent<DesignController>().GetCurrentRoomStep();
            functionPivotPoint.GetComponent<DesignController>().GetCurrentRoom();
            FlatStructure selectedFlatStructure = functionPivotPoint.GetComponent<DesignController>().GetSelectedFlatStructure();
            if (selectedFlatStructure == null)
            {
                return;
            }
            if (selectedFlatStructure is Wall)
            {
                // The selected wall comes first because PaintSubColor is called on list[0]; if it
                // also belongs to a grouped room, it appears in the list twice.
                List<Wall> list = new List<Wall>();
                list.Add((Wall)selectedFlatStructure);
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Wall item in room.GetWallList())
                        {
                            list.Add(item);
                        }
                    }
                }
                list[0].PaintSubColor(md, subColor, list);
            }
            else if (selectedFlatStructure is Ceiling)
            {
                // Same pattern for ceilings; a selection that is neither a wall nor a ceiling
                // paints nothing but is still unhighlighted below.
                List<Ceiling> list2 = new List<Ceiling>();
                list2.Add((Ceiling)selectedFlatStructure);
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room2 in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Ceiling item2 in room2.GetCeilingList())
                        {
                            list2.Add(item2);
                        }
                    }
                }
                list2[0].PaintSubColor(md, subColor, list2);
            }
            selectedFlatStructure.SetHightlight(false, false);
        };
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // The panel is triggered and this button recorded before ApplyWay is read; with None
            // nothing is painted on this click.
            functionPivotPoint.GetComponent<DesignController>().TriggerMatApplyWayPan();
            functionPivotPoint.GetComponent<DesignController>().SelectedMaterialButton = this;
            if (functionPivotPoint.GetComponent<DesignController>().ApplyWay != DesignController.ApplyWayEnum.None)
            {
                if (functionPivotPoint.GetComponent<DesignController>().ApplyWay == DesignController.ApplyWayEnum.All)
                {
                    functionPivotPoint.GetComponent<DesignController>().ApplyMaterialToAllWallInRoom();
                }
                else
                {
                    ApplyFunction();
                }
            }
            // Clears "highlight" on every Button under parent, this one included, then turns its
            // own back on; each of those buttons needs that child.
            foreach (Button componentsInChild in parent.GetComponentsInChildren<Button>())
            {
                componentsInChild.transform.Find("highlight").gameObject.SetActive(false);
            }
            transform.Find("highlight").gameObject.SetActive(true);

        });

        // Passing true to GetComponentsInChildren includes inactive descendants, so hidden parts
        // of the button also receive ITouchableUI.
        transform.gameObject.AddComponent<ITouchableUI>();
        foreach (var item in transform.GetComponentsInChildren<RectTransform>(true))
        {
            item.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }
    /// <summary>
    /// Material or wallpaper overload: after reparenting, scale, position and rotation are reset so
    /// layout starts from a known pose.
    /// </summary>
    public void MaterialBtnSetup(Transform functionPivotPoint, Transform parent, MaterialData md, bool isWallpaper)
    {
        Type = "material";
        btnMaterialData = md;
        transform.SetParent(parent);
        isWallPaper = isWallpaper;
        transform.localScale = Vector3.one;
        GetComponent<RectTransform>().localPosition = Vector3.zero;
        GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);

        ApplyFunction = delegate ()
        {
            functionPivotPoint.GetComponent<DesignController>().GetCurrentRoomStep();
            functionPivotPoint.GetComponent<DesignController>().GetCurrentRoom();
            FlatStructure selectedFlatStructure = functionPivotPoint.GetComponent<DesignController>().GetSelectedFlatStructure();
            if (selectedFlatStructure == null)
            {
                return;
            }
            if (selectedFlatStructure is Wall)
            {
                List<Wall> list = new List<Wall>();
                list.Add((Wall)selectedFlatStructure);
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Wall item in room.GetWallList())
                        {
                            list.Add(item);
                        }
                    }
                }

                // PaintMaterial runs as a coroutine on this button, so it stops if the button is
                // destroyed or deactivated.
                StartCoroutine(list[0].PaintMaterial(btnMaterialData, list));
            }
            else if (selectedFlatStructure is Ceiling)
            {
                List<Ceiling> list = new List<Ceiling>();
                list.Add(((Ceiling)selectedFlatStructure));
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Ceiling item in room.GetCeilingList())
                        {
                            list.Add((item));
                        }
                    }
                }

                StartCoroutine(list[0].PaintMaterial(btnMaterialData, list));
            }
            selectedFlatStructure.SetHightlight(false, false);
        };
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // A non-wallpaper material only asks the current room's first wall to generate
            // sub-colour swatches and hides the info button on both dv and dlv. That requires a
            // current room with at least one wall.
            if (!isWallPaper)
            {
                StartCoroutine(functionPivotPoint.GetComponent<DesignController>().GetCurrentRoom().GetWallList()[0].GenSubColor(btnMaterialData));
                functionPivotPoint.GetComponent<DesignController>().dv.MaterialInfoBtn.gameObject.SetActive(false);
                functionPivotPoint.GetComponent<Design_LandscapeController>().dlv.MaterialInfoBtn.gameObject.SetActive(false);
            }
            else
            {
                // Wallpaper follows the same apply-way logic as the sub-colour overload, after
                // showing the info buttons.
                functionPivotPoint.GetComponent<DesignController>().dv.MaterialInfoBtn.gameObject.SetActive(true);
                functionPivotPoint.GetComponent<Design_LandscapeController>().dlv.MaterialInfoBtn.gameObject.SetActive(true);

                functionPivotPoint.GetComponent<DesignController>().TriggerMatApplyWayPan();
                functionPivotPoint.GetComponent<DesignController>().SelectedMaterialButton = this;
                if (functionPivotPoint.GetComponent<DesignController>().ApplyWay != DesignController.ApplyWayEnum.None)
                {
                    if (functionPivotPoint.GetComponent<DesignController>().ApplyWay == DesignController.ApplyWayEnum.All)
                    {
                        functionPivotPoint.GetComponent<DesignController>().ApplyMaterialToAllWallInRoom();
                    }
                    else
                    {
                        ApplyFunction();
                    }
                }
            }

            foreach (Button componentsInChild in parent.GetComponentsInChildren<Button>())
            {
                componentsInChild.transform.Find("highlight").gameObject.SetActive(false);
            }
            transform.Find("highlight").gameObject.SetActive(true);
        });

        transform.gameObject.AddComponent<ITouchableUI>();
        foreach (var item in transform.GetComponentsInChildren<RectTransform>(true))
        {
            item.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }

    /// <summary>
    /// Floor or tiling overload: the child Image is doubled in scale, and DownloadTilingIcon may
    /// later set it to 7 for long icons.
    /// </summary>
    public void MaterialBtnSetup(Transform functionPivotPoint, Transform parent, FloorData floorData)
    {
        Type = "floordata";
        BtnFloorData = floorData;
        transform.Find("Image").localScale = new Vector3(2, 2, 2);
        transform.SetParent(parent);
        transform.localScale = Vector3.one;
        GetComponent<RectTransform>().localPosition = Vector3.zero;
        GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);

        ApplyFunction = delegate ()
        {
            functionPivotPoint.GetComponent<DesignController>().GetCurrentRoomStep();
            Room currentRoom = functionPivotPoint.GetComponent<DesignController>().GetCurrentRoom();
            // Read when ApplyFunction runs, not at setup, so the pattern chosen most recently is
            // used.
            PlaceMethod placeMethod = functionPivotPoint.GetComponent<DesignController>().CurrentFloorPattern;
            FlatStructure selectedFlatStructure = functionPivotPoint.GetComponent<DesignController>().GetSelectedFlatStructure();
            if (selectedFlatStructure == null)
            {
                return;
            }
            if (selectedFlatStructure is Wall)
            {
                List<Wall> list = new List<Wall>();
                list.Add((Wall)selectedFlatStructure);
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Wall item in room.GetWallList())
                        {
                            list.Add(item);
                        }
                    }
                }

                // A selected wall receives the tiling as wallpaper through GourpToGenWallPaper.
                StartCoroutine(list[0].GourpToGenWallPaper(BtnFloorData, placeMethod, list));
            }
            else if (selectedFlatStructure is Floor)
            {
                List<Floor> list2 = new List<Floor>();
                list2.Add((Floor)selectedFlatStructure);
                if (functionPivotPoint.GetComponent<DesignController>().GroupedRooms.Count > 0)
                {
                    foreach (Room room2 in functionPivotPoint.GetComponent<DesignController>().GroupedRooms)
                    {
                        foreach (Floor item2 in room2.GetFloorList())
                        {
                            list2.Add(item2);
                        }
                    }
                }

                // The coroutine runs on the current room's first floor, while list2 carries the
                // selected floor followed by the grouped rooms' floors.
                StartCoroutine(currentRoom.GetFloorList()[0].GourpToGenFloor(BtnFloorData, placeMethod, list2));
            }
            selectedFlatStructure.SetHightlight(false, false);
        };
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            functionPivotPoint.GetComponent<DesignController>().dv.MaterialInfoBtn.gameObject.SetActive(true);
            functionPivotPoint.GetComponent<Design_LandscapeController>().dlv.MaterialInfoBtn.gameObject.SetActive(true);
            functionPivotPoint.GetComponent<DesignController>().SelectedMaterialButton = this;
            if (functionPivotPoint.GetComponent<DesignController>().ApplyWay != DesignController.ApplyWayEnum.None)
            {
                if (functionPivotPoint.GetComponent<DesignController>().ApplyWay == DesignController.ApplyWayEnum.All)
                {
                    // Unlike the material overloads, the apply-way panel is triggered here only
                    // when ApplyWay is not None.
                    functionPivotPoint.GetComponent<DesignController>().TriggerMatApplyWayPan();
                    functionPivotPoint.GetComponent<DesignController>().ApplyMaterialToAllWallInRoom();
                }
                else
                {
                    functionPivotPoint.GetComponent<DesignController>().TriggerMatApplyWayPan();
                    ApplyFunction();
                }
            }
            // Runs on every click, whatever ApplyWay is.
            functionPivotPoint.GetComponent<DesignController>().SetMaterialPattern();
            foreach (Button componentsInChild in parent.GetComponentsInChildren<Button>())
            {
                componentsInChild.transform.Find("highlight").gameObject.SetActive(false);
            }
            transform.Find("highlight").gameObject.SetActive(true);
        });

        transform.gameObject.AddComponent<ITouchableUI>();
        foreach (var item in transform.GetComponentsInChildren<RectTransform>(true))
        {
            item.transform.gameObject.AddComponent<ITouchableUI>();
        }
    }
    /// <summary>
    /// Does not start a second load while one is running or done. Floor data wins over material
    /// data; a missing "Image" child is swallowed by the empty catch. If neither data field is set,
    /// no coroutine starts.
    /// </summary>
    public void DownloadMaterialTexture(bool ForFirst = false)
    {
        if (IconDownloaded || IconDownloading)
        {
            return;
        }

        if (!ForFirst)
        {

            if (!CheckForActiveParent(transform))
            {
                return;
            }
        }



        IconDownloading = true;
        try
        {
            if (BtnFloorData != null)
            {
                TextureDEnum = DownloadTilingIcon(BtnFloorData, transform.Find("Image").GetComponent<Image>());

            }
            else if (btnMaterialData != null)
            {

                TextureDEnum = DownloadMaterialTexture(btnMaterialData, transform.Find("Image").GetComponent<Image>());
            }
        }
        catch (Exception)
        {
        }

        if (TextureDEnum == null)
        {
            return;
        }
        if (ForFirst)
        {
            // Runs on MainController so the load can start while this button's object is still
            // inactive.
            GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(TextureDEnum);
        }
        else
        {
            StartCoroutine(TextureDEnum);
        }
    }
    /// <summary>
    /// Same walk as in FurnitureBtn: true only when t and all its ancestors are activeSelf.
    /// </summary>
    public static bool CheckForActiveParent(Transform t)
    {
        bool isActive = t.gameObject.activeSelf;
        if (isActive && t.parent != null)
        {
            isActive = CheckForActiveParent(t.parent);
        }

        return isActive;

    }
    /// <summary>
    /// Acts only when the button is in an inactive hierarchy and a load is under way.
    /// </summary>
    public void StopDownloadTexture()
    {

        if (CheckForActiveParent(transform))
        {
            return;
        }
        if (IconDownloaded)
        {
            return;
        }
        if (!IconDownloading)
        {
            return;
        }
        Debug.LogError("StopDownloadTexture()");
        StopCoroutine(TextureDEnum);
        IconDownloading = false;
    }

    /// <summary>
    /// A cached icon returns at once without touching the flags. A fresh download caches the
    /// texture through setTexture and then marks the icon downloaded. On error IconDownloading is
    /// cleared so that a later DownloadMaterialTexture(bool) call may start again.
    /// </summary>
    public IEnumerator DownloadMaterialTexture(MaterialData material, Image image)
    {
        if (material.icon != null)
        {

            image.sprite = (material.icon);
            yield break;
        }
        else
        {
            string url = material.IconURL;

            UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(url);
            UnityWebRequestAsyncOperation operation = iconRequest.SendWebRequest();
            while (!operation.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (iconRequest.isNetworkError || iconRequest.isHttpError)
            {
                Debug.LogError("NetworkError");
                IconDownloading = false;
                DownloadMaterialTexture(material, image);
                yield break;
            }
            else
            {
                Texture2D texture2D = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;

                material.setTexture(texture2D);

                image.sprite = (material.icon);

                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();

                IconDownloading = false;
                IconDownloaded = true;
            }
        }
    }

    /// <summary>
    /// The icon comes from the first entry of the textureList JSON array: AppConfig.CalnotiaAPIRoot
    /// plus "/" plus its apiGetFileUrl, so "a/b" yields root + "/a/b". An empty array loads
    /// nothing. A null image lets the call only fill the cache.
    /// </summary>
    public IEnumerator DownloadTilingIcon(FloorData tiling, Image image)
    {
        if (tiling.Icon != null)
        {
            if (image != null)
            {
                image.sprite = (tiling.Icon);
                image.preserveAspect = true;
                if (tiling.longSizeIcon)
                {
                    // Long icons get scale 7, overriding the 2x set during setup.
                    image.transform.localScale = new Vector3(7, 7, 7);
                }
            }
        }
        else
        {

            JSONArray list = (JSONArray)JSON.Parse(tiling.textureList);
            if (list.Count > 0)
            {
                string url;

                url = AppConfig.CalnotiaAPIRoot + "/" + (string)list[0]["apiGetFileUrl"];
                UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(url);
                yield return iconRequest.SendWebRequest();
                if (iconRequest.isNetworkError || iconRequest.isHttpError)
                {
                    Debug.LogError(iconRequest.error);
                    IconDownloading = false;
                    DownloadTilingIcon(tiling, image);
                    yield break;
                }
                Texture2D texture2D = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;
                tiling.SetIcon(texture2D);
                IconDownloading = false;
                IconDownloaded = true;
                if (image != null)
                {
                    image.sprite = (tiling.Icon);
                    image.preserveAspect = true;
                    if (tiling.longSizeIcon)
                    {
                        image.transform.localScale = new Vector3(7, 7, 7);
                    }
                }
                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();
            }
        }
    }
}
