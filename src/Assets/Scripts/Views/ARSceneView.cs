// Project class missing from the sources, rewritten from its caller (ARSceneController, which casts MyView to it) in the style of the other views.
using UnityEngine;
using UnityEngine.UI;

public class ARSceneView : View
{
    public Transform FurnitureScroll;
    public Transform HintMeg;
    public Transform FurnitureControlPanel;
    public Transform LoadingPanel;

    public Button BackBtn;
    public Button OcclusionBtn;
    public Toggle MeasurementToggle;

    private void Start()
    {
        FurnitureScroll = transform.Find("FurnitureScroll");
        HintMeg = transform.Find("HintMeg");
        FurnitureControlPanel = transform.Find("FurnitureControlPanel");
        LoadingPanel = transform.Find("LoadingPanel");

        BackBtn = transform.Find("BackBtn").GetComponent<Button>();
        OcclusionBtn = transform.Find("OcclusionBtn").GetComponent<Button>();
        MeasurementToggle = transform.Find("MeasurementToggle").GetComponent<Toggle>();

        HintMeg.gameObject.SetActive(false);
        FurnitureControlPanel.gameObject.SetActive(false);
        LoadingPanel.gameObject.SetActive(false);

        createController("ARScene");

        BackBtn.onClick.AddListener(() => { ((ARSceneController)_myController).GoHomePage(); });
        OcclusionBtn.onClick.AddListener(() => { ((ARSceneController)_myController).SetOcclusion(); });
        MeasurementToggle.onValueChanged.AddListener((value) => { ((ARSceneController)_myController).SetMeaurement(value); });

        //the page was opened before its controller existed: enter the AR scene now
        OnActive();
    }
}
