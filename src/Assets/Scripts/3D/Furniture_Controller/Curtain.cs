/*
 * Unity component for a curtain model. Start draws a wireframe box of line renderers around the
 * model's combined child-renderer bounds (or its BoxCollider), adds an outline effect over every
 * child renderer, and turns the curtain to face the same way as its parent. OnSelect and
 * OnDisselect show and hide that wireframe, and Interactive switches an open/closed state through
 * an Animator. Height and Width rebuild the local bounds on every read. Child renderers are left
 * out when they carry a Furniture component or when their object or material name contains
 * "shadow", in any letter case.
 */
using UnityEngine;
using System;
using Assets.Plugins.Math3D;

public class Curtain : MonoBehaviour
{
    bool _isNew=true;
    bool _scaled;
    float _scaledOffset = 1;
    /// <summary>
    /// 1 plays "Open" and 0 plays "Close" in Interactive, so starting at 1 makes the first call
    /// play "Close".
    /// </summary>
    int ActiveCondition = 1;
    Bounds bound;
    bool _isFilp = false;
    protected GameObject _boundLinesParent;
    protected Bounds _totalMeshFilterBounds;
    public EPOOutline.Outlinable Outlineable;
    public  string PromptSet="Curtain";
    /// <summary>
    /// Bounds height times local Y scale; for example, a mesh 2 units tall at scale 1.5 reports 3.
    /// Each read walks all children through GetBounds.
    /// </summary>
    public float Height {
        get {
            return GetBounds().size.y * transform.localScale.y;
        }
    }
    public float Width {
        get {
            return GetBounds().size.x * transform.localScale.x;
        }
    }
    public bool IsPreset;
    /// <summary>
    /// The wireframe is built first so that _boundLinesParent exists before IsPreset hides it.
    /// </summary>
    void Start()
    {
        CreateBoundsRenderer();
        Outlineable = gameObject.AddComponent<EPOOutline.Outlinable>();
        int cnt = 0;
        foreach (var item in GetComponentsInChildren<Renderer>())
        {
            // Each renderer gets its own running index from cnt.
            var target = new EPOOutline.OutlineTarget(item, cnt++);
            target.SubmeshIndex = 0;
            Outlineable.TryAddTarget(target);
        }
        Outlineable.OutlineParameters.Color = new Color32(0x00, 215, 44, 255);
        Outlineable.OutlineParameters.BlurShift = 0f;
        Outlineable.OutlineParameters.DilateShift = 0.415f;
        // The outline starts off; other code has to enable the public Outlineable to show it.
        Outlineable.enabled = false;

        // Needs a parent transform, because the curtain copies the parent's forward direction.
        transform.forward = transform.parent.forward;

        if(IsPreset)
        {
            _boundLinesParent.SetActive(false);
        }
    }

    /// <summary>
    /// Merges bounds in each renderer's own space: localBounds for mesh renderers and
    /// sharedMesh.bounds for skinned ones. With no matching renderer it returns a zero-size box at
    /// the origin. As a side effect it records a non-1 X scale found on a skinned child.
    /// </summary>
    public  Bounds GetBounds()
    {
        bound = new Bounds();
        bool hasBound = false;
        if (GetComponentInChildren<MeshRenderer>())
        {
            foreach (var item in GetComponentsInChildren<MeshRenderer>())
            {
                if (!item.GetComponent<Furniture>()
                    && !item.gameObject.name.ToLower().Contains("shadow")
                    && !item.material.name.ToLower().Contains("shadow"))
                    EncapsulateBound(ref hasBound, item.localBounds);
            }
        }
        if (GetComponentInChildren<SkinnedMeshRenderer>())
        {
            foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (!item.GetComponent<Furniture>()&&!item.gameObject.name.ToLower().Contains("shadow")
                    && !item.material.name.ToLower().Contains("shadow"))
                {
                    if(item.transform.localScale.x != 1)
                    {
                        _scaled = true;
                        _scaledOffset = item.transform.localScale.x;
                    }
                    EncapsulateBound(ref hasBound, item.sharedMesh.bounds);
                }
            }
        }


