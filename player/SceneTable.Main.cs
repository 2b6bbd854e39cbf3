// Scene 0: the app's canvas with its pages and views, the controller container, the camera and the event system.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildMain()
        {
            var app = Placeholders.Create("App");
            var container = Placeholders.Create("ControllerContainer", app.transform);
            Add<WebGLLoader>(container);
            Add<SoundManager>(container);
            Add<VersionSelect>(container);
            Add<UGSCore>(app); // Unity Gaming Services sign-in; it finds MainController among its children
            Add<Volume>(Placeholders.Create("Global Volume", app.transform));

            // the camera rig that MainController keeps across scene loads: the floor planner, the design page and AR find it by name
            var rig = Placeholders.Create("CameraArray");
            // a plain object: the code tests it for camera controllers with GetComponent (DESIGN.md, rule 5)
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.SetParent(rig.transform, false);
            cam.AddComponent<Camera>();

            Add<EventSystem>(Placeholders.Create("EventSystem"));

            var canvas = Placeholders.Create("MainCanvas");
            var saveArea = Placeholders.Create("SaveArea", canvas.transform);
            Add<InitializationView>(Placeholders.Create("InitializationPage", saveArea.transform));
            var login = Add<LoginView>(Placeholders.Create("LoginPage", saveArea.transform));
            // the in-app browser's page messages go to the login page (the SSO sign-in's result)
            Add<InAppBrowserBridge>(Placeholders.Create("InAppBrowserBridge")).onJSCallback.AddListener(login.SSOLog);
            foreach (var panel in new[] { "PhoneLogin", "Register", "VerifyEmail", "ForgetPassword", "LoadingBlockPanel" })
                login.transform.Find("Landscape/" + panel).gameObject.SetActive(false); // the scene keeps them hidden until opened
            BuildHomePage(Placeholders.Create("HomePage", saveArea.transform));
            Add<ProjectView>(Placeholders.Create("ProjectPage", saveArea.transform));
            var design = Placeholders.Create("DesignPage", saveArea.transform);
            Add<DesignView>(design);
            Add<Design_LandscapeView>(design);
            foreach (var side in new[] { "Portrait", "Landscape" }) // the views keep Group/BathroomTutorialSlide of each side
                Add<BathroomTutorialSlide>(design.transform.Find(side + "/Group/BathroomTutorialSlide").gameObject);
            Add<LoadingView>(Placeholders.Create("LoadingPage", saveArea.transform));
            BuildFloorplanerPage(Placeholders.Create("FloorplanerPage", saveArea.transform));
            var ar = Placeholders.Create("ARScenePage", saveArea.transform);
            ar.SetActive(false); // not among MainController's pages: the scene keeps it hidden until GoARPage
            Add<ARSceneView>(ar);
            Placeholders.Create("BlockPanel", saveArea.transform);
            Add<MainView>(canvas);
            BuildAICanvas(); // the AI page (SceneTable.AI.cs)
        }
    }
}
