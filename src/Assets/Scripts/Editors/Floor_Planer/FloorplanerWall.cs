/*
 * Models one straight floor-plan wall spanning two nodes, with its doors and windows and two
 * on-screen length labels, one per face. Initialize names the wall, registers it in the
 * Floorplaner's AllWalls list, fits its transform between the nodes, computes face lengths,
 * creates the labels and applies thickness and colours, in that order. Later node or length edits
 * run UpdateWall and CalculateWallLengths again. Divide replaces the wall with two walls that meet
 * at a node, and Fragmentate replaces it with separate pieces around its openings; both then
 * destroy the original, and OnDestroy unlinks it from its nodes. The static Selected field is
 * shared by all walls so that only one is highlighted at a time.
 */
using Assets.Plugins.UnitHelper;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.Math3D;

public class FloorplanerWall : MonoBehaviour, ITouchable, ITouchHandler
{
	/// <summary>
	/// Counter shared by all walls for "Wall_n" names; it is only incremented in Initialize.
	/// </summary>
	public static int nameIndex = 0;
	/// <summary>
	/// The one selected wall across all instances, or null; Select and Deselect keep it, the
	/// highlight and the controller UI in step.
	/// </summary>
	public static FloorplanerWall Selected = null;

	[HideInInspector]
	public List<FloorplanerWallOpening>		WallOpenings		= new List<FloorplanerWallOpening>();
	[HideInInspector]
	public List<Node>						AdjacentNodes		= new List<Node>();
	[HideInInspector]
	public bool 							IsOutside			= false;
	[HideInInspector]
	public float 							WallWidth			= 0;

	/// <summary>
	/// Kept equal to localScale.z; SetThickness writes both.
	/// </summary>
	public float Thickness = 0.20f;

	/// <summary>
	/// Suffix counter for the names of fragments and of the opening children renamed in
	/// Fragmentate.
	/// </summary>
	private int								_fragmentIndex		= 0;
	/// <summary>
	/// Clearance in metres at each wall end; GetWallLength subtracts it twice, so nodes 3 m apart
	/// give 2.87.
	/// </summary>
	public static float						WallOpeningBorder	= 0.065f;
	public bool 							IsTrimmed			= false;
	[HideInInspector]
	public float							LastScale			= 0.2f;
	public bool								IsSlope				= false; // 빗각 여부

	/// <summary>
	/// Keeps a second Initialize call from renaming the wall or adding it to AllWalls again.
	/// </summary>
	private bool _isInitialized = false;
	[HideInInspector]
	public bool 							IsNeedOcclusion		= true;
	[HideInInspector]
	public Vector3 							FollowAxis;
	[HideInInspector]
	public Vector2[]						Vertices2D		= new Vector2[4];
	[HideInInspector]
	public Vector3[]						SideCenters		= new Vector3[2];
	[HideInInspector]
	public float[]							Lengths			= new float[2];
	
	/// <summary>
	/// Two UI labels, one per face. They live under the overlay and not under this wall, so
	/// OnDestroy destroys them explicitly.
	/// </summary>
	private RectTransform[]					_measurements	= new RectTransform[2];
	[HideInInspector]
	public bool 							IsShowMeas		= true;
	[HideInInspector]
	public Transform					 	OcclusionTransform;

	public bool								IsBalWall;
	
    /// <summary>
    /// The touch callbacks required by the interfaces do nothing in this class.
    /// </summary>
    public void OnTap()
    {}

    public void OnTouchDown(TouchObject touchObject)
    {}

    public void OnTouchDrag(TouchObject touchObject)
    {}

    public void OnTouchDragEnd(TouchObject touchObject)
    {}

    public void OnTouchUp(TouchObject touchObject)
    {}

    public void OnTwoTouch(TouchObject[] touchObjects)
    {}

