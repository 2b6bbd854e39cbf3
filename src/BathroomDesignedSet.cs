/*
 * Holds a bathroom's name and its basin, tub and toilet objects in plain fields, behind properties
 * with no logic.
 */
using UnityEngine;

public class BathroomDesignedSet
{
    string roomName;
    GameObject basin;
    GameObject tub;
    GameObject toilet;
    public string RoomName { get => roomName; set => roomName = value; }
    public GameObject Basin { get => basin; set => basin = value; }
    public GameObject Tub { get => tub; set => tub = value; }
    public GameObject Toilet { get => toilet; set => toilet = value; }
}
