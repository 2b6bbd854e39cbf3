/*
 * Spins the object about its local Z axis at 150 degrees per second, one fixed step at a time.
 */
using UnityEngine;

public class RollAnimation : MonoBehaviour
{
    void Start()
    {
        
    }

    private void FixedUpdate()
    {
        transform.Rotate(0, 0, -150 * Time.deltaTime);
    }
}
