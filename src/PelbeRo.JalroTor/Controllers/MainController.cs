using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.Core.Environments;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Scripting;


public class MainController : Controller
{
    public List<Transform> Pages = new List<Transform>();

    private bool isLogined = false;
    private bool isTemplateScene = false;
    static private UserData _userData;

    private string homeyplantoken = string.Empty;

    private MainModel MM;

    public bool AutoDesignLivingroom = true, AutoDesignBedroom = true, AutoDesignBathroom = true, AutoDesignKitchen = true;
    public bool DesigningLogin = false;
    private bool _isFinishInitDownload = false;
    private bool _isReadLanding = false;
    public DesignProject SelectedDesignProject = null;

    public MainView MV = null;

    //For Render
    private Volume volume;
    public UserData UserData { get => _userData; set => _userData = value; }
    public bool IsLogined { get => isLogined; set => isLogined = value; }
    public bool IsFinishInitDownload { get => _isFinishInitDownload; set => _isFinishInitDownload = value; }
    public bool IsReadLanding { get => _isReadLanding; set => _isReadLanding = value; }
    public bool IsTemplateScene { get => isTemplateScene; set { isTemplateScene = value; Debug.LogError("isTemplate = " + value); } }

    public string HomeyPlanToken { get => homeyplantoken; }

    // Use this for initialization
    void Start()
    {
        // init userdata
        _userData = new UserData();
        MV = (MainView)MyView;
        DontDestroyOnLoad(transform.parent.gameObject);
        DontDestroyOnLoad(MV.gameObject);
        DontDestroyOnLoad(Camera.main.transform.parent);
        Pages = new List<Transform>()
        {
            MV.InitializationPage,
            MV.HomePage,
            MV.LoginPage,
            MV.ProjectPage,
            MV.DesignPage,
            MV.LoadingPage,
            MV.FloorplanerPage,
        };
        SetAll(false);
        SetIsLandscape(true);
        MV.BlockPanel.gameObject.SetActive(true);
        MV.BlockPanel.gameObject.SetActive(false);
        MV.LoginPage.gameObject.SetActive(true);

        MM = (MainModel)_myData;
        StartCoroutine(DownloadInitData());

        //手機模擬資料
        StartCoroutine(DownloadJSONFlatData("", "", ""));

        //套用觸動動畫
        var rectTransforms = MV.transform.GetComponentsInChildren<RectTransform>(true);
        foreach (var tran in rectTransforms)
        {
            tran.transform.gameObject.AddComponent<ITouchableUI>();
        }

        //按鈕觸發 
        var buttons = MV.transform.GetComponentsInChildren<Button>(true);
        foreach (var btn in buttons)
        {
            btn.onClick.AddListener(() =>
            {
                SoundManager.Instance.ClickSound();
            });
        }
       
        //for render
        volume = transform.parent.Find("Global Volume").GetComponent<Volume>();
        volume.gameObject.SetActive(true);

        //取得螢幕Chut大小
        var safeArea = Screen.safeArea;
        var screenSize = new Vector2(Screen.width, Screen.height);
        var anchorMin = safeArea.position;
        var anchorMax = safeArea.position + safeArea.size;
        anchorMin.x /= screenSize.x;
        anchorMin.y /= screenSize.y;
        anchorMax.x /= screenSize.x;
        anchorMax.y /= screenSize.y;

        var trans = MV.SaveArea.GetComponent<RectTransform>();
    }

    public void ResetAutoDesgin()
    {
        AutoDesignLivingroom = AutoDesignBedroom = AutoDesignBathroom = AutoDesignKitchen = true;
    }

    public void EnableMonoFilter()
    {
    }

    public void WebLoginCheck()
    {
        MV.BlockPanel.gameObject.SetActive(false);
        MV.HomePage.gameObject.SetActive(true);
    }

    public void EnableNormalFilter()
    {
        // Adjust Saturation and contrast, or fix the bug that setting the color to black and white ithe profile limited
        volume.profile.TryGet(out ColorAdjustments auto);
        auto.saturation.Override(0f);
        auto.contrast.Override(15f);
    }

