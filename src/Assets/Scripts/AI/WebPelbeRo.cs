/*
 * Runs AI image edits on a remote server as a coroutine. It picks a source image and uploads it,
 * and for most modes also uploads a chosen material or item picture. It then fills a workflow
 * template from Resources with the uploaded paths and a prompt, submits the job, polls it once a
 * second and downloads the result. Mode 1 saves the result to a file; every other mode turns it
 * into a new history entry, makes it the selected image and writes it to disk. The fields
 * LastDeepDesignIndex, LastAIImageToDesign and LastSelectCatButton carry state from one run to the
 * next. The other coroutines build the category and door pickers once and reuse them, and
 * TurnOffAllAIButton resets the editing panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.IO;
using SimpleJSON;
using System.Linq;
using System.Text;
using UnityEngine.Rendering;
public partial class WebPelbeRo : MonoBehaviour
{
    /// <summary>
    /// callFunIndex picks the edit mode, 1 to 8, as labelled on the template branches below. Once
    /// the job has been submitted, every exit path calls AIGenerateButtonBlock(false) and clears
    /// isGenerating, so the generate controls are unlocked again. A failed upload only logs an
    /// error and the run goes on.
    /// </summary>
    public IEnumerator CallComfyUI(int callFunIndex)
    {
        AIGenerateButtonBlock(true);
        isGenerating = true;

        // The result decides whether modes 3, 4, 6 and 8 replace the template's seed with a fresh
        // one from GenerateSeed; otherwise the seed stored in the template is kept.
        bool needRandom = IsSameSelectedWithLastDesign();


        // By default the base image is the current selection's output, uploaded under its ImageID.
        string uploadedImageName = SelectedAIImage.ImageID + ".png";
        byte[] inputImageBytes = SelectedAIImage.Output.EncodeToPNG();
        // For floor and wall, when the previous run used the same mode, LastAIImageToDesign is
        // used as the base instead of the latest result. A repeated floor or wall edit therefore
        // starts from that stored image rather than from the output of the last edit.
        if (callFunIndex == 3 || callFunIndex == 4)
        {
            if (LastDeepDesignIndex != 0)
            {
                if (LastDeepDesignIndex == callFunIndex)
                {
                    uploadedImageName = LastAIImageToDesign.ImageID + ".png";
                    inputImageBytes = LastAIImageToDesign.Output.EncodeToPNG();
                }
            }
        }
        else if (callFunIndex == 6)
        {
            // Change-furniture reuses the stored base only when the category button and the mode
            // both match the previous run.
            if (LastSelectCatButton != null)
            {
                if (LastSelectCatButton == SelectCatButton)
                {
                    if (LastDeepDesignIndex == callFunIndex)
                    {
                        uploadedImageName = LastAIImageToDesign.ImageID + ".png";
                        inputImageBytes = LastAIImageToDesign.Output.EncodeToPNG();
                    }
                }
            }
        }
        else if (callFunIndex == 5)
        {
            // Remove uploads the texture edited in the mask drawer, not the plain output, but
            // keeps the selected image's name.
            uploadedImageName = SelectedAIImage.ImageID + ".png";
            inputImageBytes = EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().GetBackEditedTexture();
        }




        if (callFunIndex != 1)
            MegPanel.gameObject.SetActive(true);


        // Both the output name and the server subfolder come from AccountID, so each account's
        // uploads and outputs share one folder. outputedImageName is replaced by the server's file
        // name once the job completes.
        string outputedImageName = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID + ".png";
        string subfolder = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.AccountID;
        string jobid = "";

        WWWForm form = new WWWForm();
        form.AddBinaryData("image", inputImageBytes, uploadedImageName, "image/png");
        form.AddField("subfolder", subfolder);
        using (UnityWebRequest uploadwebRequest = UnityWebRequest.Post("http://ai.service.example:7869/api/upload/image", form))
        {
            // Request and wait for the desired page.
            yield return uploadwebRequest.SendWebRequest();
            if (uploadwebRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(uploadwebRequest.error);
            }
            else
            {

                // On success the name the server reports replaces the local one, and the template
                // paths below are built from it.
                JSONObject uploadobj = (JSONObject)JSON.Parse(uploadwebRequest.downloadHandler.text);

                uploadedImageName = (string)uploadobj["name"];
            }
        }

        // Every mode except upscaling uploads the selected material or item picture, if one is
        // selected.
        if (callFunIndex != 1)
        {
            if (SelectAIMaterialButton != null)
            {
                byte[] textureimageBytes = SelectAIMaterialButton.transform.Find("Image").GetComponent<Image>().sprite.texture.EncodeToPNG();

                form = new WWWForm();
                string inputid = SelectAIMaterialButton.name, subinput = "Texture";
                // A button named "A/B" is uploaded as "B.png" into subfolder "Texture/A". A name
                // without '/' goes into "Texture" under its full name. Either way the file ends up
                // at "Texture/" + name + ".png", which is the path the templates below reference.
                string[] inputname = SelectAIMaterialButton.name.Split("/");
                if (inputname.Length > 1)
                {
                    inputid = inputname[1];
                    subinput = "Texture/" + inputname[0];
                }
                form.AddBinaryData("image", textureimageBytes, inputid + ".png", "image/png");
                form.AddField("subfolder", subinput);
                using (UnityWebRequest textureuploadwebRequest = UnityWebRequest.Post("http://ai.service.example:7869/api/upload/image", form))
                {
                    // Request and wait for the desired page.
                    yield return textureuploadwebRequest.SendWebRequest();
                    if (textureuploadwebRequest.result != UnityWebRequest.Result.Success)
                    {
                        Debug.LogError(textureuploadwebRequest.error);
                    }
                }
            }
        }


        // Each branch loads its template, points the input node at subfolder/uploadedImageName and
        // sets filename_prefix to subfolder/subfolder, so the output lands in the account's
        // folder. The node keys come from the template.
        string json = "";
        if (callFunIndex == 1) // High resulution
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/upscale2k").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);
            obj["prompt"]["16"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["15"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;

            json = obj.ToString();
        }
        else if (callFunIndex == 2) // Change Furniture's Color
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/changeFurnitureColor").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);

            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;
            // The user's free text from the prompt field is appended to a fixed instruction.
            obj["prompt"]["6"]["inputs"]["text"] = "Please generate in proportion.\n\nKeep the flat same, " + DeepDesignPromptInputField.text;

            json = obj.ToString();
        }
        else if (callFunIndex == 3) // Change Floor
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/changeFloor").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);
            if (needRandom)
            {
                obj["prompt"]["163"]["inputs"]["seed"] = GenerateSeed();
            }
            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            // This line reads SelectAIMaterialButton.name, so a material button must be selected
            // for this mode.
            obj["prompt"]["213"]["inputs"]["image"] = "Texture/" + SelectAIMaterialButton.name + ".png";
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;

            json = obj.ToString();
        }
        else if (callFunIndex == 4) // Change Wall
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/changeWall").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);
            if (needRandom)
            {
                obj["prompt"]["163"]["inputs"]["seed"] = GenerateSeed();
            }
            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["213"]["inputs"]["image"] = "Texture/" + SelectAIMaterialButton.name + ".png";
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;

            json = obj.ToString();
        }
        else if (callFunIndex == 5) // Remove
        {
            // Remove uses a different template, and its output node is keyed differently from the
            // other modes.
            json = Resources.Load<TextAsset>("AI/ComfyUI/removeObjectV2").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);

            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["216"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;

            json = obj.ToString();
        }
        else if (callFunIndex == 6) // Change Furniture
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/replaceFurniture").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);
            if (needRandom)
            {
                obj["prompt"]["163"]["inputs"]["seed"] = GenerateSeed();
            }
            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;
            obj["prompt"]["213"]["inputs"]["image"] = "Texture/" + SelectAIMaterialButton.name + ".png";

            // The category button's object name is inserted into the prompt. SetupFurnitureCat
            // sets that name to the category name, or to "Door".
            obj["prompt"]["6"]["inputs"]["text"] = "Please generate in proportion.\n\nKeep the flat same, replace the " + SelectCatButton.gameObject.name + "  with the item from the Item Image Node .\n\n\n\nMust keep the original design, size and scale of the reference item from the Item Image Node ";
            json = obj.ToString();
        }
        else if (callFunIndex == 7) // Add Furniture
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/addFurniture").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);

            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            // Add-furniture feeds the same uploaded room image to two nodes of the template.
            obj["prompt"]["216"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;
            obj["prompt"]["213"]["inputs"]["image"] = "Texture/" + SelectAIMaterialButton.name + ".png";

            // The placement word is the object name of the first active toggle under
            // PositionSelect, so at least one toggle must be on.
            obj["prompt"]["6"]["inputs"]["text"] = "Please generate in proportion.\n\n\n\nKeep the flat same, add the item from the Item Image Node to the  " + AddPrompt.transform.Find("PositionSelect").GetComponent<ToggleGroup>().GetFirstActiveToggle().gameObject.name + ".\n\nThe item from the Item Image Node must not replace any existing item in the picture.\n\nThe item from the Item Image Node must not overlap any existing item in the picture.\n\nMust keep the original design, size and scale of the reference item from the Item Image Node \n\n\n\n\n";

            json = obj.ToString();
        }
        else if (callFunIndex == 8) // Change Time
        {
            json = Resources.Load<TextAsset>("AI/ComfyUI/changeTime").text;

            JSONObject obj = (JSONObject)JSON.Parse(json);
            if (needRandom)
            {
                obj["prompt"]["163"]["inputs"]["seed"] = GenerateSeed();
            }

            obj["prompt"]["198"]["inputs"]["image"] = subfolder + "/" + uploadedImageName;
            obj["prompt"]["203"]["inputs"]["filename_prefix"] = subfolder + "/" + subfolder;
            // SelectedTime is inserted into the prompt as the target time of day.
            obj["prompt"]["6"]["inputs"]["text"] = "Please generate in proportion.\n\nKeep the flat unchanged, change to " + SelectedTime + ".\n\n\n\n\n\n";


            json = obj.ToString();
        }



        bool isJobDone = false;
        // The request is created with an empty form, then its body is replaced with the raw UTF-8
        // JSON. The content type is set on both the upload handler and the header so the server
        // reads the body as JSON.
        using (UnityWebRequest comfyWebRequest = UnityWebRequest.Post("http://ai.service.example:7869/api/prompt", new WWWForm()))
        {
            byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
            comfyWebRequest.uploadHandler = new UploadHandlerRaw(body);
            comfyWebRequest.uploadHandler.contentType = "application/json";
            comfyWebRequest.SetRequestHeader("Content-Type", "application/json");

            yield return comfyWebRequest.SendWebRequest();
            // If the submission fails, the buttons are restored and the coroutine ends before any
            // credit is deducted.
            if (comfyWebRequest.result != UnityWebRequest.Result.Success)
            {
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(true);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(false);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = true;
                DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
                AIGenerateButtonBlock(false);
                isGenerating = false;
                yield break;
            }

            JSONObject getjobidobj = (JSONObject)JSON.Parse(comfyWebRequest.downloadHandler.text);
            // prompt_id becomes the job id used for polling and, later, as the new history image's
            // ImageID.
            jobid = (string)getjobidobj["prompt_id"];
            isJobDone = false;
            // Each loop waits one second before it polls. After 180 waits the loop exits with
            // isJobDone false. A "failed" status stops the loop at once. Unsuccessful poll
            // requests and any other status simply retry on the next pass.
            int processTime = 0;
            while (!isJobDone)
            {
                yield return new WaitForSeconds(1);
                processTime += 1;
                if (processTime > 180)
                    break;

                UnityWebRequest textureuploadwebRequest = UnityWebRequest.Get("http://ai.service.example:7869/api/jobs/" + jobid);
                yield return textureuploadwebRequest.SendWebRequest();
                if (textureuploadwebRequest.result == UnityWebRequest.Result.Success)
                {
                    JSONObject getjobstatusobj = (JSONObject)JSON.Parse(textureuploadwebRequest.downloadHandler.text);
                    if (getjobstatusobj["status"] == "in_progress")
                    {
                        isJobDone = false;
                    }
                    else if (getjobstatusobj["status"] == "failed")
                    {
                        isJobDone = false;
                        break;
                    }
                    else if (getjobstatusobj["status"] == "completed")
                    {
                        isJobDone = true;
                        // The real output file name comes from the job's preview_output rather
                        // than the account-based guess.
                        outputedImageName = (string)getjobstatusobj["preview_output"]["filename"];
                    }
                }
            }
        }


        // The generate button is restored whether or not the job finished.
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(true);
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = true;
        // On timeout or failure, no credit is deducted and nothing is downloaded.
        if (!isJobDone)
        {
            AIGenerateButtonBlock(false);
            isGenerating = false;
            DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
            yield break;
        }
        // The local credit balance drops by AIEditingCost as soon as the job completes, before the
        // result file is fetched.
        GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit -= AppConfig.AIEditingCost;

        using (UnityWebRequest getFileWebRequest = UnityWebRequest.Get("http://ai.service.example:7869/api/view?filename=" + outputedImageName + "&subfolder=" + subfolder))
        {
            // The download may take up to 240 seconds.
            getFileWebRequest.timeout = 240;
            yield return getFileWebRequest.SendWebRequest();
            if (getFileWebRequest.result == UnityWebRequest.Result.Success)
            {
                // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
                // PNG.
                Texture2D loadTexture = new Texture2D(2, 2);
                loadTexture.LoadImage(getFileWebRequest.downloadHandler.data);
                AIGenerateButtonBlock(false);
                isGenerating = false;


                // Upscaling only saves the file and re-enables HighRes; it creates no history
                // entry and leaves the selection unchanged.
                if (callFunIndex == 1)
                {
                    DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
                    StartCoroutine(SaveToFile(loadTexture));
                }
                else
                {
                    OutputImage.texture = loadTexture;

                    // Every other mode adds a history thumbnail that records both the input and
                    // the output texture.
                    GameObject newHistory = Instantiate(Resources.Load<GameObject>("AI/HistoryImage"), HistoryContent);
                    newHistory.transform.Find("RawImage").GetComponent<RawImage>().texture = loadTexture;
                    SetRawImageRatio(newHistory.transform.Find("RawImage").GetComponent<RawImage>());

                    AIImage aidesignimage = newHistory.AddComponent<AIImage>();
                    aidesignimage.Output = loadTexture;
                    aidesignimage.Input = SelectedAIImage.Output;
                    // Because ImageID is the job id, a later run that uses this image uploads it
                    // as "<jobid>.png".
                    aidesignimage.ImageID = jobid;

                    // Updates the stored base for the next run. Floor and wall store the pre-edit
                    // selection only when switching from a different non-zero mode.
                    // Change-furniture stores it when the category changed or none was recorded
                    // before. All other modes store the new result itself. This must run before
                    // SelectedAIImage is overwritten below, because it reads the old selection.
                    if (callFunIndex == 3 || callFunIndex == 4)
                    {
                        if (LastDeepDesignIndex != 0)
                        {
                            if (LastDeepDesignIndex != callFunIndex)
                            {
                                LastAIImageToDesign = SelectedAIImage;
                            }
                        }
                    }
                    else if (callFunIndex == 6)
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
                        // The category is recorded so the next change-furniture run can tell
                        // whether it changed.
                        LastSelectCatButton = SelectCatButton;
                    }
                    else
                    {
                        LastAIImageToDesign = aidesignimage;
                    }

                    SelectedAIImage = aidesignimage;


                    LastAIMaterialButtonToDesign = SelectAIMaterialButton;
                    // This records SelectedDeepDesignIndex, while the checks at the top compare
                    // LastDeepDesignIndex with callFunIndex. The two values must agree for the
                    // reuse logic to work.
                    LastDeepDesignIndex = SelectedDeepDesignIndex;

                    string baseDirectory;
                    if (!Directory.Exists(Application.persistentDataPath + "/AIGenerateImage"))
                    {
                        Directory.CreateDirectory(Application.persistentDataPath + "/AIGenerateImage");
                    }
                    // Each run gets its own folder, named from the current UTC file time. It holds
                    // the room texture as input.png and the raw downloaded bytes as output.png.
                    baseDirectory = Application.persistentDataPath + "/AIGenerateImage/" + "AI_" + DateTime.Now.ToFileTimeUtc();
                    if (!Directory.Exists(baseDirectory))
                    {
                        Directory.CreateDirectory(baseDirectory);
                    }
                    File.WriteAllBytes(Path.Combine(baseDirectory, "input.png"), SelectedRoomTexture.EncodeToPNG());
                    string outputFilePath = Path.Combine(baseDirectory, "output.png");
                    File.WriteAllBytes(outputFilePath, getFileWebRequest.downloadHandler.data);
                    // The history object's name is set to the folder path, and the same path is
                    // passed to SetupOutputImageBtn.
                    newHistory.name = baseDirectory;
                    SetupOutputImageBtn(newHistory, baseDirectory);
                    // In remove mode, after a short delay the mask drawer gets the new result, so
                    // the next removal works on the edited image.
                    if (callFunIndex == 5)
                    {
                        yield return new WaitForSeconds(.5f);
                        EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetImage(SelectedAIImage.Output);
                    }
                }
                // Pushes the reduced local balance through UpdateCredits.
                StartCoroutine(UpdateCredits(GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit, null));
            }
            else
            {
                // If the download fails, the controls are unlocked, but the credit deducted above
                // stays deducted.
                AIGenerateButtonBlock(false);
                isGenerating = false;
                DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Builds the category buttons only once. Child 0 of Content is a template, so more than one
    /// child means the list already exists. In that case only the Door button's visibility is
    /// updated: it is shown for mode 6 and hidden otherwise.
    /// </summary>
    public IEnumerator SetupFurnitureCat()
    {
        if (DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content").childCount > 1)
        {
            if (DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content/Door") != null)
            {
                if (SelectedDeepDesignIndex == 6)
                {
                    DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content/Door").gameObject.SetActive(true);
                }
                else
                {
                    DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content/Door").gameObject.SetActive(false);
                }
            }
            yield break;
        }
        GameObject categoryModel = DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content").GetChild(0).gameObject;
        foreach (var fc in GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureCategory())
        {
            GameObject catbtn = Instantiate(categoryModel);
            catbtn.transform.SetParent(DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content"));
            catbtn.gameObject.SetActive(true);

            // Categories not listed in roomcatType are created but hidden, so they can exist
            // without being offered for this room.
            if (!roomcatType.Contains(fc.CategoryName))
            {
                catbtn.gameObject.SetActive(false);
            }

            catbtn.name = fc.CategoryName;
            catbtn.transform.localScale = Vector3.one;
            catbtn.transform.Find("Broad/name").GetComponent<TextMeshProUGUI>().text = fc.CategoryName;

            // On click, the highlight moves from the previous category to this one and the
            // category panel closes. The position prompt opens for add mode (7), the start button
            // is enabled, and the items for this category ID load.
            catbtn.GetComponent<Button>().onClick.AddListener(delegate
            {
                if (SelectCatButton != null)
                {
                    SelectCatButton.transform.Find("Highlight").gameObject.SetActive(false);
                }
                SelectCatButton = catbtn;
                catbtn.transform.Find("Highlight").gameObject.SetActive(true);
                DeepDesignFurniturePanel.transform.Find("CategoryPanel").gameObject.SetActive(false);
                if (SelectedDeepDesignIndex == 7)
                {
                    AddPrompt.gameObject.SetActive(true);
                }
                DeepDesignStartBtn.gameObject.SetActive(true);
                DeepDesignStartBtn.interactable = true;
                StartCoroutine(SetupFurnitureList(fc.ID));
            });
        }

        // The Door button is added after all real categories and is visible only in
        // change-furniture mode (6).
        GameObject doorcatbtn = Instantiate(categoryModel);
        doorcatbtn.transform.SetParent(DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content"));
        doorcatbtn.gameObject.SetActive(true);
        doorcatbtn.name = "Door";
        doorcatbtn.transform.localScale = Vector3.one;
        doorcatbtn.transform.Find("Broad/name").GetComponent<TextMeshProUGUI>().text = "Door";
        if (SelectedDeepDesignIndex != 6)
        {
            doorcatbtn.gameObject.SetActive(false);
        }

        doorcatbtn.GetComponent<Button>().onClick.AddListener(delegate
        {
            if (SelectCatButton != null)
            {
                SelectCatButton.transform.Find("Highlight").gameObject.SetActive(false);
            }
            SelectCatButton = doorcatbtn;
            doorcatbtn.transform.Find("Highlight").gameObject.SetActive(true);
            DeepDesignFurniturePanel.transform.Find("CategoryPanel").gameObject.SetActive(false);
            if (SelectedDeepDesignIndex == 7)
            {
                AddPrompt.gameObject.SetActive(true);
            }
            DeepDesignStartBtn.gameObject.SetActive(true);
            StartCoroutine(SetupDoorList());
        });
    }

    /// <summary>
    /// Shows the door picker, hiding whichever item list was shown before. The first call clones
    /// the List template into an object named "Door"; later calls just reactivate that object.
    /// </summary>
    public IEnumerator SetupDoorList()
    {
        if (SelectCatList != null)
        {
            SelectCatList.SetActive(false);
        }
        if (DeepDesignFurniturePanel.transform.Find("Door") != null)
        {
            DeepDesignFurniturePanel.transform.Find("Door").gameObject.SetActive(true);
            SelectCatList = DeepDesignFurniturePanel.transform.Find("Door").gameObject;
            yield break;
        }
        GameObject newlist = Instantiate(DeepDesignFurniturePanel.transform.Find("List").gameObject, DeepDesignFurniturePanel);
        newlist.gameObject.SetActive(true);
        newlist.name = "Door";
        // The category panel is moved to the last sibling so it draws over the new list.
        DeepDesignFurniturePanel.transform.Find("CategoryPanel").SetAsLastSibling();

        SelectCatList = newlist;


        Sprite[] newmaterialpreview;

        {
            // Every sprite in the door folder gets a button named after the sprite. That name has
            // no '/', so the upload step puts it directly under "Texture".
            newmaterialpreview = Resources.LoadAll<Sprite>("Prefabs/3DModels/Door");
            foreach (var cmp in newmaterialpreview)
            {
                GameObject furnbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
                furnbtn.transform.SetParent(newlist.transform.Find("Viewport/Content"));
                furnbtn.transform.localScale = Vector3.one;
                furnbtn.transform.Find("Image").GetComponent<Image>().sprite = cmp;
                furnbtn.name = cmp.name;
                // The click handler moves the highlight and makes this button the material used by
                // the upload and by the template's item node.
                furnbtn.GetComponent<Button>().onClick.AddListener(delegate
                {
                    if (SelectAIMaterialButton != null)
                    {
                        SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
                    }
                    SelectAIMaterialButton = furnbtn;
                    furnbtn.transform.Find("highlight").gameObject.SetActive(true);
                });
            }
        }

        yield break;
    }

    /// <summary>
    /// Resets the editing panel to a neutral state. It hides every mode sub-panel and the mask,
    /// clears the Selected marker on all six mode buttons, and empties and locks the prompt field.
    /// </summary>
    private void TurnOffAllAIButton()
    {
        DeepDesignStartBtn.gameObject.SetActive(true);
        DeepDesignStartBtn.interactable = true;
        DeepDesignFloorMaterialPanel.gameObject.SetActive(false);
        DeepDesignWallMaterialPanel.gameObject.SetActive(false);
        DeepDesignFurniturePanel.gameObject.SetActive(false);
        DeepDesignTimePanel.gameObject.SetActive(false);

        // The category panel is reactivated so that the furniture panel opens at the category list
        // the next time it is shown.
        DeepDesignFurniturePanel.transform.Find("CategoryPanel").gameObject.SetActive(true);
        DeepDesignPanel.transform.Find("LeftPanel/AIFloorBtn/Selected").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIWallColorBtn/Selected").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIAddObjectBtn/Selected").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIChangeObjectBtn/Selected").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIRemoveObjectBtn/Selected").gameObject.SetActive(false);
        DeepDesignPanel.transform.Find("LeftPanel/AIChangeTimeBtn/Selected").gameObject.SetActive(false);

        DeepDesignPromptInputField.interactable = false;
        DeepDesignPromptInputField.text = "";
        EditPrompt.gameObject.SetActive(false);
        AddPrompt.gameObject.SetActive(false);
        RemovePrompt.gameObject.SetActive(false);
        EditMask.gameObject.SetActive(false);
        DeepDesignRemoveListPanel.gameObject.SetActive(false);
        DeepDesignSelectionPanel.gameObject.SetActive(false);
    }
}
