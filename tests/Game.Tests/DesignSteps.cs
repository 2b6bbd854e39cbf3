// Test steps for the design page (for every issue that starts from it): a flat drawn in the floor planner as a guest — an
// 8 m square split into a living room and a bedroom, a door on the living room's top wall, a window on its left wall —
// finished into 3D, and the design page open on it (its set-up stops before it picks a room: the living room is opened from its
// tag; see the README).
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
            DrawSquare(app);
            TwoRoomsToObjectStep(app);
            app.Run(Taps((-2, 4)));
            app.Run("click " + FloorplannerTests.Page + "StepWallOp/Selection/Window");
            app.Run(Taps((-4, 0)));
            FinishToRoomStep(app);
            TypeRooms(app, "livingroom", secondRoom);
            app.Run("click " + FloorplannerTests.Page + "Finish");
            app.WaitFor(() => app.Controller<DesignController>()?.CurrentFlat != null, 20, "design page");
            var dc = app.Controller<DesignController>();
            // the doors and windows find their rooms as they start, and the camera turns to look down on the flat (1 s)
            app.Run("wait 1.1");
            dc.CurrentFlat.GetRooms()[0].RoomTag.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            app.Run("wait 1.1"); // the camera's flight to the room
            return dc;
        }
    }
}
