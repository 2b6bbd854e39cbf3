// Test steps for the design page (for every test that starts from it): a flat drawn in the floor planner as a guest — an
// 8 m square split into a living room and a bedroom, a door on the living room's top wall, a window on its left wall —
// finished into 3D, and the design page open on it (its set-up makes the living room current); a library flat and My projects'
// finished board opened on it.
using static Game.Tests.FloorplannerTests;

namespace Game.Tests
{
    public static class DesignSteps
    {
        public const string Page = "MainCanvas/SaveArea/DesignPage/", L = Page + "Landscape/";

        /// <summary>Draws the flat and finishes it (the right room of the given type); returns once the design page has built the flat
        /// and its set-up has ended.</summary>
        public static DesignController EnterDesign(TestApp app, string secondRoom = "bedroom")
        {
            // Taken before drawing so Opened can tell the newly built flat from one left by an
            // earlier opening in the same app. It is null when the page has never opened, and then
            // any built flat counts.
            var earlier = app.Controller<DesignController>()?.CurrentFlat; // of an earlier opening
            DrawSquare(app);
            TwoRoomsToObjectStep(app);
            // This tap comes before Window is picked, so (-2, 4) on the living room's top wall
            // gets the door.
            app.Run(Taps((-2, 4)));
            app.Run("click " + FloorplannerTests.Page + "StepWallOp/Selection/Window");
            // With Window picked, (-4, 0) on the living room's left wall gets the window.
            app.Run(Taps((-4, 0)));
            FinishToRoomStep(app);
            // The types go in room order: the first to the living room, secondRoom to the
            // right-hand room.
            TypeRooms(app, "livingroom", secondRoom);
            app.Run("click " + FloorplannerTests.Page + "Finish");
            return Opened(app, earlier);
        }

        /// <summary>Waits until the design page has built a flat other than the given one; then the doors and windows find their
        /// rooms as they start, and the camera turns to look down on the flat (1 s).</summary>
        static DesignController Opened(TestApp app, Flat earlier)
        {
            // f != earlier stops a flat from a previous opening satisfying the wait. The page must
            // also be active. This waits up to 20 s.
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat is Flat f && f != earlier && app.Find(Page).activeSelf, 20, "design page");
            // 1.1 s covers the 1 s camera turn, so callers see the finished view with the doors
            // and windows already bound to their rooms.
            app.Run("wait 1.1");
            return app.Controller<DesignController>();
        }

        /// <summary>Logged in: the library's first Harbour flat, opened on the design page.</summary>
        public static DesignController OpenLibraryFlat(TestApp app)
        {
            const string Home = "MainCanvas/SaveArea/HomePage/Landscape/", Search = Home + "SearchDBPage/";
            var earlier = app.Controller<DesignController>()?.CurrentFlat;
            app.Run($"click {Home}SelectPage/BtnList/TL/LibBtn", "wait 0.5", $"type {Search}SearchByNameIF Harbour", $"click {Search}SearchByNameIF/SearchBtn", "wait 0.2");
            // The first search result's button is invoked directly. Its grid sits under the first
            // entry of the landscape flat list.
            app.Get<HomeView>("MainCanvas/SaveArea/HomePage").FlatList_land.GetChild(0).Find("FlatGridList").GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            app.Run($"click {Home}SearchResultPage/NextStepBtn");
            return Opened(app, earlier);
        }

        /// <summary>Logged in: My projects' finished board (Lakeside Court 8B, a saved design) opened on the design page.</summary>
        public static DesignController OpenFinishedBoard(TestApp app)
        {
            var earlier = app.Controller<DesignController>()?.CurrentFlat;
            // Back from the select page returns to My projects, where the boards are listed.
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            ProjectTests.Board(app.Get<ProjectView>(ProjectTests.Page).ReportList_land, "Lakeside Court 8B").Find("Broad/OpenBtn").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            return Opened(app, earlier);
        }

        /// <summary>The page's Back, confirmed: to the home page.</summary>
        public static void QuitToHome(TestApp app) =>
            app.Run("click " + L + "Group/MaterialSet/TopBG/BackBtn", "wait 0.3", "click " + L + "Group/MaterialSet/ConfirmQuitMeg/ConfirmBtn", "wait 1");
    }
}
