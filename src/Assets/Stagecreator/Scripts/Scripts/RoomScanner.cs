/*
 * Detects closed rooms in a floor plan made of objects tagged "Node" joined by FloorplanerWall
 * objects, and builds a room object for each one. GetFirstPillar prunes dead-end nodes and walls
 * by setting IsTrimmed, then picks the top-left remaining node as the start. GetSecondPillar walks
 * wall to wall from there until it returns to the start, recording nodes and walls in a
 * FloorplanerRoom, triangulates the result and calls GetFirstPillar again. The two methods recurse
 * into each other until too few untrimmed nodes remain or safetyInt passes 200. Init resets all
 * shared state and is the only place safetyInt goes back to zero.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Math3D;
using UnityEngine;

public class RoomScanner : MonoBehaviour
{
    /// <summary>
    /// Set by the first RoomScanner to run Start; later instances leave it unchanged.
    /// </summary>
    public static RoomScanner instance;

    private List<Node> Nodes = new List<Node>();
    private List<FloorplanerWall> walls = new List<FloorplanerWall>();
    /// <summary>
    /// Room objects created by the current scan; its Count supplies the two-digit room name, and a
    /// room abandoned after 200 walk steps is removed again.
    /// </summary>
    private List<GameObject> rooms = new List<GameObject>();

    /// <summary>
    /// Node where the current room walk starts and must end; GetFirstPillar sets it before calling
    /// GetSecondPillar.
    /// </summary>
    public Node startingPic;
    public Transform pointA;
    public Transform pointB;
    public Transform pointC;

    public GameObject firstPillar;
    /// <summary>
    /// During a walk, the node the walk last left, used as the first point of the turn angle.
    /// </summary>
    public GameObject lastPillar;

    public GameObject highlightedRoom;
    private GameObject oldHighlightedRoom;

    /// <summary>
    /// Incremented once per walk attempt, including attempts that are later discarded.
    /// </summary>
    public int RoomCount;

    /// <summary>
    /// When false, completed rooms get no floor or ceiling mesh outside the outer-wall step.
    /// </summary>
    public bool CreateFloor = true;

    /// <summary>
    /// Counts GetFirstPillar calls since Init; past 200 the scan stops, which bounds the mutual
    /// recursion.
    /// </summary>
    private int safetyInt;

    // Use this for initialization
    void Start()
    {
        if(instance == null)
        {
            instance = this;
        }
    }
    /// <summary>
    /// Resets scanner state before a new scan; without it safetyInt keeps counting from the
    /// previous scan and can stop the next one early.
    /// </summary>
    public void Init(bool isCreateFloor = true)
    {
        CreateFloor = isCreateFloor;
        Nodes = new List<Node>();
        walls = new List<FloorplanerWall>();
        rooms = new List<GameObject>();
        startingPic = null;
        firstPillar = null;
        lastPillar = null;
        highlightedRoom = null;
        oldHighlightedRoom = null;
        RoomCount = 0;
        safetyInt = 0;
    }
    public void GetFirstPillar()
    {
        // Every call counts toward the limit of 200, including the restarts after pruning and
        // after each finished room.
        safetyInt++;
        if(safetyInt > 200)
            return;
        firstPillar = null;
        List<GameObject> list = new List<GameObject>();
        list = GameObject.FindGameObjectsWithTag("Node").ToList();
        // Fewer than three Node objects cannot enclose a room, so this throws; the check runs
        // before trimmed nodes are filtered out, and too few untrimmed nodes instead end the scan
        // quietly just below.
        if(list.Count<3)
            throw new System.Exception("Cannot generate room");
        list.RemoveAll(list_item => list_item.GetComponent<Node>().IsTrimmed);
        if(list.Count<=2){
            return;
        }

        foreach(GameObject node in list)
        {
            Node currentNode = node.GetComponent<Node>();
            currentNode.AdjacentWalls.RemoveAll(item_type => item_type == null);
            // Walls with an x scale under 0.1 are dropped from the adjacency list as if absent.
            currentNode.AdjacentWalls.RemoveAll(item_type => item_type.transform.localScale.x < 0.1f);
            // A node with at most one wall is a dead end: it and its single wall are trimmed.
            if(currentNode.AdjacentWalls.Count <= 1)
            {
                currentNode.IsTrimmed = true;
                if(currentNode.AdjacentWalls.Count > 0)
                    currentNode.AdjacentWalls[0].IsTrimmed = true;
            }
            int k = 0;
            FloorplanerWall otherwall = null;
            foreach(FloorplanerWall w in currentNode.AdjacentWalls)
            {
                if(w.IsTrimmed)
                {
                    k++;
                }
                else
                {
                    otherwall = w;
                }
            }
            // If all walls but at most one are trimmed, the node cannot lie on a cycle, so it and
            // its last untrimmed wall are trimmed too. Example: three walls with two trimmed gives
            // k = 2 >= 2.
            if(k >= currentNode.AdjacentWalls.Count-1)
            {
                currentNode.IsTrimmed = true;
                if(otherwall != null)
                {
                    otherwall.IsTrimmed = true;
                }
            }
            // The list held only untrimmed nodes, so this means pruning just changed the graph;
            // the scan restarts with a freshly gathered node list.
            if(currentNode.IsTrimmed)
            {

                GetFirstPillar();
                return;
            }
        }
        // Picks the node with the largest z; a node within 0.1 of the current pick's z wins if its
        // x is smaller. Example: (x 2, z 5) then (x 1, z 5.05) ends with (1, 5.05).
        foreach(GameObject node in list)
        {
            if(firstPillar == null)
                firstPillar = node;

            if(node.transform.position.z > firstPillar.transform.position.z + 0.1f)
            {
                firstPillar = node;
            }
            if(node.transform.position.z < firstPillar.transform.position.z + 0.1f && node.transform.position.z > firstPillar.transform.position.z - 0.1f)
            {
                if(node.transform.position.x < firstPillar.transform.position.x)
                {
                    firstPillar = node;
                }
            }
        }
        startingPic = firstPillar.GetComponent<Node>();
        GetSecondPillar();
    }
    /// <summary>
    /// Walks one room outline from startingPic, finishes it, then hands control back to
    /// GetFirstPillar.
    /// </summary>
    private void GetSecondPillar()
    {
        RoomCount++;
        GameObject room = new GameObject();
        rooms.Add(room);
        room.tag = "Room";
        // Example: with two rooms already in the list the new one is named Room_03.
        room.name = "Room_" + (rooms.Count).ToString("00");
        room.transform.parent = Floorplaner.Instance.FlatObject;
        FloorplanerRoom floorRoom = room.AddComponent<FloorplanerRoom>();
        Triangulator triangulator = room.AddComponent<Triangulator>();
        GameObject newPillar = null;

        Transform smallestWall = null;
        Transform previousWall = null;
        
        startingPic.AdjacentWalls.RemoveAll(list_item => list_item == null);
        floorRoom.Nodes.Add(startingPic.transform);
       
        // Start wall: among startingPic's untrimmed walls, the one whose position has the smallest
        // angle (mod 360) measured at firstPillar from the +x direction; a wall at exactly 0
        // replaces the current pick.
        if (smallestWall == null)
        {
            foreach (FloorplanerWall w in startingPic.AdjacentWalls)
            {
                if (!w.IsTrimmed)
                {
                    if(smallestWall == null)
                    {
                        smallestWall = w.transform;
                    }else if(Math3d.GetAngle(firstPillar.transform.position + Vector3.right, firstPillar.transform.position, w.transform.position) % 360 == 0)
                    {
                        smallestWall = w.transform;
                    }
                    else if (Math3d.GetAngle(firstPillar.transform.position + Vector3.right, firstPillar.transform.position, w.transform.position)%360 < Math3d.GetAngle(firstPillar.transform.position + Vector3.right, firstPillar.transform.position, smallestWall.transform.position)%360)
                    {
                        smallestWall = w.transform;
                    }
                }
            }
        }
        
        
        // Trimming the start wall keeps later searches from starting a walk along it again.
        if(smallestWall!=null)
            smallestWall.GetComponent<FloorplanerWall>().IsTrimmed = true;
        // Counts startingPic's trimmed walls after that; used when the loop closes to decide
        // whether the start node is used up.
        int k = 0;
        FloorplanerWall otherWall = null;
        foreach (FloorplanerWall w in startingPic.AdjacentWalls)
        {
            if (w.IsTrimmed)
            {
                k++;
            }
            else
            {
                otherWall = w;
            }
        }
        if(floorRoom!=null)
            if(smallestWall!=null)
                floorRoom.walls.Add(smallestWall.GetComponent<FloorplanerWall>());
        // The start wall's other end becomes the first node to leave from.
        foreach (Node n in smallestWall.GetComponent<FloorplanerWall>().AdjacentNodes)
        {
            if(n != startingPic)
            {
                newPillar = n.gameObject;
            }
        }
        floorRoom.Nodes.Add(newPillar.transform);

        lastPillar = startingPic.gameObject;


        bool iscomplete = true;
        int loop = 0;

        // Each pass leaves newPillar by the untrimmed wall, other than the one just arrived by,
        // with the largest angle between lastPillar, newPillar and the wall's position, then moves
        // to that wall's other end.
        while (iscomplete)
        {
            loop++;
            // After 200 passes the room object is removed from the list, destroyed, and the loop
            // ends.
            if (loop > 200)
            {
                rooms.Remove(room);
                Destroy(room.gameObject);
                iscomplete = false;
            }
            previousWall = smallestWall;
            smallestWall = null;
            newPillar.GetComponent<Node>().AdjacentWalls.RemoveAll(item_type => item_type == null);
            foreach (FloorplanerWall w in newPillar.GetComponent<Node>().AdjacentWalls)
            {
                if(w.transform != previousWall)
                {
                    if (!w.IsTrimmed)
                    {
                        if (smallestWall == null)
                        {
                            smallestWall = w.transform;
                        }
                        else if (Math3d.GetAngle(lastPillar.transform.position, newPillar.transform.position, w.transform.position) > Math3d.GetAngle(lastPillar.transform.position, newPillar.transform.position, smallestWall.transform.position))
                        {
                            smallestWall = w.transform;
                        }
                    }
                }
                
            }
            // With no usable exit wall the pass makes no progress, so passes repeat until the 200
            // limit discards the room.
            if (smallestWall == null)
            {
                continue;
            }
            floorRoom.walls.Add(smallestWall.GetComponent<FloorplanerWall>());
            lastPillar = newPillar;
            foreach (Node n in smallestWall.GetComponent<FloorplanerWall>().AdjacentNodes)
            {
                if(n.gameObject != lastPillar)
                {
                    newPillar = n.gameObject;
                }
            }
            // Back at the start, the outline is closed; Nodes hold each corner once in walk order,
            // with the start node not repeated at the end.
            if(newPillar == startingPic.gameObject)
            {
         
                iscomplete = false;
                // If at most one other untrimmed wall remains at the start node, that node and
                // that wall are trimmed too.
                if(k >= startingPic.AdjacentWalls.Count-1)
                    {
                        startingPic.IsTrimmed = true;
                        otherWall.IsTrimmed = true;
                    }
                // During the outer-wall drawing step only a flat base is built and the room object
                // is destroyed; otherwise, when CreateFloor is set, floor and ceiling are built.
                if (FloorplanerController.Instance != null && FloorplanerController.Instance.NowDrawStep == FloorplanerController.DrawStep.OuterWall)
                {
                    room.GetComponent<Triangulator>().TriangulateBase(floorRoom.Nodes);
                    Destroy(room);
                }else if (CreateFloor)
                {
                    room.GetComponent<Triangulator>().Triangulate(true);
                }
                
                
                // Look for the next room; the trimmed start wall steers the next walk away from
                // this one.
                GetFirstPillar();
                return;
            }
            else
            {
                floorRoom.Nodes.Add(newPillar.transform);
            }
        }

        // Reached only when the walk was abandoned; the scan continues with the next start.
        GetFirstPillar();
    }
    // Update is called once per frame
    void Update()
    {
    }
}
