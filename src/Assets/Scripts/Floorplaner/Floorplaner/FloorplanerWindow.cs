using UnityEngine;

public class FloorplanerWindow : FloorplanerWallOpening
{
    public static int NameIndex = 0;
    /// <summary>
    /// Unity calls this empty Start, so windows skip the base SetWidth pass.
    /// </summary>
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
