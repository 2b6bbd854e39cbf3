using UnityEngine;

public class MainView : View
{
    public Transform InitializationPage;
    public Transform HomePage;
    public Transform LoginPage;
    public Transform ProjectPage;
    public Transform DesignPage;
    public Transform FloorplanerPage;
    public Transform LoadingPage;
    public Transform ARScenePage;
    public Transform BlockPanel;

    public Transform SaveArea;

    private void Start()
    {
        // Every page is found by name under SaveArea, so these must stay direct children of it; a
        // missing name leaves that field null.
        SaveArea = transform.Find("SaveArea");

        InitializationPage = SaveArea.Find("InitializationPage");
        HomePage = SaveArea.Find("HomePage");
        LoginPage = SaveArea.Find("LoginPage");
        ProjectPage = SaveArea.Find("ProjectPage");
        DesignPage = SaveArea.Find("DesignPage");
        LoadingPage = SaveArea.Find("LoadingPage");
        FloorplanerPage = SaveArea.Find("FloorplanerPage");
        ARScenePage = SaveArea.Find("ARScenePage");
        BlockPanel = SaveArea.Find("BlockPanel");

        // Runs after the lookups so the controller starts with all page references set.
        this.createController("Main");
    }
}
