/*
 * Turns a measurement label toward the main camera every frame. FixY drops the height difference
 * so the label turns only about the vertical axis.
 */
using UnityEngine;

public class MeaurementTextCamLooker : MonoBehaviour
{
    public LookOp LookOption;

    void Start()
    {

    }

    void Update()
    {
        Vector3 lookDir = Camera.main.transform.position - transform.position;
        if (LookOption == LookOp.FixY)
        {
            lookDir.y = 0;
        }
        Quaternion targetRotation = Quaternion.LookRotation(lookDir);
        // Slerp with t = 1 returns the target, so the turn is immediate.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 1f);
    }

    public enum LookOp
    {
        FixY = 0,
        All = 1
    }
}
