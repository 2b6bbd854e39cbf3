// Issue 8: render cameras, walking through the flat, saving and reopening a design, and the layout export keys.
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CameraSaveTests
    {
        const string G = DesignSteps.L + "Group/", M = G + "MaterialSet/", Flow = G + "FlowBar/Scroll/Viewport/Content/", Cam = G + "CameraSet/",
            Sel = Cam + "BotBG/layout/", Form = Cam + "ProjectSettingPanel/Viewport/Content/ProjectSettingPanel/", Info = G + "FurnitureInfoPanel/ContainerPhone/";

        static string Tap(Vector3 p) { var s = Camera.main.WorldToScreenPoint(p); return $"tap {s.x} {s.y}"; }
        static string[] Names(SetCameraSubController ssc) => ssc.GetCameraList().Select(c => c.CamName).ToArray();
        static bool Shown(TestApp app, string message) => app.Find(DesignSteps.L + message).activeSelf;

        /// <summary>Taps the floor at the point (the page's top view) and places the catalogue's first sofa there, as the floor pop-up does.</summary>
        static Furniture PlaceSofa(TestApp app, Vector3 at)
        {
            app.Run(Tap(at), "wait 0.2", $"click {M}PopupMenu_Floor_Full/BG/FuniBtn", $"click {M}PopupMenu_Floor_Full/FunitureBG/Sofa");
            app.Find(Info + "FurniturePanel/List/Viewport/Content").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Info + "ConfirmBtn");
            app.WaitFor(() => Object.FindObjectsOfType<Furniture>().Any(f => f.Meaurement != null), 10, "sofa");
            return Object.FindObjectsOfType<Furniture>().Single();
        }

        [Fact]
        public void TheCameraStepPlacesOneCameraPerRoomAndCamerasAreAddedSetRemovedMovedAndPhotographed()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            app.Run("click " + Flow + "CameraBtn", "wait 0.2");
            var ssc = app.Controller<SetCameraSubController>();
            // one camera in each room, named after it; the first is selected
            var rooms = dc.CurrentFlat.GetRooms();
            Assert.Equal(rooms.Select(r => r.TypeName + "A"), Names(ssc));
            for (int i = 0; i < rooms.Count; i++)
            {
                var floor = rooms[i].GetFloorList()[0].ByObject.GetComponent<Renderer>().bounds;
                var at = ssc.GetCameraList()[i].transform.position;
                Assert.True(floor.Contains(new Vector3(at.x, floor.center.y, at.z)), rooms[i].RoomName);
            }
            Assert.Same(ssc.GetCameraList()[0], ssc.SelectedCam);

            // a normal and a 360° camera added: lettered on, listed with their icons, the new one selected
            app.Run($"click {Cam}AddCamPanel/normalBtn", $"click {Cam}AddCamPanel/360Btn");
            Assert.Equal(rooms.Select(r => r.TypeName + "A").Concat(new[] { "C", "D" }), Names(ssc));
            Assert.True(ssc.SelectedCam.Is360 && ssc.SelectedCam.GetComponent<Camera360>() != null);
            Assert.True(app.Find(Sel + "CameraScroll/Viewport/Content/D/360camIcon").activeSelf);

            // C chosen from the list: its focal length from the slider, its output size kept within 500..1920 × 500..1080
            app.Run($"click {Sel}CameraScroll/Viewport/Content/C", $"slide {Sel}CameraFunctionBtnContainer/CameraFunctionBtn/FOVSettingPan/FOVSlider 35",
                $"type {Sel}SizeSettingPan/WidthIF 2500", $"type {Sel}SizeSettingPan/HeightIF 300");
            var c = ssc.SelectedCam;
            var lens = c.GetComponentInChildren<Camera>();
            Assert.Equal(("C", 35, 35f), (c.CamName, c.Fov, lens.focalLength));
            Assert.Equal((1920, 500), (c.Width, c.Height));
            Assert.Equal((1920, 500), (lens.targetTexture.width, lens.targetTexture.height));
            Assert.Equal(("1920", "500"), (app.Get<InputField>(Sel + "SizeSettingPan/WidthIF").text, app.Get<InputField>(Sel + "SizeSettingPan/HeightIF").text));
            Assert.True(app.Find(Sel + "CameraScroll/Viewport/Content/C/highlight").activeSelf);

            // removed once confirmed: the first camera is selected again
            app.Run($"click {Sel}CameraFunctionBtnContainer/CameraFunctionBtn/RemoveBtn", $"click {Cam}ConfirmDelCamPanel/DetelBtn", "wait 0.1");
            Assert.True(c == null);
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
            Assert.InRange(Vector3.Dot(moved, ahead), 0.5f, 1.5f);
            Assert.InRange(Vector3.Cross(moved, ahead).magnitude, 0, 0.01f);
            app.Run("wait 0.2", $"click {G}FullscreenPreviewBroad/CloseBtn");
            Assert.Equal(moved, chosen.position - from);
            Assert.False(app.Find(G + "FullscreenPreviewBroad").activeSelf);

            // the top-view photo (nothing in the code asks for it yet): a picture of the top camera's render target
            var photo = new Texture2D(2, 2);
            Assert.True(photo.LoadImage(System.Convert.FromBase64String(ssc.TakeTopViewPhoto(ssc.SelectedCam))));
            Assert.Equal((ssc.TopCam.targetTexture.width, ssc.TopCam.targetTexture.height), (photo.width, photo.height));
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
            Assert.InRange(viewer.position.x, -3.2f, -2.9f);
            Assert.True(Shown(app, "HitWindowMeg"));
            // right, forward to the front door: stopped short of it, its message shown
            app.Run("key d 0.5", "key w 2.3");
            Assert.InRange(viewer.position.x, -2.1f, -1.9f);
            Assert.InRange(viewer.position.z, 3.4f, 3.6f);
            Assert.True(Shown(app, "HitOuterMeg"));
            // the arrows and S/A step back and aside freely (2 m a second)
            var at = viewer.position;
            app.Run("key down 0.5", "key s 0.5", "key right 0.5");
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

        static JSONNode Saved(string file) => JSON.Parse(File.ReadAllText(file));

        [Fact]
        public void SavingChecksTheProjectFormSendsAGuestToLogInFirstAndWritesTheDesignAndQuickSaveSaysSo()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            var sofa = PlaceSofa(app, new Vector3(-2, 0, -1));
            string dir = Path.Combine(app.DataPath, "SavedDesignFloorPlan");
            // quick save: the design written at once, and its message
            app.Run("click " + M + "TopBG/QuickSaveBtn", "wait 0.1");
            Assert.True(Shown(app, "QuickSaveMeg"));
            var file = Assert.Single(Directory.GetFiles(dir));
            var design = Saved(file);
            Assert.Equal("Draw", (string)design["TargetSceneId"]); // the drawn flat's id
            var json = design["SaveJson"];
            Assert.Equal(new[] { "Living Room", "Bedroom" }, json["Rooms"].Children.Select(r => (string)r["Name"]));
            Assert.Equal(dc.CurrentFlat.GetRooms()[0].GetWallList().Select(w => w.ByObject.name), json["Rooms"][0]["WallData"].Children.Select(w => (string)w["name"]));
            Assert.Equal("floor_livingroom_1", (string)json["Rooms"][0]["Floor"]);
            var piece = json["Rooms"][0]["FurnitureData"].Children.Single();
            Assert.Equal("fur-sofa-oslo", (string)piece["name"]);
            Assert.Equal(sofa.transform.position, new Vector3(piece["posx"], piece["posy"], piece["posz"]));
            Assert.Equal("normal window", (string)json["Windows"].Children.Single()["CurrentWindowType"]);
            Assert.Single(json["Doors"].Children);
            Assert.Equal(dc.CameraArray.transform.position.y, (float)json["Camera"]["Position"]["y"], 3);

            // the camera step's Next opens the project form; each empty field shows its message and nothing is saved
            File.Delete(file);
            app.Run("click " + Flow + "CameraBtn", "wait 0.2", "click " + Cam + "TopBG/NextBtn");
            Assert.True(app.Find(Cam + "ProjectSettingPanel").activeSelf);
            app.Run($"type {Form}ProjectNameField Harbour home", "click " + Cam + "TopBG/NextBtn");
            Assert.Equal((false, true, true), (app.Find(Form + "PNWarning").activeSelf, app.Find(Form + "CNWarning").activeSelf, app.Find(Form + "PHWarning").activeSelf));
            Assert.Empty(Directory.GetFiles(dir));
            // filled in by a guest: to the login page first, and back to the design once logged in
            app.Run($"type {Form}ClientNameField Chan", $"type {Form}ContactField 91234567", "click " + Cam + "TopBG/NextBtn");
            Assert.True(app.Find("MainCanvas/SaveArea/LoginPage").activeSelf && !app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
            Assert.Empty(Directory.GetFiles(dir));
            var user = LoginSteps.NewUser();
            LoginSteps.Login(app, user.Email, user.Password);
            app.WaitFor(() => app.Find("MainCanvas/SaveArea/DesignPage").activeSelf && app.Controller<MainController>().IsLogined, 15, "back to the design");
            Assert.True(app.Find(Cam + "ProjectSettingPanel").activeSelf);
            // saved, and on to the home page, which lists it
            app.Run("click " + Cam + "TopBG/NextBtn", "wait 0.1");
            file = Assert.Single(Directory.GetFiles(dir));
            Assert.Equal("fur-sofa-oslo", (string)Saved(file)["SaveJson"]["Rooms"][0]["FurnitureData"][0]["name"]);
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf);
            Assert.NotNull(app.Find("MainCanvas/SaveArea/HomePage/Landscape/SearchDBPage/LayoutContainer/Viewport/Content/SavedBuildingList/" + Path.GetFileNameWithoutExtension(file)));
        }

        const string Home = "MainCanvas/SaveArea/HomePage/Landscape/", Planner = FloorplannerTests.Page;

        /// <summary>From the home page of a logged-in user: a saved design of the list (or, without one, the library's first flat of
        /// the estate) opens in the planner, which finishes it into the design page.</summary>
        internal static DesignController OpenFlat(TestApp app, string savedDesign = null, string estate = "Harbour")
        {
            if (savedDesign != null)
                app.Run($"click {Home}SearchDBPage/LayoutContainer/Viewport/Content/SavedBuildingList/{savedDesign}");
            else
            {
                var hv = app.Get<HomeView>("MainCanvas/SaveArea/HomePage");
                app.Run("click " + Home + "SelectPage/BtnList/TL/LibBtn");
                app.WaitFor(() => hv.BuildingList_land.childCount > 0 && !hv.BlockPanel_land.gameObject.activeSelf, 10, "estate cards");
                app.Run($"type {Home}SearchDBPage/SearchByNameIF {estate}", $"click {Home}SearchDBPage/SearchByNameIF/SearchBtn", "wait 0.2");
                hv.FlatList_land.GetChild(0).Find("FlatGridList").GetChild(0).GetComponent<Button>().onClick.Invoke();
                app.Run($"click {Home}SearchResultPage/NextStepBtn");
            }
            app.WaitFor(() => FloorplanerController.Instance?.NowDrawStep == FloorplanerController.DrawStep.EditingThinness, 10, "planner");
            app.Run("click " + Planner + "Finish", "click " + Planner + "StepEdit/Thinness/NeedUpdate/Panel/NO", "click " + Planner + "Finish");
            app.WaitFor(() => app.Find(Planner + "SavePanel/Ask").activeInHierarchy, 10, "the planner's save question");
            app.Run("click " + Planner + "SavePanel/Ask/Panel/NO");
            app.WaitFor(() => app.Controller<DesignController>()?.MinimapCamera != null, 20, "design page");
            app.Run("wait 1.1");
            return app.Controller<DesignController>();
        }

        [Fact]
        public void ASavedDesignIsListedAtHomeAndReopensWithItsMaterialsPatternFurnitureAndDoor()
        {
            const string Style = G + "FlatStructureStylePanel/ContainerPhone/";
            string data, saved, tile, door;
            ServerData.Account user;
            Color paint;
            string tiledWall, wallTile;
            Vector3 sofaAt;
            float sofaTurn;
            using (var app = new TestApp())
            {
                data = app.DataPath;
                user = LoginSteps.RegisterAndLogin(app);
                var dc = OpenFlat(app);
                Assert.Equal("HVG-P1-T1-12A", app.Controller<HomeController>().SelectedFlatData.FileID);
                // a marble floor laid staggered, a turned sofa, the walls painted and one tiled upright, and a glass door
                var floor = dc.CurrentRoom.GetFloorList()[0];
                app.Run(Tap(floor.Center + new Vector3(0, 0, 2)), "wait 0.2", $"click {M}PopupMenu_Floor_Full/BG/MatBtn", $"click {Style}MaterialPanel/List/Viewport/Content/Stone", "wait 0.2");
                app.Find(Style + "ResultPanel/List/Viewport/Content").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
                app.Run($"click {Style}ResultPanel/List/PatternBtn", $"click \"{Style}ResultPanel/List/PatternWayBtnPanel/Scroll/Viewport/Content/staggered_horizontal 6-8\"", $"click {Style}ConfirmBtn", "wait 0.3");
                tile = floor.FloorDataUsing.id;
                var sofa = PlaceSofa(app, new Vector3(-2, 0, -2));
                app.Run(Tap(sofa.transform.position + Vector3.up * 0.85f), "wait 0.1", $"slide {M}PopupMenu_Furniture_Full/BG/RoSlider 90");
                (sofaAt, sofaTurn) = (sofa.transform.position, sofa.transform.eulerAngles.y);
                string tapWall = DesignTests.TapWall(app, dc, out var wall);
                app.Run($"click {M}PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", $"click {Style}ResultPanel/List/Applyway/ALL", $"click {Style}ConfirmBtn", "wait 0.5");
                paint = DesignTests.Paint(wall);
                app.Run(tapWall, $"click {M}PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", $"click {Style}MaterialPanel/List/Viewport/Content/Stone", "wait 0.2");
                app.Find(Style + "ResultPanel/List/Viewport/Content").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
                app.Run($"click {Style}ResultPanel/List/Applyway/This", $"click {Style}ResultPanel/List/PatternBtn", $"click {Style}ResultPanel/List/PatternWayBtnPanel/Scroll/Viewport/Content/parallel-vertical", $"click {Style}ConfirmBtn");
                app.WaitFor(() => wall.FloorDataUsing != null, 5, "the wall's tiles");
                (tiledWall, wallTile) = (wall.ByObject.name, wall.FloorDataUsing.id);
                var theDoor = dc.GetDesignModle().DoorList.Single();
                app.Run($"click {M}BotBG/DesignElement/Viewport/Content/DoorBtn", "wait 1.5"); // to the plan view, where the door is tapped
                app.Run(Tap(theDoor.GetComponent<BoxCollider>().bounds.center), "wait 0.3",
                    $"click \"{G}DoorInfoPanel/ContainerPhone/FurniturePanel/List/Viewport/Content/glass door\"", $"click {G}DoorInfoPanel/ContainerPhone/ConfirmBtn");
                door = theDoor.CurrentDoorType;
                Assert.Equal("glass door", door);
                // saved from the project form, at home
                app.Run("click " + Flow + "CameraBtn", "wait 0.2", "click " + Cam + "TopBG/NextBtn", $"type {Form}ProjectNameField Harbour home",
                    $"type {Form}ClientNameField Chan", $"type {Form}ContactField 91234567", "click " + Cam + "TopBG/NextBtn", "wait 0.1");
                saved = Path.GetFileNameWithoutExtension(Assert.Single(Directory.GetFiles(Path.Combine(data, "SavedDesignFloorPlan"))));
            }

            // the next start: listed at home, it opens the flat again and restores the design over it
            using var again = new TestApp(data);
            LoginSteps.WaitForLoginPage(again);
            LoginSteps.Login(again, user.Email, user.Password);
            LoginSteps.WaitForHome(again);
            var reopened = OpenFlat(again, saved);
            var living = reopened.CurrentFlat.GetRooms()[0];
            again.WaitFor(() => living.GetFurntiureList().Count == 1, 10, "the design's furniture");
            again.Run("wait 0.5");
            Assert.Equal((tile, PlaceMethod.staggeredHorizontal), (living.GetFloorList()[0].FloorDataUsing.id, living.GetFloorList()[0].FloorPattern));
            var walls = living.GetWallList();
            Assert.All(walls.Where(w => w.ByObject.name != tiledWall), w => Assert.Equal(paint, DesignTests.Paint(w)));
            var tiled = walls.Single(w => w.ByObject.name == tiledWall);
            Assert.Equal((wallTile, PlaceMethod.parallelVertical), (tiled.FloorDataUsing?.id, tiled.FloorPattern));
            var piece = living.GetFurntiureList().Single();
            Assert.Equal("fur-sofa-oslo", piece.name);
            Assert.True(Vector3.Distance(sofaAt, piece.transform.position) < 0.001f);
            Assert.Equal(sofaTurn, piece.transform.eulerAngles.y, 2);
            Assert.Equal(door, reopened.GetDesignModle().DoorList.Single().CurrentDoorType);
        }

        [Fact]
        public void KeyCWritesTheFurnitureLayoutRecordAndKeySSavesTheProject()
        {
            using var app = new TestApp();
            DesignSteps.EnterDesign(app);
            var sofa = PlaceSofa(app, new Vector3(-2, 0, -1));
            app.Run("key c 0.1");
            var record = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Record", "Draw.txt")));
            Assert.Equal("Draw", (string)record["RoomID"]);
            Assert.Equal(new[] { ("Living Room", "LivingRoom"), ("Bedroom", "Bedroom") }, record["DesignedRoom"].Children.Select(r => ((string)r["RoomName"], (string)r["RoomType"])));
            var piece = record["DesignedRoom"][0]["FurnitureList"].Children.Single();
            Assert.Equal("fur-sofa-oslo", (string)piece["ID"]);
            Assert.Equal(sofa.transform.position, new Vector3(piece["Position"]["x"], piece["Position"]["y"], piece["Position"]["z"]));
            Assert.Empty(record["DesignedRoom"][1]["FurnitureList"].Children);
            // S: the project saved (to the JSON it returns, which the key drops)
            int before = app.Output.Length;
            app.Run("key s 0.1");
            Assert.DoesNotContain("[Exception]", app.Output.Substring(before));
        }
    }
}
