/*
 * Keeps the message text, percentage label and fill image of a loading box for both the Portrait
 * and Landscape layouts, so both can be updated together. Start finds the two layout roots, looks
 * up each widget by a fixed child path, and then calls createController with "Loading".
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : View
{
    public Text Message;
    public Text ProgressValueText;
    public Image BarValue;

    public Text Message_land;
    public Text ProgressValueText_land;
    public Image BarValue_land;

    // Start is called before the first frame update
    void Start()
    {
        Portrait = transform.Find("Portrait");
        Landscape = transform.Find("Landscape");
        Message = Portrait.Find("box/Text").GetComponent<Text>();
        ProgressValueText = Portrait.Find("box/ProgressValue").GetComponent<Text>();
        BarValue = Portrait.Find("box/Bar/value").GetComponent<Image>();

        Message_land = Landscape.Find("box/Text").GetComponent<Text>();
        ProgressValueText_land = Landscape.Find("box/ProgressValue").GetComponent<Text>();
        BarValue_land = Landscape.Find("box/Bar/value").GetComponent<Image>();

        createController("Loading");
    }

    // Update is called once per frame
    void Update()
    {

    }

}
