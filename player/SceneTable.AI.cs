// Scene 0's AI canvas: MainUIController with its pad and phone layouts, the AI page (WebPelbeRo, PadLayout/PelbeRo) with the scene
// content its code lists or asks for components (room and style buttons, deep-design toggles, the mask painter), the panels the scene
// keeps hidden, and the page's scene components (translator, denoising slider, warning and price panels, link text).
using SK.FileBrowserWebGL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildAICanvas()
        {
            var ui = Add<MainUIController>(Placeholders.Create("AICanvas")); // PadLayout, PhoneLayout: its filled fields
            Add<Canvas>(ui.gameObject);
            ui.PadLayout.SetActive(false); // shown by ActiveAIPanel
            ui.PhoneLayout.SetActive(false);
            var page = Placeholders.Create("PelbeRo", ui.PadLayout.transform);
            Add<WebPelbeRo>(page); // first: its filled fields (Header, StepBar, StyleMenu, RoomMenu, ContactUs …) are the children it finds
            Add<AIUITranlator>(page);
            Transform T(string path) => page.transform.Find(path);
            GameObject Child(string path, string name) => Placeholders.Create(name, T(path));

            foreach (var room in new[] { "Living Room", "Dining room", "Bedroom", "Study Room", "Bathroom", "Kitchen" })
                Add<Button>(Child("RoomMenu/Scroll View/Viewport/Content", room)).transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = room;
            // plain objects: the code asks each style button whether it holds an SK_Dropzone (the upload button)
            foreach (var style in new[] { "Upload", "Minimalist Style", "Muji Style", "Modern Style", "Industrial Style", "Scandinavian Style", "Luxury Style", "Country Style" })
            {
                var b = Child("StyleMenu/Scroll View/Viewport/Content", style);
                Add<Button>(b);
                b.transform.Find("Image").GetComponent<Image>();
                b.transform.Find(style == "Upload" ? "Image2/Text (TMP)" : "Text (TMP)").GetComponent<TextMeshProUGUI>().text = style;
                if (style == "Upload") Add<SK_Dropzone>(b);
                Placeholders.Plain(b);
            }
            foreach (var style in new[] { "Modern Style", "Upload" }) Add<Button>(Child("ReselectStyle/Content/Style", style));

            // the deep-design choices: times of day, where to add furniture (the first on), the furniture category button and list
            // templates that the code clones, and the mask painter (on its own canvas, so that pointer drags reach it)
            const string Choices = "Menu/DeepDesign/Container/";
            foreach (var (panel, names) in new[] { ("TimePanel", new[] { "daytime", "sunset", "night" }), ("AddPrompt/PositionSelect", new[] { "left", "middle", "right" }) })
            {
                var group = Add<ToggleGroup>(T(Choices + panel).gameObject);
                foreach (var name in names) Add<Toggle>(Child(Choices + panel, name)).group = group;
            }
            T(Choices + "AddPrompt/PositionSelect/left").GetComponent<Toggle>().isOn = true;
            // the furniture panel is plain (the code asks it whether a category's list is made yet): its back button, the category
            // button template (name and highlight) and the list template that each category's list is copied from
            var furniture = T(Choices + "FurniturePanel");
            Add<Button>(furniture.Find("Back").gameObject);
            var category = Add<Button>(Child(Choices + "FurniturePanel/CategoryPanel/List/Viewport/Content", "Category")).transform;
            Add<TextMeshProUGUI>(category.Find("Broad/name").gameObject);
            category.Find("Highlight");
            category.gameObject.SetActive(false);
            furniture.Find("List/Viewport/Content");
            furniture.Find("List").gameObject.SetActive(false);
            Placeholders.Plain(furniture.gameObject);
            var mask = T("Menu/DeepDesign/EditMask").gameObject;
            Add<GraphicRaycaster>(mask);
            var area = Add<UIDrawerMask>(T("Menu/DeepDesign/EditMask/Area/Image").gameObject).transform;
            area.position = new Vector3(960f, 540f, 0f);
            ((RectTransform)area).sizeDelta = new Vector2(512f, 512f);

            var denoising = Add<Slider>(T("Menu/Output_Mobile/Content/AISettingPanel/Container/Panel/DenoisingSlider").gameObject);
            denoising.value = 0.75f;
            Add<DenoisingSlider>(denoising.gameObject);
            Add<WarningPanel>(Placeholders.Create("WarningPanel", page.transform)).transform.Find("Container").gameObject.SetActive(false);
            var prices = Add<PricePlanPanel>(Placeholders.Create("PricePanel", page.transform));
            prices.transform.Find("Container").gameObject.SetActive(false);
            Add<Button>(T("StepBar/PricePlanBtn").gameObject).onClick.AddListener(prices.OpenPricePlan); // the scene's onClick
            Add<TmpLinkHandler>(T("ContactUs/Text (TMP)").GetComponent<TextMeshProUGUI>().gameObject); // its text's links open
            // hidden until opened (the style and output menus stay shown under the room menu: InitUI lists their buttons)
            foreach (var hidden in new[] { "ReselectStyle", "PreviewUpload", "NoSubscriptionPanel", "Loading", "ContactUs",
                "Menu/Output_Mobile/Content/Reupload/Method", "Menu/Output_Mobile/Content/DownloadSelect", "Menu/Output_Mobile/Content/Image/Saved",
                "Menu/Output_Mobile/Content/AISettingPanel", "Menu/Output_Mobile/ProcessPanel", "Menu/DeepDesign", "Menu/BigHistoryList" })
                T(hidden).gameObject.SetActive(false);
            Add<WebReceiver>(Placeholders.Create("WebReceiver")); // the web page's launch message (its token) goes to this object
            // the design camera's ray origin: AI Now looks from it at the furniture, windows and doors in sight (DesignController.GoAINow)
            new GameObject("RayReference").transform.SetParent(GameObject.Find("CameraArray").GetComponentInChildren<Camera>().transform, false);
        }
    }
}
