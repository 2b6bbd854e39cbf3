using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds the RawImage and AspectRatioFitter when this component is attached, and keeps them
/// from being removed.
/// </summary>
[RequireComponent(typeof(RawImage), typeof(AspectRatioFitter))]

public class AutoAspectRatio : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
