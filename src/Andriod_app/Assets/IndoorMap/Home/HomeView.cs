/*
 * Wires the home screen's two parallel UI trees, one under "Portrait" and one under "Landscape",
 * to a HomeController. Start first locates pages, buttons, dropdowns and texts by fixed hierarchy
 * paths. It then creates the controller and attaches click and value-change listeners that forward
 * user actions to it. The area and region dropdowns of the two orientations copy each other's
 * selected index, and the landscape area toggles set both at once. UpdateLang fills landscape
 * labels from a table of strings indexed by row and language column. PackageContent is a small
 * JSON-serializable record of id, label, address and image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;

/// <summary>
/// Most public fields below are reassigned in Start by path lookup, so Inspector values for them
/// are replaced at startup. If a child is renamed or moved, Find returns null and the next Find or
/// GetComponent call on it throws.
/// </summary>
public class HomeView : View
{
    // Common btn
    public Transform SelectPage;
    public Transform LoginMeg, LogoutMeg;

    /// <summary>
    /// Each portrait select-page button forwards one call to the controller; the landscape set
    /// below mirrors them.
    /// </summary>
    public Button BackBtn, LibBtn, DrawFPBtn, LoginBtn, LogoutBtn, ARBtn, RoomPlanBtn;

    // search page
    public Transform SearchDBPage;
    public Button SearchDB_BackBtn;
    public Button SearchBtn, FilterOpenBtn, FilterCloseBtn;
    public InputField SearchByNameInputField;
    public Dropdown PositionDropdown, AreaDropdown, RegionDropdown;
    public Transform NoResultPanel, HaveResultBG, BuildingList;

    // Result page
    public Transform SearchResultPage;
    public Text SearchBuildingName, SearchBuildingAddress;
    public Button SearchResult_FilterOpenBtn, SearchResult_FilterCloseBtn, SearchResult_BackBtn;
    public Button ResultSearchBtn, NextStep;
    public InputField SearchResultInputField;
    public Dropdown PhaseDropdown, TowerDropdown;
    public Transform FlatList, HintPanel;
    public Transform BlockPanel, FlatBlockPanel;

    // landscape

    // Common btn
    public Transform SelectPage_land, LoginMeg_land, Useremail_land;
    /// <summary>
    /// Shown when the landscape library button starts a search and hidden again by the header Home
    /// button.
    /// </summary>
    public Transform StepBar_land;

    public Button BackBtn_land, LibBtn_land, DrawFPBtn_land, LoginBtn_land, LogoutBtn_land, ARBtn_land, RoomPlanBtn_land;

    // search page
    public Transform SearchDBPage_land;
    public Button SearchDB_BackBtn_land;
    public Button SearchBtn_land, FilterOpenBtn_land, FilterCloseBtn_land, DrawFloorplanBtn_land;
    public InputField SearchByNameInputField_land;
    public Dropdown PositionDropdown_land, AreaDropdown_land, RegionDropdown_land;
    /// <summary>
    /// AreaRegionFilter_land is a popup of toggles that drives the same area selection as the
    /// dropdowns. The order of the toggles under AreaSelectList must match the dropdown option
    /// order.
    /// </summary>
    public Transform AreaRegionFilter_land, AreaSelectList, RegionSelectList;
    public Button AreaFilterButton_land;
    public Transform NoResultPanel_land, HaveResultBG_land, BuildingList_land, SavedBuildingList_land, DeleteSavePanel_land;

    // Result page
    public Transform SearchResultPage_land;
    public Text SearchBuildingName_land, SearchBuildingAddress_land;
    public Button SearchResult_FilterOpenBtn_land, SearchResult_FilterCloseBtn_land, SearchResult_BackBtn_land;
    public Button ResultSearchBtn_land, NextStep_land;
    public InputField SearchResultInputField_land;
    public Dropdown PhaseDropdown_land, TowerDropdown_land;
    public Transform FlatList_land, HintPanel_land, JumplineBlock_land;
    public Transform BlockPanel_land, FlatBlockPanel_land;

    // account
    public Button AreaDDOutsideCloseBtn, AccountBtn, RefreshSubBtn;
    /// <summary>
    /// Daily, Weekly, Monthly and Yearly are alternative plan lists under SubListContent; a tab
    /// toggle in SubFeqSelect picks which one is visible.
    /// </summary>
    public Transform AccountPage, SubscribedBlock, SelectSubPage, SubDetailPage, SubListPage, SubListContent, DailySub, WeeklySub, MonthlySub, YearlySub;
    public TextMeshProUGUI UserNameTxt, UserEmailTxt, SubNameText, SubPriceText, SubStartText, SubNextBillingText, TrialCountText, CreditCountText;
    public ToggleGroup SubFeqSelect;
    public Button WeeklySubBtn, MonthlySubBtn, YearlySubBtn, ManageSubBtn;

    /// <summary>
    /// Order matters here: every lookup must finish before createController and the listeners that
    /// use the found objects, and UpdateLang runs last so the labels it writes already exist.
    /// </summary>
    void Start()
    {
        // portriat
        // Common set
        Portrait = this.transform.Find("Portrait");
        Landscape = this.transform.Find("Landscape");

        SelectPage = Portrait.Find("SelectPage");
        LoginMeg = SelectPage.Find("LoginMeg");
        LogoutMeg = SelectPage.Find("LogoutMeg");

        LibBtn = SelectPage.Find("LibBtn").GetComponent<Button>();
        DrawFPBtn = SelectPage.Find("DrawFPBtn").GetComponent<Button>();
        LoginBtn = SelectPage.Find("LoginBtn").GetComponent<Button>();
        LogoutBtn = SelectPage.Find("LogoutBtn").GetComponent<Button>();
        ARBtn = SelectPage.Find("ARBtn").GetComponent<Button>();
        BackBtn = SelectPage.Find("BackBtn").GetComponent<Button>();
        RoomPlanBtn = SelectPage.Find("RoomPlanBtn").GetComponent<Button>();

        // Search page
        SearchDBPage = Portrait.Find("SearchDBPage");
        SearchDB_BackBtn = SearchDBPage.Find("BackBtn").GetComponent<Button>();
        SearchByNameInputField = SearchDBPage.Find("SearchByNameIF").GetComponent<InputField>();
        // In portrait the search button is a sibling of the input field, found through its parent;
        // in landscape (below) it is a child of the field itself.
        SearchBtn = SearchByNameInputField.transform.parent.Find("SearchBtn").GetComponent<Button>();
        FilterOpenBtn = SearchDBPage.transform.Find("FilterBtn_open").GetComponent<Button>();
        FilterCloseBtn = SearchDBPage.transform.Find("FilterBtn_close").GetComponent<Button>();

        PositionDropdown = SearchDBPage.Find("PositionDD").GetComponent<Dropdown>();
        // The area and region dropdowns sit inside the scrolling layout container in portrait, but
        // directly under "AreaDD" in landscape.
        AreaDropdown = SearchDBPage.Find("LayoutContainer/Viewport/Content/AreaDD/AreaDD").GetComponent<Dropdown>();
        RegionDropdown = SearchDBPage.Find("LayoutContainer/Viewport/Content/AreaDD/RegionDD").GetComponent<Dropdown>();
        NoResultPanel = SearchDBPage.Find("LayoutContainer/Viewport/Content/NoResultBG");
        HaveResultBG = SearchDBPage.Find("LayoutContainer/Viewport/Content/HaveResultBG");
        BuildingList = SearchDBPage.Find("LayoutContainer/Viewport/Content/BuildingList/Viewport/Content");
        HintPanel = SearchDBPage.Find("HintPanel");

        // Result page
        SearchResultPage = Portrait.Find("SearchResultPage");
        SearchBuildingName = SearchResultPage.Find("BuildingName").GetComponent<Text>();
        SearchBuildingAddress = SearchResultPage.Find("Address").GetComponent<Text>();
        SearchResult_BackBtn = SearchResultPage.Find("BackBtn").GetComponent<Button>();
        ResultSearchBtn = SearchResultPage.Find("SearchBtn").GetComponent<Button>();
        NextStep = SearchResultPage.Find("NextStepBtn").GetComponent<Button>();
        SearchResultInputField = SearchResultPage.Find("SearchByNameIF").GetComponent<InputField>();
        PhaseDropdown = SearchResultPage.Find("Filter/PhaseDD").GetComponent<Dropdown>();
        TowerDropdown = SearchResultPage.Find("Filter/TowerDD").GetComponent<Dropdown>();
        FlatList = SearchResultPage.Find("FlatBigList/Viewport/Content");

        // BuildingList is the scroll view's Content, so parent.parent is the scroll view object
        // that holds the portrait BlockPanel.
        BlockPanel = BuildingList.parent.parent.Find("BlockPanel");
        FlatBlockPanel = SearchResultPage.Find("BlockPanel");

        // landscape

        // Common set
        SelectPage_land = Landscape.Find("SelectPage");
        LoginMeg_land = SelectPage_land.Find("LoginMeg");
        Useremail_land = SelectPage_land.Find("Useremail");
        StepBar_land = Landscape.Find("StepBar");

        LibBtn_land = SelectPage_land.Find("BtnList/TL/LibBtn").GetComponent<Button>();
        DrawFPBtn_land = SelectPage_land.Find("BtnList/BR/DrawFPBtn").GetComponent<Button>();
        LoginBtn_land = SelectPage_land.Find("LoginBtn").GetComponent<Button>();
        LogoutBtn_land = SelectPage_land.Find("LogoutBtn").GetComponent<Button>();
        ARBtn_land = SelectPage_land.Find("BtnList/TR/ARBtn").GetComponent<Button>();
        BackBtn_land = SelectPage_land.Find("BackBtn").GetComponent<Button>();
        RoomPlanBtn_land = SelectPage_land.Find("BtnList/BL/RoomPlanBtn").GetComponent<Button>();

        // Search page
        SearchDBPage_land = Landscape.Find("SearchDBPage");
        SearchDB_BackBtn_land = SearchDBPage_land.Find("BackBtn").GetComponent<Button>();
        SearchByNameInputField_land = SearchDBPage_land.Find("SearchByNameIF").GetComponent<InputField>();
        SearchBtn_land = SearchByNameInputField_land.transform.Find("SearchBtn").GetComponent<Button>();
        FilterOpenBtn_land = SearchDBPage_land.transform.Find("FilterBtn_open").GetComponent<Button>();
        FilterCloseBtn_land = SearchDBPage_land.transform.Find("FilterBtn_close").GetComponent<Button>();
        DrawFloorplanBtn_land = SearchDBPage_land.transform.Find("DrawFloorplan").GetComponent<Button>();
        PositionDropdown_land = SearchDBPage_land.Find("PositionDD").GetComponent<Dropdown>();
        AreaFilterButton_land = SearchDBPage_land.Find("AreaDD/AreaFilter").GetComponent<Button>();
        AreaDDOutsideCloseBtn = SearchDBPage_land.Find("AreaDDOutsideCloseBtn").GetComponent<Button>();
        AreaDropdown_land = SearchDBPage_land.Find("AreaDD/AreaDD").GetComponent<Dropdown>();
        RegionDropdown_land = SearchDBPage_land.Find("AreaDD/RegionDD").GetComponent<Dropdown>();
        AreaRegionFilter_land = SearchDBPage_land.Find("AreaDD/AreaRegionFilter");
        AreaSelectList = AreaRegionFilter_land.Find("AreaDD");
        RegionSelectList = AreaRegionFilter_land.Find("RegionDD");
        DeleteSavePanel_land = SearchDBPage_land.Find("DeletePanel");

        NoResultPanel_land = SearchDBPage_land.Find("LayoutContainer/Viewport/Content/NoResultBG");
        HaveResultBG_land = SearchDBPage_land.Find("LayoutContainer/Viewport/Content/HaveResultBG");
        BuildingList_land = SearchDBPage_land.Find("LayoutContainer/Viewport/Content/BuildingList");
        SavedBuildingList_land = SearchDBPage_land.Find("LayoutContainer/Viewport/Content/SavedBuildingList");
        HintPanel_land = SearchDBPage_land.Find("HintPanel");

        // Result page
        SearchResultPage_land = Landscape.Find("SearchResultPage");
        SearchBuildingName_land = SearchResultPage_land.Find("BuildingName").GetComponent<Text>();
        SearchBuildingAddress_land = SearchResultPage_land.Find("Address").GetComponent<Text>();
        SearchResult_BackBtn_land = SearchResultPage_land.Find("BackBtn").GetComponent<Button>();
        ResultSearchBtn_land = SearchResultPage_land.Find("SearchBtn").GetComponent<Button>();
        NextStep_land = SearchResultPage_land.Find("NextStepBtn").GetComponent<Button>();
        SearchResultInputField_land = SearchResultPage_land.Find("SearchByNameIF").GetComponent<InputField>();
        PhaseDropdown_land = SearchResultPage_land.Find("Filter/PhaseDD").GetComponent<Dropdown>();
        TowerDropdown_land = SearchResultPage_land.Find("Filter/TowerDD").GetComponent<Dropdown>();
        FlatList_land = SearchResultPage_land.Find("FlatBigList/Viewport/Content");

        JumplineBlock_land = Landscape.Find("Jumplineblock");

        // The landscape BlockPanel hangs off the layout container rather than the building list,
        // unlike the portrait lookup.
        BlockPanel_land = SearchDBPage_land.Find("LayoutContainer/BlockPanel");
        FlatBlockPanel_land = SearchResultPage_land.Find("BlockPanel");

        //Account
        AccountBtn = SelectPage_land.Find("AccountBtn").GetComponent<Button>();
        AccountPage = Landscape.Find("AccountPage");
        SubscribedBlock = AccountPage.Find("Scroll View/Viewport/Content/Subscribed");
        UserNameTxt = AccountPage.Find("Scroll View/Viewport/Content/User/Block/UserName").GetComponent<TextMeshProUGUI>();
        UserEmailTxt = AccountPage.Find("Scroll View/Viewport/Content/User/Block/UserEmail").GetComponent<TextMeshProUGUI>();
        SubNameText = SubscribedBlock.Find("Block/Block/SubscriptionName").GetComponent<TextMeshProUGUI>();
        SubStartText = SubscribedBlock.Find("Block/Block/StartDate").GetComponent<TextMeshProUGUI>();
        SubNextBillingText = SubscribedBlock.Find("Block/NextBillingDate").GetComponent<TextMeshProUGUI>();
        SubPriceText = SubscribedBlock.Find("Block/Price").GetComponent<TextMeshProUGUI>();
        TrialCountText = SubscribedBlock.Find("Block/TrialCount").GetComponent<TextMeshProUGUI>();
        CreditCountText = SubscribedBlock.Find("Block/CreditCount").GetComponent<TextMeshProUGUI>();
        SelectSubPage = AccountPage.Find("SelectSubscription");
        SubDetailPage = AccountPage.Find("Scroll View");
        RefreshSubBtn = AccountPage.Find("Refresh").GetComponent<Button>();
        WeeklySubBtn = SelectSubPage.Find("week/SubscribeBtn").GetComponent<Button>();
        MonthlySubBtn = SelectSubPage.Find("month/SubscribeBtn").GetComponent<Button>();
        YearlySubBtn = SelectSubPage.Find("year/SubscribeBtn").GetComponent<Button>();
        ManageSubBtn = SubscribedBlock.Find("Block/Block/Change").GetComponent<Button>();

        SubListPage = AccountPage.Find("SubscriptionList");
        SubListContent = SubListPage.Find("Viewport/Content");
        SubFeqSelect = SubListContent.Find("Feq").GetComponent<ToggleGroup>();
        DailySub = SubListContent.Find("Daily");
        WeeklySub = SubListContent.Find("Weekly");
        MonthlySub = SubListContent.Find("Monthly");
        YearlySub = SubListContent.Find("Yearly");

        // The Daily list is switched on at startup; the other lists keep their scene state until a
        // tab toggle turns one on.
        DailySub.gameObject.SetActive(true);


        // The cast below assumes the controller created for "Home" is a HomeController; any other
        // type throws InvalidCastException. hc is captured by every listener that follows.
        createController("Home");
        HomeController hc = (HomeController)_myController;
        
        LibBtn.onClick.AddListener(() =>
        {
            // The coroutine runs on this view, so it stops if the view's GameObject is deactivated
            // or destroyed. The subscription coroutines below run on the controller instead.
            StartCoroutine(hc.OnSearchFromDB());
        });
        DrawFPBtn.onClick.AddListener(() =>
        {
            hc.ToFloorplaner();
        });
        ARBtn.onClick.AddListener(() =>
        {
            hc.ARScene();
        });
        LoginBtn.onClick.AddListener(() =>
        {
            hc.ToLogin();
        });
        LogoutBtn.onClick.AddListener(() =>
        {
            hc.Tologout();
        });
        BackBtn.onClick.AddListener(() =>
        {
            hc.Back();
        });
        // room plan
        RoomPlanBtn.onClick.AddListener(() =>
        {
            // Hands a custom-scheme URL to the operating system to open another app; nothing here
            // checks whether anything handled it.
            Application.OpenURL("homeyplan://");
        });

        // Search Page
        FilterOpenBtn.onClick.AddListener(() =>
        {
            hc.SetAreaDropDown(true);
        });
        FilterCloseBtn.onClick.AddListener(() =>
        {
            hc.SetAreaDropDown(false);
        });
        SearchDB_BackBtn.onClick.AddListener(() =>
        {
            hc.BackToHome();
        });

        SearchBtn.onClick.AddListener(() =>
        {
            hc.SearchByName(SearchByNameInputField.text);
        });

        PositionDropdown.onValueChanged.AddListener((int a) =>
        {
            
        });
        // The inequality check stops the two dropdowns from echoing forever. Example: portrait
        // goes 0→2, land is still 0, so land is set to 2 and its listener fires; there both read
        // 2, so it does nothing. Control returns here and UpdateAreaDD is called once with option
        // 2's text.
        AreaDropdown.onValueChanged.AddListener((int a) =>
        {
            if (AreaDropdown.value != AreaDropdown_land.value) {
                AreaDropdown_land.value = AreaDropdown.value;
                hc.UpdateAreaDD(AreaDropdown.options[AreaDropdown.value].text);
            }
        });
        // Same mirroring guard as the area dropdown. A region change re-runs ShowResult with the
        // current portrait search text, so the name filter and the region filter apply together.
        RegionDropdown.onValueChanged.AddListener((int a) =>
        {
            if (RegionDropdown.value != RegionDropdown_land.value) {
                RegionDropdown_land.value = RegionDropdown.value;
                hc.ShowResult(SearchByNameInputField.text);
            }
        });

        //Result Page
        SearchResult_BackBtn.onClick.AddListener(() =>
        {
            hc.BackToSearchDB();
        });
        NextStep.onClick.AddListener(() =>
        {
            // The controller's ViewTemplate flag chooses between the template flow and the design
            // flow; the landscape NextStep button repeats this choice.
            if (hc.ViewTemplate)
            {
                hc.StartTemplate();
            }
            else
            {
                hc.StartDesign();
            }
        });

        SearchResultInputField = SearchResultPage.Find("SearchByNameIF").GetComponent<InputField>();
        // onValueChanged fires on every text change, so the hint and the result list refresh per
        // keystroke, and also when the text is set from code.
        SearchByNameInputField.onValueChanged.AddListener((string a) =>
        {
            hc.ShowNameHint(SearchByNameInputField.text);
            hc.ShowResult(SearchByNameInputField.text);
        });

        FlatList = SearchResultPage.Find("FlatBigList/Viewport/Content");

        //Landscape
        Landscape.Find("Header/Home").GetComponent<Button>().onClick.AddListener(() => {
            AccountPage.gameObject.SetActive(false);
            hc.BackToHome();
            StepBar_land.gameObject.SetActive(false);
        });

        // Search Page
        LibBtn_land.onClick.AddListener(() =>
        {
            StartCoroutine(hc.OnSearchFromDB());
            // Only the landscape library path shows the step bar; the portrait LibBtn starts the
            // same search without it.
            StepBar_land.gameObject.SetActive(true);
        });
        DrawFPBtn_land.onClick.AddListener(() =>
        {
            hc.ToFloorplaner();
        });
        ARBtn_land.onClick.AddListener(() =>
        {
            hc.ARScene();
        });
        LoginBtn_land.onClick.AddListener(() =>
        {
            hc.ToLogin();
        });
        LogoutBtn_land.onClick.AddListener(() =>
        {
            hc.Tologout();
        });
        BackBtn_land.onClick.AddListener(() =>
        {
            hc.Back();
        });
        // room plan
        RoomPlanBtn_land.onClick.AddListener(() =>
        {
            Application.OpenURL("homeyplan://");
        });

        // Search Page
        FilterOpenBtn_land.onClick.AddListener(() =>
        {
            hc.SetAreaDropDown(true);
        });
        FilterCloseBtn_land.onClick.AddListener(() =>
        {
            hc.SetAreaDropDown(false);
        });
        DrawFloorplanBtn_land.onClick.AddListener(() =>
        {
            // Drawing a floor plan from the search page runs as a coroutine on this view, unlike
            // DrawFPBtn_land, which calls ToFloorplaner directly.
            StartCoroutine(hc.ToDrawFloorplan());
        });
        SearchDB_BackBtn_land.onClick.AddListener(() =>
        {
            hc.BackToHome();
        });

        SearchBtn_land.onClick.AddListener(() =>
        {
            hc.SearchByName(SearchByNameInputField_land.text);
        });

        PositionDropdown_land.onValueChanged.AddListener((int a) =>
        {

        });
        // Landscape side of the area mirroring: it copies its index into the portrait dropdown,
        // whose listener then finds the values equal and returns, so UpdateAreaDD runs once per
        // change.
        AreaDropdown_land.onValueChanged.AddListener((int a) =>
        {
            if (AreaDropdown.value != AreaDropdown_land.value) {
                AreaDropdown.value = AreaDropdown_land.value;
                hc.UpdateAreaDD(AreaDropdown_land.options[AreaDropdown_land.value].text);
            }
        });
        RegionDropdown_land.onValueChanged.AddListener((int a) =>
        {
            if (RegionDropdown.value != RegionDropdown_land.value) {
                RegionDropdown.value = RegionDropdown_land.value;
                hc.ShowResult(SearchByNameInputField_land.text);
            }
        });
        // The popup's visibility flips on each press, while the outside-close button is switched
        // on in either case.
        AreaFilterButton_land.onClick.AddListener(() => {
            AreaDDOutsideCloseBtn.gameObject.SetActive(true);
            AreaRegionFilter_land.gameObject.SetActive(!AreaRegionFilter_land.gameObject.activeSelf);
        });
        AreaDDOutsideCloseBtn.onClick.AddListener(() => {
            AreaRegionFilter_land.gameObject.SetActive(false);
            AreaDDOutsideCloseBtn.gameObject.SetActive(false);
        });
        // GetComponentsInChildren without includeInactive skips inactive objects. Only toggles
        // active at this point get listeners, and toggles added later are not wired.
        Toggle[] AreaToggles = AreaSelectList.GetComponentsInChildren<Toggle>();
        foreach (Toggle areatoggle in AreaToggles)
        {
            // The foreach variable is fresh per iteration, so each lambda acts on its own toggle.
            areatoggle.onValueChanged.AddListener((bool value) =>
            {
                // Toggles in a group also fire with false when they are switched off; only the
                // toggle being switched on acts.
                if (value)
                {
                    // Assignment runs right to left: the portrait dropdown is set first and its
                    // listener mirrors to landscape. The toggle's sibling index is used as the
                    // option index, so the third toggle (index 2) selects option 2.
                    AreaDropdown_land.value = AreaDropdown.value = areatoggle.transform.GetSiblingIndex();
                    hc.UpdateAreaDD(areatoggle.name);
                }
            });
        }

        //Result Page
        SearchResult_BackBtn_land.onClick.AddListener(() =>
        {
            hc.BackToSearchDB();
        });
        NextStep_land.onClick.AddListener(() =>
        {
            // Same template-or-design choice as the portrait NextStep button.
            if (hc.ViewTemplate)
            {
                hc.StartTemplate();
            }
            else
            {
                hc.StartDesign();
            }
        });

        SearchResultInputField_land = SearchResultPage_land.Find("SearchByNameIF").GetComponent<InputField>();
        // Landscape counterpart of the per-keystroke hint and result refresh, reading the
        // landscape field's text.
        SearchByNameInputField_land.onValueChanged.AddListener((string a) =>
        {
            hc.ShowNameHint(SearchByNameInputField_land.text);
            hc.ShowResult(SearchByNameInputField_land.text);
        });

        FlatList_land = SearchResultPage_land.Find("FlatBigList/Viewport/Content");

        SelectPage_land.Find("BtnList/AIBtn/Btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Reaches the AI panel through a static instance rather than through the controller.
            MainUIController.AIInstance.ActiveAIPanel();
        });

        // lang
        SelectPage_land.Find("Lang/LangBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The language button goes through the VersionSelect singleton; this view only reads
            // language data back from it in UpdateLang.
            VersionSelect.Instance.SetLang();
        });

        // Confirming hands deletion to the controller; this view does not hide the panel on OK.
        // Cancel (below) only hides it.
        DeleteSavePanel_land.Find("Panel/OK").GetComponent<Button>().onClick.AddListener(() => {
            hc.DeleteSavedFloorPlan();
        });
        DeleteSavePanel_land.Find("Panel/Cancel").GetComponent<Button>().onClick.AddListener(() => {
            DeleteSavePanel_land.gameObject.SetActive(false);
        });

        // The email button toggles the account page: it hides the page if shown, otherwise the
        // controller opens it.
        Useremail_land.GetComponent<Button>().onClick.AddListener(()=> {
            if(AccountPage.gameObject.activeSelf)
                AccountPage.gameObject.SetActive(false);
            else
                hc.ToAccountDetailPage();
        });

        //subscription
        RefreshSubBtn.onClick.AddListener(() => {
            // Started on the controller's own MonoBehaviour, so the coroutine's lifetime follows
            // the controller's GameObject rather than this view's.
            hc.StartCoroutine(hc.CheckSubscriptionChange());
        });

        WeeklySubBtn.onClick.AddListener(() =>
        {
            // The weekly, monthly and yearly buttons pass 1, 2 and 3 respectively to the same
            // coroutine.
            hc.StartCoroutine(hc.CreateSubscription(1));
        });

        MonthlySubBtn.onClick.AddListener(() =>
        {
            hc.StartCoroutine(hc.CreateSubscription(2));
        });

        YearlySubBtn.onClick.AddListener(() =>
        {
            hc.StartCoroutine(hc.CreateSubscription(3));
        });

        ManageSubBtn.onClick.AddListener(() =>
        {
            hc.StartCoroutine(hc.RquestManageSubscriptionPage());
        });

        // Each tab toggle's name must equal the name of a list under SubListContent (for example
        // "Weekly"). Otherwise Find returns null and the handler throws.
        Toggle[] SubTabs = SubFeqSelect.GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in SubTabs)
        {
            toggle.onValueChanged.AddListener((bool ison) =>
            {
                // Hides all four lists before showing the matching one, so exactly that list is
                // visible afterwards; switching off a tab does nothing.
                if (ison)
                {
                    DailySub.gameObject.SetActive(false);
                    WeeklySub.gameObject.SetActive(false);
                    MonthlySub.gameObject.SetActive(false);
                    YearlySub.gameObject.SetActive(false);
                    SubListContent.Find(toggle.name).gameObject.SetActive(true);
                }
            });
        }

        // The beta note stays up for ten seconds. Clicks while it is visible are ignored, so only
        // one closing coroutine is running at a time.
        SelectPage_land.Find("BtnList/TL/LibBtn/Beta").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!SelectPage_land.Find("BetaInfo").gameObject.activeSelf)
            {
                SelectPage_land.Find("BetaInfo").gameObject.SetActive(true);
                StartCoroutine(closeBetaInfo());
            }
        });
        // Each tier button passes a fixed plan identifier to the controller; the monthly and
        // yearly lists each wire four tiers.
        MonthlySub.transform.Find("Free/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Free-HKD-Monthly");
        });
        MonthlySub.transform.Find("Starter/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Simple-Mode-HKD-Monthly");
        });
        MonthlySub.transform.Find("Creator/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Between-Simple-Advanced-HKD-Monthly");
        });
        MonthlySub.transform.Find("Pro/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Advanced-Mode-HKD-Monthly");
        });
        YearlySub.transform.Find("Free/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Free-HKD-Yearly");
        });
        YearlySub.transform.Find("Starter/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Simple-Mode-HKD-Yearly");
        });
        YearlySub.transform.Find("Creator/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Between-Simple-Advanced-HKD-Yearly");
        });
        YearlySub.transform.Find("Pro/Subscribe").GetComponent<Button>().onClick.AddListener(() => {
            hc.ClickSubscribeBtn("PelbeRo-Advanced-Mode-HKD-Yearly");
        });

        // Opens a contact page in the external browser.
        SubDetailPage.transform.Find("Viewport/Content/ContactUs").GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://contact.example/#contact-section");
        });

        // Applies the current language once, after every label that UpdateLang touches has been
        // found.
        UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a time scale of zero delays the close. Deactivating
    /// this view stops the coroutine and leaves the note shown.
    /// </summary>
    IEnumerator closeBetaInfo()
    {
        yield return new WaitForSeconds(10);
        SelectPage_land.Find("BetaInfo").gameObject.SetActive(false);
    }
    /// <summary>
    /// lang is indexed as lang[row][language], with fixed row numbers per label. It needs at least
    /// 161 rows, and each row needs an entry at index, or the lookup throws. Only landscape labels
    /// are updated.
    /// </summary>
    public override void UpdateLang(List<string[]> lang, int index)
    {
        if (Landscape == null) return;

        // GetComponentInChildren also checks the found object itself, so the text component may
        // sit on "Text (TMP)" directly.
        StepBar_land.Find("1/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[7][index];
        StepBar_land.Find("2/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[8][index];
        StepBar_land.Find("3/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[9][index];
        StepBar_land.Find("4/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[10][index];
        StepBar_land.Find("5/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[11][index];
        SearchDBPage_land.Find("Title").GetComponent<Text>().text = lang[12][index];
        SearchBtn_land.GetComponentInChildren<TextMeshProUGUI>().text = lang[13][index];
        SearchDBPage_land.Find("AreaDD/Text (Legacy)").GetComponent<Text>().text = lang[14][index];
        SearchDBPage_land.Find("AreaDD/AreaFilter/Label").GetComponent<Text>().text = lang[15][index];
        // Rows 14 and 15 are each used for two labels: the filter caption here and on the result
        // page, and the area-filter label here and as the first area toggle's text.
        SearchDBPage_land.Find("LayoutContainer/Viewport/Content/HotTitle").GetComponent<Text>().text = lang[19][index];
        SearchResultPage_land.Find("Filter/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[14][index];
        SearchResultPage_land.Find("Filter/PhaseDD/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[20][index];
        SearchResultPage_land.Find("Filter/TowerDD/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[21][index];
        SearchResultPage_land.Find("BackBtn/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[22][index];
        SearchResultPage_land.Find("NextStepBtn/Text (TMP)").GetComponentInChildren<TextMeshProUGUI>().text = lang[102][index];
        SearchResultPage_land.Find("BlockPanel/Text (Legacy)").GetComponentInChildren<Text>().text = lang[155][index];
        // These children are looked up by their literal scene names, so renaming them in the scene
        // breaks these lines.
        HaveResultBG_land.Find("搜尋結果").GetComponentInChildren<Text>().text = lang[160][index];
        AreaSelectList.Find("地區/Text").GetComponentInChildren<Text>().text = lang[15][index];
        AreaSelectList.Find("港島/Text").GetComponentInChildren<Text>().text = lang[16][index];
        AreaSelectList.Find("九龍/Text").GetComponentInChildren<Text>().text = lang[17][index];
        AreaSelectList.Find("新界/Text").GetComponentInChildren<Text>().text = lang[18][index];
    }
}

/// <summary>
/// With opt-in serialization, Json.NET handles only the four members marked JsonProperty, under the
/// keys id, label, address and img.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PackageContent
{
    [JsonProperty]
    public string id {get; set;}
    [JsonProperty]
    public string label {get; set;}
    [JsonProperty]
    public string address {get; set;}
    [JsonProperty]
    public string img {get; set;}

    /// <summary>
    /// Copies the four strings as given, without null checks or trimming.
    /// </summary>
    public PackageContent(string packageid, string packagelabel, string packageaddress, string packageimg) {
        id = packageid;
        label = packagelabel;
        address = packageaddress;
        img = packageimg;
    }
}
