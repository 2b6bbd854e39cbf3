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
            Add<VersionSelect>(container).Version = Edition; // the build's edition, a setting of the scene object
            var popup = Add<Camera>(Placeholders.Create("PopupCamera", container.transform)).gameObject; // the door and window pop-up's view
            popup.SetActive(false); // shown with the pop-up
            Add<UGSCore>(app); // Unity Gaming Services sign-in; it finds MainController among its children
            Add<Volume>(Placeholders.Create("Global Volume", app.transform));

            // the camera rig that MainController keeps across scene loads: the floor planner, the design page and AR find it by name;
            // plain (rule 5): the design page asks it for its camera while it is hidden for a camera flight
            var rig = Placeholders.Plain(Placeholders.Create("CameraArray"));
            var ahead = new GameObject("ForwardPoint").transform; // ahead of the camera: a piece placed from the 3D view drops below it
            ahead.SetParent(rig.transform, false);
            ahead.localPosition = new Vector3(0, 0, 1.5f);
            // a plain object: the code tests it for camera controllers with GetComponent (DESIGN.md, rule 5)
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.SetParent(rig.transform, false);
            cam.AddComponent<Camera>();

            Add<EventSystem>(Placeholders.Create("EventSystem"));

            var canvas = Placeholders.Create("MainCanvas");
            var saveArea = Placeholders.Create("SaveArea", canvas.transform);
            Add<MainView>(canvas); // first: the main controller that it makes starts before the pages' controllers, which read its model
            Add<InitializationView>(Placeholders.Create("InitializationPage", saveArea.transform));
            var login = Add<LoginView>(Placeholders.Create("LoginPage", saveArea.transform));
            login.gameObject.SetActive(false); // the main controller shows it as it starts: its view then starts the login controller
            // the in-app browser's page messages go to the login page (the SSO sign-in's result)
            Add<InAppBrowserBridge>(Placeholders.Create("InAppBrowserBridge")).onJSCallback.AddListener(login.SSOLog);
            foreach (var panel in new[] { "PhoneLogin", "Register", "VerifyEmail", "ForgetPassword", "LoadingBlockPanel" })
                login.transform.Find("Landscape/" + panel).gameObject.SetActive(false); // the scene keeps them hidden until opened
            BuildHomePage(Placeholders.Create("HomePage", saveArea.transform));
            Add<ProjectView>(Placeholders.Create("ProjectPage", saveArea.transform));
            BuildDesignPage(Placeholders.Create("DesignPage", saveArea.transform)); // the design page (SceneTable.Design.cs)
            Add<LoadingView>(Placeholders.Create("LoadingPage", saveArea.transform));
            var planner = Placeholders.Create("FloorplanerPage", saveArea.transform);
            planner.SetActive(false); // hidden until opened: its view starts the planner, whose Instance then takes every touch
            BuildFloorplanerPage(planner);
            var ar = Placeholders.Create("ARScenePage", saveArea.transform);
            ar.SetActive(false); // not among MainController's pages: the scene keeps it hidden until GoARPage
            BuildARPage(ar); // SceneTable.AR.cs
            Placeholders.Create("BlockPanel", saveArea.transform);
            BuildAICanvas(); // the AI page (SceneTable.AI.cs)
        }
    }
}
