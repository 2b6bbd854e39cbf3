// The small components that scenes and prefabs put on objects, each run by the engine as Unity runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.CameraControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact builds the components it needs on scene placeholders or bare game objects, drives
    /// them with engine frames, clicks or pointer events, and checks what they visibly do; four of
    /// the six start from Bare, and the two that need the catalogue or the start-up's prefabs use a
    /// full TestApp instead.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>The engine without the app's start (stand-in server and a fresh data folder as for the app; output kept).</summary>
        static TestApp Bare()
        {
            // Every fact disposes the returned app through a using declaration, so the engine and
            // data folder reset here belong to that one fact.
            var app = new TestApp(boot: false);
            Engine.Reset();
            Application.ResetPaths();
            return app;
        }

        /// <summary>A component on a new scene placeholder, as the scene would hold it.</summary>
        static T On<T>(string name, Transform parent = null) where T : Component => Placeholders.AddComponent<T>(Placeholders.Create(name, parent));

        /// <summary>
        /// Positions pass through float transforms, so vectors are compared by distance within a
        /// tolerance rather than for equality; the failure message shows both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
            => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{actual} is not {expected}");

        /// <summary>
        /// The event goes straight to the component's own object through ExecuteEvents, with no
        /// raycast, so only that object's handler of type T runs, at the given screen position.
        /// </summary>
        static void Pointer<T>(Component c, Vector2 at, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
            => ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current) { position = at }, handler);

        [Fact]
        public void LayoutHelpersArrangeTheGridKeepTheAspectAndPassDragsOn()
        {
            using var app = Bare();
            var grid = On<FlexibleGridLayout>("Grid");
            var rect = (RectTransform)grid.transform;
            rect.sizeDelta = new Vector2(300, 100);
            for (int i = 0; i < 5; i++) Placeholders.Create("Cell" + i, grid.transform);
            grid.fitType = FlexibleGridLayout.FitType.FixedColumns;
            grid.columns = 3; grid.ratio = 0.5f; grid.spacing = new Vector2(10, 10);
            grid.fixX = grid.fixY = grid.lastRowBetween = grid.parentContentFit = true;
            // Two frames give the layout pass time to run before the grid's rows and cell size are
            // read.
            Engine.RunFrames(2);
            Assert.Equal(2, grid.rows);
            // The three columns share 300 minus two 10-unit gaps: 280 / 3 ≈ 93.33 wide, and the
            // 0.5 ratio makes them 140 / 3 ≈ 46.67 tall; five cells in three columns need two
            // rows.
            Assert.Equal(280 / 3f, grid.cellSize.x, 3);
            Assert.Equal(140 / 3f, grid.cellSize.y, 3);
            // Child 3 is the first cell of the last row, which holds cells 3 and 4.
            var cell = (RectTransform)grid.transform.GetChild(3);
            Assert.Equal(grid.cellSize, cell.sizeDelta);
            // the last row's two cells are centred: the first starts (300 - 2 cells - 1 spacing) / 2 from the left edge
            Assert.Equal(-150 + (300 - (2 * 280 / 3f + 10)) / 2 + 140 / 3f, cell.anchoredPosition.x, 3);
            // With parentContentFit set, the grid's own height becomes its two rows plus spacing:
            // 2 × 46.67 + 20 ≈ 113.33.
            Assert.Equal(2 * 140 / 3f + 2 * 10, rect.sizeDelta.y, 3);

            // Uniform is expected to lay the five cells out as 3 × 3 with square cells, whatever
            // the column count set before.
            grid.fitType = FlexibleGridLayout.FitType.Uniform;
            Engine.Step();
            Assert.Equal((3, 3), (grid.rows, grid.columns));
            Assert.Equal(grid.cellSize.x, grid.cellSize.y, 3);

            // Adding AutoAspectRatio to a fresh object is expected to bring a RawImage and an
            // AspectRatioFitter with it.
            var picture = new GameObject("Picture").AddComponent<AutoAspectRatio>();
            Assert.NotNull(picture.GetComponent<RawImage>());
            var fitter = picture.GetComponent<AspectRatioFitter>();
            fitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
            fitter.aspectRatio = 2;
            // A new RectTransform is 100 wide, so width controlling height at ratio 2 gives a
            // height of 50, with no frame needed.
            Assert.Equal(new Vector2(100, 50), ((RectTransform)picture.transform).sizeDelta);

            var scroll = On<ScrollRect>("List");
            scroll.content = (RectTransform)Placeholders.Create("Content", scroll.transform).transform;
            scroll.content.sizeDelta = new Vector2(100, 1000);
            scroll.verticalNormalizedPosition = 0.5f;
            var item = On<ScrollRectEx>("Item", scroll.content);
            item.mParentScrollRect = scroll;
            // The drag reaches the item, not the list; ScrollRectEx is expected to pass it on to
            // mParentScrollRect.
            ExecuteEvents.Execute(item.gameObject, new PointerEventData(EventSystem.current) { delta = new Vector2(0, -100) }, ExecuteEvents.dragHandler);
            // A 100-unit downward drag is expected to raise the normalized position by 1.35 per
            // second of frame time, so a 0.02 s frame would give 0.5 + 0.027.
            Assert.Equal(0.5f + 100 * 0.0135f * Time.deltaTime, scroll.verticalNormalizedPosition, 4);
        }

        [Fact]
        public void TogglesAndButtonsSwapImagesSlideTheBallAndOpenLinks()
        {
            using var app = Bare();
            var toggle = On<ImageToggle>("Toggle");
            var ball = On<TriggerBallBtn>("Switch");
            // The two pivots are set 80 apart so the on and off positions of the ball can be told
            // apart.
            ball.transform.Find("background/onPivot").localPosition = new Vector3(40, 0, 0);
            ball.transform.Find("background/offPivot").localPosition = new Vector3(-40, 0, 0);
            int fired = 0;
            // The counter shows how many times the switch's Action has run, since it fires after
            // the slide rather than on the click.
            ball.Action = () => fired++;
            var terms = Placeholders.Create("Terms");
            terms.AddComponent<TextMeshProUGUI>().text = "Read the <link=\"https://studio.example/terms\">terms</link>";
            Placeholders.AddComponent<TmpLinkHandler>(terms);
            // One step lets the new components run their start before anything is clicked.
            Engine.Step();

            // The toggle's On child starts hidden, and each click flips it.
            var on = toggle.transform.Find("On").gameObject;
            Assert.False(on.activeSelf);
            app.Run("click Toggle");
            Assert.True(on.activeSelf);
            app.Run("click Toggle");
            Assert.False(on.activeSelf);

            app.Run("click Switch");
            // A click makes the switch's button non-interactable until its cool-down ends.
            Assert.False(ball.button.interactable);
            app.WaitFor(() => fired == 1, 2, "the switch's event");
            Assert.True(ball.isOn);
            Near(ball.onPivot.position, ball.ball.position);
            Assert.Equal((Color)new Color32(0x63, 0xE5, 0xDC, 0xFF), ball.background.color);
            // This click lands during the cool-down, so it is expected to leave the switch on.
            app.Run("click Switch"); // still cooling down
            Assert.True(ball.isOn);
            app.WaitFor(() => ball.button.interactable, 2, "the switch's cool-down");
            app.Run("click Switch");
            app.WaitFor(() => fired == 2, 2, "the switch's event");
            Assert.False(ball.isOn);
            Near(ball.offPivot.position, ball.ball.position);

            app.Run("click Terms");
            // Clicking the link in the text is expected to open its URL; the test app records each
            // opened URL in its output.
            Assert.Contains("OpenURL: https://studio.example/terms", app.Output);
        }

        [Fact]
        public void AnimationsAndEffectsRunAndEndInTime()
        {
            using var app = new TestApp(); // the start puts the ripple and the step title on their prefabs
            // A touch at (300, 200) is expected to place a ripple clone under MainCanvas at that
            // point.
            AppConfig.PointPointEffect(new TouchObject(new Touch { position = new Vector2(300, 200) }));
            var ripple = app.Find("MainCanvas/PointEffect(Clone)");
            Assert.Equal(new Vector3(300, 200, 0), ripple.transform.position);
            var title = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UIPrefabs/FadeTitle")).GetComponents<FadeEffect>().Single();
            var spinner = On<RollAnimation>("Spinner");
            var shine = On<ShiningEffect>("Shine").GetComponent<Image>();
            var imageShine = On<ImageShiningEffect>("ImageShine").GetComponent<Image>();
            var toast = On<WaitToInactive>("Toast").gameObject;
            var loop = On<TutorialImageLoop>("Tutorial");
            loop.ImageList = Enumerable.Range(0, 3).Select(i => (Sprite)Placeholders.Asset(typeof(Sprite), "page" + i)).ToArray();
            loop.UpdateTime = 0.4f;
            var magic = On<MagicTransition>("Magic");
            magic.transform.position = new Vector3(100, 100, 0);
            var aiNow = On<MagicTransition_AINow>("AINow");
            aiNow.transform.position = new Vector3(200, 300, 0);
            var picture = new Texture2D(8, 8);
            // StartTran is expected to jump the picture to (960, 540, 2) at scale 9.6 straight
            // away, and then tween it back.
            aiNow.StartTran(picture);
            Assert.Equal(new Vector3(960, 540, 2), aiNow.transform.position);
            Assert.Equal(9.6f, aiNow.transform.localScale.x, 3);
            Assert.Same(picture, aiNow.GetComponent<RawImage>().texture);

            float start = Time.time, rippleScale = 0, rippleGone = 0, toastHidden = 0, turned = 0, lastZ = spinner.transform.eulerAngles.z;
            var shineAlpha = new List<float>(); var imageShineAlpha = new List<float>(); var fade = new List<float>(); var pages = new List<int>();
            Vector3 aiNowLast = default;
            while (Time.time < start + 3.4f || fade.Count < 110) // the per-frame pulses and fades need their frames
            {
                Engine.Step();
                // Once the ripple is destroyed it compares equal to null, and the first such frame
                // gives its lifetime.
                if (ripple != null) rippleScale = Math.Max(rippleScale, ripple.transform.localScale.x); else if (rippleGone == 0) rippleGone = Time.time - start;
                if (!toast.activeSelf && toastHidden == 0) toastHidden = Time.time - start;
                // The arguments are read left to right, so DeltaAngle gets the old z before lastZ
                // takes the new one; the summed signed steps keep the turn continuous past 360
                // degrees.
                turned += Mathf.DeltaAngle(lastZ, lastZ = spinner.transform.eulerAngles.z);
                shineAlpha.Add(shine.color.a); imageShineAlpha.Add(imageShine.color.a);
                fade.Add(title.titleText.color.a);
                // A page is recorded only when the shown index changes, so the list holds the
                // order of pages, not frame counts.
                if (pages.Count == 0 || pages[^1] != loop.NowImage) pages.Add(loop.NowImage);
                // After the tween's object is destroyed, aiNowLast keeps the last position it had.
                if (aiNow != null) aiNowLast = aiNow.transform.position;
            }
            float elapsed = Time.time - start;

            // The ripple is expected to grow past twice its size and be gone between 0.7 and 1.2 s
            // after the touch.
            Assert.True(rippleScale > 2 && rippleGone > 0.7f && rippleGone < 1.2f, $"ripple grew to {rippleScale} and went at {rippleGone}s");
            Assert.Null(app.Find("MainCanvas/PointEffect(Clone)"));
            // 150 degrees a second, clockwise, turned in fixed steps: 3 degrees each 0.02 s
            Assert.True(turned < -120 * elapsed && turned > -165 * elapsed && Math.Abs(turned / 3 - Math.Round(turned / 3)) < 0.01, $"turned {turned} in {elapsed}s");
            // The two shines pulse between different highs, 0.6 and 0.5, over the same low of 0.1.
            Assert.Equal(0.1f, shineAlpha.Min(), 3);
            Assert.Equal(0.6f, shineAlpha.Max(), 3);
            Assert.Equal(0.1f, imageShineAlpha.Min(), 3);
            Assert.Equal(0.5f, imageShineAlpha.Max(), 3);
            int top = fade.IndexOf(fade.Max());
            // Before its peak the title's alpha never falls; it reaches at least 1 and ends at 0.
            Assert.True(fade[top] >= 1 && fade.Take(top).SequenceEqual(fade.Take(top).OrderBy(a => a)) && fade[^1] == 0, "the title fades in, then out");
            Assert.False(title.GetComponent<Image>().raycastTarget);
            // The toast is expected to hide itself about 3 s after the start.
            Assert.InRange(toastHidden, 2.9f, 3.3f);
            // Leading zeros are skipped because page 0 is shown from the start; over 3.4 s at 0.4
            // s a page, the order 1, 2, 0, 1 shows the wrap after the third sprite.
            Assert.Equal(new[] { 1, 2, 0, 1 }, pages.SkipWhile(p => p == 0).Take(4));
            Assert.Same(loop.ImageList[loop.NowImage], loop.GetComponent<Image>().sprite);
            // the zoom to the screen's centre is done and the fade has begun; the AI Now picture went back and was removed
            Near(new Vector3(960, 540, 2), magic.transform.position);
            Assert.Equal(9.6f, magic.transform.localScale.x, 3);
            Assert.True(magic.GetComponent<RawImage>().color.a < 0.95f, "the fade has begun");
            Assert.True(aiNow == null, "AI Now's picture is removed after its tween");
            Near(new Vector3(200, 300, 0), aiNowLast, 5); // back where it was
        }

        [Fact]
        public void FollowersAndCheckersTrackTheirTargets()
        {
            using var app = Bare();
            var menuPoint = Placeholders.Create("MenuPoint");
            var follower = On<MenuPointImportantFollower>("PopupMenu");
            // The MainCamera tag is what makes Camera.main find this camera for the label.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 5, -10);
            var label = On<MeaurementTextCamLooker>("Label");
            // The checker is deactivated right after it is added, so it should log its enable and
            // then its disable.
            On<ObjectEnableChecker>("Watched").gameObject.SetActive(false);
            var stayer = On<CoroutineStayer>("CoroutineStayer");
            var panel = On<FlatStructureElement>("Panel");

            // Each camera sits under its own rig, with a CameraPosHistory on the rig and a 3D or
            // 2D controller on the camera.
            var rig3D = new GameObject("CameraArray");
            var cam3D = new GameObject("Camera3D");
            cam3D.transform.SetParent(rig3D.transform, false);
            cam3D.AddComponent<Camera>();
            cam3D.AddComponent<Camera3DController>();
            var history3D = rig3D.AddComponent<CameraPosHistory>();
            var cam2D = new GameObject("Camera2D");
            cam2D.AddComponent<Camera>();
            cam2D.AddComponent<Camera2DController>();
            cam2D.transform.SetParent(new GameObject("CameraArray2D").transform, false);
            var history2D = cam2D.transform.parent.gameObject.AddComponent<CameraPosHistory>();

            menuPoint.transform.position = new Vector3(200, 300, 0);
            bool stayed = false, stopped = true;
            IEnumerator After(Action done) { yield return new WaitForSeconds(0.2f); done(); }
            // The stayer's coroutine stays on an active object and should finish after 0.2 s.
            stayer.StartCoroutine(After(() => stayed = true));
            panel.StartCoroutine(After(() => stopped = false));
            // In Unity, deactivating an object stops its coroutines, so the panel's callback
            // should never run and stopped stays true.
            panel.gameObject.SetActive(false);
            Engine.RunFor(0.3);
            Near(menuPoint.transform.position, follower.transform.position);
            Assert.True(stayed && stopped, "the stayer's coroutine outlives the inactive panel's");
            Near(new Vector3(0, 0, -1), label.transform.forward); // FixY: it turns about the vertical only
            label.LookOption = MeaurementTextCamLooker.LookOp.All;
            Engine.Step();
            // With All, the label turns fully toward the camera: its forward points from the
            // origin to (0, 5, −10).
            Near(new Vector3(0, 5, -10).normalized, label.transform.forward);
            Assert.Matches("OBJECT ENABLE[\\s\\S]*OBJECT Disable", app.Output);

            rig3D.transform.localRotation = Quaternion.Euler(0, 30, 0);
            cam3D.transform.localRotation = Quaternion.Euler(20, 0, 0);
            cam2D.transform.localPosition = new Vector3(3, 10, 4);
            // Record is expected to store the rig's and the camera's local rotations, and for the
            // 2D rig the camera's local position.
            history3D.Record();
            history2D.Record();
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), history3D.CameraArrayRo) < 0.01f && Quaternion.Angle(Quaternion.Euler(20, 0, 0), history3D.CameraRo) < 0.01f);
            Near(new Vector3(3, 10, 4), history2D.Camera2DPos);
            // The 3D rig holds no 2D camera, so its 2D position stays zero.
            Assert.Equal(Vector3.zero, history3D.Camera2DPos);
            Assert.NotNull(CameraPosHistory.Instance);
            // This is the component's own Reset, called directly: it clears the record and the
            // stored 2D position.
            history2D.Reset();
            Assert.False(history2D.Recorded);
            Assert.Equal(Vector3.zero, history2D.Camera2DPos);

            int layer = LayerMask.NameToLayer("Furniture");
            var sofa = new GameObject("Sofa") { layer = layer };
            sofa.AddComponent<BoxCollider>();
            sofa.transform.position = new Vector3(0, -5, 0.9f); // below, slightly ahead: the second ray of the first round
            var checker = On<RayChecker>("RayChecker");
            // The sampling is expected to hit the sofa's collider when the sofa is the target.
            Assert.Same(sofa.GetComponent<BoxCollider>(), checker.CrossPointSampling(layer, sofa).collider);
            // With the camera as target on the same layer, no collider comes back, so a hit counts
            // only on the given object.
            Assert.Null(checker.CrossPointSampling(layer, cam).collider);
        }

        [Fact]
        public void DrawersPaintEraseAndSaveThePicture()
        {
            using var app = Bare();
            var picture = new Texture2D(40, 40);
            picture.SetPixels(Enumerable.Repeat(Color.white, 40 * 40).ToArray());
            picture.Apply();
            // LoadImage resizes the texture to the PNG's size, so the 2 × 2 start size doesn't
            // matter.
            Texture2D Edited(byte[] png) { var t = new Texture2D(2, 2); t.LoadImage(png); return t; }
            var drawer = On<UIDrawer>("Drawer");
            var drawer2 = On<UIDrawer2>("Drawer2");
            foreach (var d in new Component[] { drawer, drawer2 })
            {
                d.transform.position = new Vector3(500, 500, 0);
                ((RectTransform)d.transform).sizeDelta = new Vector2(40, 40); // one screen pixel a texture pixel, (480, 480) at (0, 0)
            }
            // Screen x maps to texture x minus 480, so a press at 500 lands on pixel 20 and a drag
            // to 510 lands on pixel 30.
            drawer.brushRadius = drawer2.brushRadius = 2;
            drawer.SetImage(picture);
            drawer2.SetImage(picture);

            Pointer(drawer, new Vector2(500, 500), ExecuteEvents.pointerDownHandler);
            Pointer(drawer, new Vector2(510, 500), ExecuteEvents.dragHandler);
            var painted = Edited(drawer.GetBackEditedTexture());
            Assert.Equal(Color.black, painted.GetPixel(20, 20));
            Assert.Equal(Color.black, painted.GetPixel(30, 21));
            // Pixel 25 lies between the two brush points, five pixels from each and outside the
            // radius of 2.
            Assert.Equal(Color.white, painted.GetPixel(25, 20)); // UIDrawer paints only where the pointer is
            drawer.SaveToFile();
            // Application.dataPath is the folder Bare reset for this fact, so the file found is
            // the one just written.
            Assert.Equal(Color.black, Edited(File.ReadAllBytes(Path.Combine(Application.dataPath, "MyDrawing.png"))).GetPixel(20, 20));

            Pointer(drawer2, new Vector2(490, 500), ExecuteEvents.pointerDownHandler);
            Pointer(drawer2, new Vector2(510, 500), ExecuteEvents.dragHandler);
            var stroke = Edited(drawer2.GetBackEditedTexture());
            // The stroke from pixel 10 to 30 (Range gives 10 through 30) is expected to be black
            // all along.
            Assert.True(Enumerable.Range(10, 21).All(x => stroke.GetPixel(x, 20) == Color.black), "UIDrawer2 joins the stroke");
            drawer2.SetEraserMode();
            // In eraser mode a press at pixel 20 should restore white there and leave pixel 10 of
            // the earlier stroke black.
            Pointer(drawer2, new Vector2(500, 500), ExecuteEvents.pointerDownHandler);
            var erased = Edited(drawer2.GetBackEditedTexture());
            Assert.Equal(Color.white, erased.GetPixel(20, 20));
            Assert.Equal(Color.black, erased.GetPixel(10, 20));
            Assert.Equal(Color.white, picture.GetPixel(10, 20)); // the original picture is left as it was
        }

        [Fact]
        public void SmallPagesShowPlansTextsTriesAndBrands()
        {
            using var app = new TestApp();
            MainController mc = null;
            // The pages below need the controller's first catalogue download, so the fact waits
            // for it for up to 20 s.
            app.WaitFor(() => (mc = app.Controller<MainController>()) != null && mc.IsFinishInitDownload, 20, "catalogue");
            // the AI canvas is not in the scene table yet: a placeholder stands for it, the price panel where the translator writes it
            var canvas = On<AIUITranlator>("AICanvas");
            var prices = On<PricePlanPanel>("PricePanel", canvas.transform);
            var tries = On<UserController>("FreeTries", canvas.transform);
            var brands = On<BrandPicker>("BrandPicker");
            // A short wait lets the added panels start before the language switch.
            app.Run("wait 0.1");

            app.Run("click MainCanvas/SaveArea/LoginPage/Landscape/Lang/LangBtn");
            Assert.Equal("AI Interior Design", canvas.transform.Find("Header/Title").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("10 generations", prices.transform.Find("Container/Panel/PlanBtnPan/15Btn/name").GetComponent<TextMeshProUGUI>().text);

            prices.transform.Find("Container").gameObject.SetActive(false);
            // The container is hidden first, so opening the price plan has to show it again.
            prices.OpenPricePlan();
            app.Run("click AICanvas/PricePanel/Container/Panel/PlanBtnPan/100Btn");
            // After the 100 plan is picked, only its info panel and its button's highlight are
            // shown.
            Assert.Equal((false, true, false), (prices.Info15.gameObject.activeSelf, prices.Info100.gameObject.activeSelf, prices.InfoEnterprice.gameObject.activeSelf));
            Assert.Equal((false, true), (prices.Btn15.transform.Find("highlight").gameObject.activeSelf, prices.Btn100.transform.Find("highlight").gameObject.activeSelf));
            app.Run("click AICanvas/PricePanel/Container/Panel/PlanBtnPan/ContactUS");
            Assert.Contains("OpenURL: mailto:%20info@studio.example?subject=EmailSubject&body=Email%0A%0DBody", app.Output);

            var text = tries.GetComponentInChildren<Text>();
            // The shown count starts at the user's free credit, and the loop below counts down
            // from GuestCredit, so the two are expected to match.
            Assert.Equal($"免費AI裝修剩餘: {mc.UserData.FreeCredit}次", text.text);
            for (int left = tries.GuestCredit - 1; left >= 0; left--)
            {
                Assert.True(tries.SpendToken());
                Assert.Equal($"免費AI裝修剩餘: {left}次", text.text);
            }
            // With no guest tokens left, spending fails and the stored count stays 0.
            Assert.False(tries.SpendToken());
            Assert.Equal(0, PlayerPrefs.GetInt("GuestToken"));

            // Requests are counted before and after, so only the one request made by this filling
            // is measured.
            int asked = StubServer.Current.Requests.Count(r => r.EndsWith("/Actions/getCategoryList"));
            // A brand added before the filling shows whether the list is cleared first.
            brands.BrandList.Add(new Brand("old", "b0", "", null));
            brands.StartCoroutine(brands.FillBrandList());
            // Completion is read from the log line that the filling writes.
            app.WaitFor(() => app.Output.Contains("Brand List Filled"), 10, "the brand list");
            Assert.Equal(asked + 1, StubServer.Current.Requests.Count(r => r.EndsWith("/Actions/getCategoryList")));
            Assert.Empty(brands.BrandList); // the first commit parses the reply but adds no brand
        }
    }
}
