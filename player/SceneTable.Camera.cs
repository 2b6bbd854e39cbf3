// Scene 0's design page, its render-camera, walk-through and save parts: the field-of-view sliders (a focal length in mm), the
// full-screen previews' joysticks (the stick's value is the finger's offset over the joystick's radius; at 300, 300 on the
// screen, reached by a drag through their own GraphicRaycaster) and the previews' control pads (reached the same way), the hit and quick-save
// messages (hidden until shown, then gone after 3 s), the save block panel, the render cameras' prefabs (the camera at eye height
// above the rig, with its render target and gizmos), the app canvas's Canvas, and the layout exporter (FlatSaver).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildCameraParts(GameObject design)
        {
            foreach (var side in new[] { "Portrait", "Landscape" })
            {
                var t = design.transform.Find(side);
                foreach (var slider in new[] { "Group/CameraSet/BotBG/layout/CameraFunctionBtnContainer/CameraFunctionBtn/FOVSettingPan/FOVSlider", "Group/FullscreenPreviewBroad/FOVSettingPan/FOVSlider" })
                {
                    var s = Add<Slider>(t.Find(slider).gameObject);
                    (s.minValue, s.maxValue) = (10, 100);
                }
                t.Find("Group/FullscreenPreviewBroad").gameObject.SetActive(false);
                // the joystick, at the screen's lower left
                FingerTarget(t.Find("Group/FullscreenPreviewBroad/PreviewImg/Joystick"), new Vector2(200, 200), new Vector3(300, 300));
                // the control pads over the previews: the small one at the screen's lower right, the full-screen one over the picture
                // above the joystick; the full-screen preview's is asked for on the (hidden) preview itself, and gets its pad's drags
                FingerTarget(t.Find("Group/CameraSet/BotBG/layout/PreviewBroad/PreviewImg/CameraControlPanel"), new Vector2(480, 270), new Vector3(1600, 200));
                Add<CameraRemoteController>(t.Find("Group/FullscreenPreviewBroad").gameObject);
                FingerTarget(t.Find("Group/FullscreenPreviewBroad/PreviewImg/CameraControlPanel"), new Vector2(1920, 600), new Vector3(960, 780));
                foreach (var message in new[] { "HitWallMeg", "HitOuterMeg", "HitWindowMeg", "QuickSaveMeg" })
                {
                    t.Find(message).gameObject.SetActive(false);
                    Add<WaitToInactive>(t.Find(message).gameObject);
                }
            }
            design.transform.Find("SaveBlockPanel").gameObject.SetActive(false); // shown while a saved design loads
            // a render camera's camera and gizmos: plain (rule 5), the joystick asks the camera it moves for an aerial controller
            foreach (var prefab in new[] { "Prefabs/Camera/RoomCamera", "Prefabs/Camera/Room360Camera" })
            {
                var cam = Resources.Load<GameObject>(prefab).transform.Find("Cam");
                cam.localPosition = new Vector3(0, 1.5f, 0);
                cam.Find("RotationCam");
                cam.Find("DraggableCam").gameObject.AddComponent<SpriteRenderer>();
                var camera = cam.gameObject.AddComponent<Camera>();
                (camera.enabled, camera.targetTexture) = (false, new RenderTexture(1920, 1080, 24));
                Placeholders.Plain(cam.gameObject);
            }
            Add<Canvas>(GameObject.Find("MainCanvas")); // the joysticks find the canvas they are on
            Add<FlatSaver>(GameObject.Find("ControllerContainer"));
        }
    }
}
