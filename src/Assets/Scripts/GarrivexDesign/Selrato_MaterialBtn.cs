/*
 * Fills a button's Icon/img image once on Start, with FloorData taking precedence over
 * MaterialData. Each path uses the icon already cached on the data object, or downloads a texture,
 * stores it back on that object and shows it, so later buttons sharing the data skip the download.
 * A failed request logs and leaves the image unchanged.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static FlatStructureStylePanel;

public class Selrato_MaterialBtn : MonoBehaviour
{
    public FloorData BtnFloorData;
    public MaterialData btnMaterialData;
    public Color SubColor;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DownloadIcon());
    }

    IEnumerator DownloadIcon()
    {
        Image icon = transform.Find("Icon/img").GetComponent<Image>();
        if (BtnFloorData != null)
        {
            FloorData tiling = BtnFloorData;
            if (tiling.Icon != null)
            {
                if (icon != null)
                {
                    icon.sprite = tiling.Icon;
                    icon.preserveAspect = true;
                    // Long icons are shown at seven times scale.
                    if (tiling.longSizeIcon)
                        icon.transform.localScale = new Vector3(7f, 7f, 7f);
                }
            }
            else
            {
                // textureList is a JSON array string; only its first entry's apiGetFileUrl is
                // fetched, and an empty array leaves the icon unset with no request.
                JSONArray textureJson = (JSONArray)JSON.Parse(tiling.textureList);
                if (textureJson.Count > 0)
                {
                    string tilingURL = AppConfig.CalnotiaAPIRoot + "/" + (string)textureJson[0]["apiGetFileUrl"];
                    UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(tilingURL);
                    yield return iconRequest.SendWebRequest();

                    if (iconRequest.isNetworkError || iconRequest.isHttpError)
                    {
                        Debug.LogError(iconRequest.error);
                        yield break;
                    }

                    Texture2D texture = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;
                    // SetIcon stores the icon on the FloorData, which is what the cached branch
                    // above reads next time.
                    tiling.SetIcon(texture);
                    if (icon != null)
                    {
                        icon.sprite = tiling.Icon;
                        icon.preserveAspect = true;
                        if (tiling.longSizeIcon)
                            icon.transform.localScale = new Vector3(7f, 7f, 7f);
                    }
                    iconRequest.downloadHandler.Dispose();
                    iconRequest.Dispose();
                }
            }
        }
        else
        {
            MaterialData material = btnMaterialData;
            if (material.icon != null)
                icon.sprite = material.icon;
            else
            {
                string iconURL = material.IconURL;
                UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(iconURL);
                // Here the request is polled at each end of frame instead of being yielded
                // directly; either way the code below reads a finished request.
                UnityWebRequestAsyncOperation unityWebRequestAsyncOperation = iconRequest.SendWebRequest();
                while (!unityWebRequestAsyncOperation.isDone)
                    yield return new WaitForEndOfFrame();

                if (iconRequest.isNetworkError || iconRequest.isHttpError)
                {
                    Debug.LogError("NetworkError");
                    yield break;
                }

                Texture2D inTexture = ((DownloadHandlerTexture)iconRequest.downloadHandler).texture;
                // setTexture caches the sprite on the MaterialData, so material.icon is filled
                // before it is shown.
                material.setTexture(inTexture);
                icon.sprite = material.icon;
                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();
            }
        }
    }
}
