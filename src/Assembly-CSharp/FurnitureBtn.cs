/*
 * Drives one furniture catalogue button: a click highlights it among its siblings and hands its
 * FurnitureData to either ARSceneController (ForAR) or DesignController, which are found on the
 * "ControllerContainer" object. If the record has no prefab yet, the click first downloads an
 * AssetBundle, stores the loaded prefab back into the record and then selects it. In design mode a
 * cardboard placeholder is spawned on the selected floor, ceiling or wall. Icons load lazily
 * through DownloadIcon, which needs the button's whole parent chain to be active, and
 * StopDownloadIcon cancels that coroutine.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FurnitureBtn: MonoBehaviour {
    /// <summary>
    /// Its prefab and icon fields double as caches: once a download fills them, later clicks skip
    /// the network.
    /// </summary>
    public FurnitureData BtnFurntirueData;

    public string FurnitureName;

    public string FurnitureID;
    private string type;

    private FurnitureTypeEnum furnitureType;

    /// <summary>
    /// Takes priority over ForInfo in the click listener.
    /// </summary>
    public bool ForAR;

    /// <summary>
    /// Info buttons only refresh FurnitureName and FurnitureID on click, with no highlight,
    /// selection or download.
    /// </summary>
    public bool ForInfo;

    public bool IconDownloading;

    /// <summary>
    /// DownloadIcon returns at once while this is true.
    /// </summary>
    public bool IconDownloaded;
    /// <summary>
    /// Kept so StopDownloadIcon can stop the same enumerator instance it started.
    /// </summary>
    private IEnumerator downloadenum;

    public FurnitureTypeEnum FurnitureType
    {
        get
        {
            return furnitureType;
        }
        set
        {
            furnitureType = value;
        }
    }

    public string Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (ForAR)
            {
                ARAction();
            }
            else
            {
                if (ForInfo)
                {
                    FurnitureName = BtnFurntirueData.FurnitureName;
                    FurnitureID = BtnFurntirueData.FileID;
                    return;
                }
                // Every sibling under the parent needs a child named "highlight"; otherwise Find
                // returns null and SetActive throws.
                foreach (Transform child in transform.parent)
                {
                    if (child == transform)
                    {
                        child.transform.Find("highlight").gameObject.SetActive(true);
                    }
                    else
                    {
                        child.transform.Find("highlight").gameObject.SetActive(false);
                    }
                }

                // Unity's object bool test treats a missing or destroyed prefab as false, so the
                // bundle is fetched and DownloadFurntiure does the selecting itself.
                if (BtnFurntirueData.prefab)
                {
                    GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectFurniture(this, GenBox());
                }
                else
                {
                    StartCoroutine(DownloadFurntiure());
                }

                // StartCoroutine returns at the coroutine's first yield, so the popup closes while
                // a download may still be in flight.
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
                return;

            }
        });


        // Set here as well so name and ID are filled before any click.
        FurnitureName = BtnFurntirueData.FurnitureName;
        FurnitureID = BtnFurntirueData.FileID;

    }

    /// <summary>
    /// Places the placeholder by the kind of selected surface: upright at the floor touch point,
    /// turned over at the ceiling touch point, or with its up axis along the wall hit normal; any
    /// other selection leaves the prefab's default pose.
    /// </summary>
    public GameObject GenBox()
    {

        DesignController dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        GameObject gameObject = Instantiate(Resources.Load<GameObject>("Prefabs/Carboard"));
        if (dc.SelectedFlatStructure is Floor)
        {
            gameObject.transform.position = dc.FloorTouchPoint;
        }
        else if (dc.SelectedFlatStructure is Ceiling)
        {
            gameObject.transform.position = dc.CeilingTouchPoint;
            gameObject.transform.up = -gameObject.transform.up;
        }
        else if (dc.SelectedFlatStructure is Wall)
        {
            gameObject.transform.position = dc.WallTouchPoint;
            Wall wall = (Wall)dc.GetComponent<DesignController>().SelectedFlatStructure;
            gameObject.transform.up = wall.HitData.normal;
        }
        return gameObject;
    }

    /// <summary>
    /// AR version of the design click path; ARSceneController places the furniture, so no
    /// placeholder box is made and no popup is closed.
    /// </summary>
    private void ARAction()
    {
        foreach (Transform child in transform.parent)
        {
            if (child == transform)
            {
                child.transform.Find("highlight").gameObject.SetActive(true);
            }
            else
            {
                child.transform.Find("highlight").gameObject.SetActive(false);
            }
        }
        if (BtnFurntirueData.prefab)
        {
            GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().SelectFurniture(this);
        }
        else
        {
            StartCoroutine(DownloadFurntiure());
        }

    }
    /// <summary>
    /// POSTs {"fileId": FileID} as JSON to FileURL and loads the response as an AssetBundle whose
    /// first asset becomes the cached prefab. If isSave is true, DesignController gets null instead
    /// of a new placeholder box. The callback runs after a bundle is processed, even if processing
    /// threw, but not after a network or HTTP error, which exits early.
    /// </summary>
    public IEnumerator DownloadFurntiure(Action callback = null, bool isSave = false)
    {
        if (ForAR)
        {
            GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().SetLoadingPanel(true, "Furniture", true);
        }
        else
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(true, "Furniture", true);
        }
        // The form stays empty; the raw upload handler below replaces the body so the server
        // receives JSON.
        WWWForm form = new WWWForm();
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("fileId", BtnFurntirueData.FileID);

        UnityWebRequest BundleRequest = UnityWebRequest.Post(BtnFurntirueData.FileURL, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsonObject.ToString()));
        uploadHandler.contentType = "application/json";
        BundleRequest.uploadHandler = uploadHandler;
        BundleRequest.SetRequestHeader("Content-Type", "application/json");
        yield return BundleRequest.SendWebRequest();
        if (BundleRequest.isNetworkError || BundleRequest.isHttpError)
        {
            Debug.Log("can't download the Prefab " + BtnFurntirueData.FileID);
            if (ForAR)
            {
                GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().SetLoadingPanel(false, "Material", true);
            }
            else
            {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
            }
            yield break;
        }

        if (BundleRequest.downloadHandler.data != null)
        {

            try
            {
                // An unreadable bundle, or one with no assets (prefabNames[0] out of range),
                // throws into the catch; nothing is selected, but the callback and panel hiding
                // below still run.
                AssetBundle textAB = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);
                BundleRequest.downloadHandler.Dispose();
                BundleRequest.Dispose();
                string[] prefabNames = textAB.GetAllAssetNames();

                GameObject gameObject = textAB.LoadAsset<GameObject>(prefabNames[0]);

                // Unload(false) frees the bundle but keeps already loaded assets, so the prefab
                // stays usable.
                textAB.Unload(false);
                gameObject.name = BtnFurntirueData.FileID;
                BtnFurntirueData.prefab = gameObject;
                if (ForAR)
                {
                    GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().SelectFurniture(this);
                }
                else
                {
                    GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectFurniture(this, isSave ? null : GenBox());
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        if (callback != null) callback();
        if (ForAR)
        {
            GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().SetLoadingPanel(false, "Material", true);
        }
        else
        {
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
        }
    }

    /// <summary>
    /// ForFirst skips the active-hierarchy check and runs the coroutine on MainController, because
    /// a coroutine cannot start on an inactive GameObject. Info buttons draw into their "Icon"
    /// child, others into "Image".
    /// </summary>
    public void DownloadIcon(bool ForFirst = false)
    {
        if (IconDownloaded)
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

        if (ForInfo)
        {
            downloadenum = DownloadFurnitureTexture(BtnFurntirueData, transform.Find("Icon").GetComponent<Image>());
        }
        else
        {
            downloadenum = DownloadFurnitureTexture(BtnFurntirueData, transform.Find("Image").GetComponent<Image>());
        }

        if (ForFirst)
        {
            GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(downloadenum);
        }
        else
        {
            StartCoroutine(downloadenum);
        }
    }
    /// <summary>
    /// Acts only when the button sits in an inactive hierarchy and a download is under way.
    /// </summary>
    public void StopDownloadIcon()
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
        StopCoroutine(downloadenum);
        IconDownloading = false;
    }


    /// <summary>
    /// True only if t and every ancestor are activeSelf; for example, an inactive grandparent
    /// returns false, and that result passes back down.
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
    /// Uses the cached icon when there is one. Otherwise it polls the request each frame end; on
    /// error it loads the white fallback texture from Resources. Either texture is stored through
    /// setTexture before the record's icon is shown.
    /// </summary>
    public IEnumerator DownloadFurnitureTexture(FurnitureData furnitureData, Image image)
    {
        if (furnitureData.icon != null)
        {

            image.sprite = furnitureData.icon;
        }
        else
        {
            string furnitutreIconUrl = furnitureData.IconURL;

            Texture2D texture2D;
            UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(furnitutreIconUrl);
            UnityWebRequestAsyncOperation operation = iconRequest.SendWebRequest();
            while (!operation.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (iconRequest.isNetworkError || iconRequest.isHttpError)
            {
                Debug.LogError("NetworkError");
                ResourceRequest request = Resources.LoadAsync<Texture2D>("MaterialsIcons/WhiteIcon");
                yield return new WaitUntil(() => request.isDone);
                texture2D = request.asset as Texture2D;

            }
            else
            {
                texture2D = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;
            }
            furnitureData.setTexture(texture2D);
            image.sprite = (furnitureData.icon);
            iconRequest.downloadHandler.Dispose();
            iconRequest.Dispose();
        }
    }
}
