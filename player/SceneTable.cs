// The scene table: the root objects of each scene that the code finds by name, with the project's components on them
// (the scenes themselves are Unity data that is not written; placeholders stand for their content).
// Each scene's builder lives in its own file (SceneTable.<Scene>.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class SceneTable
    {
        public const int Main = 0, Stage = 1, AR = 2;
        /// <summary>The edition that scene 0's VersionSelect is set to (the start's --edition).</summary>
        public static VersionSelect.VersionEnum Edition = VersionSelect.VersionEnum.Normal;

        /// <summary>The scenes by build index: name and builder (the tool scenes that the player starts with --scene come last).</summary>
        static readonly Dictionary<int, (string name, Action build)> Scenes = new Dictionary<int, (string, Action)>
        {
            [Main] = ("Main", BuildMain),
            [Stage] = ("StageCreator", BuildStage),
            [AR] = ("AR", BuildAR),
            [3] = ("TilingMaster", BuildTiling),
        };

        /// <summary>Registers the table with the engine's SceneManager.</summary>
        public static void Install()
        {
            SceneManager.BuildScenes.Clear();
            foreach (var kv in Scenes) SceneManager.BuildScenes[kv.Key] = kv.Value.name;
            SceneManager.HostBuildScene = Build;
            // prefabs' own components that nothing asks for by GetComponent: the touch ripple that AppConfig.PointPointEffect
            // instantiates, and the step title that DesignController.SetStepFadeEffect instantiates
            Add<PointEffect>(Resources.Load<GameObject>("UIPrefabs/PointEffect"));
            Add<FadeEffect>(Resources.Load<GameObject>("UIPrefabs/FadeTitle"));
        }

        public static int IndexOf(string name) => Scenes.First(kv => kv.Value.name == name).Key;

        public static void Build(int index, string name)
        {
            if (Scenes.TryGetValue(index, out var scene)) scene.build();
            else BuildBundleScene(name);
        }

        static T Add<T>(GameObject go) where T : Component => Placeholders.AddComponent<T>(go);

        /// <summary>UI that a finger reaches (a drag): an image on the UI layer, laid out at the size and screen position, with the
        /// raycaster that finds it (the app canvas's placeholders are not laid out, so it has none of its own).</summary>
        static void FingerTarget(Transform ui, Vector2 size, Vector3 at)
        {
            var rect = ui.GetComponent<RectTransform>();
            (rect.sizeDelta, rect.position, rect.gameObject.layer) = (size, at, LayerMask.NameToLayer("UI"));
            Add<UnityEngine.UI.Image>(rect.gameObject);
            Add<UnityEngine.UI.GraphicRaycaster>(rect.gameObject);
        }
    }
}
