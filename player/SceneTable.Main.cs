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
            Add<Volume>(Placeholders.Create("Global Volume", app.transform));

            var rig = Placeholders.Create("CameraRig");
            // a plain object: the code tests it for camera controllers with GetComponent (DESIGN.md, rule 5)
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.SetParent(rig.transform, false);
            cam.AddComponent<Camera>();

            Add<EventSystem>(Placeholders.Create("EventSystem"));

            var canvas = Placeholders.Create("MainCanvas");
            var saveArea = Placeholders.Create("SaveArea", canvas.transform);
            Add<InitializationView>(Placeholders.Create("InitializationPage", saveArea.transform));
            Add<LoginView>(Placeholders.Create("LoginPage", saveArea.transform));
            Add<HomeView>(Placeholders.Create("HomePage", saveArea.transform));
            Add<ProjectView>(Placeholders.Create("ProjectPage", saveArea.transform));
            var design = Placeholders.Create("DesignPage", saveArea.transform);
            Add<DesignView>(design);
            Add<Design_LandscapeView>(design);
            Add<LoadingView>(Placeholders.Create("LoadingPage", saveArea.transform));
            Add<FloorplanerView>(Placeholders.Create("FloorplanerPage", saveArea.transform));
            var ar = Placeholders.Create("ARScenePage", saveArea.transform);
            ar.SetActive(false); // not among MainController's pages: the scene keeps it hidden until GoARPage
            Add<ARSceneView>(ar);
            Placeholders.Create("BlockPanel", saveArea.transform);
            Add<MainView>(canvas);
        }
    }
}
