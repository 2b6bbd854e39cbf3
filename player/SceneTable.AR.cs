// Scene 2 (AR): the AR camera that ARSceneController finds by name (with its touch handler and AR Foundation's occlusion and camera
// managers), the light that LightEstimation drives, the event system and the input manager that hand touches to placed pieces, and two
// detected planes (a floor and a wall on layer 7 "AR planes") standing for what the device would find. Also scene 0's AR page.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildAR()
        {
            // plain objects with exactly their components (InputManager asks Camera.main for its ITouchable): a phone held at eye height
            var cam = new GameObject("AR Camera") { tag = "MainCamera" };
            cam.transform.SetPositionAndRotation(new Vector3(0, 1.5f, -2), Quaternion.Euler(35, 0, 0));
            cam.AddComponent<Camera>();
            cam.AddComponent<Assets.Scripts.CameraControl.ARCameraController>(); // its touch handler: a tap places the chosen piece
            var frames = cam.AddComponent<ARCameraManager>();
            cam.AddComponent<AROcclusionManager>().enabled = false; // ARSceneController starts with occlusion off

            var light = new GameObject("Directional Light");
            light.SetActive(false); // LightEstimation subscribes in OnEnable to the camera set in the scene
            light.AddComponent<Light>().type = LightType.Directional;
            light.AddComponent<LightEstimation>().mCam = frames;
            light.SetActive(true);

            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("InputManager").AddComponent<InputManager>();

            ARPlane("AR Plane (floor)", new Vector3(0, -0.005f, 0), new Vector3(10, 0.01f, 10));
            ARPlane("AR Plane (wall)", new Vector3(0, 2.5f, 3.005f), new Vector3(10, 5, 0.01f));
        }

        static void ARPlane(string name, Vector3 center, Vector3 size)
        {
            var plane = new GameObject(name) { layer = 7 };
            plane.transform.position = center;
            plane.AddComponent<BoxCollider>().size = size;
        }

        /// <summary>Scene 0's AR page: its view, the category list (a plain content: the controller asks it for each category's button
        /// before making one), the rotation slider of the control panel, and the measurement switch, on as the controller starts.</summary>
        static void BuildARPage(GameObject page)
        {
            var view = Add<ARSceneView>(page);
            Placeholders.Plain(view.FurnitureScroll.Find("CatScroll/Viewport/Content").gameObject);
            Add<Slider>(view.FurnitureControlPanel.Find("RoSlider").gameObject);
            view.MeasurementToggle.isOn = true;
        }
    }
}
