/*
 * Runs a popup for choosing a ground-line style from materials under Resources and applies it
 * through DesignController. Awake picks the layout by aspect, wires close, confirm and
 * single-highlight material and brand rows, builds the style list once, then hides the panel.
 * OpenPanel caches DesignController and fills the localized labels. Clicking a style stores its
 * transform in selectedStyle, and ConfirmChange turns the ground line on and passes that
 * transform's name to UpdateGroudLineMaterial.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkirtingInfoPanel : MonoBehaviour
{
    public static SkirtingInfoPanel Instance;

    public Transform Container;
    public Transform ColorContent;
    public Transform MaterialContent;
    public Transform BrandContent;
    public Transform ReplaceFurnitureContent;
    public Button ConfirmBtn;
    public Button CloseBtn;

    /// <summary>
    /// The button's name equals its material name, and ConfirmChange passes that name on. The field
    /// is never cleared, so the last choice stays across opens.
    /// </summary>
    private Transform selectedStyle;
    /// <summary>
    /// Set only in OpenPanel, and ClosePanel reads it, so closing needs OpenPanel to have run
    /// first.
    /// </summary>
    private DesignController dc;

    public GameObject Btn;

    private void Awake()
    {
        Instance = this;

        // Same aspect rule as the furniture panel: 1.78 on a 16:9 screen picks ContainerPhone.
        if (Camera.main.aspect >= 1.7)
        {
            Container = transform.Find("ContainerPhone");
        }
        else
        {
            Container = transform.Find("Container");
        }

        ColorContent = Container.Find("ColorPanel/List/Viewport/Content");
        MaterialContent = Container.Find("MaterialPanel/List/Viewport/Content");
        BrandContent = Container.Find("BrandPanel/List/Viewport/Content");
        ReplaceFurnitureContent = Container.Find("FurniturePanel/List/Viewport/Content");

        ConfirmBtn = Container.Find("ConfirmBtn").GetComponent<Button>();
        ConfirmBtn.onClick.AddListener(() =>
        {
            ConfirmChange();
        });

        CloseBtn = Container.Find("closeBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(()=>
        {
            ClosePanel();
        });

        // Single-highlight wiring: each click clears every Highlight in the row and marks the
        // clicked one.
        foreach (Transform btn in MaterialContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform bbtn in MaterialContent)
                {
                    bbtn.Find("Highlight").gameObject.SetActive(false);
                }

                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        // The first material starts marked, so the row needs at least one child.
        MaterialContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);

        foreach (Transform btn in BrandContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform bbtn in BrandContent)
                {
                    bbtn.Find("Highlight").gameObject.SetActive(false);
                }

                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        BrandContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);

        // The style list is built once here, so materials added to Resources later appear only
        // after the next Awake.
        updateSkirtingPresetMenu();
        Container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates one button per material under Prefabs/GroudLine/Material; three materials give three
    /// buttons.
    /// </summary>
    private void updateSkirtingPresetMenu()
    {
        Btn = Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn");

        foreach(Transform btn in ReplaceFurnitureContent)
        {
            Destroy(btn.gameObject);
        }

        Material[] mats = Resources.LoadAll<Material>("Prefabs/GroudLine/Material");
        for(int i = 0; i < mats.Length; i++)
        {
            GameObject furnitureBtn = Instantiate(Btn, ReplaceFurnitureContent);
            // Buttons reuse the furniture entry prefab, so its FurnitureBtn component is removed
            // because these entries are materials. The removal takes effect at the end of the
            // frame.
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());

            // The object name carries the material name into selectedStyle and then ConfirmChange.
            furnitureBtn.name = mats[i].name;
            furnitureBtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = mats[i].name;
            furnitureBtn.transform.Find("detail").GetComponent<TextMeshProUGUI>().text = "";
            // The icon is looked up by the same name in the Icon folder. If no sprite has that
            // name, Load returns null and the Image gets no sprite.
            furnitureBtn.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GroudLine/Icon/" + mats[i].name);

            furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // All highlights are cleared and the clicked one is set. Clicking the marked entry
                // again keeps it selected.
                foreach(Transform btn in ReplaceFurnitureContent)
                {
                    btn.transform.Find("highlight").gameObject.SetActive(false);
                }

                furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                selectedStyle = furnitureBtn.transform;
            });
        }
    }

    public void ClosePanel()
    {
        // Clears the replace target that DesignController holds.
        dc.PreReplaceFurni = null;
        Container.gameObject.SetActive(false);
    }

    public void ConfirmChange()
    {
        // Hides the container directly instead of calling ClosePanel, so PreReplaceFurni is left
        // unchanged here.
        Container.gameObject.SetActive(false);
        if (selectedStyle != null)
        {
            // The ground line is switched on before its material is set, and only when a style was
            // picked.
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().ToggleGroundLine(true);
            GameObject.Find("ControllerContainer").GetComponent<DesignController>().UpdateGroudLineMaterial(selectedStyle.name);
        }

        // The popup closes even when no style was picked.
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
    }

    public void OpenPanel()
    {
        // Cached here for ClosePanel.
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();

        // Labels come from VersionSelect's table as [row][language index] and are refreshed on
        // each open.
        Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[153][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ColorPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[140][VersionSelect.Instance.GetLangIndex()];
        Container.Find("MaterialPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[139][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ConfirmBtn/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[144][VersionSelect.Instance.GetLangIndex()];
        // Only the first material button gets a translated label; the others keep their prefab
        // text.
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn").GetComponentInChildren<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[154][VersionSelect.Instance.GetLangIndex()];
        Container.gameObject.SetActive(true);
    }
}
