/*
 * Drives the project page: it fills portrait and landscape scroll lists with cards for the user's
 * saved designs, fetched from the ListDesign endpoint, and wires each card's buttons to open or
 * delete that design. Every refresh goes through ListProjects, which stops any listing coroutine
 * still running and then starts either the Office listing or the standard one, as VersionSelect
 * decides. Most open buttons store the project in MainController.SelectedDesignProject, then
 * LoadProjectJSON fetches its saved JSON onto that same object before a callback hands off to
 * HomeController. A portrait and a landscape copy of each card are built together, so both
 * orientations show the same list.
 */
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Relies on sibling MainController and HomeController components on the same GameObject, reached
/// through GetComponent, for login state, the token, the saved project list and starting a design.
/// </summary>
public class ProjectController : Controller
{
    /// <summary>
    /// Cast of the base view, set in Start; every other method reads it, so they assume Start has
    /// already run.
    /// </summary>
    ProjectView pv;
    /// <summary>
    /// Handle of the listing coroutine started last, kept so a new refresh can stop it before
    /// clearing and refilling the lists.
    /// </summary>
    Coroutine listRoutine;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        pv = (ProjectView)MyView;

        // Attaches click listeners to cards already under the portrait list's content. The button
        // path depends on the card type, which is matched by a substring of the object's name.
        Transform projcontent = pv.ProjectList.Find("Viewport/Content");

