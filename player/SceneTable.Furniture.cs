// Scene 0's design page, its furniture parts: the scale and remove-confirm pop-ups and the sliders of the furniture control panels;
// and the prefabs whose content the furniture code reads: the generic pieces that the auto-furnisher places, the flat's base (the
// plane that a bathroom fixture's gizmo slides on) and that gizmo with its parts.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildFurnitureParts(GameObject design)
        {
            var group = design.transform.Find("Landscape/Group");
            var scale = Add<FurntiureScalePanel>(Placeholders.Create("FurntiureScalePanel", group)).transform;
            foreach (var slider in new[] { "widthSlider", "heightSlider", "deepSlider" }) // from half to twice the piece's size
            {
                var s = Add<Slider>(scale.Find("Container/" + slider).gameObject);
                (s.minValue, s.maxValue) = (0.5f, 2);
            }
            var confirm = Add<ConfirmRomveFurntiurePanel>(Placeholders.Create("ConfirmRomveFurntiurePanel", group)).transform;
            foreach (var part in new[] { "panel", "close" })
                confirm.Find(part).gameObject.SetActive(false); // hidden until opened
            // the furniture category bars: empty plain contents, so the floor, wall and ceiling pop-ups list every category (those not in the bar)
            foreach (var side in new[] { "Portrait", "Landscape" })
                Placeholders.Plain(design.transform.Find(side + "/Group/MaterialSet/BotBG/FurnitureScroll/CatScroll/Viewport/Content").gameObject);
            // the rotation (or, for a wall piece, height) slider of each side's control panel
            foreach (var panel in new[] { "Landscape/Group/MaterialSet/PopupMenu_Furniture_Full/BG", "Portrait/Group/MaterialSet/BotBG/FurnitureControlPanel" })
                Add<Slider>(design.transform.Find(panel + "/RoSlider").gameObject);

            // the generic pieces (plain: the code reads their meshes and the dining table's four chairs), standing on y = 0; sizes in metres
            foreach (var (name, size) in new[] { ("Generic_Sofa", new Vector3(2, 0.85f, 0.9f)), ("Generic_TVCabinet", new Vector3(1.8f, 0.5f, 0.45f)),
                ("Generic_TeaTable", new Vector3(1, 0.45f, 0.6f)), ("Generic_DinningTable", new Vector3(1.6f, 0.75f, 0.9f)), ("Generic_DinningChair", new Vector3(0.45f, 0.9f, 0.45f)),
                ("Generic_Desk", new Vector3(1.2f, 0.75f, 0.6f)), ("Generic_Chair", new Vector3(0.5f, 0.9f, 0.5f)), ("Generic_Kitchen_Cabinet_2", new Vector3(1, 0.9f, 0.6f)),
                ("Generic_Toilet", new Vector3(0.4f, 0.8f, 0.7f)), ("Stand Bath Area", new Vector3(0.9f, 2, 0.9f)) })
            {
                var piece = Resources.Load<GameObject>("Generic Furniture/prefab/" + name);
                Piece(piece, size);
                if (name == "Generic_DinningTable")
                    for (int i = 0; i < 4; i++)
                        Piece(piece.transform.Find("Chair " + i).gameObject, new Vector3(0.45f, 0.9f, 0.45f)).transform.localPosition = new Vector3(i < 2 ? -0.4f : 0.4f, 0, i % 2 == 0 ? -0.7f : 0.7f);
                Placeholders.Plain(piece);
            }

            var flatBase = Resources.Load<GameObject>("Prefabs/3DModels/FlatBase"); // plain: a tap beside the flat hits it and the design page asks what it holds
            flatBase.layer = Layers.FlatBase;
            flatBase.AddComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
            Placeholders.Plain(flatBase);
            // a bathroom fixture's gizmo (plain: the fixture's checker asks each renderer for it), floating above the fixture (y = 3) with
            // its touch box, so a touch there reaches it first; its lines to the wall ends and across the fixture, each with its reading and
            // end stoppers, and its remove button
            var gizmo = Resources.Load<GameObject>("UIPrefabs/FurnitureHorizontalDraggable");
            gizmo.AddComponent<BoxCollider>().size = new Vector3(1, 0.05f, 1);
            gizmo.AddComponent<FurnitureHorizontalDraggable>();
            foreach (var line in new[] { "LeftLine", "RightLine", "BodyLine" })
            {
                var canvas = gizmo.transform.Find(line + "/UICanvas");
                canvas.parent.gameObject.AddComponent<LineRenderer>();
                canvas.Find("content").gameObject.AddComponent<TextMeshProUGUI>();
                canvas.Find("LeftStoper");
                canvas.Find("RightStoper");
            }
            gizmo.transform.Find("RemoveBtnCanvas/BG").gameObject.AddComponent<ClickableButton>();
            Placeholders.Plain(gizmo);
        }

        /// <summary>A box mesh of the size standing on the object's origin, its renderer, collider and Furniture.</summary>
        static GameObject Piece(GameObject go, Vector3 size)
        {
            var mesh = new Mesh { name = go.name };
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = new Vector3(((i & 1) - 0.5f) * size.x, ((i >> 1) & 1) * size.y, (((i >> 2) & 1) - 0.5f) * size.z);
            mesh.vertices = corners;
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = (Material)Placeholders.Asset(typeof(Material), go.name);
            go.AddComponent<BoxCollider>();
            go.AddComponent<Furniture>();
            return go;
        }
    }
}
