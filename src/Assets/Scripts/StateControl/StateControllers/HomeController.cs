/*
 * Runs the home screen: estate search, saved-design lists, flat picking, and the account and
 * subscription panels. Each view element has a `_land` twin, and most steps update both copies.
 * Search data comes from two places: a recommendation request that fills the building cards, and
 * `MainController.GetFlatsData`, which `ShowResult`, `ShowNameHint`, `Searchflat`, `SearchTower`
 * and `ListFlat` narrow step by step (estate, then phase, then tower, then floor and room).
 * Clicking an already highlighted flat starts design. `DownloadJSONFlat` fetches the plan, loads
 * scene 1, builds a `Floorplaner` and hands control to `FloorplanerController`. The subscription
 * methods call a billing API and open the hosted pages it returns in the system browser.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using SimpleJSON;

/// <summary>
/// Expects `MyView` to be a `HomeView`, `_myData` to be a `HomeModel`, and a `MainController` on
/// the same GameObject. Nearly every method reads one of these through a cast or `GetComponent`.
/// </summary>
public class HomeController : Controller {
    /// <summary>
    /// Filled in `Start` by casting `MyView`. Until `Start` has run it stays null, and any method
    /// that touches the view would throw.
    /// </summary>
    HomeView HV = null;
    /// <summary>
    /// `SelectedFlatData` is written by flat-button clicks, saved-design clicks and
    /// `LoadFlatWithID`. `StartDesign`, `DownloadAndLoadTestAsyncScene` and `LoadSceneBundle` read
    /// its `FileID` and `FileURL`. `BackToSearchDB` sets it back to null.
    /// </summary>
    public FlatData SelectedFlatData, TemplateFlatData;
    /// <summary>
    /// Copies the `onlyview` flag from `ListTemplateFlat` when a template flat is clicked; normal
    /// flat clicks set it to false. On the confirming second click it decides between
    /// `StartTemplate` and the JSON design path.
    /// </summary>
    public bool ViewTemplate = false;
    /// <summary>
    /// Key of the save the user asked to delete. It holds either a `SaveTime` value from the list
    /// file or a file name, without extension, from the SavedDesignFloorPlan folder.
    /// `DeleteSavedFloorPlan` tries both readings.
    /// </summary>
    string SelectedSave = "";
    /// <summary>
    /// The card that goes with `SelectedSave`. `DeleteSavedFloorPlan` destroys it once the matching
    /// file or list entry is gone.
    /// </summary>
    GameObject SelectedSaveBtn;
    /// <summary>
    /// Checkout pages opened through `CreateSubscription(string)`. `ClickSubscribeBtn` reuses an
    /// entry until it expires, then drops it and requests a new page.
    /// </summary>
    List<SubscriptionCheckoutData> ActiveCheckoutURL;
    /// <summary>
    /// Handle of the running `Searchflat` coroutine, so that `SearchByName` can stop an earlier
    /// search before starting the next.
    /// </summary>
    IEnumerator searchByNameIE = null;
    float lastcheckingtime;

    /// <summary>
    /// `base.Start` runs before `MyView` is read. The login/logout labels are then set the same way
    /// `OnActive` sets them.
    /// </summary>
    private void Start() {
        base.Start();
        HV = MyView as HomeView;

        //Init Active Checkout URL
        ActiveCheckoutURL = new List<SubscriptionCheckoutData>();

        if (GetComponent<MainController>().IsLogined) {
            ShowLoginMeg(false);
        }
        else {
            ShowLoginMeg(true);
        }
    }

    /// <summary>
    /// Coroutine that rebuilds the search-database page. It clears both building lists and resets
    /// every search page to its empty state. It then adds a template card and fetches recommended
    /// buildings, adding one card per building in each orientation. Finally it refreshes the
    /// saved-design list and removes the input blockers.
    /// </summary>
    public IEnumerator OnSearchFromDB() {

        // `Destroy` takes effect at the end of the frame, so the children can be walked while
        // being destroyed. New cards are added later in this same coroutine.
        foreach (Transform x in HV.BuildingList) {
            Destroy(x.gameObject);
        }
        foreach (Transform x in HV.BuildingList_land) {
            Destroy(x.gameObject);
        }

        HV.SelectPage.gameObject.SetActive(false);
        HV.SearchDBPage.gameObject.SetActive(true);
        HV.SearchResultPage.gameObject.SetActive(false);
        HV.SearchByNameInputField.text = "";
        HV.NoResultPanel.gameObject.SetActive(false);
        HV.HaveResultBG.gameObject.SetActive(false);

        // The landscape step bar is shown here; `BackToHome` hides it again.
        HV.StepBar_land.gameObject.SetActive(true);
        HV.SelectPage_land.gameObject.SetActive(false);
        HV.SearchDBPage_land.gameObject.SetActive(true);
        HV.SearchResultPage_land.gameObject.SetActive(false);
        HV.SearchByNameInputField_land.text = "";
        HV.NoResultPanel_land.gameObject.SetActive(false);
        HV.HaveResultBG_land.gameObject.SetActive(false);

        // Blocks input while the request is in flight. Both panels are hidden at the end whether
        // or not the request succeeded.
        HV.BlockPanel.gameObject.SetActive(true);
        HV.BlockPanel_land.gameObject.SetActive(true);

        // The template card goes first in the portrait list. Its click opens the template flats
        // instead of running a name search.
        GameObject TemplateBtn = Instantiate(((HomeModel)_myData).EstateCard, HV.BuildingList);
        TemplateBtn.name = "TemplateFlat";
        TemplateBtn.transform.Find("NamePanel/Text").GetComponent<Text>().text = "設計樣版";
        TemplateBtn.GetComponent<Button>().onClick.AddListener(() => {
            ListTemplateFlat();
        });
        // Listeners added at run time with `AddListener` are not copied by `Instantiate`, so each
        // clone below gets its own listener.
        GameObject TemplateBtn_land = Instantiate(TemplateBtn, HV.BuildingList_land);
        TemplateBtn_land.GetComponent<Button>().onClick.AddListener(() => {
            ListTemplateFlat();
        });

        UnityWebRequest www = UnityWebRequest.Get(AppConfig.HomeybeAPIRoot + "/APAPI/ListAddressRecommendation");

        // Web Request Header 
        www.SetRequestHeader("Content-Type", "application/json");
        // The portrait list stays hidden while cards are added. It is shown again one frame after
        // the last card, so the layout is computed once.
        HV.BuildingList.gameObject.SetActive(false);
        yield return www.SendWebRequest();
        // On a network or HTTP error the coroutine only logs. The template card, the save list
        // refresh and the unblocking still run.
        if (www.isNetworkError || www.isHttpError) {
            Debug.LogError(www.error);
        }
        else {
            // Building
            JSONObject buildData = (JSONObject)JSONNode.Parse(www.downloadHandler.text);
            // Expects a JSON body with a `data` array; each item carries `displayName` and a
            // base64 `image`.
            JSONArray Buildings = buildData["data"].AsArray;

            foreach (var _building in Buildings) {
                {
                    JSONObject Building = (JSONObject)_building;
                    GameObject BuildingBtn = Instantiate(((HomeModel)_myData).EstateCard, HV.BuildingList);
                    // The display name is both the object name and the label. The click handler
                    // below reads the label back as the search text.
                    BuildingBtn.name = Building["displayName"];
                    BuildingBtn.transform.Find("NamePanel/Text").GetComponent<Text>().text = Building["displayName"];
                    byte[] bytes = System.Convert.FromBase64String(Building["image"]);
                    // `LoadImage` replaces the 2×2 starting size with the decoded image's own
                    // width and height. The sprite below therefore covers the whole image, with
                    // its pivot at the centre.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(bytes);
                    Sprite PreviewSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    BuildingBtn.transform.Find("EstateImage").GetComponent<Image>().sprite = PreviewSprite;
                    BuildingBtn.GetComponent<Button>().onClick.AddListener(() => {
                        // The label is read when the click happens, not captured now. Whatever
                        // text the card shows at that moment is passed to `SearchByName`.
                        SearchByName(BuildingBtn.transform.Find("NamePanel/Text").GetComponent<Text>().text);
                    });
                    // Cloned from the finished portrait card, so the landscape copy already has
                    // its name, label and sprite.
                    GameObject BuildingBtn2 = Instantiate(BuildingBtn, HV.BuildingList_land);
                    BuildingBtn2.GetComponent<Button>().onClick.AddListener(() => {
                        SearchByName(BuildingBtn2.transform.Find("NamePanel/Text").GetComponent<Text>().text);
                    });
                }
            }
        }

        // The landscape template card is removed after the fetch, so only the portrait list keeps
        // a template entry.
        Destroy(TemplateBtn_land);
        UpdateSaveList();
        yield return new WaitForEndOfFrame();
        HV.BuildingList.gameObject.SetActive(true);

        HV.BlockPanel.gameObject.SetActive(false);
        HV.BlockPanel_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the landscape saved-design list from two sources. One is SavedFloorPlanList.txt,
    /// shaped `{"List":[{"FileName":…,"SaveTime":…}]}`. The other is every .txt file in the
    /// SavedDesignFloorPlan folder. Each card gets a delete button that records its key and card,
    /// then opens the confirm panel.
    /// </summary>
    public void UpdateSaveList() {
        //設計列表
        foreach (Transform x in HV.SavedBuildingList_land) {
            Destroy(x.gameObject);
        }

        string SavedPath = Path.Combine(Application.persistentDataPath, "SavedFloorPlanList.txt");
        // Without the list file this whole first part is skipped. An empty file or one without
        // `List` gives an empty array and no cards.
        if (File.Exists(SavedPath)) {
            string jsonfilestring = File.ReadAllText(SavedPath);
            JSONArray PlanSaveList = new JSONArray();
            if (!string.IsNullOrEmpty(jsonfilestring)) {
                JSONObject SavedList = (JSONObject)JSON.Parse(jsonfilestring);
                if (SavedList["List"] != null) {
                    PlanSaveList = (JSONArray)SavedList["List"];
                }
            }
            _ = Path.Combine(Application.persistentDataPath, "SavedFloorPlan");

            var enume = PlanSaveList.GetEnumerator();
            while (enume.MoveNext()) {
                JSONObject saveobj = (JSONObject)enume.Current;
                // `FileName` becomes the card label and names the file loaded from SavedFloorPlan
                // on click.
                string filename = saveobj["FileName"];
                GameObject SavedBtn = Instantiate(((HomeModel)_myData).EstateCard, HV.SavedBuildingList_land);
                SavedBtn.transform.Find("Delete").gameObject.SetActive(true);
                SavedBtn.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() => {
                    // The delete key is this entry's `SaveTime`. `DeleteSavedFloorPlan` matches it
                    // against the list entries because no design-folder file will have that name.
                    string savetime = saveobj["SaveTime"];
                    SelectedSave = savetime;
                    SelectedSaveBtn = SavedBtn;
                    HV.DeleteSavePanel_land.gameObject.SetActive(true);
                });
                SavedBtn.name = filename;
                SavedBtn.transform.Find("NamePanel/Text").GetComponent<Text>().text = filename;
                SavedBtn.GetComponent<Button>().onClick.AddListener(() => {
                    // Loads SavedFloorPlan/<FileName>.txt straight into the floor planner, with no
                    // network request.
                    StartCoroutine(StartSavedDesignJSONFlat(filename));
                });
            }
        }

        //設計區域內設計列表
        string outDesignDir = Path.Combine(Application.persistentDataPath, "SavedDesignFloorPlan");
        // Created on first use, so `Directory.GetFiles` below never runs on a missing folder.
        if (!Directory.Exists(outDesignDir)) {
            Directory.CreateDirectory(outDesignDir);
        }
        string[] files = Directory.GetFiles(outDesignDir, "*.txt");
        if (files.Length > 0) {
            foreach (string file in files) {
                // The file name without extension is both label and delete key. For example,
                // …/SavedDesignFloorPlan/abc.txt gives "abc", and `DeleteSavedFloorPlan` rebuilds
                // the path from it.
                string filesavetime = Path.GetFileNameWithoutExtension(file);

                GameObject SavedBtn = Instantiate(((HomeModel)_myData).SavedDesignCard, HV.SavedBuildingList_land);
                SavedBtn.transform.Find("Delete").gameObject.SetActive(true);
                SavedBtn.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() => {
                    SelectedSave = filesavetime;
                    SelectedSaveBtn = SavedBtn;
                    HV.DeleteSavePanel_land.gameObject.SetActive(true);
                });
                SavedBtn.name = filesavetime;
                SavedBtn.transform.Find("NamePanel/Text").GetComponent<Text>().text = filesavetime;
                SavedBtn.GetComponent<Button>().onClick.AddListener(() => {
                    // The file is read when clicked, not when listed. It must hold `TargetSceneId`
                    // and a `SaveJson` object.
                    string jsonfilestring = File.ReadAllText(file);
                    JSONObject SavedPlanJson = (JSONObject)JSON.Parse(jsonfilestring);
                    var extractID = (string)SavedPlanJson["TargetSceneId"];
                    FlatData selectdata = new FlatData();
                    // `TargetSceneId` serves as file id, file name and display name of a throwaway
                    // `FlatData`. The saved JSON rides along in a `DesignProject` set on
                    // `MainController`.
                    selectdata.FileID = extractID;
                    selectdata.FileName = extractID;
                    selectdata.DisplayName = extractID;
                    DesignProject selectproject = new DesignProject();
                    selectproject.SaveId = extractID;
                    selectproject.DesignSceneId = extractID;
                    selectproject.SavedDesignJSON = (JSONObject)SavedPlanJson["SaveJson"];

                    GetComponent<MainController>().SelectedDesignProject = selectproject;
                    SelectedFlatData = selectdata;
                    // Downloads the plan for that id in the usual way. The saved edits are left in
                    // `SelectedDesignProject` for the design scene to pick up.
                    StartDesignJSONFlat(extractID);
                });
            }
        }
    }
    /// <summary>
    /// First tries `SelectedSave` as a file in SavedDesignFloorPlan and deletes it if present.
    /// Otherwise it reads `SelectedSave` as a `SaveTime`. It then removes the first list entry with
    /// that time and rewrites the list file. The card is destroyed and the confirm panel closed
    /// only when something was removed.
    /// </summary>
    public void DeleteSavedFloorPlan() {
        string savefilepath = Path.Combine(Application.persistentDataPath, "SavedDesignFloorPlan/" + SelectedSave + ".txt");
        if (File.Exists(savefilepath)) {
            File.Delete(savefilepath);
            Destroy(SelectedSaveBtn);
            HV.DeleteSavePanel_land.gameObject.SetActive(false);
        }
        else {
            // This branch reads the list file without an existence check. Cards whose key is a
            // `SaveTime` were only built when that file existed.
            string SavedPath = Path.Combine(Application.persistentDataPath, "SavedFloorPlanList.txt");
            string jsonfilestring = File.ReadAllText(SavedPath);
            JSONArray PlanSaveList = new JSONArray();
            if (!string.IsNullOrEmpty(jsonfilestring)) {
                JSONObject SavedList = (JSONObject)JSON.Parse(jsonfilestring);
                if (SavedList["List"] != null) {
                    PlanSaveList = (JSONArray)SavedList["List"];
                }
            }

            if (PlanSaveList.Count > 0) {
                for (int x = 0; x < PlanSaveList.Count; x++) {
                    JSONObject saveobj = (JSONObject)PlanSaveList[x];
                    string filename = saveobj["FileName"];
                    string savetime = saveobj["SaveTime"];
                    // Only the first entry with an equal `SaveTime` is removed; the `break` stops
                    // the loop.
                    if (savetime == SelectedSave) {
                        PlanSaveList.Remove(x);
                        File.Delete(SavedPath);
                        JSONObject wrapper = new JSONObject();
                        // The file is rewritten in the same `{"List":[…]}` shape that
                        // `UpdateSaveList` reads, encoded as UTF-8.
                        wrapper.Add("List", PlanSaveList);
                        string jsonstring = wrapper.ToString();
                        byte[] b = System.Text.Encoding.UTF8.GetBytes(jsonstring);
                        File.WriteAllBytes(SavedPath, b);
                        Destroy(SelectedSaveBtn);
                        HV.DeleteSavePanel_land.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filters the flat data into estate cards. A non-empty `name` keeps estates whose name
    /// contains it. An empty `name` uses the area and district dropdowns. Only the first flat seen
    /// for each estate is kept. With no name and both dropdowns at 0, it returns to the full home
    /// grid.
    /// </summary>
    public void ShowResult(string name) {
        if (name == "" && HV.AreaDropdown.value == 0 && HV.RegionDropdown.value == 0) {
            //Home menu, show all
            HV.NoResultPanel.gameObject.SetActive(false);
            HV.HaveResultBG.gameObject.SetActive(false);
            // The scroll area height tracks the state: 1760 for the full grid, 860 when results
            // are shown and 1500 for the no-result panel.
            HV.BuildingList.parent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(1062, 1760);

            HV.NoResultPanel_land.gameObject.SetActive(false);
            HV.HaveResultBG_land.gameObject.SetActive(false);
            HV.AreaFilterButton_land.interactable = true;
            return;
        }

        //clean obj
        foreach (Transform x in HV.HaveResultBG.Find("reBuildingList/Viewport/Content")) {
            Destroy(x.gameObject);
        }
        foreach (Transform x in HV.HaveResultBG_land.Find("reBuildingList/Viewport/Content")) {
            Destroy(x.gameObject);
        }

        //filter 
        List<FlatData> fds = new List<FlatData>();
        foreach (FlatData t in GetComponent<MainController>().GetFlatsData()) {
            bool Found = false;
            // Flats with an empty estate name are skipped. The inner loop drops any estate already
            // in `fds`, so each estate yields one card.
            if (t.Estate == "") continue;
            foreach (FlatData x in fds) {
                if (x.Estate == t.Estate) {
                    Found = true;
                    break;
                }
            }
            if (Found) continue;

            if (name != "") {
                HV.AreaFilterButton_land.interactable = false;
                // Plain substring match: "Park" matches both "Sunny Park" and "Park View". While a
                // name is typed the landscape area filter button is disabled.
                if (t.Estate.Contains(name)) {
                    fds.Add(t);
                }
            }
            else {
                // 物業區域過濾
                HV.AreaFilterButton_land.interactable = true;
                // The dropdown index picks the toggle at the same position in `AreaSelectList`,
                // and that toggle's object name is compared with the flat's `Region`. Toggle order
                // must match the dropdown options, with index 0 meaning no area.
                if (HV.AreaDropdown.value != 0 && HV.AreaSelectList.GetComponentsInChildren<Toggle>()[HV.AreaDropdown.value].name == t.Region) {
                    if (HV.RegionDropdown.value != 0) {
                        // 區域細分過濾
                        if (HV.RegionSelectList.GetComponentsInChildren<Toggle>()[HV.RegionDropdown.value].name == t.District) {
                            fds.Add(t);
                        }
                    }
                    else {
                        // 區域選項          == 0
                        fds.Add(t);
                    }
                }
            }
        }

        if (fds.Count > 0) {
            //show result
            foreach (FlatData t in fds) {
                // Result cards copy their icon and picture from the building card with the same
                // label, if one exists. Estates without a recommended card keep the prefab's
                // default images.
                GameObject btn = Instantiate(((HomeModel)_myData).EstateCard, HV.HaveResultBG.Find("reBuildingList/Viewport/Content"));
                btn.name = t.Estate;
                btn.transform.Find("NamePanel/Text").GetComponent<Text>().text = btn.name;
                btn.GetComponent<Button>().onClick.AddListener(() => {
                    SearchByName(btn.transform.Find("NamePanel/Text").GetComponent<Text>().text);
                });

                foreach (Transform x in HV.BuildingList) {
                    if (btn.transform.Find("NamePanel/Text").GetComponent<Text>().text == x.transform.Find("NamePanel/Text").GetComponent<Text>().text) {
                        btn.transform.Find("icon").GetComponent<Image>().sprite = x.transform.Find("icon").GetComponent<Image>().sprite;
                        btn.transform.Find("EstateImage").GetComponent<Image>().sprite = x.transform.Find("EstateImage").GetComponent<Image>().sprite;
                    }
                }


                // Cloned after the sprites were copied. The landscape loop then overwrites them
                // from `BuildingList_land` when a card with the same label exists there.
                GameObject btn2 = Instantiate(btn, HV.HaveResultBG_land.Find("reBuildingList/Viewport/Content"));
                btn2.GetComponent<Button>().onClick.AddListener(() => {
                    SearchByName(btn2.transform.Find("NamePanel/Text").GetComponent<Text>().text);
                });
                foreach (Transform x in HV.BuildingList_land) {
                    if (btn2.transform.Find("NamePanel/Text").GetComponent<Text>().text == x.transform.Find("NamePanel/Text").GetComponent<Text>().text) {
                        btn2.transform.Find("icon").GetComponent<Image>().sprite = x.transform.Find("icon").GetComponent<Image>().sprite;
                        btn2.transform.Find("EstateImage").GetComponent<Image>().sprite = x.transform.Find("EstateImage").GetComponent<Image>().sprite;
                    }
                }

                
            }

            HV.NoResultPanel.gameObject.SetActive(false);
            HV.HaveResultBG.gameObject.SetActive(true);
            HV.BuildingList.parent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(1062, 860);

            HV.NoResultPanel_land.gameObject.SetActive(false);
            HV.HaveResultBG_land.gameObject.SetActive(true);
        }
        else {
            //show no result
            HV.NoResultPanel.gameObject.SetActive(true);
            HV.HaveResultBG.gameObject.SetActive(false);
            HV.BuildingList.parent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(1062, 1500);
        }
    }

    /// <summary>
    /// Turns the lists and containers off and back on one frame later, which makes Unity rebuild
    /// their layouts with the current children.
    /// </summary>
    IEnumerator RefrestLayoutContainerList() {
        HV.BuildingList.gameObject.SetActive(false);
        HV.BuildingList_land.gameObject.SetActive(false);

        HV.HaveResultBG_land.gameObject.SetActive(false);
        HV.SearchDBPage.Find("LayoutContainer/Viewport/Content").gameObject.SetActive(false);
        HV.SearchDBPage_land.Find("LayoutContainer/Viewport/Content").gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();
        HV.BuildingList.gameObject.SetActive(true);
        HV.BuildingList_land.gameObject.SetActive(true);

        HV.HaveResultBG_land.gameObject.SetActive(true);
        HV.SearchDBPage.Find("LayoutContainer/Viewport/Content").gameObject.SetActive(true);
        HV.SearchDBPage_land.Find("LayoutContainer/Viewport/Content").gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the hint panels with estate names that contain the typed text, each name once.
    /// Clicking a hint puts the name into both input fields and closes both panels. Buttons are
    /// created inactive and revealed by `UpdateBtnListLayout` after a short delay.
    /// </summary>
    public void ShowNameHint(string name) {
        // Empty input hides both hint panels. This is the only path here that hides them.
        if (name == "") {
            HV.HintPanel.gameObject.SetActive(false);
            HV.HintPanel_land.gameObject.SetActive(false);
            return;
        }

        // Collecting hint
        List<string> Hints = new List<string>();
        foreach (FlatData t in GetComponent<MainController>().GetFlatsData()) {
            if (t.Estate == "") continue;
            bool FoundSameName = false;
            foreach (string x in Hints) {
                if (x == t.Estate) {
                    FoundSameName = true;
                    break;
                }
            }
            if (FoundSameName) continue;

            if (t.Estate.Contains(name)) {
                Hints.Add(t.Estate);
            }

            // Early escape
            if (t.Estate == name) return;
        }

        // With no matches the method also returns without touching the panels.
        if (Hints.Count <= 0) {
            return;
        }

        //Show new selections
        foreach (Transform x in HV.HintPanel.Find("pivot/ButtonList")) {
            Destroy(x.gameObject);
        }
        // Landscape hint buttons sit directly under `HintPanel_land`, while portrait ones sit
        // under pivot/ButtonList. The clearing loops mirror that.
        foreach (Transform x in HV.HintPanel_land) {
            Destroy(x.gameObject);
        }

        foreach (var eName in Hints) {
            GameObject obj = Instantiate(((HomeModel)_myData).EstateHintButton, HV.HintPanel.Find("pivot/ButtonList"));
            obj.transform.Find("Text").GetComponent<Text>().text = eName;
            obj.name = eName;
            obj.GetComponent<Button>().onClick.AddListener(() => {
                HV.SearchByNameInputField.text = eName;
                HV.HintPanel.gameObject.SetActive(false);
                HV.SearchByNameInputField_land.text = eName;
                HV.HintPanel_land.gameObject.SetActive(false);
            });
            // Turned off before cloning, so the landscape copy also starts inactive until
            // `UpdateBtnListLayout` reveals both.
            obj.SetActive(false);

            GameObject obj2 = Instantiate(obj, HV.HintPanel_land);
            obj2.name = eName;
            obj2.GetComponent<Button>().onClick.AddListener(() => {
                HV.SearchByNameInputField.text = eName;
                HV.HintPanel.gameObject.SetActive(false);
                HV.SearchByNameInputField_land.text = eName;
                HV.HintPanel_land.gameObject.SetActive(false);
            });

            LayoutRebuilder.ForceRebuildLayoutImmediate(HV.HintPanel.Find("pivot/ButtonList").GetComponent<RectTransform>());
        }

        HV.HintPanel.gameObject.SetActive(true);
        HV.HintPanel_land.gameObject.SetActive(true);
        StartCoroutine(UpdateBtnListLayout());
    }
    /// <summary>
    /// Disables the portrait `VerticalLayoutGroup` for half a second, then enables it again. Only
    /// after that does it activate every hint button in both panels, so they appear once the layout
    /// has settled.
    /// </summary>
    public IEnumerator UpdateBtnListLayout() {
        HV.HintPanel.Find("pivot").GetComponent<VerticalLayoutGroup>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        HV.HintPanel.Find("pivot").GetComponent<VerticalLayoutGroup>().enabled = true;

        foreach (Transform x in HV.HintPanel.Find("pivot/ButtonList")) {
            x.gameObject.SetActive(true);
        }
        foreach (Transform x in HV.HintPanel_land) {
            x.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only one name search runs at a time; starting a new one stops the previous coroutine. The
    /// flat blockers shown here are hidden at the end of `Searchflat`.
    /// </summary>
    public void SearchByName(string name) {
        if (searchByNameIE != null) {
            StopCoroutine(searchByNameIE);
        }
        HV.FlatBlockPanel.gameObject.SetActive(true);
        HV.FlatBlockPanel_land.gameObject.SetActive(true);

        searchByNameIE = Searchflat(name);
        StartCoroutine(searchByNameIE);
    }

    /// <summary>
    /// Switches to the result page and shows the estate's large image. It waits until flat data
    /// exists, then collects every phase of flats whose estate name contains `name`. It fills both
    /// phase dropdowns and finally lists towers for the first phase through `SearchTower`.
    /// </summary>
    public IEnumerator Searchflat(string name) {
        Debug.LogError("Search by name = " + name);

        string targetBuildingAddress = "";
        HV.SearchResultInputField.text = name;
        HV.SearchBuildingName.text = name;
        HV.SelectPage.gameObject.SetActive(false);
        HV.SearchDBPage.gameObject.SetActive(false);
        HV.SearchResultPage.gameObject.SetActive(true);
        HV.NextStep.gameObject.SetActive(false);

        //Load resource
        HV.SearchResultPage.Find("BigImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Temp_BigEstImage/" + name);

        HV.SearchResultInputField_land.text = name;
        HV.SearchBuildingName_land.text = name;
        HV.SelectPage_land.gameObject.SetActive(false);
        HV.SearchDBPage_land.gameObject.SetActive(false);
        HV.SearchResultPage_land.gameObject.SetActive(true);
        HV.NextStep_land.gameObject.SetActive(false);

        HV.SearchResultPage_land.Find("BigImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Temp_BigEstImage/" + name);

        List<string> AllFloors = new List<string>();
        List<string> AllTowers = new List<string>();
        List<FlatData> fillData = new List<FlatData>();

        HV.FlatBlockPanel_land.gameObject.SetActive(true);

        // Checks once per second until `MainController` has flat data, so a search started early
        // waits instead of finding nothing.
        while (GetComponent<MainController>().GetFlatsData().Count == 0) {
            yield return new WaitForSeconds(1);
        }
        foreach (FlatData t in GetComponent<MainController>().GetFlatsData()) {
            if (t.Estate.Contains(name)) { 
                // The address shown is Region followed by District, taken from the last matching
                // flat.
                targetBuildingAddress = t.Region + t.District;
                bool exist = false;
                string targettower = t.Phase + "期 " + t.Tower;
                string targetphase = t.Phase;
                // Despite its name, `AllTowers` collects distinct phases here; they become the
                // phase dropdown options.
                if (!AllTowers.Contains(targetphase)) {
                    AllTowers.Add(targetphase);
                }
                foreach (string x in AllFloors) {
                    if (x == targettower) {
                        exist = true;
                        break;
                    }
                }
                if (!exist) {
                    if (t.Tower != "") {
                        AllFloors.Add(targettower);
                    }
                }

                fillData.Add(t);
            }
        }
        AllFloors.Sort();
        HV.SearchBuildingAddress.text = targetBuildingAddress;
        HV.SearchBuildingAddress_land.text = targetBuildingAddress;

        char[] nums = "0123456789".ToCharArray();
        // Sorts by the position of the last digit, then alphabetically. This puts shorter numbers
        // first: "10", "2", "3" become "2", "3", "10". A label with no digit (index -1), such as
        // "A", comes before all of them.
        AllTowers = AllTowers.OrderBy(x => x.LastIndexOfAny(nums)).ThenBy(x => x).ToList();

        HV.PhaseDropdown.ClearOptions();
        List<string> DvHint = new List<string>();
        DvHint.Add("期數");
        HV.PhaseDropdown.AddOptions(AllTowers);
        HV.PhaseDropdown.onValueChanged.RemoveAllListeners();
        // Setting the twin's value fires the twin's listener. That listener finds both values
        // equal and does nothing, so `SearchTower` runs once per user change.
        HV.PhaseDropdown.onValueChanged.AddListener(a => {
            if (HV.PhaseDropdown.value != HV.PhaseDropdown_land.value) {
                HV.PhaseDropdown_land.value = HV.PhaseDropdown.value;
                SearchTower(HV.PhaseDropdown.options[HV.PhaseDropdown.value].text);
            }
        });

        HV.PhaseDropdown_land.ClearOptions();
        HV.PhaseDropdown_land.AddOptions(AllTowers);
        HV.PhaseDropdown_land.onValueChanged.RemoveAllListeners();
        HV.PhaseDropdown_land.onValueChanged.AddListener(a => {
            if (HV.PhaseDropdown.value != HV.PhaseDropdown_land.value) {
                HV.PhaseDropdown.value = HV.PhaseDropdown_land.value;
                SearchTower(HV.PhaseDropdown_land.options[HV.PhaseDropdown_land.value].text);
            }
        });

        // Starts the tower listing with the first phase option, the same one the dropdowns display
        // after being refilled.
        SearchTower(HV.PhaseDropdown_land.options[0].text);
        HV.FlatBlockPanel.gameObject.SetActive(false);
        HV.FlatBlockPanel_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the first run of digits as an int, or 0 when there is none or it does not fit. For
    /// example "Tower 12B" gives 12, "G" gives 0, and "99999999999" gives 0 because `int.TryParse`
    /// fails.
    /// </summary>
    static int ExtractNumber(string text) {
        Match match = Regex.Match(text, @"(\d+)");
        return match.Success && int.TryParse(match.Value, out int number) ? number : 0;
    }

    /// <summary>
    /// Lists towers for one phase of the current estate. The estate text comes from the landscape
    /// building-name label that `Searchflat` filled. It refills both tower dropdowns, wires them to
    /// stay in step, and lists flats for the first tower.
    /// </summary>
    public void SearchTower(string phasesearch) {

        List<string> AllTowers = new List<string>();
        List<FlatData> fillData = new List<FlatData>();
        string estate = HV.SearchBuildingName_land.text;

        HV.TowerDropdown_land.ClearOptions();
        HV.TowerDropdown.ClearOptions();

        // The estate matches by substring, as in `Searchflat`, but the phase must match exactly.
        foreach (FlatData fd in GetComponent<MainController>().GetFlatsData().FindAll(fd => { return fd.Estate.Contains(estate) && fd.Phase == phasesearch; })) {

            fillData.Add(fd);
            string targettower = fd.Tower;
            if (!AllTowers.Contains(targettower))
                AllTowers.Add(targettower);
        }
        AllTowers = AllTowers.OrderBy(x => x).ToList();

        char[] nums = "0123456789".ToCharArray();
        // Same last-digit ordering as the phase list, so "2" sorts before "10".
        AllTowers = AllTowers.OrderBy(x => x.LastIndexOfAny(nums)).ThenBy(x => x).ToList();

        HV.TowerDropdown_land.AddOptions(AllTowers);
        HV.TowerDropdown_land.onValueChanged.RemoveAllListeners();
        // Each call replaces the listeners, and the new ones capture this call's `fillData`. The
        // equality guard stops the mirrored value change from listing flats twice.
        HV.TowerDropdown_land.onValueChanged.AddListener(a => {
            if (HV.TowerDropdown_land.value != HV.TowerDropdown.value) {
                HV.TowerDropdown.value = HV.TowerDropdown_land.value;
                ListFlat(fillData, HV.PhaseDropdown_land.options[HV.PhaseDropdown_land.value].text, HV.TowerDropdown_land.options[HV.TowerDropdown_land.value].text);
            }
        });

        HV.TowerDropdown.AddOptions(AllTowers);
        HV.TowerDropdown.onValueChanged.RemoveAllListeners();
        HV.TowerDropdown.onValueChanged.AddListener(a => {
            if (HV.TowerDropdown_land.value != HV.TowerDropdown.value) {
                HV.TowerDropdown_land.value = HV.TowerDropdown.value;
                ListFlat(fillData, HV.PhaseDropdown.options[HV.PhaseDropdown.value].text, HV.TowerDropdown.options[HV.TowerDropdown.value].text);
            }
        });
        // The first listing uses the landscape phase dropdown's current value and the first tower
        // option.
        ListFlat(fillData, HV.PhaseDropdown_land.options[HV.PhaseDropdown_land.value].text, HV.TowerDropdown_land.options[0].text);
    }

    /// <summary>
    /// Rebuilds both flat lists: one floor section per floor, with one button per flat in each
    /// orientation. An empty `byBlock` includes every flat, and an empty `byTower` keeps every
    /// tower of the phase. A first click highlights a flat; clicking it again while highlighted
    /// starts design.
    /// </summary>
    public void ListFlat(List<FlatData> flatData, string byBlock = "", string byTower = "") {

        foreach (Transform x in HV.FlatList) {
            Destroy(x.gameObject);
        }
        foreach (Transform x in HV.FlatList_land) {
            Destroy(x.gameObject);
        }

        List<FlatData> FilterFlatData = new List<FlatData>() { };
        List<string> Floors = new List<string>() { };

        foreach (FlatData data in flatData) {

            string TowerTitle = data.Phase + "期 " + data.Tower;
            string phase = data.Phase;
            string tower = data.Tower;

            if (byBlock != "") {
                if (phase == byBlock && (byTower == "" || tower == byTower)) {
                    if (!Floors.Contains(data.Floor)) {
                        Floors.Add(data.Floor);
                    }

                    FilterFlatData.Add(data);
                }
            }
            else {
                if (!Floors.Contains(data.Floor)) {
                    Floors.Add(data.Floor);
                }

                FilterFlatData.Add(data);
            }   
        }

        // Sorting
        Floors = Floors.OrderBy(f => f).ToList();
        FilterFlatData = FilterFlatData.OrderBy(fd => fd.Room).ToList();

        foreach (string floor in Floors) {
            GameObject newFloorList = Instantiate(Resources.Load<GameObject>("UIPrefabs/FloorListObject_prefab"), HV.FlatList);
            // The landscape section is cloned before the banner is set, so the banner text is
            // written on both.
            GameObject newFloorList_land = Instantiate(newFloorList, HV.FlatList_land);
            newFloorList.transform.Find("FloorBanner/Text").GetComponent<Text>().text = floor;
            newFloorList_land.transform.Find("FloorBanner/Text").GetComponent<Text>().text = floor;

            foreach (FlatData data in FilterFlatData) {
                if (data.Floor == floor) {
                    // Flat buttons are made fresh from the prefab for each orientation rather than
                    // cloned, since each needs its own highlight and listener.
                    GameObject flatbtn = Instantiate(((HomeModel)_myData).FlatBtn, newFloorList.transform.Find("FlatGridList"));
                    GameObject flatbtn_land = Instantiate(((HomeModel)_myData).FlatBtn, newFloorList_land.transform.Find("FlatGridList"));
                    flatbtn.transform.Find("FlatName").GetComponent<Text>().text = "Flat " + data.Room;
                    flatbtn_land.transform.Find("FlatName").GetComponent<Text>().text = "Flat " + data.Room;

                    // One download coroutine receives both images, so each flat's icon is
                    // requested once.
                    StartCoroutine(GetComponent<MainController>().DownloadFlatIcon(data, flatbtn.transform.Find("Image").GetComponent<Image>(), flatbtn_land.transform.Find("Image").GetComponent<Image>()));

                    flatbtn.GetComponent<Button>().onClick.AddListener(() => {
                        ViewTemplate = false;
                        GetComponent<MainController>().IsTemplateScene = false;
                        SelectedFlatData = data;
                        // The highlight is read before `HighlightFlatBtn` runs, so it reflects the
                        // previous click. The first click only selects; a second click on the same
                        // flat starts design.
                        if (flatbtn.transform.Find("highlight").gameObject.activeSelf) {
                            // With no project argument, `StartDesign` clears
                            // `SelectedDesignProject` to null before starting the JSON path. The
                            // result matches the landscape handler, which clears it directly.
                            StartDesign(isJson: true);
                        }
                        HighlightFlatBtn(flatbtn.GetComponent<Button>());
                        HV.NextStep.gameObject.SetActive(true);
                        HV.NextStep_land.gameObject.SetActive(true);
                    });

                    flatbtn_land.GetComponent<Button>().onClick.AddListener(() => {
                        ViewTemplate = false;
                        GetComponent<MainController>().IsTemplateScene = false;
                        SelectedFlatData = data;

                        GetComponent<MainController>().SelectedDesignProject = null;
                        if (flatbtn_land.transform.Find("highlight").gameObject.activeSelf) {
                            StartDesignJSONFlat(data.FileID);
                        }
                        HighlightFlatBtn(flatbtn_land.GetComponent<Button>(), true);
                        HV.NextStep.gameObject.SetActive(true);
                        HV.NextStep_land.gameObject.SetActive(true);
                    });

                    flatbtn.transform.Find("NoImage").gameObject.SetActive(true);
                    flatbtn_land.transform.Find("NoImage").gameObject.SetActive(true);
                }
            }
        }
        StartCoroutine(RefreshFlatList());
    }
    /// <summary>
    /// Hides both lists for 0.1 s. By the time they reappear, the deferred `Destroy` calls have
    /// removed the old sections, so the layout is computed from the new children only.
    /// </summary>
    IEnumerator RefreshFlatList() {
        HV.FlatList.gameObject.SetActive(false);
        HV.FlatList_land.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        HV.FlatList.gameObject.SetActive(true);
        HV.FlatList_land.gameObject.SetActive(true);
    }

    /// <summary>
    /// Picks the first flat with this `FileID` and starts JSON design for it. Without a match
    /// nothing happens.
    /// </summary>
    public void LoadFlatWithID(string id) {
        foreach (FlatData t in GetComponent<MainController>().GetFlatsData()) {
            if (t.FileID == id) {
                SelectedFlatData = t;
                StartDesign(isJson: true);
                break;
            }
        }
    }   

    /// <summary>
    /// Shows the template flats under one floor section labelled "1". Both phase and tower
    /// dropdowns hold the single option "1". With `onlyview`, the confirming click uses the
    /// scene-bundle path through `StartTemplate` instead of JSON design.
    /// </summary>
    public void ListTemplateFlat(bool onlyview = false) {
        HV.SearchBuildingName.text = "樣板";
        HV.SearchBuildingAddress.text = "";
        HV.SelectPage.gameObject.SetActive(false);
        HV.SearchDBPage.gameObject.SetActive(false);
        HV.SearchResultPage.gameObject.SetActive(true);
        HV.NextStep.gameObject.SetActive(false);

        HV.SearchBuildingName_land.text = "樣板";
        HV.SearchBuildingAddress_land.text = "";
        HV.SelectPage_land.gameObject.SetActive(false);
        HV.SearchDBPage_land.gameObject.SetActive(false);
        HV.SearchResultPage_land.gameObject.SetActive(true);
        HV.NextStep_land.gameObject.SetActive(false);


        List<string> AllTowers = new List<string>();
        AllTowers.Add("1");

        HV.TowerDropdown.ClearOptions();
        HV.TowerDropdown.AddOptions(AllTowers);

        HV.TowerDropdown_land.ClearOptions();
        HV.TowerDropdown_land.AddOptions(AllTowers);

        HV.PhaseDropdown.ClearOptions();
        HV.PhaseDropdown.AddOptions(AllTowers);

        HV.PhaseDropdown_land.ClearOptions();
        HV.PhaseDropdown_land.AddOptions(AllTowers);

        foreach (Transform x in HV.FlatList) {
            Destroy(x.gameObject);
        }
        foreach (Transform x in HV.FlatList_land) {
            Destroy(x.gameObject);
        }

        List<string> Floors = new List<string>();

        GameObject newFloorList = Instantiate(Resources.Load<GameObject>("UIPrefabs/FloorListObject_prefab"), HV.FlatList);
        GameObject newFloorList_land = Instantiate(newFloorList, HV.FlatList_land);
        newFloorList.transform.Find("FloorBanner/Text").GetComponent<Text>().text = "1";
        newFloorList_land.transform.Find("FloorBanner/Text").GetComponent<Text>().text = "1";

        // Template flats come from `GetTemplateFlatsData` and are labelled by `DisplayName`, not
        // by room.
        foreach (FlatData data in GetComponent<MainController>().GetTemplateFlatsData()) {
            GameObject flatbtn = Instantiate(((HomeModel)_myData).FlatBtn, newFloorList.transform.Find("FlatGridList"));
            GameObject flatbtn_land = Instantiate(((HomeModel)_myData).FlatBtn, newFloorList_land.transform.Find("FlatGridList"));
            flatbtn.transform.Find("FlatName").GetComponent<Text>().text = data.DisplayName;
            flatbtn_land.transform.Find("FlatName").GetComponent<Text>().text = data.DisplayName;

            StartCoroutine(GetComponent<MainController>().DownloadFlatIcon(data, flatbtn.transform.Find("Image").GetComponent<Image>(), flatbtn_land.transform.Find("Image").GetComponent<Image>()));

            flatbtn.GetComponent<Button>().onClick.AddListener(() => {
                // Both handlers mark the template scene and select the flat before checking the
                // highlight. The same two-click rule as `ListFlat` applies.
                GetComponent<MainController>().IsTemplateScene = true;
                ViewTemplate = onlyview;
                SelectedFlatData = data;
                if (flatbtn.transform.Find("highlight").gameObject.activeSelf) {
                    if (ViewTemplate) {
                        StartTemplate();
                    }
                    else {
                        StartDesign(isJson: true);
                    }
                }

                HighlightFlatBtn(flatbtn.GetComponent<Button>());
                HV.NextStep.gameObject.SetActive(true);
                HV.NextStep_land.gameObject.SetActive(true);
            });
            flatbtn_land.GetComponent<Button>().onClick.AddListener(() => {
                GetComponent<MainController>().IsTemplateScene = true;
                ViewTemplate = onlyview;
                SelectedFlatData = data;
                if (flatbtn_land.transform.Find("highlight").gameObject.activeSelf) {
                    if (ViewTemplate) {
                        StartTemplate();
                    }
                    else {
                        StartDesign(isJson: true);
                    }
                }
                HighlightFlatBtn(flatbtn_land.GetComponent<Button>(),true);
                HV.NextStep.gameObject.SetActive(true);
                HV.NextStep_land.gameObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Walks every floor section of one orientation (landscape when `island` is true) and turns on
    /// the highlight of `btn` only. At most one button per orientation stays highlighted. Every
    /// section needs a FlatGridList child, and every button a highlight child.
    /// </summary>
    public void HighlightFlatBtn(Button btn, bool island = false) 
    {
        if (island)
        {
            foreach (Transform t in HV.FlatList_land.transform)
            {
                foreach (Transform x in t.Find("FlatGridList"))
                {
                    if (x.GetComponent<Button>() == btn)
                    {
                        x.Find("highlight").gameObject.SetActive(true);
                    }
                    else
                    {
                        x.Find("highlight").gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            foreach (Transform t in HV.FlatList.transform)
            {
                foreach (Transform x in t.Find("FlatGridList"))
                {
                    if (x.GetComponent<Button>() == btn)
                    {
                        x.Find("highlight").gameObject.SetActive(true);
                    }
                    else
                    {
                        x.Find("highlight").gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both branches first set `SelectedDesignProject` to `targetproject`, so callers passing
    /// nothing clear it. The JSON branch downloads the floor plan for `SelectedFlatData.FileID`.
    /// The other branch shows the loading page, downloads the flat's bundle file, then loads the
    /// scene in it.
    /// </summary>
    public void StartDesign(DesignProject targetproject = null, bool isJson = true) {

        if (isJson) {
            GetComponent<MainController>().SelectedDesignProject = targetproject;
            StartDesignJSONFlat(SelectedFlatData.FileID);
        }
        else {
            GetComponent<MainController>().SelectedDesignProject = targetproject;
            System.Action actionToWait = () => {
                StartCoroutine(LoadSceneBundle());
            };
            GetComponent<MainController>().GoLoadingPage();
            StartCoroutine(DownloadAndLoadTestAsyncScene(actionToWait));
        }
    }

    // Load a locally saved floor plan into the floor planner
    public IEnumerator StartSavedDesignJSONFlat(string filename) {
        string savedPlanPath = Path.Combine(Application.persistentDataPath, "SavedFloorPlan", filename + ".txt");
        if (!File.Exists(savedPlanPath)) {
            yield break;
        }
        string jsonfilestring = File.ReadAllText(savedPlanPath);
        JSONObject resultjson = (JSONObject)JSON.Parse(jsonfilestring);

        // Loads build scene 1 in the default single mode, which replaces the current scene. The
        // `Floorplaner` is created after loading finishes so that it belongs to the new scene.
        AsyncOperation loadscene = SceneManager.LoadSceneAsync(1);
        while (!loadscene.isDone) {
            yield return null;
        }

        GameObject floorplanerparent = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Floorplaner"));
        Floorplaner flatloader = floorplanerparent.AddComponent<Floorplaner>();
        // `FlatBuilt` is reset before building, so the `WaitUntil` below only passes once it turns
        // true for this build.
        flatloader.FlatBuilt = false;
        flatloader.FloorplanerParent = floorplanerparent;
        flatloader.FlatObject = new GameObject("FlatObject").transform;
        flatloader.FlatObject.transform.parent = flatloader.FloorplanerParent.transform;
        // `Floorplaner.Instance` is pointed at the new loader before any loading calls run on it.
        Floorplaner.Instance = flatloader;
        flatloader.FulldataJSON = resultjson;
        JSONObject js = (JSONObject)resultjson["floorPlanJson"];
        flatloader.LoadFromJSON(js, 1, false);
        flatloader.CheckNodeIsDeleteable();
        flatloader.ClearUp();
        flatloader.BuildAndEnterFlat(false, false);

        yield return new WaitUntil(() => { return flatloader.FlatBuilt; });

        GetComponent<MainController>().GoFloorplanerPage();
        StartCoroutine(WaitFloorplanerStepuped(true));
    }

    /// <summary>
    /// POSTs `{"FileId":…}` as a raw JSON body to the flat's `FileURL` and streams the response
    /// into DesignsDir/&lt;FileID&gt;. On failure it logs, drops the callback and returns to the
    /// home page. The next step runs only after a successful download.
    /// </summary>
    IEnumerator DownloadAndLoadTestAsyncScene(System.Action callback = null) {
        JSONObject FileIdData = new JSONObject();
        FileIdData.Add("FileId", SelectedFlatData.FileID);
        WWWForm form = new WWWForm();
        // The empty form only creates the POST; its upload handler is replaced by the raw JSON
        // body.
        using (UnityWebRequest uwr = UnityWebRequest.Post(SelectedFlatData.FileURL, form)) {
            UploadHandlerRaw handler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(FileIdData.ToString()));
            handler.contentType = "application/json";
            uwr.uploadHandler = handler;
            uwr.SetRequestHeader("Content-Type", "application/json");
            var fileHandler = new DownloadHandlerFile(Path.Combine(AppConfig.DesignsDir, SelectedFlatData.FileID));
            // If the request is aborted, the partly written file is deleted, so no half download
            // is left at that path.
            fileHandler.removeFileOnAbort = true;
            uwr.downloadHandler = fileHandler;

            UnityWebRequestAsyncOperation asyncOp = uwr.SendWebRequest();
            while (!asyncOp.isDone) {
                yield return new WaitForEndOfFrame();
                // Progress fills the 0–1 band. `LoadSceneBundle` continues with 1–2 for the bundle
                // and 2–2.9 for the scene, so one full run reports from 0 up to about 2.9.
                GetComponent<MainController>().SetLoadingProgress(asyncOp.progress);
            }
            yield return new WaitForEndOfFrame();
            if (uwr.result != UnityWebRequest.Result.Success) {
                Debug.LogError(uwr.error);
                callback = null;
                GetComponent<MainController>().GoHomePage();
            }

            uwr.downloadHandler.Dispose();
            uwr.Dispose();
        }


        if (callback != null)
            callback();
    }

    /// <summary>
    /// Waits one second and for the cache, then loads the downloaded bundle from DesignsDir +
    /// FileID. It loads the bundle's first scene, unloads the bundle and switches to the design
    /// page. If the bundle cannot be loaded it logs and stops with the page unchanged.
    /// </summary>
    public IEnumerator LoadSceneBundle(bool isTemplate = false) {
        yield return new WaitForSeconds(1.0f);

        // The cache must be ready before you attempt to load AssetBundles.
        while (!Caching.ready) { yield return null; }

        AssetBundleCreateRequest bundleLoadRequest = null;
        
        bundleLoadRequest = AssetBundle.LoadFromFileAsync(AppConfig.DesignsDir + SelectedFlatData.FileID);
        while (!bundleLoadRequest.isDone) {
            yield return new WaitForEndOfFrame();
            GetComponent<MainController>().SetLoadingProgress(1 + bundleLoadRequest.progress);
        }
        yield return new WaitForEndOfFrame();
        AssetBundle flatBundle = bundleLoadRequest.assetBundle;
        if (flatBundle == null) {
            Debug.LogError("Failed to load AssetBundle!");
            yield break;
        }
        var scenePaths = flatBundle.GetAllScenePaths();

        // Loads the first scene path listed in the bundle, in single mode, replacing the current
        // scene.
        AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scenePaths[0].ToString());
        asyncLoad.allowSceneActivation = true;
        yield return new WaitForEndOfFrame();
        // Async scene loading reports at most 0.9 until activation, so the loop ends there rather
        // than at 1.
        while (asyncLoad.progress < 0.9f) {
            yield return new WaitForEndOfFrame();
            GetComponent<MainController>().SetLoadingProgress(2 + asyncLoad.progress);
        }
        yield return new WaitForEndOfFrame();
        // `Unload(false)` frees the bundle itself but keeps objects already loaded from it, which
        // the new scene still uses.
        flatBundle.Unload(false);
        GetComponent<MainController>().GoDesignPage();
    }
    
    /// <summary>
    /// Blocks input, makes sure a HomeyPlan token exists and fetches the flat's address record by
    /// `jsonid`. It accepts the plan only if `data.floorPlanJson` is non-empty and has a `Rooms`
    /// entry whose `type` contains "living". Only then does it load scene 1 and build the flat,
    /// calling `callback` after the build. Every failure path hides the blocker and never calls the
    /// callback.
    /// </summary>
    IEnumerator DownloadJSONFlat(string jsonid = "", System.Action callback = null) {
        HV.transform.parent.Find("BlockPanel").gameObject.SetActive(true);
        bool fail = false;
        WWWForm form = new WWWForm();
        JSONObject FlatData = new JSONObject();
        if (string.IsNullOrEmpty(GetComponent<MainController>().HomeyPlanToken)) {
            // The token request runs to completion first, so the header below carries the fresh
            // token.
            yield return StartCoroutine(GetComponent<MainController>().GetHomeyPlanToken());
        }
        FlatData.Add("estateName", "");

        UnityWebRequest www = UnityWebRequest.Get(@"https://floorplan-api.example/Actions/BusinessCrossOver/GetAddress/" + jsonid);
        
        //Web Request Header 
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Appid", "API");
        // The request sends the token as a Bearer header along with a fixed `Appid` header.
        www.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().HomeyPlanToken);
        yield return www.SendWebRequest();
        if (www.result != UnityWebRequest.Result.Success) {
            fail = true;
            HV.transform.parent.Find("BlockPanel").gameObject.SetActive(false);
        }
        else {
            JSONObject resultjson = (JSONObject)JSON.Parse(www.downloadHandler.text);

            // `floorPlanJson` arrives as a string holding JSON and is parsed a second time below.
            string floorPlanJsonString = resultjson["data"]["floorPlanJson"];

            if (string.IsNullOrEmpty(floorPlanJsonString))
            {
                fail = true;
                HV.transform.parent.Find("BlockPanel").gameObject.SetActive(false);
                yield break;
            }
            JSONObject js = (JSONObject)JSON.Parse(floorPlanJsonString);

            if(js["Rooms"] == null)
            {
                fail = true;
                HV.transform.parent.Find("BlockPanel").gameObject.SetActive(false);
                yield break;
            }
            // Starts as failure, so a `Rooms` set without any living-type room is rejected. With
            // types "bedroom" and "living_room" the loop succeeds at the second entry; with
            // "bedroom" and "kitchen" it fails. Rooms without a `type` are skipped.
            fail = true;
            foreach (KeyValuePair<string, JSONNode> aRoom in js["Rooms"])
            {
                JSONObject areaObject = (JSONObject)aRoom.Value;
                if(areaObject["type"] == null)
                {
                    fail = true;
                    continue;
                }
                
                if (areaObject["type"].Value.Contains("living"))
                {
                    fail = false;
                    break;
                }
            }
            if (fail)
            {
                HV.transform.parent.Find("BlockPanel").gameObject.SetActive(false);
                fail = true;
                // Exit Process when Living Room not found
                yield break;
            }

            AsyncOperation loadscene = SceneManager.LoadSceneAsync(1);
            while (!loadscene.isDone) {
                yield return null;
            }

            GameObject floorplanerparent = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Floorplaner"));
            Floorplaner flatloader = floorplanerparent.AddComponent<Floorplaner>();
            flatloader.FlatBuilt = false;
            flatloader.FloorplanerParent = floorplanerparent;
            flatloader.FlatObject = new GameObject("FlatObject").transform;
            flatloader.FlatObject.transform.parent = flatloader.FloorplanerParent.transform;
            Floorplaner.Instance = flatloader;
            // Here `FulldataJSON` is the response's `data` object, while
            // `StartSavedDesignJSONFlat` stores the whole saved file.
            flatloader.FulldataJSON = (JSONObject)resultjson["data"];
            flatloader.LoadFromJSON(js, 1, false);
            flatloader.CheckNodeIsDeleteable();

            flatloader.ClearUp();
            flatloader.BuildAndEnterFlat(false, false);

            yield return new WaitUntil(() => { return flatloader.FlatBuilt; });
        }

        // The success path calls `callback` without a null check, so callers must supply one.
        // `StartDesignJSONFlat` always does.
        if (!fail)
        {
            HV.transform.parent.Find("BlockPanel").gameObject.SetActive(false); 
            callback();
        }
        
    }
    // Start Design with Flat JSON Data
    public void StartDesignJSONFlat(string jsonid) {

        System.Action action = () => {
            GetComponent<MainController>().GoFloorplanerPage();
            StartCoroutine(WaitFloorplanerStepuped(true));
        };
        StartCoroutine(DownloadJSONFlat(jsonid, action));
    }
    /// <summary>
    /// Loads scene 1 with an empty `Floorplaner`, with no plan data and no wait for a build. It
    /// opens the planner page in non-edit mode.
    /// </summary>
    public IEnumerator ToDrawFloorplan() {

        AsyncOperation loadscene = SceneManager.LoadSceneAsync(1);

        while (!loadscene.isDone) {
            yield return null;
        }

        GameObject floorplanerparent = Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Floorplaner"));
        Floorplaner flatloader = floorplanerparent.AddComponent<Floorplaner>();
        flatloader.FlatBuilt = false;
        flatloader.FloorplanerParent = floorplanerparent;
        flatloader.FlatObject = new GameObject("FlatObject").transform;
        flatloader.FlatObject.transform.parent = flatloader.FloorplanerParent.transform;
        Floorplaner.Instance = flatloader;
        flatloader.ClearUp();

        GetComponent<MainController>().GoFloorplanerPage();

        StartCoroutine(WaitFloorplanerStepuped(false));
    }

    /// <summary>
    /// Checks every frame until `FloorplanerController.Instance` exists, then calls `Enter` on it.
    /// The `Enter` call cannot run before the controller is there.
    /// </summary>
    IEnumerator WaitFloorplanerStepuped(bool toedit = false) {
        while (FloorplanerController.Instance == null) {
            yield return null;
        }
        FloorplanerController.Instance.Enter(toedit);
    }

    /// <summary>
    /// Same download-then-bundle flow as the non-JSON branch of `StartDesign`.
    /// </summary>
    public void StartTemplate(DesignProject targetproject = null) {
        GetComponent<MainController>().SelectedDesignProject = targetproject;
        System.Action actionToWait = () => {
            StartCoroutine(LoadSceneBundle(isTemplate: true));
        };
        GetComponent<MainController>().GoLoadingPage();
        StartCoroutine(DownloadAndLoadTestAsyncScene(actionToWait));
       
    }
    
    /// <summary>
    /// Builds a time token: current Unix seconds × 19 × 89, that is × 1691, written as a decimal
    /// string. For example 1,000,000 s gives "1691000000". The string is encoded as UTF-16,
    /// AES-encrypted with a key and IV derived from the key string, and returned as base64. The
    /// value changes every second.
    /// </summary>
    public string TimeTokenEnc() {
        //本年度 Key
        string key = "<TIME_TOKEN_KEY>";
        string encrypted = "";
        long timev = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        // `long` holds the product comfortably: about 1.7e9 s × 1691 ≈ 2.9e12.
        timev = timev * 19 * 89;
        byte[] plainbytes = System.Text.Encoding.Unicode.GetBytes(timev.ToString());

        using (Aes aes = Aes.Create()) {
            // Salt placeholder: replace with the configured salt bytes
            Rfc2898DeriveBytes keyDerive = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            // Key and IV are read one after the other from the same PBKDF2 stream: 32 bytes of
            // key, then the next 16 bytes as IV.
            aes.Key = keyDerive.GetBytes(32);
            aes.IV = keyDerive.GetBytes(16);
            using (MemoryStream msEncrypt = new MemoryStream()) {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write)) {
                    csEncrypt.Write(plainbytes, 0, plainbytes.Length);
                    // Closing the `CryptoStream` writes the final padded block. `ToArray` still
                    // works on the `MemoryStream` after that close, so it returns the complete
                    // ciphertext.
                    csEncrypt.Close();
                }
                encrypted = Convert.ToBase64String(msEncrypt.ToArray());
            }
        }
        return encrypted;
    }
    /// <summary>
    /// `state` true shows the logged-out look (login button and message). `false` shows the logout
    /// buttons and the user's name in both orientations, which requires `UserData` to be set.
    /// </summary>
    public void ShowLoginMeg(bool state) {
        HV.LoginBtn.gameObject.SetActive(state);
        HV.LoginMeg.gameObject.SetActive(state);
        HV.LogoutBtn.gameObject.SetActive(!state);
        HV.LogoutMeg.gameObject.SetActive(!state);

        HV.LogoutBtn_land.gameObject.SetActive(!state);
        HV.Useremail_land.gameObject.SetActive(!state);

        if (!state) {
            HV.LogoutMeg.GetComponent<Text>().text = GetComponent<MainController>().UserData.UserName;
            HV.Useremail_land.GetComponent<TextMeshProUGUI>().text = GetComponent<MainController>().UserData.UserName;
        }
    }

    public void BackToSearchDB() {
        // Clearing the selection means no flat stays selected once the user leaves the result
        // page.
        SelectedFlatData = null;
        HV.NextStep.gameObject.SetActive(false);
        HV.SelectPage.gameObject.SetActive(false);
        HV.SearchResultPage.gameObject.SetActive(false);
        HV.SearchDBPage.gameObject.SetActive(true);

        HV.NextStep_land.gameObject.SetActive(false);
        HV.SelectPage_land.gameObject.SetActive(false);
        HV.SearchResultPage_land.gameObject.SetActive(false);
        HV.SearchDBPage_land.gameObject.SetActive(true);


    }

    public void BackToHome() {
        HV.SelectPage.gameObject.SetActive(true);
        HV.SearchResultPage.gameObject.SetActive(false);
        HV.SearchDBPage.gameObject.SetActive(false);

        // The landscape step bar is hidden again; `OnSearchFromDB` shows it.
        HV.StepBar_land.gameObject.SetActive(false);
        HV.SelectPage_land.gameObject.SetActive(true);
        HV.SearchResultPage_land.gameObject.SetActive(false);
        HV.SearchDBPage_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Logged-in users go to the project page; everyone else goes to the home page.
    /// </summary>
    public void Back() {
        if (GetComponent<MainController>().IsLogined) {
            GetComponent<MainController>().GoProjectPage();
        }
        else {
            GetComponent<MainController>().GoHomePage();
        }
    }

    /// <summary>
    /// Opening the filter resets both area dropdowns to 0 (no area). Closing only hides the
    /// controls and keeps the current value.
    /// </summary>
    public void SetAreaDropDown(bool state) {

        if (state) {
            HV.FilterCloseBtn.gameObject.SetActive(true);
            HV.FilterOpenBtn.gameObject.SetActive(false);
            HV.AreaDropdown.transform.parent.gameObject.SetActive(true);
            HV.AreaDropdown.value = 0;

            HV.FilterCloseBtn_land.gameObject.SetActive(true);
            HV.FilterOpenBtn_land.gameObject.SetActive(false);
            HV.AreaDropdown_land.transform.parent.gameObject.SetActive(true);
            HV.AreaDropdown_land.value = 0;
        }
        else {
            HV.FilterCloseBtn.gameObject.SetActive(false);
            HV.FilterOpenBtn.gameObject.SetActive(true);
            HV.AreaDropdown.transform.parent.gameObject.SetActive(false);

            HV.FilterCloseBtn_land.gameObject.SetActive(false);
            HV.FilterOpenBtn_land.gameObject.SetActive(true);
            HV.AreaDropdown_land.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the district table for one of three fixed area names and fills both district dropdowns
    /// with each row's first column. Any other area uses the model's empty-region list. It then
    /// recreates one toggle per row from the hidden template toggle at child 0, and re-runs
    /// `ShowResult`.
    /// </summary>
    public void UpdateAreaDD(string area) {
        List<string> regions = new List<string>();
        List<string[]> regiontext = new List<string[]>();

        switch (area) {
            case "港島":
                regiontext = LoadContext("lang - HongkongRegion");
                break;
            case "九龍":
                regiontext = LoadContext("lang - KowloonRegion");
                break;
            case "新界":
                regiontext = LoadContext("lang - NewTerritoriesRegion");
                break;
            default:
                regions = ((HomeModel)_myData).EmptyRegion_chi;
                break;
        }
        // The first column holds the key that `ShowResult` compares with a flat's `District`, by
        // way of the toggle's object name.
        for (int i = 0; i < regiontext.Count; i++) {
            regions.Add(regiontext[i][0]);
        }

        HV.RegionDropdown.ClearOptions();
        HV.RegionDropdown.AddOptions(regions);

        HV.RegionDropdown_land.ClearOptions();
        HV.RegionDropdown_land.AddOptions(regions);

        Transform content = HV.RegionSelectList.Find("Viewport/Content");
        // Child 0 is kept as the template; every other child is destroyed at the end of the frame.
        for (int c = 1; c < content.childCount; c++) {
            Destroy(content.GetChild(c).gameObject);
        }

        // Toggles are built only when there is more than one option.
        if (regions.Count > 1) {
            for (int i = 0; i < regions.Count; i++) {
                GameObject newregion = Instantiate(content.GetChild(0).gameObject, content);
                newregion.SetActive(true);
                newregion.name = regiontext[i][0];
                // Row 0's label comes from a fixed entry of VersionSelect's language table. Other
                // rows use the column that matches the current language index.
                newregion.transform.Find("Text").GetComponent<Text>().text = (i == 0 ? VersionSelect.Instance.GetLangContext()[175][VersionSelect.Instance.GetLangIndex()] : regiontext[i][VersionSelect.Instance.GetLangIndex()]);

                newregion.GetComponent<Toggle>().onValueChanged.AddListener((value) => {
                    if (value == true) {
                        // Subtracting 1 skips the template at sibling 0. For example, the toggle
                        // for row 2 sits at sibling 3 and sets both dropdowns to 2. This runs on
                        // click, after the old children are gone.
                        HV.RegionDropdown.value = HV.RegionDropdown_land.value = newregion.transform.GetSiblingIndex() - 1;
                        ShowResult(HV.SearchByNameInputField_land.text);
                        HV.AreaDDOutsideCloseBtn.gameObject.SetActive(false);
                        HV.AreaRegionFilter_land.gameObject.SetActive(false);
                    }
                });
            }
        }
        // Refreshes results with the landscape search text and the new district options.
        ShowResult(HV.SearchByNameInputField_land.text);
    }

    public override void OnActive() {
        if (GetComponent<MainController>().IsLogined) {
            ShowLoginMeg(false);
        }
        else {
            ShowLoginMeg(true);
        }
    }

    public void ToLogin() {
        GetComponent<MainController>().GoLoginPage();
    }

    /// <summary>
    /// Order matters: the account page is hidden and local login state reset before stored login
    /// data is cleared. The Unity Gaming Services session is ended before the app moves to the
    /// login page.
    /// </summary>
    public void Tologout() {
        HV.AccountPage.gameObject.SetActive(false);
        GetComponent<MainController>().IsLogined = false;
        GetComponent<MainController>().UserData = new UserData();
        AppConfig.CleanLoginData();
        UGSCore.Instance.LogoutUnitySession();//UnityGamingService logout method
        GetComponent<MainController>().GoLoginPage();
    }

    public void ToFloorplaner() {
        // Forces landscape before switching, so the planner page opens in that orientation.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        GetComponent<MainController>().GoFloorplanerPage();
    }

    public void ARScene() {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        GetComponent<MainController>().GoARPage();
    }
    #region Multi Language 0512

    public List<string[]> LoadContext(string file) {
        List<string[]> dynamicL = new List<string[]>();
        TextAsset LoadByResFile = Resources.Load<TextAsset>("Lang/" + file);
        string[] seperateAr = { "\r\n", "\r", "\n" };
        string[] LineTr = LoadByResFile.text.Split(seperateAr, StringSplitOptions.None);
        string[] oneLtext = new string[LineTr.Length];

        for (uint a = 0; a < LineTr.Length; a++) {
            string[] splittedText = LineTr[a].Split(',');
            for (uint x = 0; x < splittedText.Length; x++) {
                splittedText[x] = splittedText[x].Replace("，", ",");
            }
            dynamicL.Add(splittedText);
        }
        return dynamicL;
    }
    #endregion

    #region Subscription Module
    //Create Subscription user setting
    // freq = 1: Weekly, 2: Monthly, otherwise Yearly
    public IEnumerator CreateSubscription(int freq) {
        string targetchargebeeplan = "";
        bool IsHostedpageExist = false;
        string targethostedcacheurl = "";

        // Any `freq` other than 1 or 2, such as 0 or 3, takes the yearly branch.
        if (freq == 1) {
            if (GetComponent<MainController>().UserData.Subscription.HasWeeklyCheckoutPage()) {
                targethostedcacheurl = GetComponent<MainController>().UserData.Subscription.GetWeeklyCheckoutURL;
                IsHostedpageExist = true;
            }
            targetchargebeeplan = "EndUser-HKD-Weekly";
        }
        else if (freq == 2) {
            if (GetComponent<MainController>().UserData.Subscription.HasMonthlyCheckoutPage()) {
                targethostedcacheurl = GetComponent<MainController>().UserData.Subscription.GetMonthlyCheckoutURL;
                IsHostedpageExist = true;
            }
            targetchargebeeplan = "EndUser-HKD-Monthly";
        }
        else
        {
            if (GetComponent<MainController>().UserData.Subscription.HasYearlyCheckoutPage()) {
                targethostedcacheurl = GetComponent<MainController>().UserData.Subscription.GetYearlyCheckoutURL;
                IsHostedpageExist = true;
            }
            targetchargebeeplan = "EndUser-HKD-Yearly";
        }

        if (IsHostedpageExist) {
            Application.OpenURL(targethostedcacheurl);
        }
        else {
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("redirect_url", "https://webapp.example/");
            // The bracketed field names follow the billing API's form encoding for nested and
            // indexed parameters.
            wwwform.AddField("customer[id]", GetComponent<MainController>().UserData.Subscription.CustomerId);
            wwwform.AddField("subscription_items[item_price_id][0]", targetchargebeeplan);
            wwwform.AddField("subscription_items[quantity][0]", 1);

            UnityWebRequest createwww = UnityWebRequest.Post(AppConfig.ChargeBeeRoot + "/api/v2/hosted_pages/checkout_new_for_items", wwwform);

            // Web Request Header 
            createwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);

            yield return createwww.SendWebRequest();

            if (createwww.result == UnityWebRequest.Result.Success) {
                JSONObject SubResult = (JSONObject)JSON.Parse(createwww.downloadHandler.text);
                targethostedcacheurl = SubResult["hosted_page"]["url"];

                if (freq == 1) {
                    GetComponent<MainController>().UserData.Subscription.SetWeeklyCheckout((JSONObject)SubResult["hosted_page"]);
                }
                else if (freq == 2) {
                    GetComponent<MainController>().UserData.Subscription.SetMonthlyCheckout((JSONObject)SubResult["hosted_page"]);
                }
                else
                {
                    GetComponent<MainController>().UserData.Subscription.SetYearlyCheckout((JSONObject)SubResult["hosted_page"]);
                }

                Application.OpenURL(targethostedcacheurl);
            }
        }
    }
    //For Plan Upgrade Process
    public IEnumerator CreateSubscription(string item_price_id) {
        string targethostedcacheurl = "";

        WWWForm wwwform = new WWWForm();
        wwwform.AddField("redirect_url", "unitydl://app.example");
        wwwform.AddField("customer[id]", GetComponent<MainController>().UserData.Subscription.CustomerId);
        wwwform.AddField("subscription_items[item_price_id][0]", item_price_id);
        wwwform.AddField("subscription_items[quantity][0]", 1);

        UnityWebRequest createwww = UnityWebRequest.Post(AppConfig.ChargeBeeRoot + "/api/v2/hosted_pages/checkout_new_for_items", wwwform);

        //Web Request Header 
        createwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);

        yield return createwww.SendWebRequest();

        if (createwww.result == UnityWebRequest.Result.Success) {
            JSONObject SubResult = (JSONObject)JSON.Parse(createwww.downloadHandler.text);
            targethostedcacheurl = SubResult["hosted_page"]["url"];
            // `expires_at` is in Unix seconds; `LocalDateTime` converts that instant to the
            // device's time zone before it is stored.
            DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(SubResult["hosted_page"]["expires_at"]);
            DateTime targetdate = dateTimeOffset.LocalDateTime;
            string targetcheckoutid = SubResult["hosted_page"]["id"];
            SubscriptionCheckoutData newdata = new SubscriptionCheckoutData(targetdate, item_price_id, targethostedcacheurl);
            // `ClickSubscribeBtn` later finds entries by comparing `CheckoutId` with an item price
            // id.
            ActiveCheckoutURL.Add(newdata);//always new data because it is going to be rejected or cancelled

            Application.OpenURL(targethostedcacheurl);
        }
    }

    /// <summary>
    /// Fills the account page from `UserData`. The trial count is turned on when there is no active
    /// subscription and is not turned off here. With an active subscription it also shows name,
    /// price per period, start and next billing dates, and own credits.
    /// </summary>
    public void ToAccountDetailPage() {
        HV.AccountPage.gameObject.SetActive(true);

        HV.UserNameTxt.text = GetComponent<MainController>().UserData.UserName;
        HV.UserEmailTxt.text = GetComponent<MainController>().UserData.Email;
        if (!GetComponent<MainController>().UserData.Subscription.HasActiveSubscription) {
            HV.TrialCountText.gameObject.SetActive(true);
        }
        HV.TrialCountText.text = GetComponent<MainController>().UserData.FreeCredit.ToString() ?? "";

        if (GetComponent<MainController>().UserData.Subscription.HasActiveSubscription) {
            HV.SubDetailPage.gameObject.SetActive(true);
            HV.SubListPage.gameObject.SetActive(false);
            HV.SubscribedBlock.gameObject.SetActive(true);

            HV.SubNameText.text = GetComponent<MainController>().UserData.Subscription.SubscriptionName ?? "";
            // `{0:C}` formats the price in the current culture's currency, followed by "/ " and
            // the billing period.
            HV.SubPriceText.text = string.Format("{0:C}", GetComponent<MainController>().UserData.Subscription.Price) + "/ " + GetComponent<MainController>().UserData.Subscription.BillingPeriod;
            HV.SubStartText.text = VersionSelect.Instance.GetLocalizedString("StartDate", "Home") + ":  " + GetComponent<MainController>().UserData.Subscription.TermStart;
            HV.SubNextBillingText.text = VersionSelect.Instance.GetLocalizedString("NextBillingDate", "Home") + ":  " + GetComponent<MainController>().UserData.Subscription.NextBilling;
            HV.CreditCountText.text = GetComponent<MainController>().UserData.OwnCredit.ToString() ?? "";
        }
        else {
            HV.SubscribedBlock.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Asks the billing API for a customer portal session and opens its `access_url`. The session
    /// is also stored on the subscription. A failed request opens nothing.
    /// </summary>
    public IEnumerator RquestManageSubscriptionPage() {
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("redirect_url", "https://webapp.example/");
        wwwform.AddField("customer[id]", GetComponent<MainController>().UserData.Subscription.CustomerId);

        UnityWebRequest createwww = UnityWebRequest.Post(AppConfig.ChargeBeeRoot + "/api/v2/portal_sessions", wwwform);

        createwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);

        yield return createwww.SendWebRequest();

        if (createwww.result == UnityWebRequest.Result.Success) {
            JSONObject SubResult = (JSONObject)JSON.Parse(createwww.downloadHandler.text);
            string targetmangesubpageurl = SubResult["portal_session"]["access_url"];
            GetComponent<MainController>().UserData.Subscription.SetPortalPage((JSONObject)SubResult["portal_session"]);

            Application.OpenURL(targetmangesubpageurl);
        }
    }
    //Check subscription setting when user open subscription related page
    void OnApplicationFocus(bool focus) {
        if (focus && GetComponent<MainController>().UserData != null) {

            StartCoroutine(CheckSubscriptionChange());
        }
    }

    /// <summary>
    /// `RefreshSubBtn.interactable` works as a lock: a check already running makes later calls end
    /// at once. Re-enabling waits 10 s, even after a failed request. If the API returns any active
    /// or in-trial subscription, the first one is applied and the detail view shown. An empty list
    /// ends the subscription locally, and a failed request changes nothing.
    /// </summary>
    public IEnumerator CheckSubscriptionChange() {
        if (!HV.RefreshSubBtn.interactable) yield break;

        HV.RefreshSubBtn.interactable = false;

        //only return active && non-cancelled sub
        string targetcid = GetComponent<MainController>().UserData.Subscription.CustomerId;

        // The filter asks for this customer's subscriptions with status active or in_trial.
        UnityWebRequest subwww = UnityWebRequest.Get(AppConfig.ChargeBeeRoot + "/api/v2/subscriptions?customer_id[is]=" + targetcid + "&status[in]=[active,in_trial]");
        // Square brackets in the query are percent-encoded as %5b and %5d after the request is
        // created.
        subwww.url = subwww.url.Replace("[", "%5b").Replace("]", "%5d");
        // Web Request Header 
        subwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
        yield return subwww.SendWebRequest();
        if (subwww.result == UnityWebRequest.Result.Success) {

            JSONArray subresult = (JSONArray)((JSONObject)JSON.Parse(subwww.downloadHandler.text))["list"];
            if (subresult.Count > 0) {
                foreach (KeyValuePair<string, JSONNode> asub in subresult) {
                    JSONObject subscription = (JSONObject)(((JSONObject)asub.Value)["subscription"]);
                    string subscriptionStatus = subscription["status"];
                    // Checked again here even though the query already filters by status; only the
                    // first matching subscription is applied.
                    if (subscriptionStatus == "active" || subscriptionStatus == "in_trial") {
                        GetComponent<MainController>().UserData.SetNewSubscription(subscription["id"], subscription);

                        //show detail page
                        HV.SubListPage.gameObject.SetActive(false);
                        HV.SubDetailPage.gameObject.SetActive(true);
                        HV.SubscribedBlock.gameObject.SetActive(true);

                        HV.SubNameText.text = GetComponent<MainController>().UserData.Subscription.SubscriptionName ?? "";
                        HV.SubPriceText.text = string.Format("{0:C}", GetComponent<MainController>().UserData.Subscription.Price) + "/ " + GetComponent<MainController>().UserData.Subscription.BillingPeriod;
                        HV.SubStartText.text = VersionSelect.Instance.GetLocalizedString("StartDate", "Home") + ":  " + GetComponent<MainController>().UserData.Subscription.TermStart;
                        HV.SubNextBillingText.text = VersionSelect.Instance.GetLocalizedString("NextBillingDate", "Home") + ":  " + GetComponent<MainController>().UserData.Subscription.NextBilling;
                        HV.CreditCountText.text = GetComponent<MainController>().UserData.OwnCredit.ToString() ?? "";
                        break;
                    }
                }
            }
            else {
                // Remove Subscription 
                GetComponent<MainController>().UserData.SetEndSubscription();

                //show simple page
                HV.SubscribedBlock.gameObject.SetActive(false);
            }
        }
        yield return new WaitForSeconds(10);
        HV.RefreshSubBtn.interactable = true;
    }

    //Get All Active Sub Type List
    public IEnumerator GetSubscriptionList(string plan = "PelbeRo-Simple-Mode") {
        string tag = "Simple";

        if (plan != "PelbeRo-Simple-Mode") {
            tag = "Advanced";
        }

        string urllink = "?item_id[is]=" + plan;
        urllink = AppConfig.ChargeBeeRoot + "/api/v2/item_prices" + urllink;

        UnityWebRequest subwww = UnityWebRequest.Get(new Uri(urllink));
        // Same bracket escaping as in `CheckSubscriptionChange`, needed for the `item_id[is]`
        // filter.
        subwww.url = subwww.url.Replace("[", "%5b").Replace("]", "%5d");
        // Web Request Header 
        subwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);

        yield return subwww.SendWebRequest();

        if (subwww.result == UnityWebRequest.Result.Success) {
            JSONArray subresult = (JSONArray)((JSONObject)JSON.Parse(subwww.downloadHandler.text))["list"];
            if (subresult.Count > 0) {
                foreach (KeyValuePair<string, JSONNode> pitem in subresult) {
                    JSONObject i = (JSONObject)pitem.Value;

                    JSONObject item_price = (JSONObject)(i["item_price"]);
                    string tpr = item_price["period_unit"];

                    HV.SelectSubPage.transform.Find(tpr);

                    float tprice = (float)item_price["price"];
                    // Prices arrive in the smallest currency unit and are divided by 100. 4990
                    // shows as "$49.9" and 5000 as "$50", since "0.##" drops trailing zeros.
                    float prtcontrol = tprice / 100;
                    string item_price_id = (string)item_price["id"];

                    // Only day, week, month and year are handled; any other period unit is not
                    // shown.
                    if (tpr == "day") {
                        HV.DailySub.transform.Find(tag + "/Price").GetComponent<TextMeshProUGUI>().text = "$" + prtcontrol.ToString("0.##");
                        HV.DailySub.transform.Find(tag + "/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
                            ClickSubscribeBtn(item_price_id);
                        });
                    }
                    if (tpr == "week") {
                        HV.WeeklySub.transform.Find(tag + "/Price").GetComponent<TextMeshProUGUI>().text = "$" + prtcontrol.ToString("0.##");
                        HV.WeeklySub.transform.Find(tag + "/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
                            ClickSubscribeBtn(item_price_id);
                        });
                    }
                    if (tpr == "month") {
                        HV.MonthlySub.transform.Find(tag + "/Price").GetComponent<TextMeshProUGUI>().text = "$" + prtcontrol.ToString("0.##");
                        HV.MonthlySub.transform.Find(tag + "/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
                            ClickSubscribeBtn(item_price_id);
                        });
                    }
                    if (tpr == "year") {
                        HV.YearlySub.transform.Find(tag + "/Price").GetComponent<TextMeshProUGUI>().text = "$" + prtcontrol.ToString("0.##");
                        HV.YearlySub.transform.Find(tag + "/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
                            ClickSubscribeBtn(item_price_id);
                        });
                    }
                }
            }
            else {
                Debug.LogError("No Subscription found");
            }
        }

        StartCoroutine(GetPlanEntitlements(plan, tag));
    }
    /// <summary>
    /// Opens a stored checkout for this price id while it is unexpired. An expired entry is removed
    /// first, and then, as when none exists, a new checkout is created through
    /// `CreateSubscription(string)`.
    /// </summary>
    public void ClickSubscribeBtn(string item_price_id) {
        var targetItem = ActiveCheckoutURL.Find(acu => { return acu.CheckoutId == item_price_id; });
        if (targetItem != null && !targetItem.IsExpires()) {
            Application.OpenURL(targetItem.CheckoutURL);
        }
        else {
            if (targetItem != null && targetItem.IsExpires()) {
                try {
                    ActiveCheckoutURL.Remove(targetItem);
                }
                catch (Exception e) {
                    Debug.LogError(e);
                }
            }

            StartCoroutine(CreateSubscription(item_price_id));
        }
    }

    /// <summary>
    /// Lists the plan's entitlements as rich text: a bold "What's included" heading with one
    /// `feature_name` per line. The same text goes into the `tag` column of all four period panels.
    /// A failed request leaves them unchanged.
    /// </summary>
    public IEnumerator GetPlanEntitlements(string plan = "PelbeRo-Simple-Mode", string tag = "Simple") {
        UnityWebRequest subwww = UnityWebRequest.Get(AppConfig.ChargeBeeRoot + "/api/v2/items/" + plan + "/item_entitlements");
        // Web Request Header 
        subwww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);

        yield return subwww.SendWebRequest();

        if (subwww.result == UnityWebRequest.Result.Success) {
            JSONArray subresult = (JSONArray)((JSONObject)JSON.Parse(subwww.downloadHandler.text))["list"];
            string subrtntext = "<b>What's included</b>";
            foreach (KeyValuePair<string, JSONNode> aitemprice in subresult) {
                JSONObject item_entitlement = (JSONObject)((JSONObject)aitemprice.Value)["item_entitlement"];
                string StringWithIsPercentage = item_entitlement["feature_name"];

                subrtntext += "\n" + StringWithIsPercentage;
            }
            HV.DailySub.transform.Find(tag + "/Included").GetComponent<TextMeshProUGUI>().text = subrtntext;
            HV.WeeklySub.transform.Find(tag + "/Included").GetComponent<TextMeshProUGUI>().text = subrtntext;
            HV.MonthlySub.transform.Find(tag + "/Included").GetComponent<TextMeshProUGUI>().text = subrtntext;
            HV.YearlySub.transform.Find(tag + "/Included").GetComponent<TextMeshProUGUI>().text = subrtntext;
        }
    }
    #endregion
}