        return bound;
    }

    /// <summary>
    /// The first accepted bound replaces the default instead of being merged, so the origin is not
    /// pulled in. For example, merging a unit box centred at (5,0,0) into the default would grow
    /// the X range to 0..5.5.
    /// </summary>
    private void EncapsulateBound(ref bool hasBound, Bounds b)
    {
        if (hasBound)
        {
            bound.Encapsulate(b);
        }
        else
        {
            bound = b;
            hasBound = true;
        }
    }

    /// <summary>
    /// Each call flips ActiveCondition, then plays the matching state directly and sets the
    /// "condition" integer. An Animator found by the search that includes inactive children is
    /// preferred.
    /// </summary>
    public void Interactive()
    {
        Debug.LogError("Interactive");
        if (ActiveCondition == 1)
        {
            ActiveCondition = 0;
        }
        else
        {
            ActiveCondition = 1;
        }
        if (GetComponentInChildren<Animator>(true) != null)
        {
            GetComponentInChildren<Animator>(true).Play(ActiveCondition == 1 ? "Open" : "Close");
            GetComponentInChildren<Animator>(true).SetInteger("condition", ActiveCondition);
        }
        else if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().Play(ActiveCondition == 1 ? "Open" : "Close");
            GetComponent<Animator>().SetInteger("condition", ActiveCondition);
        }
    }

    public void OnSelect()
    {
        if (_boundLinesParent != null)
        {
            _boundLinesParent.SetActive(true);
        }
    }

    public void OnDisselect()
    {
        if (_boundLinesParent != null)
        {
            _boundLinesParent.SetActive(false);
        }
    }
    /// <summary>
    /// Removes an earlier "Bounds Lines" child, then detaches the object and resets its position,
    /// rotation and scale. With the transform reset, the world-space renderer bounds match model
    /// space. The starting Bounds is centred at the origin with zero size, so the box always takes
    /// in the pivot.
    /// </summary>
    protected void CreateBoundsRenderer()
    {
        if (transform.Find("Bounds Lines")!= null)
        {
            GameObject.Destroy(transform.Find("Bounds Lines").gameObject);
        }

        var oldPos = transform.position;
        var oldScale = transform.localScale;
        var oldRot = transform.rotation;
        var oldParent = transform.parent;
        transform.SetParent(null);
        transform.position = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
        var childMeshFitlers = GetComponentsInChildren<MeshRenderer>();

        Bounds totalMeshFilterBounds = new Bounds();
        if (GetComponentInChildren<MeshRenderer>())
        {
            foreach (var item in GetComponentsInChildren<MeshRenderer>())
            {
                if (!item.GetComponent<Furniture>()
                    && !item.gameObject.name.ToLower().Contains("shadow")
                    && !item.material.name.ToLower().Contains("shadow"))
                    totalMeshFilterBounds.Encapsulate(item.bounds);
            }
        }
        if (GetComponentInChildren<SkinnedMeshRenderer>())
        {
            foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (!item.GetComponent<Furniture>()
                    && !item.gameObject.name.ToLower().Contains("shadow")
                    && !item.material.name.ToLower().Contains("shadow"))
                    totalMeshFilterBounds.Encapsulate(item.bounds);
            }
        }


        _totalMeshFilterBounds = totalMeshFilterBounds;

		Vector3 extents = Math3d.SideMultiplication(totalMeshFilterBounds.extents, Vector3.one);
		Vector3 center = totalMeshFilterBounds.center;
        // When a BoxCollider is present, its centre and half-size replace the renderer-derived
        // box.
        if (gameObject.GetComponent<BoxCollider>() != null)
        {
			center = gameObject.GetComponent<BoxCollider>().center;
            extents = gameObject.GetComponent<BoxCollider>().size / 2;
        }
        Debug.Log(name + ":" + totalMeshFilterBounds.size);
        var maxExtent = Math.Max(totalMeshFilterBounds.extents.x, totalMeshFilterBounds.extents.z);
        // The holder sits at the box centre in local space, so the edges only need ±extents
        // offsets.
        _boundLinesParent = new GameObject("Bounds Lines");
        _boundLinesParent.transform.SetParent(transform);
        _boundLinesParent.transform.localRotation = Quaternion.identity;
        _boundLinesParent.transform.localPosition = center;
        _boundLinesParent.transform.localScale = Vector3.one;

        // Parent, position and scale are put back only after the holder has been parented, so the
        // holder keeps the local placement set above.
        transform.SetParent(oldParent);
        transform.position = oldPos;
        transform.localScale = oldScale;


        // Twelve calls draw the twelve edges of the box, each joining two corners that differ in
        // one axis sign.
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, -extents.y, -extents.z), new Vector3(extents.x, -extents.y, -extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, -extents.y, -extents.z), new Vector3(-extents.x, -extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, -extents.y, -extents.z), new Vector3(-extents.x, extents.y, -extents.z));

        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, extents.y, -extents.z), new Vector3(extents.x, extents.y, -extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, extents.y, -extents.z), new Vector3(-extents.x, extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(extents.x, extents.y, -extents.z), new Vector3(extents.x, extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(extents.x, -extents.y, -extents.z), new Vector3(extents.x, extents.y, -extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(extents.x, -extents.y, extents.z), new Vector3(extents.x, extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, -extents.y, extents.z), new Vector3(-extents.x, extents.y, extents.z));

        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, extents.y, extents.z), new Vector3(extents.x, extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(-extents.x, -extents.y, extents.z), new Vector3(extents.x, -extents.y, extents.z));
        CreateBoundLine(_boundLinesParent.transform, new Vector3(extents.x, -extents.y, -extents.z), new Vector3(extents.x, -extents.y, extents.z));
    }
    /// <summary>
    /// Lines use local space so they move, turn and scale with the curtain. Each line loads the
    /// BlueLineRender material from Resources and is 0.025 units wide at both ends.
    /// </summary>
    protected void CreateBoundLine(Transform parent, Vector3 vertex1, Vector3 vertex2)
    {
        var lineParentGO = new GameObject("line");
        lineParentGO.transform.SetParent(parent);
        lineParentGO.transform.localScale = Vector3.one;
        lineParentGO.transform.localRotation = Quaternion.identity;
        lineParentGO.transform.localPosition = Vector3.zero;
        var line = lineParentGO.AddComponent<LineRenderer>();
        line.material = Resources.Load("Materials/BlueLineRender") as Material;
        line.useWorldSpace = false;
        line.startWidth = 0.025f;
        line.endWidth = 0.025f;
        line.SetPosition(0, vertex1);
        line.SetPosition(1, vertex2);
    }
}
