// My projects — the user's saved designs from the server: listed as boards, opened, deleted; New project goes home.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Opens My projects from the home page's Back button and checks the boards loaded for a new
    /// user: two unfinished designs and one finished report, deleting one board, New project
    /// returning home, and opening the remaining board's design in the floor planner. Boards and
    /// Board read board names under a scroll list's Viewport/Content; Boards sorts them so the
    /// order in the scene does not matter. The second test hands the finished board to
    /// DesignSteps.OpenFinishedBoard and checks the restored furniture, floor, paint and door on
    /// the opened flat.
    /// </summary>
    public class ProjectTests
    {
        internal const string Page = "MainCanvas/SaveArea/ProjectPage";

        static string[] Boards(Transform list) => list.Find("Viewport/Content").Cast<Transform>().Select(b => b.Find("Broad/ProjectName").GetComponent<Text>().text).OrderBy(n => n).ToArray();
        /// <summary>
        /// Single throws unless exactly one board has the name, so a missing or repeated board
        /// fails the test here.
        /// </summary>
        internal static Transform Board(Transform list, string name) => list.Find("Viewport/Content").Cast<Transform>().Single(b => b.Find("Broad/ProjectName").GetComponent<Text>().text == name);

        [Fact]
        public void MyProjectsListsTheSavedDesignsDeletesOneNewProjectGoesHomeAndViewProcessOpensTheFlatInThePlanner()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            var pv = app.Get<ProjectView>(Page);
            // For a logged-in user Back on the select page opens the project list; the wait lets
            // the boards load.
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            Assert.True(app.Find(Page).activeSelf);
            Assert.Equal(new[] { "Harbour View Garden 12A", "Hillcrest Terrace 3A" }, Boards(pv.ProjectList_land));
            Assert.Equal(new[] { "Lakeside Court 8B" }, Boards(pv.ReportList_land));

            // Delete is invoked on the board's button directly rather than through a click
            // command.
            Board(pv.ProjectList_land, "Hillcrest Terrace 3A").Find("Delete").GetComponent<Button>().onClick.Invoke();
            app.WaitFor(() => Boards(pv.ProjectList_land).Length == 1, 10, "board removed");
            // ProjectList, the portrait list, shows the same single board as the landscape list.
            Assert.Equal(new[] { "Harbour View Garden 12A" }, Boards(pv.ProjectList));

            app.Run($"click {Page}/Landscape/NewProjectBtn");
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf);

            // back on the list (read again from the server): an unfinished board opens its flat with the design in the floor planner
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            Assert.Equal(new[] { "Harbour View Garden 12A" }, Boards(pv.ProjectList_land));
            // ViewProcess on an unfinished board opens its flat in the planner.
            Board(pv.ProjectList_land, "Harbour View Garden 12A").Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.Invoke();
            app.WaitFor(() => FloorplanerController.Instance?.NowDrawStep == FloorplanerController.DrawStep.EditingThinness, 10, "planner");
            Assert.True(app.Find("MainCanvas/SaveArea/FloorplanerPage").activeSelf);
            Assert.Equal("dsg-1001", mc.SelectedDesignProject.SaveId);
            // The saved design JSON names the flat file under DesignScene, matching the flat
            // HomeController selects.
            Assert.Equal("HVG-P1-T1-12A", (string)mc.SelectedDesignProject.SavedDesignJSON["DesignScene"]);
            Assert.Equal("HVG-P1-T1-12A", app.Controller<HomeController>().SelectedFlatData.FileID);
            // Seven walls, as when the same flat is opened from the home page.
            Assert.Equal(7, Floorplaner.Instance.AllWalls.Count);
        }

        /// <summary>
        /// Opens the finished board and checks what its saved design restored on the flat.
        /// </summary>
        [Fact]
        public void AFinishedBoardsOpenShowsItsDesignWithTheSavedMaterialsAndFurniture()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            var dc = DesignSteps.OpenFinishedBoard(app);
            Assert.Equal("LSC-P2-BB-08B", app.Controller<HomeController>().SelectedFlatData.FileID);
            // Assert.Same requires the selected project to be the very object in the saved list,
            // not an equal copy.
            Assert.Same(mc.GetSavedDesignProject().Single(p => p.SaveId == "dsg-1002"), mc.SelectedDesignProject);
            var living = dc.CurrentFlat.GetRooms()[0];
            // Furniture is placed after the flat opens, so the test waits for it.
            app.WaitFor(() => living.GetFurntiureList().Count == 1, 10, "the design's furniture");
            var sofa = living.GetFurntiureList()[0];
            Assert.Equal("fur-sofa-oslo", sofa.name);
            // Position is compared within 0.001 and the rotation to two decimal places.
            Assert.True(Vector3.Distance(new Vector3(-2, 0, -2), sofa.transform.position) < 0.001f);
            Assert.Equal(90, sofa.transform.eulerAngles.y, 2);
            var floor = living.GetFloorList()[0];
            Assert.Equal(("T-MAR-6060", PlaceMethod.staggeredHorizontal), (floor.FloorDataUsing?.id, floor.FloorPattern));
            // Color takes 0 to 1 channels, so each byte value is divided by 255.
            var sage = new Color(0x9c / 255f, 0xaf / 255f, 0x88 / 255f);
            app.WaitFor(() => living.GetWallList().All(w => DesignTests.Paint(w) == sage), 5, "the living room's paint");
            // Walls of the second room, except Wall_8, must not take the living room's paint.
            Assert.All(dc.CurrentFlat.GetRooms()[1].GetWallList().Where(w => w.ByObject.name != "Wall_8"), w => Assert.NotEqual(sage, DesignTests.Paint(w)));
            // The design's single door comes back with its saved type.
            Assert.Equal("glass door", dc.GetDesignModle().DoorList.Single().CurrentDoorType);
        }
    }
}
