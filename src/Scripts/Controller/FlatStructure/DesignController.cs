/*
 * Builds and refreshes the design screen's category pickers: the ground-line material list, the
 * furniture category popups, the replace-furniture popup and the material category strip. It also
 * shows the step title with a short surface highlight, runs two half-second input cool-downs, and
 * switches the camera into or out of the aerial doll-house view. Almost every rebuild fills a
 * container under `dv` and then repeats the same work on the second view through `dlc`, or hands
 * it to `dlc`, so the two views stay in step. Category buttons share one click pattern: clear
 * every sibling's "highlight" child, light the clicked one, then activate the category by the
 * button's name.
 */
using Assets.Scripts.CameraControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class DesignController : Controller
{
	/// <summary>
	/// Rebuilds the ground-line buttons only while the content holds at most one child, such as the
	/// "remove" button on its own, so later calls leave an already built list alone. Each button's
	/// name equals its material's name. That name is the key for loading the icon from
	/// "Prefabs/GroudLine/Icon/" and for the `UpdateGroudLineMaterial` call when the button is
	/// clicked.
	/// </summary>
	public void UpdateGroudLineCat()
	{
		if (this.dv.GroundLineScroll.Find("BtnScroll/Viewport/Content").childCount <= 1) {
			GameObject original;
			// `Object.Destroy` only takes effect at the end of the frame, so the children removed
			// here still count as children for the rest of this call.
			foreach (Transform item in this.dv.GroundLineScroll.Find("BtnScroll/Viewport/Content")) {
				if (item.name != "remove") {
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}
			original = null;
			Material[] list = Resources.LoadAll<Material>("Prefabs/GroudLine/Material");
			for (int j = 0; j < list.Length; j++) {
				var furnitureBtn = UnityEngine.Object.Instantiate(((DesignModel)_myData).FurnitureBtn, this.dv.GroundLineScroll.Find("BtnScroll/Viewport/Content"));
				// The instantiated prefab carries a `FurnitureBtn` component. It is removed so the
				// click handler added below is the button's own behaviour.
				UnityEngine.Object.Destroy(furnitureBtn.GetComponent<FurnitureBtn>());
				furnitureBtn.name = list[j].name;
				furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GroudLine/Icon/" + list[j].name);
				// Clicking turns the ground line on and applies the clicked material. The "remove"
				// entry is skipped when highlights are cleared and is never highlighted itself,
				// because it may have no "highlight" child to find.
				furnitureBtn.GetComponent<Button>().onClick.AddListener(delegate {
					foreach (Transform btn in this.dv.GroundLineScroll.Find("BtnScroll/Viewport/Content")) {
						if (btn.name != "remove") {
							btn.transform.Find("highlight").gameObject.SetActive(value: false);
						}
					}
					if (furnitureBtn.name != "remove") {
						furnitureBtn.transform.Find("highlight").gameObject.SetActive(value: true);
					}
					this.ToggleGroundLine(show: true);
					this.UpdateGroudLineMaterial(furnitureBtn.name);
				});
				if (original == null) {
					original = furnitureBtn;
				}
			}
			// Builds the same list on the second view once this one is populated.
			this.dlc.UpdateGroudLineCat();
		}
	}

	/// <summary>
	/// Fills the replace popup on both views with the categories that fit
	/// `Furniture.SelectedFurniture`. That furniture must be set before the call. It is also stored
	/// in `PreReplaceFurni` so the replace flow knows which object it is replacing.
	/// </summary>
	public void SetupReplaceFunitureCat()
	{
		Debug.LogError("SetupReplaceFunitureCat");
		Transform popupFurniContent = this.dv.PopupMenu_Furniture_Full.Find("FunitureBG");
		foreach (Transform item in popupFurniContent) {
			UnityEngine.Object.Destroy(item.gameObject);
		}
		List<string[]> langlist = new List<string[]>();
		this.PreReplaceFurni = Furniture.SelectedFurniture.transform;
		Debug.LogError("SetupReplaceFunitureCat");
		// A ceiling component comes first, then a wall component; anything else counts as floor
		// furniture. Bathroom and kitchen rooms switch to their own tables, except that kitchens
		// have no separate wall or ceiling table.
		if (Furniture.SelectedFurniture.GetComponent<CeilingObject>()) {
			langlist = FlatStructureStylePanel.Instance.LoadContext("lang - CeilingFurnitureCat");
		} else if (Furniture.SelectedFurniture.GetComponent<WallObject>()) {
			if (CurrentRoom is Bathroom) {
				langlist = FlatStructureStylePanel.Instance.LoadContext("lang - Bathroom_WallFurnitureCat");
			} else {
				langlist = FlatStructureStylePanel.Instance.LoadContext("lang - WallFurnitureCat");
			}
		} else {
			if (CurrentRoom is Bathroom) {
				langlist = FlatStructureStylePanel.Instance.LoadContext("lang - Bathroom_FloorFurnitureCat");
			} else if (CurrentRoom is Kitchen) {
				langlist = FlatStructureStylePanel.Instance.LoadContext("lang - Kitchen_FloorFurnitureCat");
			} else {
				langlist = FlatStructureStylePanel.Instance.LoadContext("lang - FloorFurnitureCat");
			}
		}
		// Each row from `LoadContext` holds the key in column 1, used as the button name, and the
		// label for the current language at the column given by `GetLangIndex()`. For example,
		// with language index 2, a row whose column 1 is "Sofa" makes a button named "Sofa" that
		// shows column 2 as its text.
		for (int l = 0; l < langlist.Count; l++) {
			GameObject catbtn = UnityEngine.Object.Instantiate(((DesignModel)_myData).PopupFurnitureCatBtn, popupFurniContent);
			catbtn.name = langlist[l][1];
			catbtn.transform.GetComponentInChildren<Text>().text = langlist[l][VersionSelect.Instance.GetLangIndex()];
			catbtn.GetComponent<Button>().onClick.AddListener(delegate {
				foreach (Transform item2 in dv.PopupMenu_Furniture_Full.Find("FunitureBG")) {
					item2.Find("highlight").gameObject.SetActive(value: false);
				}
				catbtn.transform.Find("highlight").gameObject.SetActive(value: true);
				ActiveFurnitureCat(catbtn.transform, isFirstSetup: false);
			});
		}
		// The second view gets an identical set built from the same `langlist`. Its click handlers
		// clear highlights only inside that view's own popup.
		popupFurniContent = this.dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG");
		foreach (Transform item3 in popupFurniContent) {
			UnityEngine.Object.Destroy(item3.gameObject);
		}
		for (int k = 0; k < langlist.Count; k++) {
			GameObject catbtn2 = UnityEngine.Object.Instantiate(((DesignModel)_myData).PopupFurnitureCatBtn, this.dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG"));
			catbtn2.name = langlist[k][1];
			catbtn2.transform.GetComponentInChildren<Text>().text = langlist[k][VersionSelect.Instance.GetLangIndex()];
			catbtn2.GetComponent<Button>().onClick.AddListener(delegate {
				foreach (Transform item4 in this.dlc.dlv.PopupMenu_Furniture_Full.Find("FunitureBG")) {
					item4.Find("highlight").gameObject.SetActive(value: false);
				}
				catbtn2.transform.Find("highlight").gameObject.SetActive(value: true);
				ActiveFurnitureCat(catbtn2.transform, isFirstSetup: false);
			});
		}
	}

	/// <summary>
	/// Rebuilds the floor, wall and ceiling popups from the model's category arrays. Each name
	/// array is paired by index with a translated label array, so `transslatecatlist[i]` must exist
	/// for every `catlist[i]`.
	/// </summary>
	public void SetupFuniturePopupCat()
	{
		Transform popupFurniContent = this.dv.PopupMenu_Floor_Full.Find("FunitureBG");
		foreach (Transform item in popupFurniContent) {
			UnityEngine.Object.Destroy(item.gameObject);
		}
		string[] catlist = ((DesignModel)_myData).FloorFurnitureCatArray;
		string[] transslatecatlist = ((DesignModel)_myData).FloorFurnitureCat_Tranlate_CHT;
		// Bathrooms replace both the name and the label arrays, which keeps the index pairing
		// intact.
		if (CurrentRoom is Bathroom) {
			catlist = ((DesignModel)_myData).Bathroom_FloorFurnitureCatArray;
			transslatecatlist = ((DesignModel)_myData).Bathroom_FloorFurnitureCat_Tranlate_CHT;
		}
		for (int i = 0; i < catlist.Length; i++) {
			// Skips any category already shown as a button in the main furniture scroll under
			// "CatScroll/Viewport/Content", so the popup offers only the categories that are not
			// already there.
			if (!(this.dv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + catlist[i]) != null)) {
				GameObject catbtn = UnityEngine.Object.Instantiate(((DesignModel)_myData).PopupFurnitureCatBtn, popupFurniContent);
				catbtn.name = catlist[i];
				catbtn.transform.GetComponentInChildren<Text>().text = transslatecatlist[i];
				catbtn.GetComponent<Button>().onClick.AddListener(delegate {
					foreach (Transform item2 in dv.PopupMenu_Floor_Full.Find("FunitureBG")) {
						item2.Find("highlight").gameObject.SetActive(value: false);
					}
					catbtn.transform.Find("highlight").gameObject.SetActive(value: true);
					ActiveFurnitureCat(catbtn.transform, isFirstSetup: false);
				});
			}
		}
		popupFurniContent = this.dv.PopupMenu_Wall_Full.Find("FunitureBG");
		foreach (Transform item3 in popupFurniContent) {
			UnityEngine.Object.Destroy(item3.gameObject);
		}
		catlist = ((DesignModel)_myData).WallFurnitureCatArray;
		transslatecatlist = ((DesignModel)_myData).WallFurnitureCat_Tranlate_CHT;
		if (CurrentRoom is Bathroom) {
			catlist = ((DesignModel)_myData).Bathroom_WallFurnitureCatArray;
			transslatecatlist = ((DesignModel)_myData).Bathroom_WallFurnitureCat_Tranlate_CHT;
		}
		for (int j = 0; j < catlist.Length; j++) {
			if (!(this.dv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + catlist[j]) != null)) {
				GameObject catbtn2 = UnityEngine.Object.Instantiate(((DesignModel)_myData).PopupFurnitureCatBtn, popupFurniContent);
				catbtn2.name = catlist[j];
				catbtn2.transform.GetComponentInChildren<Text>().text = transslatecatlist[j];
				catbtn2.GetComponent<Button>().onClick.AddListener(delegate {
					foreach (Transform item4 in dv.PopupMenu_Wall_Full.Find("FunitureBG")) {
						item4.Find("highlight").gameObject.SetActive(value: false);
					}
					catbtn2.transform.Find("highlight").gameObject.SetActive(value: true);
					ActiveFurnitureCat(catbtn2.transform, isFirstSetup: false);
				});
			}
		}
		popupFurniContent = this.dv.PopupMenu_Ceiling_Full.Find("FunitureBG");
		foreach (Transform item5 in popupFurniContent) {
			UnityEngine.Object.Destroy(item5.gameObject);
		}
		// The ceiling popup has no bathroom variant and always uses the general ceiling arrays.
		catlist = ((DesignModel)_myData).CeilingFurnitureCatArray;
		transslatecatlist = ((DesignModel)_myData).CeilingFurnitureCat_Tranlate_CHT;
		for (int k = 0; k < catlist.Length; k++) {
			if (!(this.dv.FurnitureScroll.Find("CatScroll/Viewport/Content/" + catlist[k]) != null)) {
				GameObject catbtn3 = UnityEngine.Object.Instantiate(((DesignModel)_myData).PopupFurnitureCatBtn, popupFurniContent);
				catbtn3.name = catlist[k];
				catbtn3.transform.GetComponentInChildren<Text>().text = transslatecatlist[k];
				catbtn3.GetComponent<Button>().onClick.AddListener(delegate {
					foreach (Transform item6 in dv.PopupMenu_Ceiling_Full.Find("FunitureBG")) {
						item6.Find("highlight").gameObject.SetActive(value: false);
					}
					catbtn3.transform.Find("highlight").gameObject.SetActive(value: true);
					ActiveFurnitureCat(catbtn3.transform, isFirstSetup: false);
				});
			}
		}
		// The second view rebuilds its own popups after these three are done.
		dlc.SetupFuniturePopupCat();
	}

	/// <summary>
	/// Rebuilds the material category strip for the selected surface and room, then activates the
	/// first category. The list must not be empty: with no entries `firstBtn` stays null and the
	/// `ActiveMaterialCat` call throws.
	/// </summary>
	public void UpdateMaterialCat()
	{
		Button[] materialBtns = this.dv.MaterialCatConent.GetComponentsInChildren<Button>(includeInactive: true);
		foreach (Button item in materialBtns) {
			Transform obj = item.transform;
			// Each old button is moved out of the content before `DestroyImmediate`.
			// `DestroyImmediate` removes it within this call, so the new buttons never sit next to
			// stale ones.
			obj.SetParent(this.dv.MaterialCatScroll);
			DestroyImmediate(obj.gameObject);
		}
		string[] list = new string[0];
		if (SelectedFlatStructure is Floor)
			list = ((DesignModel)_myData).FloorNormalArray;
		else if (selectedFlatStructure is Ceiling)
			list = ((DesignModel)_myData).CeilingArray;
		else
			list = ((DesignModel)_myData).WallNormalArray;

		// Bathroom and kitchen rooms override the surface-based choice. The floor step picks the
		// floor array, and every other step picks the wall array.
		if (CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom) {
			if (RoomStep == RoomStepEnum.Floor)
				list = ((DesignModel)_myData).TolietFloorArray;
			else
				list = ((DesignModel)_myData).TolietWallArray;
		} else if (CurrentRoom.RoomType == Room.RoomTypeEnum.Kitchen) {
			if (RoomStep == RoomStepEnum.Floor)
				list = ((DesignModel)_myData).KitchenFloorArray;
			else
				list = ((DesignModel)_myData).KitchenWallArray;
		}
		GameObject firstBtn = null;
		foreach (string str in list) {
			// Each entry is both the resource name appended to `MaterailCatResources` for loading
			// the prefab and the name given to the new button.
			GameObject catbtn = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(((DesignModel)_myData).MaterailCatResources + str), this.dv.MaterialCatConent);
			catbtn.name = str;
			catbtn.GetComponent<Button>().onClick.AddListener(delegate {
				ActiveMaterialCat(catbtn.transform, isFirstSetup: false);
			});
			if (firstBtn == null) {
				firstBtn = catbtn;
			}
		}

		// `GetComponentsInChildren` includes the content object itself, so `ITouchableUI` is added
		// to the container as well as to every button and its children.
		foreach (RectTransform item2 in this.dv.MaterialCatConent.GetComponentsInChildren<RectTransform>(includeInactive: true)) {
			item2.transform.gameObject.AddComponent<ITouchableUI>();
		}
		dlc.UpdateMaterialCat(list);
		// Runs after the second view has been updated, so the first category is activated with
		// both strips already holding the new buttons.
		ActiveMaterialCat(firstBtn.transform, isFirstSetup: true);
		foreach (Transform obj2 in this.dv.MaterialCatConent) {
			// Children named "Z" are removed only after the first category has been activated.
			if (obj2.name == "Z") {
				UnityEngine.Object.Destroy(obj2.gameObject);
			}
		}
	}

	/// <summary>
	/// Replaces any previous title instance, so at most one title made here exists at a time. It
	/// needs a scene object named "StepPos" as the parent, and `GameObject.Find` returns null when
	/// that object is missing.
	/// </summary>
	public void SetStepFadeEffect(string content)
	{
		if ((bool)stepFadeTitle) {
			UnityEngine.Object.Destroy(stepFadeTitle);
		}
		stepFadeTitle = UnityEngine.Object.Instantiate(((DesignModel)_myData).FadeTitle, GameObject.Find("StepPos").transform);
		stepFadeTitle.name = "FadeTitle";
		stepFadeTitle.GetComponentInChildren<Text>().text = content;
		if (RoomStep == RoomStepEnum.Floor) {
			foreach (Floor flo in this.CurrentRoom.GetFloorList()) {
				flo.ShibarakuShowHightlight();
			}
		} else if (RoomStep == RoomStepEnum.Wall) {
			foreach (Wall wa in this.CurrentRoom.GetWallList()) {
				wa.ShibarakuShowHightlight();
			}
		} else {
			// In the pattern step, floors are highlighted only when
			// `IsWatchedBathroomTutorialSlideAgain` is set; any other step highlights nothing.
			if (RoomStep == RoomStepEnum.Pattern && IsWatchedBathroomTutorialSlideAgain) {
				foreach (Floor flo in this.CurrentRoom.GetFloorList()) {
					flo.ShibarakuShowHightlight();
				}
			}
		}
	}

	/// <summary>
	/// Shows the blocking overlays on both views for 0.5 s so input cannot land during a
	/// transition. It must be started with `StartCoroutine`, as `ChangeCamDollHouse` does at its
	/// end.
	/// </summary>
	public IEnumerator ProgressBarCoolDown()
	{
		dv.CoolDownBlock.gameObject.SetActive(value: true);
		dlc.dlv.CoolDownBlock.gameObject.SetActive(value: true);
		yield return new WaitForSeconds(0.5f);
		dv.CoolDownBlock.gameObject.SetActive(value: false);
		dlc.dlv.CoolDownBlock.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Makes the two camera buttons non-interactable for 0.5 s to absorb repeated taps. It must be
	/// run as a coroutine.
	/// </summary>
	public IEnumerator CamBtnCoolDown()
	{
		dv.CamBtn.interactable = false;
		dv.CamCloseBtn.interactable = false;
		yield return new WaitForSeconds(0.5f);
		dv.CamBtn.interactable = true;
		dv.CamCloseBtn.interactable = true;
	}

	/// <summary>
	/// The aerial button's "highlight" child works as the doll-house on/off flag. With
	/// `isChangeState` the flag is flipped; without it the current mode is applied again, but with
	/// that flag already on only room visibility and the doll-house buttons are updated. Once the
	/// flag is on, this sets up the doll-house camera; once it is off, it saves the doll-house pose
	/// and returns to the grouped top view.
	/// </summary>
	public void ChangeCamDollHouse(bool isChangeState = true, bool FocusCurrentRoom = true)
	{
		// The second view is told the flag as it stands before the toggle below.
		dlc.ChangeCamDollHouse(dv.CamAerialBtn.transform.Find("highlight").gameObject.activeSelf, isChangeState, FocusCurrentRoom);
		Camera cam = CameraArray.GetComponentInChildren<Camera>();
		Camera movingCam = MovementAniCameraArray.GetComponentInChildren<Camera>();
		if (NoFunctionDoorGiz != null) {
			NoFunctionDoorGiz.SetActive(value: false);
		}
		this.FocusCurrentRoom = FocusCurrentRoom;
		if (isChangeState) {
			dv.CamAerialBtn.transform.Find("highlight").gameObject.SetActive(!dv.CamAerialBtn.transform.Find("highlight").gameObject.activeSelf);
		}
		dv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(value: false);
		dv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(value: false);
		CloseFurniturePopup();
		// A 3D camera's pose is saved into the current room before its controller is swapped out
		// further down.
		if ((bool)cam.GetComponent<Camera3DController>()) {
			SaveRoom3DCamPos();
		}
		if (!isChangeState) {
			this.StartCoroutine(SetBufferBlock());
		}
		// The 2D position, rig position and zoom are saved only on a real mode change, so they can
		// be restored when leaving the doll-house view.
		if ((bool)cam.GetComponent<Camera2DController>() && isChangeState) {
			Debug.LogError("Save 2DCamerPos = " + cam.transform.localPosition);
			CameraArrayPos = CameraArray.transform.position;
			cam2dPosition = cam.transform.localPosition;
			camZoomValue = cam.orthographicSize;
		}
		dv.JoysickGu.gameObject.SetActive(value: true);
		dlc.dlv.JoysickGu.gameObject.SetActive(value: true);
		Flatbase.SetActive(value: true);
		dv.JoysickGu.GetComponent<Joystick_Port>().SetTargetCamera(cam);
		if (dv.CamAerialBtn.transform.Find("highlight").gameObject.activeSelf) {
			dv.Cam2DBtn.transform.Find("highlight").gameObject.SetActive(value: false);
			dv.Cam3DBtn.transform.Find("highlight").gameObject.SetActive(value: false);
			// A default `Bounds` has a zero center and zero size, so after the `Encapsulate` calls
			// the range also contains the world origin; its center sets the default camera
			// position.
			Bounds movingRange = default(Bounds);
			// In current-room mode every room and the `uselessPart` objects are hidden, and the
			// lines after this branch show the current room again. In all-rooms mode everything is
			// shown.
			if (FocusCurrentRoom) {
				dv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(value: false);
				dv.Doll_CurrentRoomBtn.transform.Find("highlight").gameObject.SetActive(value: true);
				foreach (Floor floor2 in CurrentRoom.GetFloorList()) {
					movingRange.Encapsulate(floor2.ByObject.GetComponent<MeshRenderer>().bounds);
				}
				foreach (Room sam2 in CurrentFlat.GetRooms()) {
					sam2.SetAllWalls(state: false);
					sam2.SetAllFloors(state: false);
					sam2.SetAllDoors(state: false);
					sam2.SetAllWindows(state: false);
					sam2.SetAllFurniture(state: false);
				}
				foreach (GameObject sam3 in uselessPart) {
					sam3.SetActive(value: false);
				}
			} else {
				dv.Doll_AllRoomBtn.transform.Find("highlight").gameObject.SetActive(value: true);
				dv.Doll_CurrentRoomBtn.transform.Find("highlight").gameObject.SetActive(value: false);
				foreach (Room sam4 in CurrentFlat.GetRooms()) {
					foreach (Floor floor3 in sam4.GetFloorList()) {
						movingRange.Encapsulate(floor3.ByObject.GetComponent<MeshRenderer>().bounds);
					}
				}
				foreach (Room sam5 in CurrentFlat.GetRooms()) {
					sam5.SetAllWalls(state: true);
					sam5.SetAllFloors(state: true);
					sam5.SetAllDoors(state: true);
					sam5.SetAllWindows(state: true);
					sam5.SetAllFurniture(state: true);
					foreach (GameObject sam6 in uselessPart) {
						sam6.SetActive(value: true);
					}
				}
			}
			CurrentRoom.SetAllWalls(state: true);
			CurrentRoom.SetAllFloors(state: true);
			CurrentRoom.SetAllDoors(state: true);
			CurrentRoom.SetAllWindows(state: true);
			CurrentRoom.SetAllFurniture(state: true);
			// Without a state change, only room visibility and the doll-house buttons are updated.
			// The camera keeps its pose, and no cool-down overlay is started.
			if (!isChangeState)
				return;
			Vector3 position = movingRange.center;
			Vector3 vector;
			// A landscape orientation or a screen wider than tall counts as landscape. Each
			// orientation restores its own pose from `DollHouseRecord` if one was recorded, and
			// otherwise uses fixed defaults. The portrait default places the rig at the
			// floor-range center, x and z.
			if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.width > Screen.height) {
				if (CurrentRoom.DollHouseRecord.Land_recorded) {
					CameraArray.transform.position = CurrentRoom.DollHouseRecord.Land_CamAryPos;
					CameraArray.transform.rotation = CurrentRoom.DollHouseRecord.Land_CamAryRo;
					vector = CurrentRoom.DollHouseRecord.Land_CamPos;
					cam.transform.localRotation = CurrentRoom.DollHouseRecord.Land_CamRo;
					movingCam.transform.localRotation = CurrentRoom.DollHouseRecord.Land_CamRo;
				} else {
					CameraArray.transform.position = new Vector3(-2.2f, -0.08f, position.z);
					CameraArray.transform.rotation = Quaternion.Euler(-42.3f, 45f, 0f);
					vector = new Vector3(1.32f, 10f, 1.97f);
					cam.transform.localRotation = Quaternion.Euler(90f, -10f, 0f);
					movingCam.transform.localRotation = Quaternion.Euler(90f, -10f, 0f);
				}
			} else if (CurrentRoom.DollHouseRecord.Port_recorded) {
				CameraArray.transform.position = CurrentRoom.DollHouseRecord.Port_CamAryPos;
				CameraArray.transform.rotation = CurrentRoom.DollHouseRecord.Port_CamAryRo;
				vector = CurrentRoom.DollHouseRecord.Port_CamPos;
				cam.transform.localRotation = CurrentRoom.DollHouseRecord.Port_CamRo;
				movingCam.transform.localRotation = CurrentRoom.DollHouseRecord.Port_CamRo;
			} else {
				CameraArray.transform.position = new Vector3(position.x, -1f, position.z);
				CameraArray.transform.rotation = Quaternion.Euler(-25f, 45f, 0f);
				// The portrait default offset differs only in z for the living-room design step.
				vector = ((DesignStep != DesignStepEnum.LivingRoom) ? new Vector3(0.8f, 17f, -1.31f) : new Vector3(0.8f, 17f, 0.31f));
				cam.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
				movingCam.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			}
			// The animation rig copies the main rig's pose so both cameras share the same frame
			// while they are swapped.
			MovementAniCameraArray.transform.position = CameraArray.transform.position;
			MovementAniCameraArray.transform.rotation = CameraArray.transform.rotation;
			MovementAniCameraArray.GetComponentInChildren<Camera>().transform.localRotation = cam.transform.localRotation;
			// `vector` is a local offset on the rig, so `TransformPoint` turns it into the
			// camera's world position.
			cam.transform.position = CameraArray.transform.TransformPoint(vector);
			movingCam.transform.position = CameraArray.transform.TransformPoint(vector);
			cam.orthographic = false;
			cam.fieldOfView = 70f;
			// `1024` is `1 << 10`, so layer 10 is turned on. `-2049` is `~(1 << 11)` and `-65` is
			// `~(1 << 6)`, so layers 11 and 6 are turned off on both cameras.
			cam.cullingMask |= 1024;
			cam.cullingMask &= -2049;
			cam.cullingMask &= -65;
			movingCam.orthographic = false;
			movingCam.fieldOfView = 70f;
			movingCam.cullingMask |= 1024;
			movingCam.cullingMask &= -2049;
			movingCam.cullingMask &= -65;
			cam.useOcclusionCulling = false;
			movingCam.useOcclusionCulling = false;
			// The main rig is hidden while the animation camera moves. `CameraMovementOnComplete`
			// swaps them back when the one-second tween ends.
			CameraArray.gameObject.SetActive(value: false);
			MovementAniCameraArray.gameObject.SetActive(value: true);
			Hashtable movingPar = new Hashtable();
			movingPar.Add("position", CameraArray.transform.TransformPoint(vector));
			movingPar.Add("time", 1f);
			movingPar.Add("easeType", iTween.EaseType.linear);
			// iTween calls the callback by name on `this.gameObject`, so renaming
			// `CameraMovementOnComplete` silently stops the swap back.
			movingPar.Add("onComplete", "CameraMovementOnComplete");
			movingPar.Add("onCompleteTarget", this.gameObject);
			iTween.MoveTo(MovementAniCameraArray.GetComponentInChildren<Camera>().gameObject, movingPar);
			GameObject[] array = UnityEngine.Object.FindObjectsOfType<GameObject>();
			foreach (GameObject gameObject in array) {
				if ((bool)gameObject.GetComponent<Light>() && gameObject.GetComponent<Light>().type == LightType.Directional) {
					gameObject.GetComponent<Light>().enabled = true;
				}
			}
			// Only `CameraAerialController` is kept on the camera, so the 2D and 3D controllers
			// cannot drive the camera at the same time as it.
			if ((bool)cam.GetComponent<Camera2DController>()) {
				UnityEngine.Object.Destroy(cam.GetComponent<Camera2DController>());
			}
			if ((bool)cam.GetComponent<Camera3DController>()) {
				UnityEngine.Object.Destroy(cam.GetComponent<Camera3DController>());
			}
			if (!cam.GetComponent<CameraAerialController>()) {
				cam.gameObject.AddComponent<CameraAerialController>();
			}
			Flatbase.SetActive(value: true);
			// Keeps only the pitch of the camera's local rotation and sets yaw and roll to zero.
			cam.transform.localRotation = Quaternion.Euler(cam.transform.localRotation.eulerAngles.x, 0f, 0f);
			movingCam.transform.localRotation = Quaternion.Euler(cam.transform.localRotation.eulerAngles.x, 0f, 0f);
			cam.backgroundColor = new Color(0.75f, 0.75f, 0.75f);
			cam.clearFlags = CameraClearFlags.SolidColor;
		} else {
			CurrentRoom.DollHouseRecord.SaveDollHouseCamPosition(CameraArray);
			CameraTo3DTopViewGroupedRoom(CurrentFlat.GetRooms());
		}
		// Not reached when the early return above exits without a state change.
		StartCoroutine(ProgressBarCoolDown());
	}

	/// <summary>
	/// Target of the iTween `onComplete` set in `ChangeCamDollHouse`. It restores the main rig and
	/// hides the animation rig.
	/// </summary>
	public void CameraMovementOnComplete()
	{
		CameraArray.gameObject.SetActive(value: true);
		MovementAniCameraArray.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Stores the rig's world position in `Camera3DPosition`.
	/// </summary>
	public void SaveCamera3DPosition()
	{
		Debug.Log("SaveCamera3DPosition");
		Camera3DPosition = CameraArray.position;
		Debug.Log(Camera3DPosition);
	}

	/// <summary>
	/// Saves the current room's 3D view: the rig's position and Euler rotation, plus the world
	/// rotation of the first camera found under the rig.
	/// </summary>
	public void SaveRoom3DCamPos()
	{
		CurrentRoom.CameraPoint = CameraArray.position;
		CurrentRoom.CameraHeadRotate = CameraArray.rotation.eulerAngles;
		CurrentRoom.CameraBodyRotate = CameraArray.GetComponentInChildren<Camera>().transform.rotation.eulerAngles;
	}
}
