/*
 * Holds the scene references and state for a step-by-step AI room image flow: step bar, room and
 * style lists, upload, output, history, deep-design panels and popups. Start selects the server
 * address, registers the static instance, looks up the UI on first run, creates the session and
 * task ids, deletes image folders left under the persistent data path by an earlier run, and
 * builds an alpha lookup table.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public partial class WebPelbeRo : MonoBehaviour
{
    #region var
    /// <summary>
    /// Assigned only in Start, so it stays null until this component's Start has run; if several
    /// instances exist, the last one to start replaces the others.
    /// </summary>
    public static WebPelbeRo Instance;

    public bool isAINow;//USER是否使用AI生成中

    //IMAGE
    //流程
    Transform[] StepIcon;
    Transform[] StepLine;
    Transform PreviewUpload;

    //彈出式視窗
    Transform DownloadSelectPanel;
    public bool CanSeeWindow;
    public bool CanSeeDoor;

    //Title
    Button BackBtn, HomeBtn;
    TextMeshProUGUI Title;
    //room
    Transform RoomContent;
    //style
    Transform StyleList, StyleContent;
    Transform SubStyleList, SubStyleContent;
    ToggleGroup RoomToggleGroup;

    Transform LeftInput, RightOutput;
    Transform MegPanel;
    Transform BottomPanel;

    //history
    Transform HistoryList,HistoryContent;

    //upload
    Transform UploadContent;

    //output
    Transform OutputContent,ReselectStyle;
    Transform ReselectStyleContent,ReselectSubStyleContent;
    public Button GenerateBtn, AIAgainBtn,ToDesignBtn,UploadRoomBtn,Reupload,ReSelectStyleConfirmBtn,EditStyleBtn, DeepDesignBtn;
    RawImage InputImage, OutputImage;
    GameObject SelectedSubStyle;

    Transform OutputImageButtonList;
    Button DownloadBtn;
    Button ShowHistoryBtn;
    Transform SavedImageHint;
    Transform ReuploadMethodSelectPanel;
    Toggle ShowBeforeAIBtn;
    Button SettingAIBtn;

    Transform AISettingPanel;
    Transform DeepDesignPanel,DeepDesignSelectionPanel,DeepDesignFloorMaterialPanel,DeepDesignWallMaterialPanel,DeepDesignFurniturePanel,DeepDesignTimePanel,DeepDesignRemoveListPanel;
    //deep design
    Transform EditPrompt,AddPrompt,RemovePrompt;
    Transform EditMask;
    TMP_InputField DeepDesignPromptInputField;
    Button DeepDesignStartBtn;

    //Big History
    Transform NoSubPanel, BigHistoryList;

    Transform LoadingPanel;
    public Transform DeletePanel;

    GameObject SelectRoomBtn;

    /// <summary>
    /// The flow begins at the upload step.
    /// </summary>
    AIStep NowStep = AIStep.UploadRoomImage;

    //generating img
    bool isGenerating;
    bool reGenerating;
    Texture2D SelectedRoomTexture, SelectedStyleTexture;
    Texture2D TempUploadImage;

    const string PublicIP = "https://render-api.example"; //public AI
    const string PrivateIP = "https://render-api.example"; //private AI

    public GameObject ContactUs;
    public Transform Header,StepBar,AIMenu,StyleMenu,RoomMenu;
    #endregion
    #region Start
    private void Start()
    {
        ServerIP = PublicIP;
        Instance = this;
        // OutputImage acts as the marker that InitUI has already run; while it is still null, the
        // UI references are looked up, so a second Start does not repeat the lookup.
        if (OutputImage == null) { InitUI(); }
        //static var for image generation
        sessionId = IDGenerate(11);
        taskId = IDGenerate(15);
        //清除上一次AI產生後的檔案
        string path = System.IO.Path.Combine(Application.persistentDataPath, "styleimages");
        // Deleting with recursive set to true removes the folder with all its files and
        // subfolders; the Exists check avoids a DirectoryNotFoundException when the folder is
        // absent.
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        path = System.IO.Path.Combine(Application.persistentDataPath, "styleimagesThumbnail");
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        // Maps each byte value 0–255 to an alpha from 0 to 1, for example 128 gives 128/255, about
        // 0.502, and 255 gives 1; the loop runs downward, but each slot is set on its own, so the
        // order does not change the result.
        TRANSPARENCY_MAP=new float[256];
        for (int i= 255; i >= 0; i--)
        {
            TRANSPARENCY_MAP[i] = (i / 255f);
        }
    }
    #endregion
    #region Template
    public Texture2D watermarkTexture; //水印
    #region Mask Painter
    float[] TRANSPARENCY_MAP;
    #endregion
    #endregion

    #region Mask Painter

    AIImage SelectedAIImage;
    AIImage LastAIImageToDesign;

    GameObject LastAIMaterialButtonToDesign, SelectAIMaterialButton;

    GameObject SelectCatButton, LastSelectCatButton;
    GameObject SelectCatList;

    int SelectedDeepDesignIndex;
    int LastDeepDesignIndex;

    int DeepDesignAction = 1;

    #endregion
    #region OutputImage
    string[] ImageItemList; //AIImage.Key is the unique key of the image.

    Coroutine hideRoutine;
    #endregion
}
