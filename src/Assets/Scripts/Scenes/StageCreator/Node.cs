/*
 * Represents one corner point of a floor plan: the walls that meet there and the editing done by
 * touch. Selection is held in one static field, and it drives the gizmo colour and the
 * controller's UI. A drag calls Move every frame, which slides, snaps or projects the node and
 * rebuilds its walls; the drag end then merges the node into a nearby node or splits a nearby
 * wall. Deleting joins two walls into one. The vertex methods rebuild the wall mesh ends or the 2D
 * corners at this node by mitring its two walls. The node's AdjacentWalls list and each wall's
 * AdjacentNodes list must be kept in step with each other, together with the Floorplaner node
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.UnitHelper;
using Assets.Plugins.Math3D;
using UnityEngine;

public class Node : MonoBehaviour, ITouchable, ITouchHandler {

	/// <summary>
	/// The one currently selected node, or null; Select and Deselect keep at most one node here.
	/// </summary>
	public static Node Selected;
	/// <summary>
	/// Walls that end at this node. The count decides the gizmo colour, whether Delete and
	/// TryDestroy may remove the node, and which mesh-joining case runs.
	/// </summary>
	public List<FloorplanerWall> AdjacentWalls = new List<FloorplanerWall>();

	/// <summary>
	/// Set by Move and read then cleared by OnTouchDragEnd, so a touch that never moved does not
	/// trigger merge or wall division.
	/// </summary>
	public bool wasMoved = false;

	/// <summary>
	/// When its magnitude exceeds 0.5, Move projects the new position onto the line through the
	/// current position along this axis. Select resets it.
	/// </summary>
	[HideInInspector]
	public Vector3 FollowAxis = Vector3.zero;

	public bool IsTrimmed;

	public bool Moveable = true;

	public bool Deleteable = true;

	/// <summary>
	/// Horizontal gap between the touch's world point and the node centre, taken on the first Move
	/// of a drag so the node does not jump under the finger. OnTouchDragEnd resets it to zero so
	/// the next drag takes a new gap.
	/// </summary>
	private Vector3 offset = Vector3.zero;
	public void Select() {
		// Both guards matter because Select and Deselect change the y scale by 0.1; selecting
		// twice without them would stack the growth.
		if(Node.Selected == this) {
			return;
		}
		if(Node.Selected != null) {
			Node.Selected.Deselect();
		}
		FollowAxis = Vector3.zero;
		Selected = this;
		transform.localScale += new Vector3(0, 0.1f, 0);
		// Selected is assigned before the colour updates, because UpdateColorHint skips the
		// selected node and so leaves the turquoise highlight in place.
		FloorplanerController.Instance.UpdateUIOnSelect(this);
		Highlight(true);
		FloorplanerController.Instance.UpdateAllNodeColorHint();
	}

	public void Deselect() {
		if(Node.Selected != this) {
			return;
		}
		// Cleared before Highlight(false), otherwise UpdateColorHint would still see this node as
		// selected and return without recolouring.
		Selected = null;
		Highlight(false);
		transform.localScale -= new Vector3(0, 0.1f, 0);
		FloorplanerController.Instance.UpdateUIOnDeselect(this);
	}

    /// <summary>
    /// True paints the gizmo turquoise. False falls back to the wall-count colour from
    /// UpdateColorHint.
    /// </summary>
    private void Highlight(bool b) {
        var gizmoTransform = transform.Find("Pillar_Mesh/PillarGizmo");

        if (b)
        {
            gizmoTransform.GetComponent<SpriteRenderer>().color = FloorplanerColors.HighlightedTurquoise;
        }
        else
        {
            UpdateColorHint();
        }
    }

	public void UpdateColorHint() {
        if (Selected != null && Selected == this)
            return;

		Debug.Log(name + " UpdateColorHint " + AdjacentWalls.Count);
		var gizmoTransform = transform.Find("Pillar_Mesh/PillarGizmo");

		// A node with zero or one wall is shown red; two or more walls get the normal colour.
		if(AdjacentWalls.Count < 2) {
            gizmoTransform.GetComponent<SpriteRenderer>().color = FloorplanerColors.Red;
        }
        else {
            gizmoTransform.GetComponent<SpriteRenderer>().color = FloorplanerColors.NormalNode;
        }
	}

	/// <summary>
	/// Keeps the first wall of each group of adjacent walls that join the same two end nodes and
	/// destroys the rest. With walls A and B both joining this node and X, A adds B to the list,
	/// and B is then skipped as an outer item, so only B is destroyed. Each wall is assumed to have
	/// at least two entries in AdjacentNodes.
	/// </summary>
	public void RemoveOverlappingWalls() {
		var walls = AdjacentWalls;
		var destroyWalls = new List<FloorplanerWall>();
		foreach(var adjcentWall in walls) {
			if(!destroyWalls.Contains(adjcentWall)) {
				foreach(var anotherAdjcentWall in walls) {
					if(!(anotherAdjcentWall == adjcentWall) && adjcentWall.AdjacentNodes.Contains(anotherAdjcentWall.AdjacentNodes[0]) && adjcentWall.AdjacentNodes.Contains(anotherAdjcentWall.AdjacentNodes[1])) {
						destroyWalls.Add(anotherAdjcentWall);
					}
				}
			}
		}
		// Walls are destroyed only after both scans are done, so the lists being enumerated are
		// not walked while walls are torn down.
		for(int i = destroyWalls.Count - 1; i >= 0; i--) {
			destroyWalls[i].OnGameObjectDestroy();
		}

	}

	/// <summary>
	/// Temporary parent used while an outside node slides between its two outside neighbours; it is
	/// destroyed in OnDestroy.
	/// </summary>
	public GameObject MovingRef;

	/// <summary>
	/// Turns the touch into a floor point at y 0 and takes off the grab offset. An outside node may
	/// be limited to a slide line, then each axis snaps to other nodes, and the optional FollowAxis
	/// projection applies last. The adjacent walls are then rebuilt. skipToSnap excludes one more
	/// node from snapping.
	/// </summary>
	public void Move(TouchObject touchRaycastHit, Node skipToSnap = null) {
		if(!wasMoved) {
			wasMoved = true;
		}
		if(this.offset == Vector3.zero) {
			this.offset = new Vector3(FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchRaycastHit.Touch.position).x - transform.position.x, 0, FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchRaycastHit.Touch.position).z - transform.position.z);
		}
		var p = new Vector3(FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchRaycastHit.Touch.position).x, 0, FloorplanerController.ActiveCameraController.CameraComponent.ScreenToWorldPoint(touchRaycastHit.Touch.position).z);
		p -= offset;

		// Despite their names these hold nodes: the far ends of this node's walls that belong to
		// Floorplaner.OutsideWall. The first one found goes to wallA and any later one overwrites
		// wallB, so exactly two outside walls are expected here.
		Node wallA = null, wallB = null;
		if(!(FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.OuterWall || FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.EditingOuter)) {		
		Debug.Log("Check PointIsBetweenOfLine");
			if(isOutside && Deleteable) {
			Debug.Log("PointIsBetweenOfLine");
				foreach (var wall in AdjacentWalls) {
					if(Floorplaner.Instance.OutsideWall.Contains(wall.gameObject)) {
						foreach (var adjcentWall in wall.AdjacentNodes) {
							if(adjcentWall.name != name) {
								if(wallA == null) {
									wallA = adjcentWall;
								}else{
									wallB = adjcentWall;
								}
							}
						}
					}
				}
				// If the point falls beyond either neighbour along their line, the frame is
				// dropped and the node stays where it was.
				if(!PointIsBetweenOfLine(p, wallA.transform.position, wallB.transform.position)) {
					return;
				}
				// Created on the first sliding frame: centred between the two neighbours, with its
				// right axis pointing from this node toward wallA. The node is then parented to
				// it.
				if(MovingRef == null) {
					MovingRef = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Scenes/StageCreator/Wall_Moving_Ref"));
					MovingRef.transform.position = (wallA.transform.position + wallB.transform.position) / 2;
					MovingRef.transform.right = (wallA.transform.position - transform.position).normalized;
					MovingRef.transform.localScale = new Vector3(1, 1, 1);
					transform.SetParent(MovingRef.transform);
				}
				// Only the local x is replaced. The node therefore moves along MovingRef's right
				// axis and keeps its sideways and vertical offset from that line; p then takes the
				// resulting world position.
				transform.localPosition = new Vector3(MovingRef.transform.InverseTransformPoint(p).x, transform.localPosition.y, transform.localPosition.z);
				p = transform.position;
			}
		}


		// All Node-tagged objects except this one are gathered again on every Move call.
		var foundNodes = new List<Node>();
		foreach(var nodeGameObject in GameObject.FindGameObjectsWithTag("Node")) {
			if (nodeGameObject != gameObject) {
				foundNodes.Add(nodeGameObject.GetComponent<Node>());	
			}
		}

		// Each axis snaps to the first node within 0.3 inch converted to world units. For example,
		// with a threshold of 0.1, p.x 2.04 and a node at x 2.0, p.x becomes 2.0. The search stops
		// once both axes have snapped.
		bool snappedX = false, snappedZ = false;
		foreach(var node in foundNodes) {
			if(node != this && node != wallA && node != wallB && node != skipToSnap) {				
				if(!snappedX && Mathf.Abs(p.x - node.transform.position.x) < UnitHelper.InchesToWorldUnits(0.3f,FloorplanerController.ActiveCameraController.CameraComponent)) {
					p = new Vector3(node.transform.position.x, p.y, p.z);
					snappedX = true;
				}
				if(!snappedZ && Mathf.Abs(p.z - node.transform.position.z) < UnitHelper.InchesToWorldUnits(0.3f,FloorplanerController.ActiveCameraController.CameraComponent)) {
					p = new Vector3(p.x, p.y, node.transform.position.z);
					snappedZ = true;
				}
				if(snappedX && snappedZ) break;
			}
		}
		if(FollowAxis != Vector3.zero) {
			if (FollowAxis.magnitude > 0.5f) {
				p = Math3d.ProjectPointOnLine(transform.position, FollowAxis, p);
			}
		}

		transform.position = p;
		// Wall lengths are recomputed before each wall is rebuilt at the new node position.
		foreach(FloorplanerWall wall in AdjacentWalls) {
			wall.CalculateWallLengths();
			wall.UpdateWall();
		}

	}

	/// <summary>
	/// True when currPoint's projection falls strictly between the two points. With point1 (0,0,0),
	/// point2 (10,0,0) and currPoint (4,0,3), d1 = -0.89 and d2 = -0.8, so the result is true.
	/// currPoint (12,0,0) gives d1 = 1, so false. A point equal to either end normalizes to zero,
	/// gives a dot of 0 and returns false.
	/// </summary>
	public bool PointIsBetweenOfLine(Vector3 currPoint, Vector3 point1, Vector3 point2) {
        var d1 = Vector3.Dot((point2 - point1).normalized, (currPoint - point2).normalized);
        if (d1 < 0) {
            var d2 = Vector3.Dot((point1 - point2).normalized, (currPoint - point1).normalized);
            return d2 < 0;
        }

        return false;
	}

	public bool TryMerge() {
		// A very small radius (0.02 inch on screen), so only nodes that are almost on top of each
		// other merge.
		var mergeRadius = UnitHelper.InchesToWorldUnits(0.02f, FloorplanerController.ActiveCameraController.CameraComponent);
        var result = Merge(mergeRadius);
        Debug.Log("TryMerge" + result);
        return result;
	}

	private bool Merge(float radius) {
		// Merges into the first other node whose collider overlaps the sphere and stops there; at
		// most one merge per call.
		foreach (var collider in Physics.OverlapSphere(transform.position, radius)) {
			var node = collider.GetComponent<Node>();
			if(node != null && node != this) {
				Merge(node);
                return true;
			}
		}

        return false;
	}

	/// <summary>
	/// Takes target's place. Walls the two nodes share are destroyed, since they would now run from
	/// this node to itself. Every other wall of target is rewired to point at this node, and
	/// Outside membership and isOutside move over from target. Destroy runs at the end of the
	/// frame, and by then the rewired walls no longer list target, so its OnDestroy has nothing to
	/// unlink from them.
	/// </summary>
	public void Merge(Node target) {
		//Move to merge target
		transform.position = target.transform.position;

		//Move adjacent Walls to merge target
		Action actions = null;
		foreach (var adjcentWall in target.AdjacentWalls) {
			if(AdjacentWalls.Contains(adjcentWall)) {
				var tempWall = adjcentWall;
				// Destruction is queued so the loop over target.AdjacentWalls ends before any wall
				// is torn down.
				actions += () => { tempWall.OnGameObjectDestroy(); };
			} else {
				int index = adjcentWall.AdjacentNodes.IndexOf(target);
				if(index != -1) {
					adjcentWall.AdjacentNodes[index] = this;
				}
				AdjacentWalls.Add(adjcentWall);
                adjcentWall.UpdateWall();
			}
		}
		if(actions != null) {
			actions();
		}
		if(Floorplaner.Instance.OutsideNode.Contains(target)) {
			Floorplaner.Instance.OutsideNode.Remove(target);
			if(!Floorplaner.Instance.OutsideNode.Contains(this)) {
				Floorplaner.Instance.OutsideNode.Add(this);
			}
		}
        isOutside = target.isOutside;

		//Destroy merge target
		Destroy(target.gameObject);

		// After rewiring, two walls may join the same pair of nodes; the duplicates are removed
		// before the walls are rebuilt.
		RemoveOverlappingWalls();
		UpdateAdjacentWalls();
	}

	/// <summary>
	/// Inserts this node into the nearest other wall within 0.03 inch. Returns false when no such
	/// wall exists or the nearest collider is not a usable wall. Nearness is measured to each
	/// wall's transform position, not to its surface.
	/// </summary>
	public bool DivideWall() {
		var divideRadius = UnitHelper.InchesToWorldUnits(0.03f, FloorplanerController.ActiveCameraController.CameraComponent);

		var wallsInRadius = new List<Collider>(Physics.OverlapSphere(transform.position, divideRadius));

		Action actionsWhileDestroy = null;
		foreach (var collider in wallsInRadius) {
			if(collider.GetComponent<FloorplanerWall>() == null) {
				// Removals are queued and run after the loop, because changing a List<T> during
				// foreach throws.
				actionsWhileDestroy += () => {					
					wallsInRadius.Remove(collider);
				};
			}
		}
		if(actionsWhileDestroy != null) {
			actionsWhileDestroy();
		}

		// The node's own walls are excluded so a node never splits a wall it already ends.
		foreach (var collider in AdjacentWalls) {
			foreach (var col in collider.GetComponents<Collider>()) {
				wallsInRadius.Remove(col);
			}
		}

		if(wallsInRadius.Count > 0) {
			Transform n = wallsInRadius[0].transform;
			foreach (var collider in wallsInRadius) {
				if(Vector3.Distance(collider.transform.position, transform.position) < Vector3.Distance(n.position, transform.position)) {
					n = collider.transform;
				}
			}
			//Stop dividing if smth went wrong with collider detection
			if(AdjacentWalls.Contains(n.GetComponent<FloorplanerWall>())) {
				return false;
			}
			if(n.GetComponent<FloorplanerWall>() == null) {
				return false;
			}
			// The node is placed on the wall's centre line (the line through its origin along its
			// right axis) and keeps its own height before FloorplanerWall.Divide takes over.
			var p = Math3d.ProjectPointOnLine(n.transform.position, n.transform.right, transform.position);
			transform.position = new Vector3(p.x, transform.position.y, p.z);
            n.GetComponent<FloorplanerWall>().Divide(this);
            return true;
		}
        return false;
	}

	public void UpdateAdjacentWalls() {
		foreach (FloorplanerWall wall in AdjacentWalls) {
			// The currently selected wall is left alone; every other adjacent wall is rebuilt, and
			// then the colour hint is refreshed.
			if(!(FloorplanerWall.Selected != null && FloorplanerWall.Selected == wall)) {
				wall.UpdateWall();
			}
		}
		UpdateColorHint();
	}

	#region ITouchHandler implementation

    /// <summary>
    /// Marks a node on the outer outline. It enables the slide-between-neighbours mode in Move and
    /// is handed over by Merge.
    /// </summary>
    public bool isOutside = false;

	/// <summary>
	/// Raises the tap event.
	/// </summary>
	public void OnTap() {
	}

	/// <summary>
	/// Raises the touch down event.
	/// </summary>
	/// <param name="touchObject">Touch object.</param>
	public void OnTouchDown(TouchObject touchObject) {
		
	}

	/// <summary>
	/// Raises the touch drag event.
	/// </summary>
	/// <param name="touchObject">Touch object.</param>
	public void OnTouchDrag(TouchObject touchObject) {
		// During the OuterWall step any drag selects this node and moves it.
		if(FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.OuterWall) {
			Select();
			Move(touchObject);
		}
		if(FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.EditingOuter || !isOutside || Deleteable) {
			// Selected is tested with Unity's object truthiness, so Move runs whenever any node is
			// selected; if that node is not this one, everything is deselected afterwards.
			if(Selected) {
				Move(touchObject);
			}

			if(this != Selected) {
				FloorplanerController.Instance.DeselectEverything();
			}
		}
	}

	/// <summary>
	/// Raises the touch drag end event.
	/// </summary>
	/// <param name="touchObject">Touch object.</param>
	public void OnTouchDragEnd(TouchObject touchObject) {
		// Cleared first so the next drag takes a new grab offset.
		offset = Vector3.zero;
		if(FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.OuterWall) {
			return;
		}
		if(wasMoved) {			
			var radius = UnitHelper.InchesToWorldUnits(0.03f, FloorplanerController.ActiveCameraController.CameraComponent);

			// Every other node inside 0.03 inch is merged in, not only the first one found, and
			// each merge resets selection and the NodesCreated list.
			foreach (var collider in Physics.OverlapSphere(transform.position, radius)) {
				var node = collider.GetComponent<Node>();
				
				if(node != null && node != this) {
					Merge(node);
					FloorplanerController.Instance.DeselectEverything();
					Floorplaner.Instance.NodesCreated.Clear();
                }
            }

			radius = UnitHelper.InchesToWorldUnits(0.03f, FloorplanerController.ActiveCameraController.CameraComponent);
			
			// The overlap results are copied into a list, and the loop breaks after the first wall
			// that is not already adjacent, so DivideWall runs at most once per drag end.
			foreach(var collider in new List<Collider>(Physics.OverlapSphere(transform.position, radius))) {				
				if(collider.GetComponent<FloorplanerWall>() != null && !(AdjacentWalls.Contains(collider.GetComponent<FloorplanerWall>()))) {
					DivideWall();
					FloorplanerController.Instance.DeselectEverything();
					Floorplaner.Instance.NodesCreated.Clear();
					break;
				}
				
			}
			Floorplaner.Instance.NodesCreated.Clear();
		}
		wasMoved = false;
	}

	/// <summary>
	/// Raises the touch up event.
	/// </summary>
	/// <param name="touchObject">Touch object.</param>
	public void OnTouchUp(TouchObject touchObject) {

	}

	/// <summary>
	/// Raises the two touch event.
	/// </summary>
	/// <param name="touchObjects">Touch objects.</param>
	public void OnTwoTouch(TouchObject[] touchObjects) {

	}

    #endregion



	/// <summary>
	/// Removes a node with no walls. In delete mode, a node between two walls whose headings match
	/// modulo 180 (whole degrees) is dissolved through Delete. For example, 90 and 270 both give
	/// 90, and those walls join into one.
	/// </summary>
	public void TryDestroy () {
		if(AdjacentWalls.Count == 0) {
			Destroy(gameObject);
		}

		if (AdjacentWalls.Count == 2 && FloorplanerController.Instance.DeleteMode) {
			Debug.Log(Mathf.RoundToInt(Mathf.Abs(AdjacentWalls[0].transform.eulerAngles.y)) % 180);
			Debug.Log(Mathf.RoundToInt(Mathf.Abs(AdjacentWalls[1].transform.eulerAngles.y)) % 180);
			if (Mathf.RoundToInt(Mathf.Abs(AdjacentWalls[0].transform.eulerAngles.y)) % 180 == Mathf.RoundToInt(Mathf.Abs(AdjacentWalls[1].transform.eulerAngles.y)) % 180) {
				Delete();
			}
		}
	}
	
	/// <summary>
	/// Unlinks this node from each wall that still lists it and from both Floorplaner lists, drops
	/// any selection, and disposes of MovingRef.
	/// </summary>
	void OnDestroy(){
		foreach (var adjcentWall in AdjacentWalls) {
			adjcentWall.AdjacentNodes.Remove(this);
		}
		Floorplaner.Instance.AllNodes.Remove(this);
		Floorplaner.Instance.NodesCreated.Remove(this);
		Deselect();
		if(MovingRef != null) {			
			Destroy(MovingRef.gameObject);
		}

	}
	//enable occlusion
	public void MergeAdjacentWallsVertices(bool final = false)
	{
		// Does nothing unless final is true, the object is active and at least two walls meet
		// here. More than two walls get their ends squared off, two walls with matching headings
		// get the prefab mesh back, and two angled walls are mitred.
		if (!final)
		{
			return;
		}
		if (!gameObject.activeSelf)
		{
			return;
		}
		if (AdjacentWalls.Count < 2)
		{
			return; //if smth wrong return
		}
		if (AdjacentWalls.Count != 2) {
			// Each wall's end at this node is pushed out to local x -0.5 (node at index 0) or 0.5
			// (index 1), the edge of the wall's unit-length local mesh.
			for (int i = 0; i < AdjacentWalls.Count; i++) {
				int nodeIndex = AdjacentWalls[i].AdjacentNodes.IndexOf (this);
				Vector3[] vertices = AdjacentWalls [i].GetComponentInChildren<MeshFilter> ().mesh.vertices;
				if(nodeIndex == 0) {	
					for (int var = 0; var < vertices.Length; ++var) {
						if (vertices[var].x < 0) {
							vertices [var] = new Vector3 (-0.5f, vertices[var].y, vertices [var].z);
						}
					}
				}
				if(nodeIndex == 1) {
					for (int var = 0; var < vertices.Length; ++var) {
						if(vertices[var].x > 0) {
							vertices [var] = new Vector3 (0.5f, vertices[var].y, vertices [var].z);
						}
					}
				}
				AdjacentWalls [i].GetComponentInChildren<MeshFilter> ().mesh.vertices = vertices;
				var v = vertices;
				var vert = new List<Vector3> ();
				for (int var = 0; var < v.Length; ++var) {
					if (!vert.Contains (v [var])) {
						vert.Add (v [var]);
					}
				}
				// Assumes at least eight distinct corner positions. The slot bits are x>0 = 1, z<0
				// = 2, y<0 = 4, so loc[0] and loc[1] are the two ends of the top positive-z side
				// and loc[2] and loc[3] the top negative-z side.
				var loc = new Vector3[8];
				for (int var = 0; var < 8; ++var) {
					int index = 0;
					if (vert [var].x > 0) {
						index++;
					}
					if (vert [var].z < 0) {
						index += 2;
					}
					if (vert [var].y < 0) {
						index += 4;
					}
					loc [index] = vert [var];
				}
				AdjacentWalls[i].Lengths[0] = Vector3.Distance (AdjacentWalls[i].transform.TransformPoint (loc [0]), AdjacentWalls[i].transform.TransformPoint (loc [1]));
				AdjacentWalls[i].Lengths[1] = Vector3.Distance (AdjacentWalls[i].transform.TransformPoint (loc [2]), AdjacentWalls[i].transform.TransformPoint (loc [3]));
				Vector3 f = AdjacentWalls[i].transform.localScale;
				Vector3 b = AdjacentWalls[i].transform.localScale;
				// The side centres keep y from the wall's local scale and take x and z from the
				// midpoints of each side's two top corners.
				f = new Vector3 ((loc [0].x + loc [1].x) / 2, f.y, (loc [0].z + loc [1].z) / 2);
				b = new Vector3 ((loc [2].x + loc [3].x) / 2, b.y, (loc [2].z + loc [3].z) / 2);
				AdjacentWalls[i].SideCenters[0] = f;
				AdjacentWalls[i].SideCenters[1] = b;
				AdjacentWalls[i].UpdateMeasure();
			}
			return;
		}
		// Headings truncated to whole degrees and compared modulo 180. Matching walls have no
		// corner to mitre, so both meshes, their colliders and their bounds are reset to the
		// prefab wall's vertices.
		if ((int)AdjacentWalls [0].transform.eulerAngles.y % 180 == (int)AdjacentWalls [1].transform.eulerAngles.y % 180) {
			var aref = new List<Vector3>();
			aref.AddRange((Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab") as GameObject).GetComponentInChildren<MeshFilter> ().sharedMesh.vertices);
			AdjacentWalls [0].transform.GetComponentInChildren<MeshFilter>().mesh.vertices = aref.ToArray();
			AdjacentWalls [0].transform.GetComponentInChildren<MeshCollider>().sharedMesh = AdjacentWalls [0].transform.GetComponentInChildren<MeshFilter>().mesh;
			AdjacentWalls [0].transform.GetComponentInChildren<MeshFilter> ().mesh.RecalculateBounds ();
			AdjacentWalls [1].transform.GetComponentInChildren<MeshFilter>().mesh.vertices = aref.ToArray();
			AdjacentWalls [1].transform.GetComponentInChildren<MeshCollider>().sharedMesh = AdjacentWalls [1].transform.GetComponentInChildren<MeshFilter>().mesh;
			AdjacentWalls [1].transform.GetComponentInChildren<MeshFilter> ().mesh.RecalculateBounds ();
			return;
		}
		var vertz = new List<List<Vector3>>();
		var vertics = new List<List<Vector3>>();
		var vert2s = new List<List<Vector3>>();
		var positions = new List<Vector3>();
		var refs = new List<Transform>();
		// For each wall, a temporary reference sits one unit above the wall origin, with right
		// pointing toward this node. The distinct world corners are sorted into eight slots: bit 0
		// is the side (the z test is flipped for wall 1 so that matching sides share a slot), bit
		// 1 is below the reference, and bit 2 is the end away from the node. Slots 0 to 3 are
		// therefore the corners at this node.
		for (int wall = 0; wall < 2; ++wall) {
			vertz.Add(new List<Vector3>());
			vertics.Add (new List<Vector3>());
			vert2s.Add(new List<Vector3>(new Vector3[8]));
			var r = new GameObject ("ref..").transform;
			r.position = AdjacentWalls[wall].transform.position + Vector3.up * 1;
			r.up = Vector3.up;
			r.right = (transform.position - AdjacentWalls [wall].transform.position).normalized;
			refs.Add (r);
			vertz[wall].AddRange(AdjacentWalls[wall].transform.GetComponentInChildren<MeshFilter> ().mesh.vertices);
			for (int var = 0; var < vertz [wall].Count; ++var) {
				vertz [wall] [var] = AdjacentWalls[wall].transform.TransformPoint (vertz [wall] [var]);
			}
			for (int var = 0; var < vertz[wall].Count; ++var) {
				if (!vertics [wall].Contains (vertz [wall] [var])) {
					vertics [wall].Add (vertz [wall] [var]);
				}
			}
			for (int var = 0; var < vertics[wall].Count; ++var) {
				int index = 0;
				if(wall == 0 && r.InverseTransformPoint(vertics[wall][var]).z < 0) {
					index++;
				}
				if(wall == 1 && r.InverseTransformPoint(vertics[wall][var]).z > 0) {
					index++;
				}
				if(r.InverseTransformPoint(vertics[wall][var]).y < 0) {
					index += 2;
				}
				if(r.InverseTransformPoint(vertics[wall][var]).x < 0) {
					index += 4;
				}
				vert2s[wall][index] = vertics[wall][var];
			}
		}
		// Each near corner moves to where its edge, running along its wall's right axis, comes
		// closest to the matching edge of the other wall; that point is the miter point. If a
		// miter point lies behind either wall's origin, as seen from the node, the joint is
		// abandoned and the references are removed.
		for(int i = 0; i < 4; i++) {
			Vector3 p1;
			Vector3 p2;
			Math3d.ClosestPointsOnTwoLines(out p1, out p2, vert2s[0][i], AdjacentWalls[0].transform.right, vert2s[1][i], AdjacentWalls[1].transform.right);
			positions.Add(p1);
			if(refs[0].InverseTransformPoint(p1).x < 0 || refs[1].InverseTransformPoint(p1).x < 0) {
				for(int i1 = 0; i1 < refs.Count; ++i1) {
					Destroy(refs[i1].gameObject);
				}
				return;
			}
		}
		// Vertices found in slots 0 to 3 are replaced by their miter points; all vertices go back
		// into the wall's local space.
		for (int wall= 0; wall < 2; ++wall) {
			for (int var = 0; var < vertz[wall].Count; ++var) {
				int dindex = vert2s[wall].IndexOf (vertz [wall] [var]);
				if(dindex == -1 || dindex > 3) {
					vertz[wall][var] = AdjacentWalls[wall].transform.InverseTransformPoint(vertz[wall][var]);
				}else{
					vertz [wall] [var] = AdjacentWalls[wall].transform.InverseTransformPoint(positions[dindex]);
				}
			}
			var localFPosition = AdjacentWalls [wall].OcclusionTransform.Find ("Front").position;
			var localBPosition = AdjacentWalls [wall].OcclusionTransform.Find ("Back").position;
			float wallfthickness, wallbthickness;
			// Which miter point pairs with far corner 4 or 5 depends on the side of the wall that
			// positions[0] lies on. Each "thickness" is the world distance from a miter point to
			// the far corner on the same side, and each occlusion strip is centred on that side
			// and scaled to it.
			if (AdjacentWalls[wall].transform.InverseTransformPoint (positions[0]).z > 0) {
				wallfthickness = (Vector3.Distance (positions [0], vert2s [wall] [4])) ; 
				wallbthickness = (Vector3.Distance (positions [1], vert2s [wall] [5])) ; 
				localFPosition = new Vector3 ((positions [0].x + vert2s [wall] [4].x) / 2, localFPosition.y, (positions [0].z + vert2s [wall] [4].z) / 2);
				localBPosition = new Vector3 ((positions [1].x + vert2s [wall] [5].x) / 2, localBPosition.y, (positions [1].z + vert2s [wall] [5].z) / 2);
				AdjacentWalls[wall].OcclusionTransform.Find("Front").localScale = new Vector3(wallfthickness/AdjacentWalls[wall].transform.localScale.x, 1, 1);
				AdjacentWalls[wall].OcclusionTransform.Find("Back").localScale = new Vector3(wallbthickness/AdjacentWalls[wall].transform.localScale.x, 1, 1);
				AdjacentWalls [wall].OcclusionTransform.Find ("Front").position = localFPosition;
				AdjacentWalls [wall].OcclusionTransform.Find ("Back").position = localBPosition;
				var fposition = AdjacentWalls [wall].OcclusionTransform.Find("Front").localPosition;
				var bposition = AdjacentWalls [wall].OcclusionTransform.Find("Back").localPosition;
			} else {
				wallfthickness = (Vector3.Distance (positions [1], vert2s [wall] [5])); 
				wallbthickness = (Vector3.Distance (positions [0], vert2s [wall] [4])); 
				localFPosition = new Vector3 ((positions [1].x + vert2s [wall] [5].x) / 2, localFPosition.y, (positions [1].z + vert2s [wall] [5].z) / 2);
				localBPosition = new Vector3 ((positions [0].x + vert2s [wall] [4].x) / 2, localBPosition.y, (positions [0].z + vert2s [wall] [4].z) / 2);
				AdjacentWalls[wall].OcclusionTransform.Find("Front").localScale = new Vector3(wallfthickness/AdjacentWalls[wall].transform.localScale.x, 1, 1);
				AdjacentWalls[wall].OcclusionTransform.Find("Back").localScale = new Vector3(wallbthickness/AdjacentWalls[wall].transform.localScale.x, 1, 1);
				AdjacentWalls [wall].OcclusionTransform.Find ("Front").position = localFPosition;
				AdjacentWalls [wall].OcclusionTransform.Find ("Back").position = localBPosition;
				var fposition = AdjacentWalls [wall].OcclusionTransform.Find("Front").localPosition;
				var bposition = AdjacentWalls [wall].OcclusionTransform.Find("Back").localPosition;
			}
			// The collider is given the changed mesh again and the bounds are recalculated, so
			// hits and culling follow the mitred shape.
			AdjacentWalls [wall].transform.GetComponentInChildren<MeshFilter> ().mesh.vertices = vertz[wall].ToArray();
			AdjacentWalls [wall].transform.GetComponentInChildren<MeshCollider> ().sharedMesh = AdjacentWalls [wall].transform.GetComponentInChildren<MeshFilter> ().mesh;
			AdjacentWalls [wall].transform.GetComponentInChildren<MeshFilter> ().mesh.RecalculateBounds ();
			// The baseboard spans the longer side and is centred on the new mesh bounds; its own
			// height is kept.
			var scale = AdjacentWalls [wall].transform.Find ("Mesh/BaseBoard").localScale;
			scale = new Vector3 ((wallfthickness > wallbthickness ? wallfthickness : wallbthickness)/AdjacentWalls [wall].transform.localScale.x, scale.y, scale.z);
			AdjacentWalls [wall].transform.Find ("Mesh/BaseBoard").localScale = scale;
			var position = AdjacentWalls [wall].transform.GetComponentInChildren<MeshFilter> ().mesh.bounds.center;
			position = new Vector3 (position.x, AdjacentWalls [wall].transform.Find ("Mesh/BaseBoard").localPosition.y, position.z);
			AdjacentWalls [wall].transform.Find ("Mesh/BaseBoard").localPosition = position;
			AdjacentWalls [wall].Lengths[0] = wallfthickness;
			AdjacentWalls [wall].Lengths[1] = wallbthickness;
			AdjacentWalls [wall].SideCenters[0] = AdjacentWalls[wall].transform.InverseTransformPoint(localFPosition);
			AdjacentWalls [wall].SideCenters[1] = AdjacentWalls[wall].transform.InverseTransformPoint(localBPosition);
		}
		{
			int count = refs.Count;
			for (int var = 0; var < count; ++var) {
				Destroy (refs [var].gameObject);
			}
		}
	}

	public void Delete(bool needSave = true) {
		// Only a node with at most two walls can be deleted.
		if(AdjacentWalls.Count > 2) {
			return;
		}

		if(Floorplaner.Instance.NodesCreated.Contains(this)) {
			Floorplaner.Instance.NodesCreated.Remove(this);
		}

		// A dead-end node takes its only wall with it.
		if(AdjacentWalls.Count == 1) {
			AdjacentWalls[0].OnGameObjectDestroy();
		}

		if(AdjacentWalls.Count == 2) {
			if(AdjacentWalls[0] == null || AdjacentWalls[1] == null) {
                return;
            }

			// Joins the two walls. Wall 1 gets wall 0's remaining node, and that node takes wall
			// 1. For A–this–B, wall 1's nodes go from [this, B] to [B, A]. Wall 0's openings move
			// to wall 1, which takes the thicker of the two thicknesses, and wall 0 is destroyed.
			AdjacentWalls[0].AdjacentNodes.Remove (this);
			AdjacentWalls[1].AdjacentNodes.Remove (this);
			AdjacentWalls[1].AdjacentNodes.Add(AdjacentWalls[0].AdjacentNodes[0]);
			var adjNode = AdjacentWalls[0].AdjacentNodes[0];
			adjNode.AdjacentWalls.Add(AdjacentWalls[1]);
			foreach (FloorplanerWallOpening openning in AdjacentWalls[0].WallOpenings) {
				openning.ParentWall = null;
				openning.SetParentWall(AdjacentWalls[1]);
			}
			float t0 = AdjacentWalls [0].Thickness;
			float t1 = AdjacentWalls [1].Thickness;
			float tNew = Math.Max (t0, t1);
			AdjacentWalls[0].WallOpenings.Clear();
			AdjacentWalls[1].UpdateWall();
			AdjacentWalls[1].SetThickness(tNew);
			AdjacentWalls[1].CalculateWallLengths();

			AdjacentWalls[0].OnGameObjectDestroy();
		}
            Destroy(gameObject);
	}
	/// <summary>
	/// Moves only in the floor plane; height is kept.
	/// </summary>
	public void MoveTo (Vector3 pos)
	{
		this.transform.position = new Vector3 (pos.x, transform.position.y, pos.z);
	}

	#region Vertices2D functions

	/// <summary>
	/// A coroutine that never yields mid-way, so it runs to completion on its first step. It writes
	/// this node's two corners for each wall into Vertices2D[nodeIndex] and Vertices2D[2 +
	/// nodeIndex] as world x/z pairs. It handles a non-corner joint and a mitred corner separately,
	/// and it does not change any mesh.
	/// </summary>
	public IEnumerator SetAdjacentWallsVertices2D(int nodeIndex) {
		if(AdjacentWalls.Count != 2 || (AdjacentWalls.Count == 2 && (int)AdjacentWalls[0].transform.eulerAngles.y % 180 == (int)AdjacentWalls[1].transform.eulerAngles.y % 180)) {
			for (int i = 0; i < AdjacentWalls.Count; i++) {
				var v = new List<Vector3>();
				var vert = new List<Vector3> ();
				var localV = new List<Vector3>(new Vector3[8]);

				// The reference object is one unit above the wall origin and faces this node, the
				// same frame MergeAdjacentWallsVertices uses.
				Transform r = new GameObject ("ref1").transform;
				r.position = AdjacentWalls[i].transform.position + Vector3.up * 1;
				r.up = Vector3.up;
				r.right = (transform.position - AdjacentWalls [i].transform.position).normalized;
				
				// Two collinear walls use the prefab's unmitred vertices, so any earlier miter
				// does not carry over; other counts use the current mesh.
				if(AdjacentWalls.Count == 2) {
				v.AddRange((Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab") as GameObject).GetComponentInChildren<MeshFilter> ().sharedMesh.vertices);
				}else{
				v.AddRange(AdjacentWalls[i].transform.GetComponentInChildren<MeshFilter> ().mesh.vertices);
				}
				for (int j = 0; j < v.Count; j++) {
					v [j] = AdjacentWalls[i].transform.TransformPoint (v [j]);
				}
				for (int var = 0; var < v.Count; var++) {
					if (!vert.Contains (v [var])) {
						vert.Add (v [var]);
					}
				}
				for (int var = 0; var < vert.Count; var++) {
					int index = 0;
					
					// Either branch sets bit 0 for vertices on the reference's positive z side,
					// bit 1 marks vertices below the reference and bit 2 the far end. Slots 0 and
					// 1 are therefore the two upper corners at this node.
					if(r.InverseTransformPoint(AdjacentWalls[i].transform.forward).z > 0 && r.InverseTransformPoint(vert[var]).z > 0) {
						index++;
					}else if(r.InverseTransformPoint(AdjacentWalls[i].transform.forward).z < 0 && r.InverseTransformPoint(vert[var]).z > 0) {
						index++;
					}
					if(r.InverseTransformPoint(vert[var]).y < 0) {
						index += 2;
					}
					if(r.InverseTransformPoint(vert[var]).x < 0) {
						index += 4;
					}
					localV[index] = vert[var];
				}
				AdjacentWalls [i].Vertices2D [nodeIndex] = new Vector2 (localV [0].x, localV [0].z);
				AdjacentWalls [i].Vertices2D [2 + nodeIndex] = new Vector2 (localV [1].x, localV [1].z);
				GameObject.Destroy(r.gameObject);
			}			
			yield break;
		}
		// Two walls at an angle: the same slotting and closest-point miter as
		// MergeAdjacentWallsVertices, but the results go to Vertices2D and SideCenters only.
		var vertz = new List<List<Vector3>>();
		var vertics = new List<List<Vector3>>();
		var vert2s = new List<List<Vector3>>();
		var positions = new List<Vector3>();
		var refs = new List<Transform>();
		for (int wall = 0; wall < 2; ++wall) {
			vertz.Add(new List<Vector3>());
			vertics.Add (new List<Vector3>());
			vert2s.Add(new List<Vector3>(new Vector3[8]));
			var r = new GameObject ("ref2").transform;
			r.position = AdjacentWalls[wall].transform.position + Vector3.up * 1;
			r.up = Vector3.up;
			r.right = (transform.position - AdjacentWalls [wall].transform.position).normalized;
			refs.Add (r);
			r.tag = "Useless";
			if(AdjacentWalls[0].transform.eulerAngles.y % 180 == AdjacentWalls[1].transform.eulerAngles.y % 180) {
				vertz[wall].AddRange((Resources.Load("Prefabs/Scenes/StageCreator/Wall_Prefab") as GameObject).GetComponentInChildren<MeshFilter> ().sharedMesh.vertices);
			}else{			
				vertz[wall].AddRange(AdjacentWalls[wall].transform.GetComponentInChildren<MeshFilter> ().mesh.vertices);
			}						
			for (int var = 0; var < vertz [wall].Count; ++var) {
				vertz [wall] [var] = AdjacentWalls[wall].transform.TransformPoint (vertz [wall] [var]);
			}
			for (int var = 0; var < vertz[wall].Count; ++var) {
				if (!vertics [wall].Contains (vertz [wall] [var])) {
					vertics [wall].Add (vertz [wall] [var]);
				}
			}
			for (int var = 0; var < vertics[wall].Count; ++var) {
				int index = 0;
				if(wall == 0 && r.InverseTransformPoint(vertics[wall][var]).z < 0) {
					index++;
				}
				if(wall == 1 && r.InverseTransformPoint(vertics[wall][var]).z > 0) {
					index++;
				}
				if(r.InverseTransformPoint(vertics[wall][var]).y < 0) {
					index += 2;
				}
				if(r.InverseTransformPoint(vertics[wall][var]).x < 0) {
					index += 4;
				}
				vert2s[wall][index] = vertics[wall][var];
			}
			// Unity's Destroy takes effect at the end of the frame, and this coroutine does not
			// yield in between, so the reference can still be used in the miter check below.
			Destroy(r.gameObject);
		}
		for(int i = 0; i < 4; i++) {
			Vector3 p1;
			Vector3 p2;
			Math3d.ClosestPointsOnTwoLines(out p1, out p2, vert2s[0][i], AdjacentWalls[0].transform.right, vert2s[1][i], AdjacentWalls[1].transform.right);
			positions.Add(p1);
			// A miter point behind either wall origin ends the routine, leaving Vertices2D and
			// SideCenters as they were.
			if(refs[0].InverseTransformPoint(p1).x < 0 || refs[1].InverseTransformPoint(p1).x < 0) {
				yield break;
			}
		}
		for (int wall= 0; wall < 2; ++wall) {

			for (int var = 0; var < vertz[wall].Count; ++var) {
				int dindex = vert2s[wall].IndexOf (vertz [wall] [var]);
				if(dindex == -1 || dindex > 3) {
					vertz[wall][var] = AdjacentWalls[wall].transform.InverseTransformPoint(vertz[wall][var]);
				}else{
					vertz [wall] [var] = AdjacentWalls[wall].transform.InverseTransformPoint(positions[dindex]);
				}
			}
			var localFPosition = AdjacentWalls [wall].OcclusionTransform.Find ("Front").position;
			var localBPosition = AdjacentWalls [wall].OcclusionTransform.Find ("Back").position;
			// The miter point on the wall's positive local z side goes to Vertices2D[nodeIndex]
			// and the other to Vertices2D[2 + nodeIndex]. The side centres are the midpoints from
			// each miter point to its far corner.
			if (AdjacentWalls[wall].transform.InverseTransformPoint (positions[0]).z > 0) {
				AdjacentWalls[wall].Vertices2D[nodeIndex] = new Vector2(positions [0].x, positions[0].z);
				AdjacentWalls[wall].Vertices2D[2 + nodeIndex] = new Vector2(positions[1].x, positions[1].z);
				localFPosition = new Vector3 ((positions [0].x + vert2s [wall] [4].x) / 2, localFPosition.y, (positions [0].z + vert2s [wall] [4].z) / 2);
				localBPosition = new Vector3 ((positions [1].x + vert2s [wall] [5].x) / 2, localBPosition.y, (positions [1].z + vert2s [wall] [5].z) / 2);
			} else {
				AdjacentWalls[wall].Vertices2D[nodeIndex] = new Vector2(positions [1].x, positions[1].z);
				AdjacentWalls[wall].Vertices2D[2 + nodeIndex] = new Vector2(positions[0].x, positions[0].z);
				localFPosition = new Vector3 ((positions [1].x + vert2s [wall] [5].x) / 2, localFPosition.y, (positions [1].z + vert2s [wall] [5].z) / 2);
				localBPosition = new Vector3 ((positions [0].x + vert2s [wall] [4].x) / 2, localBPosition.y, (positions [0].z + vert2s [wall] [4].z) / 2);
			}
			AdjacentWalls[wall].SideCenters[0] = AdjacentWalls[wall].transform.InverseTransformPoint(localFPosition);
			AdjacentWalls[wall].SideCenters[1] = AdjacentWalls[wall].transform.InverseTransformPoint(localBPosition);
		}
		{
			int count = refs.Count;
			for (int var = 0; var < count; ++var) {
				Destroy (refs [var].gameObject);
			}
		}


		yield break;
		
	}
	#endregion
}
