// Issue 4: My projects — the user's saved designs from the server: listed as boards, opened, deleted; New project goes home.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProjectTests
    {
        const string Page = "MainCanvas/SaveArea/ProjectPage";

        static string[] Boards(Transform list) => list.Find("Viewport/Content").Cast<Transform>().Select(b => b.Find("Broad/ProjectName").GetComponent<Text>().text).OrderBy(n => n).ToArray();
        static Transform Board(Transform list, string name) => list.Find("Viewport/Content").Cast<Transform>().Single(b => b.Find("Broad/ProjectName").GetComponent<Text>().text == name);

        [Fact]
        public void MyProjectsListsTheSavedDesignsDeletesOneNewProjectGoesHomeAndViewProcessOpensTheFlatInThePlanner()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            var pv = app.Get<ProjectView>(Page);
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            Assert.True(app.Find(Page).activeSelf);
            Assert.Equal(new[] { "Harbour View Garden 12A", "Hillcrest Terrace 3A" }, Boards(pv.ProjectList_land));
            Assert.Equal(new[] { "Lakeside Court 8B" }, Boards(pv.ReportList_land));

            Board(pv.ProjectList_land, "Hillcrest Terrace 3A").Find("Delete").GetComponent<Button>().onClick.Invoke();
            app.WaitFor(() => Boards(pv.ProjectList_land).Length == 1, 10, "board removed");
            Assert.Equal(new[] { "Harbour View Garden 12A" }, Boards(pv.ProjectList));

            app.Run($"click {Page}/Landscape/NewProjectBtn");
            Assert.True(app.Find("MainCanvas/SaveArea/HomePage").activeSelf);

            // back on the list (read again from the server): an unfinished board opens its flat with the design in the floor planner
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            Assert.Equal(new[] { "Harbour View Garden 12A" }, Boards(pv.ProjectList_land));
            Board(pv.ProjectList_land, "Harbour View Garden 12A").Find("Broad/Processing/ViewProcess").GetComponent<Button>().onClick.Invoke();
            app.WaitFor(() => FloorplanerController.Instance?.NowDrawStep == FloorplanerController.DrawStep.EditingThinness, 10, "planner");
            Assert.True(app.Find("MainCanvas/SaveArea/FloorplanerPage").activeSelf);
            Assert.Equal("dsg-1001", mc.SelectedDesignProject.SaveId);
            Assert.Equal("HVG-P1-T1-12A", (string)mc.SelectedDesignProject.SavedDesignJSON["DesignScene"]);
            Assert.Equal("HVG-P1-T1-12A", app.Controller<HomeController>().SelectedFlatData.FileID);
            Assert.Equal(7, Floorplaner.Instance.AllWalls.Count);
        }

        [Fact]
        public void AFinishedBoardsOpenLoadsTheDesignAndOpensItsFlatThroughThePlannerOnTheDesignPage()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            Board(app.Get<ProjectView>(Page).ReportList_land, "Lakeside Court 8B").Find("Broad/OpenBtn").GetComponent<Button>().onClick.Invoke();
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat != null, 20, "design page"); // the planner passes its steps itself
            Assert.Equal("LSC-P2-BB-08B", (string)mc.SelectedDesignProject.SavedDesignJSON["DesignScene"]);
            Assert.Equal("LSC-P2-BB-08B", app.Controller<HomeController>().SelectedFlatData.FileID);
            Assert.True(app.Find("MainCanvas/SaveArea/DesignPage").activeSelf);
            Assert.Equal(2, app.Controller<DesignController>().CurrentFlat.GetRooms().Count);
            Assert.Same(mc.GetSavedDesignProject().Single(p => p.SaveId == "dsg-1002"), mc.SelectedDesignProject); // to be loaded: see the README
        }
    }
}
