/*
 * A door is a wall opening that adds nothing beyond its base class.
 */
using UnityEngine;

public class FloorplanerDoor: FloorplanerWallOpening
{
    public FloorplanerDoor()
    {

    }
}
