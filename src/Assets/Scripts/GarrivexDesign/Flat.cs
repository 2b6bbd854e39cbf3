/*
 * Holds a named flat and its rooms, with lookups that pick the Nth room of a given type or count
 * the rooms of a type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flat
{
    public string FlatName;

    public List<Room> RoomList;

    SimpleJSON.JSONArray _presetJSON;
    public SimpleJSON.JSONArray PresetJSON
    {
        get { return _presetJSON; }
        set { _presetJSON = value; }
    }

    public Flat(string flatName, List<Room> roomList)
    {
        FlatName = flatName;
        RoomList = roomList;
    }

    /// <summary>
    /// RoomIndex is zero-based among rooms of that type: for Bed, Bath, Bed and index 1, the first
    /// Bed lifts count to 1, Bath is skipped and the second Bed is returned. No match logs an error
    /// and returns null.
    /// </summary>
    public Room GetRoomByType(Room.RoomTypeEnum roomType, int RoomIndex = 0)
    {
        int count = 0;
        Debug.Log("GetRoomByType" + roomType.ToString());
        foreach (Room each in RoomList)
        {
            if (each.RoomType == roomType && count == RoomIndex)
            {

                return each;
            }
            else if (each.RoomType == roomType && count != RoomIndex)
            {
                count++;
            }
        }
        Debug.LogError("Can't find the room! index = " + RoomIndex + " "+ roomType.ToString());
        return null;
    }

    public int GetRoomCount(Room.RoomTypeEnum roomType)
    {
        int count = 0;
        foreach (Room each in RoomList)
        {
            if (each.RoomType == roomType)
            {
                count++;
            }
        }
        Debug.Log("Have " + count + " " + roomType.ToString() + " room(s)");
        return count;
    }

    public List<Room> GetRooms()
    {
        return RoomList;
    }


}
