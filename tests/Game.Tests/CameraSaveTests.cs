// Render cameras and their previews' pads, walking through the flat, the project form, saving a design and the
// layout export keys.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CameraSaveTests
    {
        const string G = DesignSteps.L + "Group/", M = G + "MaterialSet/", Flow = G + "FlowBar/Scroll/Viewport/Content/", Cam = G + "CameraSet/",
            Sel = Cam + "BotBG/layout/", Form = Cam + "ProjectSettingPanel/Viewport/Content/ProjectSettingPanel/",
            Saved = "MainCanvas/SaveArea/HomePage/Landscape/SearchDBPage/LayoutContainer/Viewport/Content/SavedBuildingList/";

        /// <summary>
        /// Names are returned in list order, so the asserts check order as well.
        /// </summary>
        static string[] Names(SetCameraSubController ssc) => ssc.GetCameraList().Select(c => c.CamName).ToArray();
        static bool Shown(TestApp app, string message) => app.Find(DesignSteps.L + message).activeSelf;

        [Fact]
        public void TheCameraStepPlacesOneCameraPerRoomAndCamerasAreAddedSetRemovedMovedAndPhotographed()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            app.Run("click " + Flow + "CameraBtn", "wait 0.2");
            var ssc = app.Controller<SetCameraSubController>();
            // one camera in each room, named after it; the first is selected
            var rooms = dc.CurrentFlat.GetRooms();
            // One camera per room, named after the room type plus "A".
            Assert.Equal(rooms.Select(r => r.TypeName + "A"), Names(ssc));
            for (int i = 0; i < rooms.Count; i++)
            {
                var floor = rooms[i].GetFloorList()[0].ByObject.GetComponent<Renderer>().bounds;
                var at = ssc.GetCameraList()[i].transform.position;
                // The camera stands above the floor. Its height is replaced by the floor's centre
                // so that only x and z are tested against the floor's bounds.
                Assert.True(floor.Contains(new Vector3(at.x, floor.center.y, at.z)), rooms[i].RoomName);
            }
            Assert.Same(ssc.GetCameraList()[0], ssc.SelectedCam);

            // a normal and a 360° camera added: lettered on, listed with their icons, the new one selected
            app.Run($"click {Cam}AddCamPanel/normalBtn", $"click {Cam}AddCamPanel/360Btn");
            // Added cameras continue the lettering after the room cameras.
            Assert.Equal(rooms.Select(r => r.TypeName + "A").Concat(new[] { "C", "D" }), Names(ssc));
            Assert.True(ssc.SelectedCam.Is360 && ssc.SelectedCam.GetComponent<Camera360>() != null);
            Assert.True(app.Find(Sel + "CameraScroll/Viewport/Content/D/360camIcon").activeSelf);

            // C chosen from the list: its focal length from the slider, its output size kept within 500..1920 × 500..1080
            app.Run($"click {Sel}CameraScroll/Viewport/Content/C", $"slide {Sel}CameraFunctionBtnContainer/CameraFunctionBtn/FOVSettingPan/FOVSlider 35",
                $"type {Sel}SizeSettingPan/WidthIF 2500", $"type {Sel}SizeSettingPan/HeightIF 300");
            var c = ssc.SelectedCam;
            var lens = c.GetComponentInChildren<Camera>();
            // The focal length equals the slider value of 35.
            Assert.Equal(("C", 35, 35f), (c.CamName, c.Fov, lens.focalLength));
            // 2500 is clamped down to 1920 and 300 up to 500. The render texture and both fields
            // follow the clamped values.
            Assert.Equal((1920, 500), (c.Width, c.Height));
            Assert.Equal((1920, 500), (lens.targetTexture.width, lens.targetTexture.height));
            Assert.Equal(("1920", "500"), (app.Get<InputField>(Sel + "SizeSettingPan/WidthIF").text, app.Get<InputField>(Sel + "SizeSettingPan/HeightIF").text));
            Assert.True(app.Find(Sel + "CameraScroll/Viewport/Content/C/highlight").activeSelf);

            // removed once confirmed: the first camera is selected again
            app.Run($"click {Sel}CameraFunctionBtnContainer/CameraFunctionBtn/RemoveBtn", $"click {Cam}ConfirmDelCamPanel/DetelBtn", "wait 0.1");
            // Unity's == is null once the removed camera is destroyed.
            Assert.True(c == null);
            // D keeps its letter after C is removed.
            Assert.Equal(rooms.Select(r => r.TypeName + "A").Concat(new[] { "D" }), Names(ssc));
            Assert.Same(ssc.GetCameraList()[0], ssc.SelectedCam);

            // the full-screen preview: its joystick (at 300, 300), dragged up over a second, moves the chosen camera ahead along its
            // rig (up to 2 m a second)
            var chosen = ssc.SelectedCam.transform;
            app.Run($"click {Sel}PreviewBroad/FullscreenBtn");
            Assert.True(app.Find(G + "FullscreenPreviewBroad").activeSelf);
            Vector3 from = chosen.position, ahead = chosen.forward;
            app.Run("drag 300 300 300 400 60");
            var moved = chosen.position - from;
            // About 1 m ahead, within 0.5 to 1.5 m. The cross product bounds any sideways drift to
            // 1 cm.
            Assert.InRange(Vector3.Dot(moved, ahead), 0.5f, 1.5f);
            Assert.InRange(Vector3.Cross(moved, ahead).magnitude, 0, 0.01f);
            app.Run("wait 0.2", $"click {G}FullscreenPreviewBroad/CloseBtn");
            // Nothing moves after release: the offset is the same once the preview is closed.
            Assert.Equal(moved, chosen.position - from);
            Assert.False(app.Find(G + "FullscreenPreviewBroad").activeSelf);

            // the top-view photo (nothing in the code asks for it yet): a picture of the top camera's render target
            var photo = new Texture2D(2, 2);
            // The photo comes back as base64 PNG, and its size matches the top camera's target.
            Assert.True(photo.LoadImage(System.Convert.FromBase64String(ssc.TakeTopViewPhoto(ssc.SelectedCam))));
            Assert.Equal((ssc.TopCam.targetTexture.width, ssc.TopCam.targetTexture.height), (photo.width, photo.height));
            // The camera group is hidden again after the photo.
            Assert.False(ssc.CamGroup.gameObject.activeSelf);
        }

        [Fact]
        public void KeysWalkTheViewerThroughTheFlatUntilADoorWindowOrOuterWallStopsItWithItsMessage()
        {
            using var app = new TestApp();
            DesignSteps.EnterDesign(app);
            app.Run($"click {M}CameraSwitchPanel/3DBtn", "wait 1.5");
            var viewer = Camera.main.transform.parent; // standing in the living room's middle, looking to its door wall
            Assert.Equal(new Vector3(-2, 1.5f, 0), viewer.position);
            Assert.False(Shown(app, "HitWindowMeg") || Shown(app, "HitOuterMeg") || Shown(app, "HitWallMeg"));
            // left towards the window: stopped short of it, its message shown
            app.Run("key left 1.5");
            // Unhindered, 1.5 s at 2 m/s would reach x = −5. It stops near −3, short of the
            // window.
            Assert.InRange(viewer.position.x, -3.2f, -2.9f);
            Assert.True(Shown(app, "HitWindowMeg"));
            // right, forward to the front door: stopped short of it, its message shown
            app.Run("key d 0.5", "key w 2.3");
            // d for 0.5 s brings x back about 1 m. w for 2.3 s (4.6 m unhindered) stops near z =
            // 3.5.
            Assert.InRange(viewer.position.x, -2.1f, -1.9f);
            Assert.InRange(viewer.position.z, 3.4f, 3.6f);
            Assert.True(Shown(app, "HitOuterMeg"));
            // the arrows and S/A step back and aside freely (2 m a second)
            var at = viewer.position;
            app.Run("key down 0.5", "key s 0.5", "key right 0.5");
            // down and s each run 0.5 s, together about 2 m back, so the arrows match WASD.
            Assert.InRange(at.z - viewer.position.z, 1.8f, 2.2f);
            Assert.InRange(viewer.position.x - at.x, 0.8f, 1.2f);
            at = viewer.position;
            app.Run("key a 0.5", "key up 0.5");
            Assert.InRange(at.x - viewer.position.x, 0.8f, 1.2f);
            Assert.InRange(viewer.position.z - at.z, 0.8f, 1.2f);
            // back into the outer wall behind: stopped short of it, the wall message shown
            app.Run("key s 3.5");
            Assert.InRange(viewer.position.z, -3.7f, -3.4f);
            Assert.True(Shown(app, "HitWallMeg"));
        }

        [Fact]
        public void ALibraryFlatsSetUpRunsToItsEndAndItsQuickSavedDesignReopensInASecondRunWithItsPaintAndTiles()
        {
            string data, file;
            ServerData.Account user;
            Color paint;
            using (var app = new TestApp())
            {
                user = LoginSteps.RegisterAndLogin(app);
                // Only output written after this point is checked for exceptions.
                int from = app.Output.Length;
                var dc = DesignSteps.OpenLibraryFlat(app);
                // the set-up ran to its end: the living room current, the minimap made; AI Now hidden by its top view (see the README)
                Assert.Same(dc.CurrentFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom, 0), dc.CurrentRoom);
                Assert.NotNull(dc.MinimapCamera);
                Assert.False(app.Find(DesignSteps.L + "AINowBtn").activeSelf);
                // to 3D and back
                var cam = dc.CameraArray.GetComponentInChildren<Camera>();
                app.Run($"click {M}CameraSwitchPanel/3DBtn", "wait 1.5");
                Assert.False(cam.orthographic);
                app.Run($"click {M}CameraSwitchPanel/2DBtn", "wait 1.5");
                Assert.True(cam.orthographic);
                paint = DesignTests.PaintRoom(app, dc);
                DesignTests.TileFloor(app, dc, "parallel-horizontal");
                Assert.DoesNotContain("[Exception]", app.Output.Substring(from));

                // quick save: the design written at once; at home the library lists it
                app.Run("click " + M + "TopBG/QuickSaveBtn", "wait 0.1");
                file = Assert.Single(Directory.GetFiles(Path.Combine(app.DataPath, "SavedDesignFloorPlan")));
                var design = SimpleJSON.JSON.Parse(File.ReadAllText(file));
                Assert.Equal("HVG-P1-T1-12A", (string)design["TargetSceneId"]);
                DesignSteps.QuitToHome(app);
                app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SearchResultPage/BackBtn", "wait 0.5");
                Assert.NotNull(app.Find(Saved + Path.GetFileNameWithoutExtension(file)));
                // The data folder is kept so that the second app below starts on the same saved
                // files.
                data = app.DataPath;
            }
            // the next start on the same data: logged in, the saved design opened from the library builds the flat with its paint and tiles
            using (var app = new TestApp(data))
            {
                LoginSteps.WaitForLoginPage(app);
                LoginSteps.Login(app, user.Email, user.Password);
                LoginSteps.WaitForHome(app);
                app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BtnList/TL/LibBtn", "wait 0.5", "click " + Saved + Path.GetFileNameWithoutExtension(file));
                app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat != null, 20, "the saved design");
                var dc = app.Controller<DesignController>();
                var living = dc.CurrentFlat.GetRoomByType(Room.RoomTypeEnum.LivingRoom, 0);
                // The paint is applied after the flat is built, so it is waited for.
                app.WaitFor(() => living.GetWallList().All(w => DesignTests.Paint(w) == paint), 10, "the saved paint");
                // The tile pattern chosen as "parallel-horizontal" reads back as the enum value.
                Assert.Equal(("T-MAR-6060", PlaceMethod.parallelHorizontal), (living.GetFloorList()[0].FloorDataUsing?.id, living.GetFloorList()[0].FloorPattern));
            }
        }

        [Fact]
        public void ADrawnFlatsDesignIsQuickSavedRecordedByKeysCAndSAndSavedFromTheProjectFormAfterLogin()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            string dir = Path.Combine(app.DataPath, "SavedDesignFloorPlan");
            DesignTests.PaintRoom(app, dc);
            DesignTests.TileFloor(app, dc, "staggered_horizontal 6-8");
            app.Run($"click {M}CameraSwitchPanel/2DBtn", "wait 1.5");
            FurnitureTests.PlaceOnFloor(app, new Vector3(-2, 0, -2), "Sofa", "Oslo 3-Seat Sofa");

            // quick save: the design written at once with its paint, tiles and sofa; its message hides after 3 s
            app.Run("click " + M + "TopBG/QuickSaveBtn", "wait 0.1");
            Assert.True(Shown(app, "QuickSaveMeg"));
            var file = Assert.Single(Directory.GetFiles(dir));
            var design = SimpleJSON.JSON.Parse(File.ReadAllText(file));
            var living = design["SaveJson"]["Rooms"][0];
            Assert.Equal("Draw", (string)design["TargetSceneId"]);
            // Distinct material IDs are compared, so repeated walls don't matter.
            Assert.Equal(dc.CurrentRoom.GetWallList().Select(w => w.MaterialUsing.FileID).Distinct(), living["WallData"].Children.Select(w => (string)w["MaterialUsing"]).Distinct());
            // "staggered_horizontal 6-8" is saved as "staggeredHorizontal".
            Assert.Equal(("T-MAR-6060", "staggeredHorizontal"), ((string)living["FloorDataUsing"], (string)living["FloorPattern"]));
            Assert.Equal("fur-sofa-oslo", (string)living["FurnitureData"][0]["name"]);
            // Just past the message's 3 s.
            app.Run("wait 3.2");
            Assert.False(Shown(app, "QuickSaveMeg"));

            // C writes the layout record; S saves the project (to the JSON it returns, which the key drops)
            int before = app.Output.Length;
            app.Run("key c 0.1", "key s 0.1");
            // The record is named after the scene id, "Draw".
            var record = SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Record", "Draw.txt")));
            Assert.Equal(new[] { ("Living Room", "LivingRoom"), ("Bedroom", "Bedroom") }, record["DesignedRoom"].Children.Select(r => ((string)r["RoomName"], (string)r["RoomType"])));
            Assert.Equal("fur-sofa-oslo", (string)record["DesignedRoom"][0]["FurnitureList"][0]["ID"]);
            Assert.DoesNotContain("[Exception]", app.Output.Substring(before));

            // the camera step's Next opens the project form; each empty field shows its message
            File.Delete(file);
            app.Run("click " + Flow + "CameraBtn", "wait 0.2", "click " + Cam + "TopBG/NextBtn");
            Assert.True(app.Find(Cam + "ProjectSettingPanel").activeSelf);
            app.Run($"type {Form}ProjectNameField Harbour home", "click " + Cam + "TopBG/NextBtn");
            // Only the project name was typed: its warning is off and the other two are on.
            Assert.Equal((false, true, true), (app.Find(Form + "PNWarning").activeSelf, app.Find(Form + "CNWarning").activeSelf, app.Find(Form + "PHWarning").activeSelf));
            Assert.Empty(Directory.GetFiles(dir));
            // filled in by a guest: to the login page first, and back to the design once logged in; Next then saves and goes home
            app.Run($"type {Form}ClientNameField Chan", $"type {Form}ContactField 91234567", "click " + Cam + "TopBG/NextBtn");
            // A guest's save goes to the login page first and leaves the design page.
            Assert.True(app.Find("MainCanvas/SaveArea/LoginPage").activeSelf && !app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
            var user = LoginSteps.NewUser();
            LoginSteps.Login(app, user.Email, user.Password);
            app.WaitFor(() => app.Find("MainCanvas/SaveArea/DesignPage").activeSelf && app.Controller<MainController>().IsLogined, 15, "back to the design");
            app.Run("click " + Cam + "TopBG/NextBtn", "wait 0.3");
            Assert.Contains("fur-sofa-oslo", File.ReadAllText(Assert.Single(Directory.GetFiles(dir))));
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf);
        }

        [Fact]
        public void ThePreviewsControlPadsTurnTheChosenCameraAndATapBesideThemReachesTheFlat()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            app.Run("click " + Flow + "CameraBtn", "wait 1");
            var rig = app.Controller<SetCameraSubController>().SelectedCam.transform;
            // a drag across the small preview's pad (the screen's lower right) turns the camera sideways
            float y = rig.eulerAngles.y;
            app.Run("drag 1500 200 1700 200 10", "wait 0.1");
            // 200 px across the pad turns the camera 40°. Mathf.Repeat wraps the result into
            // 0..360, compared to 1 decimal.
            Assert.Equal(Mathf.Repeat(y + 40, 360), rig.eulerAngles.y, 1);
            // and across the full-screen preview's, above its joystick
            app.Run($"click {Sel}PreviewBroad/FullscreenBtn", "drag 1000 800 800 800 10", "wait 0.1", $"click {G}FullscreenPreviewBroad/CloseBtn");
            // The same 200 px the other way on the full-screen pad turns it back.
            Assert.Equal(Mathf.Repeat(y, 360), rig.eulerAngles.y, 1);
            // a tap on the bedroom's floor beside the small preview chooses that floor
            var bedroom = dc.CurrentFlat.GetRooms()[1].GetFloorList()[0];
            // The bedroom floor's centre, projected to the screen, lies outside both pads.
            var p = Camera.main.WorldToScreenPoint(bedroom.Center);
            app.Run($"tap {p.x} {p.y}", "wait 0.3");
            Assert.Same(bedroom, dc.SelectedFlatStructure);
        }
    }
}
