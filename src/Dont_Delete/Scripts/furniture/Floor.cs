/*
 * Wraps one material slot of a floor object's MeshRenderer and remembers its original material,
 * its bounds and its upward-facing area, all captured at construction. The slot can be covered in
 * one of two ways. PaintMaterial swaps in a single material, downloading it as an asset bundle on
 * first use and caching it on the MaterialData. GenFloor lays a grid of tile objects under a
 * "FloorParent" child, in plain, staggered, random or rotated rows, and when no ITC_FloorSelector
 * instance exists it clips the tiles to the floor with a CSG intersection and rebuilds them with
 * per-corner barycentric colours. Both coroutines toggle the DesignController loading panel and
 * lean on MainController, both found on "ControllerContainer", to run downloads and per-floor
 * generation.
 */
using Newtonsoft.Json;
using Parabox.CSG;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using Material = UnityEngine.Material;
public class Floor : FlatStructure
{
    /// <summary>
    /// World-space centre of the renderer bounds, taken once in the constructor.
    /// </summary>
    public Vector3 Center;
    /// <summary>
    /// Only ever added to by GetArea and never reset, so each extra GetArea call adds the same
    /// total again.
    /// </summary>
    public float Area;
    /// <summary>
    /// Leaves every field at its default; GetArea and the coroutines need ByObject set before use.
    /// </summary>
    public Floor() { }
    /// <summary>
    /// A materialIndex equal to the material count is pulled back by one (3 materials, index 3
    /// becomes 2); larger values are not adjusted.
    /// </summary>
    public Floor(GameObject gameobject, int materialIndex)
    {
        ByObject = gameobject;
        MaterialIndex = materialIndex;
        OriginMaterials = ByObject.GetComponent<MeshRenderer>().materials;

        if (materialIndex == OriginMaterials.Length)
        {
            MaterialIndex--;
        }
        // Kept so GenFloor can put this slot back to its starting material before laying tiles
        // over it.
        OriginMaterial = OriginMaterials[MaterialIndex];

        Renderer r = ByObject.GetComponent<Renderer>();
        // World-space bounds at construction; later moves of the object do not update MyBounds or
        // Center.
        MyBounds = r.bounds;
        Center = r.bounds.center;
        Debug.Log(this.ByObject.name + " Floor size --- " + r.bounds.size.ToString());
        // Needs a MeshCollider with a sharedMesh on ByObject.
        GetArea();
    }

