/*
 * Binds a project screen whose UI exists twice, as a portrait layout and a landscape layout, to
 * one controller. Start finds every panel and button of both layouts by hierarchy path, creates
 * the "Project" controller, and then attaches click listeners that forward to it. Back logs out
 * and the new-project buttons start a project. The hamburger opens the setting panel and several
 * buttons close it, while the two type buttons switch lists. Both layouts call the same controller
 * methods, so either one drives the same controller state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectView : View
{
    //port
    public Transform EmptyProjectMeg;
    /// <summary>
    /// Portrait references. Each one except NewProjectBtn3 has a landscape twin with the _land
    /// suffix, found at the matching path under the Landscape root.
    /// </summary>
    public Transform ProjectList;
    public Transform ReportList;
    public Button BackBtn;
    public Button NewProjectBtn;
    public Button HamburgerBtn;
    public Button NewProjectBtn2;
    /// <summary>
    /// Only the portrait layout has this third new-project button, which sits inside ReportList.
    /// The landscape layout has no counterpart.
    /// </summary>
    public Button NewProjectBtn3;

    /// <summary>
    /// The setting panel and the buttons inside it. Their paths run through Container, and most of
    /// them also run through FunctionList.
    /// </summary>
    public Transform SettingPanel;
    public Button MyProjectBtn;
    public Button NoticeBtn;
    public Button ArchiveBtn;
    public Button UploadBtn;
    public Button DrawFPBtn;
    public Button DPStyleBtn;
    public Button ShareBtn;
    public Button SettingPanelOutterBtn;
    public Button CancelBtn;
    public Button EditBtn;
    public Button ReportBtn;

    //landscape
    public Transform EmptyProjectMeg_land;
    public Transform ProjectList_land;
    public Transform ReportList_land;
    public Button BackBtn_land;
    public Button NewProjectBtn_land;
    public Button HamburgerBtn_land;
    public Button NewProjectBtn2_land;
    public Transform SettingPanel_land;
    public Button MyProjectBtn_land;
    public Button NoticeBtn_land;
    public Button ArchiveBtn_land;
    public Button UploadBtn_land;
    public Button DrawFPBtn_land;
    public Button DPStyleBtn_land;
    public Button ShareBtn_land;
    public Button SettingPanelOutterBtn_land;
    public Button CancelBtn_land;
    public Button EditBtn_land;
    public Button ReportBtn_land;

    private void Start()
    {
        // These two roots must be found first, because every later lookup is relative to one of
        // them. Transform.Find returns null for a missing child, so a misnamed root makes the
        // first lookup below it throw.
        Portrait = transform.Find("Portrait");
        Landscape = transform.Find("Landscape");

        //port
        EmptyProjectMeg = Portrait.Find("EmptyProjectMeg");
        // ProjectList and ReportList are looked up before the new-project buttons because
        // NewProjectBtn2 and NewProjectBtn3 are searched inside them.
        ProjectList = Portrait.Find("ProjectList");
        ReportList = Portrait.Find("ReportList");
        BackBtn = Portrait.Find("BackBtn").GetComponent<Button>();
        // Three different children share the name NewProjectBtn, so only the parent passed to Find
        // decides which button each field gets.
        NewProjectBtn = EmptyProjectMeg.Find("NewProjectBtn").GetComponent<Button>();
        NewProjectBtn2 = ProjectList.Find("NewProjectBtn").GetComponent<Button>();
        NewProjectBtn3 = ReportList.Find("NewProjectBtn").GetComponent<Button>();
        HamburgerBtn = Portrait.Find("HamburgerBtn").GetComponent<Button>();
        SettingPanel = Portrait.Find("SettingPanel");
        // A slash-separated path walks down nested children one level per segment. Container, then
        // FunctionList, then the button must exist in exactly that chain, or Find returns null and
        // GetComponent throws.
        MyProjectBtn = SettingPanel.Find("Container/FunctionList/MyProjectBtn").GetComponent<Button>();
        NoticeBtn = SettingPanel.Find("Container/FunctionList/NoticeBtn").GetComponent<Button>();
        ArchiveBtn = SettingPanel.Find("Container/FunctionList/ArchiveBtn").GetComponent<Button>();
        UploadBtn = SettingPanel.Find("Container/FunctionList/UploadBtn").GetComponent<Button>();
        DrawFPBtn = SettingPanel.Find("Container/FunctionList/DrawFPBtn").GetComponent<Button>();
        DPStyleBtn = SettingPanel.Find("Container/FunctionList/DPStyleBtn").GetComponent<Button>();
        ShareBtn = SettingPanel.Find("Container/FunctionList/ShareBtn").GetComponent<Button>();
        SettingPanelOutterBtn = SettingPanel.Find("Container/FunctionList/ShareBtn").GetComponent<Button>();
        CancelBtn = SettingPanel.Find("Container/CancelBtn").GetComponent<Button>();
        EditBtn = Portrait.Find("TypePanel/EditBtn").GetComponent<Button>();
        ReportBtn = Portrait.Find("TypePanel/ReportBtn").GetComponent<Button>();

        //land
        EmptyProjectMeg_land = Landscape.Find("EmptyProjectMeg");
        ProjectList_land = Landscape.Find("ProjectList");
        ReportList_land = Landscape.Find("ReportList");
        BackBtn_land = Landscape.Find("BackBtn").GetComponent<Button>();
        NewProjectBtn_land = EmptyProjectMeg_land.Find("NewProjectBtn").GetComponent<Button>();
        // Unlike its portrait twin, the second landscape new-project button is searched directly
        // under the Landscape root rather than inside ProjectList.
        NewProjectBtn2_land = Landscape.Find("NewProjectBtn").GetComponent<Button>();
        HamburgerBtn_land = Landscape.Find("HamburgerBtn").GetComponent<Button>();
        SettingPanel_land = Landscape.Find("SettingPanel");
        MyProjectBtn_land = SettingPanel_land.Find("Container/FunctionList/MyProjectBtn").GetComponent<Button>();
        NoticeBtn_land = SettingPanel_land.Find("Container/FunctionList/NoticeBtn").GetComponent<Button>();
        ArchiveBtn_land = SettingPanel_land.Find("Container/FunctionList/ArchiveBtn").GetComponent<Button>();
        UploadBtn_land = SettingPanel_land.Find("Container/FunctionList/UploadBtn").GetComponent<Button>();
        DrawFPBtn_land = SettingPanel_land.Find("Container/FunctionList/DrawFPBtn").GetComponent<Button>();
        DPStyleBtn_land = SettingPanel_land.Find("Container/FunctionList/DPStyleBtn").GetComponent<Button>();
        ShareBtn_land = SettingPanel_land.Find("Container/FunctionList/ShareBtn").GetComponent<Button>();
        SettingPanelOutterBtn_land = SettingPanel_land.Find("Container/FunctionList/ShareBtn").GetComponent<Button>();
        CancelBtn_land = SettingPanel_land.Find("Container/CancelBtn").GetComponent<Button>();
        EditBtn_land = Landscape.Find("TypePanel/EditBtn").GetComponent<Button>();
        ReportBtn_land = Landscape.Find("TypePanel/ReportBtn").GetComponent<Button>();

        // The controller is created only after every field is filled and before any listener is
        // attached, so it exists once the first click can arrive.
        this.createController("Project");

        //port
        BackBtn.onClick.AddListener(() => { ((ProjectController)_myController).Logout(); });
        // Each lambda reads _myController and casts it to ProjectController on every click, not
        // once at setup. A controller of another type would throw InvalidCastException only when a
        // button is pressed.
        NewProjectBtn.onClick.AddListener(() => { ((ProjectController)_myController).NewProject(); });
        NewProjectBtn2.onClick.AddListener(() => { ((ProjectController)_myController).NewProject(); });
        NewProjectBtn3.onClick.AddListener(() => { ((ProjectController)_myController).NewProject(); });
        // Only the hamburger passes true to TriggerSettingPanel. MyProjectBtn,
        // SettingPanelOutterBtn and CancelBtn all pass false.
        HamburgerBtn.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(true); });
        MyProjectBtn.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        NoticeBtn.onClick.AddListener(() => { });
        ArchiveBtn.onClick.AddListener(() => { });
        UploadBtn.onClick.AddListener(() => {});
        DrawFPBtn.onClick.AddListener(() => {});
        DPStyleBtn.onClick.AddListener(() => { });
        ShareBtn.onClick.AddListener(() => { });
        SettingPanelOutterBtn.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        CancelBtn.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        // The literal strings "edit" and "report" are the only list keys passed to SwitchList from
        // either layout.
        EditBtn.onClick.AddListener(() => { ((ProjectController)_myController).SwitchList("edit"); });
        ReportBtn.onClick.AddListener(() => { ((ProjectController)_myController).SwitchList("report"); });

        //land
        BackBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).Logout(); });
        // These mirror the portrait wiring call for call, so a change to one layout's behaviour
        // needs the same change here.
        NewProjectBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).NewProject(); });
        NewProjectBtn2_land.onClick.AddListener(() => { ((ProjectController)_myController).NewProject(); });
        HamburgerBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(true); });
        MyProjectBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        NoticeBtn_land.onClick.AddListener(() => { });
        ArchiveBtn_land.onClick.AddListener(() => { });
        UploadBtn_land.onClick.AddListener(() => { });
        DrawFPBtn_land.onClick.AddListener(() => { });
        DPStyleBtn_land.onClick.AddListener(() => { });
        ShareBtn_land.onClick.AddListener(() => { });
        SettingPanelOutterBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        CancelBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).TriggerSettingPanel(false); });
        EditBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).SwitchList("edit"); });
        ReportBtn_land.onClick.AddListener(() => { ((ProjectController)_myController).SwitchList("report"); });
    }

    private void Update()
    {
    }
}
