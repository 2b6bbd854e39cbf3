// The TilingMaster scene (the photo tile preview tool, started with --scene TilingMaster): the capture camera, the sample
// floor, the input manager that drags the calibration handles, and the canvas with the photo, its calibration overlays,
// the output view, the control panel and the floor selector.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildTiling()
        {
            // plain objects: the code tests the floor's Find("FloorParent"); the capture camera is the main camera (a physical
            // camera) that the fSpy loader places and the input manager raycasts from
            var cam = new GameObject("CaptureCam") { tag = "MainCamera" };
            cam.transform.SetPositionAndRotation(new Vector3(0f, 1f, -1f), Quaternion.Euler(40f, 0f, 0f));
            var camera = cam.AddComponent<Camera>();
            camera.usePhysicalProperties = true;
            camera.targetTexture = new RenderTexture(768, 768, 16);
            var floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
            floor.name = "Floor";
            floor.transform.localScale = new Vector3(0.3f, 1f, 0.3f); // 3 m square
            Add<AddOutline>(Resources.Load<GameObject>("Prefabs/3DModels/Floor_ITC")); // the tile prefab: each tile outlined (MonoOutput)
            var point = Resources.Load<GameObject>("Prefabs/Point"); // the marker points that bound a turned tiling, as in the design scene
            if (point.IsPlaceholder) Box(point);
            Add<EventSystem>(Placeholders.Create("EventSystem"));
            Add<InputManager>(Placeholders.Create("InputManager"));

            var canvas = UI(null, "Canvas", 960, 540, 1920, 1080); // a screen-space overlay canvas: world units are pixels
            Add<Canvas>(canvas);
            Add<GraphicRaycaster>(canvas);
            var sample = UI(UI(canvas, "Background", -240, 0, 1440, 1080), "Sample", 0, 0, 1440, 1080);
            Add<RawImage>(sample);
            Add<AspectRatioFitter>(sample).aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            Overlay(Add<ITC_VanishingPointAxis>(UI(sample, "vanishingPointAxis1", 0, -540, 1080, 1080)).gameObject, -450, 100, -200, 500, 450, 100, 200, 500);
            var axis2 = Add<ITC_VanishingPointAxis>(UI(sample, "vanishingPointAxis2", 0, -540, 1080, 1080));
            axis2.index = 2;
            Overlay(axis2.gameObject, -500, 150, -100, 250, 500, 150, 100, 250);
            Overlay(Add<ITC_ParallelAxis>(UI(sample, "parallelAxis", 0, -540, 1080, 1080)).gameObject, -450, 500, 450, 500);
            Add<ITC_FloorPoint>(Handle(sample, "FloorPoint", 0, -200));
            Add<RawImage>(UI(canvas, "OutputView", 720, 300, 480, 270));
            var controlPanel = UI(canvas, "ControlPanel", 720, -200, 480, 600);
            var cameraData = Placeholders.Create("CameraData", controlPanel.transform);
            foreach (var (field, value) in new[] { ("FocalLengthValue", "24"), ("SensorSizeWidthValue", "36"), ("SensorSizeHeightValue", "24") })
                Add<TMP_InputField>(Placeholders.Create(field, cameraData.transform)).text = value;
            // ImageToCamAngle finds its parts by name in Start; its RawImage fields are set there
            canvas.AddComponent<ImageToCamAngle>();
            var selector = Add<ITC_FloorSelector>(UI(canvas, "FloorSelector", 720, 0, 480, 1080));
            // the close area around the selector's window hides it, showing the picked tile on the floor panel (the scene's onClick)
            Add<Button>(Placeholders.Create("OutterClosebtn", selector.transform)).onClick.AddListener(() => selector.SetWindow(false));
        }

        static GameObject UI(GameObject parent, string name, float x, float y, float w, float h)
        {
            var go = Placeholders.Create(name, parent?.transform);
            go.transform.localPosition = new Vector3(x, y, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            return go;
        }

        /// <summary>A calibration overlay's lines (not raycast targets), then its draggable handles A1, A2 (B1, B2) at the given points.</summary>
        static void Overlay(GameObject axis, params float[] xy)
        {
            foreach (var line in new[] { "A_Line", "B_Line", "AVPLine", "BVPLine" })
                if (line == "A_Line" || xy.Length > 4) Add<UILineRenderer>(Placeholders.Create(line, axis.transform)).raycastTarget = false;
            string[] names = { "A1", "A2", "B1", "B2" };
            for (int i = 0; i < xy.Length / 2; i++) Handle(axis, names[i], xy[2 * i], xy[2 * i + 1]);
        }

        static GameObject Handle(GameObject parent, string name, float x, float y)
        {
            var go = UI(parent, name, x, y, 40, 40);
            Add<Image>(go);
            Add<ITC_DragablePoint>(go);
            return go;
        }
    }
}
