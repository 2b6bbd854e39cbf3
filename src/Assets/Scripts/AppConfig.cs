/*
 * Holds app-wide settings as static properties. Login values such as Token, RefreshToken and LogId
 * persist in PlayerPrefs and read back as "" or 0 when absent, while UserToken and Logpw live only
 * in static fields for the session. Endpoint roots, credit costs and colors are fixed constants,
 * and prefab and material properties call Resources.Load on every read instead of caching.
 * CertificateHandler validation is provided by a separate class that builds an X509 chain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using System.Linq;
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
public static class AppConfig
{
    /// <summary>
    /// Static field only, so this token is lost when the app restarts, unlike Token, which is kept
    /// in PlayerPrefs.
    /// </summary>
    static string _userToken = "";
    public static string LogId
    {
        get
        {
            if (PlayerPrefs.HasKey("logid"))
            {
                return PlayerPrefs.GetString("logid");
            }
            else
                return "";
        }
        set
        {
            PlayerPrefs.SetString("logid", value);
        }
    }
    static string _logpw = "";
    public static string Logpw
    {
        get
        {
            return _logpw;
        }
        // The value stays in memory only. Each assignment also deletes any "Logpw" key left in
        // PlayerPrefs, so no stored copy survives a set.
        set
        {
            _logpw = value;
            PlayerPrefs.DeleteKey("Logpw");
        }
    }
    public static string UserToken
    {
        get
        {
            return _userToken;
        }
        set
        {
            _userToken = value;
        }
    }
    public static string Token
    {
        get
        {
            if (PlayerPrefs.HasKey("Token"))
            {
                return PlayerPrefs.GetString("Token");
            }
            else
                return "";
        }
        set
        {
            PlayerPrefs.SetString("Token", value);
        }
    }
    public static string PhoneLoginSession
    {
        get
        {
            if (PlayerPrefs.HasKey("PhoneLoginSession"))
            {
                return PlayerPrefs.GetString("PhoneLoginSession");
            }
            else
                return "";
        }
        set
        {
            PlayerPrefs.SetString("PhoneLoginSession", value);
        }
    }
    public static string AWSToken
    {
        get
        {
            if (PlayerPrefs.HasKey("AWSToken"))
            {
                return PlayerPrefs.GetString("AWSToken");
            }
            else
                return "";
        }
        set
        {
            PlayerPrefs.SetString("AWSToken", value);
        }
    }

    public static string RefreshToken
    {
        get
        {
            if (PlayerPrefs.HasKey("RefreshToken"))
            {
                return PlayerPrefs.GetString("RefreshToken");
            }
            else
                return "";
        }
        set
        {
            PlayerPrefs.SetString("RefreshToken", value);
        }
    }
    /// <summary>
    /// Integer flag read as 0 when the key was never written; CleanLoginData sets it back to 0.
    /// </summary>
    public static int IsKeepLogin
    {
        get
        {
            if (PlayerPrefs.HasKey("isKeepLogin"))
            {
                return PlayerPrefs.GetInt("isKeepLogin");
            }
            else
                return 0;
        }
        set
        {
            PlayerPrefs.SetInt("isKeepLogin", value);
        }
    }
    /// <summary>
    /// Resets only the keep-login flag and Token. RefreshToken, AWSToken, PhoneLoginSession and
    /// LogId keep their stored values.
    /// </summary>
    public static void CleanLoginData()
    {
        IsKeepLogin = 0;
        Token = "";
    }
    public static string RegLink
    {
        get
        {
            return "https://register.shop.example/";
        }
    }
    public static string APIRoot
    {
        get
        {
            return "https://portal-uat.shop.example";
        }
    }
    public static string HomeybeAPIRoot
    {
        get
        {
            return "https://backend-uat.shop.example";
        }
    }
    /// <summary>
    /// Alias that always returns the same root as HomeybeAPIRoot.
    /// </summary>
    public static string CalnotiaAPIRoot { get { return HomeybeAPIRoot; } }
    public static string DecoAIAWSAPIRoot
    {
        get
        {
            return "https://aws-api.shop.example/Stage";
        }
    }
    public static string FunctionAPIRoot
    {
        get
        {
            return "https://functions-uat.shop.example/api";
        }
    }
    public static string ChargeBeeRoot
    {
        get
        {
            return "https://billing-test.shop.example";
        }
    }
    /// <summary>
    /// Builds an HTTP Basic header from the key followed by a colon and an empty password,
    /// ASCII-encoded then Base64-encoded.
    /// </summary>
    public static string ChargeBeeAuth
    {
        get
        {

            return "Basic " + System.Convert.ToBase64String(
                                        System.Text.Encoding.ASCII.GetBytes(
                                            "YOUR_CHARGEBEE_API_KEY:"
                                        )
                                    );
        }
    }
    public static string GetPlatform
    {
        get
        {
            return "pc";
        }
    }
    public static Color HomeyGreen { get { return new Color32(1, 187, 176, 255); } }
    public static Color HomeyCatSelectedGreen { get { return new Color32(99, 229, 220, 255); } }//#63E5DC
    public static GameObject PointEffect { get { return Resources.Load<GameObject>("UIPrefabs/PointEffect"); } }
    public static string DesignsDir
    {
        get
        {
            return Application.persistentDataPath + "/rootFolder/designs/";
        }
    }
    /// <summary>
    /// Compares the short screen side to the long side, so orientation does not matter. For
    /// example, 1920x1080 gives 0.5625, which is true, and 2532x1170 gives about 0.46, which is
    /// false.
    /// </summary>
    public static bool IsIpad
    {
        get
        {
            // The starting value is always overwritten by one of the two branches below.
            float ratio = 2;
            if (Screen.width >= Screen.height)
                ratio = (float)Screen.height / (float)Screen.width;
            else
                ratio = (float)Screen.width / (float)Screen.height;
            Debug.LogError(ratio);
            if (ratio >= 0.5)
            {
                return true;
            }
            else
                return false;
        }
    }
    public static GameObject WallShingPrefab { get { return Resources.Load<GameObject>("UIPrefabs/WallShingPrefab"); } }
    /// <summary>
    /// The prefab depends on whether ITC_FloorSelector.instance exists at the moment of reading, so
    /// the result can change between calls.
    /// </summary>
    public static GameObject Floor
    {
        get
        {
            if (ITC_FloorSelector.instance != null)
            {
                return Resources.Load("Prefabs/3DModels/Floor_ITC") as GameObject;
            }
            return Resources.Load("Prefabs/3DModels/Floor") as GameObject;
        }
    }
    public static GameObject Point { get { return Resources.Load("Prefabs/Point") as GameObject; } }
    public static GameObject Wall3DTag { get { return Resources.Load("UIPrefabs/WallTag3D") as GameObject; } }
    public static GameObject FlatBase { get { return Resources.Load("Prefabs/3DModels/FlatBase") as GameObject; } }
    public static Material WallShingMaterial { get { return Resources.Load("Materials/wallshing") as Material; } }
    /// <summary>
    /// Does nothing when no object named MainCanvas exists. Otherwise it spawns the effect as a
    /// child of that canvas and moves it to the touch's screen position.
    /// </summary>
    public static void PointPointEffect(TouchObject touchObjects)
    {
        if (!GameObject.Find("MainCanvas")) return;
        var effectInstance = GameObject.Instantiate(PointEffect, GameObject.Find("MainCanvas").transform);
        effectInstance.transform.position = touchObjects.Touch.position;
    }
    /// <summary>
    /// Offsets from character code 65, so 0 gives "A" and 2 gives "C". An index of 26 or more
    /// leaves the uppercase letters, for example 26 gives "[".
    /// </summary>
    public static string GetIntToAlphabets(int index)
    {
        string text = "";
        int m = 65 + index;
        text += ((char)m).ToString();
        return text;
    }
    public static int AIStylingCost
    {
        get
        {
            return 50;
        }
    }
    public static int AIEditingCost
    {
        get
        {
            return 10;
        }
    }
    /// <summary>
    /// Uses substring matches checked in this order, and the first match wins. An unrecognised plan
    /// returns 0, and a null subtype throws on Contains.
    /// </summary>
    public static int MonthlyCredits(string subtype)
    {
        if (subtype.Contains("PelbeRo-Free"))
        {
            return 188;
        }
        if (subtype.Contains("PelbeRo-Simple-Mode"))
        {
            return 1388;
        }
        if (subtype.Contains("PelbeRo-Between-Simple-Advanced"))
        {
            return 9888;
        }
        if (subtype.Contains("PelbeRo-Advanced-Mode"))
        {
            return 23888;
        }
        return 0;
    }
}
/// <summary>
/// Replaces UnityWebRequest's certificate check with the result of building a chain for the server
/// certificate.
/// </summary>
public class BypassCertificate : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // An empty or missing certificate is rejected before any parsing.
        if (certificateData == null || certificateData.Length == 0)
            return false;
        try
        {
            X509Certificate2 certificate = new X509Certificate2(certificateData);
            X509Chain chain = new X509Chain();
            // Returns whatever X509Chain.Build reports under the default chain policy. A parse
            // error in the constructor is caught below and also counts as rejection.
            return chain.Build(certificate);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
