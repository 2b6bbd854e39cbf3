/*
 * Models one wall face, meaning one material slot (sub-mesh) of a wall GameObject, and lets it be
 * tagged, measured and painted. The constructor finds the face by raycasting from a helper
 * transform, wallRef, toward the first floor. If that fails, it raycasts at sub-mesh centroids
 * instead. The resulting hit is stored in HitData, whose point and normal then drive the wall's
 * size, the door and window probes, the measurement widget, the number tags and the wallpaper
 * placement. The paint methods replace slot MaterialIndex on a list of walls with one of three
 * things: a tinted copy of the original material, a material downloaded in an asset bundle, or a
 * wallpaper. The wallpaper is built from tiles clipped to the wall by CSG intersection and kept in
 * MaterialObject, so the next paint call can destroy it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Parabox.CSG;
using SimpleJSON;
using TMPro;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Networking;

public class Wall : FlatStructure
{
	#region variable

	/// <summary>
	/// Cleared by SetDefault before the base reset runs.
	/// </summary>
	public bool IsFeaturedWall;

	/// <summary>
	/// Set when a constructor probe hits an object with a Door component in its parents. Once it is
	/// true, the remaining probes are skipped.
	/// </summary>
	public bool isDoorWall;
	/// <summary>
	/// Set on a window hit. Unlike the door flag, it does not stop the later probes, so a wall can
	/// end up flagged for both a window and a door.
	/// </summary>
	public bool isWindowWall;

	/// <summary>
	/// True when the wall's renderer has more than two materials.
	/// </summary>
	public bool IsMiniRoomRelativeWall;
	/// <summary>
	/// True when any of the wall's material names contains "outside".
	/// </summary>
	public bool IsOutsideWall;

	/// <summary>
	/// Ray hit on this wall's own sub-mesh. Its normal stays Vector3.zero until a sampling step
	/// accepts a hit, and the constructor tests for that zero to decide whether to try the next
	/// sampler.
	/// </summary>
	public RaycastHit HitData;

	/// <summary>
	/// Receives the doors and windows the constructor finds. Its wall list is read by Gen3DTag and
	/// checkSecondTime.
	/// </summary>
	public Room MyRoom;

	/// <summary>
	/// Only element 0 is used, as the ray target in CrossPointSampling, so the list must not be
	/// empty.
	/// </summary>
	public List<Floor> ByFloors;

	/// <summary>
	/// Helper child of ByObject. It is rotated during sampling, then turned to face HitData.normal
	/// at the hit point, and finally moved to world y Height/3 for the door and window probes.
	/// </summary>
	public GameObject wallRef;
	/// <summary>
	/// Created anew by each SampleChecking call. It is destroyed when that check fails and stays
	/// parented to ByObject when it succeeds.
	/// </summary>
	public GameObject floorRef;

	/// <summary>
	/// World-space bounds height of the renderer, including any parts outside this wall's sub-mesh.
	/// </summary>
	public float Height;
	/// <summary>
	/// Bounds extent along x or z, whichever runs along the face according to the normal.
	/// </summary>
	public float Width;

	/// <summary>
	/// Transform of the first door hit found by the probes.
	/// </summary>
	public Transform Door;

	/// <summary>
	/// Only the leftward probe assigns this. The other probes record windows through
	/// MyRoom.AddWindow and isWindowWall alone.
	/// </summary>
	public Transform Window;

	/// <summary>
	/// Number tag placed above the wall by Gen3DTag. Other walls read it in their own Gen3DTag and
	/// checkSecondTime.
	/// </summary>
	public GameObject Tag3DObject;
	/// <summary>
	/// Second number tag placed on the wall face at mid-height.
	/// </summary>
	public GameObject _3DViewTagObject;

	/// <summary>
	/// Null when the constructor returns before building the measurement widget.
	/// </summary>
	private GameObject _wallMeaurement;

	public GameObject WallMeaurement
	{
		get
		{
			return _wallMeaurement;
		}
		set
		{
			_wallMeaurement = value;
		}
	}
	#endregion

	#region constructor

	public Wall()
	{
	}

	/// <summary>
	/// Takes the hit a sampler found and derives everything else from it, so HitData must be set
	/// before width, the probes or the widget are computed. The result is placement, size, openings
	/// and the measurement widget, in that order.
	/// </summary>
	public Wall(GameObject gameobject, int plugOneIndex, int materialIndex, List<Floor> byFloor, Room myRoom)
	{
		ByObject = gameobject;
		MaterialIndex = materialIndex;
		PlugOneIndex = plugOneIndex;
		MyRoom = myRoom;

		// OriginMaterial keeps the slot's starting material. PaintSubColor and GenWallPaper put it
		// back into the slot before applying anything new.
		OriginMaterials = ByObject.GetComponent<MeshRenderer>().materials;
		OriginMaterial = OriginMaterials[materialIndex];


		ByFloors = byFloor;

		wallRef = new GameObject("posRef");

		// In the Office version, or when the wall's pivot is below y 1, the ray origin is lifted
		// to y 1.5. Otherwise it starts at the pivot.
		if (VersionSelect.Instance.Version == VersionSelect.VersionEnum.Office || ByObject.transform.position.y < 1f)
		{
			wallRef.transform.position = new Vector3(ByObject.transform.position.x, 1.5f, ByObject.transform.position.z);
		}
		else
		{
			wallRef.transform.position = ByObject.transform.position;
		}

		wallRef.transform.SetParent(ByObject.transform);
		// Starting direction for the samplers. CrossPointSampling then overwrites the local
		// rotation on each try.
		wallRef.transform.forward = -ByObject.transform.up;

		// The centroid sampler runs only if the floor-based sampler leaves the normal at zero. If
		// both fail, an error is logged and construction goes on with the zero hit.
		CrossPointSampling();

		if (HitData.normal == Vector3.zero)
			SuperFacePointSampling();

		if (HitData.normal == Vector3.zero)
			Debug.LogError(myRoom.RoomName + " Wall " + PlugOneIndex + " Can't find normal");

		// Facing the normal makes wallRef.right run along the face, and the left and right door
		// and window probes rely on that.
		wallRef.transform.forward = HitData.normal;
		wallRef.transform.position = HitData.point;

		Debug.Log(ByObject.name + "size is : " + ByObject.GetComponent<Renderer>().bounds.size + " .. " + HitData.normal);
		MyBounds = ByObject.GetComponent<Renderer>().bounds;
		Height = ByObject.GetComponent<Renderer>().bounds.size.y;
		// For example, a normal of (0,0,-1) has |z| > |x|, so Width is bounds.size.x. A normal of
		// (1,0,0) gives bounds.size.z. For a diagonal wall, this is the extent of its axis-aligned
		// box.
		if (Math.Abs(HitData.normal.z) > Math.Abs(HitData.normal.x))
		{
			Width = ByObject.GetComponent<Renderer>().bounds.size.x;
			Debug.Log(ByObject.name + " <Renderer>().bounds : " + ByObject.GetComponent<Renderer>().bounds.size + " normal : " + HitData.normal);

			Debug.Log(ByObject.name + " Height : " + Height + " ..  Width : " + Width);
		}
		else
		{
			Width = ByObject.GetComponent<Renderer>().bounds.size.z;

			Debug.Log(ByObject.name + " <Renderer>().bounds : " + ByObject.GetComponent<Renderer>().bounds.size + " normal : " + HitData.normal);

			Debug.Log(ByObject.name + " Height : " + Height + " ..  Width : " + Width);
		}

		// This sets an absolute world height, not one measured from the wall's base.
		wallRef.transform.position = new Vector3(wallRef.transform.position.x, (Height / 3), wallRef.transform.position.z);

		#region Door / Window 判定

		try
		{
			// The wall's own collider is switched off while the probes run, so rays cast from
			// inside it do not stop on it. It is switched back on at 212.
			ByObject.GetComponent<MeshCollider>().enabled = false;

			RaycastHit rayhit;

			// Layer 0 is Unity's Default layer. Only colliders on it can register as doors or
			// windows.
			int layerMask = 1 << 0;

			// Probes run right, left, up, then down. A sideways ray reaches Width/2 - 0.2 from the
			// centre, so a 3-wide wall is searched 1.3 each way.
			if (Physics.Raycast(wallRef.transform.position, wallRef.transform.right, out rayhit, Width / 2 - 0.2f, layerMask))
			{

				if (rayhit.transform.GetComponentInParent<Door>() != null)
				{
					Door = rayhit.transform;
					MyRoom.AddDoor(rayhit.transform.GetComponentInParent<Door>());
					isDoorWall = true;
				}
				else if (rayhit.transform.GetComponentInParent<Window>() != null)
				{
					MyRoom.AddWindow(rayhit.transform.GetComponentInParent<Window>());
					isWindowWall = true;
				}


			}

			if (!isDoorWall)
			{
				if (Physics.Raycast(wallRef.transform.position, -wallRef.transform.right, out rayhit, Width / 2 - 0.2f, layerMask))
				{
					if (rayhit.transform.GetComponentInParent<Door>() != null)
					{
						Door = rayhit.transform;
						MyRoom.AddDoor(rayhit.transform.GetComponentInParent<Door>());
						isDoorWall = true;
					}
					else if (rayhit.transform.GetComponentInParent<Window>() != null)
					{
						MyRoom.AddWindow(rayhit.transform.GetComponentInParent<Window>());
						Window = rayhit.transform;
						isWindowWall = true;
					}

				}
			}

			if (!isDoorWall)
			{
				// The vertical probes start from y Height/3 and reach Height - 0.2.
				if (Physics.Raycast(wallRef.transform.position, wallRef.transform.up, out rayhit, Height - 0.2f, layerMask))
				{
					if (rayhit.transform.GetComponentInParent<Door>() != null)
					{
						Door = rayhit.transform;
						MyRoom.AddDoor(rayhit.transform.GetComponentInParent<Door>());
						isDoorWall = true;
					}
					else if (rayhit.transform.GetComponentInParent<Window>() != null)
					{
						MyRoom.AddWindow(rayhit.transform.GetComponentInParent<Window>());
						isWindowWall = true;
					}

				}
			}

			if (!isDoorWall)
			{
				if (Physics.Raycast(wallRef.transform.position, -wallRef.transform.up, out rayhit, Height - 0.2f, layerMask))
				{
					if (rayhit.transform.GetComponentInParent<Door>() != null)
					{
						Door = rayhit.transform;
						MyRoom.AddDoor(rayhit.transform.GetComponentInParent<Door>());
						isDoorWall = true;
					}
					else if (rayhit.transform.GetComponentInParent<Window>() != null)
					{
						MyRoom.AddWindow(rayhit.transform.GetComponentInParent<Window>());
						isWindowWall = true;
					}

				}
			}

			ByObject.GetComponent<MeshCollider>().enabled = true;

			// Any material name containing "outside" marks the wall, and the search stops at the
			// first match.
			foreach (Material tempmat in ByObject.GetComponent<MeshRenderer>().materials)
			{



				if (tempmat.name.Contains("outside"))
				{
					IsOutsideWall = true;

					break;
				}

			}
			if (ByObject.GetComponent<MeshRenderer>().materials.Length > 2)
			{

				IsMiniRoomRelativeWall = true;

			}

		}
		catch (Exception e)
		{
			// Any exception in the probes is only logged, so the constructor carries on to the
			// measurement section.
			Debug.LogError(e);
		}



		#endregion

		// Walls whose name has a third '_'-separated part equal to 2 get no measurement widget;
		// for example, "Wall_3_2" returns here. A third part that is not a number makes int.Parse
		// throw out of the constructor.
		if(ByObject.name.Split('_').Length>2 &&int.Parse(ByObject.name.Split('_')[2])==2)
			return;

		#region 生 牆壁測量

		// The widget prefab is loaded from Resources and made a child of the wall.
		WallMeaurement = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/WallMeaurement"), ByObject.transform);

		WallMeaurement.transform.forward = HitData.normal;
		// The widget takes wallRef's place along the wall and is then dropped to world y 0.1.
		WallMeaurement.transform.localPosition = wallRef.transform.localPosition;
		WallMeaurement.transform.position = new Vector3(WallMeaurement.transform.position.x, 0.1f, WallMeaurement.transform.position.z);
		// The label is Width × 1000 rounded up, so a Width of 2.4567 shows 2457.
		WallMeaurement.transform.Find("WidthLine/UICanvas/content").GetComponent<TextMeshProUGUI>().text =
			Math.Ceiling(Width * 1000).ToString();

		WallMeaurement.transform.Find("WidthLine").GetComponent<LineRenderer>().startWidth = 0.01f;
		WallMeaurement.transform.Find("WidthLine").GetComponent<LineRenderer>().endWidth = 0.01f;
		WallMeaurement.transform.Find("WidthLine").GetComponent<LineRenderer>().useWorldSpace = false;
		// Line ends are at ±Width*2 in WidthLine's local space. Their world length therefore
		// depends on the prefab's scale, and the stoppers are moved to the same two points through
		// TransformPoint.
		WallMeaurement.transform.Find("WidthLine").GetComponent<LineRenderer>().SetPosition(0, new Vector3(Width * 2, 0.1f, 0));
		WallMeaurement.transform.Find("WidthLine").GetComponent<LineRenderer>().SetPosition(1, new Vector3(-Width * 2, 0.1f, 0));
		WallMeaurement.transform.Find("WidthLine/UICanvas/LeftStoper").position = WallMeaurement.transform.Find("WidthLine").TransformPoint(new Vector3(Width * 2, 0.1f, 0));
		WallMeaurement.transform.Find("WidthLine/UICanvas/RightStoper").position = WallMeaurement.transform.Find("WidthLine").TransformPoint(new Vector3(-Width * 2, 0.1f, 0));

		// Initial visibility follows DesignController.ShowWallMeaurement on the
		// "ControllerContainer" object.
		WallMeaurement.gameObject.SetActive(GameObject.Find("ControllerContainer").GetComponent<DesignController>().ShowWallMeaurement);


		#endregion
	}

	public void ShowMeaurement(bool state)
	{
		Debug.LogError("ShowMeaurement");
		// The null check covers walls that returned early at 244.
		if (WallMeaurement != null)
		{
			WallMeaurement.gameObject.SetActive(state);
		}
	}

	#endregion

	#region interaction method

	/// <summary>
	/// Gen 3D tag of the wall
	/// </summary>
	public void Gen3DTag()
	{
		
		// The tag is named after PlugOneIndex and placed 0.1 above the wall's bounds height, over
		// the hit point.
		Tag3DObject = GameObject.Instantiate(AppConfig.Wall3DTag, ByObject.transform);
		Tag3DObject.name="Tag3DObject";

		StructureName = (PlugOneIndex).ToString();
		foreach (TextMeshProUGUI t in Tag3DObject.GetComponentsInChildren<TextMeshProUGUI>())
		{
			t.text = StructureName;
		}

		Tag3DObject.transform.position = new Vector3(HitData.point.x, Height + 0.1f, HitData.point.z);

		// Every wall in MyRoom's list must already have a Tag3DObject, or this loop throws. Any
		// two tags within 0.5 on both x and z are pushed 0.25 apart along the other tag's right
		// axis. When the list includes this wall, its own tag is in range and the two moves
		// cancel.
		foreach (Wall w in MyRoom.GetWallList())
		{
			var temp = w.Tag3DObject.transform.position - Tag3DObject.transform.position;
			if (temp.x > -0.5 && temp.x < 0.5 && temp.z > -0.5 && temp.z < 0.5)
			{
				Tag3DObject.transform.Translate(w.Tag3DObject.transform.right * 0.25f, Space.World);
				w.Tag3DObject.transform.Translate(-w.Tag3DObject.transform.right * 0.25f, Space.World);
			}
			// The tag is hidden and its rotation zeroed on every pass. With an empty wall list, it
			// stays active.
			Tag3DObject.SetActive(false);
			Tag3DObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		}



		// This tag is placed in world space first: at half height on the face, pushed 0.08 out
		// along the normal. Only then is it parented to the wall.
		_3DViewTagObject = GameObject.Instantiate(AppConfig.Wall3DTag);
		_3DViewTagObject.name="3DViewTagObject";
		_3DViewTagObject.transform.position = new Vector3(HitData.point.x, Height / 2, HitData.point.z);
		_3DViewTagObject.transform.Translate(HitData.normal * 0.08f, Space.World);
		_3DViewTagObject.transform.Find("UICanvas").forward = HitData.normal;
		// Because the canvas is a child, setting the root rotation afterwards also turns the
		// canvas that was just aimed along the normal.
		_3DViewTagObject.transform.rotation = Quaternion.Euler(0, 180, 0);
		_3DViewTagObject.transform.SetParent(ByObject.transform);

		foreach (TextMeshProUGUI t in _3DViewTagObject.GetComponentsInChildren<TextMeshProUGUI>())
		{
			t.text = StructureName;
		}

		_3DViewTagObject.SetActive(false);
	}

	/// <summary>
	/// 防重複位置 從第一道牆開始到場上的牆壁尋找是否位置重複
	/// </summary>
	public void checkSecondTime()
	{
		// When another wall's tag sits at the same position, this wall's tag moves 0.5 along
		// -wallRef.right. The method then recurses until no tag matches, and the outer loop
		// carries on from the new position. Vector3 == in Unity compares within a small tolerance.
		foreach (Wall w in MyRoom.GetWallList())
		{
			if (w.Tag3DObject.transform.position == Tag3DObject.transform.position && !ReferenceEquals(w, this))
			{
				Tag3DObject.transform.Translate(-wallRef.transform.right * 0.5f, Space.World);
				checkSecondTime();

			}
		}
	}

	/// <summary>
	/// 3D 編號條轉成 正面向上
	/// </summary>
	/// <param name="active"></param>
	public void Set3DTag(bool active)
	{
		// Shows or hides the tag, hides its Highlight child, and eases its y rotation back to 0
		// over 0.5 s.
		Tag3DObject.SetActive(active);
		Tag3DObject.transform.Find("UICanvas/Highlight").gameObject.SetActive(false);
		iTween.RotateTo(Tag3DObject, iTween.Hash(
			"y", 0,
			"time", .5f,
			"easetype", iTween.EaseType.easeInOutSine)
		);
	}

	public void RotateWall3DTag(float rotateAngle)
	{
		// iTween.RotateBy takes amounts in full turns, so the angle is divided by 360. For
		// example, 90 becomes a quarter turn.
		iTween.RotateBy(Tag3DObject, iTween.Hash(
			"y", rotateAngle / 360,
			"time", .5f,
			"easetype", iTween.EaseType.easeInOutSine)
		);
	}

    #region HitPointChecking

    /// <summary>
    /// 判斷射線位置 型態一
    /// </summary>
    private void CrossPointSampling()
	{
		// Rays test only layer 8 and count only when they hit the first floor. A floor hit is
		// passed to SampleChecking, which may set HitData. The method returns as soon as the
		// normal is non-zero.
		RaycastHit rayHit;
		int layerMask = 1 << 8;
		GameObject target = ByFloors[0].ByObject;
		int degreeOffset = 0;

		// Each of the 20 rounds casts four rays. Two use pitch 100+offset and 80+offset with no
		// yaw or roll, and two use the same pitches with yaw 90 and roll 90. The offset grows by 5
		// each round, so pitches sweep from 80/100 up to 175/195.
		for (int i = 0; i < 20; i++)
		{
			#region 90 degree offset 
			{
				wallRef.transform.localRotation = Quaternion.Euler(100 + degreeOffset, 0, 0);

				if (Physics.Raycast(wallRef.transform.position, wallRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (target == rayHit.transform.gameObject)
					{
						SampleChecking(rayHit);
					}

					if (HitData.normal != Vector3.zero)
						return;
				}

				wallRef.transform.localRotation = Quaternion.Euler(80 + degreeOffset, 0, 0);

				if (Physics.Raycast(wallRef.transform.position, wallRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (target == rayHit.transform.gameObject)
					{
						SampleChecking(rayHit);
					}

					if (HitData.normal != Vector3.zero)
						return;
				}

				wallRef.transform.localRotation = Quaternion.Euler(80 + degreeOffset, 90, 90);

				if (Physics.Raycast(wallRef.transform.position, wallRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (target == rayHit.transform.gameObject)
					{
						SampleChecking(rayHit);
					}

					if (HitData.normal != Vector3.zero)
						return;
				}

				wallRef.transform.localRotation = Quaternion.Euler(100 + degreeOffset, 90, 90);

				if (Physics.Raycast(wallRef.transform.position, wallRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (target == rayHit.transform.gameObject)
					{
						SampleChecking(rayHit);
					}

					if (HitData.normal != Vector3.zero)
						return;
				}

				#endregion


				degreeOffset += 5;

				if (HitData.normal != Vector3.zero)
					return;
			}
		}






		// The last try aims wallRef straight at the floor object's pivot.
		wallRef.transform.LookAt(ByFloors[0].ByObject.transform);
		if (Physics.Raycast(wallRef.transform.position, wallRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
		{
			if (target == rayHit.transform.gameObject)
			{
				SampleChecking(rayHit);
			}
		}
	}

	/// <summary>
	/// 判斷射線位置 型態二
	/// </summary>
	private void SuperFacePointSampling()
	{
		// Computes one point per sub-mesh and creates a "facepoint_n" child there unless one
		// already exists. Each point is the mean of the world positions of the sub-mesh's triangle
		// indices, so shared vertices count once per use. An empty sub-mesh would divide by zero
		// and give NaN components.
		int tempint = 0;

		int maxMeshCount = ByObject.GetComponent<MeshCollider>().sharedMesh.subMeshCount;

		for (int i = 0; i < maxMeshCount; i++)
		{
			Vector3 tempPos = Vector3.zero;

			foreach (int index in ByObject.GetComponent<MeshCollider>().sharedMesh.GetTriangles(i))
			{
				tempPos += ByObject.transform.TransformPoint(ByObject.GetComponent<MeshCollider>().sharedMesh.vertices[index]);
			}

			tempPos /= ByObject.GetComponent<MeshCollider>().sharedMesh.GetTriangles(i).Length;


			// If a face point with the next number already exists, point creation stops, so a
			// repeat call reuses the earlier children.
			if (ByObject.transform.Find("facepoint_" + tempint))
				break;

			new GameObject("facepoint_" + tempint++) { transform = { position = tempPos } }.transform.SetParent(ByObject.transform);

		}

		// freeRef is the ray origin. For each face point, it is placed 0.08 away along +x, -x, +z,
		// -z, +y and -y, and each time it looks back at the point and casts on layer 10. The first
		// hit that lands in sub-mesh MaterialIndex becomes HitData and ends the search.
		GameObject freeRef = new GameObject("freeRef");
		int layerMask = 1 << 10;





		// GetComponentsInChildren also returns ByObject itself and deeper descendants, so only the
		// name filter selects the face points.
		foreach (Transform p in ByObject.transform.GetComponentsInChildren<Transform>())
		{
			if (p.name.Contains("facepoint_"))
			{
				#region  d > 0.08m , Check Radian 

				freeRef.transform.position = new Vector3(p.position.x + 0.08f, p.position.y, p.position.z);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out RaycastHit rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}


				freeRef.transform.position = new Vector3(p.position.x - 0.08f, p.position.y, p.position.z);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}


				freeRef.transform.position = new Vector3(p.position.x, p.position.y, p.position.z + 0.08f);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}


				freeRef.transform.position = new Vector3(p.position.x, p.position.y, p.position.z - 0.08f);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}


				freeRef.transform.position = new Vector3(p.position.x, p.position.y + 0.08f, p.position.z);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}


				freeRef.transform.position = new Vector3(p.position.x, p.position.y - 0.08f, p.position.z);
				freeRef.transform.LookAt(p);

				if (Physics.Raycast(freeRef.transform.position, freeRef.transform.forward, out rayHit, Mathf.Infinity, layerMask))
				{
					if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
					{
						HitData = rayHit;
						Destroy(freeRef);
						break;
					}
				}

				#endregion

				// Destroy is deferred to the end of the frame, so freeRef can still be used for
				// the next face point in this same call.
				Destroy(freeRef);
			}

		}

	}

	/// <summary>
	/// 如果型態一判定是正確的話會檢查ignoreRayCast的正確性 判斷前後座標向上下左右各一單位
	/// </summary>
	/// <param name="rayHit"></param>
	private void SampleChecking(RaycastHit rayHit)
	{
		// A floor hit is accepted only after this second check succeeds. The check casts from
		// above the floor hit back toward the wall on layer 10 and tests that the ray lands in
		// this wall's sub-mesh.
		floorRef = new GameObject("FloorPosRef");

		#region  same Wall rect
		// 1. if sampling floor and wall which are the same, the faceFront will be hitPoint when the z position of wall smaller than floor
		//    so I have to add a position to make sure the wall is upper/larger than the floor

		wallRef.transform.position = new Vector3(wallRef.transform.position.x
		, ByObject.GetComponent<MeshRenderer>().bounds.max.y * 0.95f
		, wallRef.transform.position.z);


		// 2. make sure the floor Position is floor Transform!! the Y value not equal to ByFloors[0].ByObject.transform.position.y!!

		floorRef.transform.position = new Vector3(rayHit.point.x, ByObject.GetComponent<MeshRenderer>().bounds.max.y, rayHit.point.z);

		#endregion

		// floorRef is aimed at wallRef and kept as a child of the wall. When the check succeeds,
		// it is not destroyed.
		floorRef.transform.LookAt(wallRef.transform);
		floorRef.transform.SetParent(ByObject.transform);

		#region CheckIgnoreRangeCast

		int layerMask = 1 << 10;
		RaycastHit afterHit;

		#region FrontMask
		if (Physics.Raycast(floorRef.transform.position, floorRef.transform.forward, out afterHit, Mathf.Infinity, layerMask))
		{

			// The hit counts only when it is on this wall's material slot. A hit on another
			// sub-mesh of the same object is rejected.
			if (GetMaterialIndexOfRayHitMesh(afterHit) == MaterialIndex)
			{
				HitData = afterHit;
				return;
			}
			else
				Destroy(floorRef);
		}
		else
			Destroy(floorRef);

		#endregion


		#endregion
	}

	#endregion

	#region  Paint Methods
	/// <summary>
	/// the sharedInstance of all specific walls will be the color , change material = new material fail !!
	/// SAD .... So well to know the Index of every wall in this material is nessarey 
	/// </summary>
	public void PaintSubColor(MaterialData md, Color color, List<Wall> list)
	{
		// The first pass destroys each wall's wallpaper and puts this wall's OriginMaterial into
		// every listed slot. Because of that, the copy at 669 starts from OriginMaterial rather
		// than a previously painted material whenever this wall is in the list.
		foreach (Wall w in list)
		{
			if (w.MaterialObject)
				Destroy(w.MaterialObject);

			w.MaterialUsing = md;
			Material[] flatWallMaterial = w.ByObject.GetComponent<MeshRenderer>().materials;
			flatWallMaterial[w.MaterialIndex] = OriginMaterial;
			w.ByObject.GetComponent<MeshRenderer>().materials = flatWallMaterial;
		}

		// One new material is tinted on _BaseColor and shared by every listed wall. SubColorUsing
		// is recorded only on this wall.
		Material mat = new Material(ByObject.GetComponent<Renderer>().materials[MaterialIndex]);
		mat.SetColor("_BaseColor", color);
		SubColorUsing = color;

		foreach (Wall w in list)
		{
			if (w.MaterialObject)
				Destroy(w.MaterialObject);

			w.MaterialUsing = md;
			Material[] flatWallMaterial = w.ByObject.GetComponent<MeshRenderer>().materials;
			flatWallMaterial[w.MaterialIndex] = mat;
			w.ByObject.GetComponent<MeshRenderer>().materials = flatWallMaterial;
		}
	}

	/// <summary>
	/// 重compile bundle file  用壁紙本身的屬性編程壁紙
	/// </summary>
	/// <param name="md">產生壁紙的資料本人</param>
	/// <param name="list">指定牆面</param>
	/// <returns></returns>
	public IEnumerator PaintMaterial(MaterialData md, List<Wall> list)
	{
		// Clears the wallpaper state and marks the wall as Type "material" before loading.
		GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(true, "Material", true);
		FloorDataUsing = null;
		SubColorUsing = Color.clear;
		FloorPattern = PlaceMethod.Null;
		Type = "material";

		if (GameObject.Find("WallShinging"))
		{
			Destroy(GameObject.Find("WallShinging"));

		}

		yield return new WaitForSeconds(.1f);
		// md.mat caches the downloaded material, so later calls for the same MaterialData skip the
		// request.
		if (md.mat == null)
		{
			WWWForm call = new WWWForm();
			JSONObject _params = new JSONObject();
			_params.Add("fileId", md.FileID);

			// The WWWForm body is replaced by a raw UTF-8 JSON body carrying fileId.
			UnityWebRequest BundleRequest = UnityWebRequest.Post(md.FileURL, call);
			UploadHandler uploadnow = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_params.ToString()));
			uploadnow.contentType = "application/json";
			BundleRequest.uploadHandler = uploadnow;
			BundleRequest.SetRequestHeader("Content-Type", "application/json");
			yield return BundleRequest.SendWebRequest();

			// On a network or HTTP error, the coroutine disposes the request, hides the loading
			// panel and ends, and no wall is changed.
			if (BundleRequest.isNetworkError || BundleRequest.isHttpError)
			{
				Debug.Log("can't download the Prefab " + md.FileID);
				BundleRequest.Dispose();
				GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
				yield break;
			}

			if (BundleRequest.downloadHandler.data != null)
			{
				AssetBundle assetbundle = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);
				BundleRequest.downloadHandler.Dispose();
				BundleRequest.Dispose();
				string[] names = assetbundle.GetAllAssetNames();
				// The first asset in the bundle is loaded as the material. Unload(false) frees the
				// bundle but keeps that loaded material alive.
				Material newMat = assetbundle.LoadAsset<Material>(names[0]);
				assetbundle.Unload(false);
				newMat.name = md.FileID;
				// Materials whose shader name contains "custom URP shader" are switched to the
				// Universal Render Pipeline Lit shader.
				if (newMat.shader.name.Contains("custom URP shader"))
				{
					newMat.shader = Shader.Find("Universal Render Pipeline/Lit");
				}

				md.mat = newMat;


			}
		}
		SubColorUsing = md.mat.GetColor("_BaseColor");
		md.OriginColor = md.mat.GetColor("_BaseColor");
		// A colour button is made for every type except "WallPaper".
		if (md.type != "WallPaper")
		{
			GameObject.Find("ControllerContainer").GetComponent<DesignController>().GenPaintColorBtn(md, md.OriginColor, md.OriginColor);
		}
		// All listed walls share the same md.mat instance in their slot, and any earlier wallpaper
		// object is destroyed.
		foreach (Wall w in list)
		{
			if (w.MaterialObject)
				Destroy(w.MaterialObject);

			w.MaterialUsing = md;
			Material[] flatWallMaterial = w.ByObject.GetComponent<MeshRenderer>().materials;
			flatWallMaterial[w.MaterialIndex] = md.mat;
			w.ByObject.GetComponent<MeshRenderer>().materials = flatWallMaterial;
		}
		GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);

	}
	/// <summary>
	/// 塞壁紙時會重置牆壁方式
	/// </summary>
	/// <returns></returns>
	IEnumerator ResetAdjWall()
	{
		// Waits one second, then calls SetDoorAndAdjWall(false, true) if DoorAdjWallState is
		// false. This is the counterpart of the (true, true) call at 788.
		yield return new WaitForSeconds(1f);
		if (!GameObject.Find("ControllerContainer").GetComponent<DesignController>().DoorAdjWallState)
		{
			GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetDoorAndAdjWall(false, true);
		}
	}
	/// <summary>
	/// 解析floordata和排法到時產生壁紙用
	/// </summary>
	/// <param name="floorData">壁紙基本資料</param>
	/// <param name="placeMethod">產生壁紙的類型</param>
	/// <returns></returns>
	public IEnumerator GourpToGenWallPaper(FloorData floorData, PlaceMethod placeMethod, List<Wall> wallList)
	{
		// Starts the tiling download if needed and waits until all textures are in. It then starts
		// GenWallPaper for each wall on MainController without waiting for them, so the loading
		// panel is hidden while tiles may still be building.
		yield return null;
		if (floorData != null)
		{
			GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetDoorAndAdjWall(true, true);
			GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(true, "Material", true);
			if (!floorData.downloadedAll)
			{
				GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(GameObject.Find("ControllerContainer").GetComponent<MainController>().DownloadTilingTexture(floorData));
				yield return new WaitUntil(() => floorData.downloadedAll); //等待全塞入 完全塞入再開始動作。
			}

			foreach (Wall w in wallList)
			{

				GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(w.GenWallPaper(floorData, placeMethod));

			}
		}
		// ResetAdjWall is started even when floorData is null.
		GameObject.Find("ControllerContainer").GetComponent<MainController>().StartCoroutine(ResetAdjWall());
		GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
	}

	/// <summary>
	///塞壁紙
	/// </summary>
	/// <param name="floorData">壁紙基本資料</param>
	/// <param name="placeMethod">產生壁紙的類型</param>
	/// <returns></returns>
	private IEnumerator GenWallPaper(FloorData floorData, PlaceMethod placeMethod)
	{
		// Nothing is rebuilt when the same FloorData and PlaceMethod are already applied, and a
		// null floorData also does nothing.
		if (FloorDataUsing != floorData || FloorPattern != placeMethod)
		{
			if (floorData != null)
			{
				bool isRendersScene = false;
				// The scene counts as a renders scene when the selected flat data has the "json"
				// tag. In that case, the width, thickness and offsets below keep their
				// normal-based values.
				if (GameObject.Find("ControllerContainer").GetComponent<HomeController>().SelectedFlatData.ContainTag("json"))
				{
					isRendersScene = true;
				}
				FloorDataUsing = floorData;
				FloorPattern = placeMethod;
				// The slot goes back to OriginMaterial, and the colour and material state is
				// cleared, before new tiles are made.
				Material[] flatWallMaterial = ByObject.GetComponent<MeshRenderer>().materials;
				flatWallMaterial[MaterialIndex] = OriginMaterial;
				ByObject.GetComponent<MeshRenderer>().materials = flatWallMaterial;
				MaterialUsing = null;
				SubColorUsing = Color.clear;
				Type = "floordata";

				if (GameObject.Find("WallShinging"))
				{
					Destroy(GameObject.Find("WallShinging"));

				}


				// Enumerating a Transform yields its direct children, so this destroys the
				// previous wallpaper container if it is still a child.
				foreach (Transform tra in ByObject.transform.GetComponent<Transform>())
				{
					if (tra.gameObject == MaterialObject)
						Destroy(tra.gameObject);
				}




				#region TempWallMeshRendereCheck

				RaycastHit targethit = HitData;
				FloorData wallpaper = FloorDataUsing;
				GameObject targetWall = ByObject;
				//Gen a temp wall to get wallbound!!
				GameObject tempwall2 = new GameObject();
				MeshFilter mf = tempwall2.AddComponent<MeshFilter>();
				mf.sharedMesh = targetWall.GetComponent<MeshCollider>().sharedMesh;
				MeshRenderer mr = tempwall2.AddComponent<MeshRenderer>();
				mr.sharedMaterials = targetWall.GetComponent<MeshRenderer>().materials;
				tempwall2.transform.position = ByObject.transform.position;
				tempwall2.GetComponent<MeshRenderer>().enabled = true;
				MeshCollider MC = tempwall2.AddComponent<MeshCollider>();

				Bounds wallBounds = tempwall2.GetComponent<MeshFilter>().mesh.bounds;
				tempwall2.transform.rotation = ByObject.transform.rotation;

				Vector3 wallbndCenter = wallBounds.center;
				// The local bounds size is turned only by the wall's x rotation. For example, size
				// (4, 0.1, 2.8) with an x angle of -90 becomes (4, 2.8, -0.1), and the Abs calls
				// below give width 4 and thickness 0.1.
				Vector3 wallbndSize = Quaternion.Euler(targetWall.transform.eulerAngles.x, 0, 0) * wallBounds.size;
				Debug.Log("targethit.normal " + targethit.normal);
				Debug.Log("wallBounds " + wallBounds);
				Debug.Log("wallBounds.size " + wallBounds.size);

				Debug.Log(targethit.normal.normalized);

				float wallWidth = Mathf.Abs(wallbndSize.x);
				float wallThick = Mathf.Abs(wallbndSize.z);
				float _tempThick = 0;
				float _tempWidth = 0;
				Vector3 TiledOffset = Vector3.zero;
				Vector3 tempoffset = Vector3.zero;
				// TiledOffset moves half the thickness out along the normal, from the bounds
				// centre to the face. tempoffset is a 0.01 step along the same normal.
				Vector3 Thickoffset = targethit.normal;
				Thickoffset.Normalize();

				// A marker child at the hit point, facing the normal and tilted 90° about world x.
				// It is destroyed at 1223.
				GameObject hitpointdebug = new GameObject("hitpointdebug");
				hitpointdebug.transform.position =
				targethit.point;
				hitpointdebug.transform.forward = targethit.normal;
				hitpointdebug.transform.Rotate(new Vector3(90, 0, 0), Space.World);
				hitpointdebug.transform.parent = targetWall.transform;

				_tempWidth = wallWidth;
				_tempThick = wallThick;
				TiledOffset = Thickoffset * (_tempThick / 2);
				tempoffset = Thickoffset * (0.01f);

				if (!isRendersScene)
				{
					Debug.Log("normal.z " + Mathf.Approximately(targethit.normal.z, 0.0001f));
					// Outside renders scenes, a normal along ±x swaps width and thickness and uses
					// axis-aligned offsets with the normal's sign. A normal along ±z keeps the
					// sizes. Any other normal keeps the values from 891.
					if (Mathf.Approximately(Mathf.Abs(targethit.normal.x), 1))
					{
						Debug.Log("Hit X");
						_tempWidth = wallThick;
						_tempThick = wallWidth;
						if (targethit.normal.x > 0)
						{
							TiledOffset = new Vector3(_tempThick / 2, 0, 0);
							tempoffset = new Vector3(0.01f, 0, 0);
						}
						else
						{
							TiledOffset = new Vector3(-(_tempThick / 2), 0, 0);
							tempoffset = new Vector3(-0.01f, 0, 0);
						}
					}
					else if (Mathf.Approximately(Mathf.Abs(targethit.normal.z), 1))
					{
						Debug.Log("Hit Z");
						_tempWidth = wallWidth;
						_tempThick = wallThick;
						if (targethit.normal.z > 0)
						{
							TiledOffset = new Vector3(0, 0, _tempThick / 2);
							tempoffset = new Vector3(0, 0, 0.01f);
						}
						else
						{
							TiledOffset = new Vector3(0, 0, -(_tempThick / 2));
							tempoffset = new Vector3(0, 0, -0.01f);
						}
					}
				}

				Debug.Log("wallWidth : " + _tempWidth + " | wallthick : " + _tempThick);
				bool isRandomPlce = false;
				bool isOffsetPlce = false;
				float tempertRotate = 0;
				float floorOffset = 0;
				#endregion
				// Staggered patterns shift each row by 0.18, random patterns pick row offsets,
				// vertical patterns rotate tiles 90° and slope patterns 45°. Other patterns leave
				// 0 rotation and no row offset.
				switch (FloorPattern)
				{
					case PlaceMethod.staggeredHorizontal:
						isOffsetPlce = true;
						floorOffset = 0.18f;
						break;
					case PlaceMethod.randomHorizontal:
						isRandomPlce = true;
						break;
					case PlaceMethod.parallelVertical:
						tempertRotate = 90;
						break;
					case PlaceMethod.staggeredVertical:
						isOffsetPlce = true;
						tempertRotate = 90;
						floorOffset = 0.18f;
						break;
					case PlaceMethod.randomVertical:
						isRandomPlce = true;
						tempertRotate = 90;
						break;
					case PlaceMethod.parallelSlope:
						tempertRotate = 45;
						break;
					case PlaceMethod.staggeredSlope:
						isOffsetPlce = true;
						tempertRotate = 45;
						floorOffset = 0.18f;
						break;
					case PlaceMethod.randomSlope:
						isRandomPlce = true;
						tempertRotate = 45;
						break;
				}

				float wallHeight = wallBounds.size.y;
				GameObject fakeFlat = new GameObject("fakeflat");

				fakeFlat.transform.position = Vector3.zero;

				// fakeFlat's four corners are the wall rectangle. Once rotated by the pattern
				// angle, their axis-aligned extent becomes the area to cover. For example, a 4 ×
				// 2.8 wall at 45° needs about 4.81 × 4.81, and at 90° it needs 2.8 × 4.
				GameObject point1 = new GameObject("point1")
				{
					transform = {
						parent = fakeFlat.transform,
						localPosition = new Vector3(-_tempWidth/2, 0, -wallHeight/2)
					}
				};

				GameObject point2 = new GameObject("point2");
				point2.transform.parent = fakeFlat.transform;
				point2.transform.localPosition = new Vector3(-_tempWidth / 2, 0, wallHeight / 2);

				GameObject point3 = new GameObject("point3");
				point3.transform.parent = fakeFlat.transform;
				point3.transform.localPosition = new Vector3(_tempWidth / 2, 0, wallHeight / 2);

				GameObject point4 = new GameObject("point4");
				point4.transform.parent = fakeFlat.transform;
				point4.transform.localPosition = new Vector3(_tempWidth / 2, 0, -wallHeight / 2);

				fakeFlat.transform.localRotation = Quaternion.Euler(0, tempertRotate, 0);

				float maxX = Mathf.Max(point1.transform.position.x, point2.transform.position.x);
				maxX = Mathf.Max(maxX, point3.transform.position.x);
				maxX = Mathf.Max(maxX, point4.transform.position.x);

				float minX = Mathf.Min(point1.transform.position.x, point2.transform.position.x);
				minX = Mathf.Min(minX, point3.transform.position.x);
				minX = Mathf.Min(minX, point4.transform.position.x);

				float minZ = Mathf.Min(point1.transform.position.z, point2.transform.position.z);
				minZ = Mathf.Min(minZ, point3.transform.position.z);
				minZ = Mathf.Min(minZ, point4.transform.position.z);

				float maxZ = Mathf.Max(point1.transform.position.z, point2.transform.position.z);
				maxZ = Mathf.Max(maxZ, point3.transform.position.z);
				maxZ = Mathf.Max(maxZ, point4.transform.position.z);


				wallWidth = maxX - minX;
				wallHeight = maxZ - minZ;

				Destroy(fakeFlat);

				float startingX = -wallWidth / 2;
				float startingZ = -wallHeight / 2;
				// Wallpaper sizes are divided by 1000, so a width of 600 gives 0.6. Tiles are laid
				// with a 0.001 gap.
				float realwidth = wallpaper.width / 1000f;
				float realheight = wallpaper.height / 1000f;
				float samlloffset = 0.001f;
				int number = 0;

				int lasttex = 0;
				float lastoffset = 0f;
				float lasttwooffset = 0f;
				float laststart = 0f;
				bool setOffset = false;

				float size = realwidth * realheight * 0.01f;

				GameObject _floorPrefab = AppConfig.Floor;
				// WallParent holds every tile. It faces the normal, is turned 90° about world x,
				// and is then turned by the pattern angle about world y.
				GameObject fakecube = new GameObject("WallParent");
				fakecube.transform.SetParent(null);

				fakecube.transform.localScale = Vector3.one;
				float[] randomRange = GetRandomRange(realwidth);
				fakecube.transform.forward = targethit.normal;

				fakecube.transform.Rotate(new Vector3(90, 0, 0), Space.World);
				fakecube.transform.Rotate(new Vector3(0, tempertRotate, 0), Space.World);
				fakecube.transform.parent = targetWall.transform;
				fakecube.transform.parent = null;

				fakecube.transform.position = tempwall2.transform.TransformPoint(wallbndCenter) + TiledOffset - tempoffset;


				yield return new WaitForEndOfFrame();

				// Rows run along local z and columns along local x, each stepping by the tile size
				// plus the gap. For example, a height of 2.8 with 0.6 tiles starts rows at -1.4,
				// -0.799, -0.198, 0.403 and 1.004. The last row passes the top and is trimmed by
				// the intersection.
				for (startingZ = -wallHeight / 2; startingZ < wallHeight / 2; startingZ += realheight + samlloffset)
				{
					float height = realheight;
					float tiledheigth = 1;
					float posZ = (startingZ + (realheight / 2));
					for (float currentX = startingX; currentX < wallWidth / 2; currentX += realwidth + samlloffset)
					{

						number += 1;

						float width = realwidth;
						float tiledWidth = 1;
						float posX = currentX + (realwidth / 2);

						GameObject gameObj;
						gameObj = Instantiate(_floorPrefab, fakecube.transform);
						// Each tile gets the current texture, and GetRandom picks the index for
						// the next tile.
						gameObj.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_bab16e7dfd36414daebafb413221f829_2", wallpaper.GetTexture(lasttex));
						lasttex = wallpaper.GetRandom(lasttex);
						if (wallpaper.reflect)
						{
							// Reflective wallpaper gets smoothness 0.915; all other wallpaper gets
							// 0.65.
							gameObj.GetComponent<MeshRenderer>().material.SetFloat("_smoothness", 0.915f);
						}
						else
						{
							gameObj.GetComponent<MeshRenderer>().material.SetFloat("_smoothness", 0.65f);
						}




						gameObj.transform.localScale = new Vector3(width, gameObj.transform.localScale.y, height);

						gameObj.transform.localPosition = new Vector3(posX, 0, posZ);
						gameObj.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(tiledWidth, tiledheigth);
						gameObj.name = "f" + number;

						// The overlap box is the tile's half size with y made four times deeper.
						// Tiles whose box touches no collider of the target wall are destroyed
						// without being cut.
						Vector3 halfExtends = gameObj.transform.localScale / 2;
						halfExtends.y = halfExtends.y * 4;

						// a bounding box aligned with the x/y/z axes of the "cube" GameObject
						Collider[] hitColliders = Physics.OverlapBox(gameObj.transform.position, halfExtends, gameObj.transform.rotation);
						int i = 0;
						bool isInWall = false;
						while (i < hitColliders.Length)
						{
							if (hitColliders[i].gameObject == targetWall)
							{
								isInWall = true;
								break;
							}
							i++;
						}
						Bounds tiledBounds = gameObj.GetComponent<MeshRenderer>().bounds;
						// size is the tile's world bounds volume and serves as the baseline for
						// the check at 1139.
						size = tiledBounds.size.x * tiledBounds.size.z * tiledBounds.size.y;

						if (isInWall)
						{
							try
							{
								// The intersection keeps only the part of the tile inside the wall
								// copy. Every sub-mesh of the result gets the tile's material, the
								// mesh is split for barycentric colours, and the piece is parented
								// to the container.
								CSG_Model md = Parabox.CSG.Boolean.Intersect(tempwall2, gameObj);
								GameObject GhostWall = new GameObject();



								GhostWall.AddComponent<MeshFilter>().sharedMesh = md.mesh;
								GhostWall.GetComponent<MeshFilter>().sharedMesh.RecalculateNormals();
								GhostWall.GetComponent<MeshFilter>().sharedMesh.RecalculateTangents();
								Material[] materials = new Material[md.materials.Count];

								for (int k = 0; k < materials.Length; k++)
								{
									materials[k] = gameObj.GetComponent<MeshRenderer>().material;
								}
								MeshRenderer mr2 = GhostWall.AddComponent<MeshRenderer>();
								mr2.sharedMaterials = materials;
								GenerateBarycentric(GhostWall, gameObj.GetComponent<MeshRenderer>().material);
								GhostWall.transform.parent = fakecube.transform;

								Bounds tiledBounds2 = GhostWall.GetComponent<MeshFilter>().sharedMesh.bounds;
								float maxsize = tiledBounds2.size.x * tiledBounds2.size.z * tiledBounds2.size.y;
								Debug.Log("maxsize : " + maxsize + " | tilingSize : " + size);
								Debug.Log(((maxsize - size) + " | " + (size * 2)));

								// A piece is discarded when its local mesh bounds volume is more
								// than three times the tile's volume. For example, with size
								// 0.036, pieces over 0.108 are dropped. CSG exceptions are only
								// logged, and the tile is destroyed either way.
								if ((maxsize - size) > (size * 2))
								{
									Destroy(GhostWall);
								}
							}
							catch (Exception e)
							{
								Debug.Log(e.ToString());
							}
							Destroy(gameObj.gameObject);
						}
						else
						{
							Destroy(gameObj.gameObject);
						}



					}
					//set offset
					if (isRandomPlce)
					{
						// Candidates are ±0.8, ±0.6, ±0.4 and ±0.2 of the tile width; for a 0.6
						// tile that is ±0.48, ±0.36, ±0.24 and ±0.12. A random candidate is
						// rejected when its absolute value equals the last or second-last offset,
						// or when the resulting row start has the same remainder modulo the tile
						// width as the previous start, or one within 0.1. The first remaining
						// candidate is used. If every candidate is rejected, the last one tried is
						// used.
						List<float> templ = new List<float>(randomRange);
						float tk = 0f;
						while (templ.Count > 0)
						{
							int randomSeed = UnityEngine.Random.Range(0, templ.Count);
							tk = templ[randomSeed];



							if (lastoffset == Mathf.Abs(tk) ||
							Mathf.Abs(tk) == lasttwooffset)
							{
								templ.Remove(tk);
							}
							else
							{
								float temptk = (-wallWidth / 2) - tk;
								if (temptk % realwidth == laststart % realwidth)
								{
									templ.Remove(tk);

								}
								else if (Mathf.Abs(Mathf.Abs(temptk % realwidth) - Mathf.Abs(laststart % realwidth)) <= 0.1f)
								{
									Debug.Log("test:" + (temptk % realwidth) + "------- last:" + (laststart % realwidth));
									templ.Remove(tk);

								}
								else
								{
									break;
								}
							}
						}
						floorOffset = tk;
						// The row starts a full tile further left as well, so the shifted row
						// still covers the left edge.
						startingX = -wallWidth / 2 - floorOffset - realwidth;
						laststart = startingX;
						lasttwooffset = Mathf.Abs(lastoffset);
						lastoffset = tk;

					}
					else if (isOffsetPlce)
					{
						// Staggered rows add 0.18 each time and wrap once the total reaches the
						// tile width. For a 0.6 tile, the offsets go 0.18, 0.36, 0.54, then 0.72
						// wraps to 0.12.
						float _floffset = lastoffset + floorOffset;

						startingX = -wallWidth / 2 - _floffset;
						lastoffset = _floffset;
						if (lastoffset >= realwidth)
						{
							_floffset = lastoffset - realwidth;

							startingX = -wallWidth / 2 - _floffset;
							lastoffset = _floffset;
						}
					}


					setOffset = !setOffset;
				}


				Destroy(tempwall2.gameObject);
				Destroy(hitpointdebug);
				fakecube.transform.SetParent(null);
				fakecube.transform.localScale = Vector3.one;
				fakecube.transform.position += tempoffset;

				// The finished container becomes a child of the wall and is stored in
				// MaterialObject, so later paint calls destroy it.
				fakecube.transform.SetParent(ByObject.transform);
				MaterialObject = fakecube;
			}
		}

		Debug.Log("gen floor ok");
	}

	/// <summary>
	/// 生成切邊的條件給摸型
	/// </summary>
	/// <param name="go"></param>
	/// <param name="mat"></param>
	void GenerateBarycentric(GameObject go, Material mat)
	{
		// Gives every triangle corner its own vertex, copying position, normal and UV, and colours
		// the three corners red, green and blue in turn. Corner i % 3 == 0 gets (1,0,0), 1 gets
		// (0,1,0) and 2 gets (0,0,1), and the index list becomes 0..n-1. A mesh with n triangle
		// indices therefore ends up with n vertices.
		Mesh m = go.GetComponent<MeshFilter>().sharedMesh;
		if (m == null)
		{
			return;
		}
		int[] triangles = m.triangles;
		int vertexCount = triangles.Length;

		Vector3[] vertices = m.vertices;
		Vector3[] normals = m.normals;
		Vector2[] uvs = m.uv;

		Vector3[] newVertices = new Vector3[vertexCount];
		Vector3[] newNormals = new Vector3[vertexCount];
		Vector2[] newUvs = new Vector2[vertexCount];
		Color[] newColors = new Color[vertexCount];

		for (int i = 0; i < vertexCount; i++)
		{
			newVertices[i] = vertices[triangles[i]];
			newNormals[i] = normals[triangles[i]];
			newUvs[i] = uvs[triangles[i]];

			newColors[i] = ((i % 3) == 0) ? new Color(1, 0, 0, 0) : ((i % 3) == 1) ? new Color(0, 1, 0, 0) : new Color(0, 0, 1, 0);
			triangles[i] = i;
		}

		Mesh newMesh = new Mesh();
		newMesh.Clear();
		newMesh.vertices = newVertices;
		newMesh.triangles = triangles;
		newMesh.normals = newNormals;
		newMesh.colors = newColors;
		newMesh.uv = newUvs;
		go.GetComponent<MeshFilter>().sharedMesh = newMesh;
	}

	private float[] GetRandomRange(float width)
	{


		// Returns [0.8w, 0.6w, 0.4w, 0.2w, -0.2w, -0.4w, -0.6w, -0.8w]. For w = 0.6, that is 0.48,
		// 0.36, 0.24, 0.12 and their negatives.
		float[] ratio = new float[] { 0.8f, 0.6f, 0.4f, 0.2f };
		float[] _arr = new float[8];
		for (int i = 0; i < ratio.Length; i++)
		{
			_arr[i] = width * ratio[i];
		}



		_arr[4] = -_arr[3];
		_arr[5] = -_arr[2];
		_arr[6] = -_arr[1];
		_arr[7] = -_arr[0];

		return _arr;
	}

	#endregion

	public bool CheckRayIsInIndex(RaycastHit rayHit)
	{
		// True only when the hit triangle belongs to sub-mesh MaterialIndex.
		if (GetMaterialIndexOfRayHitMesh(rayHit) == MaterialIndex)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 判斷那一個subMesh
	/// </summary>
	/// <param name="rayHit"></param>
	/// <returns></returns>
	private int GetMaterialIndexOfRayHitMesh(RaycastHit rayHit)
	{
		// The hit collider must be a MeshCollider. The hit triangle's three vertex indices are
		// read from the combined triangle list. Each sub-mesh's list is then searched for the same
		// ordered triple, and the first sub-mesh that contains it is returned; -1 means none
		// matched.
		MeshCollider meshCollider = rayHit.collider as MeshCollider;
		int materialIndex = -1;

		Mesh mesh = meshCollider.sharedMesh;
		int triangleIndex = rayHit.triangleIndex;
		int v0 = mesh.triangles[triangleIndex * 3 + 0];
		int v1 = mesh.triangles[triangleIndex * 3 + 1];
		int v2 = mesh.triangles[triangleIndex * 3 + 2];

		for (int i = 0, n = mesh.subMeshCount; i < n; i++)
		{
			int[] subMeshIndices = mesh.GetTriangles(i);

			for (int j = 0; j < subMeshIndices.Length; j += 3)
			{
				if (subMeshIndices[j + 0] == v0 && subMeshIndices[j + 1] == v1 && subMeshIndices[j + 2] == v2)
				{
					materialIndex = i;
					break;
				}
			}

			// Map will be found after this iteration of the mesh
			if (materialIndex != -1)
				return materialIndex;
		}

		return -1;
	}

	#endregion

	#region material color Func

	/// <summary>
	/// Gen the color of the sub color material
	/// </summary>
	/// <param name="md"> the Material data need to find the res  </param>
	/// <returns></returns>
	public IEnumerator GenSubColor(MaterialData md)
	{
		// Loads the material the same way PaintMaterial does, but without the shader swap. It does
		// not assign the material to any wall; it only records the base colour and builds a colour
		// button on FlatStructureStylePanel.
		GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(true, "Material", true);
		FloorDataUsing = null;
		SubColorUsing = Color.clear;
		FloorPattern = PlaceMethod.Null;
		Type = "material";

		if (GameObject.Find("WallShinging"))
		{
			Destroy(GameObject.Find("WallShinging"));

		}

		yield return new WaitForSeconds(.1f);
		if (md.mat == null)
		{
			WWWForm call = new WWWForm();
			JSONObject _params = new JSONObject();
			_params.Add("fileId", md.FileID);

			UnityWebRequest BundleRequest = UnityWebRequest.Post(md.FileURL, call);
			UploadHandler uploadnow = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_params.ToString()));
			uploadnow.contentType = "application/json";
			BundleRequest.uploadHandler = uploadnow;
			BundleRequest.SetRequestHeader("Content-Type", "application/json");
			yield return BundleRequest.SendWebRequest();

			if (BundleRequest.isNetworkError || BundleRequest.isHttpError)
			{
				Debug.Log("can't download the Prefab " + md.FileID);
				BundleRequest.Dispose();
				GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);
				yield break;
			}

			if (BundleRequest.downloadHandler.data != null)
			{
				AssetBundle assetbundle = AssetBundle.LoadFromMemory(BundleRequest.downloadHandler.data);
				BundleRequest.downloadHandler.Dispose();
				BundleRequest.Dispose();
				string[] names = assetbundle.GetAllAssetNames();
				Material newMat = assetbundle.LoadAsset<Material>(names[0]);
				assetbundle.Unload(false);
				newMat.name = md.FileID;

				md.mat = newMat;
			}
		}
		SubColorUsing = md.mat.GetColor("_BaseColor");
		md.OriginColor = md.mat.GetColor("_BaseColor");
		FlatStructureStylePanel.Instance.GenPaintColorBtn(md.OriginColor);
		GameObject.Find("ControllerContainer").GetComponent<DesignController>().SetLoadingPanel(false, "Material", true);

	}

	public override void SetDefault()
	{
		// IsFeaturedWall is cleared here, then the base class resets the shared state.
		IsFeaturedWall = false;

		base.SetDefault();
	}

	#endregion
}
