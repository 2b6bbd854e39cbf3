/*
 * Holds a bedroom's name and its bed, table, cabinet and sit objects in plain fields, behind
 * read/write properties that add no checks.
 */
using UnityEngine;

public class BedRoomDesignedSet
{
    string roomName;
    GameObject bed;
    GameObject table;
    GameObject cabinet;
    GameObject sit;

    public string RoomName { get => roomName; set => roomName = value; }
    public GameObject Bed { get => bed; set => bed = value;}
    public GameObject Table { get => table; set => table = value; }
    public GameObject Cabinet { get => cabinet; set => cabinet = value; }
    public GameObject Sit { get => sit; set => sit = value;}
}
