/*
 * Pins a furniture piece at a world height of 0.35 when it starts and again after every base move,
 * keeping its x and z.
 */
using UnityEngine;

public class BasinFloor : Furniture
{
    public void Start()
    {
        base.Start();
        transform.position = new Vector3(transform.position.x, 0.35f, transform.position.z);
    }

    public override void MoveFurniture(TouchObject touchObject)
    {
        base.MoveFurniture(touchObject);
        transform.position = new Vector3(transform.position.x, 0.35f, transform.position.z);
    }
}
