using UnityEngine;

public class InitializationView : View
{
    // Start is called before the first frame update
    void Start()
    {
        // Both orientation roots are found before the controller is created.
        Portrait = transform.Find("Portrait");
        Landscape = transform.Find("Landscape");
        createController("Initialization");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
