/*
 * Drives the curtain replacement popup. Awake picks the wide or narrow layout, finds its lists and
 * wires the buttons once, then hides it. OpenPanel stores the DesignController, rebuilds the list
 * of curtain furniture, fills in the localized labels and shows the popup. ConfirmChange hides the
 * popup and applies the chosen curtain, and ClosePanel cancels; both use the DesignController that
 * OpenPanel stored.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurtainInfoPanel : MonoBehaviour
{
    public static CurtainInfoPanel Instance;

    public Transform Container;
    public Transform ColorContent;
    public Transform MaterialContent;
    public Transform BrandContent;

    public Transform ReplaceFurnitureContent;

    public Button ConfirmBtn;
    public Button CloseBtn;

    private Window showingWindow;
    private FurnitureBtn selectedReplaceFurniture;
    DesignController dc;

    public GameObject furnitureBtn;

    void Awake()
    {
        Instance = this;

        // At an aspect of 1.7 or more the "ContainerPhone" layout is used: 1920x1080 gives 1.78
        // and takes it, while 4:3 gives 1.33 and takes "Container". Every Find below searches the
        // chosen layout.
        if (Camera.main.aspect >= 1.7f)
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
        ConfirmBtn.onClick.AddListener(() => ConfirmChange());

        CloseBtn = Container.Find("closeBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() => ClosePanel());

        // Each listener captures its own btn, so a click clears every "Highlight" in the list and
        // then lights only the clicked button, keeping one material marked at a time.
        foreach (Transform btn in MaterialContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform bt in MaterialContent)
                {
                    bt.Find("Highlight").gameObject.SetActive(false);
                }
                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        // The list must have at least one child, because GetChild(0) marks the first entry as the
        // starting choice.
        MaterialContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);

        foreach (Transform btn in BrandContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform bt in BrandContent)
                {
                    bt.Find("Highlight").gameObject.SetActive(false);
                }
                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        BrandContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);


        // The popup starts hidden until OpenPanel shows it.
        Container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilt on each OpenPanel call. Destroy takes effect at the end of the frame, so the old
    /// buttons stay under the parent next to the new ones until then.
    /// </summary>
    private void updatePresetMenu(){
        furnitureBtn = Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn");

        foreach(Transform t in ReplaceFurnitureContent){
            Destroy(t.gameObject);
        }

        var go = Resources.LoadAll<GameObject>("Prefabs/3DModels/Window/Model");

        // A category named exactly "Curtain" must exist. Its ID then filters the full furniture
        // list below.
        var curtainCat = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureCategory().Find(cat => cat.CategoryName == "Curtain");
        var allFurnitures = GameObject.Find("ControllerContainer").GetComponent<MainController>().GetFurnitureData();

        foreach(var f in allFurnitures){
            
            if(f.CategoryId != curtainCat.ID){
                continue;
            }

            GameObject btn = Instantiate<GameObject>(furnitureBtn, ReplaceFurnitureContent);
            FurnitureBtn fb = btn.GetComponent<FurnitureBtn>();

            btn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = f.FurnitureName;
            btn.transform.Find("detail").GetComponent<TextMeshProUGUI>().text = f.detail;
            fb.ForInfo = true;
            fb.Type = "Curtain";
            fb.BtnFurntirueData = f;
            fb.DownloadIcon(true);

            // Clicking the highlighted button again clears the selection. Clicking any other
            // button moves the single highlight to it and records its FurnitureBtn for
            // ConfirmChange.
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.LogError("CC");
                if(btn.transform.Find("highlight").gameObject.activeSelf){
                    btn.transform.Find("highlight").gameObject.SetActive(false);
                    selectedReplaceFurniture = null;
                    return;
                }
                foreach (Transform t in ReplaceFurnitureContent)
                {
                    t.Find("highlight").gameObject.SetActive(false);
                }
                btn.transform.Find("highlight").gameObject.SetActive(true);
                selectedReplaceFurniture = btn.GetComponent<FurnitureBtn>();
            });
        }
    }

    /// <summary>
    /// Uses the dc stored by OpenPanel, so the panel has to have been opened first.
    /// </summary>
    public void ClosePanel(){
        dc.PreReplaceFurni = null;
        Container.gameObject.SetActive(false);
    }        

    /// <summary>
    /// The popup is hidden and the furniture popup is closed even when nothing is applied.
    /// </summary>
    public void ConfirmChange(){
        Container.gameObject.SetActive(false);

        if (Window.SelectedWindow != null && selectedReplaceFurniture != null)
        {
            // A curtain whose prefab is already loaded is handed straight to the DesignController
            // with a box from GenBox. Otherwise the download coroutine runs on this component.
            if(selectedReplaceFurniture.BtnFurntirueData.prefab){
                GameObject.Find("ControllerContainer").GetComponent<DesignController>().SelectFurniture(
                    selectedReplaceFurniture, selectedReplaceFurniture.GenBox());
            }else{
                StartCoroutine(selectedReplaceFurniture.DownloadFurntiure(null, false));
            }
        }

        GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
    }

    public void OpenPanel(Window window)
    {
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        
        showingWindow = window;
        updatePresetMenu();

        // Each label reads one row of the language table, picking the column for the current
        // language index.
        Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[150][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ColorPanel/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[140][VersionSelect.Instance.GetLangIndex()];
        Container.Find("MaterialPanel/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[139][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ConfirmBtn/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[144][VersionSelect.Instance.GetLangIndex()];

        // Rows 0 to 3 of this table fill the material buttons in order. The first button's text is
        // found with GetComponentInChildren, and the others through their "Broad/name" child.
        var curtainMaterialLang = FlatStructureStylePanel.Instance.LoadContext("lang - CurtainMaterialCat");

        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn").GetComponentInChildren<TextMeshProUGUI>().text
            = curtainMaterialLang[0][VersionSelect.Instance.GetLangIndex()];
        
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (1)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = curtainMaterialLang[1][VersionSelect.Instance.GetLangIndex()];    
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (3)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = curtainMaterialLang[2][VersionSelect.Instance.GetLangIndex()];      
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (4)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = curtainMaterialLang[3][VersionSelect.Instance.GetLangIndex()]; 

        Container.gameObject.SetActive(true);
    }
}
