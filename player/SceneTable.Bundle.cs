// Scenes that an asset bundle brings (the template designs): the stage scene's roots (light, room scanner, menu anchor, event system,
// input manager) and the template's flat, built plainly as the design page finds a built flat — per room a floor floor_<type>_<n>,
// a ceiling above it and four walls, their materials named <type>_<n> after the room — with FlatInfo and the starting point.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Player
{
    public static partial class SceneTable
    {
        /// <summary>The rooms of each template scene (by the scene file's name), 4 m squares side by side along x; the first is where the view starts.</summary>
        static readonly Dictionary<string, string[]> TemplateRooms = new Dictionary<string, string[]>
        {
            ["template_2_bedroom"] = new[] { "livingroom", "bedroom", "bedroom", "kitchen", "bathroom" },
            ["template_studio"] = new[] { "livingroom", "bathroom" },
        };

        static void BuildBundleScene(string name)
        {
            if (!TemplateRooms.TryGetValue(Path.GetFileNameWithoutExtension(name), out var rooms))
            {
                Debug.LogError($"scene table: no scene '{name}'");
                return;
            }
            BuildStage();
            var flat = new GameObject("Flat").transform;
            var counts = new Dictionary<string, int>();
            for (int i = 0; i < rooms.Length; i++)
            {
                counts[rooms[i]] = counts.GetValueOrDefault(rooms[i]) + 1;
                string room = rooms[i] + "_" + counts[rooms[i]];
                var centre = new Vector3(i * 4, 0, 0);
                Solid("floor_" + room, flat, centre, Quaternion.identity, new Vector3(4, 0.1f, 4), Layers.Floor, room);
                Solid("ceiling_" + (i + 1), flat, centre + new Vector3(0, 2.9f, 0), Quaternion.identity, new Vector3(4, 0.1f, 4), Layers.Ceiling, "ceiling");
                for (int w = 0; w < 4; w++)
                {
                    var turn = Quaternion.Euler(0, 90 * w, 0);
                    Solid($"Wall_{room}_{w + 1}", flat, centre + turn * new Vector3(0, 1.45f, 2), turn, new Vector3(4, 2.9f, 0.1f), Layers.Wall, room);
                }
            }
            new GameObject("starting_point").transform.position = new Vector3(0, 1.6f, 0);
            new GameObject("FlatInfo").AddComponent<FlatInfoData>();
        }

        /// <summary>A plain solid of the flat: a scaled unit cube with its material and a collider.</summary>
        static void Solid(string name, Transform parent, Vector3 position, Quaternion rotation, Vector3 size, int layer, string material)
        {
            var t = new GameObject(name) { layer = layer }.transform;
            t.SetParent(parent, false);
            t.localPosition = position;
            t.localRotation = rotation;
            t.localScale = size;
            t.gameObject.AddComponent<MeshFilter>().sharedMesh = (Mesh)Placeholders.Asset(typeof(Mesh), "Cube");
            t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = (Material)Placeholders.Asset(typeof(Material), material);
            t.gameObject.AddComponent<BoxCollider>();
        }
    }
}
