// The AI page: open it, pick a room and a style, the room photo, generate with credits, the history, deep-design edits,
// high-res and download, and the AI server's maintenance warning.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own TestApp in a using declaration, so it is disposed when the test
    /// ends. The static helpers drive the AI page through script commands ("click", "pick",
    /// "slide", "drag", "wait") and check the results as files under the app's data folder.
    /// </summary>
    public class AITests
    {
        /// <summary>
        /// Paths are built by plain concatenation, so each prefix ends with a slash. For example,
        /// Out + "AINow" gives "AICanvas/PadLayout/PelbeRo/Menu/Output_Mobile/Content/AINow".
        /// </summary>
        const string Page = "AICanvas/PadLayout/PelbeRo/", Out = Page + "Menu/Output_Mobile/Content/", Deep = Page + "Menu/DeepDesign/";
        /// <summary>
        /// Every test picture is filled with one of these solid colours, so any single pixel stands
        /// for the whole picture and can be compared exactly.
        /// </summary>
        static readonly Color32 Red = new Color32(200, 40, 10, 255), Blue = new Color32(20, 60, 180, 255);

        /// <summary>
        /// The default 24×16 size matters later: the download test reads pixels (0,15) and (12,0)
        /// and expects the high-res upscale to be 48×32.
        /// </summary>
        static byte[] Png(Color32 color, int w = 24, int h = 16)
        {
            var tex = new Texture2D(w, h);
            // Enumerable.Repeat yields one copy of the colour per pixel (24*16 = 384 by default),
            // the array length SetPixels32 expects.
            tex.SetPixels32(Enumerable.Repeat(color, w * h).ToArray());
            return tex.EncodeToPNG();
        }
        /// <summary>A photo in the data folder, for the gallery or camera to answer with.</summary>
        static string Photo(TestApp app, string name, Color32 color) { string path = Path.Combine(app.DataPath, name); File.WriteAllBytes(path, Png(color)); return path; }
        /// <summary>An earlier result in AIGenerateImage/ (its input and output pictures).</summary>
        static void Saved(TestApp app, string name, Color32 output)
        {
            // CreateDirectory also creates a missing AIGenerateImage parent, and FullName turns
            // the result into an absolute path for the writes below.
            var dir = Directory.CreateDirectory(Path.Combine(app.DataPath, "AIGenerateImage", name)).FullName;
            // The input is always Blue while the output varies, so a test can tell which saved
            // result is open by its output colour.
            File.WriteAllBytes(Path.Combine(dir, "input.png"), Png(Blue));
            File.WriteAllBytes(Path.Combine(dir, "output.png"), Png(output));
        }
        /// <summary>
        /// The 2×2 size is only a placeholder; LoadImage resizes the texture to the PNG's own
        /// dimensions.
        /// </summary>
        static Texture2D Load(byte[] png) { var t = new Texture2D(2, 2); t.LoadImage(png); return t; }
        /// <summary>
        /// GetPixels32 is row-major, so the index is y*width+x. In a 24-wide picture, (12,0) is
        /// index 12 and (0,15) is 15*24 = 360.
        /// </summary>
        static Color32 Pixel(string file, int x = 0, int y = 0) { var t = Load(File.ReadAllBytes(file)); return t.GetPixels32()[y * t.width + x]; }
        /// <summary>
        /// Flips each colour channel and keeps alpha. Red (200,40,10) becomes (55,215,245), the
        /// value the tests expect back from the AI servers.
        /// </summary>
        static Color32 Inverted(Color32 c) => new Color32((byte)(255 - c.r), (byte)(255 - c.g), (byte)(255 - c.b), c.a);
        /// <summary>
        /// Reads only the first pixel of the RawImage's texture; that is enough because every
        /// expected picture is uniform.
        /// </summary>
        static Color32 Shown(TestApp app, string path) => ((Texture2D)app.Get<RawImage>(path).texture).GetPixels32()[0];
        static string[] Results(TestApp app)
        {
            var dir = Path.Combine(app.DataPath, "AIGenerateImage");
            // A missing folder gives an empty array instead of throwing, so a test can count
            // results before anything has been generated.
            return Directory.Exists(dir) ? Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal).ToArray() : new string[0]; // AI_<time>: in time order
        }
        /// <summary>
        /// This is the compact history strip under the output. The full-size list is
        /// BigHistoryList, read separately in the history test.
        /// </summary>
        static Transform History(TestApp app) => app.Find(Page + "Menu/Bottom/HistoryList/Viewport/Content").transform;
        /// <summary>
        /// Matches by substring, so either a bare path such as "/api/prompt" or a host-qualified
        /// one can be counted. Tests take a count before an action and compare it afterwards.
        /// </summary>
        static int Count(string request) => StubServer.Current.Requests.Count(r => r.Contains(request));

        /// <summary>A user with the given paid credits (granted by the test's own server call) logs in and opens the AI page with the home page's AI button.</summary>
        static ServerData.Account Open(TestApp app, int credit = 0, bool paid = false)
        {
            // A fresh user per call keeps credits and saved state from leaking between tests.
            var user = LoginSteps.NewUser();
            // The credit is set on the server's user record before login, so the page reads it
            // when it opens.
            user.Credit = credit;
            if (paid) // a ChargeBee customer with a paid plan (the test's own billing call)
            {
                // Registers a customer record keyed by the user id so that MarkPaid has a customer
                // to mark as paid.
                StubServer.Current.Customers[user.Id] = new System.Text.Json.Nodes.JsonObject { ["id"] = user.Id, ["email"] = user.Email };
                StubServer.Current.MarkPaid(user.Id);
            }
            // The order matters: the login page must be up before the credentials are typed, and
            // home must be reached before its AI button exists.
            LoginSteps.WaitForLoginPage(app);
            LoginSteps.Login(app, user.Email, user.Password);
            LoginSteps.WaitForHome(app);
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BtnList/AIBtn/Btn");
            // Waits both for the page's controller instance and for the room step to be visible,
            // since either can lag behind the click.
            app.WaitFor(() => WebPelbeRo.Instance != null && app.Find(Page + "RoomMenu").activeInHierarchy, 5, "AI page");
            return user;
        }

        /// <summary>Picks the living room and the server's first modern style: the page shows the render step.</summary>
        static void ToRender(TestApp app)
        {
            // Names containing spaces are quoted inside the script command; paths without spaces
            // are passed bare.
            app.Run($"click \"{Page}RoomMenu/Scroll View/Viewport/Content/Living Room\"", $"click \"{Page}StyleMenu/Scroll View/Viewport/Content/Modern Style\"");
            var list = app.Find(Page + "StyleMenu/SubStyleList/Viewport/Content").transform;
            // Waits for all three style entries and for the first one's downloaded texture, so the
            // following click picks a picture that is already loaded.
            app.WaitFor(() => list.childCount == 3 && list.GetChild(0).GetComponent<ImageDownloader>().styleTex != null, 10, "style pictures");
            app.Run($"click {Page}StyleMenu/SubStyleList/Viewport/Content/#1"); // a style picture: named by its address
            app.WaitFor(() => app.Find(Out + "AINow").activeInHierarchy, 5, "render step");
        }

        /// <summary>
        /// Matches by name suffix. It returns null while the item is not yet listed, which the
        /// null-conditional chain in OpenHistory tolerates during the wait.
        /// </summary>
        static Transform Item(Transform list, string folder) => list.Cast<Transform>().FirstOrDefault(t => t.name.EndsWith(folder));
        /// <summary>Opens a history item (named by its folder, so no script path) once its pictures are loaded.</summary>
        static void OpenHistory(TestApp app, string folder)
        {
            // Polls until the item exists and its output picture has loaded; opening it earlier
            // would show no picture.
            app.WaitFor(() => Item(History(app), folder)?.GetComponent<AIImage>()?.Output != null, 5, "history");
            app.Run("wait 0.1");
            // Calling onClick.Invoke directly skips the left-button, active and interactable
            // checks that Button.OnPointerClick applies to a real click.
            Item(History(app), folder).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void HomeAIButtonOpensThePageOnTheRoomStepWithTheCredits()
        {
            using var app = new TestApp();
            Open(app, credit: 120);
            // On this layout the phone variant stays hidden and the pad variant carries the page.
            Assert.False(app.Find("AICanvas/PhoneLayout").activeSelf);
            Assert.True(app.Find(Page + "StepBar/1/Image/on").activeSelf);
            // The token label ends with the user's credit, here 120.
            Assert.EndsWith(":120", app.Get<Text>(Page + "Header/TokenPanel/value").text);
            app.Run("click " + Page + "Header/HomeBtn");
            // The home button closes the whole pad layout, not just the current step.
            Assert.False(app.Find("AICanvas/PadLayout").activeSelf);
        }

        [Fact]
        public void ALanguageSwitchedOnTheLoginPageShowsOnTheAIPage()
        {
            using var app = new TestApp();
            LoginSteps.WaitForLoginPage(app);
            // The language button is pressed before login, so the check shows the choice
            // persisting through login onto the AI page.
            app.Run("click MainCanvas/SaveArea/LoginPage/Landscape/Lang/LangBtn");
            Open(app);
            Assert.Equal(("AI Interior Design", "Upload Photo"), (app.Get<TMPro.TextMeshProUGUI>(Page + "Header/Title").text, app.Get<TMPro.TextMeshProUGUI>(Page + "StepBar/3/Text (TMP)").text));
        }

        [Fact]
        public void AINowFromTheDesignPageTakesTheScreenshotAsTheRoomPhoto()
        {
            using var app = new TestApp(edition: "House"); // whose set-up stops before its top view, which hides the button for good (see the README)
            DesignSteps.EnterDesign(app);
            app.Run("click " + DesignSteps.L + "AINowBtn");
            app.WaitFor(() => app.Find("AICanvas/PadLayout").activeSelf && WebPelbeRo.Instance != null, 5, "AI page");
            var shot = app.Get<RawImage>(Out + "Image/RawImage").texture;
            // The screenshot path sets isAINow and jumps straight to step 3, skipping the room
            // photo step.
            Assert.True(shot != null && WebPelbeRo.Instance.isAINow && app.Find(Page + "StepBar/3/Image/on").activeSelf); // the camera's photo
            ToRender(app);
            Assert.Same(shot, app.Get<RawImage>(Out + "Image/RawImage").texture); // no room photo step, no default room picture
            Assert.False(app.Find(Out + "Reupload").activeSelf);
        }

        [Fact]
        public void RoomAndServerStyleOrAnUploadedStyleLeadToTheRenderStep()
        {
            using var app = new TestApp();
            Open(app);
            ToRender(app);
            // The total label carries the count of modern styles the server returned.
            Assert.Contains("3", app.Get<TMPro.TextMeshProUGUI>(Page + "StyleMenu/SubStyleList/Total").text); // the server's 3 modern styles
            Assert.True(File.Exists(Path.Combine(app.DataPath, "styleimagesThumbnail", "Modern Style", "Living Room", "modern-1.png")));
            // The expected colour is that of the server's first modern style picture; the generate
            // test reuses it in its second expected output.
            Assert.Equal(new Color32(0x6f, 0x7d, 0x8c, 255), Shown(app, Page + "Menu/Input_Mobile/Content/Image/RawImage")); // the picked style
            Assert.True(app.Find(Page + "StepBar/4/Image/on").activeSelf);

            // Two backs return from the render step to the style list, where the Upload entry is.
            app.Run("click " + Page + "Header/Back", "click " + Page + "Header/Back"); // back to the style list
            // "pick" sets the file the next gallery request answers with, so it must run before
            // the click that opens the gallery.
            app.Run("pick " + Photo(app, "style.png", Blue), $"click \"{Page}StyleMenu/Scroll View/Viewport/Content/Upload\"");
            app.WaitFor(() => app.Find(Out + "AINow").activeInHierarchy, 5, "render step");
            Assert.Equal(Blue, Shown(app, Page + "Menu/Input_Mobile/Content/Image/RawImage"));
        }

        [Fact]
        public void RoomPhotoComesFromTheGalleryOrTheCameraAndTheMethodPanelHidesItself()
        {
            using var app = new TestApp();
            Open(app);
            ToRender(app);
            // After four seconds untouched, the method panel has closed by itself.
            app.Run("click " + Out + "Reupload", "wait 4");
            Assert.False(app.Find(Out + "Reupload/Method").activeSelf);
            app.Run("pick " + Photo(app, "gallery.png", Red), "click " + Out + "Reupload", "click " + Out + "Reupload/Method/Gallery", "wait 0.1");
            Assert.Equal(Red, Shown(app, Out + "Image/RawImage"));
            app.Run("pick " + Photo(app, "camera.png", Blue), "click " + Out + "Reupload", "click " + Out + "Reupload/Method/Photograph", "wait 0.1");
            Assert.Equal(Blue, Shown(app, Out + "Image/RawImage"));
        }

        [Fact]
        public void GenerateSpendsFiftyCreditsAndWritesBothServersResultsOrDoesNothingWithoutThem()
        {
            using var app = new TestApp();
            // With exactly 50 credits, generating does nothing: no result folder and no new prompt
            // request.
            var user = Open(app, credit: 50); // not more than the 50 a design costs
            ToRender(app);
            int prompts = Count("/api/prompt");
            app.Run("pick " + Photo(app, "room.png", Red), "click " + Out + "Reupload", "click " + Out + "Reupload/Method/Gallery", "click " + Out + "AINow", "wait 1");
            Assert.False(app.Find(Page + "NoSubscriptionPanel").activeSelf); // nothing shows the credit warning
            Assert.Equal((0, prompts), (Results(app).Length, Count("/api/prompt")));

            user.Credit = 60;
            app.Run("click " + Out + "AINow");
            // 60 - 50 = 10 credits remain, and two result folders appear, one from each server.
            app.WaitFor(() => Results(app).Length == 2 && user.Credit == 10, 15, "results");
            // the ComfyUI job's picture, computed from the room photo, and the render API's reply, computed from the style picture
            var outputs = Results(app).Select(r => Pixel(Path.Combine(r, "output.png"))).ToArray();
            Assert.Contains(Inverted(Red), outputs);
            Assert.Contains(Inverted(new Color32(0x6f, 0x7d, 0x8c, 255)), outputs);
            Assert.All(Results(app), r => Assert.Equal(Red, Pixel(Path.Combine(r, "input.png"))));
            // The page shows the output of the last folder in ordinal order.
            Assert.Equal(outputs.Last(), Shown(app, Out + "Image/RawImage"));
            Assert.Equal(10, app.Controller<MainController>().UserData.OwnCredit);
            Assert.Equal(2, History(app).GetComponentsInChildren<AIImage>().Length);
        }

        [Fact]
        public void HistoryListsEarlierResultsOpensOneAndDeletesOneThenAllAfterConfirming()
        {
            using var app = new TestApp();
            Saved(app, "AI_1", Red);
            Saved(app, "AI_2", Blue);
            Open(app);
            OpenHistory(app, "AI_2");
            Assert.Equal(2, History(app).childCount);
            Assert.Equal(Blue, Shown(app, Out + "Image/RawImage"));

            app.Run("click " + Page + "Menu/Bottom/History", "wait 0.3");
            var big = app.Find(Page + "Menu/BigHistoryList/Scroll View/Viewport/Content").transform;
            Assert.Equal(2, big.childCount);
            // Setting isOn directly goes through Toggle.Set with notification, so listeners see
            // the selection as they would after a click.
            Item(big, "AI_1").GetComponent<Toggle>().isOn = true;
            // Answering No leaves both results on disk.
            app.Run("click " + Page + "Menu/BigHistoryList/DeleteHistory", "click " + Page + "YesNoPopup(Clone)/NoButton", "wait 0.1");
            Assert.Equal(2, Results(app).Length);
            app.Run("click " + Page + "Menu/BigHistoryList/DeleteHistory", "click " + Page + "YesNoPopup(Clone)/YesButton", "wait 0.1");
            Assert.Equal("AI_2", Path.GetFileName(Assert.Single(Results(app))));
            Assert.Single(History(app).GetComponentsInChildren<AIImage>());

            // With no toggle ticked, the next confirmed delete removes every remaining result.
            app.Run("click " + Page + "Menu/BigHistoryList/DeleteHistory", "click " + Page + "YesNoPopup(Clone)/YesButton", "wait 0.1");
            Assert.Empty(Results(app));
            Assert.Empty(History(app).GetComponentsInChildren<AIImage>());
        }

        [Fact]
        public void DeepDesignEditsButTheFurnitureChangeRunTheirWorkflowCostTenCreditsAndAddAResult()
        {
            using var app = new TestApp();
            Saved(app, "AI_1", Red);
            var user = Open(app, credit: 70);
            ToRender(app); // the living room: its furniture categories
            OpenHistory(app, "AI_1");
            int prompts = Count("/ai.service.example/api/prompt");
            app.Run("click " + Out + "DeepDesign");
            const string Left = Deep + "LeftPanel/", Start = Deep + "Container/AIDeepDesign", Furniture = Deep + "Container/FurniturePanel/";
            int n = 1;
            // n counts result folders, starting at 1 for the saved AI_1. Each edit adds one folder
            // and costs 10, so the credit is 80-10n: after the floor edit n=2 and 70 becomes 60.
            void Done(string what) { n++; app.WaitFor(() => Results(app).Length == n && user.Credit == 80 - 10 * n, 10, what); }

            // The 0.8 wait lets the chosen edit's panel open before Start is pressed.
            app.Run("click " + Left + "AIFloorBtn", "wait 0.8", "click " + Start);
            Done("floor");
            Assert.Equal(Inverted(Red), Pixel(Path.Combine(Results(app)[1], "output.png"))); // computed from the opened result
            Assert.True(StubServer.Current.AIFiles.ContainsKey("input/Texture/Wood/NaturalOak.png"));
            app.Run("click " + Left + "AIWallColorBtn", "wait 0.8", "click " + Start);
            Done("wall");
            // Sets the brush slider to 2, then paints a mask stroke from screen point (900,540) to
            // (1020,560) before starting.
            app.Run("click " + Left + "AIRemoveObjectBtn", "slide " + Deep + "EditMask/Slider 2", "drag 900 540 1020 560", "click " + Deep + "EditMask/AIDeepDesign");
            Done("remove");
            string removed = Path.Combine(Results(app)[3], "output.png");
            // The saved input is uniform, so two differing output pixels show the painted mask
            // reached the server.
            Assert.NotEqual(Pixel(removed), Pixel(removed, 12, 8)); // the painted mask went up with the picture
            app.Run("click " + Left + "AIChangeObjectBtn", "wait 0.3", "click " + Furniture + "CategoryPanel/List/Viewport/Content/Sofa", "wait 0.5");
            // The sofa category lists exactly these items, in this order.
            Assert.Equal(new[] { "fur-sofa-oslo", "fur-sofa-bergen" }, app.Find(Furniture + "cat-sofa/Viewport/Content").transform.Cast<Transform>().Select(t => t.name));
            app.Run("click " + Furniture + "cat-sofa/Viewport/Content/fur-sofa-oslo", "click " + Start, "wait 1");
            Assert.Equal((4, 40), (Results(app).Length, user.Credit)); // not run: it needs the hidden EditPrompt's text, which nobody fills
            app.Run("click " + Left + "AIAddObjectBtn", "wait 0.3", "click " + Furniture + "CategoryPanel/List/Viewport/Content/Sofa", "wait 0.3", "click " + Start);
            // Adding furniture succeeds where changing it did not, taking n to 5 and the credit to
            // 30.
            Done("add furniture");
            app.Run("click " + Left + "AIChangeTimeBtn", "click " + Deep + "Container/TimePanel/night", "click " + Start);
            Done("time");
            Assert.Equal(6, History(app).GetComponentsInChildren<AIImage>().Length);
            // Five workflows ran: floor, wall, remove, add furniture and time. The failed
            // furniture change sent nothing.
            Assert.Equal(prompts + 5, Count("/ai.service.example/api/prompt"));
        }

        [Fact]
        public void DownloadSavesToTheGalleryWithTheWatermarkAndHighResSavesAnUpscale()
        {
            using var app = new TestApp();
            Saved(app, "AI_1", Red);
            var user = Open(app, credit: 20);
            OpenHistory(app, "AI_1");
            app.Run("click " + Out + "Image/ButtonList/Download", "click " + Out + "DownloadSelect/Normal", "wait 0.1");
            string gallery = Path.Combine(app.DataPath, "Gallery", "PelbeRo");
            // The top-left corner stays the output colour; y=15 is the top row of a 16-high
            // picture in Unity's bottom-first row order.
            Assert.Equal(Red, Pixel(Path.Combine(gallery, "output.png"), 0, 15));
            Assert.Equal(new Color32(255, 255, 255, 255), Pixel(Path.Combine(gallery, "output.png"), 12, 0)); // the watermark, bottom centre

            app.Run("click " + Out + "Image/ButtonList/Download", "click " + Out + "DownloadSelect/HighRes");
            // The second save into the same gallery folder gets the " 1" suffix, and high-res
            // costs 10 of the 20 credits.
            app.WaitFor(() => File.Exists(Path.Combine(gallery, "output 1.png")) && user.Credit == 10, 10, "high-res picture");
            var big = Load(File.ReadAllBytes(Path.Combine(gallery, "output 1.png")));
            // 48×32 is double the saved 24×16 output on each side.
            Assert.Equal((48, 32), (big.width, big.height));
        }

        [Fact]
        public void DownloadHasNoWatermarkWithAnActiveSubscription()
        {
            using var app = new TestApp();
            Saved(app, "AI_1", Red);
            Open(app, paid: true);
            OpenHistory(app, "AI_1");
            app.Run("click " + Out + "Image/ButtonList/Download", "click " + Out + "DownloadSelect/Normal", "wait 0.1");
            // The pixel where the watermark would otherwise turn white keeps the output colour.
            Assert.Equal(Red, Pixel(Path.Combine(app.DataPath, "Gallery", "PelbeRo", "output.png"), 12, 0));
        }

        [Fact]
        public void AIServerOffShowsTheMaintenanceWarningAndGeneratesNothing()
        {
            using var app = new TestApp();
            var user = Open(app, credit: 60);
            ToRender(app);
            StubServer.Current.AIServerOn = false;
            // The finally block turns the AI server back on even if a wait below fails.
            try
            {
                app.Run("click " + Out + "AINow");
                app.WaitFor(() => app.Find(Page + "WarningPanel/Container").activeSelf, 5, "maintenance warning");
                // Gives any generation time to finish, so the empty result and unchanged credit
                // below are meaningful.
                app.Run("wait 1.5");
            }
            finally { StubServer.Current.AIServerOn = true; }
            Assert.Empty(Results(app));
            // The maintenance path spends no credits.
            Assert.Equal(60, user.Credit);
            app.Run("click " + Page + "WarningPanel/CloseBtn");
            Assert.False(app.Find(Page + "WarningPanel/Container").activeSelf);
        }
    }
}
