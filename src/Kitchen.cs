/*
 * Creates a Room subtype that passes each constructor argument unchanged to the Room base and logs
 * a message when built.
 */
using System.Collections.Generic;
using UnityEngine;

public class Kitchen : Room
{
    public Kitchen(int roomType, string roomName, List<Floor> floorList, List<Wall> wallList, List<Ceiling> ceilingList, List<Room> currentRoomListToNaming, string Extra) : base(roomType, roomName, floorList, wallList, ceilingList, currentRoomListToNaming, Extra)
    {
        Debug.Log("Set Kitchen");
    }
}
