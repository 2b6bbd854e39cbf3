// Furniture on the design page — the catalogue, selecting, moving, rotating, locking, removing, replacing and scaling
// pieces, wall and ceiling pieces, the House edition's furnishing and the price list (bathroom fixtures are not reached: see the README).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FurnitureTests
    {
        const string M = DesignSteps.L + "Group/MaterialSet/", Bg = M + "PopupMenu_Furniture_Full/BG/";
        const string Info = DesignSteps.L + "Group/FurnitureInfoPanel/ContainerPhone/", Items = Info + "FurniturePanel/List/Viewport/Content";

        static Vector3 OnScreen(Vector3 p) => Camera.main.WorldToScreenPoint(p);
        static string Tap(Vector3 p) => $"tap {OnScreen(p).x} {OnScreen(p).y}";
        static string Drag(Vector3 from, Vector3 to, int steps = 12) => $"drag {OnScreen(from).x} {OnScreen(from).y} {OnScreen(to).x} {OnScreen(to).y} {steps}";
        static Furniture[] Pieces() => Object.FindObjectsOfType<Furniture>();
        static void Near(Vector3 expected, Vector3 actual, float within = 0.001f) => Assert.True(Vector3.Distance(expected, actual) < within, $"expected {expected}, got {actual}");

        /// <summary>In a pop-up (floor, wall or ceiling) opened by a tap: its furniture categories, the category, the item and Confirm;
        /// returns the piece once it has started.</summary>
        static Furniture Choose(TestApp app, string popup, string category, string item)
        {
            var before = Pieces();
            app.Run($"click {M}{popup}/BG/FuniBtn", $"click \"{M}{popup}/FunitureBG/{category}\"");
            var button = app.Find(Items).transform.Cast<Transform>().Single(t => t.GetComponent<FurnitureBtn>().BtnFurntirueData.FurnitureName == item);
            button.GetComponent<Button>().onClick.Invoke(); // the listed buttons share one name
            app.Run("click " + Info + "ConfirmBtn");
            Furniture piece = null;
            app.WaitFor(() => (piece = Pieces().FirstOrDefault(p => !before.Contains(p) && p.Meaurement != null)) != null, 10, item);
            return piece;
        }

        /// <summary>Taps the floor of the living room (the page's top view) at the point and places the catalogue item there.</summary>
        internal static Furniture PlaceOnFloor(TestApp app, Vector3 at, string category, string item)
        {
            app.Run(Tap(at), "wait 0.2");
            return Choose(app, "PopupMenu_Floor_Full", category, item);
        }

        [Fact]
        public void CatalogueCategoriesListTheirItemsWithIconsAndAChosenModelIsPlacedAtTheTouchedPoint()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app, "bathroom");
            var living = dc.CurrentRoom;
            Assert.True(dc.AutoDesigner != null && Pieces().Length == 0); // the Normal version makes the furnisher but does not furnish a new flat
            app.Run(Tap(new Vector3(-2, 0, -1)), "wait 0.2", $"click {M}PopupMenu_Floor_Full/BG/FuniBtn");
            // the floor pop-up's categories (the language file's), with their names in the page's language
            var cats = app.Find(M + "PopupMenu_Floor_Full/FunitureBG").transform.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "Dining Table", "Side Table", "Coffee Table", "Dining Chair", "Sofa", "Sideboard", "Floor Object", "TV Stand", "Bed", "Floor Lamp" }, cats.Select(c => c.name));
            Assert.Equal("梳化", cats[4].GetComponentInChildren<Text>().text);
            app.Run($"click {M}PopupMenu_Floor_Full/FunitureBG/Sofa");
            var listed = app.Find(Items).transform.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "Oslo 3-Seat Sofa", "Bergen 2-Seat Sofa" }, listed.Select(t => t.Find("title").GetComponent<TMPro.TextMeshProUGUI>().text));
            app.WaitFor(() => listed.All(t => t.Find("Icon").GetComponent<Image>().sprite != null), 5, "icons");
            Assert.Equal(new Color32(0x8c, 0x8f, 0x94, 255), (Color32)listed[1].Find("Icon").GetComponent<Image>().sprite.texture.GetPixel(0, 0));

            // the chosen sofa's model is downloaded and stands where the floor was touched, a piece of the living room
            listed[0].GetComponent<Button>().onClick.Invoke();
            app.Run("click " + Info + "ConfirmBtn");
            app.WaitFor(() => Pieces().Length == 1, 10, "sofa");
            var sofa = Pieces().Single();
            Assert.Contains("POST /backend-uat.shop.example/Actions/getTemplateFileById@pc", StubServer.Current.Requests);
            Assert.Equal("fur-sofa-oslo", sofa.name);
            Near(new Vector3(-2, 0, -1), sofa.transform.position);
            Assert.Equal(new[] { sofa }, living.GetFurntiureList());
            Near(new Vector3(2.1f, 0.85f, 0.95f), sofa.GetComponent<Renderer>().bounds.size);
            app.Run("wait 0.1");
            Assert.Null(GameObject.Find("Carboard(Clone)")); // the cardboard box that stood in for it is gone

            // in the bathroom the wall pop-up offers the bathroom's wall categories
            dc.CurrentFlat.GetRooms()[1].RoomTag.GetComponentInChildren<Button>().onClick.Invoke();
            app.Find(M + "PopupMenu_Floor_Full/BG/FuniBtn").GetComponent<Button>().onClick.Invoke();
            app.Run("wait 0.1");
            Assert.Equal(new[] { "Basin" }, app.Find(M + "PopupMenu_Wall_Full/FunitureBG").transform.Cast<Transform>().Select(c => c.name));
        }

        [Fact]
        public void ASelectedPieceIsDraggedWithinItsRoomTurnedLockedAndRemovedAfterConfirmingButNotByAReadOnlyAccount()
        {
            using (var app = new TestApp())
            {
                var dc = DesignSteps.EnterDesign(app);
                var sofa = PlaceOnFloor(app, new Vector3(-2, 0, -1), "Sofa", "Oslo 3-Seat Sofa");
                // a drag does not move a piece that is not selected; a tap selects it: its bounds, pop-up and control panel show
                app.Run(Drag(sofa.transform.position, new Vector3(-2, 0, 1)), "wait 0.1");
                Near(new Vector3(-2, 0, -1), sofa.transform.position);
                app.Run(Tap(sofa.transform.position + Vector3.up * 0.85f), "wait 0.1");
                Assert.Same(sofa, Furniture.SelectedFurniture);
                Assert.True(sofa.transform.Find("Bounds Lines").gameObject.activeSelf && app.Find(M + "PopupMenu_Furniture_Full").activeSelf);
                // dragged along the floor; towards the bedroom it stops against the living room's wall
                app.Run(Drag(sofa.transform.position, new Vector3(-2, 0, 1)), "wait 0.1");
                Near(new Vector3(-2, 0, 1), sofa.transform.position);
                app.Run(Drag(sofa.transform.position, new Vector3(1.5f, 0, 1)), "wait 0.1");
                Near(new Vector3(-0.05f - 1.05f, 0, 1), sofa.transform.position);

                // the rotation slider snaps near the right angles; the 45° buttons turn it on
                float Turn() => sofa.transform.localEulerAngles.y;
                app.Run($"slide {Bg}RoSlider 85");
                Assert.Equal((90f, "90°"), (Turn(), app.Get<Text>(Bg + "RoSlider/value").text));
                app.Run($"click {Bg}RoSlider/RoRight45Btn");
                Assert.Equal(135f, Turn(), 3);
                // locked, it neither moves nor turns
                app.Run($"click {Bg}LockBtn");
                Assert.True(sofa.IsLock && !app.Find(Bg + "RoSlider").activeSelf);
                var at = sofa.transform.position;
                app.Run(Drag(at, at + new Vector3(-1, 0, 0)), "wait 0.1");
                Near(at, sofa.transform.position);
                app.Run($"click {Bg}LockBtn");
                // removed only once the remove panel is confirmed
                const string Confirm = DesignSteps.L + "Group/ConfirmRomveFurntiurePanel/panel/";
                app.Run($"click {Bg}RemoveBtn", $"click {Confirm}CancelBtn", "wait 0.1");
                Assert.True(sofa != null && !app.Find(Confirm + "ConfirmBtn").activeInHierarchy);
                app.Run($"click {Bg}RemoveBtn", $"click {Confirm}ConfirmBtn", "wait 0.1");
                Assert.True(sofa == null && Furniture.SelectedFurniture == null);
                Assert.Empty(dc.CurrentRoom.GetFurntiureList());
                Assert.False(app.Find(M + "PopupMenu_Furniture_Full").activeSelf);
            }

            using (var app = new TestApp())
            {
                LoginSteps.RegisterAndLogin(app);
                app.Controller<MainController>().UserData.Readonly = true; // nothing in the login joined here reads it from the account
                DesignSteps.EnterDesign(app);
                var sofa = PlaceOnFloor(app, new Vector3(-2, 0, -1), "Sofa", "Oslo 3-Seat Sofa");
                app.Run(Tap(sofa.transform.position + Vector3.up * 0.85f), "wait 0.1");
                Assert.Same(sofa, Furniture.SelectedFurniture);
                // the control panel is not set up for it: its lock, slider and remove buttons do nothing
                app.Run($"click {Bg}LockBtn", $"slide {Bg}RoSlider 90", $"click {Bg}RemoveBtn", "wait 0.1");
                Assert.False(sofa.IsLock);
                Assert.Equal(0f, sofa.transform.localEulerAngles.y);
                Assert.False(app.Find(DesignSteps.L + "Group/ConfirmRomveFurntiurePanel/panel").activeSelf);
            }
        }

        [Fact]
        public void TheInfoPanelReplacesAPieceWithAnotherOfItsCategoryAndTheScalePanelResizesIt()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            var sofa = PlaceOnFloor(app, new Vector3(-2, 0, -1), "Sofa", "Oslo 3-Seat Sofa");
            app.Run(Tap(sofa.transform.position + Vector3.up * 0.85f), "wait 0.1", $"slide {Bg}RoSlider 90");
            // the replace panel lists the piece's category; the other sofa takes its place and turn
            app.Run($"click {Bg}ReplaceBtn");
            var listed = app.Find(Items).transform.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "fur-sofa-oslo", "fur-sofa-bergen" }, listed.Select(t => t.GetComponent<FurnitureBtn>().BtnFurntirueData.FileID));
            app.Run($"click {Items}/#2", "click " + Info + "ConfirmBtn"); // the listed buttons share one name: the second
            app.WaitFor(() => sofa == null && Pieces().Length == 1 && Pieces()[0].Meaurement != null, 10, "replacement");
            var bergen = Pieces().Single();
            Assert.Equal("fur-sofa-bergen", bergen.name);
            Assert.Equal(new[] { bergen }, dc.CurrentRoom.GetFurntiureList());
            Near(new Vector3(-2, 0, -1), bergen.transform.position);
            Assert.Equal(90f, bergen.transform.eulerAngles.y, 3);

            // the scale panel's sliders size it; Reset gives it back its own size
            const string Scale = DesignSteps.L + "Group/FurntiureScalePanel/Container/";
            app.Run(Tap(bergen.transform.position + Vector3.up * 0.8f), "wait 0.1", $"click {Bg}SettingBtn");
            Assert.True(app.Find(Scale).activeSelf);
            app.Run($"slide {Scale}widthSlider 1.5", $"slide {Scale}deepSlider 0.5");
            Near(new Vector3(1.5f, 1, 0.5f), bergen.transform.localScale);
            app.Run($"click {Scale}ResetBtn");
            Near(Vector3.one, bergen.transform.localScale);
        }

        [Fact]
        public void AWallPieceHangsOnTheWallItIsDraggedToAndACeilingPieceHangsFromTheCeiling()
        {
            using var app = new TestApp();
            var dc = DesignSteps.EnterDesign(app);
            var walls = dc.CurrentRoom.GetWallList();
            // standing in the living room: a wall, tapped, takes a mirror where it was touched, facing into the room
            app.Run($"click {M}CameraSwitchPanel/3DBtn", "wait 1.5");
            var spot = OnScreen(new Vector3(-3.2f, 1.5f, 4)); // beside the door ahead
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(spot), out var hit, 20, 1 << 10));
            app.Run($"tap {spot.x} {spot.y}", "wait 0.2");
            Assert.Same(walls.First(w => w.ByObject == hit.transform.gameObject), dc.SelectedFlatStructure);
            var mirror = Choose(app, "PopupMenu_Wall_Full", "Wall Object", "Round Wall Mirror");
            Assert.IsType<WallObject>(mirror);
            Near(hit.point, mirror.transform.position);
            Near(hit.normal, mirror.transform.forward);

            // selected and dragged onto the room's inner wall, it turns to face out of that wall (its height slider: see the README)
            Vector3 Face(Furniture p) => p.transform.position + p.transform.up * 0.35f + p.transform.forward * 0.02f;
            app.Run(Tap(Face(mirror)), "wait 0.1");
            var inner = walls.First(w => w.HitData.normal == Vector3.left); // the inner wall (its face looks west, into the living room)
            app.Run(Drag(Face(mirror), new Vector3(-0.05f, 1.55f, 2.5f), 20), "wait 0.1");
            Near(inner.HitData.normal, mirror.transform.forward);
            Assert.Equal(-0.05f, mirror.transform.position.x, 3);
            // turned round, another, asked for where it would stick into the west wall at the corner, is moved along its wall clear of it
            app.Run("drag 1560 540 360 540 20", "wait 0.2");
            var corner = OnScreen(new Vector3(-3.8f, 1.5f, -4));
            app.Run($"tap {corner.x} {corner.y}", "wait 0.2");
            var second = Choose(app, "PopupMenu_Wall_Full", "Wall Object", "Round Wall Mirror");
            Near(new Vector3(-3.95f + 0.35f, -3.95f), new Vector3(second.transform.position.x, second.transform.position.z), 0.01f);

            // the ceiling, tapped, takes a pendant where it was touched; from the plan view it is dragged along the ceiling
            app.Run("tap 960 1060", "wait 0.2");
            Assert.IsType<Ceiling>(dc.SelectedFlatStructure);
            var lamp = Choose(app, "PopupMenu_Ceiling_Full", "Ceiling Lamp", "Dome Pendant Light");
            Assert.IsType<CeilingObject>(lamp);
            float underside = dc.CurrentRoom.GetCeilingList()[0].ByObject.GetComponent<Renderer>().bounds.min.y;
            Assert.Equal(underside, lamp.transform.position.y, 3);
            app.Run($"click {M}CameraSwitchPanel/2DBtn", "wait 1.5");
            app.Run(Tap(lamp.transform.position + Vector3.up * 0.3f), "wait 0.1");
            Assert.Same(lamp, Furniture.SelectedFurniture);
            app.Run(Drag(lamp.transform.position + Vector3.up * 0.3f, new Vector3(-1.5f, 3.15f, 2)), "wait 0.1");
            Near(new Vector3(-1.5f, underside, 2), lamp.transform.position, 0.01f);
        }

        [Fact]
        public void TheHouseEditionFurnishesALibraryFlatFromItsPresetLayout()
        {
            using var app = new TestApp(edition: "House");
            LoginSteps.RegisterAndLogin(app);
            var dc = DesignSteps.OpenLibraryFlat(app);
            app.WaitFor(() => dc.AutoDesigner?.bedRmSets.Count == 1, 20, "preset design");
            Assert.Equal("HVG-P1-T1-12A", app.Controller<HomeController>().SelectedFlatData.FileID);
            // the flat's preset puts each piece, and nothing else
            var set = dc.AutoDesigner.LivSet;
            Near(new Vector3(-2, 0, -3.5f), set.Sofa.transform.position);
            Near(new Vector3(-2, 0, 2.6f), set.DiningTable.transform.position);
            Assert.Equal(90f, set.DiningTable.transform.eulerAngles.y, 3);
            Assert.Null(set.TV);
            var bedroom = dc.CurrentFlat.GetRooms()[1];
            app.WaitFor(() => bedroom.GetFurntiureList().Count == 1, 10, "bed");
            Assert.Equal("F_dd9a10df-506e-4134-b8e5-5b7c9be446ab", bedroom.GetFurntiureList()[0].name);
            Near(new Vector3(2, 0, -2.9f), bedroom.GetFurntiureList()[0].transform.position);
        }

        [Fact]
        public void TheHouseEditionFurnishesADrawnFlatByItsRules()
        {
            // a drawn flat with no preset, a living room and a bathroom
            using var app = new TestApp(edition: "House");
            var dc = DesignSteps.EnterDesign(app, "bathroom");
            var set = dc.AutoDesigner.LivSet;
            app.WaitFor(() => set.Painting != null && set.TV != null && set.DinningCeilingLight != null && dc.AutoDesigner.bathRmSets.Count == 1, 10, "downloaded pieces");
            app.Run("wait 0.1");
            var living = dc.CurrentFlat.GetRooms()[0];
            // the sofa backs onto the widest plain wall (the inner wall), the TV stand and TV face it across the room, the tea table between
            Near(new Vector3(-0.05f - 0.45f, 0, 0), set.Sofa.transform.position);
            Near(Vector3.left, set.Sofa.transform.forward);
            Near(new Vector3(-3.95f + 0.225f, 0, 0), set.TVStand.transform.position);
            Assert.InRange(set.TeaTable.transform.position.x, set.TVStand.transform.position.x, set.Sofa.transform.position.x);
            Assert.IsType<WallObject>(set.Painting.GetComponent<Furniture>());
            Near(new Vector3(-3.95f, 2, 0), set.TV.transform.position);
            // the dining table with its four chairs, its pendant above it at the ceiling
            Assert.Equal(4, set.DiningChair.Count);
            Assert.IsType<CeilingObject>(set.DinningCeilingLight.GetComponent<Furniture>());
            Near(new Vector3(set.DiningTable.transform.position.x, 2.85f, set.DiningTable.transform.position.z), set.DinningCeilingLight.transform.position);
            Assert.All(new[] { set.Sofa, set.TVStand, set.TeaTable, set.Painting, set.TV, set.DiningTable }, p => Assert.Same(living, p.GetComponent<Furniture>().ByRoom));
            // the bathroom's toilet and shower area, and its basin standing at basin height
            var bath = dc.AutoDesigner.bathRmSets.Single();
            Assert.All(new[] { bath.Toilet, bath.Tub, bath.Basin }, p => Assert.Same(dc.CurrentFlat.GetRooms()[1], p.GetComponent<Furniture>().ByRoom));
            Assert.IsType<BasinFloor>(bath.Basin.GetComponent<Furniture>());
            Assert.Equal(0.35f, bath.Basin.transform.position.y, 3);
        }

        [Fact]
        public void ThePriceListCountsAndPricesEveryPlacedPieceTotalsThemAndTakesOffTheDiscount()
        {
            using var app = new TestApp();
            DesignSteps.EnterDesign(app);
            PlaceOnFloor(app, new Vector3(-2, 0, -2), "Sofa", "Oslo 3-Seat Sofa");
            PlaceOnFloor(app, new Vector3(-3, 0, 1), "Coffee Table", "Round Oak Coffee Table");
            PlaceOnFloor(app, new Vector3(-1, 0, 1), "Coffee Table", "Round Oak Coffee Table");
            const string Prices = DesignSteps.L + "Group/PricingWindow/";
            app.Run($"click {M}BotBG/PriceBtn");
            Assert.True(app.Find(Prices).activeSelf);
            var rows = app.Find(Prices + "Viewport/Content").transform.Cast<Transform>()
                .Select(r => (r.Find("Name").GetComponent<Text>().text, r.Find("AmountGroup/Amount").GetComponent<Text>().text, r.Find("Price").GetComponent<Text>().text));
            Assert.Equal(new[] { ("Oslo 3-Seat Sofa", "1", "6980"), ("Round Oak Coffee Table", "2", "3700") }, rows);
            Assert.Equal("10680", app.Get<Text>(Prices + "TotalPricePanel/Price").text);
            app.Run($"type {Prices}DiscountPanel/DiscountIF 680");
            Assert.Equal("10000", app.Get<Text>(Prices + "TotalPricePanel/Price").text);
            // a row's count is changed by hand (the sofa's, the first)
            app.Run($"click {Prices}Viewport/Content/{app.Find(Prices + "Viewport/Content").transform.GetChild(0).name}/AmountGroup/AddBtn");
            Assert.Equal("16980", app.Get<Text>(Prices + "TotalPricePanel/Price").text);
        }
    }
}
