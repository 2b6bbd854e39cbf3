// Test steps for the design page (for every issue that starts from it): a flat drawn in the floor planner as a guest — an
// 8 m square split into a living room and a bedroom, a door on the living room's top wall, a window on its left wall —
// finished into 3D, and the design page open on it.
using static Game.Tests.FloorplannerTests;

namespace Game.Tests
{
    public static class DesignSteps
    {
        public const string Page = "MainCanvas/SaveArea/DesignPage/", L = Page + "Landscape/";

        /// <summary>Draws the flat and finishes it (the right room of the given type); returns once the design page has built the flat and hidden the loading page.</summary>
        public static DesignController EnterDesign(TestApp app, string secondRoom = "bedroom")
        {
            DrawSquare(app);
            TwoRoomsToObjectStep(app);
            app.Run(Taps((-2, 4)));
            app.Run("click " + FloorplannerTests.Page + "StepWallOp/Selection/Window");
            app.Run(Taps((-4, 0)));
            FinishToRoomStep(app);
            TypeRooms(app, "livingroom", secondRoom);
            app.Run("click " + FloorplannerTests.Page + "Finish", "wait 0.1", "click " + FloorplannerTests.Page + "SavePanel/Ask/Panel/NO");
            app.WaitFor(() => app.Controller<DesignController>()?.MinimapCamera != null, 20, "design page");
            var dc = app.Controller<DesignController>();
            // the doors and windows find their rooms as they start, and the camera turns to look down on the flat (1 s)
            app.Run("wait 1.1");
            return dc;
        }
    }
}
