/*
 * A Room subtype that places and replaces three bathroom fixtures (tub, toilet and basin) by
 * raycasting against the wall and floor layers. SetupDefaultBathroom builds a first layout
 * starting from the door. It casts across the room to the opposite wall and places the basin
 * there. It then places the toilet toward the side with more measured space and the tub beyond it,
 * retrying the tub near the toilet if the first attempt fails. The ApplyFeatureFurniture overloads
 * swap or move one fixture and attach a single horizontal drag handle. SetNewFurniture
 * instantiates each fixture under a shared parent and destroys the instance it replaces.
 */
using System.Collections.Generic;
using UnityEngine;
public class Bathroom : Room
{
    /// <summary>
    /// These fields hold the current scene instance for each fixture slot; SetNewFurniture replaces
    /// them through its ref parameter.
    /// </summary>
    public GameObject Tub;
    public GameObject Toilet;
    public GameObject Basin;
    RaycastHit Hit;
    public Bathroom(int roomType, string roomName, List<Floor> floorList,
        List<Wall> wallList, List<Ceiling> ceilingList, List<Room> currentRoomListToNaming, string Extra) :
        base(roomType, roomName, floorList, wallList, ceilingList, currentRoomListToNaming, Extra)
    {
        Debug.Log("Set Bathroom");

    }
    /// <summary>
    /// Builds the default layout using three temporary marker objects, destroys them at the end,
    /// then sets FirstTimeSetuped. The layer masks are raw bit values: 256 selects layer 8 and 1024
    /// selects layer 10. If no wall is a door wall, the entry marker stays at the world origin
    /// facing world forward.
    /// </summary>
    public void SetupDefaultBathroom(GameObject tub, GameObject toilet, GameObject basin)
    {
        LayerMask groundlayer = 256;
        LayerMask wallandfloorlayer = 1024;
        GameObject entryReferencePoint = new GameObject("enterdoor");
        GameObject opSideWallReferencePoint = new GameObject("opSideWallref");
        GameObject rareReferencePoint = new GameObject("freeref");
        // If several walls are door walls, the last one in the list wins.
        foreach (Wall wall in GetWallList())
        {
            if (wall.isDoorWall)
            {
                entryReferencePoint.transform.position = wall.Door.transform.position;
                // Aligning the marker with the door wall's hit normal makes the next ray cross the
                // room away from the door.
                entryReferencePoint.transform.forward = wall.HitData.normal;
            }
        }
        if (Physics.Raycast(entryReferencePoint.transform.position, entryReferencePoint.transform.forward, out RaycastHit Hit, Mathf.Infinity, wallandfloorlayer))
        {
            Debug.Log("Get opside wall " + Hit.transform.name);
            opSideWallReferencePoint.transform.position = Hit.point;
            opSideWallReferencePoint.transform.forward = Hit.normal;
            // Moves the basin marker 0.3 units opposite the opposite wall's normal before the
            // downward floor ray.
            opSideWallReferencePoint.transform.Translate(-opSideWallReferencePoint.transform.forward * .3f, Space.World);
            rareReferencePoint.transform.position = Hit.point;
            rareReferencePoint.transform.forward = Hit.normal;

        }
        else
        {
            Debug.Log("Can't find opside wall ");
        }
        // The basin goes where a downward ray from this marker meets the ground layer. If the
        // opposite wall was not found, the marker is still at the origin.
        if (Physics.Raycast(opSideWallReferencePoint.transform.position, -opSideWallReferencePoint.transform.up, out RaycastHit Hit2, Mathf.Infinity, groundlayer))
        {
            Debug.Log("Get floor " + Hit2.transform.name);
            SetNewFurniture(ref Basin, basin, Hit2);
            Debug.Log("now Basin is " + basin.name);
        }
        else
        {
            Debug.LogError(" Basin design ERROR " + basin.name);
        }
        // Stores the free distance along the marker's +right in leftDistance and along its -right
        // in rightDistance. If either ray misses, its value stays 0.
        float leftDistance = 0, rightDistance = 0;
        if (Physics.Raycast(opSideWallReferencePoint.transform.position, opSideWallReferencePoint.transform.right, out RaycastHit Hit4, Mathf.Infinity, wallandfloorlayer))
        {
            Debug.Log("right have space - " + Hit4.distance);
            leftDistance = Hit4.distance;
        }
        if (Physics.Raycast(opSideWallReferencePoint.transform.position, -opSideWallReferencePoint.transform.right, out RaycastHit Hit5, Mathf.Infinity, wallandfloorlayer))
        {
            Debug.Log("left have space - " + Hit5.distance);
            rightDistance = Hit5.distance;
        }
        bool isLeftSite = false;
        // For example, a +right distance of 2.0 and a -right distance of 1.2 take the first
        // branch, moving the toilet marker 0.75 units along -right. Equal distances take the else
        // branch and set isLeftSite.
        if (leftDistance > rightDistance)
        {
            rareReferencePoint.transform.Translate(-opSideWallReferencePoint.transform.right * .75f, Space.World);
        }
        else
        {
            isLeftSite = true;
            rareReferencePoint.transform.Translate(opSideWallReferencePoint.transform.right * .75f, Space.World);

        }
        // Next, the marker moves 0.5 units opposite the wall normal before the downward ray for
        // the toilet.
        rareReferencePoint.transform.Translate(-opSideWallReferencePoint.transform.forward * 0.5f, Space.World);
        if (Physics.Raycast(rareReferencePoint.transform.position, -rareReferencePoint.transform.up, out RaycastHit Hit6, Mathf.Infinity, groundlayer))
        {
            Debug.Log("Get floor " + Hit6.transform.name);
            SetNewFurniture(ref Toilet, toilet, Hit6);
            Debug.Log("now Toilet is " + toilet.name);
        }
        else
        {
            Debug.LogError(" Toilet design ERROR " + basin.name);
        }
        // The tub marker shifts 1 unit further only when at least 1.2 units of clear space remain
        // on the chosen side; for example, 1.5 shifts it, while 1.1 leaves it at the toilet's
        // spot.
        if (isLeftSite)
        {
            if (Physics.Raycast(rareReferencePoint.transform.position, rareReferencePoint.transform.right, out RaycastHit Hit7, Mathf.Infinity, wallandfloorlayer))
            {
                Debug.Log("after Toilet right space " + Hit7.distance);
                if (Hit7.distance >= 1.2f)
                {
                    rareReferencePoint.transform.Translate(rareReferencePoint.transform.right * 1f, Space.World);
                }
            }
        }
        else
        {
            if (Physics.Raycast(rareReferencePoint.transform.position, -rareReferencePoint.transform.right, out RaycastHit Hit8, Mathf.Infinity, wallandfloorlayer))
            {
                Debug.Log("after Toilet left space " + Hit8.distance);
                if (Hit8.distance >= 1.2f)
                {
                    rareReferencePoint.transform.Translate(-rareReferencePoint.transform.right * 1f, Space.World);
                }
            }
        }
        if (Physics.Raycast(rareReferencePoint.transform.position, -rareReferencePoint.transform.up, out RaycastHit Hit9, Mathf.Infinity, groundlayer))
        {
            Debug.Log("Get floor " + Hit9.transform.name);
            SetNewFurniture(ref Tub, tub, Hit9);
            Debug.Log("now Tub is " + tub.name);
        }
        else
        {
            Debug.LogError(" Tub design ERROR " + tub.name);

        }
        // Fallback when the tub was not placed but the toilet exists. The marker starts 1 unit
        // high above the toilet. If the wall along the marker's forward is at least 1.2 units
        // away, it moves 90% of that distance opposite forward; for example, 2.0 units away moves
        // it 1.8.
        if (!Tub && Toilet)
        {
            Debug.Log("place Tub fail");
            rareReferencePoint.transform.position = new Vector3(Toilet.transform.position.x,1f,Toilet.transform.position.z);
            // ray check
            if (Physics.Raycast(rareReferencePoint.transform.position, rareReferencePoint.transform.forward, out RaycastHit Hit10, Mathf.Infinity, wallandfloorlayer))
            {
                Debug.Log("after Toilet left space " + Hit10.distance);
                if (Hit10.distance >= 1.2f)
                {
                    rareReferencePoint.transform.Translate(-rareReferencePoint.transform.forward* (Hit10.distance*.9f), Space.World);
                }
            }
            if (Physics.Raycast(rareReferencePoint.transform.position, -rareReferencePoint.transform.up, out RaycastHit Hit11, Mathf.Infinity, groundlayer))
            {
                Debug.Log("Get floor " + Hit11.transform.name);
                SetNewFurniture(ref Tub, tub, Hit11);
                Debug.Log("now Tub is " + tub.name);
            }

        }
        // The markers are scene objects, so they are destroyed here rather than left in the scene;
        // Destroy takes effect at the end of the frame.
        Object.Destroy(entryReferencePoint);
        Object.Destroy(opSideWallReferencePoint);
        Object.Destroy(rareReferencePoint);
        FirstTimeSetuped = true;
   
    }
    /// <summary>
    /// Handles a button-driven change. If the slot already references the button's prefab object,
    /// that object is moved; otherwise a new instance replaces it. An unknown fixture type leaves
    /// newFurnitureObject as the current Tub. Any earlier "horizontalDraggable" handle is
    /// destroyed, and a new handle is created 3 units above the fixture, facing the fixture's
    /// forward. It is handed to the DesignController and left inactive.
    /// </summary>
    public void ApplyFeatureFurniture(FurnitureBtn furnitureBtn, RaycastHit rayhit = default)
    {
        Debug.Log("Set Bathroom " + rayhit.normal);
        GameObject furniturePrefab = furnitureBtn.BtnFurntirueData.prefab;
        GameObject newFurnitureObject = Tub;

        if ((FurnitureTypeEnum)furnitureBtn.FurnitureType == FurnitureTypeEnum.Tub)
        {
            if (Tub == furniturePrefab)
            {
                MoveFurniture(ref Tub, furniturePrefab, rayhit);
            }
            else
            {
                SetNewFurniture(ref Tub, furniturePrefab, rayhit);
            }

            newFurnitureObject = Tub;
        }
        else if ((FurnitureTypeEnum)furnitureBtn.FurnitureType == FurnitureTypeEnum.Toilet)
        {
            if (Toilet == furniturePrefab)
            {
                MoveFurniture(ref Toilet, furniturePrefab, rayhit);
            }
            else
            {
                SetNewFurniture(ref Toilet, furniturePrefab, rayhit);
            }

            newFurnitureObject = Toilet;
        }
        else if ((FurnitureTypeEnum)furnitureBtn.FurnitureType == FurnitureTypeEnum.Basin)
        {
            if (Basin == furniturePrefab)
            {
                MoveFurniture(ref Basin, furniturePrefab, rayhit);
            }
            else
            {
                SetNewFurniture(ref Basin, furniturePrefab, rayhit);
            }

            newFurnitureObject = Basin;
        }
        if (GameObject.Find("horizontalDraggable"))
        {
            Object.Destroy(GameObject.Find("horizontalDraggable"));
        }
        // Returns without creating a handle when the chosen slot is empty.
        if (!newFurnitureObject) return;
        GameObject horizontalDraggableGO = Resources.Load<GameObject>("UIPrefabs/FurnitureHorizontalDraggable");
        horizontalDraggableGO = Object.Instantiate(horizontalDraggableGO);
        horizontalDraggableGO.name = "horizontalDraggable";
        horizontalDraggableGO.transform.position = new Vector3(newFurnitureObject.transform.position.x, 3, newFurnitureObject.transform.position.z);
        horizontalDraggableGO.transform.forward = newFurnitureObject.transform.forward;

        horizontalDraggableGO.transform.GetComponent<FurnitureHorizontalDraggable>().Furniture = newFurnitureObject.transform;
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().ApplyHorizontalDraggable(horizontalDraggableGO);
        horizontalDraggableGO.SetActive(false);

    }
    /// <summary>
    /// Data-driven variant that always replaces the slot. It passes an empty RaycastHit, whose zero
    /// normal makes SetNewFurniture reuse the old instance's position and facing, or use the first
    /// floor's center when the slot is empty.
    /// </summary>
    public void ApplyFeatureFurniture(FurnitureData furnitureData, FurnitureTypeEnum furnitureType)
    {

        RaycastHit rayhit = new RaycastHit();
        GameObject furniturePrefab = furnitureData.prefab;
        GameObject newFurnitureObject = Tub;

        if (furnitureType == FurnitureTypeEnum.Tub)
        {

            SetNewFurniture(ref Tub, furniturePrefab, rayhit);


            newFurnitureObject = Tub;
        }
        else if (furnitureType == FurnitureTypeEnum.Toilet)
        {

            SetNewFurniture(ref Toilet, furniturePrefab, rayhit);

            newFurnitureObject = Toilet;
        }
        else if (furnitureType == FurnitureTypeEnum.Basin)
        {

            SetNewFurniture(ref Basin, furniturePrefab, rayhit);


            newFurnitureObject = Basin;
        }
        if (GameObject.Find("horizontalDraggable"))
        {
            Object.Destroy(GameObject.Find("horizontalDraggable"));
        }
        if (!newFurnitureObject) return;
        GameObject horizontalDraggableGO = Resources.Load<GameObject>("UIPrefabs/FurnitureHorizontalDraggable");
        horizontalDraggableGO = Object.Instantiate(horizontalDraggableGO);
        horizontalDraggableGO.name = "horizontalDraggable";
        horizontalDraggableGO.transform.position = new Vector3(newFurnitureObject.transform.position.x, 3, newFurnitureObject.transform.position.z);
        horizontalDraggableGO.transform.forward = newFurnitureObject.transform.forward;

        horizontalDraggableGO.transform.GetComponent<FurnitureHorizontalDraggable>().Furniture = newFurnitureObject.transform;
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().ApplyHorizontalDraggable(horizontalDraggableGO);
        horizontalDraggableGO.SetActive(false);

    }
    /// <summary>
    /// Instantiates the prefab under the "BathroomFurnitureSet" parent, creating that parent on
    /// first use, and positions it. It ensures a BoxCollider and a BathroomFurniture component tied
    /// to this room, destroys the old instance, and writes the new one back through refObject. A
    /// non-zero hit normal marks a real hit: the object goes to the hit point and snaps to the
    /// closest wall. A zero normal takes the position from the old object or from the first floor's
    /// center, which requires at least one floor.
    /// </summary>
    public void SetNewFurniture(ref GameObject refObject, GameObject prefab, RaycastHit rayhit)
    {
        Debug.Log("SetNewFurniture " + rayhit.point);
        GameObject prefabGO = Object.Instantiate(prefab);
        if (!GameObject.Find("BathroomFurnitureSet")) new GameObject("BathroomFurnitureSet");
        prefabGO.transform.SetParent(GameObject.Find("BathroomFurnitureSet").transform);
        prefabGO.name = prefab.name;

        if (rayhit.normal != Vector3.zero)
        {
            Debug.Log("SetNewFurniture rayhit.normal != Vector3.zero ");
            prefabGO.transform.position = rayhit.point;

            prefabGO.GetComponent<FurniturePlaceableChecker>().SnapToClosestWall(GetWallList(), rayhit, rayhit.point, prefabGO.transform.forward);
        }
        else
        {
            Debug.Log("SetNewFurniture else");
            if (refObject!= null)
            {
                prefabGO.transform.position = refObject.transform.position;
                prefabGO.transform.forward = refObject.transform.forward;
                
            }
            else
            {
                Debug.Log("new set object");
                prefabGO.transform.position = GetFloorList()[0].Center;
            }
  
        }
        if (prefabGO.GetComponent<BoxCollider>() == null)
        {
            prefabGO.AddComponent<BoxCollider>();
        }

        prefabGO.AddComponent<BathroomFurniture>();
        prefabGO.GetComponent<BathroomFurniture>().ByRoom = this;
        prefabGO.GetComponent<BathroomFurniture>().Floors = GetFloorList();
        prefabGO.GetComponent<BathroomFurniture>().Walls = GetWallList();
        // Copies the stuck wall over from the old instance before destroying it; the old object
        // must have a BathroomFurniture component.
        if (refObject != null)
        {
            prefabGO.GetComponent<BathroomFurniture>().stickedWall = refObject.GetComponent<BathroomFurniture>().stickedWall;
            Object.Destroy(refObject);
        }

        refObject = prefabGO;
    }
    /// <summary>
    /// Moves the existing instance to the hit point through its FurniturePlaceableChecker. It
    /// returns early for a default hit with a zero normal, and it never instantiates the prefab.
    /// </summary>
    void MoveFurniture(ref GameObject refObject, GameObject prefab, RaycastHit rayhit)
    {
        Debug.Log("MoveFurniture");
        if (rayhit.normal == Vector3.zero) return;
        Debug.Log("MoveFurniture " + rayhit.point);

        Debug.Log("MoveFurniture " + refObject.name);
        refObject.GetComponent<FurniturePlaceableChecker>().MoveFurniture(rayhit.point);
    }

}
