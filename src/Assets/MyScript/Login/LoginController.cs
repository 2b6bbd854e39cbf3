/*
 * Runs the login screen: email and password, phone OTP, Google social login, registration, email
 * verification and password reset. Each public entry point starts a coroutine that posts JSON to a
 * backend, then writes the outcome into the view and into shared state in AppConfig and
 * MainController.UserData. A successful email, phone, social or kept login replaces UserData and
 * then hands off to GetBackUserData. That coroutine fills in account fields, calls UGSCore, and
 * waits for GetSubscriptionInfo to look up or create the billing customer, possibly starting a
 * monthly credit top-up. Only after that does it move to the home or design page.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Derives from Controller. Start calls base.Start before touching the view, and OnActive overrides
/// a base hook to refill the input fields each time the screen is shown.
/// </summary>
public class LoginController : Controller
{

    /// <summary>
    /// Set once in Start by casting MyView. Every UI update in the class goes through it, in both
    /// the portrait fields and the fields ending in _land.
    /// </summary>
    private LoginView lv;


    public bool IsPreKeepLogin;
    #region Life Cycle
    /// <summary>
    /// Runs in a fixed order: the view cast, then an optional kept login, then filling the fields,
    /// then the Google resume. DirectLogin never yields itself, so it runs to completion inside
    /// StartCoroutine. The GetBackUserData coroutine it may start pauses at its first web request,
    /// so the field assignments below still run right away.
    /// </summary>
    void Start()
    {
        base.Start();
        this.lv = (LoginView)MyView;

        // The flag is an int. SetKeepLoginData, which sets it to 1, is the only place in this
        // class that changes it.
        if(AppConfig.IsKeepLogin == 1)
		{
            StartCoroutine(DirectLogin());
            
        }



        lv.UserID.text = AppConfig.LogId;
        lv.UserPW.text = AppConfig.Logpw;
        // The keep-login toggles are reset on every start. Kept login therefore survives only
        // through the AppConfig values written by SetKeepLoginData, not through the toggle state.
        lv.KeepLoginToggle.isOn = false;

        lv.UserID_land.text = AppConfig.LogId;
        lv.UserPW_land.text = AppConfig.Logpw;
        lv.KeepLoginToggle_land.isOn = false;



        // Every Unity log message is routed to OnLogMessageReceived, whose body is empty.
        Application.logMessageReceived += OnLogMessageReceived;
        // The GoogleAuth instance must exist before TryResume, and GoogleSignIn and
        // OnGetTokenResponse also depend on this field.
        GoogleAuth = new Assets.SimpleSignIn.Google.Scripts.GoogleAuth(null);
        // OnSignIn is passed as the resume callback, so a resumed Google session goes through
        // SocialLoginWWWNewAWS exactly like an interactive sign-in. OnGetTokenResponse only checks
        // the ID token signature.
        GoogleAuth.TryResume(OnSignIn, OnGetTokenResponse);
    }
    #endregion

    #region Request/Response Handling
    /// <summary>
    /// The id and password are stored in AppConfig before the request. Start and OnActive refill
    /// the inputs from these values even if the login then fails. The quickLogin argument is not
    /// read.
    /// </summary>
    public void Login(string id, string pw, bool quickLogin = false)
    {
        AppConfig.LogId = id;
        AppConfig.Logpw = pw;

        // The button is disabled and the blocking panels are shown here. LoginWWWNewAWS hides the
        // panels when it ends and re-enables the button only on its error paths; on success,
        // GetBackUserData re-enables it.
        lv.LoginBtn_land.interactable = false;
        lv.LoadingBlockPanel.gameObject.SetActive(true);
        lv.LoadingBlockPanel_land.gameObject.SetActive(true);
        // Clears messages such as EmailVerified or PasswordResetOk, which the verify and reset
        // flows leave in OtherMeg_land.
        lv.OtherMeg_land.text = "";
        StartCoroutine(LoginWWWNewAWS(id, pw));
    }


    /// <summary>
    /// Logs in with the key pair from VersionSelect.GetOfficeKey: index 0 is sent as Email and the
    /// MD5 of index 1 as Password. LoginWWW starts this for office accounts whose name contains
    /// Guest. On success it rebuilds UserData but carries over the previous read-only flag and a
    /// name suffix.
    /// </summary>
    IEnumerator LoingChildWWW()
    {

        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        string[] officekey = VersionSelect.Instance.GetOfficeKey();

        jparam = new JSONObject();
        jparam.Add("Email", officekey[0]);
        jparam.Add("Password", GetMD5Hash(officekey[1]));


        // Calls the same GateApi endpoint and stk header scheme as LoginWWW.
        string url = AppConfig.CalnotiaAPIRoot + "/GateApi/Login";
        // UnityWebRequest.Post with an empty WWWForm only sets up the POST and the URL. The upload
        // handler is then replaced with the raw UTF-8 JSON body, and the same pattern is used by
        // every JSON request in this class.
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");
        // The stk header is produced by TimeTokenEnc at send time, so it changes with each
        // request.
        www.SetRequestHeader("stk", TimeTokenEnc());

        yield return www.SendWebRequest();

        // Any transport or HTTP error status shows the same fixed no-connection message.
        if (www.isNetworkError || www.isHttpError)
        {
            // Error
            lv.LoginMeg.text = "沒有網絡連線";
            lv.LoginMeg_land.text = "沒有網絡連線";
        }
        else
        {
            // bool.Parse needs the success field's text to be true or false, ignoring case. Any
            // other text throws and stops the coroutine before the panels are hidden.
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

            if (bool.Parse((string)jsonObject["success"]))
            {
                // These two values are read before the next line replaces UserData. Afterwards
                // only the new object, built from the office-key login, is reachable.
                bool lockread = GetComponent<MainController>().UserData.Readonly;
                string lastname = GetComponent<MainController>().UserData.UserName;

                GetComponent<MainController>().UserData = new UserData(jsonObject);

                // Only the Office version rebuilds the account as a viewer or client. Other
                // versions skip straight to navigation.
                if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
                {
                    GetComponent<MainController>().UserData.IsofficeAccount = true;
                    GetComponent<MainController>().UserData.Readonly = lockread;
                    GetComponent<MainController>().UserData.IsViewer = lockread;
                    if (lockread)
                    {
                        GetComponent<MainController>().UserData.UserType = "viewer";
                    }
                    else
                    {
                        GetComponent<MainController>().UserData.UserType = "client";
                    }
                    // Keeps the text after the first underscore of the previous user name. For
                    // example, Guest_Room12 gives Room12. A name with no underscore makes index 1
                    // out of range and throws.
                    GetComponent<MainController>().UserData.Remark = lastname.Split('_')[1];
                    MainController mC = GetComponent<MainController>();
                    // The list is cleared before the refill, so it holds only what ListDesign
                    // returns. If the request fails, the list stays empty.
                    mC.GetSavedDesignProject().Clear();
                    UnityWebRequest www2 = UnityWebRequest.Get(AppConfig.CalnotiaAPIRoot + "/Actions/ListDesign");
                    www2.SetRequestHeader("Content-Type", "application/json");
                    // The token comes from the UserData just built from the login response, so the
                    // ListDesign call is made as the office-key account.
                    www2.SetRequestHeader("Authorization", "Bearer " + mC.UserData.Token);

                    yield return www2.SendWebRequest();
                    if (www2.isNetworkError || www2.isHttpError)
                    {
                        Debug.LogError(www2.error);
                    }
                    else
                    {
                        jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www2.downloadHandler.text);
                        // Each element of data is cast to JSONObject for DesignProject. Elements
                        // that are not objects arrive as null.
                        foreach (KeyValuePair<string, JSONNode> kvp in jsonObject["data"].AsArray)
                        {
                            DesignProject dp = new DesignProject(kvp.Value as JSONObject);
                            mC.GetSavedDesignProject().Add(dp);
                        }
                    }

                    // If MainController has not finished its initial download, the login view is
                    // only hidden and no page is opened.
                    if (!GetComponent<MainController>().IsFinishInitDownload)
                    {
                        lv.gameObject.SetActive(false);
                    }
                    else
                    {
                        GetComponent<MainController>().GoHomePage();
                    }
                }
                else
                {
                    // Outside the Office version, DesigningLogin chooses between going back to the
                    // design page and opening the project page.
                    if(GetComponent<MainController>().DesigningLogin)
                    {
                        BackToDesign();
                    }
                    else
                    {
                        GetComponent<MainController>().GoProjectPage();
                    }
                    
                }
            }
            else
            {
                lv.LoginMeg.text = "用戶ID或密碼錯誤";
                lv.LoginMeg_land.text = "用戶ID或密碼錯誤";
            }
        }

        // Both branches reach these lines, because this coroutine has no early exit after the
        // request.
        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Email login against the DecoAIAWSAPIRoot backend. The 403 and 422 checks come before the
    /// result check because those statuses also count as failures there and would otherwise show
    /// the generic NetworkError text.
    /// </summary>
    IEnumerator LoginWWWNewAWS(string id, string pw)
    {
        lv.LoginMeg.text = "";
        lv.LoginMeg_land.text = "";
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();

        jparam.Add("email", id);
        jparam.Add("password", pw);


        // The password is sent as typed, unlike the MD5 hashing in LoginWWW.
        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/login/email";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 403 status is shown as invalid email or password.
        if (www.responseCode == 403)
        {
            lv.LoginBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("InvalidEmailOrPassword", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("InvalidEmailOrPassword", "Login");
        }
        else if (www.responseCode == 422)
        {
            lv.LoginBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("EmailNotVerified", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("EmailNotVerified", "Login");
            lv.VerifyEmailUserID_land.text = id;
            lv.VerifyEmailCode_land.text = "";
            lv.VerifyEmailTitle_land.text = VersionSelect.Instance.GetLocalizedString("EmailNotVerified","Login");
            lv.VerifyEmailPanel_land.gameObject.SetActive(true);
        }
        else if (www.result != UnityWebRequest.Result.Success)
        {
            // Error
            lv.LoginBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
        }
        else
        {
            
            // Success path. AppConfig.Token and UserData must be set before GetBackUserData
            // starts, because that coroutine writes its account fields into the UserData object
            // created here.
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

            AppConfig.LogId = id;
            AppConfig.Token = (string)jsonObject["accessToken"];
            // IsLogined is set before the account and subscription lookups finish, and it is not
            // reset if GetBackUserData later receives a status other than 200.
            GetComponent<MainController>().IsLogined = true;
            GetComponent<MainController>().UserData = new UserData(
                (string)jsonObject["accessToken"],
                (string)jsonObject["awsAccessToken"],
                (string)jsonObject["refreshToken"],
                id
                ) ;
            // Navigation and re-enabling the login button are both left to GetBackUserData.
            StartCoroutine(GetBackUserData((string)jsonObject["accessToken"]));
        }

        // The panels are hidden as soon as this response is handled, while GetBackUserData may
        // still be waiting on /account.
        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);

        // This runs after every branch above whenever the portrait toggle is on. On the success
        // path GetBackUserData is paused at its first request, so UserData.Email has not yet been
        // overwritten from /account when SetKeepLoginData copies it.
        if (lv.KeepLoginToggle.isOn)
        {
                SetKeepLoginData();
        }

    }


    /// <summary>
    /// This is a two-step flow. Calling it with no code asks for an OTP and stores a session.
    /// Calling it again with the code sends the code together with that stored session.
    /// </summary>
    public void PhoneLogin(string phone, string otpcode = "")
    {
        lv.OtherMeg_land.text = "";
        StartCoroutine(PhoneLoginWWW(phone, otpcode));
    }

    string phoneLoginSession = "";
    IEnumerator PhoneLoginWWW(string phone, string otpcode = "")
    {
        // The send-OTP button stays disabled until an error occurs or an OTP login succeeds. After
        // a successful OTP request it remains disabled.
        lv.LoginSendOTPBtn_land.interactable = false;
        lv.LoginMeg.text = "";
        lv.LoginMeg_land.text = "";
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();

        // Prepends +852 to the number as entered. For example, 91234567 becomes +85291234567, so
        // the caller must pass the local number without a country code.
        jparam.Add("phone", "+852" + phone);
        // The code and the session from the first step are only added when an OTP is given. The
        // session is read from AppConfig.PhoneLoginSession, which is set in the else branch below.
        if(otpcode != "")
        {
            jparam.Add("code", otpcode);
            jparam.Add("session", AppConfig.PhoneLoginSession);
        }


        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/login/phone";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 403 status is shown as no account for this phone number.
        if (www.responseCode == 403)
        {
            lv.LoginSendOTPBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("NoAccountWithPhone", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("NoAccountWithPhone", "Login");
        }
        else if (www.responseCode == 422)
        {
            lv.LoginSendOTPBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("InvalidOTP", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("InvalidOTP", "Login");
        }
        else if (www.result != UnityWebRequest.Result.Success)
        {
            // Error
            lv.LoginSendOTPBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
        }
        else
        {

            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.
            if (otpcode != "")
            {
                
                AppConfig.Token = (string)jsonObject["accessToken"];
                GetComponent<MainController>().IsLogined = true;
                GetComponent<MainController>().UserData = new UserData(
                    (string)jsonObject["accessToken"],
                    (string)jsonObject["awsAccessToken"],
                    (string)jsonObject["refreshToken"],"");
                // LogId is copied from UserData.AccountID before GetBackUserData assigns the
                // account id. GetBackUserData later replaces LogId with the account email.
                AppConfig.LogId = GetComponent<MainController>().UserData.AccountID;
                StartCoroutine(GetBackUserData((string)jsonObject["accessToken"]));
                lv.LoginSendOTPBtn_land.interactable = true;
            }
			else
			{
                // First step: the server's session value is kept in AppConfig for the second call,
                // which must include it with the code.
                AppConfig.PhoneLoginSession = (string)jsonObject["session"];
                lv.LoginSendOTPBtn_land.interactable = false;
            }
        }
    }

    /// <summary>
    /// Shared by email, phone, social and kept logins. It sends a PUT to /account with an empty
    /// JSON object and the bearer token. Only a 200 response fills in the account fields, calls
    /// UGSCore, waits for the subscription lookup and then navigates. Any other status just
    /// re-enables the login button.
    /// </summary>
    IEnumerator GetBackUserData(string accessToken)
    {
        WWWForm form = new WWWForm();

        string strdata = "{}";


        string url = AppConfig.DecoAIAWSAPIRoot + "/account";
        UnityWebRequest www = UnityWebRequest.Put(url, strdata);
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer "+ accessToken );

        yield return www.SendWebRequest();

        if (www.responseCode == 200)
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            string accountid = (string)jsonObject["id"];
            string name = (string)jsonObject["name"];
            // The email is taken from the createdBy field of the account.
            string email = (string)jsonObject["createdBy"];
            int credit = (int)jsonObject["credit"];
            GetComponent<MainController>().UserData.AccountID = accountid;
            GetComponent<MainController>().UserData.Email = email;
            // LogId is switched to the account email, and SetKeepLoginData and the input fields
            // later read it from here.
            AppConfig.LogId = GetComponent<MainController>().UserData.Email;
            GetComponent<MainController>().UserData.UserName = name;
            GetComponent<MainController>().UserData.OwnCredit = credit;
            // Must come after AccountID is assigned above, because LoginUnityCloud builds its
            // credentials from it.
            LoginUnityCloud();
            // yield return on the nested coroutine waits for the whole subscription lookup,
            // including customer creation. Subscription data is therefore in UserData before any
            // page is opened.
            yield return StartCoroutine(GetSubscriptionInfo(GetComponent<MainController>().UserData.AccountID, GetComponent<MainController>().UserData.Email, GetComponent<MainController>().UserData.UserName));
            
            if (GetComponent<MainController>().DesigningLogin)
            {
                BackToDesign();
            }
            else
            {
                GetComponent<MainController>().GoHomePage();
            }
        }
        
        

        // This runs whatever the /account status, so the button is always usable again after a
        // login attempt reaches this coroutine.
        lv.LoginBtn_land.interactable = true;
    }

    /// <summary>
    /// Logs in against the CalnotiaAPIRoot GateApi endpoint with an MD5 hex password and the stk
    /// header. Office accounts either hand off to LoingChildWWW or list their designs. Other
    /// versions sign in to UGSCore with returned tokens when present, then wait for the
    /// subscription lookup before navigating.
    /// </summary>
    IEnumerator LoginWWW(string id, string pw,bool LockRead_useForOffice=false)
    {
        lv.LoginMeg.text = "";
        lv.LoginMeg_land.text = "";

        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("Email", id);
        jparam.Add("Password", GetMD5Hash(pw));
        
        

       
        string url = AppConfig.CalnotiaAPIRoot + "/GateApi/Login";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("stk", TimeTokenEnc());

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            lv.LoginMeg.text = "沒有網絡連線";
            lv.LoginMeg_land.text = "沒有網絡連線";
        }
        else
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            

            // Like LoingChildWWW, this relies on bool.Parse of the success field and throws on any
            // other text.
            if (bool.Parse((string)jsonObject["success"]))
            {
                GetComponent<MainController>().IsLogined = true;
                GetComponent<MainController>().UserData = new UserData(jsonObject);

                if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office)
                {
                    // The match is case-sensitive. The yield break skips the panel hiding and
                    // keep-login step at the end of this coroutine; LoingChildWWW hides the panels
                    // itself.
                    if (GetComponent<MainController>().UserData.UserName.Contains("Guest"))
                    {
                        StartCoroutine(LoingChildWWW());
                        yield break;
                    }
                    // Office accounts that did not take the Guest branch become admin.
                    GetComponent<MainController>().UserData.UserType = "admin";
                    MainController mC = GetComponent<MainController>();
                    mC.GetSavedDesignProject().Clear();
                    UnityWebRequest www2 = UnityWebRequest.Get(AppConfig.CalnotiaAPIRoot + "/Actions/ListDesign");
                    www2.SetRequestHeader("Content-Type", "application/json");
                    www2.SetRequestHeader("Authorization", "Bearer " + mC.UserData.Token);

                    yield return www2.SendWebRequest();
                    // A failed ListDesign request is skipped without a log, leaving the cleared
                    // list empty.
                    if (!www2.isNetworkError && !www2.isHttpError)
                    {
                        jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www2.downloadHandler.text);
                        foreach (KeyValuePair<string, JSONNode> kvp in jsonObject["data"].AsArray)
                        {
                            DesignProject dp = new DesignProject(kvp.Value as JSONObject);
                            mC.GetSavedDesignProject().Add(dp);
                        }
                    }

                    if (!GetComponent<MainController>().IsFinishInitDownload)
                    {
                        lv.gameObject.SetActive(false);
                    }
                    else
                    {
                        GetComponent<MainController>().GoHomePage();
                    }
                }
                else
                {
                    // Takes the first 19 characters of AccountID and prefixes U. For example,
                    // abcdefghijklmnopqrstuvwx gives Uabcdefghijklmnopqrs. An AccountID shorter
                    // than 19 characters throws.
                    string custid =  GetComponent<MainController>().UserData.AccountID.Substring(0,19);
                    custid = "U"+custid;
                    // SimpleJSON returns a placeholder for missing keys that compares equal to
                    // null. This check therefore skips the UGSCore sign-in when the response has
                    // no unityAccessToken.
                    if (jsonObject["unityAccessToken"] != null)
                    {
                        string unityAccessToken = (string)jsonObject["unityAccessToken"];
                        string unitySessionToken = (string)jsonObject["unitySessionToken"];
                        UGSCore.Instance.SignUserWithCustomTokenWithAutoRefresh(unityAccessToken, unitySessionToken);

                    }

                    yield return StartCoroutine(GetSubscriptionInfo(GetComponent<MainController>().UserData.AccountID, GetComponent<MainController>().UserData.Email, GetComponent<MainController>().UserData.UserName));
                    if (GetComponent<MainController>().DesigningLogin)
                    {
                        BackToDesign();
                    }
                    else
                    {
                        GetComponent<MainController>().GoHomePage();
                    }

                }

            }
            else
            {
                lv.LoginMeg.text = "用戶ID或密碼錯誤";
                lv.LoginMeg_land.text = "用戶ID或密碼錯誤";
            }        
                
        }

        
        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);

        if (lv.KeepLoginToggle.isOn)
        {
            SetKeepLoginData();
        }
    }

    /// <summary>
    /// Looks up the billing customer by account id. If there is none, it creates one. Otherwise it
    /// fetches that customer's active or in-trial subscriptions and records the first one. For an
    /// active subscription it asks MainController for the current time to decide on a monthly
    /// credit top-up. Any failed request ends the lookup without a message.
    /// </summary>
    private IEnumerator GetSubscriptionInfo(string userid, string emailid, string username)
    {
        //get customer info
        string reqPara = "?id[is]=" + userid + "&limit=1";
        string SubscriptionUrl = AppConfig.ChargeBeeRoot + "/api/v2/customers" + reqPara;
        UnityWebRequest www = UnityWebRequest.Get(new System.Uri(SubscriptionUrl));
        // Literal square brackets in the built URL are rewritten as %5b and %5d. For example,
        // id[is] reaches the server as id%5bis%5d.
        www.url = www.url.Replace("[", "%5b").Replace("]", "%5d");

        www.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
        yield return www.SendWebRequest();
        if (www.result == UnityWebRequest.Result.Success)
        {
            JSONArray jsonObject = (JSONArray)SimpleJSON.JSON.Parse(www.downloadHandler.text)["list"];
            // An empty list means no customer has this id yet, so one is created with the account
            // id, name and email.
            if (jsonObject.Count == 0)
            {
                //Create customer
                WWWForm form = new WWWForm();
                form.AddField("id", userid);
                form.AddField("first_name", username);
                form.AddField("email", emailid);
                www = UnityWebRequest.Post(AppConfig.ChargeBeeRoot + "/api/v2/customers", form);
                www.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    JSONObject customer = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text)["customer"];
                    // UserData gets customer-only subscription data from the created record.
                    GetComponent<MainController>().UserData.CreateSubscriptionData((string)customer["id"], (string)customer["email"]);
                }

            }
            else
            {

                // Only the first listed customer is used, which matches the limit=1 in the query.
                string customerid = (string)jsonObject[0]["customer"]["id"];
                string email = (string)jsonObject[0]["customer"]["email"];
                //Get Subscription
                reqPara = "?customer_id[is]=" + customerid + "&status[in]=[active,in_trial]";
                SubscriptionUrl = AppConfig.ChargeBeeRoot + "/api/v2/subscriptions" + reqPara;
                www = UnityWebRequest.Get(new System.Uri(SubscriptionUrl));
                www.url = www.url.Replace("[", "%5b").Replace("]", "%5d");

                www.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {

                    JSONArray jsonObject2 = (JSONArray)SimpleJSON.JSON.Parse(www.downloadHandler.text)["list"];
                    if (jsonObject2.Count > 0)
                    {
                        // JSONArray enumeration yields key/value pairs, and only the value is
                        // used.
                        foreach (KeyValuePair<string, JSONNode> kvp in jsonObject2)
                        {
                            
                            JSONObject jx = (JSONObject)kvp.Value;
                            string customerid2 = (string)jx["customer"]["id"];
                            string email2 = (string)jx["customer"]["email"];



                            JSONObject jo = (JSONObject)jx["subscription"];
                            //Check subscription status
                            string substatus = (string)jo["status"];

                            string subid = (string)jo["id"];
                            Int64 lastlogin = 0;
                            // Stays 0 when the subscription has no last_monthlycredits_day
                            // metadata. That forces a top-up in checktime below.
                            Int64 lastmonthlycreditsday = 0;
                            // The status is checked again on the client. Together with the break
                            // below, only the first active or in_trial entry is handled.
                            if (substatus == "active" || substatus == "in_trial")
                            {
                                // Missing metadata keys come back as SimpleJSON placeholders that
                                // equal null, so absent values keep their 0 defaults.
                                if (jo["meta_data"] != null)
                                {
                                    if (jo["meta_data"]["last_login_day"] != null)
                                    {
                                        lastlogin = (int)jo["meta_data"]["last_login_day"];
                                    }
                                    if (jo["meta_data"]["last_monthlycredits_day"] != null)
                                    {
                                        lastmonthlycreditsday = (int)jo["meta_data"]["last_monthlycredits_day"];
                                    }

                                }

                                // Recorded before any top-up can start, because
                                // UpdateChargeBeeLastMonthlycreditsDay reads
                                // UserData.Subscription.SubscriptionName for the amount.
                                GetComponent<MainController>().UserData.CreateSubscriptionDataWithActive(customerid2, email2, (string)jo["id"], jo);


                                // Called with the current time in Unix seconds. Both times are
                                // converted to local dates. A top-up runs when no previous top-up
                                // is recorded or the calendar month differs: last top-up in month
                                // 3 and now month 4 qualifies, while both in month 4 of the same
                                // year does not.
                                Action<long> checktime = (long time) =>
                                {
                                    var unixDate = DateTimeOffset.FromUnixTimeSeconds(time);
                                    DateTime targettime = unixDate.LocalDateTime;

                                    var unixDate2 = DateTimeOffset.FromUnixTimeSeconds(lastmonthlycreditsday);
                                    DateTime lastmonthlycreditsdaytime = unixDate2.LocalDateTime;
                                    if (lastmonthlycreditsday == 0 || IsNewMonthSince(lastmonthlycreditsdaytime, targettime))
                                    {
                                        JSONObject metaObject = new JSONObject();

                                        metaObject.Add("last_login_day", (float)time);
                                        metaObject.Add("last_monthlycredits_day", (float)time);
                                        // The new metadata is only written after the top-up
                                        // succeeds, because that happens inside
                                        // UpdateChargeBeeLastMonthlycreditsDay. A failed top-up is
                                        // tried again on the next login.
                                        StartCoroutine(UpdateChargeBeeLastMonthlycreditsDay(subid, metaObject.ToString()));
                                    }
                                };
                                // GetCurrentTimestamp on MainController is given checktime as its
                                // callback, and this lookup does not wait for it.
                                StartCoroutine(GetComponent<MainController>().GetCurrentTimestamp(checktime));

                                break;
                            }
                        }
                    }
                    else // no subscription, create customer one
                    {
                        // There is no active or in-trial subscription, so only the customer id and
                        // email are recorded.
                        GetComponent<MainController>().UserData.CreateSubscriptionData(customerid, email);
                    }

                }

                
            }
        }


    }

    /// <summary>
    /// Compares calendar year and month only, not elapsed time, and in either direction. Day 31 of
    /// one month and day 1 of the next returns true. Month 12 of one year against month 1 of the
    /// next also returns true because the years differ.
    /// </summary>
    public bool IsNewMonthSince(DateTime target, DateTime baseDate)
    {
        // 檢查年份是否與基準日期不同
        if (target.Year != baseDate.Year)
        {
            return true;
        }
        // 檢查月份是否與基準日期不同
        else if (target.Month != baseDate.Month)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends meta_data as a form field holding a JSON string. A time of 1000 gives {
    /// "last_login_day":1000}. The request is disposed after it completes.
    /// </summary>
    IEnumerator UpdateChargeBeeLastLoginDay(string subid, long time)
    {
        WWWForm form = new WWWForm();
        form.AddField("meta_data", "{ \"last_login_day\":" + time.ToString() + "}");
        string SubscriptionUrl = AppConfig.ChargeBeeRoot + "/api/v2/subscriptions/" + subid + "/update_for_items";

        UnityWebRequest Updatewww = UnityWebRequest.Post(SubscriptionUrl, form);

        Updatewww.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
        yield return Updatewww.SendWebRequest();

        Updatewww.Dispose();
    }

    /// <summary>
    /// Adds the plan's monthly credits via /credit/topup, authorised with the user's bearer token.
    /// Only on a 200 response does it store balanceAfter as OwnCredit and then write the given
    /// metadata to the subscription.
    /// </summary>
    IEnumerator UpdateChargeBeeLastMonthlycreditsDay(string subid,string metadata)
    {
        WWWForm form = new WWWForm();
        JSONObject jsonObjectnew = new JSONObject();
        // The amount is looked up by subscription name through AppConfig.MonthlyCredits, so
        // subscription data must already be in UserData.
        jsonObjectnew.Add("amount", AppConfig.MonthlyCredits(GetComponent<MainController>().UserData.Subscription.SubscriptionName));
        jsonObjectnew.Add("paymentMethod", "MonthlyCredits");
        jsonObjectnew.Add("paymentReference", subid);
        string url = AppConfig.DecoAIAWSAPIRoot + "/credit/topup";
        UnityWebRequest Updatewww = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonObjectnew.ToString()));
        uploadHandler.contentType = "application/json";
        Updatewww.uploadHandler = uploadHandler;
        Updatewww.SetRequestHeader("Authorization", "Bearer " + GetComponent<MainController>().UserData.Token);
        yield return Updatewww.SendWebRequest();
        if (Updatewww.responseCode == 200)
        {
            JSONObject jsonObjectupdate = (JSONObject)SimpleJSON.JSON.Parse(Updatewww.downloadHandler.text);
            int credit = (int)jsonObjectupdate["balanceAfter"];
            GetComponent<MainController>().UserData.OwnCredit = credit;

            WWWForm form2 = new WWWForm();
            form2.AddField("meta_data",metadata);
            string SubscriptionUrl = AppConfig.ChargeBeeRoot + "/api/v2/subscriptions/" + subid + "/update_for_items";
            UnityWebRequest Updatewww2 = UnityWebRequest.Post(SubscriptionUrl, form2);
            Updatewww2.SetRequestHeader("Authorization", AppConfig.ChargeBeeAuth);
            yield return Updatewww2.SendWebRequest();
            Updatewww2.Dispose();
        }
    }


    /// <summary>
    /// The phone number arrives as an int, so leading zeros are lost in ToString, and the number
    /// must fit in an int. The id and password are saved to AppConfig before the request, as in
    /// Login.
    /// </summary>
    public void Register(string id, string pw, string name, int phone, string companyname)
    {
        AppConfig.LogId = id;
        AppConfig.Logpw = pw;
        lv.LoadingBlockPanel.gameObject.SetActive(true);
        lv.LoadingBlockPanel_land.gameObject.SetActive(true);
        StartCoroutine(RegisterWWWNewAWS(id, pw, name, phone, companyname));
    }

    /// <summary>
    /// Registers on the DecoAIAWSAPIRoot backend. Only 500 and 422 are handled as errors. Every
    /// other status takes the success branch, which closes the register panel and opens email
    /// verification pre-filled with the id.
    /// </summary>
    IEnumerator RegisterWWWNewAWS(string id, string pw, string name, int phone, string companyname)
    {
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();

        jparam.Add("email", id);
        jparam.Add("password", pw);
        // The phone number gets the same +852 prefix as in PhoneLoginWWW.
        jparam.Add("phone", "+852" + phone.ToString());
        jparam.Add("name", name);
        jparam.Add("companyName", companyname);


        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/register";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 500 status is shown as NetworkError, and the confirm button is re-enabled so the user
        // can try again.
        if (www.responseCode == 500)
        {
            // Error. network
            lv.RegisterMsg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.RegisterConfirmBtn.interactable = true;

        }
        else if (www.responseCode == 422)
        {
            lv.RegisterMsg.text = VersionSelect.Instance.GetLocalizedString("UserAlreadyExists", "Login");
            lv.RegisterConfirmBtn.interactable = true;
        }
        else
        {

            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.
            lv.RegisterPanel_land.gameObject.SetActive(false);
            lv.VerifyEmailUserID_land.text = id;
            lv.VerifyEmailCode_land.text = "";
            lv.VerifyEmailTitle_land.text = VersionSelect.Instance.GetLocalizedString("UserRegistered","Login");
            lv.RegisterConfirmBtn.interactable = true;
            lv.VerifyEmailPanel_land.gameObject.SetActive(true);
            lv.RegisterMsg.text = VersionSelect.Instance.GetLocalizedString("UserRegistered","Login");
        } 

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Registers against the GateApi endpoint with an MD5 hex password and the stk header. The name
    /// is sent as both Name and CompanyName, and fixed Chinese messages are shown in place of
    /// localised strings.
    /// </summary>
    IEnumerator RegisterWWW(string id, string pw, string name)
    {

        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("Email", id);
        jparam.Add("Password", GetMD5Hash(pw));

        jparam.Add("Name", name);
        jparam.Add("CompanyName", name);



        string url = AppConfig.CalnotiaAPIRoot + "/GateApi/userRegister";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("stk", TimeTokenEnc());

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            // Error
            lv.RegisterMsg.text = "網絡錯誤";
        }
        else
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

            if (bool.Parse((string)jsonObject["success"]))
            {
                lv.RegisterMsg.text = "注冊成功，可登入使用DecoAI";
            }
            else
            {
                lv.RegisterMsg.text = "用戶名或電郵已被使用";
            }
        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }


    /// <summary>
    /// Expects the email and the code typed into the verify panel, which is opened by the 422
    /// branch of LoginWWWNewAWS or by a successful registration.
    /// </summary>
    public void VerifyEmail(string id, string code)
    {
        StartCoroutine(VerifyEmailWWW(id, code));
    }

    IEnumerator VerifyEmailWWW(string id, string code)
    {
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("email", id);
        jparam.Add("code", code);


        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/verify-email";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 500 status is NetworkError and a 422 is an invalid code. Any other status counts as
        // verified: the panel closes and its inputs are cleared.
        if (www.responseCode == 500)
        {
            // Error
            lv.VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
        }else if (www.responseCode == 422)
        {
            lv.VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("InvalidVerifyCode", "Login");
        }
        else
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

                lv.OtherMeg_land.text = VersionSelect.Instance.GetLocalizedString("EmailVerified","Login");
                lv.VerifyEmailPanel_land.gameObject.SetActive(false);
            lv.VerifyEmailUserID_land.text = "";
            lv.VerifyEmailCode_land.text = "";

        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }


    /// <summary>
    /// Asks the backend to send the verification code again. This has the same 500-only error
    /// handling as the other auth calls.
    /// </summary>
    public void ResetVerifyEmailCode(string id)
    {
        StartCoroutine(ResetVerifyEmailCodeWWW(id));
        
    }

    IEnumerator ResetVerifyEmailCodeWWW(string id)
    {
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("email", id);


        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/resend-code";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.responseCode == 500)
        {
            // Error
            lv.VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
        }
        else
        {
            // Any status other than 500 shows CodeResent and keeps the email in the panel for the
            // next VerifyEmail call.
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

            lv.VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("CodeResent","Login");
            lv.VerifyEmailUserID_land.text = id;
            lv.VerifyEmailCode_land.text = "";
           

        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }


    /// <summary>
    /// First step of the password reset. A success moves the panel from step 1 to step 2.
    /// </summary>
    public void ForgetPassword(string id)
    {
        StartCoroutine(ForgetPasswordWWW(id));
    }

    IEnumerator ForgetPasswordWWW(string id)
    {
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("email", id);
        

        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/forgot-password";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();
        // A 500 status is NetworkError and a 422 is too many attempts. In both cases the user
        // stays on step 1.
        if (www.responseCode == 500)
        {
            // Error
            lv.ForgetPWMsg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.ForgetPWConfirmBtn.interactable = true;
        }else if (www.responseCode == 422)
        {
            lv.ForgetPWMsg.text = VersionSelect.Instance.GetLocalizedString("TooManyAttempts", "Login");
            lv.ForgetPWConfirmBtn.interactable = true;
        }
        else
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.
            lv.ForgetPWMsg.text = VersionSelect.Instance.GetLocalizedString("ResetCodeSent", "Login");
            lv.ForgetPWConfirmBtn.interactable = true;
            // Keeps the email for step 2, so the reset request goes to the same account.
            lv.ResetPWUserID_land.text = id;
            lv.ForgetPWStep1.gameObject.SetActive(false);
            lv.ForgetPWStep2.gameObject.SetActive(true);
        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }

    /// <summary>
    /// Second step: sends the email, the emailed code and the new password.
    /// </summary>
    public void ResetPassword(string id, string code, string pw)
    {
        StartCoroutine(ResetPasswordWWW(id, code,pw));
    }

    IEnumerator ResetPasswordWWW(string id, string code, string pw)
    {
        WWWForm form = new WWWForm();

        JSONObject jparam = new JSONObject();
        jparam.Add("email", id);
        jparam.Add("code", code);
        jparam.Add("newPassword", pw);

        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/reset-password";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jparam.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 500 status is NetworkError and a 422 is an invalid or expired code. Any other status
        // closes the whole forgot-password panel and reports success.
        if (www.responseCode == 500)
        {
            // Error
            lv.ResetPWMsg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.ResetPWConfirmBtn.interactable = true;
        }
        else if (www.responseCode == 422)
        {
            lv.ResetPWMsg.text = VersionSelect.Instance.GetLocalizedString("InvalidExpiredCode", "Login");
            lv.ResetPWConfirmBtn.interactable = true;
        }
        else
        {
            JSONObject jsonObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.
            lv.OtherMeg_land.text = VersionSelect.Instance.GetLocalizedString("PasswordResetOk", "Login");
            lv.ResetPWConfirmBtn.interactable = true;
            lv.ForgetPWPanel_land.gameObject.SetActive(false);
            lv.ForgetPWStep1.gameObject.SetActive(false);
            lv.ForgetPWStep2.gameObject.SetActive(false);
        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);
    }



    #endregion



    /// <summary>
    /// Builds a UGSCore username and password from AccountID. The username is left-padded with
    /// zeros to at least 3 characters, and the password is padded to at least 8 and then prefixed
    /// with Pw!. For example, AccountID 7 gives 007 and Pw!00000007. The async call is started
    /// without waiting for its result.
    /// </summary>
    private void LoginUnityCloud()
    {
        string name = GetComponent<MainController>().UserData.AccountID;
        // The do-while loops sit inside a length check, so they act as plain while loops. Ids that
        // are already long enough pass through unchanged.
        if (name.Length < 3)
        {
            do
            {
                name = "0" + name;
            } while (name.Length < 3);
        }
        string id = name;

        string pw = name;
        if (pw.Length < 8)
        {
            do
            {
                pw = "0" + pw;
            } while (pw.Length < 8);
            
        }
        pw = "Pw!" + pw;


        UGSCore.Instance.SignUpWithUsernamePasswordAsync(id, pw);
    }

    /// <summary>
    /// Restores a kept session from the tokens in AppConfig. It returns when LogId or Token is
    /// empty. When UserData.TokenExpires, read as Unix seconds, is still in the future, it marks
    /// the user logged in and runs GetBackUserData. An expired token leaves the login screen as it
    /// is and clears nothing.
    /// </summary>
    public IEnumerator DirectLogin()
    {
        if (AppConfig.LogId == "" || AppConfig.Token == "") yield break;

        GetComponent<MainController>().UserData = new UserData(AppConfig.Token, AppConfig.AWSToken, AppConfig.RefreshToken, AppConfig.LogId); 
        var unixDate = DateTimeOffset.FromUnixTimeSeconds(GetComponent<MainController>().UserData.TokenExpires);
        DateTime tokenexpires = unixDate.LocalDateTime;
        // The comparison is done in local time on both sides.
        if (DateTime.Now < tokenexpires)
        {
            lv.LoginBtn_land.interactable = false;
            GetComponent<MainController>().IsLogined = true;
            StartCoroutine(GetBackUserData(AppConfig.Token));
        }
       
    }

    /// <summary>
    /// Copies the email and the three tokens from UserData into AppConfig and sets the flag that
    /// makes the next Start call DirectLogin. The password is not copied here.
    /// </summary>
    private void SetKeepLoginData()
    {
        AppConfig.IsKeepLogin = 1;
        AppConfig.LogId = GetComponent<MainController>().UserData.Email;
        AppConfig.Token = GetComponent<MainController>().UserData.Token;
        AppConfig.AWSToken = GetComponent<MainController>().UserData.AWSToken;
        AppConfig.RefreshToken = GetComponent<MainController>().UserData.RefreshToken;
    }


    /// <summary>
    /// Opens AppConfig.APIRoot with the system URL handler.
    /// </summary>
    public void ToReg()
    {
        Application.OpenURL(AppConfig.APIRoot);
    }

    public void ToHome()
    {
        GetComponent<MainController>().GoHomePage();
    }

    /// <summary>
    /// The login view is hidden before the design page opens.
    /// </summary>
    public void BackToDesign()
    {
        lv.gameObject.SetActive(false);
        GetComponent<MainController>().GoDesignPage();
    }

    #region SSO
    /// <summary>
    /// Closes the in-app browser and parses the result, which uses a capitalised Success field read
    /// with bool.Parse. On success it opens the home page and stores the code under the UserToken
    /// PlayerPrefs key. It does not touch UserData or IsLogined.
    /// </summary>
    public void SSOLog(string data)
    {
        InAppBrowser.CloseBrowser();
        JSONObject json = (JSONObject)SimpleJSON.JSON.Parse(data.ToString());

        if (bool.Parse((string)json["Success"]))
        {
            ToHome();
            Debug.Log("login Success");

            PlayerPrefs.SetString("UserToken", (string)json["code"]);
        }
        else
            Debug.Log("login Flase");
    }
    #endregion

    /// <summary>
    /// Hashes the Encoding.Default bytes of the input with MD5. Each of the 16 bytes becomes two
    /// lowercase hex digits, so the result is 32 characters, and a byte of 0x0A becomes 0a.
    /// </summary>
    public static string GetMD5Hash(string input)
    {
        byte[] inputBytes = MD5.Create().ComputeHash(Encoding.Default.GetBytes(input));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < inputBytes.Length; i++)
        {
            sb.Append(inputBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }


    /// <summary>
    /// Builds the stk header value. The current UTC Unix seconds are multiplied by 1691 (19 × 89),
    /// the decimal text is encoded as UTF-16LE and encrypted with AES using a key and IV derived
    /// through Rfc2898DeriveBytes, and the result is Base64. A 10-digit timestamp gives a 13-digit
    /// product, or 26 bytes, which pads to 32 bytes and 44 Base64 characters.
    /// </summary>
    public static string TimeTokenEnc()
    {

        string algorithm = "REPLACE_WITH_TIME_TOKEN_PASSPHRASE";
        string strResult = "";

        long timenow = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        timenow = timenow * 19 * 89;
        var preBytes = Encoding.Unicode.GetBytes(timenow.ToString());
        using (System.Security.Cryptography.Aes aes = Aes.Create())
        {
            var pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(
                algorithm,
                new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            // The key and IV are drawn in this order from one derivation stream: the first 32
            // bytes are the key and the next 16 the IV. Swapping the calls or changing the sizes
            // produces a different token.
            aes.Key = pdb.GetBytes(32);
            aes.IV = pdb.GetBytes(16);

            using (var ms = new System.IO.MemoryStream())
            {
                using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(preBytes, 0, preBytes.Length);
                    // Closing the CryptoStream writes the final padded block. Without it,
                    // ms.ToArray would be missing the last block.
                    cs.Close();
                }
                strResult = Convert.ToBase64String(ms.ToArray());
            }
            
        }
        return strResult;
    }

    /// <summary>
    /// Refills the inputs from AppConfig and turns both keep-login toggles off, as Start does, each
    /// time the controller becomes active.
    /// </summary>
    public override void OnActive()
    {
        lv.UserID.text = AppConfig.LogId;
        lv.UserPW.text = AppConfig.Logpw;
        lv.KeepLoginToggle.isOn = false;

        lv.UserID_land.text = AppConfig.LogId;
        lv.UserPW_land.text = AppConfig.Logpw;
        lv.KeepLoginToggle_land.isOn = false;
        
    }


    /// <summary>
    /// Exchanges a provider ID token for backend tokens via /auth/social-login. appleUser is sent
    /// only when given. The email argument is not sent; it becomes LogId and the UserData id, and
    /// the AWS token is left null.
    /// </summary>
    private IEnumerator SocialLoginWWWNewAWS(string provider, string token, string appleUser = null, string email = null)
    {
        lv.LoginMeg.text = "";
        lv.LoginMeg_land.text = "";


        // Construct request payload
        var form = new UnityEngine.WWWForm();
        JSONObject jsonObject = new JSONObject();
        jsonObject.Add("provider", provider);
        jsonObject.Add("idToken", token);
        if (appleUser != null)
        {
            jsonObject.Add("appleUser",appleUser);
        }



        string url = AppConfig.DecoAIAWSAPIRoot + "/auth/social-login";
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonObject.ToString()));
        uploadHandler.contentType = "application/json";
        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        // A 500 status shows NetworkError. A 403 or 422 only re-enables the button without a
        // message, and any other status takes the success branch.
        if (www.responseCode == 500)
        {
            Debug.LogError(www.error);
            // Error
            lv.LoginBtn_land.interactable = true;
            lv.LoginMeg.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
            lv.LoginMeg_land.text = VersionSelect.Instance.GetLocalizedString("NetworkError", "Login");
        }
        else if (www.responseCode == 403)
        {
            lv.LoginBtn_land.interactable = true;
        }
        else if (www.responseCode == 422)
        {
            lv.LoginBtn_land.interactable = true;
        }
        else
        {

            JSONObject responseObject = (JSONObject)SimpleJSON.JSON.Parse(www.downloadHandler.text);
            // Succeed, do your staff here.

            AppConfig.LogId = email;
            AppConfig.Token = (string)responseObject["accessToken"];
            GetComponent<MainController>().IsLogined = true;
            GetComponent<MainController>().UserData = new UserData(
                (string)responseObject["accessToken"],
                null,
                (string)responseObject["refreshToken"],
                email);
            // As in LoginWWWNewAWS, GetBackUserData finishes the login and handles navigation.
            StartCoroutine(GetBackUserData((string)responseObject["accessToken"]));
        }

        lv.LoadingBlockPanel.gameObject.SetActive(false);
        lv.LoadingBlockPanel_land.gameObject.SetActive(false);

        // This runs on every branch when the portrait toggle is on, before GetBackUserData has
        // filled UserData.Email from /account.
        if (lv.KeepLoginToggle.isOn)
        {
            SetKeepLoginData();
        }

    }


    #region GoogleLogin
    public void GoogleSignIn()
    {
        // To force get E-mail permission, use Assets.SimpleSignIn.Google.Scripts.GoogleAuth.SignIn(System.Action<bool, string, Assets.SimpleSignIn.Google.Scripts.UserInfo> onDone, bool forceRefreshToken) signature
        // with true value, this will add E-mail to access token scope .Otherwise, use GoogleAuth.SignIn(Action<bool, string, UserInfo> onDone) signature
        GoogleAuth.SignIn(OnSignIn, true);
    }

    public Assets.SimpleSignIn.Google.Scripts.GoogleAuth GoogleAuth;

    /// <summary>
    /// Runs for both interactive sign-in and TryResume. A failed sign-in is ignored. On success,
    /// the ID token saved by GoogleAuth, not an access token, is sent with provider google and the
    /// email from userInfo.
    /// </summary>
    void OnSignIn(bool success, string error, Assets.SimpleSignIn.Google.Scripts.UserInfo userInfo)
    {
        if (success)
        {
            string accessToken = GoogleAuth.SavedAuth.TokenResponse.IdToken;
            StartCoroutine(SocialLoginWWWNewAWS("google", accessToken, null,userInfo.email));
        }
    }

    /// <summary>
    /// Checks the ID token signature against the client id. OnValidateSignature has an empty body,
    /// so the outcome does not affect login.
    /// </summary>
    private void OnGetTokenResponse(bool success, string error, Assets.SimpleSignIn.Google.Scripts.TokenResponse tokenResponse)
	{
		if (success == false)
			return;
		
		// Check if received OAuth 2.0 tokens are valid
		Assets.SimpleSignIn.Google.Scripts.JWT idToken = new Assets.SimpleSignIn.Google.Scripts.JWT(tokenResponse.IdToken);
		idToken.ValidateSignature(GoogleAuth.ClientId, OnValidateSignature);
	}

	private void OnValidateSignature(bool success, string error)
	{
	}

    #endregion




    #region Debug
    void OnLogMessageReceived(string condition, string stackTrace, LogType logType)
    {
    }
    #endregion
}
