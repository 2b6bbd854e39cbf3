// Start-up, the catalogue load with its day cache, the flat list, and the version/time checks.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// Pages under MainCanvas/SaveArea that must all be inactive once start-up has reached the
        /// login page.
        /// </summary>
        static readonly string[] OtherPages = { "InitializationPage", "HomePage", "ProjectPage", "DesignPage", "LoadingPage", "FloorplanerPage", "ARScenePage" };

        static MainController WaitForCatalogue(TestApp app)
        {
            MainController mc = null;
            // The assignment inside the lambda runs first, so `mc` is set before its flags are
            // read, and `&&` stops short while the controller is still absent. A non-empty
            // materials list counts as the sign that the catalogue load has finished. The wait
            // allows up to 20 s.
            app.WaitFor(() => (mc = app.Controller<MainController>()) != null && mc.IsFinishInitDownload && mc.GetMaterialsData().Count > 0, 20, "catalogue");
            return mc;
        }

        [Fact]
        public void StartOpensTheLoginPage()
        {
            using var app = new TestApp();
            WaitForCatalogue(app);
            // The short wait lets a few frames run before the page's active state is printed into
            // `app.Output`.
            app.Run("wait 0.2", "print MainCanvas/SaveArea/LoginPage");
            Assert.Contains("MainCanvas/SaveArea/LoginPage [active]", app.Output);
            foreach (var page in OtherPages)
                Assert.False(app.Find("MainCanvas/SaveArea/" + page).activeSelf, page + " should be hidden");
        }

        [Fact]
        public void CatalogueComesFromTheServerAndIsCachedForTheDay()
        {
            using var app = new TestApp();
            var mc = WaitForCatalogue(app);
            var server = StubServer.Current;
            Assert.Equal(server.Json("categories").AsArray().Count, mc.GetFurnitureCategory().Count);
            Assert.Equal(server.Json("models").AsArray().Count, mc.GetFurnitureData().Count);
            Assert.Equal(server.Json("tiles").AsArray().Count, mc.GetFloorDataList().Count);
            // Only materials whose `pcStatus` is true are expected in the controller. For example,
            // five served materials with three flagged true should give a count of 3.
            int pcMaterials = server.Json("materials").AsArray().Count(m => (bool)m["pcStatus"]);
            Assert.Equal(pcMaterials, mc.GetMaterialsData().Count);
            // Cache files carry the local date as eight digits, so this name only matches files
            // written on the same day the test runs.
            var today = DateTime.Now.ToString("yyyyMMdd");
            Assert.True(File.Exists(Path.Combine(app.DataPath, $"TemplateModelList_{today}.txt")));
            Assert.True(File.Exists(Path.Combine(app.DataPath, $"TemplateMaterialList_{today}.txt")));
        }

        [Fact]
        public void SecondStartReadsTodaysCacheAndDropsAnOldOne()
        {
            var dir = Path.Combine(Path.GetTempPath(), "homedesign-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var today = DateTime.Now.ToString("yyyyMMdd");
            // Today's model cache is planted before start-up with a single model, `cached-1`. The
            // assertion below then proves the controller used this file instead of the server's
            // model list.
            File.WriteAllText(Path.Combine(dir, $"TemplateModelList_{today}.txt"),
                "{\"data\":[{\"fileId\":\"cached-1\",\"fileName\":\"cached\",\"displayName\":\"Cached Chair\",\"categoryId\":\"cat-sofa\",\"price\":\"1\",\"detail\":\"\",\"icon\":\"\",\"tagsList\":[]}]}");
            // This material cache has an old date, so its name cannot match today's; start-up must
            // delete it and write today's file instead.
            File.WriteAllText(Path.Combine(dir, "TemplateMaterialList_20200101.txt"), "{\"data\":[]}");
            using var app = new TestApp(dir);
            var mc = WaitForCatalogue(app);
            Assert.Equal(new[] { "cached-1" }, mc.GetFurnitureData().Select(f => f.FileID).ToArray());
            Assert.False(File.Exists(Path.Combine(dir, "TemplateMaterialList_20200101.txt")));
            Assert.True(File.Exists(Path.Combine(dir, $"TemplateMaterialList_{today}.txt")));
        }

        [Fact]
        public void FlatListComesFromTheLayoutService()
        {
            using var app = new TestApp();
            var mc = WaitForCatalogue(app);
            // The expected count is the total of flats across all estates, because the controller
            // keeps them in one flat list.
            int flats = StubServer.Current.Json("estates").AsArray().Sum(e => e["flats"].AsArray().Count);
            // The flat list arrives after the catalogue does, so it gets its own wait.
            app.WaitFor(() => mc.GetFlatsData().Count == flats, 10, "flat list");
            Assert.False(string.IsNullOrEmpty(mc.HomeyPlanToken));
        }

        [Fact]
        public void VersionAndTimeReachTheServerAndTimeFallsBackWhenItIsDown()
        {
            using var app = new TestApp();
            var mc = WaitForCatalogue(app);
            // `Requests` records each call as "METHOD path", which lets the test check that the
            // version endpoint was hit during start-up.
            Assert.Contains("GET /versionservice.example/api/app/version", StubServer.Current.Requests);

            long? stamp = null;
            mc.StartCoroutine(mc.GetCurrentTimestamp(t => stamp = t));
            app.WaitFor(() => stamp.HasValue, 10, "server time");
            Assert.Contains("GET /timeapi.io/api/v1/time/current/unix", StubServer.Current.Requests);
            // The stamp must be in Unix seconds near the current time. The window reaches 5 s back
            // for the time the request took and 1 s ahead for rounding.
            Assert.InRange(stamp.Value, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1);

            // The proxy value is saved here and restored in `finally`. Tests share one process, so
            // a later test that inherited the changed variable would not reach the server.
            var proxy = TestApp.ServerUrl;
            try
            {
                // The proxy now points away from the test server, so the time request cannot reach
                // it. The callback must still deliver a stamp inside the same window.
                Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", "http://127.0.0.1:9");
                stamp = null;
                mc.StartCoroutine(mc.GetCurrentTimestamp(t => stamp = t));
                app.WaitFor(() => stamp.HasValue, 10, "local time");
                Assert.InRange(stamp.Value, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1);
            }
            finally { Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", proxy); }
        }
    }
}
