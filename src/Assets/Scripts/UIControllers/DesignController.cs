/*
 * Builds room fittings for the flat being designed and drives the pricing and layout UI around
 * them. For bathrooms, GenFalseCeiling tiles a prefab under the ceiling, trims each tile to the
 * ceiling outline with a CSG intersection, and splits the result per triangle through
 * GenerateBarycentric. GenGroundLine puts a line prefab at the foot of each wall that reaches the
 * floor, and ToggleGroundLine builds or clears those lines with their outline targets. Pricing
 * fills the shared Pricings list from the furniture in every room, then Accounting totals it. Most
 * UI changes are made on both dv and dlc.dlv so the two views stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Parabox.CSG;


public partial class DesignController : Controller
{
    public bool Movement3DShowWallHiden = true;

    bool ShowIU = true;
    int BottomHeight = 1;
    Vector3 Camera3DPosition = Vector3.zero;

    public DesignStepEnum DesignStep = DesignStepEnum.Style;
    public RoomStepEnum RoomStep = RoomStepEnum.Style;
    public ApplyWayEnum ApplyWay = ApplyWayEnum.None;

    PlaceMethod currentFloorPattern = PlaceMethod.parallelHorizontal;

    public List<GameObject> Ceilings = new List<GameObject>();

    public List<Room> GroupedRooms = new List<Room>();
    /// <summary>
    /// One entry per distinct furniture name, matched by ItemID across calls to Pricing; nothing in
    /// this class removes entries.
    /// </summary>
    public List<PricingList> Pricings = new List<PricingList>();

    public bool IsShowFeatureWallMegAgain = true;
    public bool IsShowBathroomPatternMegAgain = true;
    public bool IsShowKitchenPatternMegAgain = true;

    public bool DoorAdjWallState = true;

    bool isFirstTimeWatchFlat = true;

    Vector3 CameraArrayPos = Vector3.zero;
    Vector3 cam2dPosition = Vector3.zero;

    public List<GameObject> uselessPart = new List<GameObject>();

    /// <summary>
    /// The isToile argument is overwritten from the room type. width and height are in thousandths
    /// of a scene unit (300 gives 0.3). Yields once before its raycast.
    /// </summary>
    public IEnumerator GenFalseCeiling(bool isToile = false, float width = 300, float height = 300)
    {
        // Only bathrooms get the tiled ceiling; every other room type is handed to
        // CreateLivingFalseCeiling and the coroutine ends there.
        if(CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom)
        {
            isToile = true;
        }
        else
        {
            isToile = false;
        }
        yield return null;
        // Casts straight up from the first floor object and hits only the Ceiling layer, so a
        // ceiling collider must lie above that floor.
        int layerMask = 1 << Layers.Ceiling;
        RaycastHit hit;
        Physics.Raycast(CurrentRoom.FloorList[0].ByObject.transform.position, Vector3.up, out hit, Mathf.Infinity, layerMask);
        Debug.Log(hit.collider.gameObject.name);
        GameObject go = hit.collider.gameObject;
        float actualWidth,actualHeigth;
        if (isToile == false)
        {
            CreateLivingFalseCeiling(go, width);
            yield break;
        }
        // Renderer bounds are a world-space box: W is its x extent and H its z extent. Tiling
        // starts at the negative half of each.
        Bounds bounds = go.GetComponent<MeshRenderer>().bounds;
        Vector3 C = bounds.center;
        float W = bounds.size.x;
        float H = bounds.size.z;
        Debug.Log(W.ToString() + " / " + H.ToString());
        float start1 = 0 - (W / 2);        float start2 = 0 - (H / 2);        float start2temp = start2;
        if(isToile == true)
        {
            // Tiles become strips that span the full short side. With W=3, H=2 and width=300,
            // w=0.3 and h=2, giving 0.3-wide strips laid along x.
            if (W > H)
            {
                actualWidth = width;
                actualHeigth = H*1000;
            }
            else
            {
                actualWidth = W * 1000;
                actualHeigth = width;
            }
        }
        else
        {
            actualWidth = width;
            actualHeigth = height;
        }
        float w = actualWidth / 1000.0f;        float h = actualHeigth / 1000.0f;

        Transform wallTemp = go.transform;
        // The parent is made once per room, 0.25 below the ceiling centre and parented to the
        // ceiling. A later call destroys its old tiles and reuses it.
        if (CurrentRoom.FalseCeilingParent == null)
        {
            GameObject FalseCeilingGroup = new GameObject("FalseCeilingParent");
            FalseCeilingGroup.transform.position = new Vector3(C.x, C.y - 0.25f, C.z);
            FalseCeilingGroup.transform.parent = wallTemp;
            FalseCeilingGroup.layer = 11;
            CurrentRoom.FalseCeilingParent = FalseCeilingGroup;
        }
        else
        {
            foreach (Transform temp in CurrentRoom.FalseCeilingParent.transform)
            {
                Destroy(temp.gameObject);
            }
        }
        // A temporary copy of the ceiling's collider mesh, lowered by the same 0.25. It gets its
        // own collider so OverlapBox can find it, and it is destroyed at the end.
        GameObject floorReference = new GameObject();
        floorReference.AddComponent<MeshFilter>().sharedMesh = go.GetComponent<MeshCollider>().sharedMesh;
        floorReference.AddComponent<MeshRenderer>().sharedMaterials = go.GetComponent<MeshRenderer>().materials;
        floorReference.transform.position = wallTemp.transform.position;
        floorReference.transform.localScale = wallTemp.transform.localScale;
        floorReference.transform.position -= new Vector3(0,0.25f,0);
        floorReference.transform.rotation = wallTemp.transform.rotation;
        floorReference.GetComponent<MeshRenderer>().enabled = true;
        floorReference.AddComponent<MeshCollider>();
        // wOffset centres each tile on its start position. gap leaves a 0.0025 seam between tiles.
        float wOffset = w / 2;        int d = 0;
        float gap = 0.0025f;
        GameObject prefabActual = Resources.Load<GameObject>("Prefabs/3DModels/FalseCeiling");
        // Both loops run one tile past the far edge so the border is covered. With W=3 and w=0.3,
        // starts go -1.5, -1.1975, … up to 1.525, which is 11 columns. The last one falls outside
        // and is dropped by the overlap test.
        prefabActual.layer = 11;        for (start2 = start2temp; start2 <= H / 2 + h; start2 += h + gap) 
        {
            for (float start1Temp = start1; start1Temp <= W / 2 + w; start1Temp += w + gap) 
            {
                d++;
                GameObject ins;                ins = Instantiate(prefabActual, CurrentRoom.FalseCeilingParent.transform);
                ins.name = "f" + d.ToString();
                ins.transform.localScale = new Vector3(w, ins.transform.localScale.y, h);
                ins.transform.localPosition = new Vector3(start1Temp + wOffset, 0, start2 + h / 2);
                // Box height is forced to 2 units so the thin tile still meets the lowered
                // reference copy.
                Vector3 extents = ins.transform.localScale / 2f;
                extents.y = 1;
                Collider[] hitColliders = Physics.OverlapBox(ins.transform.position, extents, ins.transform.rotation);
                int i = 0;                bool isoverlap = false;
                while (i < hitColliders.Length)
                {
                    if (hitColliders[i].gameObject == floorReference)
                    {
                        isoverlap = true;
                        break;
                    }
                    i++;
                }

                // A tile that does not touch the ceiling copy is removed, and d is stepped back so
                // the kept tiles stay numbered f1, f2, … without gaps.
                if (!isoverlap)
                {
                    Destroy(ins);
                    d--;
                    continue;
                }

                try
                {
                    // Parabox.CSG intersection cuts the tile to the ceiling outline. The result
                    // goes on a new object with the tile's material on every submesh, is converted
                    // per triangle, and replaces the uncut tile.
                    var boolMesh = Boolean.Intersect(floorReference, ins);
                    GameObject obj3 = new GameObject();
                    obj3.layer = 11;
                    obj3.AddComponent<MeshFilter>().sharedMesh = boolMesh.mesh;
                    obj3.GetComponent<MeshFilter>().sharedMesh.RecalculateNormals();
                    obj3.GetComponent<MeshFilter>().sharedMesh.RecalculateTangents();
                    Material[] materials = new Material[boolMesh.materials.Count];
                    for (int index = 0; index < materials.Length; index++)
                    {
                        materials[index] = ins.GetComponent<MeshRenderer>().material;
                    }
                    obj3.AddComponent<MeshRenderer>().sharedMaterials = materials;
                    GenerateBarycentric(obj3, ins.GetComponent<MeshRenderer>().material);

                    obj3.transform.parent = CurrentRoom.FalseCeilingParent.transform;
                    Destroy(ins);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
        }
        // Reuses any Outlinable already on the parent. Its target is submesh 0 of the first
        // ceiling's renderer.
        Outlinable outlinable;
        if (CurrentRoom.FalseCeilingParent.GetComponent<Outlinable>())
        {
            outlinable = CurrentRoom.FalseCeilingParent.GetComponent<Outlinable>();
        }
        else
        {
            outlinable = CurrentRoom.FalseCeilingParent.AddComponent<Outlinable>();
        }
        OutlineTarget targetTemp = new OutlineTarget(CurrentRoom.CeilingList[0].ByObject.GetComponent<MeshRenderer>(), 0);
        targetTemp.SubmeshIndex = 0;
        outlinable.TryAddTarget(targetTemp);
        outlinable.enabled = true;
        SoundManager.Instance.ApplySound();
        Destroy(floorReference);
    }

    /// <summary>
    /// Gives every triangle corner its own vertex so each can carry a distinct colour.
    /// Mesh.triangles merges all submeshes, so the new mesh has a single submesh. A quad with 4
    /// vertices and 6 indices becomes 6 vertices with indices 0..5. The source needs normals and
    /// UVs for every vertex. mat is not read.
    /// </summary>
    void GenerateBarycentric(GameObject go, Material mat)
    {
        // Get the original mesh from the gameObject's MeshFilter.
        Mesh meshFilter =  go.GetComponent<MeshFilter>().sharedMesh;
        if (meshFilter == null) { return; }

        // Get the triangle vertex indices from the sharedMesh.
        int[] triangles = meshFilter.triangles;

        // Determine the total number of vertices needed to create the barycentric mesh.
        int vertCount = triangles.Length;

        // Get the original vertex attributes from the sharedMesh.
        Vector3[] origVerts = meshFilter.vertices;
        Vector3[] origNormals = meshFilter.normals;
        Vector2[] origUVs = meshFilter.uv;

        // Create new attribute arrays to be used by the new barycentric mesh.
        Vector3[] verts = new Vector3[vertCount];
        Vector3[] normals = new Vector3[vertCount];
        Vector2[] uvs = new Vector2[vertCount];
        Color[] baryCoords = new Color[vertCount];

        // Loop through each triangle and set the barycentric coordinate as a vertex color.
        for (int i = 0; i < vertCount; i++)
        {
            verts[i] = origVerts[triangles[i]];
            normals[i] = origNormals[triangles[i]];
            uvs[i] = origUVs[triangles[i]];
            // Corners 0, 1 and 2 of each triangle get red, green and blue in that order, so a
            // shader can tell from vertex colour which corner a vertex is.
            baryCoords[i] = i % 3 == 0 ? new Color(1f, 0f, 0f, 0f) : i % 3 == 1 ? new Color(0f, 1f, 0f, 0f) : new Color(0f, 0f, 1f, 0f);
            // Reuses the copied index array as the identity list, since vertex i is now corner i.
            triangles[i] = i;
        }

        // Build the barycentric mesh and assign it to the gameObject's MeshFilter.
        Mesh barycentricMesh = new Mesh();
        barycentricMesh.Clear();
        barycentricMesh.vertices = verts;
        barycentricMesh.triangles = triangles;
        barycentricMesh.normals = normals;
        barycentricMesh.colors = baryCoords;
        barycentricMesh.uv = uvs;
        go.GetComponent<MeshFilter>().sharedMesh = barycentricMesh;
    }


    #region 地板線
    /// <summary>
    /// Showing rebuilds the lines and then registers every child renderer of each room's line
    /// parent as an outline target. Hiding switches the outline off and destroys the lines but
    /// keeps the parent. Hiding expects an Outlinable already added by a show, and only the hide
    /// branch clears old lines.
    /// </summary>
    public void ToggleGroundLine(bool show)
    {
        if (show)
        {
            GenGroundLine();
            foreach (Room room in CurrentFlat.RoomList)
            {
                if (room.GroudLineParent != null)
                {
                    Outlinable outlinable;
                    if (room.GroudLineParent.GetComponent<Outlinable>())
                    {
                        outlinable = room.GroudLineParent.GetComponent<Outlinable>();
                    }
                    else
                    {
                        outlinable = room.GroudLineParent.AddComponent<Outlinable>();
                    }
                    int i = 0;
                    foreach (MeshRenderer child in room.GroudLineParent.GetComponentsInChildren<MeshRenderer>())
                    {
                        OutlineTarget targetTemp2 = new OutlineTarget(child, i++);
                        targetTemp2.SubmeshIndex = 0;
                        outlinable.TryAddTarget(targetTemp2);
                    }
                    outlinable.enabled = true;
                }
            }
        }
        else
        {
            foreach (Room room in CurrentFlat.RoomList)
            {
                if (room.GroudLineParent != null)
                {
                    room.GroudLineParent.GetComponent<Outlinable>().enabled = false;
                    foreach (Transform temp in room.GroudLineParent.transform)
                    {
                        Destroy(temp.gameObject);
                    }
                }
            }
        }
        return;
    }
    /// <summary>
    /// mat names a material under Resources/Prefabs/GroudLine/Material. It is loaded again for each
    /// line and set through Renderer.material, which gives each renderer its own instance.
    /// </summary>
    public void UpdateGroudLineMaterial(string mat)
    {
        foreach (Room temp in CurrentFlat.RoomList)
        {
            if (temp.GroudLineParent != null)
            {
                foreach (Transform temp1 in temp.GroudLineParent.transform)
                {
                    temp1.GetComponentInChildren<Renderer>().material = Resources.Load<Material>("Prefabs/GroudLine/Material/" + mat);
                }
            }
        }
    }
    /// <summary>
    /// Calls dlc first and then, in the else branch, Window.SelectedWindow with the same LCR value.
    /// A window must be selected.
    /// </summary>
    public void SetCurtainMountPoint(int LCR)
    {
        dlc.SetCurtainMountPoint(LCR);
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
        }
        else
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
            Window.SelectedWindow.SetCurtainMountPoint(LCR);
        }

        return;
    }

    /// <summary>
    /// Mirrors SetCurtainMountPoint. In the else branch it also closes the curtain panel after the
    /// removal.
    /// </summary>
    public void RemoveCurtain()
    {
        dlc.RemoveCurtain();
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
        }
        else
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
            Window.SelectedWindow.RemoveCurtain();
            dv.CurtainPanel.gameObject.SetActive(false);
        }

        return;
    }
    /// <summary>
    /// Same pattern as SetCurtainMountPoint, forwarding ActiveCurtain to dlc and the selected
    /// window.
    /// </summary>
    public void ActiveCurtain()
    {
        dlc.ActiveCurtain();
        if (Window.SelectedWindow.FurnitureGroup.childCount < 0)
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(true);
        }
        else
        {
            dv.CurtainPanel.Find("FailMeg").gameObject.SetActive(false);
            Window.SelectedWindow.ActiveCurtain();
        }

        return;
    }

    /// <summary>
    /// false hides the price highlights and windows on both views. true walks the furniture of
    /// every room, matching on the furniture object's name against ItemID.
    /// </summary>
    public void Pricing(bool state)
    {
        if (state == false)
        {
            dv.PriceBtn.transform.Find("highlight").gameObject.SetActive(false);
            dlc.dlv.PriceBtn.transform.Find("highlight").gameObject.SetActive(false);

            dv.PricingWindow.gameObject.SetActive(false);
            dlc.dlv.PricingWindow.gameObject.SetActive(false);
            return;
        }
        foreach (Room temp in CurrentFlat.RoomList)
        {
            foreach (Furniture fu in temp.GetFurntiureList())
            {
                PricingList temp1 = null;
                foreach (PricingList p in Pricings)
                {
                    // Every entry with that ItemID is bumped, not only the first.
                    if (p.ItemID == fu.name)
                    {
                        temp1 = p;
                        p.AddTempOne();
                    }
                }
                if (temp1 == null)
                {
                    // Furniture with no FurnitureData whose FileID matches is left out.
                    // float.Parse throws if the stored price is not numeric.
                    FurnitureData fd = GetComponent<MainController>().GetFurnitureData().Find(x => x.FileID == fu.name);
                    if (fd!=null)
                    {
                        // Each new entry gets a row on both views, from two row prefabs, and keeps
                        // both transforms.
                        GameObject P_Temp = Instantiate(GetDesignModle().FurniturePricingList_port, dv.PricingWindow.GetComponentInChildren<ScrollRect>().content);
                        GameObject P_Temp1 = Instantiate(GetDesignModle().FurniturePricingList, dlc.dlv.PricingWindow.GetComponentInChildren<ScrollRect>().content);
                        Pricings.Add(new PricingList(fu.name, fd.FurnitureName, fd.icon, float.Parse(fd.price), P_Temp.transform, P_Temp1.transform));
                    }
                    
                }
            }
        }
        Accounting();
        dv.PricingWindow.gameObject.SetActive(true);
        dlc.dlv.PricingWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sums each entry's own total and subtracts the discount typed on dv, counting unparseable
    /// text as 0, then floors at 0. Entries of 1200 and 800 with discount 500 show 1500; with
    /// discount 2500 they show 0.
    /// </summary>
    public void Accounting()
    {
        float T = 0;

        Text t = dv.PricingWindow.Find("TotalPricePanel/Price").GetComponent<Text>();
        Text t1 = dlc.dlv.PricingWindow.Find("TotalPricePanel/Price").GetComponent<Text>();
        foreach (PricingList p in Pricings)
        {
            T += p.Accounting();
        }
        float D;
        if (!float.TryParse(dv.PricingWindow.Find("DiscountPanel/DiscountIF").GetComponent<InputField>().text, out D))
        {
            D = 0;
        }
        T -= D;
        if (T < 0)
        {
            T = 0;
        }
        t.text = T.ToString();
        t1.text = t.text;

        dv.PriceBtn.transform.Find("highlight").gameObject.SetActive(true);
        dlc.dlv.PriceBtn.transform.Find("highlight").gameObject.SetActive(true);
    }

    /// <summary>
    /// Kitchens and bathrooms get no line, and each other room gets its line parent once. For each
    /// wall, the world bounds of all its renderers are merged; the wall needs at least one
    /// renderer.
    /// </summary>
    public void GenGroundLine()
    {
        foreach (Room temp in CurrentFlat.RoomList)
        {
            if (temp.RoomType == Room.RoomTypeEnum.Kitchen || temp.RoomType == Room.RoomTypeEnum.Bathroom)
            {
                continue;
            }
            if(temp.GroudLineParent == null)
            {
                GameObject GroundLine = new GameObject("GroudLineParent");
                temp.GroudLineParent = GroundLine;
            }
            foreach (Wall t in temp.WallList)
            {
                Renderer[] rs = t.ByObject.GetComponentsInChildren<Renderer>();
                Bounds allrbsBounds = rs[0].bounds;
                for (int i = 1; i < rs.Length; i++)
                {
                    allrbsBounds.Encapsulate(rs[i].bounds);
                }

                // Yaw-rotating the box size puts the wall's run on x. For a 90° wall, a size of
                // (0,_,4) becomes (4,_,0). A component can come out negative, hence Mathf.Abs on
                // the scale.
                Vector3 size = Quaternion.Euler(0, t.ByObject.transform.localEulerAngles.y, 0) * allrbsBounds.size;
                Vector3 center = Quaternion.Euler(0, t.ByObject.transform.localEulerAngles.y, 0) * allrbsBounds.center;
                // Yaw leaves y unchanged, so this tests the box's world bottom. Only walls
                // reaching within 0.1 of the floor get a line.
                if (center.y - (size.y/2) <= 0.1)
                {
                    GameObject GroundLine = Instantiate(Resources.Load<GameObject>("Prefabs/3DModels/GroudLine"));
                    GroundLine.transform.localScale = new Vector3(Mathf.Abs(size.x),1,1);
                    Vector3 temppos = t.wallRef.transform.position;
                    temppos.y = 0;
                    Debug.Log(t.ByObject.name + " "+center.ToString());
                    GroundLine.transform.localRotation = t.wallRef.transform.rotation;
                    GroundLine.transform.position = temppos;
                    GroundLine.transform.SetParent(t.ByObject.transform);


                    // A temporary copy of the wall's collider mesh is posed like the wall, without
                    // its scale. Its local bounds give the mesh centre and, after undoing the x
                    // tilt, the thickness on z.
                    GameObject floorReference = new GameObject();
                    floorReference.AddComponent<MeshFilter>().sharedMesh = t.ByObject.GetComponent<MeshCollider>().sharedMesh;
                    floorReference.AddComponent<MeshRenderer>().sharedMaterials = t.ByObject.GetComponent<MeshRenderer>().materials;
                    floorReference.transform.position = t.ByObject.transform.position;
                    floorReference.GetComponent<MeshRenderer>().enabled = true;
                    floorReference.AddComponent<MeshCollider>();
                    Mesh mesh = floorReference.GetComponent<MeshFilter>().mesh;
                    Bounds newSize = mesh.bounds;
                    floorReference.transform.rotation = t.ByObject.transform.rotation;
                    Vector3 newCenter = newSize.center;
                    size = Quaternion.Euler(t.ByObject.transform.eulerAngles.x, 0, 0) * newSize.size;

                    Vector3 normal = t.HitData.normal;
                    float dz = Mathf.Abs(size.z);
                    float dxy = dz;
                    // Moves the line half the wall thickness along the stored hit normal, onto the
                    // wall face. A 0.2-thick wall shifts it 0.1.
                    Vector3 fixedPosOffset = normal * (dxy / 2);


                    GroundLine.transform.parent = null;
                    GroundLine.transform.position = floorReference.transform.TransformPoint(newCenter)+ fixedPosOffset;

                    // Pins the line to floor height before parenting it under the room's line
                    // parent.
                    Vector3 GroundLinetemppos = GroundLine.transform.position;
                    GroundLinetemppos.y = 0;
                    GroundLine.transform.position = GroundLinetemppos;

                    Destroy(floorReference);
                    GroundLine.transform.parent = temp.GroudLineParent.transform;
                }
            }
        }
        SoundManager.Instance.ApplySound();
    }
    #endregion
    /// <summary>
    /// Clears the saved camera positions. Flat data is loaded unless MainController's
    /// DesigningLogin flag is set; in that case the flag is only cleared, so the next activation
    /// loads.
    /// </summary>
    public override void OnActive()
    {
        base.OnActive();
        CameraArrayPos = Vector3.zero; cam2dPosition = Vector3.zero;
        if (!GetComponent<MainController>().DesigningLogin)
        {
            StartCoroutine(FillFlatData());
        }
        else
        {
            GetComponent<MainController>().DesigningLogin = false;
        }
        if (dlc.dlv.MinimapView != null)
        {
            dlc.dlv.MinimapView.gameObject.SetActive(true);
            dlc.dlv.OpenMinimapBtn.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Waits one second before the orientation check.
    /// </summary>
    public override IEnumerator OrientationChangeBuffer()
    {
        yield return new WaitForSeconds(1);
        OrientationCheck();
    }


    /// <summary>
    /// Always selects Landscape. Any exception, such as an unassigned view, is swallowed.
    /// </summary>
    public override void OrientationCheck()
    {
        //會進來決定最先的版面方向
        try
        {
            dv.Portrait.gameObject.SetActive(false);
            dv.Landscape.gameObject.SetActive(true);
        }
        catch
        {
           
        }
    }

    /// <summary>
    /// Blocks input for one second while several panels on both views are moved back to x = 0 with
    /// their y kept. MaterialBottomSelector instead takes its y from BottomPivot_under. Then the
    /// layout is refreshed, input unblocked and the quit message hidden.
    /// </summary>
    public IEnumerator WaitToChangeLayoutUI()
    {
        dv.BlockPanel.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        dlc.dlv.ConfirmQuitMeg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dlc.dlv.ConfirmQuitMeg.GetComponent<RectTransform>().anchoredPosition.y);
        dv.ConfirmQuitMeg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dv.ConfirmQuitMeg.GetComponent<RectTransform>().anchoredPosition.y);
        dlc.dlv.MaterialInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dlc.dlv.MaterialInfo.GetComponent<RectTransform>().anchoredPosition.y);
        dv.MaterialInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dv.MaterialInfo.GetComponent<RectTransform>().anchoredPosition.y);
        dlc.dlv.ApplyMatToOtherRoomPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dlc.dlv.ApplyMatToOtherRoomPanel.GetComponent<RectTransform>().anchoredPosition.y);
        dv.ApplyMatToOtherRoomPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dv.ApplyMatToOtherRoomPanel.GetComponent<RectTransform>().anchoredPosition.y);
        dv.MaterialBottomSelector.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dv.BottomPivot_under.GetComponent<RectTransform>().anchoredPosition.y);
        dv.CameraBottomSelector.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, dv.CameraBottomSelector.GetComponent<RectTransform>().anchoredPosition.y);

        UpdateUIPattern(false, false);
        dv.BlockPanel.gameObject.SetActive(false);
        SetConfirmQuitMeg(false);
    }

    /// <summary>
    /// Shows the blocking panel for one second, then removes it.
    /// </summary>
    public IEnumerator SetBufferBlock()
    {
        dv.BlockPanel.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        dv.BlockPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the message on both views; nothing in this class hides it again.
    /// </summary>
    public void ToggleHitWallMeg()
    {
        dv.HitWallMeg.gameObject.SetActive(true);
        dlc.dlv.HitWallMeg.gameObject.SetActive(true);
    }

    public void ToggleHitOuterMeg()
    {
        dv.HitOuterMeg.gameObject.SetActive(true);
        dlc.dlv.HitOuterMeg.gameObject.SetActive(true);
    }

    public void ToggleHitWindowMeg()
    {
        dv.HitWindowMeg.gameObject.SetActive(true);
        dlc.dlv.HitWindowMeg.gameObject.SetActive(true);
    }
    /// <summary>
    /// Direct cast of the controller's data, which throws InvalidCastException if _myData is not a
    /// DesignModel.
    /// </summary>
    public DesignModel GetDesignModle()
    {
        return (DesignModel)_myData;
    }
}
