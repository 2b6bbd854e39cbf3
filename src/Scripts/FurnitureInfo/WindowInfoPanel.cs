/*
 * Drives a panel for replacing a window's style. On startup it picks a layout container by screen
 * aspect ratio, makes the material and brand lists single-selection, and fills a list with one
 * button per window model found under Resources. OpenPanel fetches the DesignController and shows
 * the container. Clicking a model button records it as the pending style, and ConfirmChange
 * applies that style's name to Window.SelectedWindow. ClosePanel expects OpenPanel to have run
 * first, since it clears a field on the controller that OpenPanel fetches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WindowInfoPanel : MonoBehaviour
{
    public static WindowInfoPanel Instance;
    public Transform Container;
    public Transform ColorContent, MaterialContent, BrandContent;
    public Transform ReplaceFurnitureContent;
    public Button ConfirmBtn, CloseBtn;

    Window showingWindow;
    Transform selectedWindowStyle;

    DesignController dc;
    public GameObject WindowBtn;
    private void Awake()
    {
        Instance = this;

        // An aspect of 1.7 or wider (e.g. 1920/1080 ≈ 1.78) uses the phone layout, while 4:3 ≈
        // 1.33 uses the default one; every later Find is relative to the chosen container.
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
        ConfirmBtn.onClick.AddListener(delegate () { ConfirmChange(); });
        CloseBtn = Container.Find("closeBtn").GetComponent<Button>();
        CloseBtn.onClick.AddListener(delegate () { ClosePanel(); });

        //materials
        foreach (Transform btn in MaterialContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            // Each handler turns off every highlight in the list and then turns on its own, so at
            // most one entry stays lit.
            btn.GetComponent<Button>().onClick.AddListener(delegate () {
                foreach (Transform item in MaterialContent)
                {
                    item.Find("Highlight").gameObject.SetActive(false);
                }
                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        // The first entry starts selected, which requires the list to have at least one child.
        MaterialContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);
        foreach (Transform btn in BrandContent)
        {
            btn.Find("Highlight").gameObject.SetActive(false);
            btn.GetComponent<Button>().onClick.AddListener(delegate () {
                foreach (Transform item in BrandContent)
                {
                    item.Find("Highlight").gameObject.SetActive(false);
                }
                btn.Find("Highlight").gameObject.SetActive(true);
            });
        }
        BrandContent.GetChild(0).Find("Highlight").gameObject.SetActive(true);
        updateWindowPresetMenu();
        // The panel stays hidden until OpenPanel shows it.
        Container.gameObject.SetActive(false);
    }

    private void updateWindowPresetMenu()
    {
        WindowBtn = Resources.Load<GameObject>("FurnitureInfo/ReplaceFurnitureBtn");

        //清空
        foreach (Transform item in ReplaceFurnitureContent)
        {
            // Removes any buttons already in the list before the model buttons are rebuilt.
            Destroy(item.gameObject);
        }

        GameObject[] myObjects = Resources.LoadAll<GameObject>("Prefabs/3DModels/Window/Model");
        for (int i = 0; i < myObjects.Length; i++)
        {
            GameObject furnitureBtn = Instantiate(WindowBtn, ReplaceFurnitureContent);
            // The FurnitureBtn component copied from the template is removed from each button, and
            // its click behaviour comes from the listener added below.
            Destroy(furnitureBtn.GetComponent<FurnitureBtn>());
            furnitureBtn.name = myObjects[i].name;
            furnitureBtn.transform.Find("title").GetComponent<TMPro.TextMeshProUGUI>().text = myObjects[i].name;
            furnitureBtn.transform.Find("detail").GetComponent<TMPro.TextMeshProUGUI>().text = "";
            // The icon is looked up under the Icon folder by the same name as the model.
            furnitureBtn.transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Window/Icon/" + myObjects[i].name);

            furnitureBtn.GetComponent<Button>().onClick.AddListener(delegate () {
                foreach (Transform item in ReplaceFurnitureContent)
                {
                    item.transform.Find("highlight").gameObject.SetActive(false);
                }
                furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                // The button's name equals the model name, and ConfirmChange passes that name on.
                selectedWindowStyle = furnitureBtn.transform;
            });
        }

    }


    public void ClosePanel()
    {
        // Drops the controller's pending replacement; dc is assigned in OpenPanel.
        dc.PreReplaceFurni = null;
        Container.gameObject.SetActive(false);
    }

    public void ConfirmChange()
    {
        Container.gameObject.SetActive(false);
        // If no window is selected or no style has been picked, nothing changes, but the panel
        // still closes. The target is the static Window.SelectedWindow, not showingWindow.
        if (Window.SelectedWindow != null &&selectedWindowStyle != null)
        {
            Window.SelectedWindow.UpdateWindowType(selectedWindowStyle.name);
        }
      
        // The controller's furniture popup is closed whether or not a style was applied.
        GameObject.Find("ControllerContainer").GetComponent<DesignController>().CloseFurniturePopup();
    }



    public void OpenPanel(Window window)
    {
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        showingWindow = window;
        Container.gameObject.SetActive(true);
    }
}
