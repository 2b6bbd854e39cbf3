// Scene 1 (StageCreator): the stage the floor planner draws on and the flat is built in — its light, the room scanner,
// the design menu's anchor, the event system and the input manager (the camera rig CameraArray comes from scene 0) —
// and the stage's prefabs whose objects the code asks for components, tags and layers.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildStage()
        {
            // plain objects: the design page asks every object whether it holds a Light (DESIGN.md, rule 5)
            var light = new GameObject("Directional Light");
            light.AddComponent<Light>().type = LightType.Directional;
            light.transform.rotation = Quaternion.Euler(50, -30, 0);
            new GameObject("RoomScanner").AddComponent<RoomScanner>();
            new GameObject("MenuPoint");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("InputManager").AddComponent<InputManager>();
            BuildStagePrefabs();
            BuildDesignStage(); // what the design page finds in the stage (SceneTable.Design.cs)
        }

        /// <summary>Scene 0's floor planner page: its view, and the room-type buttons of its room panel (FloorplanerView wires the
        /// buttons it finds there; a button's name is the type a floor takes, its text the label).</summary>
        static void BuildFloorplanerPage(GameObject page)
        {
            Add<FloorplanerView>(page);
            Add<InputField>(Placeholders.Create("InputField", page.transform.Find("Landscape/FoatingScalerPanel"))); // the ruler's length in mm
            var opacity = Add<Slider>(Placeholders.Create("Slider", page.transform.Find("Landscape/Opacity"))); // the picture's opacity in %
            opacity.maxValue = 100;
            opacity.value = 100;
            var panel = page.transform.Find("Landscape/FoatingRoomPanel");
            foreach (var (type, label) in new[] { ("livingroom", "客飯廳"), ("bedroom", "睡房"), ("bathroom", "浴室"), ("kitchen", "廚房") })
            {
                Add<Button>(Placeholders.Create(type, panel));
                Add<Text>(Placeholders.Create("Text", panel.Find(type))).text = label;
            }
        }

        /// <summary>Nodes, walls, doors, windows and the ruler of the floor planner: the code finds them by tag, tests colliders
        /// for Node / FloorplanerWall and reads their parts, so they are plain objects (rule 5) with the parts it uses.
        /// Sizes in metres; a wall, door or window stands on y = 0 and its unit-cube meshes are scaled to height.</summary>
        static void BuildStagePrefabs()
        {
            const string dir = "Prefabs/Scenes/StageCreator/";
            var node = Resources.Load<GameObject>(dir + "Node_Prefab");
            if (!node.IsPlaceholder) return; // built already (prefabs live until the next start)

            Shape(node.transform, "Node", Layers.Node).gameObject.AddComponent<Node>();
            var pillar = node.AddComponent<BoxCollider>(); // above the walls' tops, down to the floor where nodes merge
            pillar.center = new Vector3(0, 0.6f, 0);
            pillar.size = new Vector3(0.25f, 1.2f, 0.25f);
            Part(node.transform, "Pillar_Mesh/PillarGizmo", Vector3.zero, Vector3.one).gameObject.AddComponent<SpriteRenderer>();
            Placeholders.Plain(node);

            var wall = Resources.Load<GameObject>(dir + "Wall_Prefab");
            Shape(wall.transform, "Wall", Layers.Wall).localScale = new Vector3(1, 1, 0.1f);
            wall.AddComponent<FloorplanerWall>();
            wall.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            var mesh = Part(wall.transform, "Mesh", Vector3.zero, Vector3.one, "Wall", Layers.Wall, true);
            mesh.gameObject.AddComponent<MeshCollider>();
            // the wall model, in the wall's own space (the nodes join walls by their vertices in that space): 1 m high from the
            // floor, its faces by sub-mesh, each with its material: its two sides (a room's or the outside's, set by index when
            // the flat is built) and the rest (ends, top and bottom), so an outer wall keeps two outside materials
            var faces = mesh.GetComponent<MeshFilter>().sharedMesh;
            faces.vertices = faces.vertices.Select(v => v + new Vector3(0, 0.5f, 0)).ToArray();
            var tris = faces.triangles; // the cube's -z side, +z side, then its other four faces
            faces.subMeshCount = 3;
            for (int i = 0; i < 3; i++) faces.SetTriangles(tris.Skip(i * 6).Take(i < 2 ? 6 : 24).ToArray(), i);
            var side = mesh.GetComponent<MeshRenderer>().sharedMaterial;
            mesh.GetComponent<MeshRenderer>().sharedMaterials = new[] { side, side, side };
            var occlusion = Part(mesh, "Fake Occlusion", new Vector3(0, 0.5f, 0), Vector3.one, "FakeOcclusion");
            Part(occlusion, "Front", new Vector3(0, 0, 0.5f), Vector3.one);
            Part(occlusion, "Back", new Vector3(0, 0, -0.5f), Vector3.one);
            var gizmo = Part(mesh, "WallGizmo", new Vector3(0, 1, 0), Vector3.one, "Gizmo");
            gizmo.gameObject.AddComponent<SpriteRenderer>();
            Part(gizmo, "Outline", Vector3.zero, Vector3.one).gameObject.AddComponent<SpriteRenderer>();
            Part(mesh, "BaseBoard", new Vector3(0, 0.05f, 0), new Vector3(1, 0.1f, 1.1f));
            Part(wall.transform, "NodePivotPoint0", new Vector3(-0.5f, 0, 0), Vector3.one);
            Part(wall.transform, "NodePivotPoint1", new Vector3(0.5f, 0, 0), Vector3.one);
            Placeholders.Plain(wall);

            Opening<FloorplanerDoor>(Resources.Load<GameObject>(dir + "Door_Prefab"), 0.9f, 2.1f, 0);
            Opening<FloorplanerWindow>(Resources.Load<GameObject>(dir + "Window_Prefab"), 1.2f, 1.2f, 0.9f);

            // the ruler that scales a reference picture: its two end handles are dragged along it
            var scaler = Resources.Load<GameObject>(dir + "Scaler");
            var ruler = scaler.AddComponent<FloorplanerScaler>();
            ruler.Root = Part(scaler.transform, "Root", Vector3.zero, new Vector3(2, 0.05f, 0.1f), solid: true);
            scaler.AddComponent<BoxCollider>().size = ruler.Root.localScale;
            foreach (var x in new[] { -1f, 1f })
            {
                var end = Part(scaler.transform, x < 0 ? "Node0" : "Node1", new Vector3(x, 0, 0), Vector3.one).gameObject.AddComponent<ObjectNode>();
                end.ParentObject = ruler;
                var handle = end.gameObject.AddComponent<SphereCollider>(); // above the ruler
                handle.center = new Vector3(0, 0.2f, 0);
                handle.radius = 0.2f;
                ruler.AdjacentNodes.Add(end);
            }
            Part(scaler.transform, "refpos", new Vector3(0, 0, -0.5f), Vector3.one);
            Placeholders.Plain(scaler);
        }

        /// <summary>A door or window: Root (the frame, width × height above the elevation, and the wall pieces above and below it,
        /// which become wall when the flat is built), the plan symbol (Gizmo) and its highlight, and a collider to tap it by.</summary>
        static void Opening<T>(GameObject prefab, float width, float height, float elevation) where T : FloorplanerWallOpening
        {
            Shape(prefab.transform, "WallOpening", Layers.WallOpening);
            var opening = prefab.AddComponent<T>();
            opening.Width = width;
            opening.Height = height;
            opening.Elevation = elevation;
            var box = prefab.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.6f, 0);
            box.size = new Vector3(width, 1.2f, 0.3f);
            var root = Part(prefab.transform, "Root", Vector3.zero, new Vector3(width, 1, 0.1f));
            Part(root, "Frame", new Vector3(0, elevation + height / 2, 0), new Vector3(1, height, 1), solid: true);
            const float wallHeight = 2.9f;
            opening.TopWallPiece = Part(root, "TopWallPiece", new Vector3(0, (wallHeight + elevation + height) / 2, 0), new Vector3(1, wallHeight - elevation - height, 1), "Wall", Layers.Wall, true);
            opening.BottomWallPiece = Part(root, "BottomWallPiece", new Vector3(0, elevation / 2, 0), new Vector3(1, elevation, 1), "Wall", Layers.Wall, true);
            if (elevation > 0) Part(root, "BaseBoard", Vector3.zero, Vector3.one);
            var gizmo = Part(prefab.transform, "Gizmo", new Vector3(0, 1.1f, 0), new Vector3(width, 1, typeof(T) == typeof(FloorplanerDoor) ? width : 0.1f), "Gizmo");
            Part(gizmo, "Standard_door_Gizmo", Vector3.zero, Vector3.one).gameObject.AddComponent<SpriteRenderer>();
            var highlight = Part(gizmo, "Highlight_Sprite", Vector3.zero, Vector3.one);
            highlight.gameObject.AddComponent<SpriteRenderer>();
            highlight.gameObject.SetActive(false);
            Part(prefab.transform, "Fake Occlusion", Vector3.zero, Vector3.one);
            Placeholders.Plain(prefab);
        }

        static Transform Shape(Transform t, string tag, int layer)
        {
            t.gameObject.tag = tag;
            t.gameObject.layer = layer;
            return t;
        }

        /// <summary>A child of a prefab that is still a placeholder (Find creates it); solid parts get a unit-cube mesh and a material.</summary>
        static Transform Part(Transform parent, string path, Vector3 position, Vector3 scale, string tag = "Untagged", int layer = 0, bool solid = false)
        {
            var t = Shape(parent.Find(path), tag, layer);
            t.localPosition = position;
            t.localScale = scale;
            if (solid)
            {
                t.gameObject.AddComponent<MeshFilter>().sharedMesh = (Mesh)Placeholders.Asset(typeof(Mesh), "Cube");
                t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = (Material)Placeholders.Asset(typeof(Material), t.name);
            }
            return t;
        }
    }
}
