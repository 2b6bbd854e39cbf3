/*
 * Wires up the room-restyling screen. InitUI looks up child objects by path, stores them in fields
 * of this partial class, and attaches listeners to them. The listeners share state through fields:
 * roomType, styleprompt, SelectedStyleTexture, SelectedRoomTexture, SelectedAIImage and NowStep.
 * They move the flow with NextStep and PreStep, and start coroutines such as GetStyleImagesList,
 * AIGenerate, or CallComfyUI wrapped in CheckCredits. A listener reads fields when it fires, not
 * when it is added, so every field only has to be set by the time InitUI returns. When PadLayout
 * is active, the pad branch builds the deep-design editing tools; otherwise the phone branch uses
 * other paths and a header history button.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class WebPelbeRo : MonoBehaviour
{
    /// <summary>
    /// Call this only once per object. AddListener appends handlers, so a second call would make
    /// every button run its handler twice.
    /// </summary>
    private void InitUI()
    {
        // Transform.Find resolves a name or a slash-separated path under this transform and
        // returns null if it finds nothing. Most results are dereferenced straight away, so a
        // renamed child stops InitUI with a NullReferenceException.
        Header = transform.Find("Header");
        StepBar = transform.Find("StepBar");
        AIMenu = transform.Find("Menu");
        StyleMenu = transform.Find("StyleMenu");
        RoomMenu = transform.Find("RoomMenu");
        PreviewUpload = transform.Find("PreviewUpload");
        ContactUs = transform.Find("ContactUs").gameObject;
        LoadingPanel = transform.Find("Loading");

        // The step bar holds four icons named "1" to "4". Slot i-1 takes the child named i, so
        // icon "1" lands in StepIcon[0] and icon "4" in StepIcon[3].
        StepIcon = new Transform[4];
        for (int i = 1; i <= StepIcon.Length; ++i)
        {
            StepIcon[i - 1] = StepBar.Find(i.ToString());
        }

        BackBtn = Header.Find("Back").GetComponent<Button>();
        BackBtn.onClick.AddListener(() =>
        {
            PreStep();
        });

        HomeBtn = Header.Find("HomeBtn").GetComponent<Button>();
        // Home hides the whole parent container and restores the room-selection view, so the next
        // opening starts again at SelectRoom. The title is reset from row 84 of the language
        // table, in the column for the current language.
        HomeBtn.onClick.AddListener(() =>
        {
            transform.parent.gameObject.SetActive(false);
            Title.text = VersionSelect.Instance.GetLangContext()[84][VersionSelect.Instance.GetLangIndex()];
            RoomMenu.gameObject.SetActive(true);
            AIMenu.gameObject.SetActive(false);
            StyleMenu.gameObject.SetActive(false);
            NowStep = AIStep.SelectRoom;
        });


        Title = Header.Find("Title").GetComponent<TextMeshProUGUI>();

        // Only the world-space y of the room list content is forced to 0; x and z keep their
        // values.
        RoomContent = RoomMenu.Find("Scroll View/Viewport/Content");
        RectTransform rect = RoomContent.GetComponent<RectTransform>();
        Vector3 pos = rect.position;
        pos.y = 0;
        rect.position = pos;
        // Each iteration copies the button into its own local, roombtn. Each lambda then captures
        // its own button, not the shared loop counter, which would hold RoomButtons.Length by the
        // time anyone clicks.
        Button[] RoomButtons = RoomContent.GetComponentsInChildren<Button>();
        for (int i = 0; i < RoomButtons.Length; ++i)
        {
            Button roombtn = RoomButtons[i];
            roombtn.onClick.AddListener(() =>
            {
                // The button's GameObject name becomes roomType. Later style lookups pass this
                // value, so the object names are the values the rest of the flow sees.
                roomType = roombtn.gameObject.name;
                // The style menu heading is rebuilt from language row 36 on every click. Any
                // "<room>" token in it is then replaced with this button's visible label on the
                // next line.
                transform.Find("StyleMenu/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[36][VersionSelect.Instance.GetLangIndex()];
                transform.Find("StyleMenu/Text (TMP)").GetComponent<TextMeshProUGUI>().text = transform.Find("StyleMenu/Text (TMP)").GetComponent<TextMeshProUGUI>().text.Replace("<room>", roombtn.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text);
                // OutputContent is assigned further down in InitUI. This works because the lambda
                // only runs on a click, after InitUI has finished.
                OutputContent.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLocalizedString("Yours", "PelbeRo") + roombtn.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text;
                NextStep();
            });
        }

        StyleList = StyleMenu.Find("Scroll View");
        StyleContent = StyleList.Find("Viewport/Content");
        RoomToggleGroup = StyleMenu.Find("RoomToggleGroup").GetComponent<ToggleGroup>();
        Toggle[] toggles = RoomToggleGroup.GetComponentsInChildren<Toggle>();
        // Toggles that start off are dimmed to alpha 100 of 255, about 39% opacity. A selected
        // toggle is drawn fully opaque.
        for (int i = 0; i < toggles.Length; ++i)
        {
            Toggle toggle = toggles[i];
            if (!toggle.isOn)
            {
                Image[] images = toggle.GetComponentsInChildren<Image>();
                foreach (Image image in images)
                {
                    image.color = new Color32(255, 255, 255, 100);
                }
            }

            // Inside the ToggleGroup, switching rooms fires false on the old toggle and true on
            // the new one. The old one is dimmed, the new one is lit, and roomType takes the new
            // toggle's name.
            toggle.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    Image[] images = toggle.GetComponentsInChildren<Image>();
                    foreach (Image image in images)
                    {
                        image.color = new Color32(255, 255, 255, 255);
                    }

                    roomType = toggle.gameObject.name;
                }
                else
                {
                    Image[] images = toggle.GetComponentsInChildren<Image>();
                    foreach (Image image in images)
                    {
                        image.color = new Color32(255, 255, 255, 100);
                    }
                }
            });
        }
        SubStyleList = StyleMenu.Find("SubStyleList");
        SubStyleContent = SubStyleList.Find("Viewport/Content");


        Button[] StyleButtons = StyleContent.GetComponentsInChildren<Button>();
        for (int i = 0; i < StyleButtons.Length; ++i)
        {
            Button stylebtn = StyleButtons[i];
            // A button that carries an SK_Dropzone component is the style upload button and opens
            // the gallery picker. Every other button in the list is a named style preset.
            if (stylebtn.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>())
            {
                stylebtn.onClick.AddListener(() =>
                {
                    NativeGallery.GetImageFromGallery(path =>
                    {
                        // A null path means no image was picked, and then nothing changes.
                        if (path != null)
                        {
                            // Create Texture from selected image
                            Texture2D texture = NativeGallery.LoadImageAtPath(path);
                            // An image that cannot be loaded is only logged. The step does not
                            // advance and the earlier selections are kept.
                            if (texture == null)
                            {
                                Debug.Log("Couldn't load texture from " + path);
                                return;
                            }

                            // Clearing styleprompt and SelectedStyleName leaves the uploaded
                            // texture as the only style source before NextStep runs.
                            styleprompt = "";
                            SelectedStyleName = "";
                            TempUploadImage = texture;
                            SelectedStyleTexture = TempUploadImage;
                            NextStep();
                        }
                    });
                });
            }
            else
            {
                stylebtn.onClick.AddListener(() =>
                {
                    // The preset's GameObject name is used as the style prompt and, with the
                    // current roomType, as the list query. The last argument is false here and
                    // true for the same call from the reselect overlay below.
                    styleprompt = stylebtn.gameObject.name;
                    StartCoroutine(GetStyleImagesList(styleprompt, roomType, false));
                    BackBtn.gameObject.SetActive(true);
                });
            }
        }

        // The wide layout is chosen at aspect 1.7 or more. For example, 1920x1080 gives 1.78 and
        // picks the "_Mobile" panels, while 4:3 gives 1.33 and picks the plain ones. The same
        // threshold adjusts BottomPanel at the end of InitUI.
        if (UnityEngine.Camera.main.aspect >= 1.7f)
        {
            LeftInput = AIMenu.Find("Input_Mobile");
            RightOutput = AIMenu.Find("Output_Mobile");
        }
        else
        {
            LeftInput = AIMenu.Find("Input");
            RightOutput = AIMenu.Find("Output");
        }
        // Whichever pair was chosen is switched on here. The other pair keeps whatever state the
        // scene gave it.
        LeftInput.gameObject.SetActive(true);
        RightOutput.gameObject.SetActive(true);

        MegPanel = RightOutput.Find("ProcessPanel");

        InputImage = LeftInput.Find("Content/Image/RawImage").GetComponent<RawImage>();

        OutputContent = RightOutput.Find("Content");
        OutputImage = OutputContent.Find("Image/RawImage").GetComponent<RawImage>();

        UploadContent = RightOutput.Find("UploadContent");
        UploadRoomBtn = UploadContent.Find("Upload").GetComponent<Button>();

        OutputImageButtonList = OutputContent.Find("Image/ButtonList");
        DownloadBtn = OutputImageButtonList.Find("Download").GetComponent<Button>();

        ReselectStyle = transform.Find("ReselectStyle");
        ReselectStyleContent = ReselectStyle.transform.Find("Content/Style");

        ShowBeforeAIBtn = OutputContent.transform.Find("ShowBeforeAI").GetComponent<Toggle>();
        SettingAIBtn = OutputContent.transform.Find("AISettingBtn").GetComponent<Button>();
        AISettingPanel = OutputContent.transform.Find("AISettingPanel");

        BottomPanel = AIMenu.Find("Bottom");
        HistoryList = BottomPanel.Find("HistoryList");
        HistoryContent = HistoryList.Find("Viewport/Content");
        SavedImageHint = OutputContent.Find("Image/Saved");

        // The layout is fixed once, here. The two branches find the same field names at different
        // paths, and some fields (the deep-design and big-history ones) are assigned only in this
        // pad branch.
        if (MainUIController.AIInstance.PadLayout.activeSelf)
        {
            EditStyleBtn = InputImage.transform.parent.parent.Find("EditStyle").GetComponent<Button>();
            GenerateBtn = OutputContent.Find("AINow").GetComponent<Button>();

            Reupload = OutputContent.Find("Reupload").GetComponent<Button>();
            ReuploadMethodSelectPanel = Reupload.transform.Find("Method");

            AIAgainBtn = OutputContent.Find("AIAgain").GetComponent<Button>();

            ToDesignBtn = OutputContent.Find("ToDesign").GetComponent<Button>();


            DeepDesignBtn = OutputContent.Find("DeepDesign").GetComponent<Button>();

            DeepDesignPanel = AIMenu.Find("DeepDesign");
            DeepDesignSelectionPanel = DeepDesignPanel.Find("Container");

            DeepDesignStartBtn = DeepDesignPanel.transform.Find("Container/AIDeepDesign").GetComponent<Button>();

            DeepDesignPromptInputField = DeepDesignPanel.transform.Find("LeftPanel/PromptInputField").GetComponent<TMP_InputField>();

            DeepDesignFloorMaterialPanel = DeepDesignSelectionPanel.Find("FloorPanel");
            DeepDesignWallMaterialPanel = DeepDesignSelectionPanel.Find("WallPanel");
            DeepDesignFurniturePanel = DeepDesignSelectionPanel.Find("FurniturePanel");
            DeepDesignTimePanel = DeepDesignSelectionPanel.Find("TimePanel");
            DeepDesignRemoveListPanel = DeepDesignSelectionPanel.Find("RemoveList");
            EditPrompt = DeepDesignSelectionPanel.Find("EditPrompt");
            EditMask = DeepDesignPanel.Find("EditMask");
            AddPrompt = DeepDesignSelectionPanel.Find("AddPrompt");
            RemovePrompt = DeepDesignSelectionPanel.Find("RemovePrompt");
            BigHistoryList = AIMenu.Find("BigHistoryList");


            DownloadSelectPanel = OutputContent.Find("DownloadSelect");
            DownloadSelectPanel.Find("close").GetComponent<Button>().onClick.AddListener(() =>
            {
                DownloadSelectPanel.gameObject.SetActive(false);
            });
            // Normal download saves the currently selected result as it is. High resolution starts
            // CallComfyUI(1) instead.
            DownloadSelectPanel.Find("Normal").GetComponent<Button>().onClick.AddListener(() =>
            {
                DownloadOutputedImage(SelectedAIImage);
            });
            DownloadSelectPanel.Find("HighRes").GetComponent<Button>().onClick.AddListener(() =>
            {
                // With no result selected, the high-resolution request is ignored. Otherwise the
                // button is disabled so a second request cannot start, and it stays disabled until
                // other code re-enables it. CallComfyUI(1) is started directly, without the
                // CheckCredits wrapper that the editing actions use.
                if (SelectedAIImage == null)
                    return;
                DownloadSelectPanel.Find("HighRes").GetComponent<Button>().interactable = false;
                LoadingPanel.gameObject.SetActive(true);
                StartCoroutine(CallComfyUI(1));
            });

            // Opening deep design disables Generate, AI Again and Deep Design itself and closes
            // the download and reupload popups. Only one of these flows can be active at a time.
            DeepDesignBtn.onClick.AddListener(() =>
            {
                DownloadSelectPanel.gameObject.SetActive(false);
                DeepDesignBtn.interactable = false;
                AIAgainBtn.interactable = false;
                GenerateBtn.interactable = false;
                TurnOffAllAIButton();
                DeepDesignPanel.gameObject.SetActive(true);
                ReuploadMethodSelectPanel.gameObject.SetActive(false);
            });
            DeepDesignPanel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Close is ignored while isGenerating is set, so the panel cannot be dismissed and
                // the main buttons re-enabled in the middle of a generation.
                if (!isGenerating)
                {
                    DeepDesignBtn.interactable = true;
                    AIAgainBtn.interactable = true;
                    GenerateBtn.interactable = true;
                    TurnOffAllAIButton();
                    DeepDesignPanel.gameObject.SetActive(false);
                }
            });
            // Each left-panel tool stores a mode number in SelectedDeepDesignIndex: 3 floor, 4
            // wall, 5 remove, 6 change object, 7 add object, 8 time of day. The start button later
            // passes that number to CallComfyUI. In each handler TurnOffAllAIButton runs before
            // the tool's own Selected marker is switched on.
            DeepDesignPanel.transform.Find("LeftPanel/AIFloorBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                StartCoroutine(SetupMaterialList("Floor"));
                SelectedDeepDesignIndex = 3;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIFloorBtn/Selected").gameObject.SetActive(true);
                DeepDesignSelectionPanel.gameObject.SetActive(true);
                DeepDesignFloorMaterialPanel.gameObject.SetActive(true);
            });
            DeepDesignPanel.transform.Find("LeftPanel/AIWallColorBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                StartCoroutine(SetupMaterialList("Wall"));
                SelectedDeepDesignIndex = 4;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIWallColorBtn/Selected").gameObject.SetActive(true);
                DeepDesignSelectionPanel.gameObject.SetActive(true);
                DeepDesignWallMaterialPanel.gameObject.SetActive(true);
            });
            DeepDesignPanel.transform.Find("LeftPanel/AIAddObjectBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                StartCoroutine(SetupFurnitureCat());
                SelectedDeepDesignIndex = 7;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIAddObjectBtn/Selected").gameObject.SetActive(true);
                DeepDesignSelectionPanel.gameObject.SetActive(true);
                DeepDesignFurniturePanel.gameObject.SetActive(true);
                // Adding an object keeps Start disabled when the panel opens. Something in the
                // furniture flow has to enable it.
                DeepDesignStartBtn.interactable = false;
            });
            DeepDesignPanel.transform.Find("LeftPanel/AIRemoveObjectBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectedDeepDesignIndex = 5;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIRemoveObjectBtn/Selected").gameObject.SetActive(true);
                // Removal pre-fills an editable sample prompt and opens the mask editor on the
                // current output image. SelectedAIImage must be set at this point, because its
                // Output is read directly.
                DeepDesignPromptInputField.text = $"remove the sofa";
                DeepDesignPromptInputField.interactable = true;
                EditMask.gameObject.SetActive(true);
                DeepDesignRemoveListPanel.gameObject.SetActive(true);
                EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetImage(SelectedAIImage.Output);

                EditMask.transform.Find("Area/Image/Hints").gameObject.SetActive(true);
                // Any earlier hide timer is stopped before a new one starts. Reopening the editor
                // then restarts the 8.0f countdown, and an older routine cannot hide the fresh
                // hints early.
                if (hideRoutine != null)
                    StopCoroutine(hideRoutine);
                hideRoutine = StartCoroutine(HideEditMaskHints(8.0f));
            });
            EditMask.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                TurnOffAllAIButton();
                EditMask.gameObject.SetActive(false);
            });

            // Draw and Eraser act as a pair: the chosen tool's button becomes non-interactable and
            // the other one becomes clickable. Draw starts non-interactable, so draw is shown as
            // the active tool at first.
            EditMask.transform.Find("Draw").GetComponent<Button>().onClick.AddListener(() =>
            {
                EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetDrawMode();
                EditMask.transform.Find("Draw").GetComponent<Button>().interactable = false;
                EditMask.transform.Find("Eraser").GetComponent<Button>().interactable = true;
            });
            EditMask.transform.Find("Draw").GetComponent<Button>().interactable = false;
            EditMask.transform.Find("Eraser").GetComponent<Button>().onClick.AddListener(() =>
            {
                EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetEraserMode();
                EditMask.transform.Find("Draw").GetComponent<Button>().interactable = true;
                EditMask.transform.Find("Eraser").GetComponent<Button>().interactable = false;
            });

            EditMask.transform.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener((value) =>
            {
                // The slider value is truncated to an int before it is used as the brush radius.
                // For example, 12.7 becomes 12.
                EditMask.transform.Find("Area/Image").GetComponent<UIDrawerMask>().SetBrushRadius((int)value);
            });

            EditMask.transform.Find("AIDeepDesign").GetComponent<Button>().onClick.AddListener(() =>
            {
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(false);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(true);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = false;
                EditMask.gameObject.SetActive(false);
                // The mask editor's own start button always requests mode 5. CallComfyUI(5) only
                // builds the coroutine object here, and CheckCredits receives it together with
                // AIEditingCost.
                StartCoroutine(CheckCredits(AppConfig.AIEditingCost, CallComfyUI(5)));
            });

            DeepDesignPanel.transform.Find("LeftPanel/AIChangeObjectBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectedDeepDesignIndex = 6;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIChangeObjectBtn/Selected").gameObject.SetActive(true);
                // Changing an object pre-fills a sample instruction and, like adding, opens the
                // furniture categories with Start disabled.
                DeepDesignPromptInputField.text = $"change the sofa color to yellow";
                DeepDesignPromptInputField.interactable = true;
                DeepDesignSelectionPanel.gameObject.SetActive(true);
                DeepDesignFurniturePanel.gameObject.SetActive(true);
                DeepDesignStartBtn.interactable = false;
                StartCoroutine(SetupFurnitureCat());
            });
            DeepDesignPanel.transform.Find("LeftPanel/AIChangeTimeBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectedDeepDesignIndex = 8;
                TurnOffAllAIButton();
                DeepDesignPanel.transform.Find("LeftPanel/AIChangeTimeBtn/Selected").gameObject.SetActive(true);
                DeepDesignSelectionPanel.gameObject.SetActive(true);
                DeepDesignTimePanel.gameObject.SetActive(true);

            });
            Button[] wallFloorBtns = DeepDesignWallMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>();
            for (int i = 0; i < wallFloorBtns.Length; ++i)
            {
                Button btn = wallFloorBtns[i];
                // Each category button filters the wall or floor list by its own GameObject name.
                // The loop copies the button into a local so each click uses its own button.
                btn.onClick.AddListener(() =>
                {
                    StartCoroutine(FilterWallList(btn.name));
                });
            }
            wallFloorBtns = DeepDesignFloorMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>();
            for (int i = 0; i < wallFloorBtns.Length; ++i)
            {
                Button btn = wallFloorBtns[i];
                btn.onClick.AddListener(() =>
                {
                    StartCoroutine(FilterFloorList(btn.name));
                });
            }
            // Start checks the mode first. Mode 8 needs an active time toggle, whose name becomes
            // SelectedTime, and then returns after starting its own request so it is not sent
            // twice. Mode 5 needs at least one removal toggle on and locks them all. Mode 6 needs
            // a non-empty EditPrompt. Modes 3 and 4 need SelectAIMaterialButton. Mode 7 has no
            // check. Any check that fails returns silently, before the button shows Processing.
            DeepDesignStartBtn.onClick.AddListener(() =>
            {
                if (SelectedDeepDesignIndex == 8)
                {
                    if (DeepDesignTimePanel.GetComponent<ToggleGroup>().GetFirstActiveToggle() == null)
                        return;
                    SelectedTime = DeepDesignTimePanel.GetComponent<ToggleGroup>().GetFirstActiveToggle().gameObject.name;
                    DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(false);
                    DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(true);
                    DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = false;
                    StartCoroutine(CheckCredits(AppConfig.AIEditingCost, CallComfyUI(8)));
                }
                else if (SelectedDeepDesignIndex == 5)
                {
                    Transform content = DeepDesignRemoveListPanel.Find("ListPanel/List/Viewport/Content");
                    if (!content.GetComponent<ToggleGroup>().AnyTogglesOn())
                        return;
                    Toggle[] removeToggles = content.GetComponentsInChildren<Toggle>();
                    foreach (Toggle tog in removeToggles)
                    {
                        tog.interactable = false;
                    }
                }
                if (SelectedDeepDesignIndex == 8)
                    return;
                if (SelectedDeepDesignIndex == 6
                    && EditPrompt.transform.Find("PromptInputField").GetComponent<TMP_InputField>().text == "")
                {
                    return;
                }
                if (SelectedDeepDesignIndex == 3 || SelectedDeepDesignIndex == 4)
                {
                    if (SelectAIMaterialButton == null)
                    {
                        return;
                    }
                }
                // Text is swapped for Processing and the button is disabled before the request
                // starts. This leaves the button showing that work is in progress.
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Text").gameObject.SetActive(false);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign/Processing").gameObject.SetActive(true);
                DeepDesignPanel.transform.Find("LeftPanel/AIDeepDesign").GetComponent<Button>().interactable = false;
                StartCoroutine(CheckCredits(AppConfig.AIEditingCost, CallComfyUI(SelectedDeepDesignIndex)));
            });

            // Going back to the categories disables Start and hides both prompt editors, so a
            // half-finished selection cannot be submitted.
            DeepDesignFurniturePanel.transform.Find("Back").GetComponent<Button>().onClick.AddListener(() =>
            {
                DeepDesignStartBtn.interactable = false;
                AddPrompt.gameObject.SetActive(false);
                EditPrompt.gameObject.SetActive(false);
                DeepDesignFurniturePanel.transform.Find("CategoryPanel").gameObject.SetActive(true);
            });


            ReSelectStyleConfirmBtn = ReselectStyle.Find("Content/ConfirmBtn").GetComponent<Button>();
            ReSelectStyleConfirmBtn.onClick.AddListener(() =>
            {
                // Confirm does nothing until a sub-style is selected. Otherwise it downloads the
                // full-size image named after the sub-style's GameObject, then applies it with
                // that item's mainStyle and true.
                if (SelectedSubStyle != null)
                {
                    Action<Texture2D> OnDownloadDone = (tex2D) =>
                    {
                        SelectSubStyle(tex2D, SelectedSubStyle.GetComponent<ImageDownloader>().mainStyle, true);
                    };
                    StartCoroutine(DownloadStyleBigImage(SelectedSubStyle.gameObject.name, OnDownloadDone));
                }
            });
            ReselectSubStyleContent = ReselectStyle.transform.Find("Content/Scroll View/Viewport/Content/SubStyle");
            // A gallery upload from the reselect overlay is not applied at once. It goes to the
            // PreviewUpload panel, and the overlay is hidden until the user confirms or closes the
            // preview.
            ReselectStyle.transform.Find("Content/Upload").GetComponent<Button>().onClick.AddListener(() =>
            {
                NativeGallery.GetImageFromGallery(path =>
                {
                    if (path != null)
                    {
                        // Create Texture from selected image
                        Texture2D texture = NativeGallery.LoadImageAtPath(path);
                        if (texture == null)
                        {
                            Debug.Log("Couldn't load texture from " + path);
                            return;
                        }

                        styleprompt = "";
                        SelectedStyleName = "";
                        TempUploadImage = texture;
                        PreviewUpload.Find("Content/Preview/Mask/RawImage").GetComponent<RawImage>().texture = TempUploadImage;
                        // SetRawImageRatio returns a ratio that also drives the mask's
                        // AspectRatioFitter, so the preview frame matches the picture's shape.
                        float ratio = SetRawImageRatio(PreviewUpload.Find("Content/Preview/Mask/RawImage").GetComponent<RawImage>());
                        PreviewUpload.Find("Content/Preview/Mask").GetComponent<AspectRatioFitter>().aspectRatio = ratio;
                        PreviewUpload.gameObject.SetActive(true);
                        ReselectStyle.gameObject.SetActive(false);
                    }
                });
            });

            BottomPanel.Find("History").GetComponent<Button>().onClick.AddListener(() =>
            {
                StartCoroutine(OpenBigHistoryList());
            });
            BigHistoryList.Find("History").GetComponent<Button>().onClick.AddListener(() =>
            {
                BigHistoryList.gameObject.SetActive(false);
            });
            BigHistoryList.Find("DeleteHistory").GetComponent<Button>().onClick.AddListener(() =>
            {
                // The count includes toggles on inactive items (includeInactive is true). It is
                // fixed at click time, so changing toggles while the confirmation panel is open
                // does not change what is passed.
                int selectCount = BigHistoryList.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Toggle>(true).Count((t) => { return t.isOn; });
                var doDelete = new System.Action(() =>
                {
                    // The argument is true exactly when nothing is selected. For example, 0
                    // selected gives DeleteHistory(true) with a panel for 0, and 3 selected gives
                    // DeleteHistory(false) with a panel for 3.
                    DeleteHistory(!(selectCount != 0));
                });

                if (selectCount == 0)
                {
                    ActionDeletePanel(doDelete, 0, true);
                }
                else
                {
                    ActionDeletePanel(doDelete, selectCount, false);
                }
            });
        }
        else
        {

            // In the phone layout the download chooser hangs off the root and uses "Content/..."
            // paths. High resolution here also shows a Downloading label next to the loading
            // panel.
            DownloadSelectPanel = transform.Find("DownloadSelect");
            DownloadSelectPanel.transform.Find("Content/Title/Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                DownloadSelectPanel.gameObject.SetActive(false);
            });
            DownloadSelectPanel.transform.Find("Content/Normal").GetComponent<Button>().onClick.AddListener(() =>
            {
                DownloadOutputedImage(SelectedAIImage);
            });
            DownloadSelectPanel.transform.Find("Content/HighRes").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (SelectedAIImage == null)
                    return;
                DownloadSelectPanel.transform.Find("Content/HighRes").GetComponent<Button>().interactable = false;
                DownloadSelectPanel.transform.Find("Content/Downloading").gameObject.SetActive(true);
                LoadingPanel.gameObject.SetActive(true);
                StartCoroutine(CallComfyUI(1));
            });

            ShowHistoryBtn = Header.Find("History").GetComponent<Button>();

            EditStyleBtn = InputImage.transform.parent.parent.Find("EditStyle").GetComponent<Button>();
            GenerateBtn = AIMenu.Find("Buttons/AINow").GetComponent<Button>();
            AIAgainBtn = AIMenu.Find("Buttons/AIAgain").GetComponent<Button>();

            Reupload = OutputImageButtonList.Find("Reupload").GetComponent<Button>();
            ReuploadMethodSelectPanel = Reupload.transform.Find("Method");

            ToDesignBtn = AIMenu.Find("Buttons/ToDesign").GetComponent<Button>();

            ReselectSubStyleContent = ReselectStyle.transform.Find("Content/SubStyleList/Viewport/Content");
            ReselectStyle.transform.Find("Content/SubStyleList/Back").GetComponent<Button>().onClick.AddListener(() =>
            {
                ReselectStyle.transform.Find("Content/SubStyleList").gameObject.SetActive(false);
            });
            // In the phone layout, history opens through the header button: the bottom panel is
            // activated before its PhoneRecordPage.Open is called.
            ShowHistoryBtn.onClick.AddListener(() =>
            {
                BottomPanel.gameObject.SetActive(true);
                BottomPanel.GetComponent<PhoneRecordPage>().Open();
            });
        }


        NoSubPanel = transform.Find("NoSubscriptionPanel");
        NoSubPanel.Find("Container/Panel/CloseBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            NoSubPanel.gameObject.SetActive(false);
        });
        // Subscribing closes the notice and hands navigation to the MainController and
        // HomeController on "ControllerContainer". It then resets this screen to room selection,
        // as Home does, but without touching the title.
        NoSubPanel.Find("Container/Panel/NowSubBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            NoSubPanel.gameObject.SetActive(false);

            var mainCtrl = GameObject.Find("ControllerContainer").GetComponent<MainController>();
            mainCtrl.GoHomePage();
            var homeCtrl = GameObject.Find("ControllerContainer").GetComponent<HomeController>();
            homeCtrl.ToAccountDetailPage();


            transform.parent.gameObject.SetActive(false);
            RoomMenu.gameObject.SetActive(true);
            AIMenu.gameObject.SetActive(false);
            StyleMenu.gameObject.SetActive(false);
            NowStep = AIStep.SelectRoom;
        });
        // The before/after toggle swaps the output between the same result's Input and Output
        // textures. The ratio is recomputed because the two can differ in size.
        ShowBeforeAIBtn.onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                OutputImage.texture = SelectedAIImage.Input;
            }
            else
            {
                OutputImage.texture = SelectedAIImage.Output;
            }
            SetRawImageRatio(OutputImage);
        });
        SettingAIBtn.onClick.AddListener(() =>
        {
            AISettingPanel.gameObject.SetActive(true);
        });
        ToDesignBtn.onClick.AddListener(() =>
        {
            transform.parent.gameObject.SetActive(false);
            RoomMenu.gameObject.SetActive(true);
            StyleMenu.gameObject.SetActive(false);
            AIMenu.gameObject.SetActive(false);

            NowStep = AIStep.SelectRoom;
        });

        // Closing the overlay re-enables the dropzones that EditStyle switched off, but only on
        // the panels that are currently visible. Together the two handlers keep the dropzones off
        // only while the overlay is open.
        ReselectStyle.transform.Find("Content/Title/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            ReselectStyle.gameObject.SetActive(false);
            if (UploadContent.gameObject.activeSelf)
                UploadRoomBtn.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = true;
            if (OutputImage.gameObject.activeSelf)
                Reupload.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = true;
        });
        DownloadBtn.onClick.AddListener(() =>
        {
            ReuploadMethodSelectPanel.gameObject.SetActive(false);
            DownloadSelectPanel.gameObject.SetActive(true);
        });
        // AI Again starts AIGenerate directly. Generate first passes it through CheckCredits with
        // AIStylingCost.
        AIAgainBtn.onClick.AddListener(() =>
        {
            StartCoroutine(AIGenerate(false, false));
        });

        GenerateBtn.onClick.AddListener(() =>
        {
            var curUser = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData;
            StartCoroutine(CheckCredits(AppConfig.AIStylingCost, AIGenerate(false, false)));
        });
        Button[] btns = ReselectStyleContent.GetComponentsInChildren<Button>();
        for (int i = 0; i < btns.Length; ++i)
        {
            Button stylebtn = btns[i];
            stylebtn.onClick.AddListener(() =>
            {
                // The button named "Upload" is the gallery picker. Every other button is a main
                // style: it clears SelectedSubStyle, so Confirm waits for a new pick, moves the
                // outline to itself, and reloads the sub-style list with the reselect flag set.
                if (stylebtn.name != "Upload")
                {
                    SelectedSubStyle = null;
                    foreach (var outline in ReselectStyleContent.GetComponentsInChildren<Outline>())
                    {
                        outline.enabled = false;
                    }
                    stylebtn.GetComponent<Outline>().enabled = true;

                    StartCoroutine(GetStyleImagesList(stylebtn.gameObject.name, roomType, true));
                }
                else
                {
                    NativeGallery.GetImageFromGallery(path =>
                    {
                        if (path != null)
                        {
                            // Create Texture from selected image
                            Texture2D texture = NativeGallery.LoadImageAtPath(path);
                            if (texture == null)
                            {
                                Debug.Log("Couldn't load texture from " + path);
                                return;
                            }

                            // Unlike the first-step upload, this path clears styleprompt but
                            // leaves SelectedStyleName as it was.
                            styleprompt = "";
                            TempUploadImage = texture;
                            PreviewUpload.Find("Content/Preview/Mask/RawImage").GetComponent<RawImage>().texture = TempUploadImage;
                            float ratio = SetRawImageRatio(PreviewUpload.Find("Content/Preview/Mask/RawImage").GetComponent<RawImage>());
                            PreviewUpload.Find("Content/Preview/Mask").GetComponent<AspectRatioFitter>().aspectRatio = ratio;
                            PreviewUpload.gameObject.SetActive(true);
                            ReselectStyle.gameObject.SetActive(false);
                        }
                    });
                }
            });
        }

        EditStyleBtn.onClick.AddListener(() =>
        {
            // In the pad layout an empty sub-style list is filled from the first button under
            // Content/Style before the overlay opens. The overlay never opens with nothing in it.
            if (ReselectSubStyleContent.childCount == 0 && MainUIController.AIInstance.PadLayout.activeSelf)
            {
                StartCoroutine(GetStyleImagesList(ReselectStyle.transform.Find("Content/Style").GetComponentsInChildren<Button>()[0].gameObject.name, roomType, true));
            }
            if (UploadContent.gameObject.activeSelf)
                UploadRoomBtn.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = false;
            if (OutputImage.gameObject.activeSelf)
                Reupload.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = false;

            UpdateReSelectStyleRoomImage();

            ReselectStyle.gameObject.SetActive(true);

        });

        // A picked room photo becomes SelectedRoomTexture and advances the step. A cancelled pick
        // or a failed load leaves the step unchanged.
        UploadRoomBtn.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            NativeGallery.GetImageFromGallery(path =>
            {
                if (path != null)
                {
                    // Create Texture from selected image
                    Texture2D texture = NativeGallery.LoadImageAtPath(path);
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }

                    SelectedRoomTexture = texture;
                    NextStep();
                }
            });
        });
        Reupload.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Reupload toggles the method popup. The auto-close coroutine is only started when the
            // popup has just been opened.
            ReuploadMethodSelectPanel.gameObject.SetActive(!ReuploadMethodSelectPanel.gameObject.activeSelf);
            if (ReuploadMethodSelectPanel.gameObject.activeSelf)
                StartCoroutine(AutoTurnoffReuploadSelect());
        });
        ReuploadMethodSelectPanel.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            ReuploadMethodSelectPanel.gameObject.SetActive(false);
        });
        ReuploadMethodSelectPanel.Find("Gallery").GetComponent<Button>().onClick.AddListener(() =>
        {
            ReuploadMethodSelectPanel.gameObject.SetActive(false);
            NativeGallery.GetImageFromGallery(path =>
            {
                if (path != null)
                {
                    // Create Texture from selected image
                    Texture2D texture = NativeGallery.LoadImageAtPath(path);
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }
                    // A new room photo replaces the shown result straight away. The before/after
                    // toggle is hidden because there is no generated image for this photo yet, and
                    // reGenerating is cleared.
                    SelectedRoomTexture = texture;
                    reGenerating = false;
                    OutputImage.texture = SelectedRoomTexture;
                    ShowBeforeAIBtn.gameObject.SetActive(false);
                    // CalImageRatio is given the new texture's height before the RawImage ratio is
                    // updated.
                    CalImageRatio(OutputImage.texture.height);
                    SetRawImageRatio(OutputImage);
                }
            });
        });
        ReuploadMethodSelectPanel.Find("Photograph").GetComponent<Button>().onClick.AddListener(() =>
        {
            ReuploadMethodSelectPanel.gameObject.SetActive(false);
            // This is the same flow as the gallery reupload, but the photo comes from
            // NativeCamera.
            NativeCamera.TakePicture(path =>
            {
                if (path != null)
                {
                    // Create Texture from selected image
                    Texture2D texture = NativeCamera.LoadImageAtPath(path);
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }
                    SelectedRoomTexture = texture;
                    reGenerating = false;
                    OutputImage.texture = SelectedRoomTexture;
                    ShowBeforeAIBtn.gameObject.SetActive(false);
                    CalImageRatio(OutputImage.texture.height);
                    SetRawImageRatio(OutputImage);
                }
            });
        });

        // DeletePanel is optional in the hierarchy, so its handlers are only wired when it exists.
        if (transform.Find("DeletePanel") != null)
        {
            DeletePanel = transform.Find("DeletePanel");
            DeletePanel.Find("Content/ok").GetComponent<Button>().onClick.AddListener(() =>
            {
                // The folder at SelectSavePath is deleted recursively. Its SelectRoomBtn is
                // destroyed only when the folder was there. With no folder, OK just closes the
                // panel.
                if (Directory.Exists(SelectSavePath))
                {
                    Directory.Delete(SelectSavePath, true);
                    Destroy(SelectRoomBtn);
                }

                DeletePanel.gameObject.SetActive(false);
            });
            DeletePanel.Find("Content/cancel").GetComponent<Button>().onClick.AddListener(() =>
            {
                DeletePanel.gameObject.SetActive(false);
            });
            DeletePanel.Find("Content/Title/Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                DeletePanel.gameObject.SetActive(false);
            });
        }
        PreviewUpload.Find("Content/ConfirmBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // During the style step, the previewed upload becomes the style and the flow advances.
            // From any other step it replaces the style on the input image in place, closes the
            // overlay, and restores the dropzones, as the overlay's Close does.
            if (NowStep == AIStep.SelectStyle)
            {
                SelectedStyleTexture = TempUploadImage;
                NextStep();
            }
            else
            {
                reGenerating = false;
                SelectedStyleTexture = TempUploadImage;
                InputImage.texture = SelectedStyleTexture;
                SetRawImageRatio(InputImage);
                ReselectStyle.gameObject.SetActive(false);
                if (UploadContent.gameObject.activeSelf)
                    UploadRoomBtn.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = true;
                if (OutputImage.gameObject.activeSelf)
                    Reupload.gameObject.GetComponent<SK.FileBrowserWebGL.SK_Dropzone>().enabled = true;
            }
            PreviewUpload.gameObject.SetActive(false);
        });

        PreviewUpload.Find("Content/Title/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Outside the style step the preview was opened from the reselect overlay, so closing
            // it brings that overlay back.
            if (NowStep != AIStep.SelectStyle)
                ReselectStyle.gameObject.SetActive(true);

            PreviewUpload.gameObject.SetActive(false);
        });

        // Every start begins at room selection, and UpdateStepBar below draws the bar for this
        // step.
        NowStep = AIStep.SelectRoom;

        // The credit label is the localized "CreditCount" text, a colon, then OwnCredit with no
        // space. For example, 120 credits gives "…:120".
        Header.Find("TokenPanel/value").GetComponent<UnityEngine.UI.Text>().text = $"{VersionSelect.Instance.GetLocalizedString("CreditCount", "Common")}:{GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit}";

        StartCoroutine(LoadHistoryAsyn());
        UpdateStepBar();

        // On wide screens the bottom panel is inset 30 units on the left. Its bottom edge sits 100
        // units and its top edge 63 units below their anchors. The inline history list is hidden
        // there.
        if (UnityEngine.Camera.main.aspect >= 1.7f)
        {
            RectTransform rect2 = BottomPanel.GetComponent<RectTransform>();
            rect2.offsetMin = new Vector2(30, -100);
            rect2.offsetMax = new Vector2(0, -63);
            BottomPanel.Find("History/HistoryList").gameObject.SetActive(false);
        }
    }
}
