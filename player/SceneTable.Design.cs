// Scene 0's design page: its two views (the landscape one first: its controller must be there when the design controller
// starts), its pop-up panels (the singletons the design code reaches by Instance), and the parts of the page that the design
// code reads components or state from; and what the design page finds in the stage scene, with the window and door models.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildDesignPage(GameObject design)
        {
            design.SetActive(false); // hidden until MainController.GoDesignPage: the views start then, and the page builds the flat
            Add<Design_LandscapeView>(design);
            Add<DesignView>(design);
            foreach (var side in new[] { "Portrait", "Landscape" }) // the views keep Group/BathroomTutorialSlide of each side
                Add<BathroomTutorialSlide>(design.transform.Find(side + "/Group/BathroomTutorialSlide").gameObject);
            // the portrait material list's scroll view, found from its content with GetComponentInParent
            Add<ScrollRect>(design.transform.Find("Portrait/Group/MaterialSet/BotBG/Layout/MaterialBtnScroll").gameObject);
            foreach (var side in new[] { "Portrait", "Landscape" })
            {
                var t = design.transform.Find(side);
                // the price list's rows go into its scroll view's content
                var prices = Add<ScrollRect>(t.Find("Group/PricingWindow").gameObject);
                prices.content = (RectTransform)prices.transform.Find("Viewport/Content");
                Add<Text>(t.Find("Group/LoadingPanel").gameObject); // its message
                // the design element buttons (material, toilet, furniture, window, door, false ceiling, ground line) are tinted
                foreach (var element in new[] { "MatBtn", "ToiletBtn", "FurnitureBtn", "WindowBtn", "DoorBtn", "FalseCeilingBtn", "GroundLineBtn" })
                    Add<LeTai.Asset.TranslucentImage.TranslucentImage>(t.Find("Group/MaterialSet/BotBG/DesignElement/Viewport/Content/" + element).gameObject);
                // the style presets' slide: one panel per style (plain, as DesignController.ApplyStyle numbers them)
                var styles = Add<ScrollRect>(t.Find("Group/MaterialSet/StyleBot/ContentSlide").gameObject);
                styles.content = (RectTransform)styles.transform.Find("Viewport/Content");
                foreach (var style in new[] { "DefaultStyle", "Chinese", "Nordic", "Industrial", "Japanese", "Modern", "American" })
                    Placeholders.Create(style, styles.content);
                Add<DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap>(styles.gameObject);
                FingerTarget(styles.transform, new Vector2(1920, 300), new Vector3(960, 150)); // swiped across the screen's foot
                // the panels that slide in (the quit message) rest below the screen at this pivot
                t.Find("Group/MaterialSet/FunctionConfirmPivot").localPosition = new Vector3(0, -1500, 0);
            }
            // the landscape material categories: a plain content (the controller asks it for each category's button before making one)
            Placeholders.Plain(design.transform.Find("Landscape/Group/MaterialSet/BotBG/Layout/MaterialCatScroll/Viewport/Content").gameObject);
            // the switches' highlights show which view, light or measurement is on: off until switched
            var top = "Portrait/Group/MaterialSet/TopBG/";
            foreach (var path in new[] { top + "CameraSwitchPanel/2DBtn", top + "CameraSwitchPanel/3DBtn", top + "CameraSwitchPanel/AerialBtn",
                top + "DollHouseSettingPanel/AllRmBtn", top + "DollHouseSettingPanel/CurRmBtn", "Landscape/Group/MaterialSet/CameraSwitchPanel/2DBtn",
                "Landscape/Group/MaterialSet/CameraSwitchPanel/3DBtn", "Landscape/Group/MaterialSet/CameraSwitchPanel/AerialBtn",
                "Landscape/Group/MaterialSet/CameraSwitchPanel/AllRmBtn", "Landscape/Group/MaterialSet/CameraSwitchPanel/DollHouseSettingPanel/CurRmBtn" })
                design.transform.Find(path + "/highlight").gameObject.SetActive(false);
            foreach (var side in new[] { "Portrait", "Landscape" })
                foreach (var button in new[] { "FurnitureMeaurementBtn/hightlight", "WallMeaurementBtn/hightlight", "PriceBtn/highlight", "DirectLightBtn/highlight", "PointLightBtn/highlight" })
                    design.transform.Find(side + "/Group/MaterialSet/BotBG/" + button).gameObject.SetActive(false);

            // the pop-up panels over the page (Awake or Start sets each one's Instance)
            var group = design.transform.Find("Landscape/Group");
            Add<SelectingHintPanel>(Placeholders.Create("SelectingHintPanel", group));
            Add<FlatStructureStylePanel>(Placeholders.Create("FlatStructureStylePanel", group));
            InfoPanel<FurnitureInfoPanel>(group);
            InfoPanel<DoorInfoPanel>(group);
            InfoPanel<WindowInfoPanel>(group);
            InfoPanel<CurtainInfoPanel>(group);
            InfoPanel<SkirtingInfoPanel>(group);
            // an info panel's replacement button is picked and unpicked by its highlight, off until picked
            Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn").transform.Find("highlight").gameObject.SetActive(false);
            BuildFurnitureParts(design); // the furniture pop-ups, sliders and prefabs (SceneTable.Furniture.cs)
            BuildCameraParts(design); // the render cameras, joysticks and messages (SceneTable.Camera.cs)
        }

        /// <summary>An info panel: its container (picked by the screen's aspect) lists six material filters (the first is "all")
        /// and the brands.</summary>
        static void InfoPanel<T>(Transform parent) where T : Component
        {
            var panel = Placeholders.Create(typeof(T).Name, parent);
            foreach (var container in new[] { panel.transform.Find("ContainerPhone"), panel.transform.Find("Container") })
            {
                for (int i = 0; i < 6; i++) // its name text: the first ("all") button's on itself, the others' on a board
                {
                    var button = Add<Button>(Placeholders.Create(i == 0 ? "FurnitureMaterialBtn" : $"FurnitureMaterialBtn ({i})", container.Find("MaterialPanel/List/Viewport/Content")));
                    Add<TMPro.TextMeshProUGUI>(i == 0 ? button.gameObject : button.transform.Find("Broad/name").gameObject);
                }
                Add<Button>(Placeholders.Create("Brand", container.Find("BrandPanel/List/Viewport/Content")));
            }
            Add<T>(panel);
        }

        /// <summary>The stage scene's objects that the design page finds by name: the camera rig that flies between views
        /// (hidden but while it moves) and the lamps.</summary>
        static void BuildDesignStage()
        {
            var rig = Placeholders.Create("Main").transform.Find("MovementAniCameraArray").gameObject;
            Add<Camera>(rig);
            rig.SetActive(false);
            // the flat's lamps, that the point light switch turns on and off (plain: the design page asks every object for a Light)
            var lamps = new GameObject("Pointlight_group");
            foreach (var x in new[] { -2f, 2f })
            {
                var lamp = new GameObject("Point Light");
                lamp.transform.SetParent(lamps.transform, false);
                lamp.transform.localPosition = new Vector3(x, 2.6f, 0);
                lamp.AddComponent<Light>().type = LightType.Point;
            }
            BuildDesignPrefabs();
        }

        /// <summary>Prefabs whose renderers the code measures, as plain 1 m boxes: the window and door models (the folders'
        /// .placeholders lists name them; each is scaled to its opening), a laid tile (scaled to the tile's size, then cut to
        /// the floor or wall), the marker points that bound a turned tiling and a length of skirting; and the false ceiling.</summary>
        static void BuildDesignPrefabs()
        {
            foreach (var folder in new[] { "Prefabs/3DModels/Window/Model", "Prefabs/3DModels/Door/Model" })
                foreach (var model in Resources.LoadAll<GameObject>(folder))
                    if (model.IsPlaceholder) Box(model);
            foreach (var prefab in new[] { "Prefabs/3DModels/Floor", "Prefabs/Point", "Prefabs/3DModels/GroudLine" })
                if (Resources.Load<GameObject>(prefab).IsPlaceholder) Box(Resources.Load<GameObject>(prefab));
            // the door and window symbols seen from above: the Gizmo scaled to the opening and the Image (a sprite) that marks one selected
            foreach (var (prefab, image) in new[] { ("Prefabs/DoorGizmo", "GizmoP/Image"), ("Prefabs/WindowGizmo", "Image") })
            {
                var gizmo = Resources.Load<GameObject>(prefab);
                if (!gizmo.IsPlaceholder) continue;
                gizmo.transform.Find("Gizmo");
                gizmo.transform.Find(image).gameObject.AddComponent<SpriteRenderer>();
                Placeholders.Plain(gizmo);
            }

            // the living room's false ceiling: a panel (Root) fitted between the walls, resized by dragging the nodes at its four
            // edges (each node's "dir" looks to the wall it moves toward), and the sprite that marks it selected
            var falseCeiling = Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/FalseCeiling");
            if (!falseCeiling.IsPlaceholder) return;
            var panel = falseCeiling.AddComponent<LivingFalseCeiling>();
            panel.Root = Part(falseCeiling.transform, "Root", Vector3.zero, new Vector3(1, 0.1f, 1), solid: true);
            panel.SelectedSprite = Part(falseCeiling.transform, "SelectedSprite", Vector3.zero, Vector3.one).gameObject.AddComponent<SpriteRenderer>();
            foreach (var (point, side, vertical) in new[] { ("nodepoint1", Vector3.left, false), ("nodepoint2", Vector3.right, false),
                ("widthnodepoint1", Vector3.back, true), ("widthnodepoint2", Vector3.forward, true) })
            {
                Part(panel.Root, point, side / 2, Vector3.one);
                var node = Part(falseCeiling.transform, "Node_" + point, side / 2, Vector3.one).gameObject.AddComponent<ObjectNode>();
                node.ParentObject = panel;
                node.isVertical = vertical;
                node.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
                Part(node.transform, "dir", Vector3.zero, Vector3.one).rotation = Quaternion.LookRotation(side);
                (vertical ? panel.WidthAdjacentNodes : panel.AdjacentNodes).Add(node);
            }
            Placeholders.Plain(falseCeiling);
        }

        static void Box(GameObject prefab)
        {
            prefab.AddComponent<MeshFilter>().sharedMesh = (Mesh)Placeholders.Asset(typeof(Mesh), "Cube");
            prefab.AddComponent<MeshRenderer>().sharedMaterial = (Material)Placeholders.Asset(typeof(Material), prefab.name);
            Placeholders.Plain(prefab);
        }
    }
}
