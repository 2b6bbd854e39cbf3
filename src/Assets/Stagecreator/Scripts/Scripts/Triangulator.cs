/*
 * Turns a closed outline of node positions into meshes and ear-clips 2D polygons.
 * Triangulate(true) projects the FloorplanerRoom corners onto x and z, hands them to a separate
 * Triangulator built with those 2D points, and uses the returned indices twice: for a throwaway
 * Unity mesh that only places a starting_point marker, and for a ProBuilder floor that is given
 * thickness and then cloned as a ceiling. TriangulateBase builds just a flat mesh by the same
 * steps. The parameterless Triangulate clips ears from m_points, using Area to fix the winding and
 * Snip with InsideTriangle to test each candidate ear.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;
using System.Collections;
using System.Collections.Generic;

public class Triangulator : MonoBehaviour {
    public List<Transform> points = new List<Transform>();
    public Material baseMaterial;
    public Material floorMaterial;
    public Material ceilingMaterial;
    public Vector3[] newVertices;
    public bool triangulating;
    int cIndex= -1;
    int aIndex = 0;
    int bIndex = 0;
    /// <summary>
    /// 2D polygon for ear clipping, filled only by the constructor; components added with
    /// AddComponent never run that constructor, so their list stays empty.
    /// </summary>
    private readonly List<Vector2> m_points = new List<Vector2>();
    int safetyCounter = 0;

    /// <summary>
    /// Set by Triangulate(): true when the outline had non-positive signed area and was walked in
    /// reverse.
    /// </summary>
    public bool isInside = false;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
    /// <summary>
    /// Used with new to make a plain polygon helper; the points are copied into m_points.
    /// </summary>
    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    /// <summary>
    /// With newTri false only ear clipping on m_points runs and its result is dropped; otherwise
    /// builds a floor and ceiling for the FloorplanerRoom on this object, with triangulating true
    /// until the end.
    /// </summary>
    public void Triangulate(bool newTri)
    {
        triangulating = true;
        if(!newTri)
        {
            Triangulate();
            return;
        }
        // Shares the room's node list rather than copying it, so the walk order of the corners is
        // the polygon order.
        points = gameObject.GetComponent<FloorplanerRoom>().Nodes;
        JSONArray v = new JSONArray();
        floorMaterial = Resources.Load<Material>("Prefabs/Scenes/StageCreator/FloorplanerFloor");
        ceilingMaterial = Resources.Load<Material>("Prefabs/Scenes/StageCreator/FloorplanerCeiling");
        // Example: with two Floor-tagged objects already present the name is Floor_3; the
        // ProBuilder floor takes this name later.
        GameObject room = new GameObject("Floor_" + (GameObject.FindGameObjectsWithTag("Floor").Length+1));
        room.transform.position = new Vector3(0, 0, 0);
        room.AddComponent<MeshRenderer>();
        room.AddComponent<MeshFilter>();
        room.AddComponent<MeshCollider>();
        room.GetComponent<MeshRenderer>().material = floorMaterial;
        newVertices = new Vector3[points.Count];
        for (var i=0; i < points.Count; i++) {
            newVertices[i] = points[i].position;
            JSONObject p = new JSONObject();
            p.Add("x", points[i].position.x);
            p.Add("y", points[i].position.y);
            p.Add("z", points[i].position.z);
            v.Add(p);
        }
        // Logs the corner coordinates as a JSON array of x, y, z objects.
        Debug.Log(v.ToString());
        Mesh newMesh = new Mesh();
        newMesh.vertices = newVertices;
        // Each corner's x and z become both its UV and its 2D polygon point, so triangulation
        // happens in the ground plane and y is ignored.
        Vector2[] newUVs = new Vector2[newVertices.Length];
        for (int i = 0; i < newUVs.Length; i++) {
            newUVs[i] = new Vector2(newVertices[i].x  , newVertices[i].z );
        }
        Triangulator tr = new Triangulator(newUVs);
        int[] indices = tr.Triangulate();
        newMesh.uv = newUVs;
        newMesh.triangles = indices;
        newMesh.RecalculateNormals();
        newMesh.RecalculateTangents();
        newMesh.RecalculateBounds();
        room.GetComponent<MeshFilter>().mesh = newMesh;
        room.GetComponent<MeshCollider>().sharedMesh = newMesh;
        room.transform.position = new Vector3(room.transform.position.x, 0, room.transform.position.z);
        room.AddComponent<FloorplanerFloor>();

        // Only the first floor built creates starting_point, at the center of its mesh bounds; the
        // vertices are world positions and the object sits at the origin, so that center is in
        // world space.
        if(GameObject.Find("starting_point") == null){
            GameObject startingPoint = new GameObject("starting_point");
            startingPoint.transform.position = newMesh.bounds.center;
        }


        room.transform.position = new Vector3(room.transform.position.x, 0, room.transform.position.z);
      
        room.transform.SetParent(Floorplaner.Instance.FlatObject, true);
        // Destroy is deferred to the end of the frame, so this object's name is still readable
        // when the ProBuilder floor copies it.
        Destroy(room.gameObject);

        // One face holding every triangle; the ProBuilder mesh reuses the world-space vertices and
        // the same indices.
        Face f = new Face(indices);
        Face[] fA = new Face[1];
        fA[0] = f;
        ProBuilderMesh pMesh = ProBuilderMesh.Create(newVertices, fA);
        pMesh.GetComponent<MeshRenderer>().material = floorMaterial;
        pMesh.Refresh();
        // Bakes scale into the vertices, then moves the pivot to the mesh center.
        MeshTransform.FreezeScaleTransform(pMesh);
        MeshTransform.CenterPivot(pMesh, null);
        Face[] allFaces = new Face[pMesh.faces.Count];
        pMesh.faces.CopyTo(allFaces, 0);
        // Adds a flipped copy of every face, then extrudes only the original first face along its
        // normal by 0.1 and splits all faces into triangles.
        AppendElements.DuplicateAndFlip(pMesh, allFaces);
        IList<Face> newF = new Face[1];
        newF[0] = pMesh.faces[0];
        ExtrudeElements.Extrude(pMesh, newF, ExtrudeMethod.FaceNormal, 0.1f);
        SurfaceTopology.ToTriangles(pMesh, pMesh.faces);
        pMesh.ToMesh();
        pMesh.Refresh();
        pMesh.gameObject.AddComponent<MeshCollider>();
        pMesh.GetComponent<MeshCollider>().sharedMesh = pMesh.GetComponent<MeshFilter>().mesh;
        pMesh.gameObject.tag="Floor";
        pMesh.gameObject.name = room.name;
        pMesh.gameObject.layer = Layers.Floor;

        pMesh.transform.SetParent(Floorplaner.Instance.FlatObject, true);
        // The world position of the mesh bounds center, raised by 0.05, becomes the pivot; the
        // object's y is then set to 0.
        Vector3 floorPivot = pMesh.transform.TransformPoint(pMesh.GetComponent<MeshFilter>().mesh.bounds.center);
        floorPivot.y += 0.05f;
        MeshTransform.SetPivot(pMesh, floorPivot);
        pMesh.transform.position = new Vector3(pMesh.transform.position.x, -0, pMesh.transform.position.z);
        Debug.Log(pMesh.transform.TransformPoint(pMesh.GetComponent<MeshFilter>().mesh.bounds.center));
        pMesh.gameObject.AddComponent<FloorplanerFloor>();
        gameObject.GetComponent<FloorplanerRoom>().RoomFloor = pMesh.transform;
        // Only the floor, not the ceiling, goes into Floorplaner.Instance.FloorList.
        Floorplaner.Instance.FloorList.Add(pMesh.gameObject);
        // The ceiling is a full clone of the finished floor, collider and FloorplanerFloor
        // included, lifted to y = 2.95 with the ceiling material; both are recorded on the
        // FloorplanerRoom.
        GameObject ceiling = Instantiate(pMesh.gameObject);
        ceiling.tag = "Ceiling";
        ceiling.name = "ceiling";
        ceiling.layer = Layers.Ceiling;
        ceiling.transform.position = new Vector3(pMesh.transform.position.x, 2.95f, pMesh.transform.position.z);
        ceiling.transform.SetParent(Floorplaner.Instance.FlatObject, true);
        ceiling.GetComponent<MeshRenderer>().material = ceilingMaterial;
        gameObject.GetComponent<FloorplanerRoom>().RoomCeiling = ceiling.transform;
        triangulating = false;
    }

    // triangulates this.m_points and returns array of ints, which describe triangulation
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        int n = m_points.Count;
        // Fewer than three points give an empty index array.
        if (n < 3) 
            return indices.ToArray();
        int[] V = new int[n];
        // V maps working positions to point indices; positive signed area keeps the order,
        // otherwise it is reversed, so V runs counter-clockwise for the ear test. Example: n = 4
        // reversed gives V = 3, 2, 1, 0.
        if (Area() > 0)
        {
            isInside = false;
            for (int v = 0; v < n; v++) 
                V[v] = v;
        }else{
            isInside = true;
            for (int v = 0; v < n; v++) 
                V[v] = (n - 1) - v;
        }
        int nv = n;
        // Attempt budget: each failed ear test uses one, and after 2 × nv misses in a row the
        // triangles found so far are returned, which ends the loop on outlines with no valid ear.
        int count = 2 * nv;

        int numtriangles = 0;
        // Starting at the last position makes the first candidate the corner at position 0; with
        // nv = 4 it tests positions 3, 0, 1.
        int index1 = nv - 1;
        while (nv > 2)
        {
            if ((count--) <= 0)
                return indices.ToArray();
            int m2;
            int u = index1; if (nv <= u) u = 0;
            index1 = u + 1; if (nv <= index1) index1 = 0;
            int w = index1 + 1; if (nv <= w) w = 0;
            // On a valid ear, emit its three point indices, drop the middle position by shifting
            // later entries left and reset the budget; a polygon of n points yields n − 2
            // triangles when the budget never runs out.
            if (Snip(u, index1, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u]; b = V[index1]; c = V[w];
                indices.Add(a); indices.Add(b); indices.Add(c);
                numtriangles++;
                m2 = index1;
                for (s = index1 + 1, t = nv; s < t; s++, m2++) 
                    V[m2] = V[s];
                nv--;
                count = 2 * nv;
            }
        }
        // Reversing the whole list reverses the corner order inside every triangle, flipping the
        // winding produced above.
        indices.Reverse();
        return indices.ToArray();
    }

    /// <summary>
    /// Shoelace formula: half the sum of cross products of consecutive points, wrapping from last
    /// to first. Example: (0,0), (1,0), (1,1), (0,1) sums 0 + 0 + 1 + 1 = 2, area 1, positive for
    /// this counter-clockwise order.
    /// </summary>
    public float Area ()
    {
        int n = m_points.Count;
        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    /// <summary>
    /// The corner at position v with neighbors u and w is an ear when the turn A→B→C has a cross
    /// product of at least Mathf.Epsilon, rejecting reflex and collinear corners, and no other
    /// remaining point lies inside or on the triangle. Example: A (0,0), B (1,0), C (0,1) gives 1 ×
    /// 1 − 0 × 0 = 1.
    /// </summary>
    public bool Snip (int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)))) 
            return false;
        // Only the nv still-active positions are checked, so clipped corners no longer block ears.
        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w)) continue;
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P)) 
                return false;
        }
        return true;
    }

    /// <summary>
    /// True when P is left of or on all three edges B→C, C→A and A→B, meaning inside or on the
    /// border of a counter-clockwise triangle.
    /// </summary>
    bool InsideTriangle (Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;
        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;
        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

    /// <summary>
    /// Builds a mesh tagged and layered FlatBase from the given corners, with the same xz
    /// projection and triangulation as the floor; it stays at the world origin, unparented and not
    /// extruded.
    /// </summary>
    public void TriangulateBase(List<Transform> nodes)
    {
        GameObject baseShape = new GameObject("FlatBase");
        baseShape.tag = "FlatBase";
        baseShape.layer = Layers.FlatBase;
        baseShape.transform.position = new Vector3(0, 0, 0);
        baseShape.AddComponent<MeshRenderer>();
        baseShape.AddComponent<MeshFilter>();
        baseShape.AddComponent<MeshCollider>();
        floorMaterial = Resources.Load<Material>("Prefabs/Scenes/StageCreator/FloorplanerFloor");
        baseShape.GetComponent<MeshRenderer>().material = floorMaterial;
        newVertices = new Vector3[nodes.Count];
        for (var i=0; i < nodes.Count; i++) {
            newVertices[i] = nodes[i].position;
        }
        Mesh newMesh = new Mesh();
        newMesh.vertices = newVertices;
        Vector2[] newUVs = new Vector2[newVertices.Length];
        for (int i = 0; i < newUVs.Length; i++) {
            newUVs[i] = new Vector2(newVertices[i].x  , newVertices[i].z );
        }
        Triangulator tr = new Triangulator(newUVs);
        int[] indices = tr.Triangulate();
        newMesh.uv = newUVs;
        newMesh.triangles = indices;
        newMesh.RecalculateNormals();
        newMesh.RecalculateTangents();
        newMesh.RecalculateBounds();
        baseShape.GetComponent<MeshFilter>().mesh = newMesh;
        baseShape.GetComponent<MeshCollider>().sharedMesh = newMesh;
        baseShape.transform.position = new Vector3(baseShape.transform.position.x, 0, baseShape.transform.position.z);
    }

}
