// Stand-in for Unity's GameObject.CreatePrimitive: a primitive's mesh (real data), renderer with the default material, and collider.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        static Material _defaultMaterial;
        /// <summary>The material that new primitives share, as Unity's Default-Material.</summary>
        internal static Material DefaultMaterial
        {
            get
            {
                if (!IsAlive(_defaultMaterial)) _defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                return _defaultMaterial;
            }
        }

        /// <summary>Cube: 1×1×1 box. Plane: 10×10 facing up (10×10 cells). Quad: 1×1 facing −Z.
        /// Sphere (diameter 1), Capsule and Cylinder (1 wide, 2 high): boxes of their size.</summary>
        internal static Mesh PrimitiveMesh(PrimitiveType type)
        {
            Mesh m;
            switch (type)
            {
                case PrimitiveType.Plane: m = Mesh.Grid(new Vector3(5f, 0f, 0f), new Vector3(0f, 0f, 5f), Vector3.up, 10, "Plane"); break;
                case PrimitiveType.Quad: m = Mesh.Grid(new Vector3(0.5f, 0f, 0f), new Vector3(0f, 0.5f, 0f), Vector3.back, 1, "Quad"); break;
                case PrimitiveType.Sphere: m = Mesh.Box(Vector3.one); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: m = Mesh.Box(new Vector3(1f, 2f, 1f)); break;
                default: m = Mesh.Box(Vector3.one); break;
            }
            m.name = type.ToString();
            return m;
        }

        static partial void BuildPrimitive(GameObject go, PrimitiveType type)
        {
            go.AddComponent<MeshFilter>().sharedMesh = PrimitiveMesh(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = DefaultMaterial;
            // the matching collider from the physics stand-in (stubs/UnityEngine/Physics)
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    // LEAD: the physics stand-in has no CapsuleCollider yet; once it has, enable:
                    // go.AddComponent<CapsuleCollider>();
                    break;
                case PrimitiveType.Plane:
                case PrimitiveType.Quad: go.AddComponent<MeshCollider>(); break;
                default: go.AddComponent<BoxCollider>(); break;
            }
        }
    }
}
