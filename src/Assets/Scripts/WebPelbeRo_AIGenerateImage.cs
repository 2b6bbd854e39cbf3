/*
 * Builds the furniture and material picker lists of the AI design page, filters them by type,
 * manages the generated-image history, and calls the web API for uploads, history listing and
 * credit checks. Picker buttons from every list share one selection slot, SelectAIMaterialButton.
 * A click turns off the previous button's highlight child before the clicked button takes the
 * slot. Furniture lists are built per category on first request; each material panel is filled
 * once, after MainController reports material data. History entries are folders whose path is the
 * button's name, so deleting one removes both the folder and its buttons. Credit checks refresh
 * the stored credit from the account endpoint before deciding whether to start the given
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text;
using SimpleJSON;
using System.Linq;

//AIGenerateImage
public partial class WebPelbeRo : MonoBehaviour {
	/// <summary>
	/// Shows the list for category cat. On the first call for a category it clones the hidden
	/// "List" template, names the clone after cat, and fills it with one button per FurnitureData
	/// whose CategoryId equals cat. Later calls reactivate the existing child found by that name.
	/// </summary>
	public IEnumerator SetupFurnitureList(string cat) {
		// The previously shown category list is hidden so only one list is visible at a time.
		if (SelectCatList != null)
			SelectCatList.SetActive(false);

		// The clone is named after cat, so finding a child by that name means its buttons were
		// already built.
		if (DeepDesignFurniturePanel.transform.Find(cat) != null) {           //If list is already created.
			DeepDesignFurniturePanel.transform.Find(cat).gameObject.SetActive(true);
			SelectCatList = DeepDesignFurniturePanel.transform.Find(cat).gameObject;
			RectTransform listRT = SelectCatList.GetComponent<RectTransform>();
			// The bottom offset is reset to 0 and raised to 128 only while deep design index 7 is
			// selected, which lifts the list's bottom edge 128 units above the panel's bottom.
			listRT.offsetMin = new Vector2(listRT.offsetMin.x, 0);
			if (SelectedDeepDesignIndex == 7)
				listRT.offsetMin = new Vector2(listRT.offsetMin.x, 128);
		}
		else {
			// The inactive "List" child serves only as a template for per-category clones.
			GameObject listBase = DeepDesignFurniturePanel.transform.Find("List").gameObject;
			GameObject list = Instantiate(listBase, DeepDesignFurniturePanel.gameObject.transform);
			list.gameObject.SetActive(true);
			list.name = cat;
			// Moving CategoryPanel to last sibling makes it draw over the newly added list, since
			// later UI siblings render on top.
			DeepDesignFurniturePanel.transform.Find("CategoryPanel").SetAsLastSibling();
			SelectCatList = list;
			RectTransform listRT = SelectCatList.GetComponent<RectTransform>();
			listRT.offsetMin = new Vector2(listRT.offsetMin.x, 0);
			if (SelectedDeepDesignIndex == 7)
				listRT.offsetMin = new Vector2(listRT.offsetMin.x, 128);
			// Icons are fetched one at a time: the coroutine waits for each request to finish
			// before moving to the next entry, so buttons keep the data order.
			foreach (FurnitureData fd in GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureData().FindAll(furn => furn.CategoryId == cat)) {
				GameObject furnbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
				furnbtn.transform.SetParent(list.transform.Find("Viewport/Content"));
				furnbtn.transform.localScale = Vector3.one;
				string servericonurl = fd.IconURL;
				UnityWebRequest iconRequest = UnityWebRequestTexture.GetTexture(servericonurl);
				UnityWebRequestAsyncOperation iconOperation = iconRequest.SendWebRequest();
				while (!iconOperation.isDone)
					yield return new WaitForEndOfFrame();
				// When a download fails, the button stays in the list with its prefab image, and
				// it gets no name and no click listener.
				if (!iconRequest.isNetworkError && !iconRequest.isHttpError) {
					Texture2D icontexture = DownloadHandlerTexture.GetContent(iconRequest);
					Sprite iconsprite = Sprite.Create(icontexture, new Rect(0,0,icontexture.width, icontexture.height), new Vector2(0,0));
					furnbtn.transform.Find("Image").GetComponent<Image>().sprite = iconsprite;
					furnbtn.name = fd.FileID;
					// Clicking moves the shared highlight: the previous selection's highlight
					// child is turned off and this button's is turned on.
					furnbtn.GetComponent<Button>().onClick.AddListener(delegate () {
						if (SelectAIMaterialButton != null)
							SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
						SelectAIMaterialButton = furnbtn;
						furnbtn.transform.Find("highlight").gameObject.SetActive(true);
					});
					iconRequest.downloadHandler.Dispose();
					iconRequest.Dispose();
				}
			}
		}
	}
	/// <summary>
	/// Fills the floor or wall material list once; if its Content already has children the
	/// coroutine ends at once. It polls every 0.5 s until MainController has material data, then
	/// adds server materials whose place equals matType, skipping any type containing Paint. It
	/// then appends local items listed in JSON text assets: wall paint for "Wall", stone and wood
	/// tiling for any other matType.
	/// </summary>
	public IEnumerator SetupMaterialList(string matType) {
		if(matType == "Floor" && DeepDesignFloorMaterialPanel.transform.Find("List/Viewport/Content").childCount > 0)
			yield break;
		if(matType == "Wall" && DeepDesignWallMaterialPanel.transform.Find("List/Viewport/Content").childCount > 0)
			yield break;
        // The do-while waits at least one 0.5 s step even when data is already loaded, and keeps
        // waiting for as long as the data stays empty.
        do{
			yield return new WaitForSeconds(0.5f);
		} while(GameObject.Find("ControllerContainer").GetComponent<MainController>().GetMaterialsData().Count == 0);
		
		foreach (MaterialData md in GameObject.Find("ControllerContainer").GetComponent<MainController>().GetMaterialsData()) {
			if (md.place != matType || md.type.Contains("Paint")) {
				continue;
			}
			GameObject matbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
			if(matType == "Floor") {
				if (md.type.Contains("Wood") == false)
					matbtn.gameObject.SetActive(false);
				matbtn.transform.SetParent(DeepDesignFloorMaterialPanel.transform.Find("List/Viewport/Content"));
			}
			else {
				if (md.type.Contains("Paint") == false)
					matbtn.gameObject.SetActive(false);
				matbtn.transform.SetParent(DeepDesignWallMaterialPanel.transform.Find("List/Viewport/Content"));
			}
			// Every server button starts hidden; FilterFloorList and FilterWallList reveal those
			// whose name contains the chosen type.
			matbtn.gameObject.SetActive(false);
			matbtn.transform.localScale = Vector3.one;
			string servericonurl = md.IconURL;
			// The icon is fetched by a coroutine on AIMaterialBtn started from this component, so
			// the loop does not wait for it. The click handler ignores presses until that
			// component reports Downloaded.
			StartCoroutine(matbtn.GetComponent<AIMaterialBtn>().DownloadImage(servericonurl));
			// The name "type/FileID" is what the filters match with Contains, e.g. type "Wood"
			// with FileID "12" gives "Wood/12", which passes a "Wood" filter.
			matbtn.name = md.type + "/" + md.FileID;
			matbtn.GetComponent<Button>().onClick.AddListener(delegate () {
				if(matbtn.GetComponent<AIMaterialBtn>().Downloaded == false)
					return;
				if (SelectAIMaterialButton != null)
					SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
				SelectAIMaterialButton = matbtn;
				matbtn.transform.Find("highlight").gameObject.SetActive(true);
			});
		}
		if (matType == "Wall") {
			// Each entry of the "Items" array is joined to the "WallPaint/" prefix and passed with
			// kind "Paint" to LoadLocalImage. These buttons are shown at once.
			JSONArray imagelist = (JSONArray)JSON.Parse(Resources.Load<TextAsset>("WallPaintImageList").text)["Items"];
			for (int i = 0; i < imagelist.Count; i++) {
				string localpath = "WallPaint/" + (string)imagelist[i];
				GameObject matbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
				matbtn.transform.SetParent(DeepDesignWallMaterialPanel.transform.Find("List/Viewport/Content"));
				matbtn.transform.localScale = Vector3.one;
				StartCoroutine(matbtn.GetComponent<AIMaterialBtn>().LoadLocalImage("Paint", localpath));
				matbtn.gameObject.SetActive(true);
				matbtn.GetComponent<Button>().onClick.AddListener(delegate () {
					if(matbtn.GetComponent<AIMaterialBtn>().Downloaded == false)
						return;
					if(SelectAIMaterialButton != null)
						SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
					SelectAIMaterialButton = matbtn;
					matbtn.transform.Find("highlight").gameObject.SetActive(true);
				});
				// Index 0 becomes the selection directly, without invoking the click handler, so
				// the Downloaded check does not apply to it.
				if(i==0) {
					SelectAIMaterialButton = matbtn;
					matbtn.transform.Find("highlight").gameObject.SetActive(true);
				} 
			}
		} else {
			// Stone tiles are added hidden and none of them is preselected.
			JSONArray imagelist2 = (JSONArray)JSON.Parse(Resources.Load<TextAsset>("FloorTilingStone").text)["Items"];
			for (int i = 0; i < imagelist2.Count; i++) {
				string localpath = "FloorTiling/Stone/" + (string)imagelist2[i];
				GameObject matbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
				matbtn.transform.SetParent(DeepDesignFloorMaterialPanel.transform.Find("List/Viewport/Content"));
				matbtn.transform.localScale = Vector3.one;
				StartCoroutine(matbtn.GetComponent<AIMaterialBtn>().LoadLocalImage("Stone", localpath));
				matbtn.gameObject.SetActive(false);
				matbtn.GetComponent<Button>().onClick.AddListener(delegate () {
					if(matbtn.GetComponent<AIMaterialBtn>().Downloaded == false)
						return;
					if(SelectAIMaterialButton != null)
						SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
					SelectAIMaterialButton = matbtn;
					matbtn.transform.Find("highlight").gameObject.SetActive(true);
				});
			}
			JSONArray imagelistwood = (JSONArray)JSON.Parse(Resources.Load<TextAsset>("FloorTilingWood").text)["Items"];
			// Loads every texture under FloorTiling/Wood before the per-item local loads start.
			Resources.LoadAll<Texture2D>("FloorTiling/Wood");
			for (int i = 0; i < imagelistwood.Count; i++) {
				string localpath = "FloorTiling/Wood/" + (string)imagelistwood[i];
				GameObject matbtn = Instantiate(Resources.Load<GameObject>("UIPrefabs/AIPageMaterialBtn_prefab_landscape"));
				matbtn.transform.SetParent(DeepDesignFloorMaterialPanel.transform.Find("List/Viewport/Content"));
				matbtn.transform.localScale = Vector3.one;
				StartCoroutine(matbtn.GetComponent<AIMaterialBtn>().LoadLocalImage("Wood", localpath));
				matbtn.gameObject.SetActive(true);
				// Wood buttons draw their image tiled, repeating the texture instead of stretching
				// it.
				matbtn.transform.Find("Image").GetComponent<Image>().type = Image.Type.Tiled;
				matbtn.GetComponent<Button>().onClick.AddListener(delegate () {
					if(matbtn.GetComponent<AIMaterialBtn>().Downloaded == false)
						return;
					if(SelectAIMaterialButton != null)
						SelectAIMaterialButton.transform.Find("highlight").gameObject.SetActive(false);
					SelectAIMaterialButton = matbtn;
					matbtn.transform.Find("highlight").gameObject.SetActive(true);
				});
				// The first wood tile becomes the floor's initial selection, shown with its
				// highlight.
				if(i==0) {
					SelectAIMaterialButton = matbtn;
					matbtn.transform.Find("highlight").gameObject.SetActive(true);
				} 	
			}
		}

		// Marks the wall panel's Paint category tab as selected.
		DeepDesignWallMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content/Paint/Highlight").gameObject.SetActive(true);
	}
	/// <summary>
	/// Shows only floor buttons whose name contains type ("All" shows every one) and moves the tab
	/// highlight to the tab named type. It then clicks the first visible button so the selection
	/// follows the filter. The category tabs stay non-interactable until the list is updated, which
	/// blocks another tab press mid-filter.
	/// </summary>
	public IEnumerator FilterFloorList(string type) {
		foreach(Button button in DeepDesignFloorMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>()) {
			button.transform.Find("Highlight").gameObject.SetActive(false);
			button.interactable = false;
		}
		DeepDesignFloorMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content/" + type + "/Highlight").gameObject.SetActive(true);
		
		Transform floorlist = DeepDesignFloorMaterialPanel.transform.Find("List/Viewport/Content");

		// Yields one frame after updating the tabs before touching the list.
		yield return null;
		foreach (Transform material in floorlist) {
			if(type == "All")
				material.gameObject.SetActive(true);
			else if(material.gameObject.name.Contains(type))
				material.gameObject.SetActive(true);
			else 
				material.gameObject.SetActive(false);
		}
		foreach(Button button in DeepDesignFloorMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>()) {
			button.interactable = true;
		}
		yield return new WaitForEndOfFrame();
		// The first child with activeSelf true, in sibling order, gets a simulated click, which
		// runs its Downloaded check and highlight switch.
		floorlist.Cast<Transform>().FirstOrDefault(child => child.gameObject.activeSelf).GetComponent<Button>().onClick.Invoke();
	}
	
	/// <summary>
	/// Runs the same steps as FilterFloorList on the wall panel's tabs and list.
	/// </summary>
	public IEnumerator FilterWallList(string type) {
		foreach(Button button in DeepDesignWallMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>()) {
			button.transform.Find("Highlight").gameObject.SetActive(false);
			button.interactable = false;
		}

		DeepDesignWallMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content/" + type + "/Highlight").gameObject.SetActive(true);

		Transform walllist = DeepDesignWallMaterialPanel.transform.Find("List/Viewport/Content");
		
		yield return null;
		foreach (Transform material in walllist) {
			if(type == "All")
				material.gameObject.SetActive(true);
			else if(material.gameObject.name.Contains(type))
				material.gameObject.SetActive(true);
			else 
				material.gameObject.SetActive(false);
		}
		foreach(Button button in DeepDesignWallMaterialPanel.transform.Find("MaterialPanel/List/Viewport/Content").GetComponentsInChildren<Button>()) {
			button.interactable = true;
		}
		yield return new WaitForEndOfFrame();
		walllist.Cast<Transform>().FirstOrDefault(child => child.gameObject.activeSelf).GetComponent<Button>().onClick.Invoke();

	}
	/// <summary>
	/// Compares by reference whether the current picker selection is the one recorded for the last
	/// design; two null references compare equal.
	/// </summary>
	public bool IsSameSelectedWithLastDesign() {
		if (LastAIMaterialButtonToDesign == SelectAIMaterialButton) 
			return true;
		else
			return false;
	}
	/// <summary>
	/// Deletes the ticked entries of the big history list, or all of them when deleteAll is true.
	/// Each toggle's GameObject name is a folder path. Only entries whose folder exists are
	/// removed, together with the folder, the linked object in TargetHistory and the toggle itself.
	/// </summary>
	private void DeleteHistory(bool deleteAll = false) {
		List<Toggle> toDelete;
		if (deleteAll)
			toDelete = BigHistoryList.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Toggle>().ToList();
		else
			toDelete = BigHistoryList.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Toggle>().Where(t => t.isOn).ToList();
		foreach(Toggle obj in toDelete) {
			string path = obj.gameObject.name;
			if(Directory.Exists(path)) {
				Directory.Delete(path, true);
				GameObject historyofdeletedbtn = obj.gameObject.GetComponent<AIHistoryButton>().TargetHistory;
				if(historyofdeletedbtn != null)
					DestroyImmediate(historyofdeletedbtn);
				DestroyImmediate(obj.gameObject);
			}
		}
		// Resets the button bar to the state the toggle listener in OpenBigHistoryList uses when
		// no toggle is on.
		BigHistoryList.Find("DeleteHistory/DeleteAll").gameObject.SetActive(true);
		BigHistoryList.Find("DeleteHistory/DeleteSelected").gameObject.SetActive(false);
	}
	/// <summary>
	/// Rebuilds the big history list from the AIImage components under HistoryContent, then shows
	/// it. Old entries are destroyed first. New ones are created, one per frame, only when the
	/// AIGenerateImage folder exists under persistentDataPath. Each copies its AIImage's Output
	/// texture and name, so DeleteHistory can use the name as that entry's folder path, and links
	/// back to the source through TargetHistory.
	/// </summary>
	private IEnumerator OpenBigHistoryList() {
		// ToList snapshots the children so destroying them does not disturb the enumeration.
		foreach(Transform obj in BigHistoryList.transform.Find("Scroll View/Viewport/Content").Cast<Transform>().ToList()) {
			DestroyImmediate(obj.gameObject);
		}
		yield return null;
		BigHistoryList.Find("DeleteHistory/DeleteAll").gameObject.SetActive(true);
		BigHistoryList.Find("DeleteHistory/DeleteSelected").gameObject.SetActive(false);
		if(Directory.Exists(Path.Combine(Application.persistentDataPath, "AIGenerateImage"))) {
			foreach (AIImage aiimage in HistoryContent.GetComponentsInChildren<AIImage>()) {
				yield return null;
				GameObject bighistorybutton = Instantiate(Resources.Load<GameObject>("AI/HistoryImageBigList"), BigHistoryList.transform.Find("Scroll View/Viewport/Content"));
				bighistorybutton.GetComponent<Image>().sprite = null;
				bighistorybutton.transform.Find("RawImage").GetComponent<RawImage>().texture = aiimage.Output;
				SetRawImageRatio(bighistorybutton.transform.Find("RawImage").GetComponent<RawImage>());
				bighistorybutton.name = aiimage.gameObject.name;
				AIHistoryButton aiBIgHistoryButton = bighistorybutton.AddComponent<AIHistoryButton>();
				// Any toggle change recounts ticked toggles, inactive ones included, and shows
				// Delete Selected in place of Delete All while at least one is on.
				bighistorybutton.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
					if(BigHistoryList.transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Toggle>(true).Count(t => t.isOn) > 0) {
						BigHistoryList.Find("DeleteHistory/DeleteAll").gameObject.SetActive(false);
						BigHistoryList.Find("DeleteHistory/DeleteSelected").gameObject.SetActive(true);
					} else {
						BigHistoryList.Find("DeleteHistory/DeleteAll").gameObject.SetActive(true);
						BigHistoryList.Find("DeleteHistory/DeleteSelected").gameObject.SetActive(false);
					}
				});
				aiBIgHistoryButton.TargetHistory = aiimage.gameObject;
			}
		}
		BigHistoryList.gameObject.SetActive(true);
	}
	/// <summary>
	/// Posts the image to the API's /media endpoint as a JSON body with fileName, fileType "image",
	/// MIME type image/png and fileContent, authorised with the user's bearer token. The raw upload
	/// handler replaces the form body set up by Post. fileContent is sent exactly as given, so the
	/// caller supplies its encoding.
	/// </summary>
	private IEnumerator UploadOutputImage(string fileName, string fileContent) {
		WWWForm form = new WWWForm();
		JSONObject uploadimg = new JSONObject();
		uploadimg.Add("fileName", fileName);
		uploadimg.Add("fileType", "image");
		uploadimg.Add("mimeType", "image/png");
		uploadimg.Add("fileContent", fileContent);
		string url = AppConfig.DecoAIAWSAPIRoot + "/media";
		UnityWebRequest www = UnityWebRequest.Post(url, form);
		UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(uploadimg.ToString()));
        uploadHandler.contentType = "application/json";

        www.uploadHandler = uploadHandler;
        www.SetRequestHeader("Content-Type", "application/json");
		www.SetRequestHeader("Authorization", "Bearer " + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.Token);
		yield return www.SendWebRequest();
	}
	/// <summary>
	/// Requests the first page of up to 50 image records from /media with the user's token and, on
	/// HTTP 200, parses the "results" array.
	/// </summary>
	private IEnumerator ListHistoryImageWeb() {
		UserData ud = GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData;
		UnityWebRequest www = UnityWebRequest.Get(AppConfig.DecoAIAWSAPIRoot + "/media?fileType=image&page=1&pageSize=50");
		www.SetRequestHeader("Authorization", "Bearer " +  ud.Token);
		yield return www.SendWebRequest();
		if(www.responseCode == 200) {
			JSONArray results = (JSONArray)JSON.Parse(www.downloadHandler.text)["results"];
		}
	}
	/// <summary>
	/// Opens a Yes/No popup under this object with localized texts from the Common table; the
	/// confirm button runs deleteaction, and deleteAll switches the message key to
	/// ConfirmDeleteAll.
	/// </summary>
	private void ActionDeletePanel(Action deleteaction, int deletecount = 0, bool deleteAll = false) {
		GameObject deletePanel = Instantiate(Resources.Load<GameObject>("UIPrefabs/YesNoPopup"), this.transform);
		deletePanel.GetComponent<YesNoPopup>().SetPopup(VersionSelect.Instance.GetLocalizedString(deleteAll ? "ConfirmDeleteAll" : "ConfirmDelete", "Common"),
			VersionSelect.Instance.GetLocalizedString("Confirm", "Common"), VersionSelect.Instance.GetLocalizedString("Cancel", "Common"), deleteaction, null, null);
	}
	/// <summary>
	/// Wires a history button for an image stored at filepath. Clicking shows it in OutputImage and
	/// makes it the selected image. Download selects it and then triggers DownloadBtn. Delete asks
	/// for confirmation before removing the folder and the button. The current selection's outline
	/// and Selected marker are cleared first.
	/// </summary>
	private void SetupOutputImageBtn(GameObject OutputRoombtn, string filepath) {
		if (SelectedAIImage != null) {
			SelectedAIImage.gameObject.GetComponent<Outline>().enabled = false;
			SelectedAIImage.transform.Find("Selected").gameObject.SetActive(false);
		}
		OutputRoombtn.GetComponent<Button>().onClick.AddListener(delegate () {		//OutputRoom click
			// Clicks are ignored while isGenerating is true, so the shown image cannot change
			// during a generation.
			if (isGenerating == false) {
				LastDeepDesignIndex = 0;
				OutputImage.texture = OutputRoombtn.transform.Find("RawImage").GetComponent<RawImage>().texture;
				if (SelectedAIImage != null) {
					SelectedAIImage.gameObject.GetComponent<Outline>().enabled = false;
					SelectedAIImage.transform.Find("Selected").gameObject.SetActive(false);
				}
				SelectedAIImage = OutputRoombtn.GetComponent<AIImage>();
				LastAIImageToDesign = SelectedAIImage;
				OutputImageButtonList.gameObject.SetActive(true);
				OutputRoombtn.transform.Find("Selected").gameObject.SetActive(true);
				ShowBeforeAIBtn.gameObject.SetActive(true);
				DeepDesignBtn.gameObject.SetActive(true);
				SetRawImageRatio(OutputImage);
				if(MainUIController.AIInstance.PhoneLayout.activeSelf)
					BottomPanel.gameObject.SetActive(false);
			}
		});

		OutputRoombtn.transform.Find("Download").GetComponent<Button>().onClick.AddListener(delegate () {
			// Invoking the entry's own click first puts this image in OutputImage before
			// DownloadBtn runs; while isGenerating that click does nothing.
			OutputRoombtn.GetComponent<Button>().onClick.Invoke();
			DownloadBtn.onClick.Invoke();
		});
		OutputRoombtn.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate () {
			// SelectRoomBtn and SelectSavePath are fields, so the confirmed action uses whatever
			// the most recent Delete press stored there.
			SelectRoomBtn = OutputRoombtn;
			SelectSavePath = filepath;
			Action deleteaction = delegate () {
				// Before deleting, a neighbour is selected: the previous sibling if there is one,
				// else the next. For example, deleting index 0 of three entries clicks index 1.
				int siblingindex = SelectRoomBtn.transform.GetSiblingIndex();
				if(siblingindex > 0 && HistoryContent.GetChild(siblingindex -1) != null)
					HistoryContent.GetChild(siblingindex - 1).GetComponent<Button>().onClick.Invoke();
				else if(siblingindex < HistoryContent.childCount - 1 && HistoryContent.GetChild(siblingindex + 1) != null)
					HistoryContent.GetChild(siblingindex + 1).GetComponent<Button>().onClick.Invoke();
				// The button is destroyed only when its folder exists; otherwise the entry stays
				// in the list.
				if(Directory.Exists(SelectSavePath)) {
					Directory.Delete(SelectSavePath, true);
					Destroy(SelectRoomBtn);
				}
			};
			ActionDeletePanel(deleteaction);
		});


	}


	/// <summary>
	/// Fetches the account with an empty JSON PUT, stores the returned credit in
	/// UserData.OwnCredit, and starts action only when that credit is greater than useCredits. If
	/// the response code is not 200, the cached OwnCredit is compared instead. Example: credit 10
	/// with useCredits 10 does not start action, while 11 does.
	/// </summary>
	private IEnumerator CheckCredits(int useCredits, IEnumerator action) {
		WWWForm form = new WWWForm();
		string data = "{}";
		UnityWebRequest www = UnityWebRequest.Put(AppConfig.DecoAIAWSAPIRoot + "/account", data);
		www.SetRequestHeader("Content-Type", "application/json");
		www.SetRequestHeader("Authorization", "Bearer " + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.Token);
		yield return www.SendWebRequest();
		if(www.responseCode == 200) {
			JSONObject response = (JSONObject)JSON.Parse(www.downloadHandler.text);
			int credit = (int)response["credit"];
			GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit = credit;
			if(credit > useCredits) {
				StartCoroutine(action);
			}
		} else {
			if(GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.OwnCredit > useCredits) {
				StartCoroutine(action);
			}
		}
	}
}
