// The AR page — open it from the home page, choose and place catalogue furniture, rotate and remove a piece, occlusion,
// measurements and back.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Xunit;

namespace Game.Tests
{
    public class ARTests
    {
        /// <summary>
        /// Cats and Panel end in a slash, so a child name can be appended directly. Items has no
        /// trailing slash, so Choose inserts the "/" itself before the item name.
        /// </summary>
        const string Page = "MainCanvas/SaveArea/ARScenePage/", Cats = Page + "FurnitureScroll/CatScroll/Viewport/Content/",
            Items = Page + "FurnitureScroll/BtnScroll/Viewport/Content", Panel = Page + "FurnitureControlPanel/";

        /// <summary>Enters as a guest (or logs in) and opens the AR page from the home page; returns once scene 2 shows the categories.</summary>
        static TestApp OpenAR(bool login = false)
        {
            var app = new TestApp();
            LoginSteps.WaitForLoginPage(app);
            if (login) LoginSteps.RegisterAndLogin(app);
            else app.Run($"click {LoginSteps.Page}GuestBtn", "wait 0.2");
            // Waiting for the download flag comes before the AR button is clicked, so the
            // catalogue is ready before the AR page opens.
            app.WaitFor(() => app.Controller<MainController>().IsFinishInitDownload, 15, "catalogue");
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BtnList/TR/ARBtn");
            // Three conditions must hold at once: the AR scene is active, the category content has
            // exactly 8 children, and the main camera is the one named "AR Camera". The first test
            // compares those 8 children to the model's arrays.
            app.WaitFor(() => SceneManager.GetActiveScene().name == "AR" && app.Find(Cats) is { } c && c.transform.childCount == 8
                && Camera.main?.name == "AR Camera", 10, "AR page");
            return app;
        }

        /// <summary>Clicks a category and its first item; returns once the item's model is loaded and the hint shows.</summary>
        static void Choose(TestApp app, string category)
        {
            // The path is quoted because category names such as "Wall Object" contain a space. The
            // short wait lets the item list refresh before its first child is read on the next
            // line.
            app.Run($"click \"{Cats}{category}\"", "wait 0.1");
            app.Run($"click \"{Items}/{app.Find(Items).transform.GetChild(0).name}\"");
            app.WaitFor(() => app.Find(Page + "HintMeg").activeSelf && !app.Find(Page + "LoadingPanel").activeSelf, 10, category + " model");
        }

