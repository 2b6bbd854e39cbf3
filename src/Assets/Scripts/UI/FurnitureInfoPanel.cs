/*
 * Runs a popup that lists replacement items for one furniture category and applies the chosen one
 * through the scene's DesignController. Awake picks a layout by screen aspect, caches the list
 * containers, wires the close, confirm and single-highlight material and brand rows, then hides
 * the panel. OpenPanel rebuilds the replacement list from MainController's category and furniture
 * data and marks the furniture being replaced in DesignController.PreReplaceFurni. Clicking an
 * entry toggles it in and out of selectedReplaceFurniture. ConfirmChange uses that selection,
 * either placing an already loaded prefab or starting its download, and then clears it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FurnitureInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last panel to wake is the one other code reaches.
    /// </summary>
    public static FurnitureInfoPanel Instance;

    /// <summary>
    /// Any Inspector value is replaced in Awake by the layout chosen from the screen aspect.
    /// </summary>
    public Transform Container;
    public Transform ColorContent;
    public Transform MaterialContent;
    public Transform BrandContent;
    public Transform ReplaceFurnitureContent;
    public Button ConfirmBtn;
    public Button CloseBtn;
    public Button OutSideClose;

    /// <summary>
    /// Only replaced when OpenPanel receives a furniture, so a category-only open keeps the
    /// previous one.
    /// </summary>
    private Furniture showingFurniture;
    /// <summary>
    /// Null means ConfirmChange only closes the panel and the popup.
    /// </summary>
    private FurnitureBtn selectedReplaceFurniture = null;
    /// <summary>
    /// Cached by OpenPanel so the next open can clear the PreReplaceFurni it set before.
    /// </summary>
    private DesignController dc;

    public GameObject ReplaceFurnitureBtn;

    private void Awake()
    {
        Instance = this;

        // A 1920x1080 screen gives about 1.78, so it uses ContainerPhone; 1024x768 gives 1.33 and
        // uses Container. Both layouts must have the same child paths, because every later Find
        // goes through the chosen one.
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
        OutSideClose = transform.Find("OutsideBtn").GetComponent<Button>();
        ConfirmBtn.onClick.AddListener(() =>
        {
            ConfirmChange();
        });

        CloseBtn = Container.Find("closeBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() =>
        {
            ClosePanel();
        });
        OutSideClose.onClick.AddListener(() =>
        {
            ClosePanel();
        });

        // Each click hides every Highlight in the row and then shows the clicked one, so at most
        // one material is marked; each lambda captures its own btn.
        foreach(Transform btn in MaterialContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach(Transform bbtn in MaterialContent)
                {
                    bbtn.Find("Highlight").gameObject.SetActive(false);
                }

                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        // The first material starts marked, so the row needs at least one child.
        MaterialContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);

        // Same single-highlight wiring as the material row, applied to the brands.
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

        // Starts hidden; OpenPanel shows it again.
        Container.gameObject.SetActive(false);
    }

    public void ClosePanel()
    {
        // The outside backdrop button is hidden with the panel, so it cannot catch clicks while
        // the panel is closed.
        OutSideClose.gameObject.SetActive(false);
        Container.gameObject.SetActive(false);
    }

    public void ConfirmChange()
    {
        // Closes first, so the panel is hidden whichever branch runs below.
        ClosePanel();

        if(selectedReplaceFurniture != null)
        {
            // A non-null prefab means the model is already loaded, so it is placed at once with a
            // box from GenBox. Otherwise the download runs as a coroutine hosted by this
            // component.
            if (selectedReplaceFurniture.BtnFurntirueData.prefab)
            {
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectFurniture(selectedReplaceFurniture, selectedReplaceFurniture.GenBox());
            }
            else
            {
                StartCoroutine(selectedReplaceFurniture.DownloadFurntiure(null, false));
            }
        }

        // The furniture popup is closed whether or not anything was chosen.
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
        // Cleared so a later confirm cannot reuse an earlier choice.
        selectedReplaceFurniture = null;
    }

    /// <summary>
    /// A non-empty cat decides the category. Otherwise the category comes from
    /// furniture.FollowFurnitureBtn.Type, so at least one of the two must be given.
    /// </summary>
    public void OpenPanel(Furniture furniture = null, string cat = "")
    {
        // The old replace target is cleared first, so an open without furniture leaves no
        // furniture marked.
        if(dc != null)
        {
            dc.PreReplaceFurni = null;
        }

        Debug.LogError(furniture + " " + cat);

        OutSideClose.gameObject.SetActive(true);
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();

        if (furniture != null)
        {
            showingFurniture = furniture;
            dc.PreReplaceFurni = showingFurniture.transform;
        }
        

        // Destroy takes effect at the end of the frame, so the children can be removed while
        // iterating over them.
        foreach(Transform furnitureBtn in ReplaceFurnitureContent)
        {
            Destroy(furnitureBtn.gameObject);
        }

        string genCat;
        if (cat != "")
        {
            genCat = cat;
        }
        else
        {
            genCat = furniture.FollowFurnitureBtn.Type;
        }
        // genCat must match a CategoryName exactly. Find returns null when nothing matches, and
        // the next line reads from the result.
        FurnitureCategory targetCategory = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureCategory().Find(a => a.CategoryName == genCat);
        Debug.LogError(targetCategory.CategoryName);

        Container.gameObject.SetActive(true);
        ReplaceFurnitureBtn = Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn");
        foreach (var furnidata in GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureData())
        {
            // Only items whose CategoryId equals the category's ID get a button.
            if (furnidata.CategoryId == targetCategory.ID)
            {
                GameObject furnitureBtn = Instantiate(ReplaceFurnitureBtn, ReplaceFurnitureContent);
                var box = furnitureBtn.GetComponent<FurnitureBtn>();
                furnitureBtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = furnidata.FurnitureName;
                furnitureBtn.transform.Find("detail").GetComponent<TextMeshProUGUI>().text = furnidata.detail;
                box.ForInfo = true;
                box.Type = genCat;
                box.BtnFurntirueData = furnidata;
                box.DownloadIcon(true);
                furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Clicking the entry that is already highlighted deselects it, so the
                    // selection can be cleared without closing.
                    if (furnitureBtn.transform.Find("highlight").gameObject.activeSelf)
                    {
                        furnitureBtn.transform.Find("highlight").gameObject.SetActive(false);
                        selectedReplaceFurniture = null;
                        return;
                    }

                    // Otherwise every highlight is cleared before this one is set, which keeps the
                    // selection to a single entry.
                    foreach(Transform btn in ReplaceFurnitureContent)
                    {
                        btn.Find("highlight").gameObject.SetActive(false);
                    }

                    furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                    selectedReplaceFurniture = furnitureBtn.GetComponent<FurnitureBtn>();
                });

                //Text
                Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[148][VersionSelect.Instance.GetLangIndex()];
                // Labels are read from VersionSelect's table as [row][language index]. They are
                // refreshed on each open, so a language change shows up the next time the panel
                // opens.
                Container.Find("ColorPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[140][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[139][VersionSelect.Instance.GetLangIndex()];
                Container.Find("BrandPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[149][VersionSelect.Instance.GetLangIndex()];
                Container.Find("ConfirmBtn/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[144][VersionSelect.Instance.GetLangIndex()];

                // Rows 0 to 5 of this table map in order onto the six material buttons found by
                // their object names. Renaming a button makes its Find return null.
                var ls = FlatStructureStylePanel.Instance.LoadContext("lang - FurnitureMaterial");
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn").GetComponentInChildren<TextMeshProUGUI>().text = ls[0][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (1)/Broad/name").GetComponent<TextMeshProUGUI>().text = ls[1][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (2)/Broad/name").GetComponent<TextMeshProUGUI>().text = ls[2][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (3)/Broad/name").GetComponent<TextMeshProUGUI>().text = ls[3][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (4)/Broad/name").GetComponent<TextMeshProUGUI>().text = ls[4][VersionSelect.Instance.GetLangIndex()];
                Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (5)/Broad/name").GetComponent<TextMeshProUGUI>().text = ls[5][VersionSelect.Instance.GetLangIndex()];
            }
        }
    }
}