        foreach (Transform trans in projcontent)
        {
            if (trans.name.Contains("ProjectProcessingBroad"))
            {
                trans.Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.AddListener(() =>
                {
                });
            }
            else if (trans.name.Contains("ProjectBroad"))
            {
                trans.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                });
            }
        }

        // Same wiring for the cards already under the landscape list.
        Transform projcontent_land = pv.ProjectList_land.Find("Viewport/Content");
        foreach (Transform trans in projcontent_land)
        {
            if (trans.name.Contains("ProjectProcessingBroad"))
            {
                trans.Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.AddListener(() =>
                {
                });
            }
            else if (trans.name.Contains("ProjectBroad"))
            {
                trans.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                });
            }
        }

        //version select

        //Room version UI
        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
        {
            // The Office edition hides the report, new-project and menu buttons in both
            // orientations, leaving only the project list.
            pv.ReportBtn.gameObject.SetActive(false);
            pv.ReportBtn_land.gameObject.SetActive(false);
            pv.NewProjectBtn.gameObject.SetActive(false);
            pv.NewProjectBtn2.gameObject.SetActive(false);
            pv.NewProjectBtn_land.gameObject.SetActive(false);
            pv.NewProjectBtn2_land.gameObject.SetActive(false);
            pv.NewProjectBtn3.gameObject.SetActive(false);
            pv.HamburgerBtn.gameObject.SetActive(false);
            pv.HamburgerBtn_land.gameObject.SetActive(false);
        }

        ListProjects();
    }

    public void NewProject()
    {
        GetComponent<MainController>().GoHomePage();
    }

    public void SwitchList(string type)
    {
        // Only "edit" and "report" are handled; any other value leaves the tabs as they are.
        // Portrait and landscape widgets are switched together so both pages show the same tab.
        switch (type)
        {
            case "edit":
                pv.EditBtn.transform.Find("highlight").gameObject.SetActive(true);
                pv.ReportBtn.transform.Find("highlight").gameObject.SetActive(false);
                pv.ProjectList.gameObject.SetActive(true);
                pv.ReportList.gameObject.SetActive(false);

                pv.EditBtn_land.transform.Find("highlight").gameObject.SetActive(true);
                pv.ReportBtn_land.transform.Find("highlight").gameObject.SetActive(false);
                pv.ProjectList_land.gameObject.SetActive(true);
                pv.ReportList_land.gameObject.SetActive(false);
                break;

            case "report":
                pv.EditBtn.transform.Find("highlight").gameObject.SetActive(false);
                pv.ReportBtn.transform.Find("highlight").gameObject.SetActive(true);
                pv.ProjectList.gameObject.SetActive(false);
                pv.ReportList.gameObject.SetActive(true);

                pv.EditBtn_land.transform.Find("highlight").gameObject.SetActive(false);
                pv.ReportBtn_land.transform.Find("highlight").gameObject.SetActive(true);
                pv.ProjectList_land.gameObject.SetActive(false);
                pv.ReportList_land.gameObject.SetActive(true);
                break;
        }
    }

    public void Logout()
    {
        // Resets the in-memory login flag and user data, clears the stored login, then goes to the
        // login page. With IsLogined false, any later listing clears the cards and stops before
        // sending a request.
        GetComponent<MainController>().IsLogined = false;
        GetComponent<MainController>().UserData = new UserData();
        AppConfig.CleanLoginData();
        GetComponent<MainController>().GoLoginPage();
    }

    public override void OnActive()
    {
        // Activating the page closes the settings panel, which also triggers a fresh listing.
        TriggerSettingPanel(false);
    }

    public void TriggerSettingPanel(bool state)
    {
        // The lists are refreshed on every open or close of the panel, not only on close.
        pv.SettingPanel.gameObject.SetActive(state);

        //update table
        ListProjects();
    }

    /// <summary>Lists the projects of the edition (the office list in the Office edition), stopping a listing that still runs.</summary>
    void ListProjects()
    {
        // Stopping the previous routine means only the latest call clears and refills the lists;
        // otherwise two routines could each add a full set of cards.
        if (listRoutine != null)
        {
            StopCoroutine(listRoutine);
        }
        if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
        {
            listRoutine = StartCoroutine(ListOfficeProject());
        }
        else
        {
            listRoutine = StartCoroutine(ListProject());
        }
    }

    /// <summary>
    /// Standard listing: clears all four lists, fetches the user's designs, then builds a portrait
    /// and a landscape card for each one. Finished projects go into the report lists and unfinished
    /// ones into the project lists.
    /// </summary>
    IEnumerator ListProject()
    {
        //clear list first
        foreach (Transform trans in pv.ProjectList.Find("Viewport/Content"))
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // the transform does not skip any.
            Destroy(trans.gameObject);
        }
        foreach (Transform trans in pv.ProjectList_land.Find("Viewport/Content"))
        {
            Destroy(trans.gameObject);
        }
        foreach (Transform trans in pv.ReportList.Find("Viewport/Content"))
        {
            Destroy(trans.gameObject);
        }
        foreach (Transform trans in pv.ReportList_land.Find("Viewport/Content"))
        {
            Destroy(trans.gameObject);
        }

        // When not logged in, the lists stay empty and no request is sent.
        if (!GetComponent<MainController>().IsLogined)
        {
            yield break;
        }

        // The shared project list is emptied before the request, so on a network or HTTP error it
        // stays empty and the loop below builds no cards.
        GetComponent<MainController>().GetSavedDesignProject().Clear();

        var req = AppConfig.CalnotiaAPIRoot + "/Actions/ListDesign";
        UnityWebRequest www = UnityWebRequest.Get(req);
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().UserData.Token);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            // Expects a body whose "data" field is an array of project objects; each one becomes a
            // DesignProject added to MainController's list.
            JSONObject json = (JSONObject)JSON.Parse(www.downloadHandler.text);
            JSONArray values = json["data"].AsArray;

            foreach (var el in values)
            {
                var val = (JSONObject)el.Value;
                var proj = new DesignProject(val);

                Debug.LogError(val);
                GetComponent<MainController>().GetSavedDesignProject().Add(proj);
            }
        }



        //struct resule
        foreach (DesignProject project in GetComponent<MainController>().GetSavedDesignProject())
        {
            GameObject Prefab;
            Transform Parent;
            Transform Parent_land;
            if (project.Finished)
            {
                Prefab = Resources.Load<GameObject>("Prefabs/Pages/ProjectBroad_prefab");
                Parent = pv.ReportList.Find("Viewport/Content");
                Parent_land = pv.ReportList_land.Find("Viewport/Content");
            }
            else
            {
                Prefab = Resources.Load<GameObject>("Prefabs/Pages/ProjectProcessingBroad_prefab");
                Parent = pv.ProjectList.Find("Viewport/Content");
                Parent_land = pv.ProjectList_land.Find("Viewport/Content");
            }
            GameObject projectbroad = Instantiate(Prefab, Parent);
            GameObject projectbroad_land = Instantiate(Prefab, Parent_land);
            // The landscape copy is shown at half size.
            projectbroad_land.transform.localScale = Vector3.one / 2;
            projectbroad.transform.Find("Broad/ProjectName").GetComponent<Text>().text = project.ProjectName;
            projectbroad.transform.Find("Broad/ProjectAddress").GetComponent<Text>().text = project.FlatAddress;
            // Each new card moves to the top, so within a list the cards appear in reverse of the
            // server order: projects A, B, C read C, B, A.
            projectbroad.transform.SetSiblingIndex(0);
            projectbroad_land.transform.Find("Broad/ProjectName").GetComponent<Text>().text = project.ProjectName;
            projectbroad_land.transform.Find("Broad/ProjectAddress").GetComponent<Text>().text = project.FlatAddress;
            projectbroad_land.transform.SetSiblingIndex(0);

            if (project.Finished)
            {
                // Finished cards open through OpenBtn. The project is selected first because
                // LoadProjectJSON reads the SaveId from SelectedDesignProject. The flat is looked
                // up by DesignSceneId only once the JSON has arrived.
                projectbroad.transform.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    GetComponent<MainController>().SelectedDesignProject = project;
                    Action cb = null;
                    cb = () =>
                    {
                        GetComponent<HomeController>().SelectedFlatData = GetComponent<MainController>().GetFlatsData().Find((x) => { return x.FileID == project.DesignSceneId; });
                        GetComponent<HomeController>().StartDesign(project, true);
                    };
                    StartCoroutine(LoadProjectJSON(cb));
                });
                projectbroad_land.transform.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    GetComponent<MainController>().SelectedDesignProject = project;
                    Action cb = null;
                    cb = () =>
                    {
                        GetComponent<HomeController>().SelectedFlatData = GetComponent<MainController>().GetFlatsData().Find((x) => { return x.FileID == project.DesignSceneId; });
                        GetComponent<HomeController>().StartDesign(project, true);
                    };
                    StartCoroutine(LoadProjectJSON(cb));
                });
                //delete projectbroad
                projectbroad.transform.Find("Function/DeleteBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // On finished cards the delete button sits under Function. Both copies are
                    // removed together once the server confirms.
                    StartCoroutine(DeleteProject(project.SaveId, projectbroad, projectbroad_land));
                });
                projectbroad_land.transform.Find("Function/DeleteBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    StartCoroutine(DeleteProject(project.SaveId, projectbroad, projectbroad_land));
                });

            }
            else
            {
                //open project
                projectbroad.transform.Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.AddListener(() =>
                {
                    //get design flat
                    var flat = GetComponent<MainController>().GetFlatsData().Find((x) => { return x.FileID == project.DesignSceneId; });
                    // Unfinished cards open from the ViewProcess button. Here the flat is chosen
                    // before the JSON request rather than inside the callback.
                    GetComponent<HomeController>().SelectedFlatData = flat;
                    GetComponent<MainController>().SelectedDesignProject = project;
                    Action cb = null;
                    cb = () =>
                    {
                        GetComponent<HomeController>().StartDesign(project, true);
                    };
                    StartCoroutine(LoadProjectJSON(cb));
                });
                projectbroad_land.transform.Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.AddListener(() =>
                {
                    //get design flat
                    var flat = GetComponent<MainController>().GetFlatsData().Find((x) => { return x.FileID == project.DesignSceneId; });
                    Debug.LogError(project.DesignSceneId);
                    GetComponent<HomeController>().SelectedFlatData = flat;
                    GetComponent<MainController>().SelectedDesignProject = project;
                    Action cb = null;
                    cb = () =>
                    {
                        GetComponent<HomeController>().StartDesign(project, true);
                    };
                    StartCoroutine(LoadProjectJSON(cb));
                });

                //delete projectbroad
                projectbroad.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // On unfinished cards the delete button sits at the card root.
                    StartCoroutine(DeleteProject(project.SaveId, projectbroad, projectbroad_land));
                });
                projectbroad_land.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() =>
                {
                    StartCoroutine(DeleteProject(project.SaveId, projectbroad_land, projectbroad));
                });

                //Room version UI
                if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
                {
                    // In the Office edition, unfinished cards cannot be deleted from the list.
                    projectbroad.transform.Find("Delete").gameObject.SetActive(false);
                    projectbroad_land.transform.Find("Delete").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Fetches the saved design of MainController.SelectedDesignProject by its SaveId, so callers
    /// must set that project first. The callback runs only on success; on an error the error is
    /// logged and the callback is skipped.
    /// </summary>
    public IEnumerator LoadProjectJSON(Action callback)
    {
        string projid = GetComponent<MainController>().SelectedDesignProject.SaveId;
        var req = AppConfig.CalnotiaAPIRoot + "/Actions/GetDesign/" + projid;
        UnityWebRequest www = UnityWebRequest.Get(req);
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().UserData.Token);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            JSONObject json = (JSONObject)JSON.Parse(www.downloadHandler.text);
            // saveJson holds the design as a JSON string with escaped quotes. Turning each
            // backslash-quote into a plain quote lets it be parsed again into an object.
            JSONObject data = (JSONObject)JSON.Parse(json["data"]["saveJson"].Value.Replace("\\\"", "\""));

            // The parsed design is stored on the selected project before the callback runs, so the
            // callback can read SavedDesignJSON.
            GetComponent<MainController>().SelectedDesignProject.SavedDesignJSON = data;
            callback();
        }
    }

    /// <summary>
    /// Deletes the design on the server, then destroys both card objects passed in. On failure the
    /// cards stay, so the list still shows the project.
    /// </summary>
    IEnumerator DeleteProject(string projectid, GameObject projectbroad, GameObject projectbroad2)
    {
        var req = AppConfig.CalnotiaAPIRoot + "/Actions/RemoveDesign/" + projectid;
        UnityWebRequest www = UnityWebRequest.Delete(req);
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().UserData.Token);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            Destroy(projectbroad);
            Destroy(projectbroad2);
        }
    }

    #region For Office
    /// <summary>
    /// Office listing: every project gets the same office prefab in the portrait project list. The
    /// landscape list hides its usual content and fills a separate OfficeContent container instead.
    /// The report lists are not touched.
    /// </summary>
    IEnumerator ListOfficeProject()
    {
        //clear list first
        foreach (Transform trans in pv.ProjectList.Find("Viewport/Content"))
        {
            Destroy(trans.gameObject);
        }
        foreach (Transform trans in pv.ProjectList_land.Find("Viewport/Content"))
        {
            Destroy(trans.gameObject);
        }

        if (!GetComponent<MainController>().IsLogined)
        {
            yield break;
        }

        GetComponent<MainController>().GetSavedDesignProject().Clear();

        var req = AppConfig.CalnotiaAPIRoot + "/Actions/ListDesign";
        UnityWebRequest www = UnityWebRequest.Get(req);
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().UserData.Token);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            JSONObject json = (JSONObject)JSON.Parse(www.downloadHandler.text);
            JSONArray values = json["data"].AsArray;

            foreach (var el in values)
            {
                var val = (JSONObject)el.Value;
                var proj = new DesignProject(val);

                GetComponent<MainController>().GetSavedDesignProject().Add(proj);
            }
        }

        //struct resule
        foreach (DesignProject project in GetComponent<MainController>().GetSavedDesignProject())
        {
            GameObject Prefab = Resources.Load<GameObject>("Prefabs/Pages/OfficeProjectBroad_prefab");
            Transform Parent = pv.ProjectList.Find("Viewport/Content");

            pv.ProjectList_land.Find("Viewport/Content").gameObject.SetActive(false);
            Transform Parent_land = pv.ProjectList_land.Find("Viewport/OfficeContent");
            // The scroll rect is pointed at OfficeContent so that dragging scrolls the office
            // cards rather than the hidden container.
            Parent_land.GetComponentInParent<ScrollRect>().content = Parent_land.GetComponent<RectTransform>();
            Parent_land.gameObject.SetActive(true);

            GameObject projectbroad = Instantiate(Prefab, Parent);
            GameObject projectbroad_land = Instantiate(Prefab, Parent_land);

            projectbroad.transform.Find("Broad/ProjectName").GetComponent<Text>().text = project.ProjectName;
            projectbroad.transform.Find("Broad/ProjectAddress").GetComponent<Text>().text = project.FlatAddress;
            // The card's object name carries the SaveId; the landscape open button reads it back
            // to choose the scene to load.
            projectbroad.name = project.SaveId;

            projectbroad_land.transform.Find("Broad/ProjectName").GetComponent<Text>().text = project.ProjectName;
            projectbroad_land.transform.Find("Broad/ProjectAddress").GetComponent<Text>().text = project.FlatAddress;
            projectbroad_land.name = project.SaveId;

            //open project
            projectbroad.transform.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                GetComponent<MainController>().SelectedDesignProject = project;
                Action cb = null;
                cb = () =>
                {

                };
                // The callback is empty, so the portrait button only stores the fetched design on
                // the selected project.
                StartCoroutine(LoadProjectJSON(cb));
            });

            projectbroad_land.transform.Find("Broad/OpenBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Landscape office cards skip the JSON request and ask VersionSelect to load the
                // saved scene, using the SaveId held in the card's name.
                VersionSelect.Instance.LoadSavedScene(projectbroad_land.name);
            });

            //Room version UI
            projectbroad.transform.Find("Function/DeleteBtn").gameObject.SetActive(false);
            // Office cards have no delete button in either orientation.
            projectbroad_land.transform.Find("Function/DeleteBtn").gameObject.SetActive(false);
        }

        // Reorders the landscape office cards by their name text: pass i moves the card titled
        // "Room i+1" to index i. With three projects, "Room 1", "Room 2" and "Room 3" end at
        // indices 0, 1 and 2. Cards with other titles, or with numbers above the project count,
        // are not moved.
        int projectCnt = GetComponent<MainController>().GetSavedDesignProject().Count;
        for (int i = 0; i < projectCnt; i++)
        {
            foreach (Transform trans in pv.ProjectList_land.Find("Viewport/OfficeContent"))
            {
                // Only the first card with a matching title is moved in each pass.
                if (trans.Find("Broad/ProjectName").GetComponent<Text>().text == ("Room " + (i + 1)))
                {
                    trans.SetSiblingIndex(i);
                    break;
                }
            }
        }
    }
    #endregion
}
