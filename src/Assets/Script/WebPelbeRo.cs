/*
 * Handles AI room-render requests and the account credit display as part of WebPelbeRo. A
 * certificate handler checks server certificates against a built chain. UpdateCredits writes a new
 * credit count to the account API, refreshes the header, and then can start a follow-up coroutine.
 * SelectStyle loads the large style image or toggles an outline, depending on reselect mode and
 * layout. AIGenerate sends the main render request, starts a mask coroutine and the Comfy
 * generation, and polls progress once a second until the request finishes. It then shows the
 * result and, in free mode, uses up one free credit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text;
using Newtonsoft.Json;
using System;
using TMPro;
using System.Net;
using UnityEngine.Rendering.Universal;
using System.Security.Cryptography.X509Certificates;
using Unity.Services.CloudSave;
using Unity.Services.CloudSave.Models;
using UnityEngine.SceneManagement;
using Unity.Services.Analytics;
using SimpleJSON;

/// <summary>
/// 只接受可由受信任根憑證驗證的伺服器憑證
/// </summary>
class AcceptAllCertificatesSignedWithTrustedRoot : CertificateHandler
{
    /// <summary>
    /// Builds an X509 chain from the raw certificate data and accepts it only if the chain builds.
    /// Any exception while parsing or building rejects it.
    /// </summary>
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            var certificate = new X509Certificate2(certificateData);
            using (var chain = new X509Chain())
            {
                return chain.Build(certificate);
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
public partial class WebPelbeRo : MonoBehaviour
{

    public string additionPrompt = "";
    public string SelectSavePath = "";

    float RoomTextureRatio = 1;
    private string SelectedStyleName = ""; // pick actual style for comparison
    public string ServerIP = "localhost";

    private string roomType = "living room";
    private string styleprompt = "Modern Style";

    private string sessionId = "";
    private string taskId = "";
    private int imageWidth = 512;
    private int imageHeight = 512;

    private string SelectedFurnitrueCat = "";
    private string SelectedTime = "";
    List<string> roomcatType = new List<string>();
    bool OrientationMode;
    public float DepthMaskLimit;
    /// <summary>
    /// PUTs the new credit value as JSON with the user's bearer token. Only a 200 response updates
    /// OwnCredit from the returned "credit" field.
    /// </summary>
    IEnumerator UpdateCredits(int afterCredits, IEnumerator action)
    {
        WWWForm form = new WWWForm();

        JSONObject req = new JSONObject();
        req.Add("credit", afterCredits);

        UnityWebRequest www = UnityWebRequest.Put(AppConfig.DecoAIAWSAPIRoot + "/account", req.ToString());
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", "Bearer " + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.Token);

        yield return www.SendWebRequest();
        if (www.responseCode == 200)
        {
            JSONObject res = (JSONObject)(JSON.Parse(www.downloadHandler.text));
            int credits = (int)res["credit"];
            GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit = credits;
        }
        // Runs whatever the response was, so on failure the label shows the previous OwnCredit.
        Header.Find("TokenPanel/value").GetComponent<Text>().text = VersionSelect.Instance.GetLocalizedString("CreditCount", "Common") + ":" + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit.ToString();

        // The follow-up coroutine starts only after the credit request finishes.
        if (action != null)
            StartCoroutine(action);
    }
    
    public enum AIStep
    {
        SelectPlan,
        SelectRoom,
        SelectStyle,
        UploadRoomImage,
        AIRender,
    }
    // ---------------------------------------------------------------------

    private void SelectStyle(JSONObject jObj, GameObject sbtn)
    {
        // With SimpleJSON, a missing key compares equal to null, so reselect mode means the
        // "ReselectNow" key is present.
        bool inReselect = jObj["ReselectNow"]!=null ? true : false;
        string style = inReselect && jObj["ReselectNow"]!=null ? (string)jObj["InfStyle"] : "";
        // Nothing happens until the button's thumbnail texture has loaded.
        if (sbtn.GetComponent<ImageDownloader>().styleTex != null)
        {
            // Outside reselect mode the lambda's condition is false, so SelectSubStyle always
            // receives the current styleprompt.
            if (!inReselect)
                StartCoroutine(DownloadStyleBigImage(sbtn.name, (tex2D) => SelectSubStyle(tex2D, inReselect ? style : this.styleprompt, inReselect)));
            else
            {
                // In phone layout the button is stored as SelectedSubStyle and its own mainStyle
                // is used. Otherwise only the selection outline changes.
                if (MainUIController.AIInstance.PhoneLayout.activeSelf)
                { // phone layout
                    SelectedSubStyle = sbtn;
                    StartCoroutine(DownloadStyleBigImage(SelectedSubStyle.gameObject.name, (tex2D) => SelectSubStyle(tex2D, SelectedSubStyle.GetComponent<ImageDownloader>().mainStyle, true)));

                }
                else
                {
                    ToggleStyleSelectionOutline(sbtn);
                }
            }

        }
    }
    /// <summary>
    /// Sends the main render request without waiting on it, then polls /API/GetProcess by TaskId
    /// until it completes. useFree decides whether a free credit is used up on success.
    /// </summary>
    IEnumerator AIGenerate(bool useFree, bool useSub)
    {

        // The selected style texture is sent as a PNG data URL inside the JSON body.
        string styleImage = Convert.ToBase64String(SelectedStyleTexture.EncodeToPNG());
        string hasWindow = CanSeeWindow ? "true" : "false";
        string hasDoor = CanSeeDoor ? "true" : "false";
        Debug.LogError("window" + hasWindow + "\n door:" + hasDoor + "\n denoising:" + GetDenoisingValue());
        Debug.LogError("additionPrompt - " + additionPrompt);
     
        // The body is built by string concatenation. ExtraPrompt is additionPrompt and
        // GetCustomPrompt() joined by a comma.
        string data = "{" +
            "\"TaskId\":\"" + this.taskId + "\"," +
            "\"Image\":\"data:image/png;base64," + styleImage + "\"," +
            "\"SessionId\":\"" + this.sessionId + "\"," +
            "\"RoomType\":\"" + this.roomType + "\"," +
            "\"StyleName\":\"" + this.styleprompt + "\"," +
            "\"ImageHeight\":" + this.imageHeight + "," +
            "\"ImageWidth\":" + this.imageWidth + "," +
            "\"denoising\":" + GetDenoisingValue() + "," +
            "\"HasWindow\":" + hasWindow + "," +
            "\"HasDoor\":" + hasDoor + "," +
            "\"ExtraPrompt\":\"" + additionPrompt + "," + GetCustomPrompt() + "\"}";
        // Depth-orientation mode turns on when denoising is below DepthMaskLimit; e.g. limit 0.5
        // and denoising 0.3 give true.
        OrientationMode = GetDenoisingValue() < DepthMaskLimit ? true : false;
        Debug.LogError(data);

        // Post is created with an empty form, and its upload handler is replaced with the raw JSON
        // body.
        var thing = UnityWebRequest.Post(ServerIP + "/API/GetAI", new WWWForm());
        var uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
        uploadHandler.contentType = "application/json";
        thing.uploadHandler = uploadHandler;
        thing.SetRequestHeader("Content-Type", "application/json");
        // The request is started but not yielded, so the mask coroutine and polling below run
        // while it is in flight.
        var itemRequest = thing.SendWebRequest().webRequest;

        // Waits for the ControlNet mask to finish, then starts the Comfy generation without
        // waiting for it.
        yield return StartCoroutine(GetStyleControlNetMask()); 
        StartCoroutine(AIGenerateComfy(false, false));

        bool serverOff = false;
        while (!itemRequest.isDone)
        {
            var uwr = UnityWebRequest.Post(ServerIP + "/API/GetProcess", new WWWForm());

            string getProcessData = "{\"TaskId\": \"" + this.taskId + "\"}";
            var procUploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(getProcessData));
            procUploadHandler.contentType = "application/json";
            uwr.uploadHandler = procUploadHandler;
            uwr.SetRequestHeader("Content-Type", "application/json");

            //Send the request then wait here until it returns
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(uwr.error);
            }
            else
            {

                JSONObject jObj = (JSONObject)(JSON.Parse(uwr.downloadHandler.text));
                Debug.LogError(jObj);

                // A response that reports the server off shows the maintenance warning and leaves
                // the loop. The main request is not awaited further, and this is treated as a
                // failure below.
                if (jObj["isServerOn"] != null && !bool.Parse((string)jObj["isServerOn"]))
                {
                    GetComponentInChildren<WarningPanel>().triggerServerMaintenaceWarning();
                    serverOff = true;
                    break;
                }

                float progess = (float)jObj["progress"];
                // Progress appears only strictly between 0 and 1; e.g. 0.42 appends "42%" to
                // localized entry 66. A partial preview, when sent, replaces both displayed
                // images.
                if (progess < 1 && progess > 0)
                {
                    MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()] + " " + ((int)(progess * 100)) + "%";

                    string msg = (string)jObj["outputedImage"];

                    if (msg != null)
                    {
                        msg = msg.Replace("data:image/png;base64,", "");

                        var bytes = Convert.FromBase64String(msg);
                        // The 2x2 size is only a start; LoadImage resizes the texture to the
                        // decoded PNG.
                        var tex = new Texture2D(2, 2);
                        tex.LoadImage(bytes);

                        MainUIController.AIInstance.gameObject.transform.Find("Canvas/Panel/AILayout/RawImage").GetComponent<RawImage>().texture = tex;
                        OutputImage.texture = tex;
                        SetRawImageRatio(OutputImage);
                    }
                }
            }
            // Each poll request is disposed before the next one, so they do not pile up across the
            // loop.
            uwr.uploadHandler.Dispose();
            uwr.Dispose();
            // Realtime wait, so the one-second poll interval ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(1f);
        }

        // On failure or server shutdown the generate button is unblocked and no credit is used.
        if (itemRequest.result != UnityWebRequest.Result.Success || serverOff)
        {
            Debug.Log(itemRequest.error);
            AIGenerateButtonBlock(false);
        }
        else
        {
            MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()] + " 100%";

            // The final image is taken from the main request's response, stripped of its data-URL
            // prefix, and passed to DownloadImage as base64.
            JSONObject jObj = (JSONObject)(JSON.Parse(itemRequest.downloadHandler.text));

            string msg = (string)jObj["outputedImage"];

            msg = msg.Replace("data:image/png;base64,", "");

            itemRequest.uploadHandler.Dispose();
            itemRequest.Dispose();
            StartCoroutine(DownloadImage(msg));

            // Free mode lowers FreeCredit by one and saves the new count under "trialcount" in
            // Cloud Save without awaiting the save. The header then shows the remaining free uses.
            if (useFree)
            {
                GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit - 1;
                var after = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit;

                var data2 = new Dictionary<string, object>
                    {
                        { "trialcount", after }
                    };

                CloudSaveService.Instance.Data.Player.SaveAsync(data2);

                Header.Find("TokenPanel/value").GetComponent<Text>().text = "免費AI裝修剩餘: " + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit.ToString() + "次";
            }
        }
    }
   
    IEnumerator HideReuploadMethodSelectPanel()
    {
        // Hides the panel one frame later, not immediately.
        yield return null;
        ReuploadMethodSelectPanel.gameObject.SetActive(false);
    }
}
