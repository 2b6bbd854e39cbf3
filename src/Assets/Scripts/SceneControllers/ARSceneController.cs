/*
 * Drives the AR placement scene. On activation it locks the screen to portrait, loads scene index
 * 2, hides the CameraArray and picks up the AR camera's occlusion manager. Category buttons are
 * built from the scene model's arrays, and choosing one lists that category's furniture buttons.
 * Choosing a furniture button stores its prefab in FurnitureSelected until the next 3D touch
 * instantiates it at the hit point. The static Furniture.SelectedFurniture is the object the
 * control panel acts on, through a snapping rotation slider, ±45° buttons and a two-tap remove.
 * SetOcclusion and GoHomePage rely on fields that Enter fills after the scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;

public class ARSceneController : Controller
{
    public ARSceneView arsv;
    /// <summary>
    /// Assigned in Enter and hidden while the AR scene is shown; GoHomePage re-enables it.
    /// </summary>
    Transform CameraArray;
    bool showFurnitureMea = true;
    /// <summary>
    /// Prefab waiting to be placed; SelectFurniture sets it and Cam3Dtouch clears it after one
    /// placement.
    /// </summary>
    GameObject FurnitureSelected;
    public bool ShowFurnitureMea
    {
        get
        {
            return showFurnitureMea;
        }
        set
        {
            showFurnitureMea = value;
        }
    }

    /// <summary>
    /// Casts the base controller's view to the AR view first, because building the category list
    /// reads arsv.
    /// </summary>
    private void Start()
    {
        arsv = (ARSceneView)MyView;
        UpdateFurnitureCat();
    }
    AROcclusionManager arOcclusionM = null;
    bool isOcclusion = false;
    public void SetOcclusion()
    {
        // Each call flips occlusion on or off. arOcclusionM is only assigned once Enter has
        // finished loading the scene.
        isOcclusion = !isOcclusion;
        arOcclusionM.enabled = isOcclusion;
    }

    public void Cam3Dtouch(RaycastHit hit, TouchObject touchObject, bool select = true)
    {
        // Any touch first hides the bounds and control panel of the currently selected furniture.
        if (Furniture.SelectedFurniture != null)
        {
            Furniture.SelectedFurniture.ShowBoundsRenderer(false);
            SetFurnitureControlPanel(false);
        }

        if (FurnitureSelected == null) return;
        if (hit.transform == null) return;
        GameObject obj = Instantiate(FurnitureSelected);
        // Cleared at once so that one button selection places exactly one object.
        FurnitureSelected = null;
        obj.transform.position = hit.point;
        // Wall objects are turned to face along the surface normal so they sit flat against the
        // wall.
        if(obj.GetComponent<WallObject>())
        {
            obj.transform.forward = hit.normal;
        }
        foreach (Transform btn in arsv.FurnitureScroll.Find("BtnScroll/Viewport/Content"))
        {
            btn.transform.Find("highlight").gameObject.SetActive(false);
        }
        obj.GetComponent<Furniture>().FollowFurnitureBtn.transform.Find("highlight").gameObject.SetActive(false);
        arsv.HintMeg.gameObject.SetActive(false);
    }

    public void SetFurnitureControlPanel(bool state = true)
    {
        if (Furniture.SelectedFurniture == null) return;

        if (GetComponent<MainController>().IsLogined && GetComponent<MainController>().UserData.Readonly)
        {
            return;
        }

        Transform panel = arsv.FurnitureControlPanel;
        if (!state)
        {
            Furniture.SelectedFurniture.ShowBoundsRenderer(false);
            panel.gameObject.SetActive(false);
            return;
        }

        //Rotation
        panel.GetComponentInChildren<Slider>(true).onValueChanged.RemoveAllListeners();
        panel.GetComponentInChildren<Slider>(true).wholeNumbers = true;
        panel.GetComponentInChildren<Slider>(true).minValue = 0;
        panel.GetComponentInChildren<Slider>(true).maxValue = 360;
        panel.GetComponentInChildren<Slider>(true).value = (int)Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y;
        panel.Find("RoSlider/value").GetComponent<Text>().text = ((int)Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y).ToString() + "°";
        panel.Find("RoSlider/title").GetComponent<Text>().text = "旋轉 :";
        panel.GetComponentInChildren<Slider>(true).onValueChanged.AddListener(delegate (float value)
        {
            // Snaps angles near the cardinal directions: 5 becomes 0, 85 becomes 90 and 355
            // becomes 360, while 95 stays 95. Only the band at 0 reaches above its target. Writing
            // the snapped value back fires this listener again, but a snapped value maps to
            // itself, so it stops after one extra call.
            float valueRes = 0;
            if (value <= 10)
            {
                valueRes = 0;
            }
            else if (value >= 80 && value <= 90)
            {
                valueRes = 90;
            }
            else if (value >= 170 && value <= 180)
            {
                valueRes = 180;
            }
            else if (value >= 260 && value <= 270)
            {
                valueRes = 270;
            }
            else if (value >= 350)
            {
                valueRes = 360;
            }
             else valueRes = value;
           
                panel.GetComponentInChildren<Slider>(true).value = valueRes;
         
            Vector3 euler = Furniture.SelectedFurniture.transform.localEulerAngles;
            euler.y = valueRes;
            Furniture.SelectedFurniture.transform.localEulerAngles = euler;
            panel.Find("RoSlider/value").GetComponent<Text>().text = valueRes.ToString() + "°";
        });
        // Each handler is removed before it is added again because this method runs on every
        // selection. Without the removal, handlers from earlier selections would stack and each
        // would act on the current SelectedFurniture.
        panel.Find("RoLeft45Btn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("RoRight45Btn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("LockBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("AlignBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("RemoveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.Find("RoLeft45Btn").GetComponent<Button>().onClick.AddListener(delegate
        {
            if (Furniture.SelectedFurniture.IsLock) return;
            float value = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            // Wraps negative results back into range: 30 becomes -15, then 345. Setting the slider
            // value runs the slider listener, which applies the rotation.
            value -= 45;
            if (value < 0)
                value += 360;
            panel.GetComponentInChildren<Slider>(true).value = value;
            panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            panel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        panel.Find("RoRight45Btn").GetComponent<Button>().onClick.AddListener(delegate
        {
            if (Furniture.SelectedFurniture.IsLock) return;
            float value = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            // The slider clamps values to its maximum, so 330 + 45 lands on 360.
            value += 45;
            if (value < 0)
                value += 360;
            panel.GetComponentInChildren<Slider>(true).value = value;
            panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            panel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        // Wall objects get no rotation controls, since their facing comes from the wall normal at
        // placement.
        panel.Find("RoSlider").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        panel.Find("RoRight45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        panel.Find("RoLeft45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));

        //remove
        panel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
        panel.Find("RemoveMeg").gameObject.SetActive(false);
        // Two-tap removal: the first tap shows the highlight and warning, and a second tap while
        // the highlight is on removes the furniture. Rotating or reopening the panel resets it.
        panel.Find("RemoveBtn").GetComponent<Button>().onClick.AddListener(delegate
        {
            if (panel.Find("RemoveBtn/highlight").gameObject.activeSelf)
            {
                Furniture.SelectedFurniture.Remove();
                panel.gameObject.SetActive(false);
            }
            else
            {
                panel.Find("RemoveBtn/highlight").gameObject.SetActive(true);
                panel.Find("RemoveMeg").gameObject.SetActive(true);
            }
        });
        panel.gameObject.SetActive(true);
    }
    public void SelectFurniture(FurnitureBtn fb)
    {
        FurnitureSelected = fb.BtnFurntirueData.prefab;
        // Renames the prefab itself, not an instance, and adds components to it. The added
        // component persists, so later selections of the same prefab skip the category check.
        FurnitureSelected.name = fb.BtnFurntirueData.FileID;
        // Throws if no category matches the data's CategoryId, since Find then returns null.
        string category = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureCategory().Find(x => x.ID == fb.BtnFurntirueData.CategoryId).CategoryName;
        if (FurnitureSelected.GetComponent<Furniture>() == null)
        {
        // The category name decides the component: names containing "Ceiling" get CeilingObject,
        // names containing "Wall Object" get WallObject, and all others get a plain Furniture.
        if (category.Contains("Ceiling"))
        {
            FurnitureSelected.AddComponent<CeilingObject>();
        }
        else if (category.Contains("Wall Object"))
        {
            FurnitureSelected.AddComponent<WallObject>();
        }
        else
        {
            FurnitureSelected.AddComponent<Furniture>();
        }
        }
        Furniture f = FurnitureSelected.GetComponent<Furniture>();
        f.FollowFurnitureBtn = fb;
        f.ForAR = true;
        arsv.HintMeg.gameObject.SetActive(true);
    }
    public void SetMeaurement(bool state)
    {
        ShowFurnitureMea = state;
        foreach (GameObject obj in FindObjectsOfType<GameObject>(true))
        {
            if (obj.GetComponent<Furniture>())
            {
                obj.GetComponent<Furniture>().ShowMeaurement(state);
            }
        }
    }
    public void SetLoadingPanel(bool state,string type="Material",bool playApplySE = true)
    {
        arsv.LoadingPanel.gameObject.SetActive(state);
        // Only these two types change the label; any other type leaves the previous text in place.
        if(type == "Material")
        {
            arsv.LoadingPanel.GetComponentInChildren<Text>().text = "材質加載中";
        }
        else if(type == "Furniture")
        {
            arsv.LoadingPanel.GetComponentInChildren<Text>().text = "物件加載中";
        }

        // Hiding the panel plays the apply sound unless the caller passes playApplySE as false.
        if (!state&& playApplySE)
        {
            SoundManager.Instance.ApplySound();
        }
    }
    public void UpdateFurnitureCat(bool byFurnitureType= false)
    {
        foreach (Transform oldcat in arsv.FurnitureScroll.Find("CatScroll/Viewport/Content"))
        {
            // Destroy is deferred to the end of the frame, so the old child would still be found
            // by name in the check below and its replacement would be skipped. Renaming it first
            // prevents that.
            oldcat.name = "zz";//Will Duplicate if Delete this "zz"
            Destroy(oldcat.gameObject);
        }

        GameObject catInstance = null;
        string[] cats =null;
        string[] catTranlate =null;
        cats = ((ARSceneModel)_myData).FurnitureCatArray;
        catTranlate = ((ARSceneModel)_myData).FurnitureCat_Tranlate_CHT;

        for (int i = 0; i < cats.Length; i++)
        {
            // Skips names that are already present, so a repeated entry in the category array
            // produces only one button.
            if (arsv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + cats[i]) == null)
            {
                GameObject catbtn = Instantiate(Resources.Load<GameObject>(((ARSceneModel)_myData).MaterailCatResources + "Brick"), arsv.FurnitureScroll.Find("CatScroll/Viewport/Content"));
                catbtn.name = cats[i];
                catbtn.transform.GetComponentInChildren<Text>().text = catTranlate[i];
                // Three-character labels get a width of 200 and four-character labels 250; other
                // lengths keep the prefab's width.
                if (catTranlate[i].Length == 3)
                {
                    catbtn.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(200, catbtn.transform.GetComponent<RectTransform>().sizeDelta.y);
                }
                if (catTranlate[i].Length == 4)
                {
                    catbtn.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(250, catbtn.transform.GetComponent<RectTransform>().sizeDelta.y);
                }

                catbtn.GetComponent<Button>().onClick.AddListener(delegate
                {
                    ActiveFurnitureCat(catbtn.transform);
                });
                if (catInstance == null)
                {
                    catInstance = catbtn;
                }
            }
        }
        // Opens the first category created. The category array must yield at least one button, or
        // catInstance stays null.
        ActiveFurnitureCat(catInstance.transform, true);
    }
    public void ActiveFurnitureCat(Transform button, bool isFirstSetup = false)
    {

        arsv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + button.name);
        foreach (Transform cat in arsv.FurnitureScroll.Find("CatScroll/Viewport/Content"))
        {
            if (cat.name == button.name)
            {
                cat.Find("Text").GetComponent<Text>().color = AppConfig.HomeyCatSelectedGreen;
            }
            else
            {
                cat.Find("Text").GetComponent<Text>().color = Color.white;
            }
        }


        Transform contentbtn = arsv.FurnitureScroll.Find("BtnScroll/Viewport/Content");
        foreach (Transform oldButton in contentbtn)
        {
            Destroy(oldButton.gameObject);
        }

        // Button names come from the category array, so each entry must equal a CategoryName in
        // the main controller's list.
        FurnitureCategory category = GetComponent<MainController>().GetFurnitureCategory().Find(cat => cat.CategoryName == button.name);
        int index = 0;
        foreach (FurnitureData data in GetComponent<MainController>().GetFurnitureData())
        {
            if (data.CategoryId != category.ID) continue;
            FurnitureBtn fb = Instantiate(((ARSceneModel)_myData).FurnitureBtn, contentbtn).GetComponent<FurnitureBtn>();
            fb.Type = button.name;
            fb.ForAR = true;
            fb.BtnFurntirueData = data;
            // Only the first five buttons (index 0 to 4) download their icons immediately.
            if (index++ < 5)
            {
                fb.DownloadIcon(true);
            }
        }
    }
    public IEnumerator Enter()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;

        // Loads build index 2 in single mode, replacing the current scene, and polls once per
        // frame until loading completes. The lookups below need objects from that scene.
        AsyncOperation loadscene = SceneManager.LoadSceneAsync(2);
        while (loadscene.isDone == false)
            yield return null;
        CameraArray = GameObject.Find("CameraArray").transform;
        CameraArray.gameObject.SetActive(false);
        arOcclusionM = GameObject.Find("AR Camera").GetComponent<AROcclusionManager>();
    }
    public override void OnActive()
    {
        base.OnActive();
        StartCoroutine(Enter());
    }
    public void GoHomePage()
    {
        // Restores the auto-rotation that Enter locked to portrait.
        Screen.orientation = ScreenOrientation.AutoRotation;
        CameraArray.gameObject.SetActive(true);
        MyView.gameObject.SetActive(false);
        GetComponent<MainController>().GoHomePage();
    }
}