    public void Initialize()
	{
		if (_isInitialized)
			return;
		
		// Names must be set before CreateWallFragment, which derives fragment names from them.
		name = "Wall_" + nameIndex;
		nameIndex++;
		tag = "Wall";
		// worldPositionStays is true, so the wall keeps its world placement under FlatObject.
		transform.SetParent(Floorplaner.Instance.FlatObject, true);
		
		OcclusionTransform = transform.Find("Mesh/Fake Occlusion");
		OcclusionTransform.gameObject.SetActive(IsNeedOcclusion);

		// UpdateWall has to run before the length calculation and the labels, because both read
		// the transform it sets.
		UpdateWall();
	    CalculateWallLengths();
	    
	    CreateWallMeasurements();
	    
	    Floorplaner.Instance.AllWalls.Add(this);
		_isInitialized = true;

		// segment(AdjacentNode[0], AdjacentNode[1]) 이 +x 방향에 가깝게 node 순서 보장
		if (transform.InverseTransformPoint(AdjacentNodes[0].transform.position).x > transform.InverseTransformPoint(AdjacentNodes[1].transform.position).x)
		{
			Node temp = AdjacentNodes[0];
			AdjacentNodes[0] = AdjacentNodes[1];
			AdjacentNodes[1] = temp;
		}
		// The follow axis is computed after any node swap, from the final transform.
		SetFollowAxis();
		ShowDimension(Floorplaner.Instance.ShowMeasurements); // 치수 ON/OFF

		// This overrides any Thickness set before Initialize; Divide calls SetThickness afterwards
		// to restore the split wall's value.
		if (IsOutside)
        {
			Debug.Log("OutsideWallThinness " + Floorplaner.Instance.OutsideWallThinness);
			SetThickness(Floorplaner.Instance.OutsideWallThinness);
        }
        else
        {
	        SetThickness(Floorplaner.Instance.InsideWallThinness);
        }
        // Applies the initial unselected colour.
        Highlight(false);
	}

	/// <summary>
	/// Controlls the highlighting of a wall.
	/// true = wall is highlighted
	/// false = no highlighting
	/// </summary>
	public void Highlight(bool b)
	{
		// Colours the gizmo sprite and its Outline child. Delete mode takes precedence over
		// everything else and uses one colour for both sprites; otherwise unhighlighted walls get
		// the main or sub colours depending on IsOutside.
		Transform gizmo = transform.Find("Mesh/WallGizmo");

		if(b)
		{
			if(FloorplanerController.Instance != null && FloorplanerController.Instance.DeleteMode)
			{
				gizmo.GetComponent<SpriteRenderer>().color = FloorplanerColors.SelectedDeleteableWall;
				gizmo.Find("Outline").GetComponent<SpriteRenderer>().color = FloorplanerColors.SelectedDeleteableWall;
			}
			else
			{
				gizmo.GetComponent<SpriteRenderer>().color = FloorplanerColors.HighlightedWall;
				gizmo.Find("Outline").GetComponent<SpriteRenderer>().color = FloorplanerColors.HighlightedWallOutline;
			}
		}

		else
		{
			if (FloorplanerController.Instance != null && FloorplanerController.Instance.DeleteMode)
			{
				gizmo.GetComponent<SpriteRenderer>().color = FloorplanerColors.DeleteableWall;
				gizmo.Find("Outline").GetComponent<SpriteRenderer>().color = FloorplanerColors.DeleteableWall;
			}
			else
			{
				if(IsOutside)
				{
					gizmo.GetComponent<SpriteRenderer>().color = FloorplanerColors.MainWall;
					gizmo.Find("Outline").GetComponent<SpriteRenderer>().color = FloorplanerColors.MainWall;
				}
				else
				{
					gizmo.GetComponent<SpriteRenderer>().color = FloorplanerColors.SubWall;
					gizmo.Find("Outline").GetComponent<SpriteRenderer>().color = FloorplanerColors.SubWallOutline;
				}
			}
		}


	}

	/// <summary>
	/// Lets each opening reposition itself after the wall's transform or thickness changes.
	/// </summary>
	public void UpdateWallOpenings()
	{
		if (WallOpenings.Count == 0)
			return;
		foreach(FloorplanerWallOpening wallOpening in WallOpenings)
		{
			wallOpening.UpdateTransform();
		}
	}

	/// <summary>
	/// Gives every active wall in the scene a new pair of labels, overwriting the references each
	/// wall already holds.
	/// </summary>
	public static void CreateAllWallMeasurements()
	{
		FloorplanerWall[] floorPlannerWalls = FindObjectsOfType<FloorplanerWall>();
		foreach (FloorplanerWall wall in floorPlannerWalls)
		{
			wall.CreateWallMeasurements();
		}
	}

	// 모든 벽을 fragmentate 처리한다.
	// 벽에 창문 또는 출입구가 존재하면 fragmentate 처리하고 그렇지 않은 경우 skip한다.
	public static void FragmentateAllWalls(bool notSkipWallOpenings = false)
	{
		// Each wall that gets fragmented is destroyed; passing true also fragments walls without
		// openings, which turns each into a single full-length piece.
		var wallArray = FindObjectsOfType<FloorplanerWall>();
		foreach (FloorplanerWall wall in wallArray)
		{
			Debug.Log("Fragmentate -- " + wall.name);
			if (wall.WallOpenings.Count != 0 || notSkipWallOpenings)
				wall.Fragmentate();
		}
	}

