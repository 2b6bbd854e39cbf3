/*
 * Drives the door style popup. Awake picks the wide or narrow layout, wires the buttons, builds
 * the door style list once from the door models in Resources, and hides the popup. OpenPanel fills
 * in the localized labels and shows it. ConfirmChange passes the selected button's name to the
 * selected door as the new style. After ClosePanel, OpenPanel does nothing for 0.2 seconds,
 * tracked by the cooldown flag.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DoorInfoPanel : MonoBehaviour
{
    public static DoorInfoPanel Instance;

    public Transform Container;
    public Transform ColorContent;
    public Transform MaterialContent;
    public Transform BrandContent;

    public Transform ReplaceFurnitureContent;

    public Button ConfirmBtn;
    public Button CloseBtn;

    /// <summary>
    /// Set while closedColddown runs. OpenPanel returns early while it is true.
    /// </summary>
    bool cooldown = false;

    private Door showingDoor;
    /// <summary>
    /// The highlighted style button. Its name is the model name used by ConfirmChange.
    /// </summary>
    private Transform selectedDoorStyle;    
    DesignController dc;

    public GameObject DoorBtn;

    void Awake()
    {
        Instance = this;

        // At an aspect of 1.7 or more the "ContainerPhone" layout is used: 1920x1080 gives 1.78
        // and takes it, while 4:3 gives 1.33 and takes "Container".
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

        // Each listener captures its own btn, so a click lights only that button in the list.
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
        // The style list is built here only once, so it keeps the door models present in Resources
        // at startup.
        updateDoorPresetMenu();

        Container.gameObject.SetActive(false);
    }

    private void updateDoorPresetMenu()
    {
        
        DoorBtn = Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn");

        foreach (Transform t in ReplaceFurnitureContent)
        {
            Destroy(t.gameObject);
        }

        // Each loaded model yields one button, named after the model and showing the icon with the
        // same name under the Icon folder.
        var go = Resources.LoadAll<GameObject>("Prefabs/3DModels/Door/Model");

        for (int i = 0; i < go.Length; i++)
        {
            GameObject furnitureBtn = Instantiate<GameObject>(DoorBtn, ReplaceFurnitureContent);
            // Only the button's layout is reused here. Without FurnitureBtn, the selection is
            // carried by the button's name alone.
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());

            furnitureBtn.name = go[i].name;
            furnitureBtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = go[i].name;
            furnitureBtn.transform.Find("detail").GetComponent<TextMeshProUGUI>().text = "";
            furnitureBtn.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Door/Icon/" + go[i].name);

            // Unlike the curtain list, clicking the highlighted button again keeps it selected.
            furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform t in ReplaceFurnitureContent)
                {
                    t.transform.Find("highlight").gameObject.SetActive(false);
                }
                furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                selectedDoorStyle = furnitureBtn.transform;
            });
        }
    }

    /// <summary>
    /// Uses WaitForSecondsRealtime, so the 0.2 second cooldown still runs out when Time.timeScale
    /// is zero.
    /// </summary>
    IEnumerator closedColddown(){
        cooldown = true;
        yield return new WaitForSecondsRealtime(0.2f);
        cooldown = false;
    }

    /// <summary>
    /// Uses the dc stored by OpenPanel. The cooldown starts after hiding, so a click in the same
    /// moment cannot reopen the popup at once.
    /// </summary>
    public void ClosePanel(){
        dc.PreReplaceFurni = null;
        Container.gameObject.SetActive(false);
        StartCoroutine(closedColddown());
    }        

    public void ConfirmChange(){
        Container.gameObject.SetActive(false);

        // Needs both a selected door and a chosen style. Otherwise the popup just closes.
        if (Door.SelectedDoor != null && selectedDoorStyle != null)
        {
            Door.SelectedDoor.UpdateWindowType(selectedDoorStyle.name);
        }

        GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
    }

    public void OpenPanel(Door door)
    {
        // Ignores calls within 0.2 seconds of ClosePanel. The popup stays hidden, and dc and
        // showingDoor keep their old values.
        if(cooldown){
            return;
        }
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        
        showingDoor = door;

        Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[151][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ColorPanel/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[140][VersionSelect.Instance.GetLangIndex()];
        Container.Find("MaterialPanel/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[139][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ConfirmBtn/title").GetComponent<TextMeshProUGUI>().text 
            = VersionSelect.Instance.GetLangContext()[144][VersionSelect.Instance.GetLangIndex()];


        // Rows 0 to 5 of this table fill the six material buttons in order.
        var doorStyleLang = FlatStructureStylePanel.Instance.LoadContext("lang - DoorStyleCat");

        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn").GetComponentInChildren<TextMeshProUGUI>().text
            = doorStyleLang[0][VersionSelect.Instance.GetLangIndex()];
        
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (1)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = doorStyleLang[1][VersionSelect.Instance.GetLangIndex()];    
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (2)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = doorStyleLang[2][VersionSelect.Instance.GetLangIndex()];      
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (3)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = doorStyleLang[3][VersionSelect.Instance.GetLangIndex()]; 
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (4)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = doorStyleLang[4][VersionSelect.Instance.GetLangIndex()]; 
        Container.Find("MaterialPanel/List/Viewport/Content/FurnitureMaterialBtn (5)/Broad/name").GetComponent<TextMeshProUGUI>().text
            = doorStyleLang[5][VersionSelect.Instance.GetLangIndex()]; 

        Container.gameObject.SetActive(true);
    }
}
