using UnityEngine;

public class RayChecker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// target이 사라졌을때 다른물체에 raycast 되는것을 방지하는 함수
    /// </summary>
    public RaycastHit CrossPointSampling(int layer, GameObject target)
    {
        RaycastHit hit = new RaycastHit();
        // Only one layer is tested, and layer must be 0 to 31. For example, layer 8 gives mask
        // 256.
        int layerMask = 1 << layer;
        // Offsets 0 to 20 in steps of 5 sweep the pitch from 80 down to 60 and from 100 up to 120.
        int internalOffset = 0;
        // 일정각도 만큼 증가시키면서 레이캐스팅하여 target이 hit되면 해당 물체를 바라보는 것을 유지합니다.
        for (int j = 0; j < 5; j++)
        {
            // 물체가 위로 향했을 때
            this.transform.localRotation = Quaternion.Euler(100 + internalOffset, 0, 0);
            if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, Mathf.Infinity, layerMask))
            {
                // Raycast returns only the nearest hit, so a closer collider on this layer hides
                // target. hit.transform is the Rigidbody's transform when one exists.
                if (target == hit.transform.gameObject)
                {
                    return hit;
                }

            }

            // 물체가 아래로 향했을 때
            this.transform.localRotation = Quaternion.Euler(80 - internalOffset, 0, 0);
            if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, Mathf.Infinity, layerMask))
            {
                if (target == hit.transform.gameObject)
                {
                    return hit;
                }

            }


            // 물체가 옆으로 향했을 때
            this.transform.localRotation = Quaternion.Euler(80 - internalOffset, 90, 90);
            if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, Mathf.Infinity, layerMask))
            {
                if (target == hit.transform.gameObject)
                {
                    return hit;
                }

            }


            // 물체가 옆으로 향했을 때
            this.transform.localRotation = Quaternion.Euler(100 + internalOffset, 90, 90);
            if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, Mathf.Infinity, layerMask))
            {
                if (target == hit.transform.gameObject)
                {
                    return hit;
                }

            }

            internalOffset += 5;
        }
        // With no match this returns a hit with a null collider, and the rotation stays at (120,
        // 90, 90).
        hit = new RaycastHit();
        return hit;
    }
    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(this.transform.position, this.transform.forward, Color.green);
        Debug.DrawRay(this.transform.position, -this.transform.forward, Color.red);
        Debug.DrawRay(this.transform.position, this.transform.right, Color.blue);
        Debug.DrawRay(this.transform.position, -this.transform.right, Color.yellow);

    }
}