	/// <summary>
	/// Spawns a wall prefab centred between start and end, with this wall's rotation, height and
	/// thickness and its x scale set to the span. For example, start (0,0,0) and end (2,0,0) give
	/// position (1,0,0) and x scale 2. The piece's own Initialize is not called, so it is not added
	/// to AllWalls.
	/// </summary>
	private GameObject CreateWallFragment(Vector3 start, Vector3 end)
	{
		GameObject instance = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab")) as GameObject;
		instance.name = gameObject.name + "_" + _fragmentIndex;
		_fragmentIndex++;

		instance.transform.position = (start + end) / 2;
		instance.transform.rotation = transform.rotation;
		instance.transform.localScale = new Vector3(
			Vector3.Distance(start, end), transform.localScale.y, transform.localScale.z);
		
		// Hides the occlusion objects and removes the collider on each piece, then retiles the
		// texture for the new length.
		foreach (Transform fakeOcclusion in instance.transform.FindChildrenWithTag("FakeOcclusion"))
		{
			fakeOcclusion.gameObject.SetActive(false);
		}
		
		Destroy(instance.GetComponent<BoxCollider>());

		instance.transform.SetParent(Floorplaner.Instance.FlatObject);
		instance.GetComponent<FloorplanerWall>().UpdateUVs();
		
		return instance;
	}

	public void Deselect()
	{
		// Does nothing unless this wall is the selected one.
		if(Selected != this)
			return;
		Debug.Log("Deselect");
		Selected = null;
		Highlight(false);
		FloorplanerController.Instance.UpdateUIOnDeselect(this);
	}

	/// <summary>
	/// Splits the wall at node into node0→node and node→node1. Each new wall gets links in both
	/// directions, the same IsOutside flag, the same OutsideWall membership and this wall's
	/// Thickness. This wall's colliders are switched off, and AfterDivide deletes it after a short
	/// delay.
	/// </summary>
	public void Divide(Node node)
	{
		node.isOutside = this.IsOutside;

		GameObject instance = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab")) as GameObject;
		FloorplanerWall wall = instance.GetComponent<FloorplanerWall>();
		wall.IsOutside = IsOutside;
		// The x scale is only a starting value; Initialize calls UpdateWall, which sets it from
		// the node distance.
		wall.transform.localScale = new Vector3(1.0f, transform.localScale.y, transform.localScale.z);
		wall.AdjacentNodes.Add(AdjacentNodes[0]);
		wall.AdjacentNodes.Add(node);
		node.AdjacentWalls.Add(wall);
		AdjacentNodes[0].AdjacentWalls.Add(wall);
		instance.transform.SetParent(Floorplaner.Instance.FlatObject,true);
		wall.Initialize();
		if (Floorplaner.Instance.OutsideWall.Contains(gameObject))
		{
			Floorplaner.Instance.OutsideWall.Add(instance);
		}
		// Initialize has just applied the default inside or outside thickness, so this restores
		// the original wall's value.
		wall.SetThickness(Thickness);


		instance = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab")) as GameObject;
		wall = instance.GetComponent<FloorplanerWall>();
		wall.IsOutside = IsOutside;
		wall.transform.localScale = new Vector3(1.0f, transform.localScale.y, transform.localScale.z);
		wall.AdjacentNodes.Add(node);
		wall.AdjacentNodes.Add(AdjacentNodes[1]);
		node.AdjacentWalls.Add(wall);
		AdjacentNodes[1].AdjacentWalls.Add(wall);
		instance.transform.SetParent(Floorplaner.Instance.FlatObject,true);
		wall.Initialize();

		if (Floorplaner.Instance.OutsideWall.Contains(gameObject))
		{
			Floorplaner.Instance.OutsideWall.Add(instance);
		}
		wall.SetThickness(Thickness);
		
		// Switching the colliders off stops the old wall from receiving hits during the delay
		// before it is destroyed.
		Collider[] colliders = this.GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders)
		{
			col.enabled = false;
		}
		
