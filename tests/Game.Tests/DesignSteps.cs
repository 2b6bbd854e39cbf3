// Test steps for the design page (for every issue that starts from it): a flat drawn in the floor planner as a guest — an
// 8 m square split into a living room and a bedroom, a door on the living room's top wall, a window on its left wall —
// finished into 3D, and the design page open on it (its set-up stops before it picks a room: the living room is opened from its
// tag; see the README); and a flat opened twice, for the set-up that runs on at a second opening.
using static Game.Tests.FloorplannerTests;

namespace Game.Tests
{
    public static class DesignSteps
    {
        public const string Page = "MainCanvas/SaveArea/DesignPage/", L = Page + "Landscape/";

        /// <summary>Draws the flat and finishes it (the right room of the given type); returns once the design page has built the flat
        /// and the living room's tag has opened that room.</summary>
        public static DesignController EnterDesign(TestApp app, string secondRoom = "bedroom")
        {
            var earlier = app.Controller<DesignController>()?.CurrentFlat; // of an earlier opening
            DrawSquare(app);
            TwoRoomsToObjectStep(app);
            app.Run(Taps((-2, 4)));
            app.Run("click " + FloorplannerTests.Page + "StepWallOp/Selection/Window");
            app.Run(Taps((-4, 0)));
            FinishToRoomStep(app);
            TypeRooms(app, "livingroom", secondRoom);
            app.Run("click " + FloorplannerTests.Page + "Finish");
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat is Flat f && f != earlier, 20, "design page");
            var dc = app.Controller<DesignController>();
            // the doors and windows find their rooms as they start, and the camera turns to look down on the flat (1 s)
            app.Run("wait 1.1");
            dc.CurrentFlat.GetRooms()[0].RoomTag.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            app.Run("wait 1.1"); // the camera's flight to the room
            return dc;
        }

        /// <summary>From home, opens a flat on the design page twice (the open step given), as its set-up stops at the page's first
        /// opening (see the README): a room's tag, Back, and the flat again. Returns once the flat is built again.</summary>
        public static DesignController OpenTwice(TestApp app, System.Action open)
        {
            open();
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat != null && app.Find(Page).activeSelf, 20, "design page");
            var dc = app.Controller<DesignController>();
            var first = dc.CurrentFlat;
            app.Run("wait 1.1");
            first.GetRooms()[0].RoomTag.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            app.Run("wait 1.1");
            QuitToHome(app);
            open();
            app.WaitFor(() => dc.CurrentFlat != first, 20, "the flat built again");
            app.Run("wait 1.1");
            return dc;
        }

        /// <summary>Logged in: the library's first Harbour flat, opened twice (the second time the flat, still picked, opens at a click).</summary>
        public static DesignController OpenLibraryFlat(TestApp app)
        {
            const string Home = "MainCanvas/SaveArea/HomePage/Landscape/", Search = Home + "SearchDBPage/";
            UnityEngine.UI.Button flat = null;
            return OpenTwice(app, () =>
            {
                if (flat != null) { flat.onClick.Invoke(); return; }
                app.Run($"click {Home}SelectPage/BtnList/TL/LibBtn", "wait 0.5", $"type {Search}SearchByNameIF Harbour", $"click {Search}SearchByNameIF/SearchBtn", "wait 0.2");
                flat = app.Get<HomeView>("MainCanvas/SaveArea/HomePage").FlatList_land.GetChild(0).Find("FlatGridList").GetChild(0).GetComponent<UnityEngine.UI.Button>();
                flat.onClick.Invoke();
                app.Run($"click {Home}SearchResultPage/NextStepBtn");
            });
        }

        /// <summary>Logged in: My projects' finished board (Lakeside Court 8B, a saved design) opened twice.</summary>
        public static DesignController OpenFinishedBoard(TestApp app) => OpenTwice(app, () =>
        {
            app.Run("click MainCanvas/SaveArea/HomePage/Landscape/SelectPage/BackBtn", "wait 0.3");
            ProjectTests.Board(app.Get<ProjectView>(ProjectTests.Page).ReportList_land, "Lakeside Court 8B").Find("Broad/OpenBtn").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        });

        /// <summary>The page's Back, confirmed: to the home page. Opened again, the page's set-up runs on past the room that a tag
        /// chose at the first opening (see the README).</summary>
        public static void QuitToHome(TestApp app) =>
            app.Run("click " + L + "Group/MaterialSet/TopBG/BackBtn", "wait 0.3", "click " + L + "Group/MaterialSet/ConfirmQuitMeg/ConfirmBtn", "wait 1");
    }
}
