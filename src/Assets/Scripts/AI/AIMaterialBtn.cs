// Project class missing from the sources, rewritten from its caller (WebPelbeRo.SetupMaterialList: the deep-design floor/wall material buttons).
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// A material button of the AI deep-design panels: shows a material picture on its child "Image".
/// Downloaded is true once the picture is there (the button ignores clicks before).
/// </summary>
public class AIMaterialBtn : MonoBehaviour
{
    public bool Downloaded = false;

    //a catalogue material: its icon from the server
    public IEnumerator DownloadImage(string url)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(www.error);
                yield break;
            }
            SetImage(DownloadHandlerTexture.GetContent(www));
        }
    }

    //a picture shipped with the app (Resources path); the button is named "<type>/<picture>",
    //the name the material filters look for and the AI upload splits into sub folder and file id
    public IEnumerator LoadLocalImage(string type, string resourcesPath)
    {
        ResourceRequest request = Resources.LoadAsync<Texture2D>(resourcesPath);
        yield return request;
        Texture2D tex = request.asset as Texture2D;
        if (tex == null)
        {
            Debug.LogError("AIMaterialBtn: no picture " + resourcesPath);
            yield break;
        }
        gameObject.name = type + "/" + Path.GetFileName(resourcesPath);
        SetImage(tex);
    }

    void SetImage(Texture2D tex)
    {
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        transform.Find("Image").GetComponent<Image>().sprite = sprite;
        Downloaded = true;
    }
}