		StartCoroutine(AfterDivide(node));
	}

	public IEnumerator AfterDivide(Node node)
	{
		// Waits 0.1 s of scaled time so that both new walls exist before the openings look for a
		// parent.
		yield return new WaitForSeconds(.1f);
		
		// Runs from the end of the list, so entries removed from WallOpenings during the loop are
		// not skipped.
		for (int i = WallOpenings.Count - 1; i >= 0; i--)
		{
			WallOpenings[i].SetParentWall();
		}
		if (Floorplaner.Instance.OutsideWall.Contains(gameObject))
		{
			Floorplaner.Instance.OutsideWall.Remove(gameObject);
		}
		Debug.Log(name + " divided ok. deleting myself");
		// Destroy is deferred to the end of the frame, so this wall remains in AllWalls while the
		// lengths below are recomputed.
		OnGameObjectDestroy();

		node.UpdateAdjacentWalls();
		node.RemoveOverlappingWalls();
		node.MergeAdjacentWallsVertices(true);
		// 모든 wall 에 대해 vertex 새로 계산
		foreach (FloorplanerWall wallScript in Floorplaner.Instance.AllWalls)
		{
			wallScript.CalculateWallLengths();
		}
	}

	/// <summary>
	/// Removes all references from the wall to main data.
	/// </summary>
	public void OnGameObjectDestroy()
	{
		// 여기서 이 gameobject를 파괴한다고 해서 Deselect처리는 하지 않음
		// 설령 현재 선택된 객체가 파괴되더라도 선택창이 자동 닫히도록 함
		if (WallOpenings.Count > 0)
			DestroyAllWallOpenings();
        
		// The node and list cleanup happens in OnDestroy once Unity destroys the object.
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		Debug.Log(name);
		// Unlinks this wall from each end node before asking that node whether it should destroy
		// itself.
		foreach (Node adjacentNode in AdjacentNodes)
		{
			adjacentNode.AdjacentWalls.Remove(this);	
			adjacentNode.TryDestroy();
		}
		Floorplaner.Instance.AllWalls.Remove(this);

		// The labels are children of the overlay, so they would remain on screen unless destroyed
		// here.
		if (_measurements.Length != 0)
		{
			for (int i = 0; i < 2; i++)
			{
				if (_measurements[i] != null)
					Destroy(_measurements[i].gameObject);
			}
		}

		Deselect(); // 필요할 경우 선택창 자동으로 닫히도록 추가
	}

	public void DestroyAllWallOpenings()
	{
		// Destroys each opening's GameObject, then empties the list.
		foreach (FloorplanerWallOpening fpwo in WallOpenings)
		{
			Destroy(fpwo.gameObject);
		}

		WallOpenings.Clear();
	}
	
	/// <summary>
	/// Box meshes repeat each corner once per face, so the vertices are de-duplicated first, and at
	/// least eight distinct ones must remain. Each corner's index comes from sign bits: x &gt; 0
	/// adds 1, z &lt; 0 adds 2 and y &lt; 0 adds 4, so (0.5, 0.5, -0.5) maps to 3 and indices 0 to
	/// 3 are the top corners. Their world x and z are stored in Vertices2D.
	/// </summary>
	private void SetVertices2D()
	{
		Vector3[] vertices = GetComponentInChildren<MeshFilter>().mesh.vertices;
		List<Vector3> verts = new List<Vector3>();
		for (int i = 0; i < vertices.Length; i++)
		{
			if (!verts.Contains(vertices[i]))
				verts.Add(vertices[i]);
		}
		Vector3[] orderedVerts = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			int index = 0;
			if (verts[i].x > 0) // 0 2 4 6 : 1 3 5 7
				index += 1;
			if (verts[i].z < 0) // 0 1 4 5 : 2 3 6 7
				index += 2;
			if (verts[i].y < 0) // 0 1 2 3 : 4 5 6 7
				index += 4;
			orderedVerts[index] = verts[i];
		}
		for (int i = 0; i < 4; i++)
		{
			Vertices2D[i]
				= new Vector2(transform.TransformPoint(orderedVerts[i]).x,
					transform.TransformPoint(orderedVerts[i]).z);
		}
	}
	
	/// <summary>
	/// Moves the fragment's mesh corners vertex1 and vertex2, both top and bottom (index + 4), to
	/// this wall's corresponding Vertices2D positions in x/z while keeping each vertex's height.
	/// This gives the piece at each wall end the same corner shape the original wall had. It is
	/// called with (0,2) for the -x end and (1,3) for the +x end.
	/// </summary>
	private void SetFragmentCornerVertices(GameObject fragment, int vertex1, int vertex2)
	{
		SetVertices2D();
		Vector3[] vertices = fragment.GetComponentInChildren<MeshFilter>().mesh.vertices;
		List<Vector3> verts = new List<Vector3>();
		for (int i = 0; i < vertices.Length; i++)
		{
			if (!verts.Contains(vertices[i]))
				verts.Add(vertices[i]);
		}
		Vector3[] orderedVerts = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			int index = 0;
			if (verts[i].x > 0) // 0 2 4 6 : 1 3 5 7
				index += 1;
			if (verts[i].z < 0) // 0 1 4 5 : 2 3 6 7  
				index += 2;
			if (verts[i].y < 0) // 0 1 2 3 : 4 5 6 7
				index += 4;
			orderedVerts[index] = verts[i];
		}
		Vector3[] nextVertices = new Vector3[vertices.Length];
		for (int i = 0; i < nextVertices.Length; i++)
		{
			// Unity's Vector3 == compares approximately, so duplicated vertices at one corner all
			// match and move together.
			if (vertices[i] == orderedVerts[vertex1] || vertices[i] == orderedVerts[vertex1 + 4])
			{
				Vector3 point = fragment.transform
					.InverseTransformPoint(new Vector3(Vertices2D[vertex1].x, 0, Vertices2D[vertex1].y));
				point = new Vector3(point.x, vertices[i].y, point.z);
				nextVertices[i] = point;
			}
			else if (vertices[i] == orderedVerts[vertex2] || vertices[i] == orderedVerts[vertex2 + 4])
			{
				Vector3 point = fragment.transform
					.InverseTransformPoint(new Vector3(Vertices2D[vertex2].x, 0, Vertices2D[vertex2].y));
				point = new Vector3(point.x, vertices[i].y, point.z);
				nextVertices[i] = point;
			}
			else
			{
				nextVertices[i] = vertices[i];
			}
		}
		fragment.GetComponentInChildren<MeshFilter>().mesh.vertices = nextVertices;
	}

	/// <summary>
	/// 벽을 조각조각 낸다.
	/// </summary>
	public void Fragmentate()
	{
		try
		{
			// The occlusion objects are moved onto FlatObject so they survive this wall's
			// destruction. Their y scale and local y are divided by 10, and each is placed so that
			// its top meets WallHeight: a height of 1 puts its centre at WallHeight - 0.5.
			foreach (Transform fakeOcclusion in transform.FindChildrenWithTag("FakeOcclusion"))
			{
				fakeOcclusion.SetParent(Floorplaner.Instance.FlatObject);
				Vector3 newScale = fakeOcclusion.transform.localScale; 
				Vector3 newPos = fakeOcclusion.transform.localPosition; 
				newScale.y = newScale.y / 10f;
				newPos.y = newPos.y / 10f;
				fakeOcclusion.transform.localScale = newScale;
				fakeOcclusion.transform.localPosition = newPos;
				fakeOcclusion.transform.position = new Vector3(fakeOcclusion.transform.position.x,
					Floorplaner.Instance.WallHeight - fakeOcclusion.transform.localScale.y / 2,
					fakeOcclusion.transform.position.z);
				fakeOcclusion.name = gameObject.name + "_" + fakeOcclusion.name;
			}
			
			// Bubble sort of the openings by local x, ascending, so the pieces below are cut in
			// order along the wall.
			for (int i = 1; i < WallOpenings.Count; i++)
			{
				for (int j = 1; j <= WallOpenings.Count - i; j++)
				{
					if (transform.InverseTransformPoint(WallOpenings[j-1].transform.position).x > transform.InverseTransformPoint(WallOpenings[j].transform.position).x)
					{
						FloorplanerWallOpening temp = WallOpenings[j];
						WallOpenings[j] = WallOpenings[j-1];
						WallOpenings[j-1] = temp;
					}
				}
			}
		}
		catch (Exception)
		{
		}

		// Makes Count + 1 pieces: wall start to the first opening's left edge, gaps between
		// neighbouring openings, and the last opening's right edge to the wall end. For example, a
		// 4 m wall centred at 0 with a 1 m opening centred at x = 1 yields [-2, 0.5] and [1.5, 2].
		// The inner pieces keep plain box ends.
		for (int i = 0; i <= WallOpenings.Count; i++)
		{
			if (i == 0 && WallOpenings.Count == 0)
			{
				GameObject fragment = CreateWallFragment(
					transform.position - transform.right * transform.localScale.x / 2,
					transform.position + transform.right * transform.localScale.x / 2);
				SetFragmentCornerVertices(fragment, 0, 2);
				SetFragmentCornerVertices(fragment, 1, 3);
			}
			else if (i == 0)
			{
				Debug.Log("fragments if : i == 0");
				SetFragmentCornerVertices(CreateWallFragment(
					transform.position - transform.right * transform.localScale.x / 2, 
					WallOpenings[i].transform.position - transform.right * WallOpenings[i].Width / 2), 0, 2);
			}
			else if (i != WallOpenings.Count)
			{
				Debug.Log("fragments if : i != WallOpenings.Count");
				CreateWallFragment(
					WallOpenings[i-1].transform.position + transform.right * WallOpenings[i-1].Width / 2, 
					WallOpenings[i].transform.position - transform.right * WallOpenings[i].Width / 2);
			}
			else
			{
				Debug.Log("fragments if : else");
				SetFragmentCornerVertices(CreateWallFragment( 
					WallOpenings[i-1].transform.position + transform.right * WallOpenings[i-1].Width / 2,
					transform.position + transform.right * transform.localScale.x / 2), 1, 3);
			}
		}

		Action nullCheck = null;
		
		foreach (FloorplanerWallOpening wallOpening in WallOpenings)
		{
			// Removes each opening's colliders, then renames its Wall-tagged children as fragments
			// and tiles their textures at world size / 10, the same rule UpdateUVs uses.
			Collider[] childColliders = wallOpening.GetComponents<Collider>();
			for (int i = childColliders.Length - 1; i >= 0; i--)
			{
				Destroy(childColliders[i]);
			}
			if (wallOpening.transform.FindChildrenWithTag("Wall") != null)
			{
				foreach (Transform child in wallOpening.transform.FindChildrenWithTag("Wall"))
				{
					child.name = gameObject.name + "_" + _fragmentIndex;
					child.GetComponentInChildren<MeshRenderer>().transform.name = child.name;
					Vector2 scale = new Vector2(child.GetComponentInChildren<MeshRenderer>().transform.lossyScale.x, child.GetComponentInChildren<MeshRenderer>().transform.lossyScale.y);
					foreach (Material material in child.GetComponentInChildren<MeshRenderer>().materials)
					{
						material.mainTextureScale = scale / 10;
					}
					_fragmentIndex++;

					nullCheck += () => { };
				}
			}

		}
			
		if(nullCheck != null)
			nullCheck.Invoke();

		gameObject.name = "destroyable";
		Destroy(gameObject);
	}

	public void UpdateWall()
	{
		// Puts the wall at the nodes' midpoint, points local +x toward node 1 and stretches x to
		// their distance; nodes at (0,0,0) and (4,0,0) give position (2,0,0), right (1,0,0) and x
		// scale 4.
		Vector3 pos = (AdjacentNodes[0].transform.position + AdjacentNodes[1].transform.position) / 2;
		float length = Vector3.Distance(AdjacentNodes[0].transform.position, AdjacentNodes[1].transform.position);

		transform.position = pos;
		transform.right = (AdjacentNodes[1].transform.position - transform.position).normalized;
		transform.localScale = new Vector3(length, transform.localScale.y, transform.localScale.z);

		UpdateWallOpenings();
		UpdateUVs();
		UpdateMeaseurements();
	}
	
	public void UpdateUVs()
	{
		// Sets texture tiling to the mesh's world size divided by 10, so the texture density stays
		// the same on any wall size; a 4 m × 2.5 m wall gets (0.4, 0.25).
		MeshRenderer meshRenderer = transform.GetComponentInChildren<MeshRenderer>();
		Material[] mats = meshRenderer.materials;
		Vector2 scale = new Vector2(meshRenderer.transform.lossyScale.x, meshRenderer.transform.lossyScale.y);
		foreach (Material material in mats)
        {
	        material.mainTextureScale = scale / 10;
        }
        
        meshRenderer.materials = mats;
	}

	private void UpdateMeaseurements()
	{
	}

	public void Select()
	{	
		if(Selected == this)
		{
			return;
		}

		// The previous wall is deselected first so that only one wall is highlighted.
		if(Selected != null)
			Selected.Deselect();
		Selected = this;

		FloorplanerController.Instance.UpdateUIOnSelect(this);
		Highlight(true);
		SetFollowAxis();
		
		// Holding Left Ctrl while selecting fragments the wall, which also destroys it.
		if (Input.GetKey(KeyCode.LeftControl))
			Fragmentate();
	}

	/// <summary>
	/// is called when wall is selected or node has changed the angle
	/// </summary>
	private void SetFollowAxis()
	{
		// Rounds the yaw to the nearest multiple of 90; a yaw of 100 gives 90, so FollowAxis
		// becomes (1,0,0).
		float angle = Mathf.Round(transform.eulerAngles.y / 90) * 90;
		FollowAxis = Quaternion.Euler(0, angle, 0) * Vector3.forward;
	}

	public float GetMaxWallOpeningLength()
	{
		// GetWallLength has already removed both borders, so they are subtracted again here; 3 m
		// between nodes gives 2.74.
		return GetWallLength() - WallOpeningBorder * 2;
	}

	public FloorplanerDoor CreateDoor(Vector3 position)
	{
		GameObject instance = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Door_Prefab")) as GameObject;
		// Projects the requested point onto the wall's centre line so the door sits on the wall
		// axis.
		instance.transform.position = Math3d.ProjectPointOnLine(transform.position, transform.right, position);
		instance.transform.rotation = transform.rotation;

		FloorplanerDoor door = instance.GetComponent<FloorplanerDoor>();
		door.SetParentWall(this);
		return door;
	}

	public FloorplanerWindow CreateWindow(Vector3 position)
	{
		GameObject instance = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/Window_Prefab")) as GameObject;
		// Places the window on the centre line in the same way as CreateDoor.
		instance.transform.position = Math3d.ProjectPointOnLine(transform.position, transform.right, position);
		instance.transform.rotation = transform.rotation;

		FloorplanerWindow window = instance.GetComponent<FloorplanerWindow>();
		window.SetParentWall(this);
		return window;
	}

	public void CreateWallMeasurements()
	{
		// Without a controller there is no overlay to hold the labels, so none are made.
		if(FloorplanerController.Instance == null)
			return;
		for (int i = 0; i < 2; i++)
		{
			GameObject measurement = Instantiate(Resources.Load("Prefabs/Scenes/StageCreator/WallMeasurement_Prefab") as GameObject);
			measurement.transform.SetParent(FloorplanerController.Instance.FloorplanerOverlay().transform.Find("Landscape/WallLengths"));
			measurement.transform.localScale = Vector3.one;
			_measurements[i] = measurement.GetComponent<RectTransform>();
		}

		UpdateMeasure();
	}

	public void UpdateMeasure()
	{
		if (_measurements.Length == 0)
			return;
		// Returns early until both labels exist, for example before CreateWallMeasurements has
		// run.
		if (_measurements[0] == null || _measurements[1] == null)
			return;

		SideCenters[0] = transform.InverseTransformPoint(OcclusionTransform.Find("Front").position);
		SideCenters[1] = transform.InverseTransformPoint(OcclusionTransform.Find("Back").position);
		// Counter-rotating by the wall's yaw lines the labels up with the wall on the canvas.
		_measurements[0].localEulerAngles = new Vector3(0, 0, -transform.localEulerAngles.y);
		_measurements[1].localEulerAngles = new Vector3(0, 0, -transform.localEulerAngles.y);

		// The fields of the second label are shifted downward on the canvas.
		_measurements[1].transform.Find("InputField").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -55, 0);
		_measurements[1].transform.Find("EditField").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -55, 0);
		_measurements[1].transform.Find("EditField/BothExpandBtn").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -75, 0);
		// Each label sits 0.2 m off its face's centre, in front of the front face and behind the
		// back face.
		_measurements[0].anchoredPosition = UnitHelper.WorldToCanvasPoint(transform.TransformPoint(SideCenters[0]) + transform.forward * 0.2f, FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta, null);
		_measurements[1].anchoredPosition = UnitHelper.WorldToCanvasPoint(transform.TransformPoint(SideCenters[1]) - transform.forward * 0.2f, FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta, null);
		// When either end node joins more than two walls, the labels are drawn at 90% of the face
		// length.
		if (AdjacentNodes[0].AdjacentWalls.Count > 2 || AdjacentNodes[1].AdjacentWalls.Count > 2)
		{
			_measurements[0].sizeDelta = new Vector2(UnitHelper.WorldToCanvasUnits(Lengths[0] * 0.9f, FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta), 20);
			_measurements[1].sizeDelta = new Vector2(UnitHelper.WorldToCanvasUnits(Lengths[1] * 0.9f, FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta), 20);
		}
		else
		{
			_measurements[0].sizeDelta = new Vector2(UnitHelper.WorldToCanvasUnits(Lengths[0], FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta), 20);
			_measurements[1].sizeDelta = new Vector2(UnitHelper.WorldToCanvasUnits(Lengths[1], FloorplanerController.Instance.FloorplanerOverlay().parent.GetComponent<RectTransform>().sizeDelta), 20);
		}
		// The label shows the length in whole millimetres, so 2.345 m is shown as "2345".
		_measurements[0].Find("InputField").GetComponent<InputField>().text = (Lengths[0] * 1000).ToString("F0");
		_measurements[1].Find("InputField").GetComponent<InputField>().text = (Lengths[1] * 1000).ToString("F0");
		// The text is reset to zero world rotation so it stays upright whatever the wall's angle.
		_measurements[0].transform.Find("InputField/Text").transform.eulerAngles = Vector3.zero;
		_measurements[1].transform.Find("InputField/Text").transform.eulerAngles = Vector3.zero;
	}

	public float GetWallLength()
	{
		return Vector3.Distance(AdjacentNodes[0].transform.position, AdjacentNodes[1].transform.position) - WallOpeningBorder * 2;
	}

	// 위치 계산은 시간이 소요되기에 코루틴으로 변경처리
	public void CalculateWallLengths()
	{
		for (int i = 0; i < 2; i++)
		{
			// Starts each end node's coroutine with that end's index; the lengths below use
			// Vertices2D as it stands when the coroutines have been started.
			StartCoroutine(AdjacentNodes[i].SetAdjacentWallsVertices2D(i));
		}
		
		Lengths[0] = Vector2.Distance(Vertices2D[0], Vertices2D[1]);
		Lengths[1] = Vector2.Distance(Vertices2D[2], Vertices2D[3]);

		WallWidth = GetWallLength();

		if(Selected == this)
		{
			((InputField)((FloorplanerView)FloorplanerController.Instance.MyView).FoatingWallPanel.Find("Width").GetComponent<InputField>()).text = (WallWidth * 1000).ToString(); // m > mm 변환
		}
	}

	public void SetThickness(float thickness)
	{

		// Only the z scale changes. The openings are updated afterwards so their scale follows the
		// new thickness.
		LastScale = Thickness;
		Thickness = thickness;

		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, thickness);

		// thickness 대신 transform.localScale.z로 바꿔도됨.
		UpdateWallOpenings(); // openingScale 조정
	}
	

	public void SetLength (float length)
	{
		Debug.Log("Set Length to: " + length);
		
		// If only node 0 is outside, it stays fixed and node 1 moves along the wall to the new
		// distance: nodes at (0,0,0) and (3,0,0) with length 4 move node 1 to (4,0,0). The next
		// branch mirrors this case.
		if (AdjacentNodes[0].isOutside && !AdjacentNodes[1].isOutside)
		{
			Vector3 dir = AdjacentNodes[1].transform.position - AdjacentNodes[0].transform.position;
			float magnitude = dir.magnitude;
			Vector3 normal = dir / magnitude;
			Debug.Log(normal);
			Vector3 next = AdjacentNodes[0].transform.position + normal * (length);
			AdjacentNodes[1].MoveTo(next);
		}
		else if(!AdjacentNodes[0].isOutside && AdjacentNodes[1].isOutside)
		{
			Vector3 dir = AdjacentNodes[0].transform.position - AdjacentNodes[1].transform.position;
			float magnitude = dir.magnitude;
			Vector3 normal = dir / magnitude;
			Debug.Log(normal);
			Vector3 next = AdjacentNodes[1].transform.position + normal * (length);
			AdjacentNodes[0].MoveTo(next);
		}
        else
        {
			// Otherwise the wall is rescaled about its centre, and each node moves to the nearer
			// of the two end pivot points, so both ends shift equally.
			transform.localScale = new Vector3(length, transform.localScale.y, transform.localScale.z);
			
			if (Vector3.Distance(AdjacentNodes[0].transform.position, transform.Find("NodePivotPoint0").position)
			    < Vector3.Distance(AdjacentNodes[0].transform.position, transform.Find("NodePivotPoint1").position))
			{
				AdjacentNodes[0].MoveTo(transform.Find("NodePivotPoint0").position);
				AdjacentNodes[1].MoveTo(transform.Find("NodePivotPoint1").position);
			}
			else
			{
				AdjacentNodes[0].MoveTo(transform.Find("NodePivotPoint1").position);
				AdjacentNodes[1].MoveTo(transform.Find("NodePivotPoint0").position);
			}
				
        }
        // Every wall is refreshed because moving a node reshapes the walls that share it.
        foreach(FloorplanerWall wall in Floorplaner.Instance.AllWalls)
        {
	        wall.UpdateWall();
			wall.CalculateWallLengths();
		}
	}

	public bool ShowDimension(bool state)
	{
		// Only label 0 is checked for existence. If it is missing, nothing changes and the stored
		// flag is returned.
		if(_measurements[0] != null)
		{
			_measurements[0].gameObject.SetActive(state);
			_measurements[1].gameObject.SetActive(state);
			IsShowMeas = _measurements[1].gameObject.activeSelf;
		}
		return IsShowMeas;
	}
}
