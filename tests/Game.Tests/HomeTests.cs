// The home page — estate search, opening a flat, language, account and subscription pages, navigation
// (its saved-plan list is not reached: see the README).
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the logged-in home page through TestApp commands ("click", "type", "select", "wait")
    /// addressed by scene paths, then checks the HomeView's landscape widgets and what the app
    /// prints or asks of StubServer. Each test starts a fresh app and logs a new user in with
    /// LoginSteps.RegisterAndLogin, so every test reaches the home page with its own account.
    /// OpenLibrary adds the click into the flat library and waits for the estate cards. The path
    /// constants build on one another. Names, Options and Flats turn list children and dropdown
    /// options into string arrays, so a whole list is compared in one assertion.
    /// </summary>
    public class HomeTests
    {
        /// <summary>
        /// Each constant ends in a slash where more is appended to it: Search is Home +
        /// "/Landscape/SearchDBPage/", and Result is the search result page beside it.
        /// </summary>
        const string Home = "MainCanvas/SaveArea/HomePage", L = Home + "/Landscape/", Search = L + "SearchDBPage/", Result = L + "SearchResultPage/";
        /// <summary>
        /// The area and region dropdowns sit under the search page, so clicks on areas and regions
        /// go through this path.
        /// </summary>
        const string Area = Search + "AreaDD/AreaRegionFilter/";

        /// <summary>Logs in and opens the flat library; returns once its estate cards show.</summary>
        internal static TestApp OpenLibrary(out HomeView hv)
        {
            var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            // hv is an out parameter, which a lambda cannot capture, so the view is also kept in
            // the local view for the wait below.
            var view = hv = app.Get<HomeView>(Home);
            app.Run("click " + L + "SelectPage/BtnList/TL/LibBtn");
            // The cards appear after the library opens, so the wait needs at least one card and
            // the block panel hidden before the caller reads the list.
            app.WaitFor(() => view.BuildingList_land.childCount > 0 && !view.BlockPanel_land.gameObject.activeSelf, 10, "estate cards");
            // The caller owns the returned app and disposes it, as the tests do with using.
            return app;
        }

        /// <summary>
        /// Reads the Text under each direct child of list, in child order; a child without that
        /// path makes Find return null and the GetComponent call throw.
        /// </summary>
        static string[] Names(Transform list, string text = "NamePanel/Text") => list.Cast<Transform>().Select(t => t.Find(text).GetComponent<Text>().text).ToArray();
        /// <summary>
        /// Option texts in dropdown order, so an entry the view puts before the real ones is part
        /// of the expected array.
        /// </summary>
        static string[] Options(Dropdown d) => d.options.Select(o => o.text).ToArray();
        /// <summary>The flats listed, as "floor: flat, flat".</summary>
        static string[] Flats(Transform list) => list.Cast<Transform>().Select(f => f.Find("FloorBanner/Text").GetComponent<Text>().text + ": " + string.Join(", ", Names(f.Find("FlatGridList"), "FlatName"))).ToArray();

        /// <summary>
        /// Searches by a name fragment, then checks that the phase, tower and flat lists follow
        /// each dropdown choice, and that the area and region filters narrow the estates.
        /// </summary>
        [Fact]
        public void EstateSearchFillsPhasesTowersAndFlatsAndTheAreaFilterNarrowsTheEstates()
        {
            using var app = OpenLibrary(out var hv);
            // Before any filter the library lists these four estates in this order.
            Assert.Equal(new[] { "Harbour View Garden", "Kingsford Place", "Lakeside Court", "Hillcrest Terrace" }, Names(hv.BuildingList_land));

            // The wait gives the search results time to build before the asserts read them.
            app.Run($"type {Search}SearchByNameIF Harbour", $"click {Search}SearchByNameIF/SearchBtn", "wait 0.2");
            Assert.True(hv.SearchResultPage_land.gameObject.activeSelf);
            Assert.Equal("九龍觀塘區", hv.SearchBuildingAddress_land.text);
            Assert.Equal(new[] { "1", "2" }, Options(hv.PhaseDropdown_land));
            Assert.Equal(new[] { "Tower 1", "Tower 2" }, Options(hv.TowerDropdown_land));
            Assert.Equal(new[] { "12: Flat A, Flat B" }, Flats(hv.FlatList_land));
            // select takes an option index, so 1 picks Tower 2, whose only flat row is floor 20
            // with Flat A.
            app.Run($"select {Result}Filter/TowerDD 1", "wait 0.2");
            Assert.Equal(new[] { "20: Flat A" }, Flats(hv.FlatList_land));
            // Phase index 1 is phase "2": the tower dropdown is rebuilt to Tower 5 alone and the
            // flat list follows it to floor 8's Flat C.
            app.Run($"select {Result}Filter/PhaseDD 1", "wait 0.2");
            Assert.Equal(new[] { "Tower 5" }, Options(hv.TowerDropdown_land));
            Assert.Equal(new[] { "8: Flat C" }, Flats(hv.FlatList_land));

            // Estate results for typed text fill this list, not BuildingList_land; it is captured
            // once and reread after each filter.
            var results = hv.HaveResultBG_land.Find("reBuildingList/Viewport/Content");
            // Typing alone filters the estates, with no click on Search, and "Nowhere" matches
            // none.
            app.Run($"click {Result}BackBtn", $"type {Search}SearchByNameIF Nowhere", "wait 0.1");
            Assert.Empty(results.Cast<Transform>()); // the no-result panel shown is the portrait's
            Assert.True(hv.NoResultPanel.gameObject.activeSelf && !hv.NoResultPanel_land.gameObject.activeSelf);

            // Clearing the name and picking the area by its object name narrows the results to two
            // estates and fills the region dropdown with that area's districts.
            app.Run($"type {Search}SearchByNameIF", $"click {Area}AreaDD/九龍", "wait 0.1");
            Assert.Equal(new[] { "Harbour View Garden", "Kingsford Place" }, Names(results));
            Assert.Equal(new[] { "全部", "油尖旺區", "深水埗區", "九龍城區", "黃大仙區", "觀塘區" }, Options(hv.RegionDropdown_land));
            // Picking a region narrows to the one estate in that district and also closes the
            // filter panel.
            app.Run($"click {Area}RegionDD/Viewport/Content/觀塘區", "wait 0.1");
            Assert.Equal(new[] { "Harbour View Garden" }, Names(results));
            Assert.False(hv.AreaRegionFilter_land.gameObject.activeSelf);
        }

        /// <summary>
        /// Opens flats from the Harbour search: flat B's plan is fetched but the app stays home in
        /// the Main scene, while flat A opens in the planner with 6 nodes and 7 walls.
        /// </summary>
        [Fact]
        public void APickedFlatsPlanIsDownloadedAndOpensInThePlannerUnlessItHasNoLivingRoom()
        {
            using var app = OpenLibrary(out var hv);
            app.Run($"type {Search}SearchByNameIF Harbour", $"click {Search}SearchByNameIF/SearchBtn", "wait 0.2");
            // The first floor row is floor 12, whose grid holds Flat A then Flat B, as the search
            // test shows.
            var flats = hv.FlatList_land.GetChild(0).Find("FlatGridList");
            Button flatA = flats.GetChild(0).GetComponent<Button>(), flatB = flats.GetChild(1).GetComponent<Button>();

            // flat B's plan has two bedrooms: a second click on it downloads the plan and stays home
            flatB.onClick.Invoke();
            // The first click only selects the flat and lights its highlight.
            Assert.True(flatB.transform.Find("highlight").gameObject.activeSelf);
            // A second click on the selected flat starts the plan download.
            flatB.onClick.Invoke();
            // The download is seen as a GET in the server's request log, with the flat's file ID
            // ending the path.
            app.WaitFor(() => StubServer.Current.Requests.Contains("GET /floorplan-api.example/Actions/BusinessCrossOver/GetAddress/HVG-P1-T1-12B"), 10, "flat B's plan");
            // The block panel covers the screen during the download; once it hides, the home page
            // and the active scene are checked.
            app.WaitFor(() => !app.Find("MainCanvas/SaveArea/BlockPanel").activeSelf, 5, "block panel hidden");
            Assert.True(app.Find(Home).activeSelf);
            Assert.Equal("Main", SceneManager.GetActiveScene().name); // the stage scene is not loaded

            // Flat A needs one click to select it before NextStepBtn opens it in the planner.
            flatA.onClick.Invoke();
            app.Run($"click {Result}NextStepBtn");
            // The null-conditional guard lets the wait poll before the planner's controller
            // exists.
            app.WaitFor(() => FloorplanerController.Instance?.NowDrawStep == FloorplanerController.DrawStep.EditingThinness, 10, "planner");
            Assert.True(app.Find("MainCanvas/SaveArea/FloorplanerPage").activeSelf);
            Assert.False(app.Find(Home).activeSelf);
            // SelectedFlatData keeps the opened flat, with a file ID in the same form as flat B's
            // download path.
            Assert.Equal("HVG-P1-T1-12A", app.Controller<HomeController>().SelectedFlatData.FileID);
            // Both counts in one tuple: the plan's geometry loaded as 6 nodes and 7 walls.
            Assert.Equal((6, 7), (Floorplaner.Instance.AllNodes.Count, Floorplaner.Instance.AllWalls.Count));
        }

        /// <summary>
        /// One press of the language button turns the search title and area labels to English; a
        /// second press brings the first title back.
        /// </summary>
        [Fact]
        public void TheLanguageButtonSwitchesTheHomeTextsToTheNextLanguage()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var hv = app.Get<HomeView>(Home);
            // A local function rereads the title after each switch, since the same Text component
            // changes its text in place.
            string Title() => hv.SearchDBPage_land.Find("Title").GetComponent<Text>().text;
            Assert.Equal("搜尋屋苑", Title());
            app.Run($"click {L}SelectPage/Lang/LangBtn");
            Assert.Equal("Search Estates", Title());
            // The area item keeps its object name while its label is translated, so scene paths
            // stay the same in both languages.
            Assert.Equal("Kowloon", hv.AreaSelectList.Find("九龍/Text").GetComponent<Text>().text);
            app.Run($"click {L}SelectPage/Lang/LangBtn");
            Assert.Equal("搜尋屋苑", Title());
        }

        /// <summary>
        /// Opens the account page for a fresh unpaid user, checks that a second click on a plan
        /// reopens the same checkout URL without a new checkout request, then marks the customer
        /// paid and uses Refresh to show the subscribed block and its Manage button.
        /// </summary>
        [Fact]
        public void TheAccountPageShowsTheUnpaidUserAPlanCheckoutIsReusedAndRefreshFindsAPaidPlanToManage()
        {
            using var app = new TestApp();
            var user = LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            var hv = app.Get<HomeView>(Home);
            const string account = L + "AccountPage/";
            // Counts logged requests whose path ends with the billing API prefix plus path, so
            // requests to other endpoints are not counted.
            int Requests(string path) => StubServer.Current.Requests.Count(r => r.EndsWith("/billing-test.shop.example/api/v2/" + path));

            app.Run($"click {L}SelectPage/Useremail");
            Assert.True(hv.AccountPage.gameObject.activeSelf);
            Assert.Equal((user.Name, user.Email), (hv.UserNameTxt.text, hv.UserEmailTxt.text));
            // The trial count is shown as FreeCredit's plain ToString.
            Assert.Equal(mc.UserData.FreeCredit.ToString(), hv.TrialCountText.text);
            // An unpaid user sees no subscribed block.
            Assert.False(hv.SubscribedBlock.gameObject.activeSelf);

            // a plan's checkout page opens, and opens again unchanged while it has not expired
            const string starter = account + "SubscriptionList/Viewport/Content/Monthly/Starter/Subscribe";
            app.Run($"click {starter}");
            // The app prints each URL it opens as an "OpenURL: " line in its output, which is how
            // the test sees the browser calls.
            app.WaitFor(() => app.Output.Contains("OpenURL: https://billing-test.shop.example/pages/v3/"), 10, "checkout page");
            // The first such line is kept, trimmed, as the exact text to count below.
            string url = app.Output.Split('\n').First(l => l.StartsWith("OpenURL: https://billing-test")).Trim();
            app.Run($"click {starter}", "wait 0.3");
            // Two identical lines but only one checkout request mean the second click reused the
            // first hosted page.
            Assert.Equal(2, app.Output.Split('\n').Count(l => l.Trim() == url));
            Assert.Equal(1, Requests("hosted_pages/checkout_new_for_items"));

            // Refresh re-reads the subscription: once the customer has paid, the subscribed block shows, with Manage
            StubServer.Current.MarkPaid(mc.UserData.Subscription.CustomerId);
            app.Run($"click {account}Refresh");
            app.WaitFor(() => hv.SubscribedBlock.gameObject.activeSelf, 10, "subscribed block");
            Assert.True(mc.UserData.Subscription.HasActiveSubscription);
            // The path holds a space ("Scroll View"), so it is quoted for the command parser.
            app.Run($"click \"{account}Scroll View/Viewport/Content/Subscribed/Block/Block/Change\"");
            // Change opens the billing portal page, not a new checkout.
            app.WaitFor(() => app.Output.Contains("OpenURL: https://billing-test.shop.example/portal/v2/access/"), 10, "portal page");
        }

        /// <summary>
        /// Walks the home buttons: Room Plan and Contact Us open URLs, Home returns to the select
        /// page, Back, AR and Logout switch pages for a logged-in user, and Back, Login and Draw
        /// floor plan are checked again as a guest.
        /// </summary>
        [Fact]
        public void HomeButtonsSwitchPagesAsTheCodeSaysAndOpenTheirUrls()
        {
            using var app = new TestApp();
            LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            var hv = app.Get<HomeView>(Home);
            bool Shows(string page) => app.Find("MainCanvas/SaveArea/" + page).activeSelf;

            // RoomPlanBtn opens an app URL and Contact Us a web page; both show only as OpenURL
            // lines in the output.
            app.Run($"click {L}SelectPage/BtnList/BL/RoomPlanBtn", $"click {L}SelectPage/Useremail", $"click \"{L}AccountPage/Scroll View/Viewport/Content/ContactUs\"");
            Assert.Contains("OpenURL: homeyplan://", app.Output);
            Assert.Contains("OpenURL: https://contact.example/#contact-section", app.Output);

            // Home must hide the search page, account page and step bar that the library and
            // account clicks left open.
            app.Run($"click {L}SelectPage/BtnList/TL/LibBtn", "wait 0.2", $"click {L}Header/Home");
            Assert.True(hv.SelectPage_land.gameObject.activeSelf);
            Assert.False(hv.SearchDBPage_land.gameObject.activeSelf || hv.AccountPage.gameObject.activeSelf || hv.StepBar_land.gameObject.activeSelf);

            // Back: to the project list when logged in
            app.Run($"click {L}SelectPage/BackBtn");
            Assert.True(Shows("ProjectPage") && !Shows("HomePage"));
            // New project on the project list leads back home, where the AR button is pressed.
            app.Run("click MainCanvas/SaveArea/ProjectPage/Landscape/NewProjectBtn", $"click {L}SelectPage/BtnList/TR/ARBtn");
            Assert.True(Shows("ARScenePage") && !Shows("HomePage"));

            // After leaving the AR page, Logout ends the session as well as switching to the login
            // page.
            app.Run("click MainCanvas/SaveArea/ARScenePage/BackBtn", $"click {L}SelectPage/LogoutBtn");
            Assert.True(Shows("LoginPage") && !Shows("HomePage"));
            Assert.False(mc.IsLogined);

            // as a guest: Back stays home, Login opens the login page, Draw floor plan the planner's page
            app.Run($"click {LoginSteps.Page}GuestBtn", "wait 0.2", $"click {L}SelectPage/BackBtn");
            Assert.True(Shows("HomePage") && !Shows("ProjectPage"));
            app.Run($"click {L}SelectPage/LoginBtn");
            Assert.True(Shows("LoginPage") && !Shows("HomePage"));
            // Login showed the login page again, so guest entry is repeated before Draw floor
            // plan.
            app.Run($"click {LoginSteps.Page}GuestBtn", "wait 0.2", $"click {L}SelectPage/BtnList/BR/DrawFPBtn");
            Assert.True(Shows("FloorplanerPage") && !Shows("HomePage"));
        }
    }
}
