/*
 * Drives the AI room-editing screen: it refreshes style thumbnails for the current room type,
 * reads the settings panel, and runs two coroutines that talk to remote image-generation services.
 * Both coroutines follow the same path: encode an image as PNG, post it with a per-account
 * subfolder, take the returned job id, then poll a jobs endpoint once a second until the status is
 * completed or failed or 180 polls pass. ListItemFromImage turns the job's text into selectable
 * removal items. CallComfyUIAPI downloads the edited image, deducts credits and adds it to
 * history. Fields such as SelectedAIImage, LastAIImageToDesign and LastDeepDesignIndex carry state
 * from one edit to the next, and isGenerating with AIGenerateButtonBlock block the generate
 * controls while a request runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography.X509Certificates;
using System;
using System.Text;
using System.IO;
using TMPro;
using SK.FileBrowserWebGL;
using UnityEngine.Networking;
using SimpleJSON;
public partial class WebPelbeRo : MonoBehaviour
{
    /// <summary>
    /// Reloads each style thumbnail from Resources at "Style/&lt;roomType&gt;/&lt;button name&gt;",
    /// so button names must match sprite asset names. If an asset is missing, Resources.Load
    /// returns null and the thumbnail is cleared.
    /// </summary>
    void UpdateStyleRoomImage()
    {
        foreach (Button style in StyleContent.GetComponentsInChildren<Button>())
        {
            // Buttons carrying an SK_Dropzone are the upload slot and keep their user-chosen
            // image.
            if (!style.gameObject.GetComponent<SK_Dropzone>())
            {
                Sprite sprite = Resources.Load<Sprite>("Style/" + roomType + "/" + style.gameObject.name);
                // The pad layout and the other layout nest the thumbnail Image at different child
                // paths, so the lookup path depends on which layout is active.
                if (MainUIController.AIInstance.PadLayout.activeSelf)
                {
                    style.transform.Find("Image").GetComponent<Image>().sprite = sprite;
                }
                else
                {
                    style.transform.Find("Image/styleImg").GetComponent<Image>().sprite = sprite;
                }
            }

        }
    }

    /// <summary>
    /// Does the same for the reselect list, except that the upload slot is found by the button name
    /// "Upload" rather than by an SK_Dropzone component.
    /// </summary>
    void UpdateReSelectStyleRoomImage()
    {
        foreach (Button style in ReselectStyleContent.GetComponentsInChildren<Button>())
        {
            if (style.gameObject.name != "Upload")
            {
                Sprite sprite = Resources.Load<Sprite>("Style/" + roomType + "/" + style.gameObject.name);
                if (MainUIController.AIInstance.PadLayout.activeSelf)
                {
                    style.transform.Find("Image").GetComponent<Image>().sprite = sprite;
                }
                else
                {
                    style.transform.Find("Image/styleImg").GetComponent<Image>().sprite = sprite;
                }
            }

        }
    }

    /// <summary>
    /// Reads the slider's current value straight from the settings panel. The value is not cached,
    /// so it reflects whatever the user last set.
    /// </summary>
    public float GetDenoisingValue()
    {
        return (AISettingPanel.Find("Container/Panel/DenoisingSlider").GetComponent<Slider>().value);
    }

    public string GetCustomPrompt()
    {
        return (AISettingPanel.Find("Container/Panel/PromptInput").GetComponent<TMP_InputField>().text);
    }

    /// <summary>
    /// Computes a display width that keeps OutputImage's aspect ratio at a fixed height of 512,
    /// with a minimum of 512. Example: textureHeight 1024 and a texture width of 1536 give scale
    /// 0.5 and width 768. A width of 800 instead gives 400, which is raised to 512.
    /// </summary>
    public void CalImageRatio(float textureHeight)
    {
        float scale = 512 / textureHeight;

        imageWidth = (int)(scale * OutputImage.texture.width);
        if (imageWidth < 512)
            imageWidth = 512;

    }
    /// <summary>
    /// Refreshes the credit label each time the panel is shown. The label is the localized
    /// "CreditCount" string followed by ":" and the user's credit count. Without a Header nothing
    /// is updated.
    /// </summary>
    void OnEnable()
    {
        if(Header!=null)
            Header.Find("TokenPanel/value").GetComponent<Text>().text = VersionSelect.Instance.GetLocalizedString("CreditCount","Common")+":" + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit;
    }
    /// <summary>
    /// Asks the image service to list the objects in SelectedAIImage and fills the removal panel
    /// with one toggle per listed item. The "Block" overlay stays visible for the whole run and is
    /// hidden again at the end, on every path that reaches the end.
    /// </summary>
    IEnumerator ListItemFromImage()
    {
        DeepDesignRemoveListPanel.Find("Block").gameObject.SetActive(true);

        Toggle[] toggles = DeepDesignRemoveListPanel.Find("ListPanel/List/Viewport/Content").GetComponentsInChildren<Toggle>();
        // Clears the previous list, destroying one toggle per frame.
        foreach (Toggle t in toggles)
        {
            yield return null;
            DestroyImmediate(t.gameObject);
        }

        string outputText = "";
        string subfolder = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID;
        string jobid = "";
        // Default upload name. It is replaced below by the name the server reports, so later steps
        // point at the file the server actually stored.
        string uploadedImageName = SelectedAIImage.ImageID + ".png";
        byte[] processImagedataBytes = SelectedAIImage.Output.EncodeToPNG();
        WWWForm uploadfile = new WWWForm();
        uploadfile.AddBinaryData("image", processImagedataBytes, uploadedImageName, "image/png");
        // The account id is the subfolder, which keeps each user's uploads apart on the server.
        // The same value is used later to build the workflow's image path.
        uploadfile.AddField("subfolder", subfolder);
        UnityWebRequest uploadwebRequest = UnityWebRequest.Post("http://imagegen.example:7869/api/upload/image", uploadfile);
        uploadwebRequest.certificateHandler = new AcceptAllCertificatesSignedWithTrustedRoot();
        UnityWebRequestAsyncOperation uploadasyncOperation = uploadwebRequest.SendWebRequest();
        while (!uploadasyncOperation.isDone)
        {
            yield return null;
        }

        if (uploadwebRequest.result == UnityWebRequest.Result.Success)
        {
            JSONObject tmp1 = (JSONObject)JSON.Parse(uploadwebRequest.downloadHandler.text);
            uploadedImageName = (string)tmp1["name"];
        }
        uploadwebRequest.Dispose();

        string workflow = "";
        // Loads the "listitem" workflow template from Resources and points the input of node "2"
        // at "<subfolder>/<uploaded name>" before posting it. The node ids here and in the status
        // reply must match that template.
        workflow = Resources.Load<TextAsset>("AI/ComfyUI" + "/" + "listitem").text;

        JSONObject tmp = (JSONObject)JSON.Parse(workflow);
        tmp["prompt"]["2"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
        
       
        workflow = tmp.ToString();

        // An empty form is used only to create the POST. Its upload handler is then replaced with
        // the raw JSON workflow, and the content type is set to match.
        UnityWebRequest comfyWebRequest = UnityWebRequest.Post("http://imagegen.example:7869/api/prompt", new WWWForm());

        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(workflow));
        uploadHandler.contentType = "application/json";
        comfyWebRequest.uploadHandler = uploadHandler;

        comfyWebRequest.SetRequestHeader("Content-Type", "application/json");

        UnityWebRequestAsyncOperation comfyasyncOperation = comfyWebRequest.SendWebRequest();
        while (!comfyasyncOperation.isDone)
        {
            yield return null;
        }

        if (comfyWebRequest.result == UnityWebRequest.Result.Success)
        {
            JSONObject tmp1 = (JSONObject)JSON.Parse(comfyWebRequest.downloadHandler.text);
            jobid = (string)tmp1["prompt_id"];
        }

        // Polls once a second for at most 180 polls, so the wait is roughly three minutes plus
        // request time. A "failed" status ends the loop at once. An unsuccessful status request or
        // any other status leaves isJobDone false, and polling continues.
        bool isJobDone = false;
        int processTime = 0;
        do
        {
            yield return new WaitForSeconds(1);
            processTime++;
            if (processTime > 180)
                break;

            UnityWebRequest processWebRequest = UnityWebRequest.Get("http://imagegen.example:7869/api/jobs/"+ jobid);
            UnityWebRequestAsyncOperation processasyncOperation = processWebRequest.SendWebRequest();
            while (!processasyncOperation.isDone)
            {
                yield return null;
            }

            if (processWebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject tmp1 = (JSONObject)JSON.Parse(processWebRequest.downloadHandler.text);
                if (tmp1["status"] == "in_progress")
                {
                    isJobDone = false;
                }
                else if (tmp1["status"] == "failed")
                {
                    isJobDone = false;
                    break;
                }
                else if (tmp1["status"] == "completed")
                {
                    isJobDone = true;
                    // The item list is the preview text of workflow node "5" in the completed job.
                    outputText = (string)tmp1["workflow"]["prompt"]["5"]["inputs"]["preview_text"];

                }
            }
        } while (!isJobDone);

        if (isJobDone)
        {
            Transform ContentPanel = DeepDesignRemoveListPanel.Find("ListPanel/List/Viewport/Content");
            GameObject itemPrefab = Resources.Load<GameObject>("AI/ItemToDelete");
            // Uses whichever separator gives more pieces. Example: "chair, table, lamp" gives 3
            // pieces by comma and 1 by "\n- ", so the comma split is kept. A bulleted text such as
            // "- chair\n- table\n- lamp" with no commas gives 1 piece by comma and 3 by "\n- ".
            string[] temp = outputText.Split(",");
            string[] temp1 = outputText.Split("\n- ");
            ImageItemList = new string[0];
            if (temp.Length > temp1.Length)
                ImageItemList = temp;
            else
                ImageItemList = temp1;
            foreach (string item in ImageItemList)
            {
                // Empty pieces are skipped, which also protects the item[0] read below. Pieces
                // longer than 80 characters are skipped as well.
                if (item.Length > 0 && item.Length <= 80)
                {
                    GameObject tmpitem = Instantiate(itemPrefab, ContentPanel);
                    string nitem = char.ToUpper(item[0]) + item.Substring(1);
                    tmpitem.transform.name = nitem;
                    tmpitem.transform.Find("Broad/name").GetComponent<TextMeshProUGUI>().text = nitem;
                    tmpitem.GetComponent<Toggle>().group = ContentPanel.GetComponent<ToggleGroup>();
                    // Each listener captures its own tmpitem and nitem. Switching a toggle on
                    // copies that item's name into the removal prompt field, and the toggle group
                    // allows only one item on at a time.
                    tmpitem.GetComponent<Toggle>().onValueChanged.AddListener(delegate {
                        if (tmpitem.GetComponent<Toggle>().isOn == true)
                        {
                            RemovePrompt.Find("PromptInputField").GetComponent<TMP_InputField>().text = nitem;
                        }
                    });
                }
               
            }

        }
        DeepDesignRemoveListPanel.Find("Block").gameObject.SetActive(false);
    }
    /// <summary>
    /// Sends one editing job and applies the result. callFunIndex picks the endpoint: 1 upscale to
    /// 2k, 3 floor, 4 wall, 5 remove object, 6 replace furniture, 7 add furniture, 8 change time.
    /// Any other value posts to the base path. On every exit path, AIGenerateButtonBlock(false) is
    /// called and isGenerating is cleared.
    /// </summary>
    public IEnumerator CallComfyUIAPI(int callFunIndex)
    {
        AIGenerateButtonBlock(true);
        isGenerating = true;
        bool bplugin = IsSameSelectedWithLastDesign();
        string processImageName  = SelectedAIImage.ImageID + ".png";
        byte[] processImagedataBytes = SelectedAIImage.Output.EncodeToPNG();
        // For a repeated floor or wall change in the same mode, the job runs on
        // LastAIImageToDesign instead of the current result, so repeats do not stack on top of
        // each other.
        if (callFunIndex == 3 || callFunIndex==4)
        {
            if (LastDeepDesignIndex!=0 && LastDeepDesignIndex == callFunIndex)
            {
                processImageName = LastAIImageToDesign.ImageID + ".png";
                processImagedataBytes = LastAIImageToDesign.Output.EncodeToPNG();
            }
        }
        else if(callFunIndex ==6)
        {
            // Likewise, replacing furniture in the same category again starts from
            // LastAIImageToDesign.
            if (LastSelectCatButton != null && LastSelectCatButton==SelectCatButton)
            {
                processImageName = LastAIImageToDesign.ImageID + ".png";
                processImagedataBytes = LastAIImageToDesign.Output.EncodeToPNG();
            }
        }
        else if(callFunIndex == 5)
        {
            processImageName = SelectedAIImage.ImageID + ".png";
            // Object removal sends the mask-edited bytes from the drawer instead of the plain
            // selected image.
            processImagedataBytes = EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().GetBackEditedTexture();
        }

        if(callFunIndex!=1)
            MegPanel.gameObject.SetActive(true);


        string outputedImageName = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID + ".png" ;
        string subfolder = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID;
        string jobid = "";
        WWWForm formData = new WWWForm();
        formData.AddBinaryData("processimage", processImagedataBytes, processImageName, "image/png");
        formData.AddField("processimageSubfolder", subfolder);
        formData.AddField("processimageFileName", processImageName);
        // The output prefix "<account>/<account>" puts results in the user's subfolder under a
        // name based on the account id.
        formData.AddField("outputFilenamePrefix", subfolder + "/" + subfolder);
   
        // A style texture is attached only when a material button is selected, and never for
        // upscale, removal or time change.
        if (callFunIndex != 1 && callFunIndex !=5 && callFunIndex !=8 &&  SelectAIMaterialButton!=null)
        {
            
            byte[] styleImageData = SelectAIMaterialButton.transform.Find("Image").GetComponent<Image>().sprite.texture.EncodeToPNG();
            string outputstyleImageName= SelectAIMaterialButton.name;
            string outputstyleImageSubfolder = "Texture";
            // A button name such as "Room/Oak" is sent as "Oak.png" in subfolder "Texture/Room". A
            // name without "/" is sent as-is under "Texture".
            string[] tmproom = SelectAIMaterialButton.name.Split("/");
            if (tmproom.Length > 1)
            {
                outputstyleImageName = tmproom[1];
                outputstyleImageSubfolder = "Texture"+"/"+tmproom[0];
            }
            formData.AddBinaryData("styleimage", styleImageData, outputstyleImageName + ".png", "image/png");
            formData.AddField("styleimageSubfolder", outputstyleImageSubfolder);
            formData.AddField("styleimageFileName", outputstyleImageName + ".png");
        }
       
        string strAPI = "http://localhost:7071/api";
        if (callFunIndex == 1)
        {
            strAPI = strAPI + "/pelbero/upscale2k";
        }
        else if (callFunIndex == 3)
        {
            strAPI = strAPI + "/pelbero/changefloor";
            // When IsSameSelectedWithLastDesign is true, a seed from GenerateSeed is sent with
            // floor, wall and time changes.
            if (bplugin)
            {
                string tmpseed = GenerateSeed();
                formData.AddField("seed", tmpseed);
            }
        }
        else if (callFunIndex == 4)
        {
            strAPI = strAPI + "/pelbero/changewall";
            if (bplugin)
            {
                string tmpseed = GenerateSeed();
                formData.AddField("seed", tmpseed);
            }
        }
        else if (callFunIndex == 5)
        {
            strAPI = strAPI + "/pelbero/removeobject";
        }
        else if (callFunIndex == 6)
        {

            strAPI = strAPI + "/pelbero/replacefurniture";
            formData.AddField("prompt", SelectCatButton.gameObject.name);
        }
        else if (callFunIndex == 7)
        {
            strAPI = strAPI + "/pelbero/addfurniture";
            // Adding furniture sends, as its prompt, the name of the first active toggle in the
            // position group, so a position must be selected.
            formData.AddField("prompt", AddPrompt.Find("PositionSelect").GetComponent<ToggleGroup>().GetFirstActiveToggle().gameObject.name);
        }
        else if (callFunIndex == 8)
        {
            strAPI = strAPI + "/pelbero/changetime";
            formData.AddField("prompt", SelectedTime);
            if (bplugin)
            {
                string tmpseed = GenerateSeed();
                formData.AddField("seed", tmpseed);
            }
        }
        Debug.Log(strAPI);
        UnityWebRequest webRequest = UnityWebRequest.Post(strAPI, formData);
        webRequest.certificateHandler = new AcceptAllCertificatesSignedWithTrustedRoot();
        UnityWebRequestAsyncOperation asyncOperation = webRequest.SendWebRequest();
        while (!asyncOperation.isDone)
        {
            yield return null;
        }
        // If submission fails, the Deep Design button and the HighRes download button are
        // restored, and the coroutine ends without polling and without charging credits.
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(true);
            DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(false);
            DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = true;
            DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
            AIGenerateButtonBlock(false);
            isGenerating = false;
            yield break;
        }

        JSONObject tmp1 = (JSONObject)JSON.Parse(webRequest.downloadHandler.text);
        jobid = (string)tmp1["prompt_id"];

        // Same one-second polling as in ListItemFromImage, capped at 180 polls. On completion, the
        // file name to download comes from "preview_output".
        bool isJobDone = false;
        int processTime = 0;
        do
        {
            yield return new WaitForSeconds(1);
            processTime++;
            if (processTime > 180)
                break;

            UnityWebRequest processWebRequest = UnityWebRequest.Get("http://imagegen.example:7869/api/jobs/" + jobid);
            UnityWebRequestAsyncOperation processasyncOperation = processWebRequest.SendWebRequest();
            while (!processasyncOperation.isDone)
            {
                yield return null;
            }

            if (processWebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject tmp = (JSONObject)JSON.Parse(processWebRequest.downloadHandler.text);
                if (tmp["status"] == "in_progress")
                {
                    isJobDone = false;
                }
                else if (tmp["status"] == "failed")
                {
                    isJobDone = false;
                    break;
                }
                else if (tmp["status"] == "completed")
                {
                    isJobDone = true;
                    outputedImageName = (string)tmp["preview_output"]["filename"];
                    
                }
            }
        } while (!isJobDone);

        // The Deep Design button returns to its idle state whether the job completed or not.
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(true);
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = true;

        // A failed or timed-out job ends here, and credits are left untouched.
        if (!isJobDone)
        {
            AIGenerateButtonBlock(false);
            isGenerating = false;
            DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
            yield break;
        }
        {
            // AppConfig.AIEditingCost is subtracted from the local credit count as soon as the job
            // completes, before the result is downloaded. The new total is sent through
            // UpdateCredits only after a successful download.
            GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit - AppConfig.AIEditingCost;

            UnityWebRequest getFileWebRequest = UnityWebRequest.Get("http://imagegen.example:7869/api/view?filename=" + outputedImageName + "&subfolder=" + subfolder);
            // The download may take up to 240 seconds before it is abandoned.
            getFileWebRequest.timeout = 240;
            UnityWebRequestAsyncOperation getFileasyncOperation = getFileWebRequest.SendWebRequest();
            while (!getFileasyncOperation.isDone)
            {
                yield return null;
            }
            if (getFileWebRequest.result == UnityWebRequest.Result.Success)
            {

                // A 2x2 texture is only a placeholder; LoadImage resizes it to the downloaded
                // image's dimensions.
                Texture2D sprite = new Texture2D(2, 2);
                sprite.LoadImage(getFileWebRequest.downloadHandler.data);

                AIGenerateButtonBlock(false);
                isGenerating = false;
                // An upscale result is written out through SaveToFile and is neither shown nor
                // added to history. Every other result replaces the output image and gets a
                // history entry.
                if (callFunIndex == 1)
                {

                    DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
                    StartCoroutine(SaveToFile(sprite));
                }
                else
                {
                    OutputImage.texture = sprite;

                    GameObject tmpnew = Instantiate(Resources.Load<GameObject>("AI/HistoryImage"), HistoryContent);
                    tmpnew.transform.Find("RawImage").GetComponent<RawImage>().texture = sprite;
                    SetRawImageRatio(tmpnew.transform.Find("RawImage").GetComponent<RawImage>());

                    // The history entry's AIImage links the new output to the image it was made
                    // from and uses the job id as its ImageID.
                    AIImage tmp = tmpnew.AddComponent<AIImage>();
                    tmp.Output = sprite;
                    tmp.Input = SelectedAIImage.Output;
                    tmp.ImageID = jobid;

                    // For floor and wall changes, when the mode differs from the last recorded one
                    // (and one is recorded), the base becomes this edit's input. That base is what
                    // a repeat of the same mode starts from.
                    if (callFunIndex == 3 || callFunIndex == 4)
                    {
                        if (LastDeepDesignIndex!=0 && LastDeepDesignIndex != callFunIndex)
                        {
                            LastAIImageToDesign = SelectedAIImage;
                        }
                    }
                    else if(callFunIndex == 6)
                    {
                        if (LastSelectCatButton != null)
                        {
                            if (LastSelectCatButton != SelectCatButton)
                            {
                                LastAIImageToDesign = SelectedAIImage;
                            }
                        }
                        else
                        {
                            LastAIImageToDesign = SelectedAIImage;
                        }
                        LastSelectCatButton = SelectCatButton;
                    }
                    else
                    {
                        // Every other edit makes its own result the new base.
                        LastAIImageToDesign = tmp;
                    }
                    SelectedAIImage = tmp;
                 
                    
                    LastAIMaterialButtonToDesign = SelectAIMaterialButton;
                    LastDeepDesignIndex = SelectedDeepDesignIndex;
                    // Each result is saved under persistentDataPath/AIGenerateImage in a folder
                    // named from the current file time, holding input.png (SelectedRoomTexture)
                    // and output.png (the downloaded bytes). The history object takes the folder
                    // path as its name.
                    string tmpfolder = Path.Combine(Application.persistentDataPath, "AIGenerateImage");
                    if (!Directory.Exists(tmpfolder))
                    {
                        Directory.CreateDirectory(tmpfolder);
                    }
                    string tmpfolder2 = Path.Combine(tmpfolder,"AI_" + DateTime.Now.ToFileTimeUtc().ToString());
                    if (!Directory.Exists(tmpfolder2))
                    {
                        Directory.CreateDirectory(tmpfolder2);
                    }
                    File.WriteAllBytes(Path.Combine(tmpfolder2, "input.png"), SelectedRoomTexture.EncodeToPNG());
                    tmpfolder = Path.Combine(tmpfolder2, "output.png");
                    File.WriteAllBytes(tmpfolder, getFileWebRequest.downloadHandler.data);
                    tmpnew.name = tmpfolder2;
                    SetupOutputImageBtn(tmpnew, tmpfolder2);

                    // After a removal, the mask drawer is reset to the new image after a
                    // half-second wait, so the next mask is drawn on the updated result.
                    if (callFunIndex == 5)
                    {
                        yield return new WaitForSeconds(0.5f);
                        EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetImage(SelectedAIImage.Output);
                    }
                }

                // Sends the reduced credit total through UpdateCredits, passing null as its second
                // argument.
                StartCoroutine(UpdateCredits(GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit, null));
            }
            else
            {
                // If the download fails, only the controls are restored. The credit deduction made
                // above stays in place.
                AIGenerateButtonBlock(false);
                isGenerating = false;
                DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
            }
        }
     
        
    }
   
}
