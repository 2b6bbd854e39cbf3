/*
 * Loads a list of floor tilings from the server and lets the user pick a floor and a tile
 * arrangement from a popup window. Start wires the nine arrangement buttons and starts
 * OutsideDownload. OutsideDownload fills Tilings and then calls FillFloorPanel, which builds one
 * button per tiling and starts DownloadMaterialTexture to fetch the icons one after another.
 * Clicking a floor button sets CurrentFloorData and CurrentFloorName. SetWindow later copies those
 * into the control panel, so a floor must be chosen before the panel shows anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using SimpleJSON;
using UnityEngine.Networking;

public class ITC_FloorSelector : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static ITC_FloorSelector instance;
    /// <summary>
    /// Holds the arrangement picked in the window; SetMaterialPattern overwrites it.
    /// </summary>
    public PlaceMethod CurrentPlaceMethod = PlaceMethod.Format;
    public string CurrentFloorName = "";
    public FloorData CurrentFloorData;
    /// <summary>
    /// Filled only by OutsideDownload, in the order the server lists the items; the floor buttons
    /// follow the same order.
    /// </summary>
    public List<FloorData> Tilings = new List<FloorData>();

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        // The download runs while the rest of Start wires the buttons, so the floor list is still
        // empty when Start returns.
        StartCoroutine(OutsideDownload());
        // Every Find below needs this exact hierarchy; a renamed child gives a null reference at
        // startup.
        Transform c = transform.Find("OutterClosebtn/Container/Arrangement/Scroll/Viewport/Content");
        //parallelHorizontal
        c.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // The first argument is the PlaceMethod value and the second is the button's sibling
            // position, which is used for highlighting. For example, the third button sets sibling
            // 2 and method 8. The methods run 6,7,8 for horizontal, 3,4,5 for vertical and 9,10,11
            // for slope.
            SetMaterialPattern(6, 0);
        });
        c.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(7, 1);
        });
        c.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(8, 2);
        });
        //parallelVertical
        c.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(3, 3);
        });
        c.Find("random-vertical").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(4, 4);
        });
        c.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(5, 5);
        });
        //parallelSlope
        c.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(9, 6);
        });
        c.Find("random-slope").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(10, 7);
        });
        c.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SetMaterialPattern(11, 8);
        });
        // The window starts closed. No floor is set yet, so the control panel is left unchanged.
        SetWindow(false);
    }

    public void SetWindow(bool state)
    {
        transform.Find("OutterClosebtn").gameObject.SetActive(state);
        // The panel is refreshed on both open and close, but only after a floor button has been
        // clicked; for example, width 60 and height 30 show as "60x30".
        if (CurrentFloorData != null)
        {
            transform.parent.Find("ControlPanel/FloorPanel/name").GetComponent<TextMeshProUGUI>().text = CurrentFloorName;
            transform.parent.Find("ControlPanel/FloorPanel/size").GetComponent<TextMeshProUGUI>().text = CurrentFloorData.width.ToString() + "x" + CurrentFloorData.height.ToString();
            transform.parent.Find("ControlPanel/FloorPanel/Image").GetComponent<Image>().sprite = CurrentFloorData.Icon;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Turns on the "highlight" child only on the button whose sibling index equals buttonIndex, so
    /// every button needs a "highlight" child.
    /// </summary>
    public void SetMaterialPattern(int index, int buttonIndex)
    {
        Button[] MaterialBtns = transform.Find("OutterClosebtn/Container/Arrangement/Scroll/Viewport/Content").GetComponentsInChildren<Button>();
        foreach (var it in MaterialBtns)
        {
            if (it.transform.GetSiblingIndex() == buttonIndex)
            {
                it.transform.Find("highlight").gameObject.SetActive(true);
            }
            else
            {
                it.transform.Find("highlight").gameObject.SetActive(false);
            }
        }

        // An integer cast to the enum, so any number is accepted without a range check.
        CurrentPlaceMethod = (PlaceMethod)index;
    }

    public IEnumerator OutsideDownload()
    {
        string url = AppConfig.CalnotiaAPIRoot + "/Actions/getTemplateTilesList";
        UnityWebRequest www = UnityWebRequest.Get(url);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        // On failure Tilings stays as it was, but FillFloorPanel still runs below.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("Downloadmateriallist Fail : " + www.error);
        }
        else
        {
            Debug.Log("new call == DownloadTiling_2 == " + www.downloadHandler.text);

            // Parsing happens before the emptiness check; any body that is not a JSON object gives
            // null here and adds nothing.
            var json = JSON.Parse(www.downloadHandler.text) as JSONObject;

            if (www.downloadHandler.text == "" || www.downloadHandler.text == null || json == null)
            {
                Debug.Log("no data, break it");
            }
            else
            {
                foreach (var item in json["data"].AsArray)
                {
                    FloorData fd = new FloorData((JSONObject)item.Value, true);
                    // Each entry is marked as not fully downloaded; this code never sets it back
                    // to true.
                    fd.downloadedAll = false;

                    Tilings.Add(fd);
                }
            }
        }
        www.downloadHandler.Dispose();
        www.Dispose();

        // Runs on success and on failure, building buttons from whatever Tilings holds.
        FillFloorPanel();

        Debug.Log("Tilings List Loaded - " + Tilings.Count.ToString());
    }

    public void FillFloorPanel()
    {
        Transform btnContainer = transform.Find("OutterClosebtn/Container/FloorList/Viewport/Content");
        // The prefab must contain an ITC_MaterialBtn, a Button and a "highlight" child.
        GameObject btnObj = Resources.Load<GameObject>("AI/ITC_MaterialBtn_prefab");

        foreach (FloorData fd in Tilings)
        {
            GameObject btn = Instantiate(btnObj, btnContainer);
            btn.GetComponent<ITC_MaterialBtn>().BtnFloorData = fd;
            // Each pass of the foreach gets its own fd and btn, so each click selects its own
            // floor rather than the last one.
            btn.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                CurrentFloorData = fd;
                CurrentFloorName = fd.name;

                // Clears the highlight on every floor button, then lights only the one that was
                // clicked.
                foreach (Transform item in transform.Find("OutterClosebtn/Container/FloorList/Viewport/Content"))
                {
                    item.Find("highlight").gameObject.SetActive(false);
                }

                btn.transform.Find("highlight").gameObject.SetActive(true);
            });
        }

        // Buttons are appended without clearing the old ones, and icons load only after every
        // button exists.
        StartCoroutine(DownloadMaterialTexture());
    }

    /// <summary>
    /// Because the yield is inside the loop, the icons download one at a time in button order.
    /// </summary>
    public IEnumerator DownloadMaterialTexture()
    {
        ITC_MaterialBtn[] MaterialBtns = transform.Find("OutterClosebtn/Container/FloorList/Viewport/Content").GetComponentsInChildren<ITC_MaterialBtn>();
        foreach (var it in MaterialBtns)
        {
            // fetch the Icon from textureList
            string url;
            // The textureList must be a JSON array string; only its first entry gives the icon.
            JSONArray arrays = JSON.Parse(it.BtnFloorData.textureList) as JSONArray;
            if (arrays.Count > 0)
            {
                // For example, an apiGetFileUrl of "files/7" becomes the API root + "/files/7".
                url = AppConfig.CalnotiaAPIRoot + "/" + (string)arrays[0]["apiGetFileUrl"];
                UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(url);
                yield return iconRequest.SendWebRequest();

                if (iconRequest.isNetworkError || iconRequest.isHttpError)
                {
                    Debug.LogError(iconRequest.error);
                    iconRequest.downloadHandler.Dispose();
                    iconRequest.Dispose();
                    // A failed icon leaves its button's default image and moves on to the next
                    // button.
                    continue;
                }
                Texture2D iconTex = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;
                // SetIcon stores the icon on the shared FloorData, which SetWindow later shows for
                // the selected floor.
                it.BtnFloorData.SetIcon(iconTex);

                //assign icon to material btn
                Image btnImage = it.transform.Find("Image").GetComponent<Image>();
                if (btnImage != null)
                {
                    btnImage.sprite = it.BtnFloorData.Icon;
                    btnImage.preserveAspect = true;
                    // Wide icons are scaled up sevenfold so they fill the button.
                    if (it.BtnFloorData.longSizeIcon)
                    {
                        btnImage.transform.localScale = new Vector3(7, 7, 7);
                    }
                }

                //called unused resources
                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();
            }
        }

    }
}
