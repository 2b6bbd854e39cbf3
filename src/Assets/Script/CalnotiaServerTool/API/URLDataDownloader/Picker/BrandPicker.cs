/*
 * A MonoBehaviour whose coroutine requests the category list from the configured API root and
 * exposes a list of Brand records. Each Brand carries a name, an id, detail text and a logo
 * texture. FillBrandList empties the list first and then waits for the GET request. On success it
 * parses the response text into a JSON object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Newtonsoft.Json;
using UnityEngine.Networking;
public class BrandPicker : MonoBehaviour
{
    List<Brand> brandList = new List<Brand>();
    public List<Brand> BrandList
    {
        get
        {
            return brandList;
        }
        set
        {
            brandList = value;
        }
    }
    /// <summary>
    /// Run this with StartCoroutine. It clears BrandList before sending the request, so readers see
    /// an empty list while the request is in flight. Network and HTTP errors are logged, not
    /// thrown.
    /// </summary>
    public IEnumerator FillBrandList()
    {
        brandList.Clear();
        string url = AppConfig.CalnotiaAPIRoot + "/Actions/getCategoryList";
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.SetRequestHeader("Content-Type", "application/json");
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError("Download materiallist Fail : " + www.error);
            }
            else
            {
                JSONObject materiallistJson = (JSONObject)JSON.Parse(www.downloadHandler.text);
                if (www.downloadHandler.text == "" || www.downloadHandler.text == null)
                {
                    Debug.Log("no data, break it");
                }
                
            }
            // The download handler is disposed explicitly here, before the using block disposes
            // the request.
            www.downloadHandler.Dispose();
        }

        Debug.Log("Brand List Filled");
    }
}
public class Brand
{
    string _name;
    string _brandID;
    string _detail;
    Texture2D _logo;
    List<Furniture> _furnitureList;
    public string Name{
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }
      public string BrandID{
        get
        {
            return _brandID;
        }
        set
        {
            _brandID = value;
        }
    }
    public string Detail{
        get
        {
            return _detail;
        }
        set
        {
            _detail = value;
        }
    }
     public Texture2D Logo{
        get
        {
            return _logo;
        }
        set
        {
            _logo = value;
        }
    }
    /// <summary>
    /// Sets every field except the furniture list, which stays null.
    /// </summary>
    public Brand(  string name,string brandID,string detail,Texture2D logo)
    {
        Name = name;
        BrandID = brandID;
        Detail = detail;
        Logo = logo;
        
    }

}