        /// <summary>Taps the screen point; returns the camera's hit on the detected planes there, where a chosen piece goes.</summary>
        static RaycastHit Place(TestApp app, float x, float y)
        {
            // The ray is cast before the tap, limited to layer 7 (mask 1 << 7) and a distance of
            // 100. The assert makes a tap that misses every plane fail here rather than quietly
            // place nothing. Callers compare the returned hit's point and normal with the placed
            // piece.
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, y)), out var hit, 100, 1 << 7));
            app.Run($"tap {x} {y}", "wait 0.1");
            return hit;
        }

        /// <summary>
        /// Unity returns these objects in no set order, so the tests use Single, filter by
        /// identity, or compare arrays whose values are all the same.
        /// </summary>
        static Furniture[] Pieces() => Object.FindObjectsOfType<Furniture>();

        [Fact]
        public void OpeningARLoadsSceneTwoWithTheModelsCategoriesAndTheFirstCategorysItems()
        {
            using var app = OpenAR();
            var model = new ARSceneModel();
            var cats = app.Find(Cats).transform.Cast<Transform>().ToArray();
            // The categories' order and names must match the model's array one for one, and the
            // next line checks their label texts against the other array.
            Assert.Equal(model.FurnitureCatArray, cats.Select(c => c.name));
            Assert.Equal(model.FurnitureCat_Tranlate_CHT, cats.Select(c => c.GetComponentInChildren<Text>().text));
            // The first category's label starts in the selected colour.
            Assert.Equal(AppConfig.HomeyCatSelectedGreen, cats[0].Find("Text").GetComponent<Text>().color);
            var item = app.Find(Items).transform.GetChild(0).GetComponent<FurnitureBtn>();
            Assert.Equal(("fur-side-table-oak", true), (item.BtnFurntirueData.FileID, item.ForAR));
            Assert.False(app.Find("CameraArray").activeSelf);

            // the light follows the camera's light estimate
            GameObject.Find("AR Camera").GetComponent<ARCameraManager>().RaiseFrame(new ARCameraFrameEventArgs { lightEstimation = new ARLightEstimationData { averageBrightness = 0.3f } });
            // A brightness of 0.3 must give an intensity of 1.5, checked to three decimal places.
            Assert.Equal(1.5f, GameObject.Find("Directional Light").GetComponent<Light>().intensity, 3);
        }

        [Fact]
        public void AChosenItemsModelIsLoadedAndPlacedAtTheHitPointAWallPieceFacingTheWall()
        {
            using var app = OpenAR();
            Choose(app, "Wall Object");
            // Loading the model is confirmed by the POST that the stub server recorded.
            Assert.Contains("POST /backend-uat.shop.example/Actions/getTemplateFileById@pc", StubServer.Current.Requests);
            var hit = Place(app, 960, 1000); // high on the screen: the wall plane
            var mirror = Pieces().Single();
            Assert.IsType<WallObject>(mirror);
            // The piece must sit within 1 mm of the hit point, with its forward axis within 0.1°
            // of the plane normal.
            Assert.True(Vector3.Distance(hit.point, mirror.transform.position) < 0.001f && Vector3.Angle(hit.normal, mirror.transform.forward) < 0.1f);
            Assert.Equal(Vector3.back, hit.normal);
            Assert.False(app.Find(Page + "HintMeg").activeSelf);

            Choose(app, "Side Table");
            hit = Place(app, 960, 300); // low: the floor
            var table = Pieces().Single(p => p != mirror);
            Assert.Equal(Vector3.up, hit.normal);
            // A floor piece keeps the identity rotation instead of turning towards the normal.
            Assert.True(Vector3.Distance(hit.point, table.transform.position) < 0.001f && table.transform.rotation == Quaternion.identity);
            Place(app, 700, 300); // nothing chosen: nothing placed
            Assert.Equal(2, Pieces().Length);
        }

        [Fact]
        public void TheControlPanelSnapsAndTurnsTheRotationRemovesOnTheSecondPressAndIsClosedToReadOnlyAccounts()
        {
            using (var app = OpenAR())
            {
                Choose(app, "Side Table");
                Place(app, 960, 300);
                var table = Pieces().Single();
                // Tapping the placed table selects it, which opens the control panel.
                app.Run("tap 960 300", "wait 0.2");
                Assert.True(app.Find(Panel).activeSelf);
                float Turn() => table.transform.localEulerAngles.y;
                app.Run($"slide {Panel}RoSlider 85");
                // The slider set to 85 reads back as 90 in both the rotation and the label, while
                // 130 on the next slide is kept as it is.
                Assert.Equal((90f, "90°"), (Turn(), app.Find(Panel + "RoSlider/value").GetComponent<Text>().text));
                app.Run($"slide {Panel}RoSlider 130");
                Assert.Equal(130f, Turn(), 3);
                // Turning left takes 130 to 130 − 45 = 85.
                app.Run($"click {Panel}RoLeft45Btn");
                Assert.Equal(90f, Turn(), 3); // 85 snaps to 90
                app.Run($"click {Panel}RoRight45Btn");
                Assert.Equal(135f, Turn(), 3);

                app.Run($"click {Panel}RemoveBtn", "wait 0.1");
                // The first press only arms removal: the table still exists, and the message and
                // highlight are showing.
                Assert.True(table != null && app.Find(Panel + "RemoveMeg").activeSelf && app.Find(Panel + "RemoveBtn/highlight").activeSelf);
                app.Run($"click {Panel}RemoveBtn", "wait 0.1");
                // After the second press the table is destroyed, and Unity's overloaded == makes
                // it compare equal to null. The selection is cleared as well.
                Assert.True(table == null && Furniture.SelectedFurniture == null);
                Assert.False(app.Find(Panel).activeSelf);
            }

            using (var app = OpenAR(login: true))
            {
                app.Controller<MainController>().UserData.Readonly = true; // nothing in the login joined here reads it from the account
                Choose(app, "Side Table");
                Place(app, 960, 300);
                app.Run("tap 960 300", "wait 0.2");
                // A read-only account can still select the piece, but the panel stays closed.
                Assert.Equal(Pieces().Single(), Furniture.SelectedFurniture);
                Assert.False(app.Find(Panel).activeSelf);
            }
        }

        [Fact]
        public void OcclusionToggleSwitchesTheManagerMeasurementsShowOnEveryPieceAndBackGoesHome()
        {
            using var app = OpenAR();
            var occlusion = GameObject.Find("AR Camera").GetComponent<AROcclusionManager>();
            app.Run($"click {Page}OcclusionBtn");
            // Each press flips the manager's enabled state.
            Assert.True(occlusion.enabled);
            app.Run($"click {Page}OcclusionBtn");
            Assert.False(occlusion.enabled);

            Choose(app, "Side Table"); // three items: an item chosen again would get a second Furniture component (see the README)
            Place(app, 960, 300);
            Choose(app, "Sofa");
            Place(app, 600, 300);
            // Measurements are shown by default on every placed piece.
            Assert.Equal(new[] { true, true }, Pieces().Select(p => p.Meaurement.activeSelf));
            app.Run($"click {Page}MeasurementToggle");
            Assert.Equal(new[] { false, false }, Pieces().Select(p => p.Meaurement.activeSelf));
            Choose(app, "Bed");
            Place(app, 1300, 300);
            // The newly placed bed follows the toggle's hidden state.
            Assert.Equal(new[] { false, false, false }, Pieces().Select(p => p.Meaurement.activeSelf));
            app.Run($"click {Page}MeasurementToggle");
            Assert.Equal(new[] { true, true, true }, Pieces().Select(p => p.Meaurement.activeSelf));

            app.Run($"click {Page}BackBtn", "wait 0.1");
            // Back shows the home page and CameraArray again, and the next line checks that the AR
            // page is hidden.
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf && app.Find("CameraArray").activeSelf);
            Assert.False(app.Find("MainCanvas/SaveArea/ARScenePage").activeSelf);
        }
    }
}
