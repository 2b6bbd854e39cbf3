using UnityEngine;

/// <summary>
/// Logs every enable and disable at error level, so they appear even under error-only log filters.
/// </summary>
public class ObjectEnableChecker : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnEnable()
    {
        Debug.LogError("OBJECT ENABLE");
    }
    public void OnDisable()
    {
        Debug.LogError("OBJECT Disable");
    }
}
