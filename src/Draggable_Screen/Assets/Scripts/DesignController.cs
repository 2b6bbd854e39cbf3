/*
 * Drives the design screen's material list, paint shades, search filter, project-settings save, UI
 * visibility and an AI prompt built from what the camera sees. Portrait views are reached through
 * dv and landscape views through dlc and dlc.dlv. Several methods finish their own work and then
 * call the same-named method on dlc so both layouts stay in step; SaveSetting calls it first.
 * LoadMaterialsList is a coroutine that locks the category buttons, waits for data, rebuilds the
 * button list and then unlocks them. GoAINow screenshots the view with a temporary camera,
 * ray-tests windows, doors, curtains and furniture, and hands the image and prompt to the AI
 * panel. HideUI keeps the chosen visibility in ShowIU so later calls can restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class DesignController : Controller
{
    /// <summary>
    /// Works in two clicks: when the settings panel is closed it only opens it, and when it is open
    /// it checks the three fields, asks for login if needed, then saves and renders.
    /// </summary>
    public void SaveSetting()
    {
        // Runs before any check, so the landscape side reacts to every click, including the first
        // one that only opens the panel.
        dlc.SaveSetting();
        // All three warnings are cleared first so that after this click only the fields that are
        // still empty show one.
        dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PNWarning").gameObject.SetActive(false);
        dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/CNWarning").gameObject.SetActive(false);
        dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PHWarning").gameObject.SetActive(false);
        if (dv.ProjectSettingPanel.gameObject.activeSelf)
        {
            // A field counts as filled when its text is anything other than "", so a field holding
            // only spaces passes.
            if (dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text != "" &&
                dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text != "" &&
                dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text != "")
            {
                // Without a login the DesigningLogin flag is set and the login page opened;
                // nothing is saved on this click.
                if(!GetComponent<MainController>().IsLogined)
                {
                    GetComponent<MainController>().DesigningLogin = true;
                    GetComponent<MainController>().GoLoginPage();
                    return;
                }
                // Render is handed to SaveDesign as a callback, so it runs from inside that
                // coroutine rather than straight after StartCoroutine returns.
                Action action = new Action(()=>
                {
                    Render();
                });
                StartCoroutine(SaveDesign(action, true, false));
            }
            else
            {
                // Each empty field lights its own warning; with the project name and contact
                // empty, PNWarning and PHWarning show while CNWarning stays hidden.
                if (dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ProjectNameField").GetComponent<InputField>().text == "")
                {
                    dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PNWarning").gameObject.SetActive(true);
                }
                if(dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ClientNameField").GetComponent<InputField>().text == "")
                {
                    dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/CNWarning").gameObject.SetActive(true);
                }
                if (dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/ContactField").GetComponent<InputField>().text == "")
                {
                    dv.ProjectSettingPanel.Find("Viewport/Content/ProjectSettingPanel/PHWarning").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Opening the panel swaps the material set for the camera set and hides the hints and
            // the bottom selector, with no validation yet.
            dv.MaterialSet.gameObject.SetActive(false);
            dv.CameraSet.gameObject.SetActive(true);
            dv.SetCameraHintMeg.gameObject.SetActive(false);
            dv.RenderHintMeg.gameObject.SetActive(false);
            dv.CameraBottomSelector.gameObject.SetActive(false);
            dv.ProjectSettingPanel.gameObject.SetActive(true);
            return;
        }
    }
    
     /// <summary>
     /// Clears every button's highlight, then relights those matching the selected structure;
     /// FloorDataUsing wins, so MaterialUsing is only compared when FloorDataUsing is null, and
     /// with no selection every highlight stays off.
     /// </summary>
     public void HighlightMaterialsList()
    {
        foreach (var item in dv.MaterialBtnConent)
        { 
            ((Transform)item).transform.Find("highlight").gameObject.SetActive(false);
            if (SelectedFlatStructure != null)
            {
                if (SelectedFlatStructure.FloorDataUsing != null)
                {
                    if (((Transform) item).GetComponent<MaterialBtn>().BtnFloorData == SelectedFlatStructure.FloorDataUsing)
                    {
                        ((Transform)item).transform.Find("highlight").gameObject.SetActive(true);
                    }
                }
                else if (SelectedFlatStructure.MaterialUsing != null)
                {
                    if (((Transform) item).GetComponent<MaterialBtn>().btnMaterialData == SelectedFlatStructure.MaterialUsing)
                    {
                        ((Transform)item).transform.Find("highlight").gameObject.SetActive(true);
                    }
                }
            }
        }

        // Gives the landscape list the same treatment.
        dlc.HighlightMaterialsList();
    }

    /// <summary>
    /// In the Pattern or Style steps the list is not rebuilt, but the loading roll is still hidden
    /// and the category buttons re-enabled at the end.
    /// </summary>
    public IEnumerator LoadMaterialsList(string type)
    {
        if (RoomStep != RoomStepEnum.Pattern && RoomStep != RoomStepEnum.Style)
        {
            Debug.Log("LoadMaterialsList - " + type);
            // The roll is shown and the category buttons disabled so another category cannot be
            // picked while this load runs.
            dlc.dlv.LoadingRoll.gameObject.SetActive(true);
            foreach (var item in dlc.dlv.MaterialCatConent.GetComponentsInChildren<Button>())
            {
                item.enabled = false;
            }

            // Polls every 0.1 s of real time, unaffected by timeScale, while both the button list
            // and the floor data list are empty; one item in either ends the wait.
            while (dv.MaterialBtnConent.childCount < 1 && GetComponent<MainController>().GetFloorDataList().Count < 1)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }

            // Destroy is deferred to the end of the frame, so the old buttons stay children until
            // then while the new ones are added beside them.
            foreach (Transform element in dv.MaterialBtnConent)
            {
                Destroy(element.gameObject);
            }

            // The default button is built first; clicking it clears every highlight, resets the
            // selected structure and rechecks which apply panel should show.
            GameObject DefaultBtn = Instantiate(((DesignModel)_myData).MaterialBtn);
            DefaultBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/MatDefaultIcon");
            DefaultBtn.transform.SetParent(dv.MaterialBtnConent);
            DefaultBtn.transform.localScale = Vector3.one;
            DefaultBtn.GetComponent<RectTransform>().localPosition = Vector3.zero;
            DefaultBtn.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);
            DefaultBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (var item in dv.MaterialBtnConent.GetComponentsInChildren<Button>())
                {
                    item.transform.Find("highlight").gameObject.SetActive(false);
                }

                if (SelectedFlatStructure != null)
                {
                    SelectedFlatStructure.SetDefault();
                }

                CheckActiveMatApplyWayPan();
            });
            // Every reload hides all four apply-way panels whatever the type.
            dv.ApplyFloorWayPanel.gameObject.SetActive(false);
            dv.ApplyWayPanel.gameObject.SetActive(false);
            dv.ApplyCeilingWayPanel.gameObject.SetActive(false);
            dv.PatternWayBtnPanel.gameObject.SetActive(false);
            // Paint and WallPaper take entries from the materials data whose type matches exactly;
            // any other type takes floor data whose pattern contains the type string.
            if (type == "Paint" || type == "WallPaper")
            {
                // Paint shows the colour sub-scroll; WallPaper hides both sub-scrolls.
                if (type == "Paint")
                {
                    dv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
                    dv.MaterialBtnScroll.Find("PatternBtnScroll").gameObject.SetActive(false);
                    dv.MaterialBtnScroll.Find("ColorBtnScroll").gameObject.SetActive(true);
                }
                else
                {
                    dv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
                    dv.MaterialBtnScroll.Find("PatternBtnScroll").gameObject.SetActive(false);
                    dv.MaterialBtnScroll.Find("ColorBtnScroll").gameObject.SetActive(false);
                }
                foreach (var item in GetComponent<MainController>().GetMaterialsData())
                {
                    if (item.type == type)
                    {
                        GameObject BtnInstence = Instantiate(((DesignModel)_myData).MaterialBtn);
                        if (type == "Paint")
                        {
                            BtnInstence.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dv.MaterialBtnConent, item, false);
                        }
                        else
                        {
                            BtnInstence.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dv.MaterialBtnConent, item,true);
                        }

                        // Each matching material button starts downloading its texture at once.
                        BtnInstence.GetComponent<MaterialBtn>().DownloadMaterialTexture(true);
                        // Buttons that fail an active search are still created but hidden, so
                        // SearchCurrent can show them again when the text changes.
                        if (IsMaterialSearching)
                        {
                            if (!item.TextureName.Contains(dv.MaterialSearchIF.text))
                            {
                                BtnInstence.SetActive(false);
                            }
                        }
                    }
                }
            }
            else
            {
                dv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "";
                dv.MaterialBtnScroll.Find("PatternBtnScroll").gameObject.SetActive(true);
                dv.MaterialBtnScroll.Find("ColorBtnScroll").gameObject.SetActive(false);
                // i counts matching floor data buttons; the postfix ++ compares before adding, so
                // with 8 matches only buttons 0–4 download now and 5–7 do not.
                int i = 0;
                foreach (var item in GetComponent<MainController>().GetFloorDataList())
                {
                    if (item.pattern.Contains(type))
                    {
                        GameObject BtnInstence = Instantiate(((DesignModel)_myData).MaterialBtn);
                        BtnInstence.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dv.MaterialBtnConent, item);

                        //adjust pattern floordata btns to the first five
                        if (i++ < 5)
                        {
                            BtnInstence.GetComponent<MaterialBtn>().DownloadMaterialTexture(true);
                        }
                        
                        if (IsMaterialSearching)
                        {
                            // A floor data button stays visible when either its id or its name
                            // contains the search text.
                            if (!item.id.Contains(dv.MaterialSearchIF.text) && !item.name.Contains(dv.MaterialSearchIF.text))
                            {
                                BtnInstence.SetActive(false);
                            }
                        }
                    }
                }
            }

            dlc.LoadMaterialsList(type);
        }

        // Reached on both branches, so the lock taken above is always released.
        dlc.dlv.LoadingRoll.gameObject.SetActive(false);
        foreach (var item in dlc.dlv.MaterialCatConent.GetComponentsInChildren<Button>())
        {
            item.enabled = true;
        }

        Debug.Log("LoadMaterialsList - End");
    }

    /// <summary>
    /// Rebuilds the colour row as 15 shades of color, each 2% darker than the last; starting from r
    /// = 1.0 the channels go 1.0, 0.98, 0.9604 … down to 0.98^14 ≈ 0.754.
    /// </summary>
    public void GenPaintColorBtn(MaterialData md, Color color, Color colorHighligh)
    {
        float r0 = color.r;
        float g0 = color.g;
        float b0 = color.b;

        // Old shade buttons are destroyed first so repeated calls do not pile up rows.
        foreach (var item in dv.ColorBtnConent)
        {
            Destroy(((Transform) item).gameObject);
        }

        for (int i = 0; i < 15; i++)
        {
            Color buttonColor = new Color(r0, g0, b0, 255);
            GameObject BtnInstence = Instantiate(((DesignModel)_myData).MaterialBtn);
            BtnInstence.transform.Find("Image").GetComponent<Image>().sprite = null;
            BtnInstence.transform.Find("Image").GetComponent<Image>().color = buttonColor;
            BtnInstence.GetComponent<MaterialBtn>().MaterialBtnSetup(transform, dv.ColorBtnConent, md, buttonColor);
            BtnInstence.transform.localScale = Vector3.one;
            // A shade is highlighted only when it equals colorHighligh, which happens when the
            // highlight colour came from the same base colour and step.
            if (buttonColor == colorHighligh)
            {
                BtnInstence.transform.Find("highlight").gameObject.SetActive(true);
            }
            // Scaling all three channels by the same factor darkens the shade while keeping their
            // ratio.
            r0 *= 0.98f;
            g0 *= 0.98f;
            b0 *= 0.98f;
        }
        
        dv.ColorBtnConent.gameObject.SetActive(true);
        // Switches the bottom bar to index 1 and titles the sub-scroll before the landscape side
        // builds its copy.
        SetMaterialBottom(1);
        dv.MaterialBtnScroll.Find("SubScrollTitle").GetComponent<Text>().text = "油漆顏色";
        
        dlc.GenPaintColorBtn(md, color, colorHighligh);
    }

    /// <summary>
    /// Shows or hides buttons by whether their identifying strings contain SKUorID; since every
    /// string contains "", an empty argument runs both blocks whatever the step and shows every
    /// button.
    /// </summary>
    public void SearchCurrent(string SKUorID = "")
    {
        if (RoomStep == RoomStepEnum.Floor || RoomStep == RoomStepEnum.Wall || SKUorID == "")
        {
            foreach (Transform item in dv.MaterialBtnConent)
            {
                var btnMat = item.GetComponent<MaterialBtn>();
                // Material buttons match on TextureName; floor data buttons on id or name; buttons
                // with any other Type keep their current state.
                if (btnMat.Type == "material")
                {
                    if (!btnMat.btnMaterialData.TextureName.Contains(SKUorID))
                    {
                        item.gameObject.SetActive(false);
                    }
                    else
                    {
                        item.gameObject.SetActive(true);
                    }
                }
                else if (btnMat.Type == "floordata")
                {
                    if (!btnMat.BtnFloorData.id.Contains(SKUorID) && !btnMat.BtnFloorData.name.Contains(SKUorID))
                    {
                        item.gameObject.SetActive(false);
                    }
                    else
                    {
                        item.gameObject.SetActive(true);
                    }
                }
            }
        }
        
        // Furniture buttons stay visible when either FurnitureName or FurnitureID contains the
        // text.
        if (RoomStep == RoomStepEnum.Furniture || SKUorID == "")
        {
            foreach (Transform item in dv.FurnitureScroll.Find("BtnScroll/Viewport/Content"))
            {
                var btnMat = item.GetComponent<FurnitureBtn>();
                if (!btnMat.FurnitureName.Contains(SKUorID)  && !btnMat.FurnitureID.Contains(SKUorID))
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
        }


        dlc.SearchCurrent(SKUorID);
    }
    
    public void GoAINow()
    {
        // Selection bounds, measurements and curtain selection are turned off first so they do not
        // appear in the screenshot.
        if (Furniture.SelectedFurniture != null)
        {
            Furniture.SelectedFurniture.ShowBoundsRenderer(false);
            Furniture.SelectedFurniture.ShowMeaurement(false);
        }
        if (Window.SelectedWindow != null && Window.SelectedWindow.GetComponentInChildren<Curtain>(true) != null)
        {
            Window.SelectedWindow.GetComponentInChildren<Curtain>(true).OnDisselect();
        }
        
        // The temporary camera copies the pose of CameraArray and of its child camera, takes one
        // photo and is destroyed once the panel has the texture.
        GameObject AINowCamInstance = Instantiate(Resources.Load<GameObject>("Prefabs/Camera/AINowCamera"));
        AINowCamInstance.transform.position = CameraArray.transform.position;
        AINowCamInstance.transform.rotation = CameraArray.transform.rotation;
        AINowCamInstance.transform.GetComponentInChildren<Camera>().transform.rotation = CameraArray.transform.GetComponentInChildren<Camera>().transform.rotation;
        
        AINowCamInstance.GetComponent<CameraNormal>().TakeNormalPhoto(false);
        Texture2D text2D = AINowCamInstance.GetComponent<CameraNormal>().ScreenshotTexture;

        bool hasSeeWindow = false;
        bool hasSeeDoor = false;

        Transform RayReference = CameraArray.GetComponentInChildren<Camera>().transform.Find("RayReference");

        
        int seeDuoWindowNum = 0;

        // A window counts as seen when a point 1 unit above its pivot lands in viewport 0–0.8 on
        // both axes and a ray from RayReference hits the window itself first; a window at viewport
        // (0.5, 0.9) or one behind a wall is skipped.
        foreach (var item in ((DesignModel)_myData).WindowList)
        {
            var compareWorldPos = new Vector3(item.transform.position.x, item.transform.position.y + 1, item.transform.position.z);
            Vector3 viewPos = CameraArray.GetComponentInChildren<Camera>().WorldToViewportPoint(compareWorldPos);
            if (viewPos.x >= 0  && viewPos.x <= 0.8 && viewPos.y >= 0 && viewPos.y <= 0.8)//in sight
            {
                RayReference.LookAt(compareWorldPos);
                RaycastHit seeSightHit;
                if (Physics.Raycast(RayReference.position, RayReference.forward, out seeSightHit, float.PositiveInfinity))
                {
                    if (seeSightHit.transform.gameObject == item.transform.gameObject)
                    {
                        hasSeeWindow = true;
                        seeDuoWindowNum++;
                    }
                }
            }
        }
        // Doors use the same test, but the loop stops at the first door seen because only the flag
        // is needed, while windows keep counting.
        foreach (var item in ((DesignModel)_myData).DoorList)
        {
            var compareWorldPos = new Vector3(item.transform.position.x, item.transform.position.y + 1, item.transform.position.z);
            Vector3 viewPos = CameraArray.GetComponentInChildren<Camera>().WorldToViewportPoint(compareWorldPos);
            if (viewPos.x >= 0  && viewPos.x <= 0.8 && viewPos.y >= 0 && viewPos.y <= 0.8)//in sight
            {
                RayReference.LookAt(compareWorldPos);
                RaycastHit seeSightHit;
                if (Physics.Raycast(RayReference.position, RayReference.forward, out seeSightHit, float.PositiveInfinity))
                {
                    if (seeSightHit.transform.gameObject == item.transform.gameObject)
                    {
                        hasSeeDoor = true;
                    }
                }
            }
            if (hasSeeDoor)
            {
                break;
            }
        }
        
        Debug.LogError(" seeDuoWindowNum = " + seeDuoWindowNum);

        string prompt = "";

        // Scans every GameObject in the scene; curtains are tested at their pivot with a wider
        // window of −0.1 to 0.9.
        foreach(var item in UnityEngine.Object.FindObjectsOfType<GameObject>()){
            if(item.GetComponent<Curtain>()){
                Vector3 compareWorldPos = item.transform.position;
                Vector3 viewPos = CameraArray.GetComponentInChildren<Camera>().WorldToViewportPoint(compareWorldPos);
                if(viewPos.x >=-0.1f  && viewPos.x <=0.9f && viewPos.y >=-0.1f && viewPos.y <=0.9f){//in sight
                        RayReference.LookAt(compareWorldPos);
                        RaycastHit seeSightHit;
                    if(Physics.Raycast(RayReference.position, RayReference.forward, out seeSightHit, float.PositiveInfinity)){
                        // A PromptSet already contained in the prompt, even inside a longer entry,
                        // is not added again; entries are joined with ", ".
                        if (seeSightHit.transform.gameObject == item && !prompt.Contains((item.GetComponent<Curtain>().PromptSet)))
                        {
                            if (prompt != "")
                                prompt = prompt + ", " + item.GetComponent<Curtain>().PromptSet;
                            else
                                prompt += item.GetComponent<Curtain>().PromptSet;
                        }
                    }
                }
            }

            if (item.GetComponent<Furniture>())
            {
                // These two objects, matched by exact name, get a fixed PromptSet before the
                // visibility test.
                if(item.name == "F_ab80ad5c-49fd-4924-bb26-26c35a768a22")
                {
                    item.GetComponent<Furniture>().PromptSet = "Smart TV";
                }
                if(item.name == "F_2d289dcd-31c2-4359-82cf-0f1c0cdc8ca1")
                {
                    item.GetComponent<Furniture>().PromptSet = "Basin";
                }
                // Furniture with an empty PromptSet never contributes to the prompt.
                if (item.GetComponent<Furniture>().PromptSet != "")
                {
                    Vector3 compareWorldPos;
                    // Floor furniture is tested 0.2 above its pivot, while WallObject pieces are
                    // tested at the pivot itself.
                    if (!(item.GetComponent<Furniture>() is WallObject))
                    {
                        compareWorldPos = new Vector3(item.transform.position.x, item.transform.position.y + 0.2f, item.transform.position.z);
                    }
                    else
                    {
                        compareWorldPos = item.transform.position;
                    }
                    
                    Vector3 viewPos = CameraArray.GetComponentInChildren<Camera>().WorldToViewportPoint(compareWorldPos);
                    if (viewPos.x >= -0.1f && viewPos.x <= 0.9f && viewPos.y >= -0.1f && viewPos.y <= 0.9f)
                    {
                        RayReference.LookAt(compareWorldPos);
                        RaycastHit seeSightHit;
                        if (Physics.Raycast(RayReference.position, RayReference.forward, out seeSightHit, float.PositiveInfinity))
                        {
                            if (seeSightHit.transform.gameObject == item && !prompt.Contains((item.GetComponent<Furniture>().PromptSet)))
                            {
                                if (prompt != "")
                                    prompt = prompt + ", " + item.GetComponent<Furniture>().PromptSet;
                                else
                                    prompt += item.GetComponent<Furniture>().PromptSet;
                            }
                        }
                    }
                }
            }
        }
        // The window count is added only for two or more windows, so "Sofa" with 3 seen becomes
        // "Sofa, 3 windows".
        if (seeDuoWindowNum > 1)
        {
            prompt = prompt + ", " + seeDuoWindowNum + " windows";
        }

        Debug.LogError(prompt);
        
        // Passes the screenshot, both flags and the prompt to the AI panel before the temporary
        // camera is destroyed.
        MainUIController.AIInstance.ActiveAIPanel(true,text2D,hasSeeWindow,hasSeeDoor,prompt);
        Destroy(AINowCamInstance);
    }
    
    /// <summary>
    /// With check false, ishide is stored in ShowIU and applied: true shows both groups and clears
    /// the highlight, false hides them and lights it. With check true, the buttons follow ishide;
    /// false hides the groups without touching ShowIU, and true replays the stored ShowIU.
    /// </summary>
    public void HideUI(bool ishide, bool check = false)
    {
        if (check)
        {
            dv.HideUIBtn.gameObject.SetActive(ishide);
            dlc.dlv.HideUIBtn.gameObject.SetActive(ishide);
            dlc.dlv.ShowUIBtn.gameObject.SetActive(ishide);
            if (!ishide)
            {
                dv.Portrait.Find("Group").gameObject.SetActive(ishide);
                dlc.dlv.Landscape.Find("Group").gameObject.SetActive(ishide);
            }
            else
            {
                HideUI(ShowIU);
            }
        }
        else
        {
            ShowIU = ishide;
            if (ishide)
            {
                dv.HideUIBtn.transform.Find("hightlight").gameObject.SetActive(false);
                dlc.dlv.HideUIBtn.gameObject.SetActive(false);
                dlc.dlv.ShowUIBtn.gameObject.SetActive(false);
                dv.Portrait.Find("Group").gameObject.SetActive(true);
                dlc.dlv.Landscape.Find("Group").gameObject.SetActive(true);
            }
            else
            {
                dv.HideUIBtn.transform.Find("hightlight").gameObject.SetActive(true);
                dlc.dlv.HideUIBtn.gameObject.SetActive(false);
                dlc.dlv.ShowUIBtn.gameObject.SetActive(false);
                dv.Portrait.Find("Group").gameObject.SetActive(false);
                dlc.dlv.Landscape.Find("Group").gameObject.SetActive(false);
            }
        }
    }
}
