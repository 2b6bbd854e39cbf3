using UnityEngine;
using UnityEngine.EventSystems;

public class AddOutline : MonoBehaviour
{
    private void Start()
    {
        // AddComponent does not check for an existing Outlinable, so an object that already has
        // one gets a second.
        this.gameObject.AddComponent<EPOOutline.Outlinable>();
    }

    // Update is called once per frame
    void Update()
    {


    }
}
