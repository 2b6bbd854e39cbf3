/*
 * Runs an image restyling flow in a Unity UI: a room photo and a style image go to a remote
 * image-generation service, the job is polled until it ends, and the result is fetched, shown,
 * saved to local history and charged against the user's credits. AIGenerateComfy and
 * AIGenerateComfyNew are two routes to the same job: separate uploads plus a patched workflow
 * JSON, or one multipart call. Both finish by handing DownloadImage to UpdateCredits.
 * DownloadImage fills the placeholder history entry that the generate coroutine instantiated
 * first, so those steps must stay in that order. Other coroutines fetch and cache style images,
 * request an upscale, and save watermarked copies to the device gallery, with shared state held in
 * fields such as SelectedRoomTexture, SelectedStyleTexture, styleprompt and SelectedAIImage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using SK.FileBrowserWebGL;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class WebPelbeRo : MonoBehaviour
{
    /// <summary>
    /// Sends one generation as a single multipart POST carrying both PNGs, their subfolders and
    /// file names, an output prefix and a seed. It then polls the returned prompt_id and downloads
    /// the result; it must be run with StartCoroutine.
    /// </summary>
    public IEnumerator AIGenerateComfyNew(bool useFree = false, bool useSub = false)
    {
        AIGenerateButtonBlock(true);
        OutputImageButtonList.gameObject.SetActive(false);
        // The new history entry is appended now but filled later by DownloadImage, which takes
        // HistoryContent's last child; any entry added in between would receive the result
        // instead.
        UnityEngine.Object prefab = Resources.Load<GameObject>("AI/HistoryImage");
        Instantiate(prefab,HistoryContent);
        // The room image stays in the output slot while the job runs.
        OutputImage.texture = SelectedRoomTexture;
        isGenerating = true;

        // The progress text starts with "0%" appended and is replaced by the bare message on each
        // poll.
        MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()] + "0%";
        MegPanel.gameObject.SetActive(true);

        
        string uploadedStyleName;
        string stylesubfolder;
        string jobid = "";
        
        // An empty SelectedStyleName sends the style as "mystyle.png"; an empty styleprompt files
        // the style under the account's own subfolder, otherwise under the styleprompt folder.
        uploadedStyleName = SelectedStyleName == "" ? "mystyle.png" : SelectedStyleName;
        stylesubfolder = styleprompt == "" ? GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID : styleprompt;
        
        byte[] rawImage = SelectedStyleTexture.EncodeToPNG();
        
        string uploadedImageName = "MyRoom.png";
        // Default output name only; the finished job's preview_output file name replaces it before
        // the download.
        string outputedImageName = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID +".png";
        string subfolder = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID;
        
        
            byte[] rawImage2 = SelectedRoomTexture.EncodeToPNG();
            WWWForm Stylecustomf = new WWWForm();
            Stylecustomf.AddBinaryData("styleimage",rawImage,uploadedStyleName, "image/png");
            Stylecustomf.AddField("styleimageSubfolder", stylesubfolder);
            Stylecustomf.AddField("styleimageFileName", uploadedStyleName);
            Stylecustomf.AddBinaryData("processimage",rawImage2, uploadedImageName, "image/png");
            Stylecustomf.AddField("processimageSubfolder", subfolder);
            Stylecustomf.AddField("processimageFileName", uploadedImageName);
            // The prefix repeats the account ID, e.g. account "abc" gives "abc/abc", so outputs go
            // into the account's folder and are named after it.
            Stylecustomf.AddField("outputFilenamePrefix", subfolder + "/" + subfolder);
            Stylecustomf.AddField("seed" , GenerateSeed().ToString());
            UnityWebRequest changestylewebRequest = UnityWebRequest.Post(AppConfig.FunctionAPIRoot + "/pelbero/change-style", Stylecustomf);
            UnityWebRequestAsyncOperation changestyleasyncOperation = changestylewebRequest.SendWebRequest();
            while (!changestyleasyncOperation.isDone) 
                yield return null;
            
            // On a failed request the generate buttons are unblocked and the coroutine ends
            // without polling.
            if (changestylewebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject changestyleresult = (JSONObject)JSON.Parse(changestylewebRequest.downloadHandler.text);
                jobid = (string)changestyleresult["prompt_id"];
            }
            else
            {
                AIGenerateButtonBlock(false);
                yield break;
            }
            changestylewebRequest.Dispose();
        
        
        // processTime counts waited seconds in steps of 2. The check after the increment lets
        // polls happen at 2, 4 … 180, which is 90 polls, and leaves the loop once it reaches 182.
        bool isJobDone = false;
        int processTime = 0;
        do
        {
            MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()];
            yield return new WaitForSeconds(2);

            processTime += 2;
            if(processTime > 180)
                break;
            UnityWebRequest processWebRequest = UnityWebRequest.Get("http://comfy-jobs.example:7869/api/jobs/" + jobid);
            UnityWebRequestAsyncOperation processasyncOperation = processWebRequest.SendWebRequest();
            while (!processasyncOperation.isDone) 
                yield return null;
            
            if (processWebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject processresult = (JSONObject)JSON.Parse(processWebRequest.downloadHandler.text);
                // "in_progress", any other unlisted status and a failed status request all keep
                // looping. "failed", or "completed" with an outputs_count of 0, leave the loop
                // with isJobDone false.
                if(processresult["status"] == "in_progress")
                    isJobDone = false;
                else if(processresult["status"] == "failed")
                {
                    isJobDone = false;
                    break;
                }
                else if(processresult["status"] == "completed")
                {
                    if(processresult["outputs_count"] == 0)
                    {
                        isJobDone = false;
                        break;
                    }
                    else
                    {
                        isJobDone = true;
                        // The service's real output file name overrides the default built from the
                        // account ID.
                        outputedImageName = (string)processresult["preview_output"]["filename"];
                    }
                }
            }
            processWebRequest.Dispose();
        }while(!isJobDone);

        // Timeout, a failed job and an empty output all arrive here with isJobDone false, so no
        // credit is taken on those paths.
        if (!isJobDone)
        {
            AIGenerateButtonBlock(false);
            yield break; 
        }
        // A free generation lowers FreeCredit by one and stores the new count under "trialcount"
        // in Cloud Save. SaveAsync is not awaited, so the coroutine goes on whatever its outcome.
        if (useFree)
        {
            GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit -= 1;
            int _tempFreeCredit = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit;
            Dictionary<string, object> FreeData = new Dictionary<string, object>()
            {
                { "trialcount", _tempFreeCredit }
            };
            Unity.Services.CloudSave.CloudSaveService.Instance.Data.Player.SaveAsync(FreeData);
        }

        // The cost is subtracted locally before the result is fetched, so it stands even if the
        // fetch below fails. The balance is passed to UpdateCredits only when the fetch succeeds.
        GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit -= AppConfig.AIStylingCost;
        // The result is requested by the job's output file name inside the account subfolder.
        UnityWebRequest getFileWebRequest = UnityWebRequest.Get("http://comfy-jobs.example:7869/api/view?filename=" + outputedImageName + "&subfolder=" +  subfolder);
        UnityWebRequestAsyncOperation getFileasyncOperation = getFileWebRequest.SendWebRequest();
        while (!getFileasyncOperation.isDone) 
            yield return null;
        
        if (getFileWebRequest.result == UnityWebRequest.Result.Success)
        {
            // DownloadImage takes a Base64 string and decodes it back, so the raw PNG bytes are
            // encoded here.
            string rawData = Convert.ToBase64String(getFileWebRequest.downloadHandler.data);
            rawData = rawData.Replace("data:image/png;base64,", "");
            // DownloadImage(rawData) only creates the iterator. Its body runs when UpdateCredits
            // drives or starts it, so showing and saving the image follows whatever UpdateCredits
            // does first.
            StartCoroutine(UpdateCredits(GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit,DownloadImage(rawData)));
        }
        getFileWebRequest.Dispose();
    }

    /// <summary>
    /// Reaches the same job by another route. It uploads the style and room images separately to
    /// the upload endpoint, patches a workflow JSON template from Resources with their server-side
    /// paths, a seed and an output prefix, and posts it to the prompt endpoint.
    /// </summary>
    public IEnumerator AIGenerateComfy(bool useFree = false, bool useSub = false)
    {
        AIGenerateButtonBlock(true);
        OutputImageButtonList.gameObject.SetActive(false);
        UnityEngine.Object prefab = Resources.Load<GameObject>("AI/HistoryImage");
        Instantiate(prefab,HistoryContent);
        OutputImage.texture = SelectedRoomTexture;
        isGenerating = true;

        MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()] + "0%";
        MegPanel.gameObject.SetActive(true);

        
        string uploadedStyleName;
        string stylesubfolder;
        string jobid = "";
        
        uploadedStyleName = SelectedStyleName == "" ? "mystyle.png" : SelectedStyleName;
        stylesubfolder = styleprompt == "" ? GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID : styleprompt;
        
        byte[] rawImage = SelectedStyleTexture.EncodeToPNG();
        WWWForm Styleform = new WWWForm();
        Styleform.AddBinaryData("image",rawImage,uploadedStyleName, "image/png");
        Styleform.AddField("subfolder", stylesubfolder);
            
        UnityWebRequest StyleuploadwebRequest = UnityWebRequest.Post("http://comfy-jobs.example:7869/api/upload/image", Styleform);
        UnityWebRequestAsyncOperation StyleuploadasyncOperation = StyleuploadwebRequest.SendWebRequest();
        while (!StyleuploadasyncOperation.isDone) 
            yield return null;
        
        // The server may rename an upload, so its returned name replaces the local one. If the
        // upload fails, the local name is kept and still written into the workflow.
        if (StyleuploadwebRequest.result == UnityWebRequest.Result.Success)
        {
            JSONObject styleuploadresult = (JSONObject)JSON.Parse(StyleuploadwebRequest.downloadHandler.text);
            uploadedStyleName = (string)styleuploadresult["name"];
        }
        StyleuploadwebRequest.Dispose();
        
        string uploadedImageName = "MyRoom.png";
        string outputedImageName = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID +".png";
        string subfolder = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID;
        
        
            // The room image follows the same upload-and-rename rule, using the account ID as its
            // subfolder.
            byte[] _rawImage = SelectedRoomTexture.EncodeToPNG();
            string encodedImage2 = Convert.ToBase64String(_rawImage);
            WWWForm customf = new WWWForm();
            customf.AddBinaryData("image",_rawImage,uploadedImageName, "image/png");
            customf.AddField("subfolder", subfolder);
            UnityWebRequest uploadwebRequest = UnityWebRequest.Post("http://comfy-jobs.example:7869/api/upload/image", customf);
            UnityWebRequestAsyncOperation uploadasyncOperation = uploadwebRequest.SendWebRequest();
            while (!uploadasyncOperation.isDone) 
                yield return null;
            
            if (uploadwebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject uploadresult = (JSONObject)JSON.Parse(uploadwebRequest.downloadHandler.text);
                uploadedImageName = (string)uploadresult["name"];   
            }
            uploadwebRequest.Dispose();

            
            
            string result = Resources.Load<TextAsset>("AI/ComfyUI/changeStyleV2").text;
            JSONObject jobject =(JSONObject)JSON.Parse(result);
            // Image inputs take "subfolder/name" strings, e.g. "abc/MyRoom.png"; each assignment
            // targets one node key under "prompt" in the template.
            jobject["prompt"]["6"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            jobject["prompt"]["44"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            jobject["prompt"]["63"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            
            jobject["prompt"]["39"]["inputs"]["image"] = stylesubfolder + "/" + uploadedStyleName;
            
            jobject["prompt"]["50"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;
            jobject["prompt"]["15"]["inputs"]["seed"] = GenerateSeed();
            result = jobject.ToString();
            // The empty form only sets up a POST. The upload handler is then swapped so the body
            // is the patched JSON text, sent as application/json.
            UnityWebRequest comfyWebRequest = UnityWebRequest.Post("http://comfy-jobs.example:7869/api/prompt", new WWWForm());
            UploadHandlerRaw handler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(result));
            handler.contentType = "application/json";
            comfyWebRequest.uploadHandler = handler;
            comfyWebRequest.SetRequestHeader("Content-Type", "application/json");
            UnityWebRequestAsyncOperation comfyasyncOperation = comfyWebRequest.SendWebRequest();
            while (!comfyasyncOperation.isDone) 
                yield return null;
            
            if (comfyWebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject comfyresult = (JSONObject)JSON.Parse(comfyWebRequest.downloadHandler.text);
                jobid = (string)comfyresult["prompt_id"];
            }
            else
            {
                AIGenerateButtonBlock(false);
                yield break;
            }
        
        // Polls like AIGenerateComfyNew but once a second: processTime rises by one each pass,
        // giving up to 180 polls before it exceeds 180.
        bool isJobDone = false;
        int processTime = 0;
        do
        {
            MegPanel.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[66][VersionSelect.Instance.GetLangIndex()];
            yield return new WaitForSeconds(1);
            processTime ++;
            if(processTime > 180)
                break;
            UnityWebRequest processWebRequest = UnityWebRequest.Get("http://comfy-jobs.example:7869/api/jobs/" + jobid);
            UnityWebRequestAsyncOperation processasyncOperation = processWebRequest.SendWebRequest();
            while (!processasyncOperation.isDone) 
                yield return null;
            
            if (processWebRequest.result == UnityWebRequest.Result.Success)
            {
                JSONObject processresult = (JSONObject)JSON.Parse(processWebRequest.downloadHandler.text);
                if(processresult["status"] == "in_progress")
                    isJobDone = false;
                else if(processresult["status"] == "failed")
                {
                    isJobDone = false;
                    break;
                }
                else if(processresult["status"] == "completed")
                {
                    if(processresult["outputs_count"] == 0)
                    {
                        isJobDone = false;
                        break;
                    }
                    else
                    {
                        isJobDone = true;
                        outputedImageName = (string)processresult["preview_output"]["filename"];
                    }
                }
            }
        }while(!isJobDone);

        if (!isJobDone)
        {
            AIGenerateButtonBlock(false);
            yield break; 
        }
        if (useFree)
        {
            GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit -= 1;
            int _tempFreeCredit = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit;
            Dictionary<string, object> FreeData = new Dictionary<string, object>()
            {
                { "trialcount", _tempFreeCredit }
            };
            Unity.Services.CloudSave.CloudSaveService.Instance.Data.Player.SaveAsync(FreeData);
        }

        GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit -= AppConfig.AIStylingCost;
        UnityWebRequest getFileWebRequest = UnityWebRequest.Get("http://comfy-jobs.example:7869/api/view?filename=" + outputedImageName + "&subfolder=" +  subfolder);
        UnityWebRequestAsyncOperation getFileasyncOperation = getFileWebRequest.SendWebRequest();
        while (!getFileasyncOperation.isDone) 
            yield return null;
        
        if (getFileWebRequest.result == UnityWebRequest.Result.Success)
        {
            // Before a new result is shown, the image item list and the removal list's UI entries
            // are cleared.
            ImageItemList = new string[0];
            Transform removeListContent = DeepDesignRemoveListPanel.Find("ListPanel/List/Viewport/Content");
            // Children are destroyed from the last index down because DestroyImmediate removes
            // each at once, which would shift the indices of a forward loop.
            for (int j = removeListContent.childCount - 1; j >= 0; j--)
            {
                DestroyImmediate(removeListContent.GetChild(j).gameObject);
            }

            string rawData = Convert.ToBase64String(getFileWebRequest.downloadHandler.data);
            rawData = rawData.Replace("data:image/png;base64,", "");
            StartCoroutine(UpdateCredits(GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit,DownloadImage(rawData)));
        }
        getFileWebRequest.Dispose();
    }

    /// <summary>
    /// Copies styleTex through a PNG encode and decode into a new texture, so SelectedStyleTexture
    /// is a separate object from the source. With isReselect it swaps the style in place, sets
    /// styleprompt to mainStyle and re-enables whichever upload drop zones are visible; otherwise
    /// it advances with NextStep. A call that passes only a texture binds to the one-parameter
    /// overload below, not to this one.
    /// </summary>
    public void SelectSubStyle(Texture2D styleTex, string mainStyle = null, bool isReselect = false)
    {
        byte[] tempImage = styleTex.EncodeToPNG();
        SelectedStyleTexture = new Texture2D(styleTex.width, styleTex.height, styleTex.format, false);
        SelectedStyleTexture.LoadImage(tempImage);
        if (isReselect)
        {
            reGenerating = false;
            styleprompt = mainStyle;
            InputImage.texture = SelectedStyleTexture;
            SetRawImageRatio(InputImage);
            ReselectStyle.gameObject.SetActive(false);
            if (UploadContent.gameObject.activeSelf)
            {
                UploadRoomBtn.gameObject.GetComponent<SK_Dropzone>().enabled = true;

            }

            if (OutputImage.gameObject.activeSelf)
            {
                Reupload.gameObject.GetComponent<SK_Dropzone>().enabled = true;
            }
        }
        else
        {
            NextStep();
        }
    }

    /// <summary>
    /// Decodes the Base64 PNG and shows it. It saves the room input and the output under
    /// persistentDataPath/AIGenerateImage/AI_&lt;time&gt;, fills the last history entry with an
    /// AIImage, selects it, and switches to the after-generation button layout.
    /// Convert.FromBase64String throws FormatException on text that is not Base64.
    /// </summary>
    public IEnumerator DownloadImage(string imagedata)
    {
        byte[] decodedBytes = Convert.FromBase64String(imagedata);
        // The 2x2 size is only a start; LoadImage resizes the texture to the decoded image.
        Texture2D newImage = new Texture2D(2, 2);
        newImage.LoadImage(decodedBytes);
        var ratio = newImage.width * 1f / (newImage.height * 1f);
        OutputImage.texture = newImage;

        
        
        string savePath = Path.Combine(Application.persistentDataPath, "AIGenerateImage");

        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        // ToFileTimeUtc counts 100-nanosecond ticks, so each save gets its own folder unless two
        // fall on the same tick.
        var time = DateTime.Now.ToFileTimeUtc();
        string name = "AI_" + time;

        string tempFolder = Path.Combine(savePath, name);
        if (!Directory.Exists(tempFolder))
        {
            Directory.CreateDirectory(tempFolder);
        }

        File.WriteAllBytes(Path.Combine(tempFolder, "input.png"),SelectedRoomTexture.EncodeToPNG());
        
        string pngFile = Path.Combine(tempFolder, "output.png");
        File.WriteAllBytes(pngFile, decodedBytes);

        // This is the placeholder instantiated at the start of the generate coroutine.
        GameObject Imageobject = HistoryContent.GetChild(HistoryContent.childCount - 1).gameObject;
        Imageobject.transform.Find("RawImage").GetComponent<RawImage>().texture = newImage;
        SetRawImageRatio(Imageobject.transform.Find("RawImage").GetComponent<RawImage>());
        // The entry's name holds the folder path, the same path handed to SetupOutputImageBtn.
        Imageobject.name = tempFolder;
        AIImage aiImage = Imageobject.AddComponent<AIImage>();
        aiImage.Output = newImage;
        aiImage.Input = SelectedRoomTexture;
        // Falls back to the frame's deltaTime as text when taskId is null.
        aiImage.ImageID = taskId != null ? taskId : Time.deltaTime.ToString();
        SetupOutputImageBtn(Imageobject,tempFolder);

        // Only one history entry is outlined at a time: the old selection loses its outline before
        // the new one gains it.
        if (SelectedAIImage != null)
        {
            SelectedAIImage.gameObject.GetComponent<Outline>().enabled = false;
        }

        SelectedAIImage = aiImage;
        LastAIImageToDesign = SelectedAIImage;
        Imageobject.GetComponent<Outline>().enabled = true;
        isGenerating = false;
        GenerateBtn.transform.Find("again").gameObject.SetActive(true);
        GenerateBtn.transform.Find("run").gameObject.SetActive(false);
        AIGenerateButtonBlock(false);
        SetRawImageRatio(OutputImage);
        // isAINow picks one of two layouts: the again and to-design buttons, or the re-upload and
        // generate buttons.
        if (isAINow)
        {
            AIAgainBtn.gameObject.SetActive(true);
            ToDesignBtn.gameObject.SetActive(true);
            Reupload.gameObject.SetActive(false);
            GenerateBtn.gameObject.SetActive(false);
        }
        else
        {
            AIAgainBtn.gameObject.SetActive(false);
            ToDesignBtn.gameObject.SetActive(false);    
            Reupload.gameObject.SetActive(true);
            GenerateBtn.gameObject.SetActive(true);
        }

        DeepDesignBtn.gameObject.SetActive(true);
        OutputImageButtonList.gameObject.SetActive(true);
        BottomPanel.gameObject.SetActive(true);
        // Set once a result exists; the reselect path of SelectSubStyle sets it back to false.
        reGenerating = true;
        yield return null;
    }

    /// <summary>
    /// Sets the AspectRatioFitter on the target's object to its texture's width divided by height
    /// and returns that value, e.g. 1920x1080 gives about 1.78. The target needs a texture and an
    /// AspectRatioFitter.
    /// </summary>
    private float SetRawImageRatio(RawImage target)
    {
        var ratio = target.texture.width * 1f / (target.texture.height * 1f);
        target.transform.GetComponent<AspectRatioFitter>().aspectRatio = ratio;
        return ratio;
    }

    /// <summary>
    /// Builds a string of length characters drawn from 36 lowercase letters and digits. The int
    /// overload of Random.Range excludes its upper bound, so every index is valid, and a length of
    /// 0 or less returns "".
    /// </summary>
    public string IDGenerate(int length)
    {
        string charater = "abcdefghijklmnopqrstuvwxyz0123456789";
        string output = "";
        for (int i = 0; i < length; i++)
        {
            output += charater[UnityEngine.Random.Range(0, charater.Length)];
        }

        return output;
    }

    /// <summary>
    /// Keeps the given texture by reference, with no copy, then advances.
    /// </summary>
    public void SelectSubStyle(Texture2D styleTex)
    {
        SelectedStyleTexture = styleTex;
        NextStep();
    }

    /// <summary>
    /// Sends the selected output as a PNG data URI, along with sessionId, to the upscale endpoint
    /// and strips the data URI prefix from the reply's outputedImage. It decodes the image, adds
    /// the large watermark when there is no active subscription, and saves it; a failed request
    /// only hides the loading panel.
    /// </summary>
    public IEnumerator DownloadUpScaleImage()
    {
        string input = Convert.ToBase64String(SelectedAIImage.Output.EncodeToPNG());
        // The JSON is built by string concatenation, with sessionId inserted as it is.
        string jsonString = "{\"Image\":\"data:image/png;base64," + input + "\",\"SessionId\":\"" + sessionId + "\"}";
        UnityWebRequest webRequest = UnityWebRequest.Post(ServerIP + "/API/GetUpScale", new WWWForm());
        UploadHandlerRaw handler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsonString));
        handler.contentType = "application/json";
        webRequest.uploadHandler = handler;
        webRequest.SetRequestHeader("Content-Type", "application/json");
        AsyncOperation asyncOperation = webRequest.SendWebRequest();
        while (!asyncOperation.isDone) 
            yield return null;
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            LoadingPanel.gameObject.SetActive(false);
            webRequest.Dispose();
            yield break;
        }
        JSONObject result = (JSONObject)JSON.Parse(webRequest.downloadHandler.text);
        string data = ((string)result["outputedImage"]).Replace("data:image/png;base64,", "");
        webRequest.uploadHandler.Dispose();
        webRequest.Dispose();
        

        byte[] imageData = Convert.FromBase64String(data);
        Texture2D Upscaletex = new Texture2D(2, 2);
        Upscaletex.LoadImage(imageData);
        if (!GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.Subscription.HasActiveSubscription)
        {
            AddWatermark(Upscaletex, true);
        }

        LoadingPanel.gameObject.SetActive(false);
        DownloadSelectPanel.gameObject.SetActive(false);
        StartCoroutine(SaveToFile(Upscaletex));
    }

    /// <summary>
    /// Waits one frame, then hands the PNG to NativeGallery for the "PelbeRo" album. Only a
    /// successful save shows the hint with the saved texture, and the hint hides itself after 3.5
    /// seconds.
    /// </summary>
    public IEnumerator SaveToFile(Texture2D downloadTexture)
    {
        yield return null;
        DownloadSelectPanel.gameObject.SetActive(false);
            NativeGallery.SaveImageToGallery(downloadTexture.EncodeToPNG(), "PelbeRo", "output.png", (success, path) =>
            {
                
                if (success)
                {
                    SavedImageHint.transform.Find("Image").GetComponent<RawImage>().texture = downloadTexture;
                    SavedImageHint.gameObject.SetActive(true);
                    StartCoroutine(AutoTurnOffHint());
                }
            });
    }

    /// <summary>
    /// A null image does nothing. Otherwise the output is re-decoded into a new texture, so
    /// AddWatermark changes the copy and not the AIImage's stored Output.
    /// </summary>
    public void DownloadOutputedImage(AIImage aiImage)
    {
        if (aiImage == null)
        {
            return;
        }
        byte[] imageData = aiImage.Output.EncodeToPNG();
        Texture2D tempTex = new Texture2D(2, 2);
        tempTex.LoadImage(imageData);
        if (!GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.Subscription.HasActiveSubscription)
        {
            AddWatermark(tempTex);
        }
        StartCoroutine(SaveToFile(tempTex));
    }

    private IEnumerator AutoTurnOffHint()
    {
        yield return new WaitForSeconds(3.5f);
        SavedImageHint.gameObject.SetActive(false);
    }

    private IEnumerator AutoTurnoffReuploadSelect()
    {
        yield return new WaitForSeconds(3.5f);
        ReuploadMethodSelectPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Blends a watermark into target's pixel array, centred horizontally from row 0; bigpic picks
    /// the 2048 variant, which the upscale path uses.
    /// </summary>
    private void AddWatermark(Texture2D target, bool bigpic = false)
    {
        if (bigpic)
        {
            watermarkTexture = Resources.Load<Texture2D>("AI/WaterMark2048");
        }
        else
        {
            watermarkTexture = Resources.Load<Texture2D>("AI/WaterMark");
        }
        Color32[] watermarkPixels = watermarkTexture.GetPixels32();
        Color32[] targetPixels = target.GetPixels32();
        // GetPixels32 arrays run row by row from the bottom, so watermark row w lands on target
        // row w, along the bottom edge.
        for (int w = watermarkTexture.height - 1; w >= 0; w--)
        {
            for (int x = watermarkTexture.width - 1; x >= 0; x--)
            {
                // y is the start of target row w plus the centring offset. For example, a
                // 1024-wide target and a 256-wide watermark give an offset of 384, so watermark
                // pixel (x, w) maps to index w*1024 + 384 + x.
                int y = w *target.width +( target.width/2 - watermarkTexture.width/2);
                // Indices past the end of either array are skipped, which covers a watermark
                // taller than the target.
                if (y + x >= targetPixels.Length || w*watermarkTexture.width + x >= watermarkPixels.Length)
                {
                    continue;
                }

                Color32 bgColor = targetPixels[y + x];
                Color32 wmColor = watermarkPixels[w * watermarkTexture.width + x];

                // TRANSPARENCY_MAP is indexed by the watermark pixel's alpha byte (0 to 255) and
                // gives the blend weight toward the watermark colour.
                float tempPer = TRANSPARENCY_MAP[wmColor.a];
                targetPixels[y+ x] = Color32.Lerp(bgColor, wmColor, tempPer);
            }
        }

        // The blended array is written back into the texture's pixels.
        target.SetPixels32(targetPixels);
    }

    /// <summary>
    /// Looks for filename under persistentDataPath/styleimages first, and if it is there, loads it
    /// from disk and calls callback with no network request. Otherwise it downloads the image,
    /// caches it there as PNG and calls callback; a failed download is only logged, and callback is
    /// never called.
    /// </summary>
    public IEnumerator DownloadStyleBigImage(string filename, Action<Texture2D> callback)
    {
        string temppath = Path.Combine(Application.persistentDataPath, "styleimages", filename);
        if (File.Exists(temppath))
        {
            byte[] rawImage = File.ReadAllBytes(temppath);
            Texture2D tempImage = new Texture2D(2, 2);
            tempImage.LoadImage(rawImage);
            callback(tempImage);
        }
        else
        {
            string path = ServerIP + "/API/GetStyleImage/" + filename;
            using (var www = UnityWebRequestTexture.GetTexture(path))
            {
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Texture2D myTexture = DownloadHandlerTexture.GetContent(www);
                    // File.WriteAllBytes needs the parent folder to exist; GetStyleImagesList
                    // creates folders under styleimages for each style and room type.
                    File.WriteAllBytes(temppath, myTexture.EncodeToPNG());
                    callback(myTexture);
                }
                else
                {
                    Debug.Log(www.error);
                }
            }
        }
    }

    /// <summary>
    /// Fetches the JSON array of style images for style and roomtype, shows the sub-style list with
    /// its count and passes the array to ListStyleSelectionWithJSON. It also makes sure local cache
    /// folders for full images and thumbnails exist. A failed request only hides the loading panel
    /// and leaves the main style list showing.
    /// </summary>
    public IEnumerator GetStyleImagesList(string style, string roomtype, bool inReselect = false)
    {
        LoadingPanel.gameObject.SetActive(true);
        UnityWebRequest webRequest = UnityWebRequest.Get(ServerIP + "/API/GetStyleImageList/" + style + "/"+ roomtype);
        webRequest.SetRequestHeader("Content-Type", "application/json");
        AsyncOperation asyncOperation = webRequest.SendWebRequest();
        while (!asyncOperation.isDone) 
            yield return null;

        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            LoadingPanel.gameObject.SetActive(false);
        }
        else
        {
            StyleList.gameObject.SetActive(false);
            SubStyleList.gameObject.SetActive(true);

            // The reply must be a JSON array, or this cast fails.
            JSONArray resJson = (JSONArray)JSON.Parse(webRequest.downloadHandler.text);
            // The count text is language entry 45, then the number of items, then language entry
            // 83, all in the current language.
            string temp = VersionSelect.Instance.GetLangContext()[45][VersionSelect.Instance.GetLangIndex()] + resJson.Count + VersionSelect.Instance.GetLangContext()[83][VersionSelect.Instance.GetLangIndex()];
            SubStyleList.transform.Find("Total").GetComponent<TextMeshProUGUI>().text = temp;
            ListStyleSelectionWithJSON(resJson, style, inReselect);
            
            LoadingPanel.gameObject.SetActive(false);
            // Directory.CreateDirectory also creates any missing parent folders, so styleimages
            // and styleimagesThumbnail appear on first use.
            string tempPath = Path.Combine(Application.persistentDataPath, "styleimages", style,roomtype);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            tempPath = Path.Combine(Application.persistentDataPath, "styleimagesThumbnail", style,roomtype);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
        }
    }
}
