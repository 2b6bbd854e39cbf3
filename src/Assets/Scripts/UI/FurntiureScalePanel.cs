/*
 * Shows three sliders that set the width, height and depth scale of Furniture.SelectedFurniture.
 * Start caches the container and sliders and hides the panel, so OpenPanel needs Start to have run
 * and a furniture to be selected. Each open seeds the sliders from the current localScale, and
 * every slider change rebuilds the whole scale from all three values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FurntiureScalePanel : MonoBehaviour
{
    public static FurntiureScalePanel Instance;

    private Transform Container;
    private Transform OutsideCloseBtn;

    private Slider width;
    private Slider height;
    private Slider deep;

    // Start is called before the first frame update
    void Start()
    {
        // Assigned in Start, so Instance is null until this panel's first frame.
        Instance = this;

        Container = transform.Find("Container");
        OutsideCloseBtn= transform.Find("OutsideCloseBtn");

        width = Container.Find("widthSlider").GetComponent<Slider>();
        height = Container.Find("heightSlider").GetComponent<Slider>();
        deep = Container.Find("deepSlider").GetComponent<Slider>();

        Container.gameObject.SetActive(false);
        OutsideCloseBtn.gameObject.SetActive(false);
    }

    public void OpenPanel()
    {
        Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[129][VersionSelect.Instance.GetLangIndex()];
        Container.Find("width").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[130][VersionSelect.Instance.GetLangIndex()];
        Container.Find("height").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[131][VersionSelect.Instance.GetLangIndex()];
        Container.Find("deep").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[132][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ResetBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[176][VersionSelect.Instance.GetLangIndex()];

        Container.gameObject.SetActive(true);
        OutsideCloseBtn.gameObject.SetActive(true);

        // Listeners are removed before the values are seeded, because setting Slider.value raises
        // onValueChanged and would write the scale back through the old handlers.
        width.onValueChanged.RemoveAllListeners();
        height.onValueChanged.RemoveAllListeners();
        deep.onValueChanged.RemoveAllListeners();

        // The slider clamps these to its own min and max, so a scale outside that range shows at
        // the nearest end.
        width.value = Furniture.SelectedFurniture.transform.localScale.x;
        height.value = Furniture.SelectedFurniture.transform.localScale.y;
        deep.value = Furniture.SelectedFurniture.transform.localScale.z;

        // All three axes are rebuilt on any change: width 2 with height and depth at 1 gives a
        // scale of (2, 1, 1).
        width.onValueChanged.AddListener((a) =>
        {
            Furniture.SelectedFurniture.transform.localScale = new Vector3(width.value, height.value, deep.value);
        });
        height.onValueChanged.AddListener((a) =>
        {
            Furniture.SelectedFurniture.transform.localScale = new Vector3(width.value, height.value, deep.value);
        });
        deep.onValueChanged.AddListener((a) =>
        {
            Furniture.SelectedFurniture.transform.localScale = new Vector3(width.value, height.value, deep.value);
        });
        Container.Find("ResetBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Each assignment fires that slider's handler, so the scale reaches (1, 1, 1) in three
            // steps.
            width.value = 1;
            height.value = 1;
            deep.value = 1;

        });
    }
}