    #region Painting
    /// <summary>
    /// Sets the same MaterialData on every floor in list, but only this instance has its tiling
    /// state and tile container cleared.
    /// </summary>
    public IEnumerator PaintMaterial(MaterialData md, List<Floor> list)
    {
        GameObject.Find("ControllerContainer").
             GetComponent<DesignController>().SetLoadingPanel(true, "Material");
        // Clearing these makes the next GenFloor see a change and rebuild, even with the same data
        // and pattern as before.
        this.FloorDataUsing = null;
        this.FloorPattern = PlaceMethod.Null;
        if (MaterialObject)
        {
            MonoBehaviour.Destroy(MaterialObject);
        }
        this.Type = "material";
        yield return new WaitForSeconds(0.1f);
        // Downloads only when the MaterialData has no cached material; once md.mat is set, later
        // calls skip straight to applying it.
        if (md.mat == null)
        {
            WWWForm downloadForm = new();

            JSONObject bodyJson = new();
            bodyJson.Add("fileId", md.FileID);

            // The JSON body with fileId replaces the empty form body through the raw upload
            // handler.
            UnityWebRequest BundleRequest = UnityWebRequest.Post(md.FileURL, downloadForm);
            UploadHandlerRaw uploadHandlerRaw = new(System.Text.Encoding.UTF8.GetBytes(bodyJson.ToString()));
            uploadHandlerRaw.contentType = "application/json";
            BundleRequest.uploadHandler = uploadHandlerRaw;
            BundleRequest.SetRequestHeader("Content-Type", "application/json");

            yield return BundleRequest.SendWebRequest();

            // On failure the panel is hidden and the coroutine stops without touching any floor's
            // materials.
            if (BundleRequest.isNetworkError || BundleRequest.isHttpError)
            {
                Debug.Log("can't download the Prefab " + md.FileID);
                GameObject.Find("ControllerContainer").
                    GetComponent<DesignController>().SetLoadingPanel(false, "Material");
                yield break;
            }

            if (BundleRequest.downloadHandler.data != null)
            {
                AssetBundle assetbundle = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);
                BundleRequest.downloadHandler.Dispose();
                BundleRequest.Dispose();

                string[] AssetNames = assetbundle.GetAllAssetNames();
                // Only the first asset in the bundle is loaded, as a Material.
                Material LoadAsset = assetbundle.LoadAsset<Material>(AssetNames[0]);
                // Unload(false) frees the bundle but keeps the loaded material alive for reuse.
                assetbundle.Unload(false);

                LoadAsset.name = md.FileID;
                md.mat = LoadAsset;
            }
        }
        Debug.Log(md.mat.GetColor("_BaseColor"));
        // Each floor writes into its own MaterialIndex slot; the array must be assigned back
        // because the materials getter hands out a copy.
        foreach (var i in list)
        {
            i.MaterialUsing = md;
            Material[] mats = i.ByObject.GetComponent<MeshRenderer>().materials;
            mats[i.MaterialIndex] = md.mat;
            i.ByObject.GetComponent<MeshRenderer>().materials = mats;
        }
        GameObject.Find("ControllerContainer").
            GetComponent<DesignController>().SetLoadingPanel(false, "Material");
    }
    #endregion

    #region Gen Floor
    /// <summary>
    /// Waits one frame, makes sure the textures are downloaded once for the whole group, then
    /// starts GenFloor for each listed floor in parallel. The panel is hidden right after those
    /// coroutines are started, not when they finish.
    /// </summary>
    public IEnumerator GourpToGenFloor(FloorData floorData, PlaceMethod placeMethod, List<Floor> floorList)
    {
        yield return null;

        if (floorData != null)
        {
            GameObject.Find("ControllerContainer").
                GetComponent<DesignController>().SetLoadingPanel(true, "Material");
            if (!floorData.downloadedAll)
            {
                GameObject.Find("ControllerContainer").
                    GetComponent<MainController>().StartCoroutine(GameObject.Find("ControllerContainer").
                    GetComponent<MainController>().DownloadTilingTexture(floorData));

                // Polls every frame with no timeout, so generation only starts once the download
                // sets downloadedAll.
                yield return new WaitUntil(() => floorData.downloadedAll == true);
            }

            foreach (var i in floorList)
            {
                GameObject.Find("ControllerContainer").
                GetComponent<MainController>().StartCoroutine(i.GenFloor(floorData, placeMethod));
            }
        }

        GameObject.Find("ControllerContainer").
                GetComponent<DesignController>().SetLoadingPanel(false, "Material");
    }

    /// <summary>
    /// The callback runs at the end in every case, including a null floorData or an unchanged data
    /// and pattern pair.
    /// </summary>
    public IEnumerator GenFloor(FloorData floorData, PlaceMethod placeMethod, Action callback = null)
    {
        if (floorData != null)
        {
            if (GameObject.Find("ControllerContainer"))
            {
                GameObject.Find("ControllerContainer").
                    GetComponent<DesignController>().SetLoadingPanel(true, "Material");
            }

            // Rebuilds only when the data or the pattern differs from what is already laid;
            // PaintMaterial resets both fields to force a rebuild.
            if (this.FloorDataUsing != floorData || this.FloorPattern != placeMethod)
            {

                FloorDataUsing = floorData;
                FloorPattern = placeMethod;
                // Restores the original slot material under the tiles and drops any painted
                // material.
                Material[] mats = this.ByObject.GetComponent<MeshRenderer>().materials;
                mats[MaterialIndex] = OriginMaterial;
                ByObject.GetComponent<MeshRenderer>().materials = mats;
                MaterialUsing = null;
                Type = "floordata";
                if (!FloorDataUsing.downloadedAll)
                {
                    if (GameObject.Find("ControllerContainer"))
                    {
                        GameObject.Find("ControllerContainer")
                            .GetComponent<MainController>().
                            StartCoroutine(GameObject.Find("ControllerContainer").
                            GetComponent<MainController>().DownloadTilingTexture(FloorDataUsing));
                    }
                    yield return new WaitUntil(() => FloorDataUsing.downloadedAll == true);
                }
                var target = FloorDataUsing;
                Debug.Log("GenFloor() " + target);

                yield return null;
                bool Random = false;
                bool Stagger = false;
                bool UsingRotate = false;
                float rotate = 0;
                float Offset = 0f;

                // Staggered patterns shift each row by 0.18; vertical patterns rotate by 90 and
                // slope patterns by 45. Any value not listed, such as PlaceMethod.Null, leaves
                // every flag off and lays a plain grid.
                switch (placeMethod)
                {
                    case PlaceMethod.staggeredHorizontal:
                        Stagger = true;
                        Offset = 0.18f;
                        break;

                    case PlaceMethod.randomHorizontal:
                        Random = true;
                        break;
                    case PlaceMethod.parallelVertical:
                        rotate = 90;
                        UsingRotate = true;
                        break;

                    case PlaceMethod.staggeredVertical:
                        Stagger = true;
                        rotate = 90;
                        UsingRotate = true;
                        Offset = 0.18f;
                        break;

                    case PlaceMethod.randomVertical:
                        Random = true;
                        rotate = 90;
                        UsingRotate = true;
                        break;

                    case PlaceMethod.parallelSlope:
                        rotate = 45;
                        UsingRotate = true;
                        break;

                    case PlaceMethod.staggeredSlope:
                        Stagger = true;
                        rotate = 45;
                        UsingRotate = true;
                        Offset = 0.18f;
                        break;

                    case PlaceMethod.randomSlope:
                        Random = true;
                        rotate = 45;
                        UsingRotate = true;
                        break;

                }

                // Axis-aligned world bounds of the floor; x and z give the area the tile grid has
                // to cover.
                Bounds Test_bounds = ByObject.GetComponent<MeshRenderer>().bounds;
                Vector3 Test_centeralign_offset = Test_bounds.center;
                Debug.Log(Test_centeralign_offset);

                float fixWidedidth = Test_bounds.size.x;
                float fixHigheight = Test_bounds.size.z;
                Debug.Log(fixWidedidth + " / " + fixHigheight);

                float startDrawX = -(fixWidedidth / 2);
                float startDrawY = -(fixHigheight / 2);
                float CurrentHeight = startDrawY;

                // Tile size comes from the FloorData values divided by 1000, e.g. a width of 600
                // gives 0.6.
                var width = target.width / 1000f;
                var height = target.height / 1000f;
                Debug.Log("Width = " + fixWidedidth);
                Debug.Log("Height = " + fixHigheight);

                Transform FloorObject = ByObject.transform;
                GameObject matEmpty;
                // An existing FloorParent is reused and re-centred on the floor's x/z with y at 0.
                if (FloorObject.Find("FloorParent") == null)
                {
                    matEmpty = new GameObject("FloorParent");
                    matEmpty.transform.position = new Vector3(Test_centeralign_offset.x, 0, Test_centeralign_offset.z);
                    matEmpty.transform.parent = FloorObject;
                    this.MaterialObject = matEmpty;
                }
                else
                {
                    this.MaterialObject = FloorObject.Find("FloorParent").gameObject;
                    MaterialObject.transform.position = new Vector3(Test_centeralign_offset.x, 0, Test_centeralign_offset.z);
                }

                // Destroy is deferred to the end of the frame, so the old tiles can be removed
                // while iterating the transform.
                foreach (Transform cam in MaterialObject.transform)
                {
                    MonoBehaviour.Destroy(cam.gameObject);
                }

                // Reset so that only rotated patterns leave the container turned.
                MaterialObject.transform.eulerAngles = Vector3.zero;
                // A copy of the floor mesh, raised by 0.02, that serves as the CSG cutter and is
                // destroyed after the last row.
                GameObject TestCollider = new GameObject();
                TestCollider.AddComponent<MeshFilter>().sharedMesh = FloorObject.gameObject.GetComponent<MeshCollider>().sharedMesh;
                TestCollider.AddComponent<MeshRenderer>().sharedMaterials = FloorObject.gameObject.GetComponent<MeshRenderer>().materials;
                TestCollider.transform.position = FloorObject.transform.position;
                TestCollider.transform.localScale = FloorObject.transform.localScale;
                TestCollider.transform.position += new Vector3(0, 0.02f, 0);
                TestCollider.transform.rotation = FloorObject.transform.rotation;
                TestCollider.GetComponent<MeshRenderer>().enabled = true;
                TestCollider.AddComponent<MeshCollider>();
                // Builds the floor's four corners and a copy of them rotated by -rotate, then
                // takes the union bounds so the unrotated grid still covers the floor once turned.
                // With the bounds centre at the origin, a 4 by 2 floor rotated 90 gives a 2 by 4
                // copy and a 4 by 4 union. GetModelBounds needs AppConfig.Point to carry a
                // MeshRenderer.
                if (UsingRotate)
                {
                    Debug.Log("Create Rotate Floor");
                    GameObject FakeSetting = new GameObject("fakeflat");
                    GameObject FakeOrigin = new GameObject("fakeflatorigin");
                    FakeOrigin.transform.parent = FakeSetting.transform;
                    GameObject p1 = MonoBehaviour.Instantiate(AppConfig.Point, FakeOrigin.transform);
                    p1.transform.localPosition = new Vector3(-(fixWidedidth / 2 - Test_centeralign_offset.x), 0, -(fixHigheight / 2 - Test_centeralign_offset.z));
                    GameObject p2 = MonoBehaviour.Instantiate(AppConfig.Point, FakeOrigin.transform);
                    p2.transform.localPosition = new Vector3(-(fixWidedidth / 2 - Test_centeralign_offset.x), 0, (fixHigheight / 2 + Test_centeralign_offset.z));
                    GameObject p3 = MonoBehaviour.Instantiate(AppConfig.Point, FakeOrigin.transform);
                    p3.transform.localPosition = new Vector3((fixWidedidth / 2 + Test_centeralign_offset.x), 0, (fixHigheight / 2 + Test_centeralign_offset.z));
                    GameObject p4 = MonoBehaviour.Instantiate(AppConfig.Point, FakeOrigin.transform);
                    p4.transform.localPosition = new Vector3((fixWidedidth / 2 + Test_centeralign_offset.x), 0, -(fixHigheight / 2 - Test_centeralign_offset.z));
                    GameObject AfterRotate = MonoBehaviour.Instantiate(FakeOrigin, FakeSetting.transform);
                    AfterRotate.name = "fakeflatrotate";
                    AfterRotate.transform.localRotation = Quaternion.Euler(0, -rotate, 0);

                    Bounds RotateBounds = GetModelBounds(FakeSetting);

                    fixWidedidth = RotateBounds.size.x;
                    fixHigheight = RotateBounds.size.z;

                    MaterialObject.transform.position = (new Vector3(Test_centeralign_offset.x, 0, Test_centeralign_offset.z));
                    // Tiles are laid in FloorParent's local frame, so rotating the container
                    // rotates the whole grid.
                    MaterialObject.transform.rotation = Quaternion.Euler(0, -rotate, 0);

                    startDrawX = -(fixWidedidth / 2);
                    startDrawY = -(fixHigheight / 2);
                    CurrentHeight = startDrawY;
                    MonoBehaviour.Destroy(FakeSetting);

                }

                // Tiles are placed by their centres, so adding half a tile puts each tile's left
                // edge at startPosX.
                float HalfWidth = width / 2;
                int count = 0;
                // Gap left between neighbouring tiles on both axes.
                float diff = 0.0008f;
                float LastWidth = 0.0f;
                float LastWidth2 = 0.0f;
                float LastOffset = 0;
                int FloorCounter = 0;
                bool isEvenRow = false;

                // Candidate row offsets for random patterns, picked from below after each row.
                float[] BlockOffset = GetRandomRange(width);
                GameObject prefFloor = AppConfig.Floor;
                Debug.Log("Diffuse " + target.floorTexture.Count);
                Debug.Log("Normal_Map " + target.normalTexture.Count);

                // Both loops run up to one tile past the far edge so the border gets covered. With
                // a depth of 2 and a tile height of 0.5, rows start at -1 and step by 0.5008 while
                // the start is at most 1.5, which gives 5 rows.
                for (float startPosY = CurrentHeight; startPosY <= (fixHigheight / 2) + height; startPosY += height + diff)
                {
                    for (float startPosX = startDrawX; startPosX <= (fixWidedidth / 2) + width; startPosX += width + diff)
                    {
                        count++;
                        GameObject floor = MonoBehaviour.Instantiate(prefFloor, MaterialObject.transform);

                        // The texture is chosen by FloorCounter, and GetRandom then picks the
                        // index for the next tile.
                        floor.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_bab16e7dfd36414daebafb413221f829_2", target.GetTexture(FloorCounter));
                        if (target.HasNormalTexture())
                        {
                            floor.GetComponent<MeshRenderer>().material.SetTexture("Normal_Map", target.GetNormalTexture(FloorCounter));
                        }
                        if (target.HasMetallicTexture())
                        {
                            floor.GetComponent<MeshRenderer>().material.SetTexture("Metallic_Map", target.GetMetallicTexture(FloorCounter));
                        }

                        FloorCounter = target.GetRandom(FloorCounter);


                        // Reflective data uses 0.915 smoothness, anything else 0.65.
                        if (target.reflect)
                        {
                            floor.GetComponent<MeshRenderer>().material.SetFloat("_smoothness", 0.915f);
                        }
                        else
                        {
                            floor.GetComponent<MeshRenderer>().material.SetFloat("_smoothness", 0.65f);
                        }

                        floor.name = "f" + count;
                        floor.transform.localScale = new Vector3(width, floor.transform.localScale.y, height);
                        floor.transform.localPosition = new Vector3(startPosX + HalfWidth, 0, startPosY + height / 2);
                        // In unrotated grids, a tile that starts more than a tile width past the
                        // left edge is dropped. With a half width of 2, a tile width of 0.6 and
                        // startPosX at -2.7, widthDim is 0.6 - 0.7 = -0.1, so the tile is dropped.
                        if (!UsingRotate)
                        {
                            float widthDim = width;
                            if (startPosX + width > fixWidedidth / 2)
                            {
                                widthDim = fixWidedidth / 2 - startPosX;
                            }
                            else if (Math.Abs(startPosX) > fixWidedidth / 2)
                            {
                                widthDim = width - (Math.Abs(startPosX) - fixWidedidth / 2);
                                if (widthDim < 0)
                                {
                                    MonoBehaviour.Destroy(floor);
                                    count--;
                                    continue;
                                }
                            }
                        }

                        Vector3 center = floor.transform.localScale;
                        // The tile's box is tested against the physics scene, and the tile is kept
                        // only if one of the hits is the floor's own collider.
                        Collider[] hitColliders = Physics.OverlapBox(floor.transform.position, center / 2f, floor.transform.rotation);
                        int i = 0;
                        bool check = false;
                        while (i < hitColliders.Length)
                        {
                            if (hitColliders[i].gameObject == FloorObject.gameObject)
                            {
                                check = true;
                                break;
                            }
                            i++;
                        }

                        if (check == false)
                        {
                            if (ITC_FloorSelector.instance == null)
                            {
                                MonoBehaviour.Destroy(floor);
                            }
                            count--;
                            continue;
                        }

                        // CSG clipping only happens when no ITC_FloorSelector instance exists.
                        if (ITC_FloorSelector.instance == null)
                        {
                            try
                            {
                                // Intersecting the raised floor copy with the tile gives the tile
                                // cut to the floor outline; normals and tangents are recomputed
                                // for the new mesh.
                                CSG_Model cSG_Model = Parabox.CSG.Boolean.Intersect(TestCollider, floor);
                                GameObject model = new();
                                model.AddComponent<MeshFilter>().sharedMesh = cSG_Model.mesh;
                                model.GetComponent<MeshFilter>().sharedMesh.RecalculateNormals();

                                model.GetComponent<MeshFilter>().sharedMesh.RecalculateTangents();

                                // Every submesh of the result gets the tile's own material
                                // instance.
                                Material[] csgMats = new Material[cSG_Model.materials.Count];
                                for (int m = 0; m < csgMats.Length; m++)
                                {
                                    csgMats[m] = floor.GetComponent<MeshRenderer>().material;
                                }
                                model.AddComponent<MeshRenderer>().sharedMaterials = csgMats;

                                GenerateBarycentric(model, floor.GetComponent<MeshRenderer>().material);

                                model.transform.parent = MaterialObject.transform;

                                // The clipped model replaces the tile; if the intersection throws,
                                // the error is logged and the unclipped tile stays.
                                MonoBehaviour.Destroy(floor);
                            }
                            catch (Exception e)
                            {
                                Debug.Log(e);
                            }
                        }
                    }
                    // After each row the start of the next row is moved so the seams do not line
                    // up.
                    if (Random)
                    {
                        // Picks a random offset while skipping values whose size matches either of
                        // the last two, and skipping any whose seam falls within 0.1 of the
                        // previous row's. If every candidate gets removed, the last one tried is
                        // used.
                        List<float> list = new List<float>(BlockOffset);
                        float MaxWidth;
                        float randomNumberX = BlockOffset[0];
                        while (list.Count > 0)
                        {
                            var randomBlos = UnityEngine.Random.Range(0, list.Count);

                            randomNumberX = list[randomBlos];
                            if ((LastWidth == Mathf.Abs(randomNumberX)) || Mathf.Abs(randomNumberX) == LastWidth2)
                                list.Remove(randomNumberX);
                            else
                            {
                                MaxWidth = -(fixWidedidth / 2) - randomNumberX;
                                if ((MaxWidth) % width == LastOffset % width)
                                {
                                    list.Remove(randomNumberX);
                                }
                                else if (Mathf.Abs(Mathf.Abs(MaxWidth % width) - Mathf.Abs(LastOffset % width)) <= 0.1f)
                                {
                                    Debug.Log("test:" + (MaxWidth % width) + "------- last:" + (LastOffset % width));
                                    list.Remove(randomNumberX);
                                }
                                else
                                    break;
                            }
                        }
                        Offset = randomNumberX;
                        // With a half width of 2, a tile width of 0.6 and an offset of 0.24, the
                        // next row starts at -2 - 0.24 - 0.6 = -2.84.
                        startDrawX = -(fixWidedidth / 2) - Offset - width;
                        LastOffset = startDrawX;
                        LastWidth2 = Mathf.Abs(LastWidth);
                        LastWidth = randomNumberX;
                    }
                    else if (Stagger)
                    {
                        // The shift grows by Offset each row and wraps once it reaches a tile
                        // width. With a width of 0.6, rows shift 0.18, 0.36, 0.54, then 0.72 wraps
                        // to 0.12.
                        float MaxWidth = LastWidth + Offset;
                        startDrawX = -(fixWidedidth / 2) - MaxWidth;
                        LastWidth = MaxWidth;
                        if (LastWidth >= width)
                        {
                            MaxWidth = LastWidth - width;
                            startDrawX = -(fixWidedidth / 2) - MaxWidth;
                            LastWidth = MaxWidth;
                        }
                    }
                    isEvenRow = !isEvenRow;
                }
                MonoBehaviour.Destroy(TestCollider);
            }
        }

        if (GameObject.Find("ControllerContainer"))
        {
            GameObject.Find("ControllerContainer").
            GetComponent<DesignController>().SetLoadingPanel(false, "Material");
        }

        Debug.Log("gen floor ok");
        // Runs after the panel is hidden.
        callback?.Invoke();
    }

    /// <summary>
    /// Returns the union of the world bounds of every MeshRenderer on g and its children; there
    /// must be at least one, since the first is read directly.
    /// </summary>
    public Bounds GetModelBounds(GameObject g)
    {
        MeshRenderer[] renders = g.GetComponentsInChildren<MeshRenderer>();
        Bounds all = renders[0].bounds;
        for (var j = 1; j < renders.Length; ++j)
        {
            Bounds tt = renders[j].bounds;
            all.Encapsulate(tt);
        }

        // GetComponentsInChildren already includes g's own renderer, so this adds bounds that are
        // already inside the union.
        if (g.GetComponent<MeshRenderer>() != null)
        {
            Bounds bound = g.GetComponent<MeshRenderer>().bounds;
            all.Encapsulate(bound);
        }
        return all;
    }

    /// <summary>
    /// Scales four fractions of the tile width and mirrors them. A width of 0.6 gives 0.48, 0.36,
    /// 0.24, 0.12, -0.12, -0.24, -0.36, -0.48.
    /// </summary>
    private float[] GetRandomRange(float width)
    {
        float[] oldOffset = new float[] { 0.8f, 0.6f, 0.4f, 0.2f };
        float[] NewOffset = new float[8];
        for (int i = 0; i < oldOffset.Length; i++)
        {
            NewOffset[i] = width * oldOffset[i];
        }
        NewOffset[4] = -NewOffset[3];
        NewOffset[5] = -NewOffset[2];
        NewOffset[6] = -NewOffset[1];
        NewOffset[7] = -NewOffset[0];
        return NewOffset;
    }
    #endregion
    #region Getarea
    /// <summary>
    /// Adds half the cross-product length of each submesh-0 triangle whose world normal equals
    /// Vector3.up. Unity's equality allows only tiny differences, so sloped, vertical or downward
    /// faces add nothing. The corners (0,0,0), (0,0,1), (1,0,0) give the normal (0,1,0) and add
    /// 0.5.
    /// </summary>
    public void GetArea()
    {
        //get mesh collider and triangles of mesh
        Mesh currMesh = ByObject.GetComponent<MeshCollider>().sharedMesh;
        int[] triangles = currMesh.GetTriangles(0);

        for (int j = 0; j < (triangles.Length); j = j + 3)
        {
            // Corners are moved to world space, so the object's scale and rotation affect both the
            // normal test and the area.
            var a = (ByObject.transform.TransformPoint(currMesh.vertices[triangles[j]]));
            var b = (ByObject.transform.TransformPoint(currMesh.vertices[triangles[j + 1]]));
            var c = (ByObject.transform.TransformPoint(currMesh.vertices[triangles[j + 2]]));
            Vector3 cross = Vector3.Cross(b - a, c - a);
            Vector3 faceNormal = cross.normalized;
            if (faceNormal == Vector3.up)
            {
                this.Area += cross.magnitude * 0.5f;
            }
        }

        Debug.Log(this.ByObject.name + " area : " + Area);
    }
    #endregion

    /// <summary>
    /// Unshares the vertices so each triangle corner gets its own vertex, coloured red, green or
    /// blue by its place in the triangle, which encodes its barycentric coordinate.
    /// </summary>
    private void GenerateBarycentric(GameObject go, Material mat)
    {
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        // Returns early when no mesh is set.
        if (mesh == null) return;

        int[] oldTris = mesh.triangles;
        int triLength = oldTris.Length;
        Vector3[] oldVerts = mesh.vertices;
        Vector3[] oldNormals = mesh.normals;
        // Normals and UVs are read per old index, so the mesh must have as many of each as it has
        // vertices.
        Vector2[] oldUvs = mesh.uv;
        Vector3[] verts = new Vector3[triLength];
        Vector3[] normals = new Vector3[triLength];
        Vector2[] uvs = new Vector2[triLength];       // need to do this to enable correct texture tiling
        Color[] colors = new Color[triLength];

        //Rebuild mesh where each tri has unique vertex values
        for (int i = 0; i < triLength; i++)
        {
            //assign new verts
            verts[i] = oldVerts[oldTris[i]];
            normals[i] = oldNormals[oldTris[i]];
            uvs[i] = oldUvs[oldTris[i]];

            //assign colors to each tri based on its vertices position in triangle
            if (i % 3 == 0) colors[i] = new Color(1, 0, 0, 0);
            else if (i % 3 == 1) colors[i] = new Color(0, 1, 0, 0);
            else colors[i] = new Color(0, 0, 1, 0);

            //overwrite old tri array values
            oldTris[i] = i;
        }

        //Create new "exploded" mesh
        Mesh newMesh = new Mesh();
        // The vertices are set before the triangles because Unity checks the triangle indices
        // against the current vertex count.
        newMesh.Clear();
        newMesh.vertices = verts;
        // The triangle array has been rewritten in place to 0, 1, 2, ..., pointing at the unshared
        // vertices.
        newMesh.triangles = oldTris;
        newMesh.normals = normals;
        newMesh.colors = colors;
        newMesh.uv = uvs;
        // All of the mesh's triangles now sit in one submesh of the new mesh.
        go.GetComponent<MeshFilter>().sharedMesh = newMesh;
    }

}
