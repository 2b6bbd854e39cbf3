/*
 * Shows a style thumbnail on the child named "Image". It first looks for a cache file named after
 * this GameObject; if that file is missing, it downloads the image from the server and saves it as
 * PNG, so later runs read it from disk. The texture is kept in styleTex and destroyed along with
 * the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

public class ImageDownloader : MonoBehaviour
{

 
    public Texture2D styleTex;
    public bool isReselect;
    public string ImageURL;
   public string mainStyle = "";
   

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine(StartDownloadThumbnail());
    }

    IEnumerator StartDownloadThumbnail()
    {
        yield return new WaitForSeconds(.01f);



        // The GameObject's name serves as both the cache file name and the id in the server URL,
        // so it must be a valid file name.
        string temppath = Path.Combine(Application.persistentDataPath, "styleimagesThumbnail", this.gameObject.name);

        if (System.IO.File.Exists(temppath))
        {

            byte[] image_Bytes = System.IO.File.ReadAllBytes(temppath);
      
            // The 2x2 size is only a placeholder; LoadImage replaces the texture's size and pixels
            // with those of the decoded file.
            styleTex = new Texture2D(2, 2);
          
            styleTex.LoadImage(image_Bytes);
            transform.Find("Image").GetComponent<RawImage>().texture = styleTex;
        }
        else
        {

         
            ImageURL = WebPelbeRo.Instance.ServerIP + "/API/GetStyleImageThumbnail/" + this.gameObject.name;
       
            using (UnityWebRequest uw = UnityWebRequestTexture.GetTexture(ImageURL))
            {
                yield return uw.SendWebRequest();
                if (uw.result == UnityWebRequest.Result.Success)
                {

                    styleTex = DownloadHandlerTexture.GetContent(uw);
                   // Re-encoding to PNG means the cache always holds PNG, whatever format the
                   // server sent, and the next run takes the File.Exists branch.
                   System.IO.File.WriteAllBytes(temppath, styleTex.EncodeToPNG());

               

                    transform.Find("Image").GetComponent<RawImage>().texture = styleTex;

                }
                else
                {
                    // On failure nothing is cached and the RawImage keeps its current texture, so
                    // the next Start tries the download again.
                    Debug.Log(uw.error);
                }
            }

         
        }   

    }

    IEnumerator StartDownload()
    {
        yield return new WaitForSeconds(.01f);

        // Files under streamingAssetsPath are read through UnityWebRequest because on some
        // platforms, such as Android, that path is not a plain folder.
        string path = Path.Combine( Application.streamingAssetsPath , this.gameObject.name);

        using (UnityWebRequest uw = UnityWebRequestTexture.GetTexture(path))
        {
            yield return uw.SendWebRequest();
            if (uw.result == UnityWebRequest.Result.Success)
            {

                styleTex = DownloadHandlerTexture.GetContent(uw);
                transform.Find("Image").GetComponent<RawImage>().texture = styleTex;
            }
            else
            {
                Debug.Log(uw.error);
            }
        }

    }


    private void OnDestroy()
    {
        // Textures created at runtime are not reclaimed by garbage collection, so they are
        // released here explicitly.
        Destroy(styleTex);
    }
}
