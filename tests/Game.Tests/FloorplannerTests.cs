// The floor planner — draw outer and inner walls, edit nodes and walls, doors and windows, room types,
// a reference picture, and Finish building the 3D flat that the design page opens on (a named save is not reached: see the README).
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FloorplannerTests
    {
        internal const string Page = "MainCanvas/SaveArea/FloorplanerPage/Landscape/";
        /// <summary>
        /// Planner and Plan are read fresh on every use, so each assertion sees the state left by
        /// the last Run; Planner is null once the design page has taken over.
        /// </summary>
        static FloorplanerController Planner => FloorplanerController.Instance;
        static Floorplaner Plan => Floorplaner.Instance;

        /// <summary>The screen pixel of a plan point (metres) seen through the planner camera.</summary>
        internal static string At(float x, float z)
        {
            // The plan lies on the y = 0 ground plane, so a point in metres maps to a pixel only
            // while the camera looks straight down, which OpenPlanner waits for.
            var p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
            return $"{p.x:0.##} {p.y:0.##}";
        }
        /// <summary>
        /// Each point becomes a tap followed by a 0.15 s wait, so Taps((0, 4), (0, -4)) yields four
        /// commands in order.
        /// </summary>
        internal static string[] Taps(params (float x, float z)[] points) => points.SelectMany(p => new[] { "tap " + At(p.x, p.z), "wait 0.15" }).ToArray();
        /// <summary>A finger held still on the point (a hold selects), or moved from one point to another.</summary>
        static string Hold(float x, float z) => $"drag {At(x, z)} {At(x, z)} 40";
        /// <summary>
        /// A move uses the same command as Hold with a different start and end and a last number of
        /// 12 instead of 40.
        /// </summary>
        static string Drag(float x1, float z1, float x2, float z2) => $"drag {At(x1, z1)} {At(x2, z2)} 12";

        static Node NodeAt(float x, float z) => NodeAt(new Vector3(x, 0, z));
        /// <summary>
        /// Single throws when no node or more than one node lies within 5 cm, so every NodeAt call
        /// also checks that merged nodes left exactly one node at that point.
        /// </summary>
        static Node NodeAt(Vector3 p) => Plan.AllNodes.Single(n => Vector3.Distance(n.transform.position, p) < 0.05f);

        /// <summary>Enters as a guest and opens the planner with the home page's Draw floor plan; returns once the camera looks down.</summary>
        internal static TestApp OpenPlanner(TestApp app = null)
        {
            // A caller's app is reused, so DrawSquare(app) and the step helpers continue one
            // session instead of starting another.
            app ??= new TestApp();
            app.WaitFor(() => app.Controller<LoginController>() != null, 15, "login page");
            app.Run("click MainCanvas/SaveArea/LoginPage/Landscape/GuestBtn", "wait 0.2", "click MainCanvas/SaveArea/HomePage/Landscape/SearchDBPage/DrawFloorplan");
            // The camera check matters because the At coordinates only line up with plan points
            // once the camera is looking straight down.
            app.WaitFor(() => app.Find(Page + "Menu")?.activeInHierarchy == true && Vector3.Angle(Camera.main.transform.forward, Vector3.down) < 0.01f, 10, "planner menu");
            return app;
        }

        /// <summary>Draws an 8 m square of outer walls and goes on to the inner-wall step.</summary>
        internal static TestApp DrawSquare(TestApp app = null)
        {
            app = OpenPlanner(app);
            app.Run("click " + Page + "Menu/Draw", "wait 0.15");
            // The fifth tap repeats the first corner and closes the loop, which leaves four nodes
            // and four walls.
            app.Run(Taps((-4, 4), (4, 4), (4, -4), (-4, -4), (-4, 4)));
            app.Run("click " + Page + "Finish");
            Assert.Equal(FloorplanerController.DrawStep.InnerWall, Planner.NowDrawStep);
            return app;
        }

        /// <summary>From the inner-wall step: an inner wall splitting the square into two rooms, confirmed, on to the door and window step.</summary>
        internal static void TwoRoomsToObjectStep(TestApp app)
        {
            // Both taps land on the midpoints of the top and bottom outer walls. Each outer wall
            // is split in two, giving 4 + 2 outer walls plus 1 inner wall.
            app.Run(Taps((0, 4), (0, -4)));
            // RoomConfirm appears after Finish on the inner-wall step; its ok is what moves the
            // planner on to the Object step.
            app.Run("click " + Page + "Finish", "click " + Page + "StepInnerWall/RoomConfirm/Panel/ok");
            Assert.Equal(FloorplanerController.DrawStep.Object, Planner.NowDrawStep);
        }

        /// <summary>Finish on the door and window step: the flat is built and the planner waits for room types.</summary>
        internal static void FinishToRoomStep(TestApp app)
        {
            app.Run("click " + Page + "Finish");
            // Waiting for the hint to be hidden as well keeps later room-step clicks from racing
            // the flat being built.
            app.WaitFor(() => Planner.NowDrawStep == FloorplanerController.DrawStep.Room && !app.Find(Page + "RoomHint").activeSelf, 10, "room step");
        }

        /// <summary>Room step: gives the room of each floating room button the type, in order (the buttons share one name, so
        /// each is pressed itself rather than by path).</summary>
        internal static void TypeRooms(TestApp app, params string[] types)
        {
            for (int i = 0; i < types.Length; i++) // the room buttons share one name: each by its place in the list
                app.Run($"click {Page}FoatingRoomBtnPanel/#{i + 1}", "click " + Page + "FoatingRoomPanel/" + types[i]);
        }

        [Fact]
        public void OuterWallsCloseIntoALoopThatTurnsFinishOn()
        {
            using var app = OpenPlanner();
            app.Run("click " + Page + "Menu/Draw", "wait 0.15");
            // The second tap is 0.15 m off level. Four taps without a return to the first corner
            // give three walls and an open loop, so Finish stays off.
            app.Run(Taps((-4, 4), (4, 4.15f), (4, -4), (-4, -4)));
            var finish = app.Get<Button>(Page + "Finish");
            Assert.False(finish.interactable);
            Assert.Equal(3, Plan.AllWalls.Count);
            // a nearly level tap is snapped onto the first corner's line
            Assert.Equal(Plan.AllNodes[0].transform.position.z, Plan.AllNodes[1].transform.position.z);

            // Tapping the first corner again closes the loop without adding a node.
            app.Run(Taps((-4, 4)));
            Assert.Equal(4, Plan.AllNodes.Count);
            Assert.Equal(4, Plan.AllWalls.Count);
            Assert.All(Plan.AllWalls, w => Assert.True(w.IsOutside));
            Assert.All(Plan.AllNodes, n => Assert.Equal(2, n.AdjacentWalls.Count));
            Assert.True(finish.interactable);
            // a closed loop takes no more taps
            app.Run(Taps((0, 0)));
            Assert.Equal(4, Plan.AllNodes.Count);
        }

        [Fact]
        public void InnerWallsFindRoomsUndoAndStepBack()
        {
            using var app = DrawSquare();
            app.Run(Taps((0, 4), (0, -4)));
            // 7 = the two split outer walls (4 + 2) plus the single inner wall.
            Assert.Equal(7, Plan.AllWalls.Count);
            Assert.Single(Plan.AllWalls, w => !w.IsOutside);

            // Undo removes the last wall and the split it made on the bottom wall. The split at
            // (0, 4) stays, which is why 5 outer walls remain.
            app.Run("click " + Page + "StepInnerWall/Undo", "wait 0.1");
            Assert.Equal(5, Plan.AllWalls.Count);
            Assert.All(Plan.AllWalls, w => Assert.True(w.IsOutside));

            // One tap is enough to rebuild the inner wall, because drawing continues from the node
            // left at (0, 4).
            app.Run(Taps((0, -4)));
            app.Run("click " + Page + "Finish", "print " + Page + "StepInnerWall/RoomConfirm/Panel/Text");
            Assert.Contains("系統分析出住宅有 2 個房間", app.Output);
            // Room analysis creates one Floor-tagged object per room it finds.
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Floor").Length);

            // Stepping back merges the split outer walls into 4 again and removes the floors.
            app.Run("click " + Page + "StepInnerWall/RoomConfirm/Panel/back", "click " + Page + "StepInnerWall/PreStep", "wait 0.1");
            Assert.Equal(FloorplanerController.DrawStep.OuterWall, Planner.NowDrawStep);
            Assert.Equal(4, Plan.AllWalls.Count);
            Assert.Empty(GameObject.FindGameObjectsWithTag("Floor"));
        }

        [Fact]
        public void DraggedNodesMoveTheirWallsAndMergeOrDivideWhereTheyAreDropped()
        {
            using var app = OpenPlanner();
            app.Run("click " + Page + "Menu/Draw", "wait 0.15");
            app.Run(Taps((-4, 4), (4, 4), (4, -4), (-4, -4), (-4, 4)));
            // The corner at (4, -4) is dragged 2 m to the right.
            app.Run(Drag(4, -4, 6, -4));
            var corner = Plan.AllNodes.Single(n => n.transform.position.x > 5).transform.position;
            Assert.Equal(-4f, corner.z, 4);
            // Each adjacent wall must have one of its local ends, x = ±0.5, within 1 cm of the
            // moved corner. That shows the walls were stretched to follow the corner.
            Assert.All(NodeAt(corner).AdjacentWalls, w => Assert.InRange(Mathf.Min(Vector3.Distance(corner, w.transform.TransformPoint(-0.5f, 0, 0)), Vector3.Distance(corner, w.transform.TransformPoint(0.5f, 0, 0))), 0, 0.01f));

            app.Run("click " + Page + "Finish");
            // This inner wall runs from the top wall to (0, 0) and ends mid-room, leaving a free
            // node to drag.
            app.Run(Taps((0, 4), (0, 0)));
            app.Run(Hold(0, 0), Drag(0, 0, 0, -4), "wait 0.2"); // the divided wall goes 0.1 s later
            var dropped = NodeAt(0, -4);
            // The node dropped onto the bottom wall divides it, so it joins the two halves and the
            // inner wall: 3 walls. The total is 4 + 1 split on top + 1 split on the bottom + 1
            // inner = 7.
            Assert.Equal(3, dropped.AdjacentWalls.Count);
            Assert.Equal(7, Plan.AllWalls.Count);

            app.Run(Taps((2, 4), (2, 0)));
            int nodes = Plan.AllNodes.Count;
            // Dropping the free end on the moved corner merges the two nodes, so the count falls
            // by one and the corner gains a third wall.
            app.Run(Hold(2, 0), Drag(2, 0, corner.x, corner.z), "wait 0.2");
            Assert.Equal(nodes - 1, Plan.AllNodes.Count);
            Assert.Equal(3, NodeAt(corner).AdjacentWalls.Count);
        }

        [Fact]
        public void AHeldWallIsEditedFromTheFloatingPanel()
        {
            using var app = DrawSquare();
            app.Run(Taps((0, 4), (0, 0)));
            // Holding the middle of the inner wall selects the wall rather than a node.
            app.Run(Hold(0, 2));
            var wall = FloorplanerWall.Selected;
            Assert.False(wall.IsOutside);
            app.Run("print " + Page + "FoatingWallPanel");
            // The 4 m wall shows 3870; after it is set to 3000 it shows 2870. In both cases the
            // field reads 130 less than the centre-line length in millimetres.
            Assert.Contains("Width [active] text=\"3870", app.Output);

            app.Run($"type {Page}FoatingWallPanel/Thinness 150");
            // Thinness is typed in millimetres and stored as the wall's z scale in metres.
            Assert.Equal(0.15f, wall.transform.localScale.z, 4);
            foreach (var mm in new[] { 60, 70, 90, 100 })
            {
                app.Run($"click {Page}LeftPanel/Content/WallList/Viewport/Content/{mm}mm");
                // Each preset button in the wall list sets Thickness to its millimetre value
                // divided by 1000.
                Assert.Equal(mm / 1000f, wall.Thickness, 4);
            }
            app.Run($"type {Page}FoatingWallPanel/Width 3000", $"print {Page}FoatingWallPanel/Width");
            // Setting the length moves the free node from (0, 0) to (0, 1); the end on the outer
            // wall at (0, 4) stays put.
            Assert.Equal(1f, NodeAt(0, 1).transform.position.z, 3);
            Assert.Contains("Width [active] text=\"2870\"", app.Output);

            app.Run($"click {Page}FoatingWallPanel/Delete", "wait 0.1");
            // Deleting the inner wall leaves the top wall's split at (0, 4), so 5 walls remain,
            // all outer.
            Assert.Equal(5, Plan.AllWalls.Count);
            Assert.All(Plan.AllWalls, w => Assert.True(w.IsOutside));
            Assert.False(app.Find(Page + "FoatingWallPanel").activeSelf);
            Assert.DoesNotContain("Exception", app.Output);
        }

        [Fact]
        public void DoorsAndWindowsGoOnTheTappedWallAndAreResizedAndFlipped()
        {
            using var app = DrawSquare();
            TwoRoomsToObjectStep(app);
            // Door is the selection on entering the Object step, so this tap places a door; the
            // cast below would throw if it were anything else.
            app.Run(Taps((-2, 4)));
            var door = (FloorplanerDoor)FloorplanerWallOpening.Selected;
            Assert.Equal(4f, door.ParentWall.transform.position.z, 3);
            Assert.InRange(Vector3.Distance(new Vector3(-2, 0, 4), door.transform.position), 0, 0.01f);
            app.Run($"type {Page}FoatingDoorPanel/Width 1000", $"click {Page}FoatingDoorPanel/VFlip", $"click {Page}FoatingDoorPanel/HFlip");
            Assert.Equal(1f, door.Width, 4);
            // The door's Root is scaled in x to match the 1 m width.
            Assert.Equal(1f, door.transform.Find("Root").localScale.x, 4);
            Assert.True(door.FlipedV && door.FlipedH);
            // The vertical flip shows as flipY on the door's gizmo sprite.
            Assert.True(door.transform.Find("Gizmo/Standard_door_Gizmo").GetComponent<SpriteRenderer>().flipY);

            app.Run($"click {Page}StepWallOp/Selection/Window");
            // The tap lands on the middle of the left outer wall, so the window sits at x = -4.
            app.Run(Taps((-4, 0)));
            var window = (FloorplanerWindow)FloorplanerWallOpening.Selected;
            Assert.Equal(-4f, window.transform.position.x, 3);
            app.Run($"type {Page}FoatingWindowPanel/Width 1500");
            Assert.Equal(1.5f, window.Width, 4);
            app.Run($"click {Page}FoatingWindowPanel/Scale", $"print {Page}FoatingWindowPanel/Width");
            // Scale stretches the window to 7.74 m on this 8 m wall, and the field shows 7740 mm.
            Assert.Equal(7.74f, window.Width, 3);
            Assert.Contains("Width [active] text=\"7740", app.Output);
            // Exactly the one door and one window exist; neither tap added a second opening.
            Assert.Equal(2, Object.FindObjectsOfType<FloorplanerWallOpening>().Length);
        }

        [Fact]
        public void FinishingWithoutALivingRoomShowsTheHintAndStays()
        {
            using var app = DrawSquare();
            TwoRoomsToObjectStep(app);
            FinishToRoomStep(app);
            // One floating room button per room found.
            Assert.Equal(2, app.Find(Page + "FoatingRoomBtnPanel").transform.childCount);

            // Only the first room is typed, so the plan has no living room.
            TypeRooms(app, "bedroom");
            app.Run("click " + Page + "Finish", "wait 0.1");
            Assert.True(app.Find(Page + "RoomHint").activeSelf);
            Assert.Equal(FloorplanerController.DrawStep.Room, Planner.NowDrawStep);
            Assert.False(app.Find(Page + "SavePanel").activeSelf);
            // Typing a room renames its floor at once, before Finish succeeds.
            Assert.Contains(Plan.FloorList, f => f.name == "floor_bedroom");

            app.Run("wait 2.1");
            TypeRooms(app, "bedroom", "livingroom");
            app.Run("click " + Page + "Finish", "wait 0.1");
            Assert.False(app.Find(Page + "SavePanel").activeSelf); // no save question: on to the design (a named save is not reached)
            // After a successful Finish the floor names carry a _1 suffix. Sorting makes the check
            // independent of FloorList order.
            Assert.Equal(new[] { "floor_bedroom_1", "floor_livingroom_1" }, Plan.FloorList.Select(f => f.name).OrderBy(n => n));
        }

        [Fact]
        public void APictureIsCroppedUnderThePlanAndScaledByTheRuler()
        {
            using var app = OpenPlanner();
            app.Run("click " + Page + "Menu/Picture", "wait 0.2");
            // With no file picked, the picture choice is cancelled: the menu stays and no ruler is
            // made.
            Assert.True(app.Find(Page + "Menu").activeSelf); // cancelled: no picture picked
            Assert.Null(GameObject.Find("Scaler"));

            var photo = new Texture2D(400, 200);
            var path = Path.Combine(app.DataPath, "plan.png");
            File.WriteAllBytes(path, photo.EncodeToPNG());
            // pick supplies the file for the following Picture click. The blank 400 × 200 image is
            // written first so there is something to load.
            app.Run($"pick \"{path}\"", "click " + Page + "Menu/Picture", "wait 0.2");
            var picture = GameObject.Find("Floorplan(Clone)").GetComponent<MeshRenderer>();
            Assert.Equal(400, picture.material.mainTexture.width);
            // The 12 × 6 scale keeps the picture's 2 : 1 aspect.
            Assert.Equal(new Vector3(12, 6, 1), picture.transform.localScale);
            Assert.Equal(FloorplanerController.DrawStep.Scaling, Planner.NowDrawStep);

            // the ruler's end is dragged to 3 m long; that length is 6000 mm on the plan
            app.Run(Drag(1, 0.2f, 2, 0.2f));
            var ruler = GameObject.Find("Scaler").GetComponent<FloorplanerScaler>();
            Assert.Equal(3f, ruler.Root.localScale.x, 2);
            app.Run($"type {Page}FoatingScalerPanel/InputField 6000", "click " + Page + "Finish");
            // Typing 6000 mm for a 3 m ruler doubles the picture, 12 → 24 in x. Finish then
            // returns to outer-wall drawing.
            Assert.Equal(24f, picture.transform.localScale.x, 1);
            Assert.Equal(FloorplanerController.DrawStep.OuterWall, Planner.NowDrawStep);

            app.Run($"slide {Page}Opacity/Slider 40", $"print {Page}Opacity");
            // The slider's 40 becomes alpha 0.4 on the picture material and the label text 40.
            Assert.Equal(0.4f, picture.material.color.a, 3);
            Assert.Contains("Opacity [active] text=\"40\"", app.Output);
        }

        [Fact]
        public void FinishBuildsTheFlatAndOpensTheDesignPage()
        {
            using var app = DrawSquare();
            TwoRoomsToObjectStep(app);
            app.Run(Taps((-2, 4)));
            FinishToRoomStep(app);
            // The first room gets the living room, which lets this Finish pass the hint check.
            TypeRooms(app, "livingroom", "bedroom");
            app.Run("click " + Page + "Finish");
            app.WaitFor(() => app.Find("MainCanvas/SaveArea/DesignPage").activeSelf, 10, "design page");
            Assert.False(app.Find("MainCanvas/SaveArea/FloorplanerPage").activeSelf);
            // The controller singleton is cleared once the planner page closes.
            Assert.Null(FloorplanerController.Instance);

            var flat = Plan.FlatObject;
            // The built flat keeps the renamed floors as Floor-tagged children.
            Assert.Equal(new[] { "floor_bedroom_1", "floor_livingroom_1" }, flat.Cast<Transform>().Where(t => t.CompareTag("Floor")).Select(t => t.name).OrderBy(n => n));
            var walls = flat.Cast<Transform>().Where(t => t.CompareTag("Wall") && t.GetComponent<UnityEngine.ProBuilder.ProBuilderMesh>() != null).ToList();
            Assert.True(walls.Count >= 8);
            // Every ProBuilder wall mesh tops out between 2.85 and 2.95 m.
            Assert.All(walls, w => Assert.InRange(w.GetComponent<MeshRenderer>().bounds.max.y, 2.85f, 2.95f));
            // The door placed at (-2, 4) turns into a Door_frame child of the flat.
            Assert.NotNull(flat.Find("Door_frame"));
            // All planner nodes and walls are removed once the flat is built.
            Assert.Empty(Object.FindObjectsOfType<Node>());
            Assert.Empty(Object.FindObjectsOfType<FloorplanerWall>());
            Assert.NotNull(GameObject.Find("starting_point"));
        }
    }
}
