/*
 * Repaints ceiling surfaces as a group. PaintMaterial is a coroutine that fetches a material asset
 * bundle on first use, caches the material on the MaterialData and puts it in each listed
 * ceiling's own slot. PaintSubColor tints a copy of the base material and gives that copy to every
 * listed ceiling. The instance a method is called on keeps the shared state, such as type and sub
 * colour.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class Ceiling : FlatStructure
{
    public Ceiling()
    {
    }
    /// <summary>
    /// Saves the renderer's material array at construction so ApplyOriginMaterial can restore it
    /// later; the MeshRenderer must already exist.
    /// </summary>
    public Ceiling(GameObject gameobject, int materialIndex)
    {
        ByObject = gameobject;
        MaterialIndex = materialIndex;
        OriginMaterials = ByObject.GetComponent<MeshRenderer>().materials;
    }

    /// <summary>
    /// The loading panel shown here is hidden again on the error path and at the end.
    /// </summary>
    public IEnumerator PaintMaterial(MaterialData md, List<Ceiling> list)
    {
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(true, "Material", true);
        FloorDataUsing = null;
        SubColorUsing = Color.clear;
        FloorPattern = PlaceMethod.Null;
        Type = "material";

        if (GameObject.Find("WallShinging"))
        {
            GameObject.Destroy(GameObject.Find("WallShinging"));
        }

        yield return new WaitForSeconds(.1f);

        if (md.mat == null)
        {
            // The empty form only serves Post; the raw upload handler set below replaces the body
            // with a JSON object holding the file id.
            WWWForm bundle = new WWWForm();
            JSONObject sendJson = new JSONObject();
            sendJson.Add("fileId", md.FileID);
            UnityWebRequest BundleRequest = UnityWebRequest.Post(md.FileURL, bundle);
            UploadHandlerRaw uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(sendJson.ToString()));
            uploadHandler.contentType = "application/json";
            BundleRequest.uploadHandler = uploadHandler;
            BundleRequest.SetRequestHeader("Content-Type", "application/json");
            yield return BundleRequest.SendWebRequest();

            if (BundleRequest.isNetworkError || BundleRequest.isHttpError)
            {
                Debug.Log("can't download the Prefab " + md.FileID);
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
                yield break;
            }
            else
            {
                if (BundleRequest.downloadHandler.data != null)
                {
                    AssetBundle bundle2 = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);

                    BundleRequest.downloadHandler.Dispose();
                    BundleRequest.Dispose();

                    string[] assetNames = bundle2.GetAllAssetNames();
                    // Only the first asset in the bundle is used; Unload(false) frees the bundle
                    // but keeps this loaded material alive.
                    Material asset = bundle2.LoadAsset<Material>(assetNames[0]);
                    bundle2.Unload(false);

                    asset.name = md.FileID;
                    // Caching the material on md lets later calls skip the download.
                    md.mat = asset;
                }
            }
        }

        SubColorUsing = md.mat.GetColor("_BaseColor");
        md.OriginColor = md.mat.GetColor("_BaseColor");
        // Wallpaper gets no paint colour button here.
        if (md.type != "WallPaper")
            FlatStructureStylePanel.Instance.GenPaintColorBtn(md.OriginColor);

        // Each ceiling keeps its own MaterialIndex, so only that slot changes; the array is
        // written back because the renderer hands out a copy.
        foreach (Ceiling each in list)
        {
            if (each.MaterialObject)
            {
                GameObject.Destroy(each.MaterialObject);
            }
            each.MaterialUsing = md;
            Material[] materials = each.ByObject.GetComponent<MeshRenderer>().materials;
            materials[each.MaterialIndex] = md.mat;
            each.ByObject.GetComponent<MeshRenderer>().materials = materials;
        }

        GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
    }
    /// <summary>
    /// The first pass puts each ceiling's OriginMaterial back, so when this ceiling is in the list
    /// the copy below starts from that base and not from an earlier paint.
    /// </summary>
    public void PaintSubColor(MaterialData md, Color color, List<Ceiling> list)
    {
        foreach (Ceiling each in list)
        {
            if (each.MaterialObject)
            {
                GameObject.Destroy(each.MaterialObject);
            }
            each.MaterialUsing = md;
            Material[] materials = each.ByObject.GetComponent<MeshRenderer>().materials;
            materials[each.MaterialIndex] = OriginMaterial;
            each.ByObject.GetComponent<MeshRenderer>().materials = materials;
        }

        // One tinted copy is made from this instance's slot, and that same object goes to every
        // ceiling in the list.
        Material material = new Material(ByObject.GetComponent<Renderer>().materials[MaterialIndex]);
        material.SetColor("_BaseColor", color);
        SubColorUsing = color;

        foreach (Ceiling each in list)
        {
            if (each.MaterialObject)
            {
                GameObject.Destroy(each.MaterialObject);
            }
            each.MaterialUsing = md;
            Material[] materials = each.ByObject.GetComponent<MeshRenderer>().materials;
            materials[each.MaterialIndex] = material;
            each.ByObject.GetComponent<MeshRenderer>().materials = materials;
        }
    }



}
