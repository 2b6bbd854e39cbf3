// Project class missing from the sources, rewritten from its callers (the WebPelbeRo pieces: AI history items).
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One AI design on a history button: the room picture that went in and the design that came out.
/// A saved design lives in a folder (FilePath, under persistentDataPath/AIGenerateImage) holding input.png and output.png;
/// DownloadImageAsyc loads both and shows the output on the button's RawImage.
/// </summary>
public class AIImage : MonoBehaviour
{
    public string FilePath;
    public string ImageID;
    public Texture2D Input;
    public Texture2D Output;

    public IEnumerator DownloadImageAsyc(Action callback)
    {
        string input = Path.Combine(FilePath, "input.png"), output = Path.Combine(FilePath, "output.png");
        if (!File.Exists(input) || !File.Exists(output))
        {
            Debug.LogError("AIImage: no pictures in " + FilePath);
            yield break;
        }
        Input = new Texture2D(2, 2);
        Input.LoadImage(File.ReadAllBytes(input));
        yield return null;
        Output = new Texture2D(2, 2);
        Output.LoadImage(File.ReadAllBytes(output));
        transform.Find("RawImage").GetComponent<RawImage>().texture = Output;

        if (callback != null)
        {
            callback();
        }
    }
}
