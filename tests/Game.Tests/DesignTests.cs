// The design studio — enter a built flat, move between rooms and steps, and dress walls, floors and ceilings.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DesignTests
    {
        const string M = DesignSteps.L + "Group/MaterialSet/", Flow = DesignSteps.L + "Group/FlowBar/Scroll/Viewport/Content/";

        [Fact]
        public void EnteringBuildsTheDrawnFlatWithItsRoomsDoorAndWindow()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            Assert.True(app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
            Assert.False(app.Find("MainCanvas/SaveArea/LoadingPage").activeSelf);
            var rooms = dc.CurrentFlat.GetRooms();
            Assert.Equal(new[] { Room.RoomTypeEnum.LivingRoom, Room.RoomTypeEnum.Bedroom }, rooms.Select(r => r.RoomType));
            Assert.Equal(new[] { "floor_livingroom_1", "floor_bedroom_1" }, rooms.Select(r => r.GetFloorList().Single().ByObject.name));
            // each room's walls are those painted with its material; a ceiling above each floor
            Assert.All(rooms, r => Assert.Single(r.GetCeilingList()));
            Assert.Contains(rooms[0].GetWallList(), w => w.ByObject.name.StartsWith("Wall_3_"));
            Assert.Equal(new[] { "Wall_1", "Wall_5", "Wall_6", "Wall_8" }, rooms[1].GetWallList().Select(w => w.ByObject.name).OrderBy(n => n));
            Assert.Contains(rooms[0].GetWallList(), w => w.ByObject.name == "Wall_8"); // the inner wall: a side in each room
            // the door and the window of the plan, each found in the living room it opens from
            var door = Assert.Single(dc.GetDesignModle().DoorList);
            var window = Assert.Single(dc.GetDesignModle().WindowList);
            Assert.Equal(new[] { door }, rooms[0].GetDoorList());
            Assert.Equal(new[] { window }, rooms[0].GetWindowList());
            Assert.True(door.IsMainDoor);
            // the set-up makes the living room current, on its floor
            Assert.Same(rooms[0], dc.CurrentRoom);
            Assert.Same(rooms[0].GetFloorList()[0], dc.SelectedFlatStructure);
        }

        [Fact]
        public void RoomTagsFlowBarAndCameraViewsMoveAroundTheFlatAndQuitAsksFirst()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            var rooms = dc.CurrentFlat.GetRooms();
            // a room's tag in the 3D view opens that room
            rooms[1].RoomTag.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Same(rooms[1], dc.CurrentRoom);
            Assert.Equal(DesignController.DesignStepEnum.Bedroom, dc.DesignStep);
            Assert.Equal(rooms[1].TypeName, app.Get<Text>(M + "TopBG/CurrentRoomText").text);
            // the camera step and back to the design step
            app.Run("click " + Flow + "CameraBtn", "wait 1");
            Assert.Equal(DesignController.DesignStepEnum.Camera, dc.DesignStep);
            Assert.True(app.Find(DesignSteps.L + "Group/CameraSet").activeSelf);
            app.Run("click " + DesignSteps.L + "Group/CameraSet/TopBG/BackBtn", "wait 1");
            Assert.Equal(DesignController.DesignStepEnum.LivingRoom, dc.DesignStep);
            Assert.False(app.Find(DesignSteps.L + "Group/CameraSet").activeSelf);

            // 2D: the plan seen from above; 3D: standing in the room; doll house: around it from above
            var cam = dc.CameraArray.GetComponentInChildren<Camera>();
            app.Run("click " + M + "CameraSwitchPanel/2DBtn", "wait 1.5");
            Assert.True(cam.orthographic);
            Assert.NotNull(cam.GetComponent<Assets.Scripts.CameraControl.Camera2DController>());
            app.Run("click " + M + "CameraSwitchPanel/3DBtn", "wait 1.5");
            Assert.False(cam.orthographic);
            Assert.Equal(1.5f, cam.transform.position.y, 3);
            Assert.NotNull(cam.GetComponent<Assets.Scripts.CameraControl.Camera3DController>());
            app.Run("click " + M + "CameraSwitchPanel/AerialBtn", "wait 1.5");
            Assert.NotNull(cam.GetComponent<Assets.Scripts.CameraControl.CameraAerialController>());
            Assert.True(cam.transform.position.y > 3);

            // the flat button asks before quitting: the message slides in, Close slides it out, Confirm goes home
            var quit = app.Find(M + "ConfirmQuitMeg").transform;
            app.Run("click " + Flow + "FlatBtn");
            app.WaitFor(() => quit.position.y == 0, 3, "quit message");
            app.Run("click " + M + "ConfirmQuitMeg/CloseBtn");
            app.WaitFor(() => quit.position.y < -1000, 3, "quit message gone");
            Assert.True(app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
            app.Run("click " + Flow + "FlatBtn", "click " + M + "ConfirmQuitMeg/ConfirmBtn", "wait 0.5");
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf);
            Assert.False(app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
        }

        const string Style = DesignSteps.L + "Group/FlatStructureStylePanel/ContainerPhone/";
        internal static Color Paint(FlatStructure s) => s.ByObject.GetComponent<MeshRenderer>().sharedMaterials[s.MaterialIndex].GetColor("_BaseColor");

        /// <summary>Stands in the living room (3D view) and taps the first of its walls in sight; returns the tap that selects it
        /// (the wall's pop-up menu opens).</summary>
        internal static string TapWall(TestApp app, DesignController dc, out Wall wall)
        {
            app.Run("click " + M + "CameraSwitchPanel/3DBtn", "wait 1.5");
            var cam = Camera.main;
            var seen = dc.CurrentRoom.GetWallList().Select(w => (w, p: cam.WorldToScreenPoint(w.ByObject.GetComponent<Renderer>().bounds.center)))
                .First(x => x.p.z > 0 && x.p.x > 0 && x.p.x < Screen.width && x.p.y > 0 && x.p.y < Screen.height);
            wall = seen.w;
            string tap = $"tap {seen.p.x} {seen.p.y}";
            app.Run(tap, "wait 0.3");
            Assert.Same(wall, dc.SelectedFlatStructure);
            return tap;
        }

        /// <summary>Paints every wall of the current room (from its wall tapped in the 3D view) with the first paint itself (the
        /// saved design keeps a wall's material, not a shade); returns its colour.</summary>
        internal static Color PaintRoom(TestApp app, DesignController dc)
        {
            TapWall(app, dc, out var wall);
            app.Run("click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", "click " + Style + "ResultPanel/List/Applyway/ALL", "click " + Style + "ConfirmBtn", "wait 0.5");
            Assert.All(dc.CurrentRoom.GetWallList(), w => Assert.Equal(Paint(wall), Paint(w)));
            return Paint(wall);
        }

        /// <summary>Lays the marble tile on the current room's floor (tapped in the 3D view) in the given pattern.</summary>
        internal static void TileFloor(TestApp app, DesignController dc, string pattern)
        {
            var p = Camera.main.WorldToScreenPoint(dc.CurrentRoom.GetFloorList()[0].Center + new Vector3(0, 0, 2));
            app.Run($"tap {p.x} {p.y}", "click " + M + "PopupMenu_Floor_Full/BG/MatBtn", "click " + Style + "MaterialPanel/List/Viewport/Content/Stone", "wait 0.2");
            app.Find(Style + "ResultPanel/List/Viewport/Content").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Style + "ResultPanel/List/PatternBtn", $"click \"{Style}ResultPanel/List/PatternWayBtnPanel/Scroll/Viewport/Content/{pattern}\"", "click " + Style + "ConfirmBtn", "wait 0.3");
        }

        [Fact]
        public void AWallOfALibraryFlatsSecondRoomIsTappedAndPainted()
        {
            // Lakeside Court 8B from the library: the planner opens on its edit step, whose walls the scan gives ITouchableUI
            const string Home = "MainCanvas/SaveArea/HomePage/Landscape/", Plan = FloorplannerTests.Page;
            using var app = HomeTests.OpenLibrary(out var hv);
            app.Run($"type {Home}SearchDBPage/SearchByNameIF Lakeside", $"click {Home}SearchDBPage/SearchByNameIF/SearchBtn", "wait 0.2");
            hv.FlatList_land.GetChild(0).Find("FlatGridList").GetChild(0).GetComponent<Button>().onClick.Invoke();
            app.Run($"click {Home}SearchResultPage/NextStepBtn");
            app.WaitFor(() => FloorplanerController.Instance?.NowDrawStep == FloorplanerController.DrawStep.EditingThinness, 10, "planner");
            app.Run("click " + Plan + "Finish", "click " + Plan + "StepEdit/Thinness/NeedUpdate/Panel/NO", "click " + Plan + "Finish");
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat != null, 20, "design page");
            app.Run("wait 1.1");
            var dc = app.Controller<DesignController>();
            dc.CurrentFlat.GetRooms()[1].RoomTag.GetComponentInChildren<Button>().onClick.Invoke(); // the bedroom, from its tag
            app.Run("wait 0.5");
            TapWall(app, dc, out var wall);
            Assert.Equal("Wall_5", wall.ByObject.name);
            app.Run("click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5");
            var shade = app.Find(Style + "ResultPanel/List/Viewport/Content").transform.GetChild(3);
            shade.GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Style + "ResultPanel/List/Applyway/This", "click " + Style + "ConfirmBtn");
            Assert.Equal(shade.GetComponent<Selrato_MaterialBtn>().SubColor, Paint(wall));
        }

        [Fact]
        public void PaintGoesOnTheWallTheRoomOrTheOtherRoomsChosen()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            string tap = TapWall(app, dc, out var wall);
            var living = dc.CurrentRoom.GetWallList();
            var bedroom = dc.CurrentFlat.GetRooms()[1].GetWallList();
            var white = Paint(wall);
            // the wall's material panel opens on the paints (the first colour's shades listed): a shade on this wall only
            app.Run("click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5");
            var shades = app.Find(Style + "ResultPanel/List/Viewport/Content").transform;
            Assert.Equal(15, shades.childCount);
            shades.GetChild(3).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Style + "ResultPanel/List/Applyway/This", "click " + Style + "ConfirmBtn");
            Assert.Equal(shades.GetChild(3).GetComponent<Selrato_MaterialBtn>().SubColor, Paint(wall));
            Assert.Contains(living, w => Paint(w) == white);
            // another shade on all the room's walls
            app.Run(tap, "click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5");
            shades.GetChild(5).GetComponent<Button>().onClick.Invoke();
            var shade = shades.GetChild(5).GetComponent<Selrato_MaterialBtn>().SubColor;
            app.Run("click " + Style + "ResultPanel/List/Applyway/ALL", "click " + Style + "ConfirmBtn");
            Assert.All(living, w => Assert.Equal(shade, Paint(w)));
            Assert.All(bedroom, w => Assert.Equal(white, Paint(w)));

            // the colour itself (no shade) paints as the material; the bottom bar then lists its shades for the other rooms
            app.Run(tap, "click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", "click " + Style + "ConfirmBtn", "wait 0.5");
            Assert.Equal(new Color(0xf2 / 255f, 0xea / 255f, 0xd8 / 255f), Paint(wall)); // the paint's material (stand-in bundle colour)
            var bar = app.Find(M + "ColorBtnScroll/Viewport/Content").transform;
            bar.GetChild(7).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + M + "ApplyWayPanel/ApplyToOtherRoomBtn", "wait 0.2");
            var rooms = app.Find(M + "ApplyMatToOtherRoomPanel/CheckBox/Viewport/Content").transform;
            Assert.Equal(new[] { "Bedroom" }, rooms.Cast<Transform>().Select(t => t.name));
            rooms.GetChild(0).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + M + "ApplyMatToOtherRoomPanel/ConfirmBtn");
            Assert.All(bedroom, w => Assert.Equal(bar.GetChild(7).GetComponent<MaterialBtn>().SubColor, Paint(w)));
        }

        /// <summary>The tile pieces laid on a floor or wall (its MaterialObject's children, meshes in world space): their
        /// distinct left edges along the laying direction (in cm), their area facing the given way, and whether all lie within the bounds.</summary>
        static (int edges, float area, bool inside) Tiles(FlatStructure s, Vector3 facing, Bounds within)
        {
            var parent = s.MaterialObject.transform;
            var edges = new System.Collections.Generic.HashSet<int>();
            float area = 0;
            bool inside = true;
            foreach (Transform piece in parent)
            {
                var mesh = piece.GetComponent<MeshFilter>().sharedMesh;
                var v = mesh.vertices;
                var tris = mesh.triangles;
                inside &= v.All(within.Contains);
                edges.Add(Mathf.RoundToInt(v.Min(q => parent.InverseTransformPoint(q).x) * 100));
                for (int k = 0; k < tris.Length; k += 3)
                {
                    var cross = Vector3.Cross(v[tris[k + 1]] - v[tris[k]], v[tris[k + 2]] - v[tris[k]]);
                    if (Vector3.Dot(cross.normalized, facing) > 0.99f) area += cross.magnitude / 2;
                }
            }
            return (edges.Count, area, inside);
        }

        [Fact]
        public void TilesAreLaidInEachPatternAndCutToTheFloorOrWallAndWallpaperCoversAWall()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            string tapWall = TapWall(app, dc, out var wall);
            var floor = dc.CurrentRoom.GetFloorList()[0];
            var p = Camera.main.WorldToScreenPoint(floor.Center + new Vector3(0, 0, 2));
            var results = app.Find(Style + "ResultPanel/List/Viewport/Content").transform;
            var floorBox = floor.ByObject.GetComponent<Renderer>().bounds;
            floorBox.Expand(new Vector3(0.002f, 0.1f, 0.002f));
            var edges = new System.Collections.Generic.Dictionary<string, int>();
            // a 60 × 60 cm marble tile on the living room floor in each of the nine patterns
            foreach (var (button, pattern, turn) in new[] {
                ("parallel-horizontal", PlaceMethod.parallelHorizontal, 0), ("random-horizontal", PlaceMethod.randomHorizontal, 0), ("staggered_horizontal 6-8", PlaceMethod.staggeredHorizontal, 0),
                ("parallel-vertical", PlaceMethod.parallelVertical, 270), ("random-vertical", PlaceMethod.randomVertical, 270), ("staggered_vertical 6-8", PlaceMethod.staggeredVertical, 270),
                ("parallel-slope", PlaceMethod.parallelSlope, 315), ("random-slope", PlaceMethod.randomSlope, 315), ("staggered_slope 6-8", PlaceMethod.staggeredSlope, 315) })
            {
                app.Run($"tap {p.x} {p.y}", "click " + M + "PopupMenu_Floor_Full/BG/MatBtn", "click " + Style + "MaterialPanel/List/Viewport/Content/Stone", "wait 0.2");
                results.GetChild(0).GetComponent<Button>().onClick.Invoke();
                Random.InitState(1); // the same draw each run: the random rows are compared by count below
                app.Run("click " + Style + "ResultPanel/List/PatternBtn", $"click \"{Style}ResultPanel/List/PatternWayBtnPanel/Scroll/Viewport/Content/{button}\"", "click " + Style + "ConfirmBtn", "wait 0.3");
                Assert.Equal("Carrara Marble HD 60x60", floor.FloorDataUsing.name);
                Assert.Equal(pattern, floor.FloorPattern);
                Assert.Equal(turn, floor.MaterialObject.transform.eulerAngles.y, 2);
                var laid = Tiles(floor, Vector3.up, floorBox);
                Assert.True(laid.inside, button);
                Assert.InRange(laid.area, floor.Area * 0.99f, floor.Area * 1.001f); // the whole floor, less the joints
                edges[button] = laid.edges;
            }
            // rows of a parallel laying share their joints; staggered and random rows shift them
            foreach (var way in new[] { "horizontal", "vertical", "slope" })
                Assert.All(new[] { "random-" + way, (way == "slope" ? "staggered_slope" : "staggered_" + way) + " 6-8" }, b => Assert.True(edges[b] > 2 * edges["parallel-" + way], b));

            // a slate tile on one wall, and a wallpaper (a material of the catalogue) on the same wall
            // (a wall's panel opens on the paints and lists the first one's shades: that first)
            app.Run(tapWall, "click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", "click " + Style + "MaterialPanel/List/Viewport/Content/Stone", "wait 0.2");
            results.GetChild(1).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Style + "ResultPanel/List/Applyway/This", "click " + Style + "ResultPanel/List/PatternBtn", "click " + Style + "ResultPanel/List/PatternWayBtnPanel/Scroll/Viewport/Content/parallel-vertical", "click " + Style + "ConfirmBtn");
            app.WaitFor(() => wall.FloorDataUsing != null, 5, "the tile's pictures"); // downloaded first
            app.Run("wait 0.2");
            Assert.Equal("Slate Grey 30x60", wall.FloorDataUsing.name);
            var wallBox = wall.ByObject.GetComponent<Renderer>().bounds;
            wallBox.Expand(0.01f);
            var onWall = Tiles(wall, wall.ByObject.transform.TransformDirection(Vector3.forward), wallBox);
            Assert.True(wall.MaterialObject.transform.childCount > 10 && onWall.inside);
            app.Run(tapWall, "click " + M + "PopupMenu_Wall_Full/BG/MatBtn", "wait 0.5", "click " + Style + "MaterialPanel/List/Viewport/Content/WallPaper", "wait 0.2");
            Assert.Equal(new[] { "mat-wallpaper-linen", "mat-wallpaper-botanical" }, results.Cast<Transform>().Select(t => t.GetComponent<Selrato_MaterialBtn>().btnMaterialData.FileID));
            results.GetChild(1).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Style + "ConfirmBtn", "wait 0.5");
            Assert.Equal("mat-wallpaper-botanical", wall.ByObject.GetComponent<MeshRenderer>().sharedMaterials[wall.MaterialIndex].name);
            Assert.Equal(new Color(0x6f / 255f, 0x8f / 255f, 0x5e / 255f), Paint(wall));
        }

        [Fact]
        public void TheMaterialListIsSearchedByNameAndTheInfoPanelShowsThePickedTile()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            TapWall(app, dc, out _);
            // the floor chosen (tapped in the 3D view): its material list, by category
            var p = Camera.main.WorldToScreenPoint(dc.CurrentRoom.GetFloorList()[0].Center + new Vector3(0, 0, 2));
            app.Run($"tap {p.x} {p.y}", "wait 0.3", "click " + M + "BotBG/Layout/MaterialCatScroll/Viewport/Content/Stone", "wait 0.3");
            var list = app.Find(M + "BotBG/Layout/MaterialBtnScroll/Viewport/Content").transform;
            string[] Listed() => list.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<MaterialBtn>().BtnFloorData != null)
                .Select(t => t.GetComponent<MaterialBtn>().BtnFloorData.name).ToArray();
            Assert.Equal(new[] { "Carrara Marble HD 60x60", "Slate Grey 30x60" }, Listed());
            app.Run("click " + M + "BotBG/SearchBtn", "type " + M + "BotBG/SearchPanel/SearchIFBackground/SearchIF Slate");
            Assert.Equal(new[] { "Slate Grey 30x60" }, Listed());

            // the picked tile's name and size in the info panel (the design view's)
            const string info = DesignSteps.Page + "Portrait/Group/MaterialSet/MaterialInfo";
            list.Cast<Transform>().Single(t => t.gameObject.activeSelf && t.GetComponent<MaterialBtn>().BtnFloorData != null).GetComponent<Button>().onClick.Invoke();
            app.Run("click " + M + "BotBG/MatInfoBtn");
            Assert.Equal("Slate Grey 30x60", app.Get<Text>(info + "/ContentScroll/Viewport/Content/Name/content").text);
            Assert.Equal("600mm x 300mm", app.Get<Text>(info + "/ContentScroll/Viewport/Content/Size/content").text);
            // an empty search lists the category again
            app.Run("click " + M + "BotBG/SearchPanel/SearchIFBackground/CleanBtn");
            Assert.Equal(2, Listed().Length);
        }

        /// <summary>Taps a door or window from the plan view (its collider stands above the walls).</summary>
        static void TapFromAbove(TestApp app, Component opening)
        {
            var p = Camera.main.WorldToScreenPoint(opening.GetComponent<BoxCollider>().bounds.center);
            app.Run($"tap {p.x} {p.y}", "wait 0.3");
        }

        [Fact]
        public void DoorStyleWindowTypeAndCurtainsAreChangedFromTheirPanels()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            const string Elements = M + "BotBG/DesignElement/Viewport/Content/", Panels = DesignSteps.L + "Group/";
            // a tap beside the flat (on its base) selects nothing
            var floor = dc.SelectedFlatStructure;
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(100, 100)), out var hit) && hit.transform.name == "FlatBase");
            app.Run("tap 100 100", "wait 0.3");
            Assert.Same(floor, dc.SelectedFlatStructure);
            // the door tapped in the first (material) step, seen from the room (3D view), opens the door step and its style panel; a
            // style replaces its model, sized to the opening
            var door = dc.GetDesignModle().DoorList[0];
            app.Run("click " + M + "CameraSwitchPanel/3DBtn", "wait 1.5");
            var at = Camera.main.WorldToScreenPoint(new Vector3(door.transform.position.x, 1, door.transform.position.z));
            int before = app.Output.Length;
            app.Run($"tap {at.x} {at.y}", "wait 0.3");
            Assert.Same(door, Door.SelectedDoor);
            Assert.Equal(DesignController.RoomStepEnum.Door, dc.RoomStep);
            Assert.DoesNotContain("[Exception]", app.Output.Substring(before));
            const string doorPanel = Panels + "DoorInfoPanel/ContainerPhone/";
            Assert.Equal(new[] { "normal door", "glass door", "sliding door" }, app.Find(doorPanel + "FurniturePanel/List/Viewport/Content").transform.Cast<Transform>().Select(t => t.name));
            app.Run($"click \"{doorPanel}FurniturePanel/List/Viewport/Content/glass door\"", "click " + doorPanel + "ConfirmBtn");
            Assert.False(door.DefaultModel.activeSelf);
            var model = door.ChangedType.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf);
            Assert.Equal("glass door(Clone)", model.name);
            Assert.Equal(door.Width, model.GetComponent<Renderer>().bounds.size.x, 2);

            // the window step: the tapped window's style panel changes its type
            var window = dc.GetDesignModle().WindowList[0];
            app.Run("click " + Elements + "WindowBtn", "wait 1.5");
            TapFromAbove(app, window);
            Assert.Same(window, Window.SelectedWindow);
            const string windowPanel = Panels + "WindowInfoPanel/ContainerPhone/";
            app.Run("click " + M + "PopupMenu_Window/BG/StyleBtn", $"click \"{windowPanel}FurniturePanel/List/Viewport/Content/sliding window\"", "click " + windowPanel + "ConfirmBtn");
            Assert.Equal("sliding window", window.CurrentWindowType);
            Assert.Equal("sliding window(Clone)", window.ChangedType.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name);

            // a curtain of the catalogue hung at the window (its model downloaded), moved between its mounts, and removed
            const string curtainPanel = Panels + "CurtainInfoPanel/ContainerPhone/";
            TapFromAbove(app, window);
            app.Run("click " + M + "PopupMenu_Window/BG/CurtainBtn");
            var choice = app.Find(curtainPanel + "FurniturePanel/List/Viewport/Content").transform.Cast<Transform>().Single();
            Assert.Equal("fur-curtain-linen", choice.GetComponent<FurnitureBtn>().BtnFurntirueData.FileID);
            choice.GetComponent<Button>().onClick.Invoke();
            app.Run("click " + curtainPanel + "ConfirmBtn");
            app.WaitFor(() => window.GetComponentInChildren<Curtain>() != null, 5, "curtain");
            var curtain = window.GetComponentInChildren<Curtain>().transform;
            Assert.Equal("fur-curtain-linen", curtain.name);
            foreach (var (button, mount) in new[] { ("LeftBtn", window.leftMountPoint), ("RightBtn", window.rightMountPoint), ("CenterBtn", window.centerMountPoint) })
            {
                app.Run("click " + M + "CurtainPanel/" + button);
                Assert.InRange(Vector2.Distance(new Vector2(mount.position.x, mount.position.z), new Vector2(curtain.position.x, curtain.position.z)), 0, 1e-3f);
            }
            // its height slider scales it, and the panel shows the height it then has (the model is 2.4 m high)
            app.Run($"slide {M}CurtainPanel/HeightSlider/Slider 0.5");
            Assert.Equal(0.5f, curtain.localScale.y);
            Assert.Equal("1200mm", app.Find(M + "CurtainPanel/HeightSlider/value").GetComponent<Text>().text);
            app.Run("click " + M + "CurtainPanel/RemoveBtn", "wait 0.1");
            Assert.Null(window.GetComponentInChildren<Curtain>());
        }

        [Fact]
        public void SkirtingIsChosenAndToggledAndTheFalseCeilingFitsTheRoomAndFollowsItsNodes()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            const string Elements = M + "BotBG/DesignElement/Viewport/Content/", Lines = M + "BotBG/GroundLineScroll/BtnScroll/Viewport/Content/";
            var rooms = dc.CurrentFlat.GetRooms();
            string[] Skirting(Room r) => r.GroudLineParent.transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Renderer>().sharedMaterial.name).ToArray();
            // the ground line step lists the skirting materials; one runs a skirting along the walls of every room, remove takes it off
            app.Run("click " + Elements + "GroundLineBtn");
            Assert.Equal(new[] { "remove", "White Skirting", "Oak Skirting", "Walnut Skirting" }, app.Find(Lines).transform.Cast<Transform>().Select(t => t.name));
            app.Run($"click \"{Lines}Oak Skirting\"");
            Assert.All(rooms, r => Assert.All(Skirting(r), m => Assert.Equal("Oak Skirting", m)));
            Assert.All(rooms, r => Assert.True(Skirting(r).Length >= r.GetWallList().Distinct().Count() / 2));
            app.Run("click " + Lines + "remove", "wait 0.1");
            Assert.All(rooms, r => Assert.Empty(Skirting(r)));
            // the floor's structure menu opens the skirting panel
            var p = Camera.main.WorldToScreenPoint(new Vector3(-2, 0, 1));
            const string panel = DesignSteps.L + "Group/SkirtingInfoPanel/ContainerPhone/";
            app.Run("click " + Elements + "MatBtn", $"tap {p.x} {p.y}", "click " + M + "PopupMenu_Floor_Full/BG/StruBtn", "click " + M + "PopupMenu_Floor_Full/StruBG/skirtingBtn");
            Assert.True(app.Find(panel).activeSelf);
            app.Run($"click \"{panel}FurniturePanel/List/Viewport/Content/Walnut Skirting\"", "click " + panel + "ConfirmBtn");
            Assert.All(rooms, r => Assert.All(Skirting(r), m => Assert.Equal("Walnut Skirting", m)));

            // a false ceiling 200 mm from the living room's walls (4 × 8 m inside 10 cm walls)
            app.Run("click " + Elements + "FalseCeilingBtn", "click " + M + "BotBG/FalseCeilingScroll/BtnScroll/Viewport/Content/200", "wait 0.2");
            var ceiling = rooms[0].FalseCeilingParent.GetComponent<LivingFalseCeiling>();
            Assert.InRange(Vector3.Distance(new Vector3(3.5f, 0.1f, 7.5f), ceiling.Root.localScale), 0, 1e-3f);
            Assert.Equal(-2f, ceiling.Root.position.x, 3);
            // in the plan view its right edge's node is dragged a metre in: the panel narrows to it
            app.Run("click " + M + "CameraSwitchPanel/2DBtn", "wait 1.5");
            var from = Camera.main.WorldToScreenPoint(ceiling.AdjacentNodes[1].transform.position);
            var to = Camera.main.WorldToScreenPoint(ceiling.AdjacentNodes[1].transform.position + Vector3.left);
            app.Run($"drag {from.x} {from.y} {to.x} {to.y} 12", "wait 0.1");
            Assert.Equal(2.5f, ceiling.Root.localScale.x, 2);
            Assert.Equal(-2.5f, ceiling.Root.position.x, 2);
            Assert.Equal(-1.25f, ceiling.AdjacentNodes[1].transform.position.x, 2);
            app.Run("click " + M + "BotBG/FalseCeilingScroll/BtnScroll/Viewport/Content/remove", "wait 0.1");
            Assert.True(rooms[0].FalseCeilingParent == null); // destroyed
        }

        [Fact]
        public void LightSwitchesAndMeasurementTogglesTurnOnAndOff()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            const string Bar = M + "BotBG/";
            // the sun's button is hidden (with a sun or without); the flat's lamps on and off
            Assert.True(!app.Find(Bar + "DirectLightBtn").activeSelf && app.Find(Bar + "PointLightBtn").activeSelf);
            app.Run("click " + Bar + "PointLightBtn");
            Assert.True(dc.PointLightGroup.activeSelf && app.Find(Bar + "PointLightBtn/highlight").activeSelf);
            app.Run("click " + Bar + "PointLightBtn");
            Assert.False(dc.PointLightGroup.activeSelf);

            // each wall's measurement (its width in mm), shown and hidden; the furniture measurements' switch
            var walls = dc.CurrentFlat.GetRooms().SelectMany(r => r.GetWallList()).Where(w => w.WallMeaurement != null).ToList();
            Assert.Contains(walls, w => w.WallMeaurement.transform.Find("WidthLine/UICanvas/content").GetComponent<TMPro.TextMeshProUGUI>().text == "8101");
            Assert.All(walls, w => Assert.False(w.WallMeaurement.activeSelf));
            app.Run("click " + Bar + "WallMeaurementBtn");
            Assert.All(walls, w => Assert.True(w.WallMeaurement.activeSelf));
            app.Run("click " + Bar + "WallMeaurementBtn");
            Assert.All(walls, w => Assert.False(w.WallMeaurement.activeSelf));
            app.Run("click " + Bar + "FurnitureMeaurementBtn");
            Assert.True(dc.ShowFurntiureMeaurement && app.Find(Bar + "FurnitureMeaurementBtn/hightlight").activeSelf);
            app.Run("click " + Bar + "FurnitureMeaurementBtn");
            Assert.False(dc.ShowFurntiureMeaurement);
        }

        [Fact]
        public void AStylePresetRepaintsTheRoomsAndTheDefaultStyleRestoresThem()
        {
            using var app = new TestApp(edition: "House"); // the style step is the House edition's
            var dc = DesignSteps.EnterDesign(app);
            var rooms = dc.CurrentFlat.GetRooms();
            var white = Paint(rooms[0].GetWallList()[0]);
            app.Run("click " + Flow + "StyleBtn", "wait 1.2");
            Assert.Equal(DesignController.DesignStepEnum.Style, dc.DesignStep);
            Assert.True(app.Find(M + "StyleBot").activeInHierarchy);
            // swiping to a style (two to the left: Nordic) previews it: each room's walls and floor as the preset's materials and tiles name them
            app.Run("drag 1400 150 1000 150", "drag 1400 150 1000 150", "wait 0.5");
            Assert.All(rooms[0].GetWallList(), w => Assert.Equal("mat-style-nordic-living-wall", w.MaterialUsing.FileID));
            Assert.All(rooms[1].GetWallList(), w => Assert.Equal(new Color(0xb9 / 255f, 0xc6 / 255f, 0xcb / 255f), Paint(w)));
            Assert.Equal(new[] { "mat-style-nordic-living-floor", "mat-style-nordic-bed-floor" }, rooms.Select(r => r.GetFloorList()[0].MaterialUsing.FileID));
            // applying it goes on to design the living room; the default style puts the flat's own materials back
            app.Run("click " + M + "StyleBot/ApplyBtn");
            Assert.Equal(DesignController.DesignStepEnum.LivingRoom, dc.DesignStep);
            app.Run("click " + Flow + "StyleBtn", "wait 1.2", "drag 1000 150 1400 150", "drag 1000 150 1400 150", "wait 0.1");
            Assert.All(rooms.SelectMany(r => r.GetWallList()), w => Assert.Equal(white, Paint(w)));
        }
    }
}
