/*
 * Drives a material picker for the selected floor, wall or ceiling of the current room.
 * TriggerPanel fills the category list from a text resource under Resources/Lang and auto-clicks
 * the first category. That click starts LoadMaterialsList, which fills the color and result lists
 * from MainController data. Button listeners record one choice at a time in SelectedFloorData,
 * SelectedMaterialData or SelectedSubColor, along with IsAll and the floor pattern. ApplyMaterial
 * reads these fields to start the matching paint or tiling call, then closes the panel.
 * TriggerPanel must run before any list or apply button, because every listener reads the
 * DesignController it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FlatStructureStylePanel : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until this component's Start has run.
    /// </summary>
    public static FlatStructureStylePanel Instance;
    public Transform Container;
    public Transform ColorContent, MaterialContent, ResultContent, LoadingBlock;
    public Button PatternBtn, ConfirmBtn;
    public Transform PatternWayBtnPanel;

    /// <summary>
    /// Stored by TriggerPanel and read by every listener, LoadMaterialsList, SetMaterialPattern and
    /// ApplyMaterial; before the first TriggerPanel these would dereference null.
    /// </summary>
    DesignController dc;

    /// <summary>
    /// At most one of SelectedFloorData and SelectedMaterialData is non-null at a time: each list
    /// listener sets one and clears the other, and TriggerPanel clears both.
    /// </summary>
    public FloorData SelectedFloorData;
    public MaterialData SelectedMaterialData;
    public Color SelectedSubColor;
    /// <summary>
    /// Set to true only by the swatches built in GenPaintColorBtn, and reset by every other
    /// selection, so a stale swatch choice never outlives a new material pick.
    /// </summary>
    public bool IsSelectedSubColor;

    /// <summary>
    /// Starts false (the bool default) until the ALL button is pressed; ApplyMaterial uses it for
    /// walls only, and ceilings and floors ignore it.
    /// </summary>
    public bool IsAll;

    IEnumerator IconDownloadProccess = null;

    void Start()
    {
        Instance = this;
        // Wide screens take the phone layout: 1920x1080 gives 1.78 and picks ContainerPhone, while
        // 4:3 gives 1.33 and picks Container. Every later Find is relative to whichever one was
        // chosen.
        if (Camera.main.aspect >= 1.7f)
        {
            Container = transform.Find("ContainerPhone");
        }
        else
        {
            Container = transform.Find("Container");
        }
        MaterialContent = Container.Find("MaterialPanel/List/Viewport/Content");
        ColorContent = Container.Find("ColorPanel/List/Viewport/Content");
        ResultContent = Container.Find("ResultPanel/List/Viewport/Content");
        PatternBtn = Container.Find("ResultPanel/List/PatternBtn").GetComponent<Button>();
        ConfirmBtn = Container.Find("ConfirmBtn").GetComponent<Button>();
        PatternWayBtnPanel = Container.Find("ResultPanel/List/PatternWayBtnPanel");
        LoadingBlock = Container.Find("LoadingBlock");


        // Only toggles the pattern panel's visibility; the pattern itself is chosen by the buttons
        // wired below.
        PatternBtn.onClick.AddListener(() =>
        {
            PatternWayBtnPanel.gameObject.SetActive(!PatternWayBtnPanel.gameObject.activeSelf);
        });

        Transform PatternContent = PatternWayBtnPanel.Find("Scroll/Viewport/Content");

        // Each button passes two values: the first is cast to PlaceMethod, and the second must
        // equal the button's sibling index under Content so that the right highlight lights up (0
        // to 8 in the order listed here).
        PatternContent.Find("parallel-horizontal").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(6, 0);
        });
        PatternContent.Find("random-horizontal").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(7, 1);
        });
        PatternContent.Find("staggered_horizontal 6-8").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(8, 2);
        });
        PatternContent.Find("parallel-vertical").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(3, 3);
        });
        PatternContent.Find("random-vertical").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(4, 4);
        });
        PatternContent.Find("staggered_vertical 6-8").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(5, 5);
        });
        PatternContent.Find("parallel-slope").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(9, 6);
        });
        PatternContent.Find("random-slope").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(10, 7);
        });
        PatternContent.Find("staggered_slope 6-8").GetComponent<Button>().onClick.AddListener(() =>
        {
            SetMaterialPattern(11, 8);
        });

        // This and ALL act as a two-way toggle: the Outline marks the active choice and IsAll
        // carries it to ApplyMaterial.
        Container.Find("ResultPanel/List/Applyway/This").GetComponent<Button>().onClick.AddListener(() =>
        {
            Container.Find("ResultPanel/List/Applyway/This").GetComponent<Outline>().enabled = true;
            Container.Find("ResultPanel/List/Applyway/ALL").GetComponent<Outline>().enabled = false;
            IsAll = false;
        });
        Container.Find("ResultPanel/List/Applyway/ALL").GetComponent<Button>().onClick.AddListener(() =>
        {
            Container.Find("ResultPanel/List/Applyway/This").GetComponent<Outline>().enabled = false;
            Container.Find("ResultPanel/List/Applyway/ALL").GetComponent<Outline>().enabled = true;
            IsAll = true;
        });

        ConfirmBtn.onClick.AddListener(() =>
        {
            ApplyMaterial();
        });

        Container.Find("closeBtn").GetComponent<Button>().onClick.AddListener(()=>
        {
            ClosePanel();
        });


    }

    /// <summary>
    /// Returns silently when no room or structure is selected. Otherwise it remembers dc, picks the
    /// title and the category file by structure type and room type, clears the old selection and
    /// rebuilds the category buttons. It then sets all localized labels and shows the panel.
    /// </summary>
    public void TriggerPanel(DesignController dc)
    {
        if (dc.CurrentRoom == null)
        {
            return;
        }
        if (dc.SelectedFlatStructure == null)
        {
            return;
        }
        this.dc = dc;
        dc.SetMaterialBottom(3);


        List<string[]> catList = new List<string[]>();
        DesignModel dm = dc.GetDesignModle();
        // If the selection is none of Floor, Wall or Ceiling, catList stays empty and no category
        // buttons are built.
        if (dc.SelectedFlatStructure is Floor)
        {
            Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[136][VersionSelect.Instance.GetLangIndex()];
            // Kitchen and bathroom floors and walls share the CommonMat category file; other rooms
            // use the floor- or wall-specific file.
            if (dc.CurrentRoom.RoomType == Room.RoomTypeEnum.Kitchen)//廚房地面特別處理
            {
                catList = LoadContext("lang - CommonMat");
            }
            else if (dc.CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom)
            {
                catList = LoadContext("lang - CommonMat");
            }
            else
            {
                catList = LoadContext("lang - FloorNormal");
            }
        }
        else if (dc.SelectedFlatStructure is Wall)
        {
            Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[137][VersionSelect.Instance.GetLangIndex()];
            if (dc.CurrentRoom.RoomType == Room.RoomTypeEnum.Kitchen)
            {
                catList = LoadContext("lang - CommonMat");
            }
            else if (dc.CurrentRoom.RoomType == Room.RoomTypeEnum.Bathroom)
            {
                catList = LoadContext("lang - CommonMat");
            }
            else
            {
                catList = LoadContext("lang - WallNormal");
            }
        }
        else if (dc.SelectedFlatStructure is Ceiling)
        {
            // Ceilings always use the wall category file, whatever the room type.
            Container.Find("title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[138][VersionSelect.Instance.GetLangIndex()];
            catList = LoadContext("lang - WallNormal");
        }

        // Clearing both selections here means Confirm does nothing until the user picks something
        // in the new lists.
        SelectedFloorData = null;
        SelectedMaterialData = null;
        foreach (Transform child in MaterialContent)
        {
            Destroy(child.gameObject);
        }
        // Column 1 of each row becomes the button name, which LoadMaterialsList uses as the
        // category key; the column at the current language index becomes the label.
        for (int i = 0; i < catList.Count; i++)
        {
            GameObject catbtn = Instantiate(Resources.Load<GameObject>("SelratoUIPrefabs/StructureMaterialCatBtn"), MaterialContent);
            catbtn.name = catList[i][1];
            catbtn.transform.Find("Broad/name").GetComponent<TextMeshProUGUI>().text = catList[i][VersionSelect.Instance.GetLangIndex()];
            // catbtn is declared inside the loop body, so each listener captures its own button.
            catbtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform child in MaterialContent)
                {
                    child.Find("Highlight").gameObject.SetActive(false);
                }
                catbtn.transform.Find("Highlight").gameObject.SetActive(true);
                ActiveMaterialCat(catbtn.transform);
            });
            // Invoking the first button both highlights it and starts loading its list, so the
            // panel opens with content already shown.
            if (i == 0)
            {
                catbtn.GetComponent<Button>().onClick.Invoke();
            }
        }
        IsSelectedSubColor = false;

        // The label texts come from the shared language table, indexed by row and then by the
        // current language.
        Container.Find("MaterialPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[139][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ColorPanel/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[140][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ResultPanel/List/Applyway/This/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[141][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ResultPanel/List/Applyway/ALL/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[142][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ResultPanel/List/PatternBtn/Image/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[143][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ConfirmBtn/title").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[144][VersionSelect.Instance.GetLangIndex()];
        Container.Find("LoadingBlock/title (1)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[155][VersionSelect.Instance.GetLangIndex()];


        // Only Container and outsideClose are shown or hidden; this component's own GameObject
        // stays active, so coroutines started here keep running after ClosePanel.
        Container.gameObject.SetActive(true);
        transform.Find("outsideClose").gameObject.SetActive(true);

    }


    public void ActiveMaterialCat(Transform button)
    {
        StartCoroutine(LoadMaterialsList(button.name));
    }

    /// <summary>
    /// Shows the loading block and waits until the data is ready. It then rebuilds the lists for
    /// one category: Paint fills ColorContent, WallPaper fills ResultContent with materials, and
    /// any other name fills ResultContent with floor data whose pattern contains that name.
    /// </summary>
    public IEnumerator LoadMaterialsList(string type)
    {
        Debug.LogError("load mat list - " + type);
        LoadingBlock.gameObject.SetActive(true);
        // Polls every 0.1 s in real time, so a zero timeScale does not stall it. It leaves as soon
        // as the result list already has children or the floor data list is non-empty.
        while (true)
        {
            if (ResultContent.childCount >= 1 || dc.GetComponent<MainController>().GetFloorDataList().Count >= 1)
            {
                break;
            }
            yield return new WaitForSecondsRealtime(0.1f);
        }

        // Destroy only takes effect at the end of the frame, so the old buttons are still counted
        // by the highlight loops during this frame.
        foreach (Transform child in ResultContent)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in ColorContent)
        {
            Destroy(child.gameObject);
        }
        GameObject matButton = Resources.Load<GameObject>("SelratoUIPrefabs/MaterialBtn");
        GameObject colirButton = Resources.Load<GameObject>("SelratoUIPrefabs/ColorBtn");
        LoadingBlock.gameObject.SetActive(false);

        // Paint and WallPaper come from the material list filtered by its type field; every other
        // category comes from the floor data list.
        if (type == "Paint" || type == "WallPaper")
        {
            int i = 0;
            // The loop variable is fresh on each iteration, so each listener keeps its own fd and
            // matbtn.
            foreach (MaterialData fd in dc.GetComponent<MainController>().GetMaterialsData())
            {
                if (fd.type != type)
                {
                    continue;
                }
                // i counts only Paint buttons, so only the first color gets the automatic click.
                if (type == "Paint")
                {

                    GameObject matbtn = Instantiate(colirButton, ColorContent);
                    ColorContent.gameObject.SetActive(true);
                    matbtn.GetComponent<Selrato_MaterialBtn>().btnMaterialData = fd;
                    matbtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        foreach (Transform child in ColorContent)
                        {
                            child.Find("highlight").gameObject.SetActive(false);
                        }
                        matbtn.transform.Find("highlight").gameObject.SetActive(true);
                        SelectedMaterialData = fd;
                        IsSelectedSubColor = false;
                        SelectedFloorData = null;
                        // For a wall the click only starts GenSubColor, and the final paint waits
                        // for Confirm. For a ceiling it paints at once, using a one-element list.
                        if (dc.SelectedFlatStructure is Wall)
                        {
                            StartCoroutine(((Wall)dc.SelectedFlatStructure).GenSubColor(fd));
                        }
                        else if (dc.SelectedFlatStructure is Ceiling)
                        {
                            List<Ceiling> list = new List<Ceiling>();
                            list.Add((Ceiling)dc.SelectedFlatStructure);
                            StartCoroutine(list[0].PaintMaterial(fd, list));
                        }
                    });

                    if (i == 0)
                    {
                        matbtn.GetComponent<Button>().onClick.Invoke();
                    }
                    i++;
                }
                else
                {

                    // WallPaper buttons show the file name and hide the color list; their click
                    // records the material without applying it.
                    GameObject matbtn = Instantiate(matButton, ResultContent);
                    matbtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = fd.FileName;
                    ColorContent.gameObject.SetActive(false);
                    matbtn.GetComponent<Selrato_MaterialBtn>().btnMaterialData = fd;
                    matbtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        SelectedMaterialData = fd;

                        foreach (Transform child in ResultContent)
                        {
                            child.Find("highlight").gameObject.SetActive(false);
                        }
                        matbtn.transform.Find("highlight").gameObject.SetActive(true);
                        IsSelectedSubColor = false;
                        SelectedFloorData = null;
                    });

                }
            }
            PatternBtn.gameObject.SetActive(false);
            PatternWayBtnPanel.gameObject.SetActive(false);
        }
        else
        {

            // Floor and tile entries match when their pattern contains the category name, so one
            // entry can appear under more than one category.
            foreach (FloorData fd in dc.GetComponent<MainController>().GetFloorDataList())
            {
                if (!fd.pattern.Contains(type))//type check
                {
                    continue;
                }
                GameObject matbtn = Instantiate(matButton, ResultContent);
                matbtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = fd.name;
                matbtn.GetComponent<Selrato_MaterialBtn>().BtnFloorData = fd;
                // Choosing a tile collapses the pattern panel but keeps dc.CurrentFloorPattern, so
                // the last chosen pattern carries over.
                matbtn.GetComponent<Button>().onClick.AddListener(() =>
                {

                    foreach (Transform child in ResultContent)
                    {
                        child.Find("highlight").gameObject.SetActive(false);
                    }
                    matbtn.transform.Find("highlight").gameObject.SetActive(true);
                    SelectedFloorData = fd;
                    IsSelectedSubColor = false;
                    SelectedMaterialData = null;
                    PatternWayBtnPanel.gameObject.SetActive(false);
                });
            }
            // The pattern button is offered only for floor-data categories; Paint and WallPaper
            // hide it along with its panel.
            PatternBtn.gameObject.SetActive(true);
            PatternWayBtnPanel.gameObject.SetActive(false);
            ColorContent.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Fills each result button's icon, using the cached sprite when one exists and otherwise
    /// downloading the texture from IconURL. Every child of ResultContent must carry a
    /// Selrato_MaterialBtn with MaterialData.
    /// </summary>
    public IEnumerator DownloadMaterialTexture()
    {
        foreach (Transform child in ResultContent)
        {
            MaterialData material = child.GetComponent<Selrato_MaterialBtn>().btnMaterialData;
            Image iconImage = child.Find("Icon/img").GetComponent<Image>();
            if (material.icon != null)
            {
                iconImage.sprite = material.icon;
                continue;
            }

            string absolutePath = material.IconURL;
            UnityEngine.Networking.UnityWebRequest iconRequest = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(absolutePath);
            UnityEngine.Networking.UnityWebRequestAsyncOperation iconOperation = iconRequest.SendWebRequest();
            // Yields once per frame until the request completes, so the download does not block
            // the frame.
            while (!iconOperation.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            // A failed request logs once and ends the whole loop, so the remaining buttons keep
            // their current icons.
            if (iconRequest.isNetworkError || iconRequest.isHttpError)
            {
                Debug.LogError("NetworkError");
                break;
            }

            // The texture is handed to the material, and the sprite is then read back from
            // material.icon; the handler and request are disposed only on this success path.
            Texture2D texture2D = ((UnityEngine.Networking.DownloadHandlerTexture)iconRequest.downloadHandler).texture;
            material.setTexture(texture2D);
            iconImage.sprite = material.icon;
            iconRequest.downloadHandler.Dispose();
            iconRequest.Dispose();
        }
    }

    /// <summary>
    /// Replaces the result list with 15 swatches of the given color, each 2% darker than the one
    /// before. Each swatch carries SelectedMaterialData, so that field should be set first; the
    /// Paint click handler does this before GenSubColor starts.
    /// </summary>
    public void GenPaintColorBtn(Color color)
    {
        foreach (Transform child in ResultContent)
        {
            Destroy(child.gameObject);
        }
        GameObject matButton = Resources.Load<GameObject>("SelratoUIPrefabs/MaterialBtn");

        float _r = color.r;
        float _g = color.g;
        float _b = color.b;

        // Worked example: with r = 1.0 the swatches get 1.0, 0.98, 0.9604 and so on, and the 15th
        // gets 0.98^14 ≈ 0.754; g and b scale the same way.
        for (int i = 0; i < 15; i++)
        {
            // The color is built before the channels are scaled, so the first swatch is the
            // unmodified input color.
            Color nCol = new Color(_r, _g, _b, 255f);
            _r *= 0.98f;
            _g *= 0.98f;
            _b *= 0.98f;
            GameObject matbtn = Instantiate(matButton, ResultContent);
            matbtn.transform.Find("Icon/img").GetComponent<Image>().sprite = null;
            matbtn.transform.Find("Icon/img").GetComponent<Image>().color = nCol;
            matbtn.transform.Find("title").GetComponent<TextMeshProUGUI>().text = "";
            matbtn.GetComponent<Selrato_MaterialBtn>().btnMaterialData = SelectedMaterialData;
            matbtn.GetComponent<Selrato_MaterialBtn>().SubColor = nCol;
            matbtn.transform.localScale = Vector3.one;
            // nCol is declared inside the loop, so each swatch's listener keeps its own color.
            matbtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform child in ResultContent)
                {
                    child.Find("highlight").gameObject.SetActive(false);
                }
                matbtn.transform.Find("highlight").gameObject.SetActive(true);

                SelectedSubColor = nCol;
                IsSelectedSubColor = true;

            });


        }

    }

    /// <summary>
    /// Highlights the button whose sibling index equals buttonIndex, clears the rest, and stores
    /// index as a PlaceMethod on dc for ApplyMaterial to use.
    /// </summary>
    public void SetMaterialPattern(int index, int buttonIndex)
    {
        // GetComponentsInChildren searches the whole panel, so sibling indexes are compared among
        // each button's own siblings, here the Content children.
        foreach (Button child in PatternWayBtnPanel.GetComponentsInChildren<Button>())
        {
            if (child.transform.GetSiblingIndex() == buttonIndex)
            {
                child.transform.Find("highlight").gameObject.SetActive(true);
            }
            else
            {
                child.transform.Find("highlight").gameObject.SetActive(false);

            }

        }
        dc.CurrentFloorPattern = (PlaceMethod)index;
    }

    /// <summary>
    /// Applies the current choice in this priority order: floor data first, then a sub-color
    /// swatch, then a plain material. With no selection it returns without closing.
    /// </summary>
    public void ApplyMaterial()
    {
        if (SelectedFloorData == null && SelectedMaterialData == null)
        {
            return;
        }
        if (SelectedFloorData != null)
        {
            Debug.Log("Floor");
            // Floors always get the whole room's floor list, whatever IsAll is; a non-floor
            // selection is cast to Wall here.
            if (dc.SelectedFlatStructure is Floor)
            {
                StartCoroutine(((Floor)dc.SelectedFlatStructure).GourpToGenFloor(SelectedFloorData, dc.CurrentFloorPattern, dc.CurrentRoom.GetFloorList()));
            }
            else
            {
                // IsAll chooses between every wall in the room and a one-element list with just
                // the selected wall.
                if (IsAll)
                {
                    StartCoroutine(((Wall)dc.SelectedFlatStructure).GourpToGenWallPaper(SelectedFloorData, dc.CurrentFloorPattern, dc.CurrentRoom.GetWallList()));
                }
                else
                {
                    StartCoroutine(((Wall)dc.SelectedFlatStructure).GourpToGenWallPaper(SelectedFloorData, dc.CurrentFloorPattern, new List<Wall>() { (Wall)dc.SelectedFlatStructure }));
                }

            }

        }
        else if (IsSelectedSubColor)//顏色
        {
            // Sub-color painting is a plain call, not a coroutine; ceilings always get only the
            // selected ceiling.
            Debug.Log("Color");
            if (dc.SelectedFlatStructure is Wall)
            {

                if (IsAll)
                {
                    ((Wall)dc.SelectedFlatStructure).PaintSubColor(SelectedMaterialData, SelectedSubColor, dc.CurrentRoom.GetWallList());
                }
                else
                {
                    ((Wall)dc.SelectedFlatStructure).PaintSubColor(SelectedMaterialData, SelectedSubColor, new List<Wall>() { (Wall)dc.SelectedFlatStructure });
                }
            }
            else if (dc.SelectedFlatStructure is Ceiling)
            {
                ((Ceiling)dc.SelectedFlatStructure).PaintSubColor(SelectedMaterialData, SelectedSubColor, new List<Ceiling>() { (Ceiling)dc.SelectedFlatStructure });
            }
        }
        else
        {
            // The fallback branch covers both WallPaper materials and a Paint color picked without
            // a swatch.
            Debug.Log("WallPapper");
            if (dc.SelectedFlatStructure is Wall)
            {

                if (IsAll)
                {
                    StartCoroutine(((Wall)dc.SelectedFlatStructure).PaintMaterial(SelectedMaterialData, dc.CurrentRoom.GetWallList()));
                }
                else
                {
                    StartCoroutine(((Wall)dc.SelectedFlatStructure).PaintMaterial(SelectedMaterialData, new List<Wall>() { (Wall)dc.SelectedFlatStructure }));
                }
            }
            else if (dc.SelectedFlatStructure is Ceiling)
            {
                StartCoroutine(((Ceiling)dc.SelectedFlatStructure).PaintMaterial(SelectedMaterialData, new List<Ceiling>() { (Ceiling)dc.SelectedFlatStructure }));
            }
        }
        // Closing only hides the UI, so the coroutines started above go on running on this
        // component.
        ClosePanel();

    }

    public List<string[]> LoadContext(string file)
    {
        List<string[]> catList = new List<string[]>();
        TextAsset langText = Resources.Load<TextAsset>("Lang/" + file);
        string[] newline = { "\r\n", "\r", "\n" };
        string[] lineDatas = langText.text.Split(newline, System.StringSplitOptions.None);
        for (uint i = 0; i < lineDatas.Length; i++)
        {
            string[] catDatas = lineDatas[i].Split(',');
            for (uint j = 0; j < catDatas.Length; j++)
            {
                // The full-width comma is swapped for an ASCII comma only after splitting, so a
                // field can hold a comma without breaking the columns.
                catDatas[j] = catDatas[j].Replace("，", ",");
            }
            catList.Add(catDatas);
        }

        return catList;
    }

    /// <summary>
    /// Stops the icon download coroutine when one is recorded, then hides the panel and its
    /// outside-click catcher.
    /// </summary>
    public void ClosePanel()
    {
        if (IconDownloadProccess != null)
        {
            StopCoroutine(IconDownloadProccess);
        }
        Container.gameObject.SetActive(false);
        transform.Find("outsideClose").gameObject.SetActive(false);
    }

}
