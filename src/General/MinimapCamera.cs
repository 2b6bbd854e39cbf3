// Project class missing from the sources, rewritten from its caller (DesignController's minimap set-up).
using UnityEngine;

/// <summary>
/// Keeps the top-down minimap camera above the main camera: it follows targetcamera's x and z
/// and keeps its own height and rotation.
/// </summary>
public class MinimapCamera : MonoBehaviour
{
    public GameObject targetcamera;

    void LateUpdate()
    {
        if (targetcamera == null)
        {
            return;
        }

        Vector3 target = targetcamera.transform.position;
        transform.position = new Vector3(target.x, transform.position.y, target.z);
    }
}