    public IEnumerator DownloadInitData()
    {

        MM.Tilings.Clear();
        yield return new WaitForSeconds(0.1f);

        MM.FurnitureCategorys.Clear();
        var _apiUrl = AppConfig.HomeybeAPIRoot + "/Actions/getCategoryList";
        UnityWebRequest wwwGetAPI = UnityWebRequest.Get(_apiUrl);
        wwwGetAPI.SetRequestHeader("Content-Type", "application/json");
        yield return wwwGetAPI.SendWebRequest();
        if (!wwwGetAPI.isNetworkError && !wwwGetAPI.isHttpError)
        {
            JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
            if (wwwGetAPI.downloadHandler.text != "")
            {
                var jsonData = wwwGetAPI.downloadHandler.text;
            }

            foreach (KeyValuePair<string, JSONNode> pair in jsondata["data"].AsArray)
            {
                FurnitureCategory newCategory = new FurnitureCategory((JSONObject)pair.Value);
                MM.FurnitureCategorys.Add(newCategory);
            }
        }

        wwwGetAPI.downloadHandler.Dispose();
        wwwGetAPI.Dispose();

        MM.FurnitureList.Clear();

        var _item = Directory.GetFiles(Application.persistentDataPath, "TemplateModelList*").FirstOrDefault();
        if (_item != null && File.Exists(_item) && CheckTempFileIsOld(_item))
        {
            File.Delete(_item);
        }
        if (_item != null && File.Exists(_item))
        {
            var jsondata = (JSONObject)JSON.Parse(File.ReadAllText(_item));
            foreach (var furniture in jsondata["data"].AsArray)
            {
                var furnitureJson = (JSONObject)furniture.Value;
                FurnitureData newFurniture = new FurnitureData(furnitureJson);
                var list = furnitureJson["tagsList"].AsArray;

                MM.FurnitureList.Add(newFurniture);
            }
        }
        else
        {
            _apiUrl = AppConfig.HomeybeAPIRoot + "/Actions/getTemplateModelList";
            wwwGetAPI = UnityWebRequest.Get(_apiUrl);
            wwwGetAPI.SetRequestHeader("Content-Type", "application/json");
            yield return wwwGetAPI.SendWebRequest();
            if (!wwwGetAPI.isNetworkError && !wwwGetAPI.isHttpError)
            {
                var fileTime = DateTime.Now.ToString("yyyyMMdd");
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "TemplateModelList_" + fileTime + ".txt"), wwwGetAPI.downloadHandler.text);
                JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
                if (wwwGetAPI.downloadHandler.text != "")
                {
                    var jsonData = wwwGetAPI.downloadHandler.text;
                }


                foreach (KeyValuePair<string, JSONNode> pair in jsondata["data"].AsArray)
                {
                    var furniture = (JSONObject)pair.Value;
                    FurnitureData newFurniture = new FurnitureData(furniture);
                    var list = furniture["tagsList"].AsArray;

                    MM.FurnitureList.Add(newFurniture);
                }
            }
            wwwGetAPI.downloadHandler.Dispose();
            wwwGetAPI.Dispose();
        }


        StartCoroutine(OutsideDownload());

        IsFinishInitDownload = true;
        MV.InitializationPage.gameObject.SetActive(false);
    }

    public IEnumerator DownloadInitSceneData()
    {

        MM.FlatList.Clear();//沖洗List
        MM.TemplateFlatList.Clear();

        var _apiUrl = AppConfig.HomeybeAPIRoot + "/Actions/getTemplateSceneList";
        UnityWebRequest wwwGetAPI = UnityWebRequest.Get(_apiUrl);
        wwwGetAPI.SetRequestHeader("Content-Type", "application/json");

        yield return wwwGetAPI.SendWebRequest();

        if (!wwwGetAPI.isNetworkError && !wwwGetAPI.isHttpError)
        {
            JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
            if (wwwGetAPI.downloadHandler.text != "")
            {
                var jsonData = wwwGetAPI.downloadHandler.text;
            }

            foreach (KeyValuePair<string, JSONNode> pair in jsondata["data"].AsArray)
            {
                var jsonitem = (JSONObject)pair.Value;

                var jsonAry = (JSONArray)jsonitem["address"];
                var jsonList = (JSONArray)jsonitem["tagsList"];
                var tagsList = new string[jsonList.Count];
                for (int i = 0; i < tagsList.Length; i++)
                {
                    tagsList[i] = (string)jsonList[i]["text"];
                }

                if (tagsList.Contains("Template"))
                {
                    FlatData _floorObject = new FlatData(jsonitem);
                    MM.TemplateFlatList.Add(_floorObject);
                }

                if (jsonAry.Count > 0)
                {
                    foreach (KeyValuePair<string, JSONNode> _pair in jsonAry)
                    {
                        var jsonitem2 = (JSONObject)_pair.Value;
                        FlatData _data = new FlatData(jsonitem, jsonitem2);
                        MM.FlatList.Add(_data);//加入戶別Item
                    }
                }


            }
        }

        MM.FlatList.Reverse();
        wwwGetAPI.downloadHandler.Dispose();
        wwwGetAPI.Dispose();
    }

    //讀取Homeyapi
    public IEnumerator GetHomeyPlanToken()
    {
        WWWForm wwwform = new WWWForm();

        JSONObject login = new JSONObject();//使用SimpleJSON包裝
        login.Add("email", "user@testaccount.example");
        login.Add("password", "<PASSWORD>");

        UnityWebRequest wwwGetAPI = UnityWebRequest.Post("https://layoutservice.example/Login/apiUserLogin", wwwform);//1L
        UploadHandlerRaw uploader = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(login.ToString()));
        uploader.contentType = "application/json";
        wwwGetAPI.uploadHandler = uploader;

        wwwGetAPI.SetRequestHeader("Content-Type", "application/json");
        wwwGetAPI.SetRequestHeader("stk", TimeTokenEnc());

        yield return wwwGetAPI.SendWebRequest();

        if (wwwGetAPI.result == UnityWebRequest.Result.Success)
        {
            JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
            if (bool.Parse(jsondata["success"]))
            {
                homeyplantoken = (string)jsondata["token"];
            }
        }
    }

    public IEnumerator DownloadJSONFlatData(string region = "", string district = "", string estatename = "")
    {
        if (string.IsNullOrEmpty(homeyplantoken))
        {
            yield return StartCoroutine(GetHomeyPlanToken());
        }
        yield return StartCoroutine(DownloadInitSceneData()); // the template flats (nothing else loads them); it empties the flat list too

        MM.FlatList.Clear();//沖洗List

        WWWForm wwwform = new WWWForm();

        JSONObject data = new JSONObject();//使用SimpleJSON包裝
        data.Add("region", region);
        data.Add("district", district);
        data.Add("estatename", estatename);

        var url = "https://layoutservice.example/Actions/BusinessCrossOver/address/all";

        UnityWebRequest wwwGetAPI = UnityWebRequest.Post(url, wwwform);//1L
        UploadHandlerRaw uploader = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data.ToString()));
        uploader.contentType = "application/json";
        wwwGetAPI.uploadHandler = uploader;

        wwwGetAPI.SetRequestHeader("Content-Type", "application/json");
        wwwGetAPI.SetRequestHeader("Authorization", "Bearer " + homeyplantoken);

        yield return wwwGetAPI.SendWebRequest();

        if (wwwGetAPI.result == UnityWebRequest.Result.Success)
        {

            JSONObject jsonData = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);

            foreach (KeyValuePair<string, JSONNode> pair in jsonData["data"].AsArray) // 小區資訊 + 平面圖列表 [region, district, estatename, plan[...]]
            {
                FlatData _flatdata = new FlatData((JSONObject)pair.Value, true);
                MM.FlatList.Add(_flatdata);//加入戶別Item
            }
        }
    }

    public string TimeTokenEnc()
    {
        string key = "<KEY>";

        string encrypted = "";
        long times = new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeSeconds();
        times *= (19 * 89);
        var bytes = Encoding.Unicode.GetBytes(times.ToString());
        using (Aes encryptor = Aes.Create())
        {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key, Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytes, 0, bytes.Length);
                    cs.Close();
                }
                encrypted = Convert.ToBase64String(ms.ToArray());
            }
        }

        return encrypted;
    }

    public IEnumerator OutsideDownload()
    {
        string _apiUrl = AppConfig.HomeybeAPIRoot + "/Actions/getTemplateTilesList";
        UnityWebRequest wwwGetAPI = UnityWebRequest.Get(_apiUrl);

        wwwGetAPI.SetRequestHeader("Content-Type", "application/json");
        yield return wwwGetAPI.SendWebRequest();
        if (!wwwGetAPI.isNetworkError && !wwwGetAPI.isHttpError)
        {
            JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
            if (wwwGetAPI.downloadHandler.text != "")
            {
                var jsonData = wwwGetAPI.downloadHandler.text;
            }

            foreach (KeyValuePair<string, JSONNode> pair in jsondata["data"].AsArray)
            {
                FloorData _floorObject = new FloorData((JSONObject)pair.Value, true);
                _floorObject.downloadedAll = false;
                MM.Tilings.Add(_floorObject);
            }
        }
        wwwGetAPI.downloadHandler.Dispose();
        wwwGetAPI.Dispose();


        MM.Materials.Clear();//沖洗材質list

        var _item = Directory.GetFiles(Application.persistentDataPath, "TemplateMaterialList*").FirstOrDefault();
        if (_item != null && File.Exists(_item) && CheckTempFileIsOld(_item))
        {
            File.Delete(_item);
        }
        if (_item != null && File.Exists(_item))
        {
            var jsondata = (JSONObject)JSON.Parse(File.ReadAllText(_item));
            foreach (var material in jsondata["data"].AsArray)
            {
                var materialJson = (JSONObject)material.Value;
                var status = false;
                if (AppConfig.GetPlatform == "pc")
                {
                    status = (bool)materialJson["pcStatus"];
                }
                else if (AppConfig.GetPlatform == "ios")
                {
                    status = (bool)materialJson["iosStatus"];
                }
                else if (AppConfig.GetPlatform == "android")
                {
                    status = (bool)materialJson["androidStatus"];
                }
                else if (AppConfig.GetPlatform == "webgl")
                {
                    status = (bool)materialJson["webGlStatus"];
                }

                if (status)
                {
                    MaterialData _materialObject = new MaterialData(materialJson, true);
                    MM.Materials.Add(_materialObject);
                }
            }
        }
        else
        {
            _apiUrl = AppConfig.HomeybeAPIRoot + "/Actions/getTemplateMaterialList";
            wwwGetAPI = UnityWebRequest.Get(_apiUrl);
            wwwGetAPI.SetRequestHeader("Content-Type", "application/json");

            yield return wwwGetAPI.SendWebRequest();
            if (!wwwGetAPI.isNetworkError && !wwwGetAPI.isHttpError)
            {
                var fileTime = DateTime.Now.ToString("yyyyMMdd");
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "TemplateMaterialList_" + fileTime + ".txt"), wwwGetAPI.downloadHandler.text);
                JSONObject jsondata = (JSONObject)JSON.Parse(wwwGetAPI.downloadHandler.text);
                if (wwwGetAPI.downloadHandler.text != "")
                {
                    var jsonData = wwwGetAPI.downloadHandler.text;
                }
                foreach (KeyValuePair<string, JSONNode> pair in jsondata["data"].AsArray)
                {
                    var materialJson = (JSONObject)pair.Value;
                    var status = false;
                    if (AppConfig.GetPlatform == "pc")
                    {
                        status = (bool)materialJson["pcStatus"];
                    }
                    else if (AppConfig.GetPlatform == "ios")
                    {
                        status = (bool)materialJson["iosStatus"];
                    }
                    else if (AppConfig.GetPlatform == "android")
                    {
                        status = (bool)materialJson["androidStatus"];
                    }
                    else if (AppConfig.GetPlatform == "webgl")
                    {
                        status = (bool)materialJson["webGlStatus"];
                    }

                    if (status)
                    {
                        MaterialData _materialObject = new MaterialData(materialJson, true);
                        MM.Materials.Add(_materialObject);
                    }
                }
            }
            wwwGetAPI.downloadHandler.Dispose();
            wwwGetAPI.Dispose();
        }
    }

    //讀取戶型圖貼圖
    public IEnumerator DownloadTilingTexture(FloorData tiling)
    {
        if (tiling.IsLocal)
        {
            var _textures = Resources.LoadAll<Texture2D>(tiling.LocalResourcesPath + tiling.name);
            foreach (var item in _textures)
            {
                tiling.AddTexture(item);
            }
        }
        else
        {
            var textureAry = (JSONArray)JSON.Parse(tiling.textureList);

            for (int i = 0; i < textureAry.Count; i++)
            {
                var _url = AppConfig.HomeybeAPIRoot + "/" + (string)textureAry[i]["apiGetFileUrl"];
                UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(_url);
                yield return iconRequest.SendWebRequest();

                if (!iconRequest.isNetworkError && !iconRequest.isHttpError)
                {
                    Texture2D _newTexture2D = DownloadHandlerTexture.GetContent(iconRequest);
                    _newTexture2D.Compress(false);
                    tiling.AddTexture(_newTexture2D);
                }

                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();

            }
        }

        tiling.downloadedAll = true;
    }

    /// <summary>
    /// 向API請求戶型下載封面
    /// </summary>
    /// <param name="flatdata"></param>
    /// <param name="image"></param>
    /// <param name="image2"></param>
    public IEnumerator DownloadFlatIcon(FlatData flatdata, Image image, Image image2)
    {
        if (flatdata.icon != null)
        {
            image.sprite = flatdata.icon;
            image2.sprite = flatdata.icon;
        }
        else
        {
            var url = flatdata.IconURL;
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }
            UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(url);
            UnityWebRequestAsyncOperation imageLoading = iconRequest.SendWebRequest();
            while (!imageLoading.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            Texture2D _newTexture2D = null;
            if (iconRequest.isNetworkError || iconRequest.isHttpError)
            {
                ResourceRequest request = Resources.LoadAsync<Texture2D>("MaterialsIcons/WhiteIcon");
                yield return new WaitUntil(() => request.isDone == true);
                _newTexture2D = request.asset as Texture2D;
            }
            else
            {

                _newTexture2D = DownloadHandlerTexture.GetContent(iconRequest);
            }


            flatdata.setTexture(_newTexture2D);

            image.sprite = flatdata.icon;
            image2.sprite = flatdata.icon;
            iconRequest.downloadHandler.Dispose();
            iconRequest.Dispose();
        }
    }

    //回傳戶型資料
    public List<FloorData> GetFloorDataList()
    {
        return MM.Tilings;
    }

    //回傳附加資料
    public List<MaterialData> GetMaterialsData()
    {
        return MM.Materials;
    }
    //回傳傢俱資料
    public List<FurnitureData> GetFurnitureData()
    {
        return MM.FurnitureList;
    }
    public List<FurnitureCategory> GetFurnitureCategory()
    {
        return MM.FurnitureCategorys;
    }
    // 回傳平面圖戶別數據
    public List<FlatData> GetFlatsData()
    {
        return MM.FlatList;
    }
    public List<FlatData> GetTemplateFlatsData()
    {
        return MM.TemplateFlatList;
    }

    //回傳概念設計清單
    public List<DesignProject> GetSavedDesignProject()
    {
        return MM.MyProject;
    }

    public void SetLoadingProgress(float progress)
    {

        GetComponent<LoadingController>().SetDownloadProgress(progress);
    }

    #region 切換頁面
    public void GoHomePage()
    {
        SetIsLandscape(true);
        Camera.main.rect = new Rect(0, 0, 1, 1);
        ResetAutoDesgin();
        MV.FloorplanerPage.gameObject.SetActive(false);
        MV.HomePage.gameObject.SetActive(true);

        //UpdateSaveList
        if (GetComponent<HomeController>())
            GetComponent<HomeController>().UpdateSaveList();
    }
    public void GoLoginPage()
    {
        SetAll(false);

        SetIsLandscape(true);
        MV.LoginPage.gameObject.SetActive(true);

    }
    public void GoProjectPage()
    {
        SetAll(false);

        SetIsLandscape(true);
        MV.ProjectPage.gameObject.SetActive(true);
    }
    public void GoDesignPage()
    {
        SetAll(false);

        SetIsLandscape(true);
        MV.DesignPage.gameObject.SetActive(true);
    }
    public void GoLoadingPage()
    {
        MV.HomePage.gameObject.SetActive(false);
        MV.LoadingPage.gameObject.SetActive(true);
    }
    public void GoFloorplanerPage()
    {
        SetAll(false);
        SetIsLandscape(true);
        MV.FloorplanerPage.gameObject.SetActive(true);
    }

    public void GoARPage()
    {
        SetIsLandscape(false);
        SetAll(false);


        MV.ARScenePage.gameObject.SetActive(true);

    }
    #endregion

    public void SetAll(bool state)
    {
        foreach (var page in Pages)
        {
            page.gameObject.SetActive(state);
        }
    }
    void SetIsLandscape(bool state)
    {
        if (AppConfig.IsIpad)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = state;
            Screen.autorotateToLandscapeRight = state;
            Screen.autorotateToPortrait = true; ;
            Screen.autorotateToPortraitUpsideDown = false;
        }
    }

    public override void OnOrientationChange()
    {
        Controller[] cs = transform.parent.GetComponentsInChildren<Controller>();

        foreach (Controller c in cs)
        {
            if (c != this)
            {
                c.OnOrientationChange();
            }

        }
    }

    private bool CheckTempFileIsOld(string file)
    {
        var items = Path.GetFileNameWithoutExtension(file).Split('_');
        if (items.Length <= 1) return true; //format not ok.
        if (DateTime.TryParseExact(items.Last(), "yyyyMMdd",
            null, DateTimeStyles.None, out var date) && date >= DateTime.Now.AddDays(-1))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public IEnumerator GetCurrentTimestamp(Action<long> callback)
    {
        var getTimestamp = UnityWebRequest.Get("https://timeapi.io/api/v1/time/current/unix");
        yield return getTimestamp.SendWebRequest();

        long timestamp;

        if (getTimestamp.result == UnityWebRequest.Result.Success)
        {
            var response = (JSONObject)JSON.Parse(getTimestamp.downloadHandler.text);
            timestamp = response["unix_timestamp"];


        }
        else
        {
            timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }



        callback(timestamp);
    }
    #region HTTP請求

    private void OnEnable()
    {
        StartCoroutine(CheckVersion());
    }

    private IEnumerator CheckVersion()
    {
        var versionwww = UnityWebRequest.Get("https://versionservice.example/api/app/version");
        yield return versionwww.SendWebRequest();
        if (versionwww.result == UnityWebRequest.Result.Success)
        {
            var versions = (JSONObject)JSON.Parse(versionwww.downloadHandler.text);
            var iosversion = (JSONObject)versions["ios"];
            var androidversion = (JSONObject)versions["android"];

#if UNITY_ANDROID || UNITY_IOS
            float _currentVersion = float.Parse(Application.version);
            float _latestVersion = float.Parse((string)iosversion["version"]);
#endif
        }
    }


    #endregion

}
