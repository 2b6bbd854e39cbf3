/*
 * Runs a step-by-step AI room design wizard: pick a room type, pick a style, supply a room image,
 * then render. NextStep and PreStep move the shared NowStep through the AIStep values, switch
 * panels on and off, and end by calling UpdateStepBar to repaint the step icons. When AINow has
 * set isAINow, the room image step is passed through in both directions by recursive calls. Style
 * thumbnails are built from a JSON list, read either from a local TextAsset or from a JSONArray
 * passed in, and their click handlers pick a sub-style. Other helpers post the room or style image
 * to the server as base64 PNG inside JSON, lock and unlock the generation buttons, and make a
 * random numeric seed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class WebPelbeRo : MonoBehaviour
{
	/// <summary>
	/// Waits the given seconds, then hides the Hints child under EditMask. It clears hideRoutine so
	/// the field no longer points at a finished routine.
	/// </summary>
	private IEnumerator HideEditMaskHints(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		EditMask.transform.Find("Area/Image/Hints").gameObject.SetActive(value: false);
		hideRoutine = null;
	}

	/// <summary>
	/// Places the Input and Output panels side by side. Input takes the left half (x 0 to 0.5) and
	/// Output the right half (x 0.5 to 1), both spanning from 20% of the height to the top. Zero
	/// offsets make each panel fill its anchors exactly.
	/// </summary>
	private void MobileUI()
	{
		RectTransform component = AIMenu.Find("Input").GetComponent<RectTransform>();
		component.anchorMin = new Vector2(0f, 0.2f);
		component.anchorMax = new Vector2(0.5f, 1f);
		component.offsetMin = new Vector2(0f, 0f);
		component.offsetMax = new Vector2(0f, 0f);
		RectTransform component2 = AIMenu.Find("Output").GetComponent<RectTransform>();
		component2.anchorMin = new Vector2(0.5f, 0.2f);
		component2.anchorMax = new Vector2(1f, 1f);
		component2.offsetMin = new Vector2(0f, 0f);
		component2.offsetMax = new Vector2(0f, 0f);
	}

	/// <summary>
	/// Rebuilds the history list from the subfolders of persistentDataPath/AIGenerateImage. If that
	/// folder does not exist, it returns without touching the list.
	/// </summary>
	private IEnumerator LoadHistoryAsyn()
	{
		string HistoryPath = Path.Combine(Application.persistentDataPath, "AIGenerateImage");
		if (!Directory.Exists(HistoryPath))
		{
			yield break;
		}
		string[] directories = Directory.GetDirectories(HistoryPath);
		// The bottom panel is only switched on here, when at least one subfolder exists; it is
		// never switched off here.
		if (directories.Length != 0)
		{
			BottomPanel.gameObject.SetActive(value: true);
		}
		// Existing entries are destroyed first, so reloading does not duplicate them.
		foreach (Transform item in HistoryContent)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (string filePath in directories)
		{
			// Waits one frame per folder, which spreads the instantiation over several frames.
			yield return new WaitForEndOfFrame();
			// A folder becomes an entry only if it holds both input.png and output.png; other
			// folders are skipped without notice.
			if (File.Exists(Path.Combine(filePath, "input.png")) && File.Exists(Path.Combine(filePath, "output.png")))
			{
				GameObject OutputRoombtn = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AI/HistoryImage"), HistoryContent);
				OutputRoombtn.name = filePath;
				AIImage aI = OutputRoombtn.AddComponent<AIImage>();
				aI.FilePath = filePath;
				// ImageID is the folder's last path segment, for example ".../AIGenerateImage/abc"
				// gives "abc".
				aI.ImageID = Path.GetFileName(filePath);
				// Button setup is passed as a callback to the AIImage download coroutine, so that
				// coroutine decides when the entry is wired up.
				Action LateSetup = delegate
				{
					SetupOutputImageBtn(OutputRoombtn, filePath);
				};
				StartCoroutine(aI.DownloadImageAsyc(LateSetup));
			}
		}
	}

	/// <summary>
	/// Entry point for a caller that already has a room texture. It stores the window and door
	/// flags and the extra prompt, and sets isAINow so later steps skip the upload step. It then
	/// opens the wizard at SelectRoom.
	/// </summary>
	public void AINow(Texture2D t2d, bool CanSeeWindow = false, bool CanSeeDoor = false, string additionPrompt = "")
	{
		isAINow = true;
		this.CanSeeWindow = CanSeeWindow;
		this.CanSeeDoor = CanSeeDoor;
		this.additionPrompt = additionPrompt;
		SelectedRoomTexture = t2d;
		// A null OutputImage is treated as UI not yet built, so InitUI runs only then.
		if (OutputImage == null)
		{
			InitUI();
		}
		OutputImage.texture = SelectedRoomTexture;
		SetRawImageRatio(OutputImage);
		base.transform.gameObject.SetActive(value: true);
		// The mask request starts right away with the supplied texture, before any room or style
		// is chosen.
		StartCoroutine(GetControlNetMask());
		StepBar.gameObject.SetActive(value: true);
		RoomMenu.gameObject.SetActive(value: true);
		StyleMenu.gameObject.SetActive(value: false);
		NowStep = AIStep.SelectRoom;
		UpdateStepBar();
	}

	private void UploadedImage(SK.FileBrowserWebGL.Models.FileInfo info, byte[] bytes)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		TempUploadImage = new Texture2D(1, 1);
		// LoadImage resizes the 1×1 placeholder to the decoded image's real size.
		TempUploadImage.LoadImage(bytes);
		stopwatch.Stop();
	}

	/// <summary>
	/// Moves the wizard forward one step. From SelectStyle it sets UploadRoomImage and then calls
	/// itself, so one call ends at AIRender. Without isAINow, the room texture is first replaced by
	/// the default picture for roomType.
	/// </summary>
	private void NextStep()
	{
		switch (NowStep)
		{
		case AIStep.SelectRoom:
			RoomMenu.gameObject.SetActive(value: false);
			SubStyleList.gameObject.SetActive(value: false);
			StyleList.gameObject.SetActive(value: true);
			StyleMenu.gameObject.SetActive(value: true);
			BackBtn.gameObject.SetActive(value: true);
			UpdateStyleRoomImage();
			NowStep = AIStep.SelectStyle;
			break;
		case AIStep.SelectStyle:
			BackBtn.gameObject.SetActive(value: true);
			StyleMenu.gameObject.SetActive(value: false);
			AIMenu.gameObject.SetActive(value: true);
			// The chosen style texture becomes the input preview, and its aspect ratio is applied
			// to the RawImage.
			InputImage.texture = SelectedStyleTexture;
			SetRawImageRatio(InputImage);
			NowStep = AIStep.UploadRoomImage;
			if (isAINow)
			{
				NextStep();
				break;
			}
			SetDefaultRoomPicture();
			NextStep();
			break;
		case AIStep.UploadRoomImage:
		{
			// Prepares the render screen: shows the selected room, puts the generate button in its
			// "run" state, resets the size to 512×512 and rebuilds the furniture category filter.
			OutputImage.texture = SelectedRoomTexture;
			GenerateBtn.transform.Find("again").gameObject.SetActive(value: false);
			GenerateBtn.transform.Find("run").gameObject.SetActive(value: true);
			UploadContent.gameObject.SetActive(value: false);
			OutputContent.gameObject.SetActive(value: true);
			// On the pad layout the output button list is hidden. Otherwise it is shown and the
			// reselect sub-style list is collapsed.
			if (MainUIController.AIInstance.PadLayout.gameObject.activeSelf)
			{
				OutputImageButtonList.gameObject.SetActive(value: false);
			}
			else
			{
				ReselectStyle.transform.Find("Content/SubStyleList").gameObject.SetActive(value: false);
				OutputImageButtonList.gameObject.SetActive(value: true);
			}
			DeepDesignPanel.gameObject.SetActive(value: false);
			TurnOffAllAIButton();
			DeepDesignBtn.gameObject.SetActive(value: false);
			BottomPanel.gameObject.SetActive(value: true);
			reGenerating = false;
			NowStep = AIStep.AIRender;
			AIAgainBtn.gameObject.SetActive(value: false);
			ToDesignBtn.gameObject.SetActive(value: false);
			if (isAINow)
			{
				Reupload.gameObject.SetActive(value: false);
				GenerateBtn.gameObject.SetActive(value: true);
			}
			else
			{
				AIAgainBtn.gameObject.SetActive(value: false);
				ToDesignBtn.gameObject.SetActive(value: false);
				Reupload.gameObject.SetActive(value: true);
				GenerateBtn.gameObject.SetActive(value: true);
			}
			imageHeight = 512;
			imageWidth = 512;
			ShowBeforeAIBtn.gameObject.SetActive(value: false);
			// roomcatType is rebuilt from scratch from roomType each time. A roomType that matches
			// none of the branches leaves it empty, and then every category row below is hidden.
			roomcatType.Clear();
			DeepDesignBtn.interactable = true;
			AIAgainBtn.interactable = true;
			GenerateBtn.interactable = true;
			BigHistoryList.gameObject.SetActive(value: false);
			AIGenerateButtonBlock(block: false);
			StopCoroutine(AIGenerateComfy(false, false));
			if (roomType == "Living Room" || roomType == "Dining room")
			{
				roomcatType.Add("Tea Table");
				roomcatType.Add("Arm Chair");
				roomcatType.Add("Dining Chair");
				roomcatType.Add("Side Table");
				roomcatType.Add("Sofa");
				roomcatType.Add("Dining Table");
				roomcatType.Add("Coffee Table");
				roomcatType.Add("Floor Lamp");
				roomcatType.Add("TV Stand");
				roomcatType.Add("Door");
				roomcatType.Add("Curtain");
			}
			else if (roomType == "Bedroom")
			{
				roomcatType.Add("Bed");
				roomcatType.Add("Bedroom Benches");
				roomcatType.Add("Bedside table");
				roomcatType.Add("Floor Lamp");
				roomcatType.Add("Door");
				roomcatType.Add("Curtain");
			}
			else if (roomType == "Bathroom")
			{
				roomcatType.Add("Basin");
				roomcatType.Add("Tub");
				roomcatType.Add("Toilet");
				roomcatType.Add("Faucet");
				roomcatType.Add("Bathroom Wall Cabinet");
				roomcatType.Add("Faucet");
				roomcatType.Add("Shower");
				roomcatType.Add("Door");
			}
			else if (roomType == "Kitchen")
			{
				roomcatType.Add("Basin");
				roomcatType.Add("Tub");
				roomcatType.Add("Kitchen Cabinets");
				roomcatType.Add("Cabinets");
				roomcatType.Add("Door");
			}
			else if (roomType == "Study Room")
			{
				roomcatType.Add("Arm Chair");
				roomcatType.Add("TV Stand");
				roomcatType.Add("Coffee Table");
				roomcatType.Add("Floor Lamp");
				roomcatType.Add("Floor Lamp");
				roomcatType.Add("Door");
				roomcatType.Add("Curtain");
			}
			// Runs only when the content has more than its first child. The row at sibling index 0
			// is never changed; every other row stays visible only if its GameObject name exactly
			// matches one of the strings above.
			if (DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content").childCount > 1)
			{
				foreach (Transform item in DeepDesignFurniturePanel.transform.Find("CategoryPanel/List/Viewport/Content"))
				{
					if (item.GetSiblingIndex() != 0)
					{
						if (roomcatType.Contains(item.gameObject.name))
						{
							item.gameObject.SetActive(value: true);
						}
						else
						{
							item.gameObject.SetActive(value: false);
						}
					}
				}
			}
			LastDeepDesignIndex = 0;
			StartCoroutine(ListHistoryImageWeb());
			break;
		}
		case AIStep.SelectPlan:
			break;
		}
		// Each recursive call also repaints the step bar, and the outermost call repaints last.
		UpdateStepBar();
	}

	/// <summary>
	/// Moves back one step. At SelectRoom it closes the whole parent panel. At SelectStyle it first
	/// closes an open sub-style list, and only returns to room selection otherwise.
	/// </summary>
	private void PreStep()
	{
		switch (NowStep)
		{
		case AIStep.SelectRoom:
			base.transform.parent.gameObject.SetActive(value: false);
			break;
		case AIStep.SelectStyle:
			if (SubStyleList.gameObject.activeSelf)
			{
				SubStyleList.gameObject.SetActive(value: false);
				StyleList.gameObject.SetActive(value: true);
				BackBtn.gameObject.SetActive(value: true);
			}
			else
			{
				BackBtn.gameObject.SetActive(value: false);
				RoomMenu.gameObject.SetActive(value: true);
				StyleMenu.gameObject.SetActive(value: false);
				NowStep = AIStep.SelectRoom;
			}
			break;
		case AIStep.UploadRoomImage:
			StyleMenu.gameObject.SetActive(value: true);
			AIMenu.gameObject.SetActive(value: false);
			NowStep = AIStep.SelectStyle;
			// With isAINow it recurses into the SelectStyle case, so the upload step is skipped
			// going back as well.
			if (isAINow)
			{
				PreStep();
			}
			break;
		case AIStep.AIRender:
			// While a generation is running, StopAllCoroutines halts every coroutine on this
			// component. The buttons are re-enabled and the last child of HistoryContent is
			// destroyed.
			if (isGenerating)
			{
				StopAllCoroutines();
				GenerateBtn.interactable = true;
				Reupload.interactable = true;
				MegPanel.gameObject.SetActive(value: false);
				UnityEngine.Object.Destroy(HistoryContent.GetChild(HistoryContent.childCount - 1).gameObject);
			}
			AIMenu.gameObject.SetActive(value: true);
			UploadContent.gameObject.SetActive(value: true);
			OutputContent.gameObject.SetActive(value: false);
			NowStep = AIStep.UploadRoomImage;
			BigHistoryList.gameObject.SetActive(value: false);
			// Both branches recurse, so leaving AIRender always continues through the
			// UploadRoomImage case to at least SelectStyle.
			if (isAINow)
			{
				PreStep();
			}
			else
			{
				PreStep();
			}
			break;
		case AIStep.SelectPlan:
			break;
		}
		UpdateStepBar();
	}

	public void SetDefaultRoomPicture()
	{
		// Loads Resources/AI/DefaultRoomPicture/<roomType>; Resources.Load returns null if no
		// texture has that name.
		SelectedRoomTexture = Resources.Load<Texture2D>("AI/DefaultRoomPicture/" + roomType);
	}

	/// <summary>
	/// Radio-style highlight: turns off every Outline under ReselectSubStyleContent, then turns on
	/// btn's outline and stores btn as SelectedSubStyle. btn must carry an Outline, otherwise the
	/// final GetComponent call returns null and throws.
	/// </summary>
	public void ToggleStyleSelectionOutline(GameObject btn)
	{
		Outline[] componentsInChildren = ReselectSubStyleContent.GetComponentsInChildren<Outline>();
		foreach (Outline outline in componentsInChildren)
		{
			outline.enabled = false;
		}
		btn.GetComponent<Outline>().enabled = true;
		SelectedSubStyle = btn;
	}

	/// <summary>
	/// Maps NowStep to a title localisation key and a 1-based active icon index num. Icons below
	/// num show done with black text, icon num shows on in teal, and icons above show off in grey.
	/// For example, AIRender gives num 4, so icons 1–3 are done and icon 4 is on. With isAINow,
	/// SelectRoom and SelectStyle also highlight icon 3. SelectPlan keeps num 0, so every icon is
	/// off and the title is unchanged.
	/// </summary>
	private void UpdateStepBar()
	{
		int num = 0;
		switch (NowStep)
		{
		case AIStep.SelectRoom:
			Title.gameObject.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>().SetEntry("AIStep1");
			num = (isAINow ? 3 : 1);
			break;
		case AIStep.SelectStyle:
			Title.gameObject.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>().SetEntry("AIStep2");
			num = (isAINow ? 3 : 2);
			break;
		case AIStep.UploadRoomImage:
			Title.gameObject.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>().SetEntry("AIStep3");
			num = (isAINow ? 3 : 3);
			break;
		case AIStep.AIRender:
			Title.gameObject.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>().SetEntry("AIStep4");
			num = 4;
			break;
		default:
			num = 1;
			break;
		case AIStep.SelectPlan:
			break;
		}
		for (int i = 1; i <= StepIcon.Length; i++)
		{
			StepIcon[i - 1].Find("Image/off").gameObject.SetActive(value: true);
			StepIcon[i - 1].Find("Image/done").gameObject.SetActive(value: false);
			StepIcon[i - 1].Find("Image/on").gameObject.SetActive(value: false);
			StepIcon[i - 1].Find("Text (TMP)").GetComponent<TextMeshProUGUI>().color = new Color32(182, 182, 182, byte.MaxValue);
			if (i == num)
			{
				StepIcon[i - 1].Find("Image/on").gameObject.SetActive(value: true);
				StepIcon[i - 1].Find("Image/off").gameObject.SetActive(value: false);
				StepIcon[i - 1].Find("Text (TMP)").GetComponent<TextMeshProUGUI>().color = new Color32(62, 212, 224, byte.MaxValue);
			}
			if (i < num)
			{
				StepIcon[i - 1].Find("Image/done").gameObject.SetActive(value: true);
				StepIcon[i - 1].Find("Image/off").gameObject.SetActive(value: false);
				StepIcon[i - 1].Find("Text (TMP)").GetComponent<TextMeshProUGUI>().color = new Color32(0, 0, 0, byte.MaxValue);
			}
		}
	}

	/// <summary>
	/// Builds sub-style buttons from a server JSON array. Each element's fileUrl becomes the
	/// button's name. The style argument is used only when inReselect is true; otherwise
	/// styleprompt is used.
	/// </summary>
	private void ListStyleSelectionWithJSON(JSONArray images, string style = null, bool inReselect = false)
	{
		if (inReselect)
		{
			// Children are destroyed in reverse index order. Destroy takes effect at the end of
			// the frame, so the old buttons are still present while the new ones are added.
			for (int num = ReselectSubStyleContent.childCount - 1; num >= 0; num--)
			{
				UnityEngine.Object.Destroy(ReselectSubStyleContent.GetChild(num).gameObject);
			}
		}
		else
		{
			for (int num2 = SubStyleContent.childCount - 1; num2 >= 0; num2--)
			{
				UnityEngine.Object.Destroy(SubStyleContent.GetChild(num2).gameObject);
			}
		}
		GameObject original = (GameObject)Resources.Load("AI/Style");
		for (int num3 = 0; num3 < images.Count; num3++)
		{
			GameObject sbtn = UnityEngine.Object.Instantiate(original, inReselect ? ReselectSubStyleContent : SubStyleContent);
			JSONObject jSONObject = (JSONObject)images[num3];
			string text = (string)jSONObject["fileUrl"];
			sbtn.name = text;
			// This is overwritten for every element, so after the loop it holds the last entry's
			// fileName.
			SelectedStyleName = (string)jSONObject["fileName"];
			ImageDownloader imageDownloader = sbtn.AddComponent<ImageDownloader>();
			imageDownloader.isReselect = inReselect;
			imageDownloader.mainStyle = (inReselect ? style : styleprompt);
			// On the phone layout each thumbnail is kept square, with its width driven by its
			// height at a ratio of 1.
			if (MainUIController.AIInstance.PhoneLayout.activeSelf)
			{
				AspectRatioFitter aspectRatioFitter = sbtn.AddComponent<AspectRatioFitter>();
				aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
				aspectRatioFitter.aspectRatio = 1f;
			}
			sbtn.GetComponent<Button>().onClick.AddListener(delegate
			{
				// The click does nothing until the thumbnail texture has loaded, and it never
				// selects in reselect mode.
				if (!(sbtn.GetComponent<ImageDownloader>().styleTex == null) && !inReselect)
				{
					SelectSubStyle(sbtn.GetComponent<ImageDownloader>().styleTex, inReselect ? style : styleprompt, inReselect);
					return;
				}
			});
		}
		if (inReselect)
		{
			if (MainUIController.AIInstance.PhoneLayout.activeSelf)
			{
				ReselectStyle.transform.Find("Content/SubStyleList").gameObject.SetActive(value: true);
			}
			// The coroutine switches the content off and back on after 0.1 s, which re-runs
			// OnDisable and OnEnable on the new children.
			StartCoroutine(RefreshReselectSubStyleContent());
		}
		LoadingPanel.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Hides the reselect content, waits 0.1 s, then shows it again.
	/// </summary>
	private IEnumerator RefreshReselectSubStyleContent()
	{
		ReselectSubStyleContent.gameObject.SetActive(value: false);
		yield return new WaitForSeconds(0.1f);
		ReselectSubStyleContent.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Same as the JSON version, but it reads the local TextAsset at StyleJson/&lt;style or
	/// styleprompt&gt;, whose "images" array holds plain strings. Each button is named
	/// "&lt;style&gt; Ref/&lt;entry&gt;"; for example, style "Modern" and entry "a" give "Modern
	/// Ref/a". In reselect mode a click toggles the outline instead of selecting.
	/// </summary>
	private void ListStyleSelection(string style = null, bool inReselect = false)
	{
		if (inReselect)
		{
			for (int num = ReselectSubStyleContent.childCount - 1; num >= 0; num--)
			{
				UnityEngine.Object.Destroy(ReselectSubStyleContent.GetChild(num).gameObject);
			}
		}
		else
		{
			for (int num2 = SubStyleContent.childCount - 1; num2 >= 0; num2--)
			{
				UnityEngine.Object.Destroy(SubStyleContent.GetChild(num2).gameObject);
			}
		}
		GameObject original = (GameObject)Resources.Load("AI/Style");
		JSONArray jSONArray = (JSONArray)(((JSONObject)JSON.Parse(Resources.Load<TextAsset>("StyleJson/" + (inReselect ? style : styleprompt)).text))["images"] as object);
		for (int i = 0; i < jSONArray.Count; i++)
		{
			GameObject sbtn = UnityEngine.Object.Instantiate(original, inReselect ? ReselectSubStyleContent : SubStyleContent);
			sbtn.name = (inReselect ? style : styleprompt) + " Ref/" + (string)jSONArray[i];
			ImageDownloader imageDownloader = sbtn.AddComponent<ImageDownloader>();
			imageDownloader.isReselect = inReselect;
			imageDownloader.mainStyle = (inReselect ? style : styleprompt);
			sbtn.GetComponent<Button>().onClick.AddListener(delegate
			{
				if (!(sbtn.GetComponent<ImageDownloader>().styleTex == null))
				{
					if (!inReselect)
					{
						SelectSubStyle(sbtn.GetComponent<ImageDownloader>().styleTex, inReselect ? style : styleprompt, inReselect);
					}
					else
					{
						ToggleStyleSelectionOutline(sbtn);
					}
				}
			});
		}
		if (inReselect)
		{
			// Unlike the JSON version, the off/on toggle happens within the same frame, with no
			// delay.
			ReselectSubStyleContent.gameObject.SetActive(value: false);
			ReselectSubStyleContent.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Produces a readable, uncompressed copy of the same size as any texture. It blits the texture
	/// into a temporary ARGB32 RenderTexture and reads the pixels back with ReadPixels.
	/// </summary>
	public Texture2D DeCompress(Texture2D texture)
	{
		RenderTexture temporary = RenderTexture.GetTemporary(texture.width, texture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
		Graphics.Blit(texture, temporary);
		// The active RenderTexture is saved before the change and restored afterwards, and the
		// temporary one is released, so other rendering sees no change.
		RenderTexture active = RenderTexture.active;
		RenderTexture.active = temporary;
		Texture2D texture2D = new Texture2D(texture.width, texture.height);
		texture2D.ReadPixels(new Rect(0f, 0f, texture.width, texture.height), 0, 0);
		texture2D.Apply();
		RenderTexture.active = active;
		RenderTexture.ReleaseTemporary(temporary);
		return texture2D;
	}

	/// <summary>
	/// Posts the selected room texture to ServerIP/API/GetMask as a base64 PNG data URL, together
	/// with sessionId, in a JSON body. It then yields each frame until the request finishes and
	/// disposes of it.
	/// </summary>
	public IEnumerator GetControlNetMask()
	{
		string text = Convert.ToBase64String(SelectedRoomTexture.EncodeToPNG());
		string text2 = "{\"Image\":\"data:image/png;base64," + text + "\",\"SessionId\":\"" + sessionId + "\"}";
		// The empty WWWForm is only a way to create a POST request; its upload handler is replaced
		// with raw JSON, and Content-Type is set to match.
		UnityWebRequest webRequest = UnityWebRequest.Post(ServerIP + "/API/GetMask", new WWWForm());
		UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(Encoding.UTF8.GetBytes(text2));
		uploadHandlerRaw.contentType = "application/json";
		webRequest.uploadHandler = uploadHandlerRaw;
		webRequest.SetRequestHeader("Content-Type", "application/json");
		UnityWebRequestAsyncOperation asyncOperation = webRequest.SendWebRequest();
		while (!asyncOperation.isDone)
		{
			yield return null;
		}
		webRequest.uploadHandler.Dispose();
		webRequest.Dispose();
	}

	/// <summary>
	/// Does the same for the selected style texture, posting to ServerIP/API/GetStyleMask.
	/// </summary>
	public IEnumerator GetStyleControlNetMask()
	{
		byte[] bytes;
		if (SelectedStyleTexture.format != TextureFormat.ARGB32 || SelectedStyleTexture.format != TextureFormat.RGB24)
		{
			// DeCompress makes a readable ARGB32 copy for EncodeToPNG.
			bytes = DeCompress(SelectedStyleTexture).EncodeToPNG();
		}
		else
		{
			bytes = SelectedStyleTexture.EncodeToPNG();
		}
		string base64 = Convert.ToBase64String(bytes);
		string postData = "{\"Image\":\"data:image/png;base64," + base64 + "\",\"SessionId\":\"" + sessionId + "\"}";
		UnityWebRequest webRequest = UnityWebRequest.Post(ServerIP + "/API/GetStyleMask", new WWWForm());
		UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData));
		uploadHandlerRaw.contentType = "application/json";
		webRequest.uploadHandler = uploadHandlerRaw;
		webRequest.SetRequestHeader("Content-Type", "application/json");
		UnityWebRequestAsyncOperation asyncOperation = webRequest.SendWebRequest();
		while (!asyncOperation.isDone)
		{
			yield return null;
		}
		webRequest.uploadHandler.Dispose();
		webRequest.Dispose();
	}

	/// <summary>
	/// block true disables the generate, reupload, again, design and deep-design buttons, and
	/// clears and hides the before-AI toggle. block false clears isGenerating and re-enables them.
	/// </summary>
	private void AIGenerateButtonBlock(bool block)
	{
		if (block)
		{
			GenerateBtn.interactable = false;
			Reupload.interactable = false;
			AIAgainBtn.interactable = false;
			ToDesignBtn.interactable = false;
			ShowBeforeAIBtn.isOn = false;
			ShowBeforeAIBtn.interactable = false;
			ShowBeforeAIBtn.gameObject.SetActive(value: false);
			DeepDesignBtn.interactable = false;
			DeepDesignStartBtn.interactable = false;
			Button[] componentsInChildren = DeepDesignTimePanel.GetComponentsInChildren<Button>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].interactable = false;
			}
			MegPanel.gameObject.SetActive(value: false);
		}
		else
		{
			isGenerating = false;
			Reupload.interactable = true;
			ToDesignBtn.interactable = true;
			ShowBeforeAIBtn.isOn = false;
			ShowBeforeAIBtn.interactable = true;
			ShowBeforeAIBtn.gameObject.SetActive(value: true);
			MegPanel.gameObject.SetActive(value: false);
			// Generate, again and deep-design are re-enabled only when the deep-design panel is
			// closed.
			if (!DeepDesignPanel.gameObject.activeSelf)
			{
				GenerateBtn.interactable = true;
				AIAgainBtn.interactable = true;
				DeepDesignBtn.interactable = true;
			}
			DeepDesignStartBtn.interactable = true;
			Button[] componentsInChildren2 = DeepDesignTimePanel.GetComponentsInChildren<Button>();
			for (int i = 0; i < componentsInChildren2.Length; i++)
			{
				componentsInChildren2[i].interactable = true;
			}
			// The remove-list buttons are enabled on unblock; the block branch does not change
			// them.
			Button[] componentsInChildren3 = DeepDesignRemoveListPanel.Find("ListPanel/List/Viewport/Content").GetComponentsInChildren<Button>();
			for (int i = 0; i < componentsInChildren3.Length; i++)
			{
				componentsInChildren3[i].interactable = true;
			}
			LoadingPanel.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Returns a 15-digit decimal string. The first digit is 1–9, so there is never a leading zero,
	/// and the remaining 14 digits are each 0–9; for example, 3 followed by fourteen digits.
	/// </summary>
	private string GenerateSeed()
	{
		System.Random random = new System.Random();
		string text = random.Next(1, 10).ToString();
		for (int i = 1; i < 15; i++)
		{
			text += random.Next(0, 10).ToString();
		}
		return text;
	}
}
