/*
 * Groups one room's walls, corner node transforms, floor and ceiling, JSON point array and room
 * type.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class FloorplanerRoom : MonoBehaviour
{
    public static int currentId;
    public int roomId;
    public Transform RoomFloor;
    public Transform RoomCeiling;
    public List<FloorplanerWall> walls = new List<FloorplanerWall>();
    public List<Transform> Nodes = new List<Transform>();
    public JSONArray pointsary;
    public enum RoomType { Living, Bedroom, Kitchen, Bathroom};
    public RoomType Type;

    public FloorplanerRoom()
    {
        // Each constructed instance raises the static counter shared by all rooms.
        currentId++;
    }
}
