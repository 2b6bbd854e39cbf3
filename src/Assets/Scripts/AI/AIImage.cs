// Project class missing from the sources, rewritten from its callers (the WebPelbeRo pieces: AI history items).
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// One AI design on a history button: the room picture that went in and the design that came out.
/// A saved design lives in a folder (FilePath, under persistentDataPath/AIGenerateImage) holding input.png and output.png;
/// DownloadImageAsyc loads both (from the folder, or from FilePath as a web address) and shows the output on the button's RawImage.
/// </summary>
public class AIImage : MonoBehaviour
{
    public string FilePath;
    public string ImageID;
    public Texture2D Input;
    public Texture2D Output;

    //the unique key of the image
    public string Key
    {
        get { return ImageID; }
    }

    public IEnumerator DownloadImageAsyc(Action callback)
    {
        bool isWeb = FilePath.StartsWith("http://") || FilePath.StartsWith("https://");
        Texture2D[] loaded = new Texture2D[2];
        string[] names = { "input.png", "output.png" };
        for (int i = 0; i < names.Length; i++)
        {
            if (isWeb)
            {
                using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(FilePath.TrimEnd('/') + "/" + names[i]))
                {
                    yield return www.SendWebRequest();
                    if (www.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogError(www.error);
                        yield break;
                    }
                    loaded[i] = DownloadHandlerTexture.GetContent(www);
                }
            }
            else
            {
                string file = Path.Combine(FilePath, names[i]);
                if (!File.Exists(file))
                {
                    Debug.LogError("AIImage: no " + file);
                    yield break;
                }
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                loaded[i] = tex;
                yield return null;
            }
        }
        Input = loaded[0];
        Output = loaded[1];

        Transform rawImage = transform.Find("RawImage");
        if (rawImage != null)
        {
            rawImage.GetComponent<RawImage>().texture = Output;
        }

        if (callback != null)
        {
            callback();
        }
    }
}
