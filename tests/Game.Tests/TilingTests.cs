// The photo tile preview tool (TilingMaster scene): upload a photo, calibrate the camera to it, preview a tile on the sample floor.
using System.IO;
using System.Linq;
using EPOOutline;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TilingTests
    {
        /// <summary>
        /// Path prefixes that the tests concatenate with child names. The trailing slash lets a
        /// prefix be joined directly to a name.
        /// </summary>
        const string Panel = "Canvas/ControlPanel/", Sample = "Canvas/Background/Sample/";
        const string Selector = "Canvas/FloorSelector/OutterClosebtn/Container/";
        /// <summary>
        /// The tool reads and writes its working files here, under streaming assets rather than the
        /// per-test data folder. The files are Record.json, Upload.png, output.json and the PNG
        /// outputs, and they persist from one test to the next.
        /// </summary>
        static string Temp => Path.Combine(Application.streamingAssetsPath, "Temp");

        /// <summary>Starts the tool and uploads a 300×200 photo made here (the sample then fits the 1440×1080 background as 1440×960).</summary>
        static TestApp StartWithPhoto()
        {
            var app = new TestApp(scene: "TilingMaster");
            // A blank 300×200 texture is used; only its 3:2 size matters to the assertions.
            var photo = new Texture2D(300, 200);
            var path = Path.Combine(app.DataPath, "room.png");
            File.WriteAllBytes(path, photo.EncodeToPNG());
            // `pick` sets the file the picker will return, so the following click on the upload
            // button loads this photo.
            app.Run("wait 0.2", $"pick \"{path}\"", "click " + Panel + "Upload/uploadBtn", "wait 0.2");
            return app;
        }

        /// <summary>
        /// Reads back a written PNG's size. `LoadImage` resizes the 2×2 placeholder texture to the
        /// image's own dimensions.
        /// </summary>
        static (int, int) PngSize(string file)
        {
            var t = new Texture2D(2, 2);
            Assert.True(t.LoadImage(File.ReadAllBytes(file)), file);
            return (t.width, t.height);
        }

        /// <summary>
        /// Positions are compared to 4 decimal places, since the record stores them as fractions.
        /// </summary>
        static void AssertPoint(JSONNode point, float x, float y)
        {
            Assert.Equal(x, point["x"].AsFloat, 4);
            Assert.Equal(y, point["y"].AsFloat, 4);
        }

        [Fact]
        public void UploadShowsThePhotoAndFitsTheOverlaysAndCaptureToIt()
        {
            using var app = StartWithPhoto();
            app.Run("print " + Panel + "Upload");
            Assert.Contains($"name [active] text=\"{Path.Combine(app.DataPath, "room.png")}\"", app.Output);
            Assert.Contains("size [active] text=\"300x200\"", app.Output);
            // `TrimEnd` turns the prefix into the path of the Sample object itself.
            var shown = app.Get<RawImage>(Sample.TrimEnd('/')).texture;
            Assert.Equal((300, 200), (shown.width, shown.height));
            // The empty entry checks Sample itself. A 300×200 photo has a 1.5 aspect ratio, so at
            // 1440 wide it needs 1440 / 1.5 = 960 of height. That fits within 1080, so width is
            // the limiting side.
            foreach (var path in new[] { "", "vanishingPointAxis1", "vanishingPointAxis2", "parallelAxis" })
                Assert.Equal(new Vector2(1440, 960), ((RectTransform)app.Find(Sample + path).transform).sizeDelta);
            // The capture camera renders at the photo's size, and OutputView shows that very
            // render texture rather than a copy.
            var target = app.Get<Camera>("CaptureCam").targetTexture;
            Assert.Equal((300, 200), (target.width, target.height));
            Assert.Same(target, app.Get<RawImage>("Canvas/OutputView").texture);
        }

        [Fact]
        public void CalibrationWritesAnFSpyRecordOfTheDraggedPointsAndAppliesFSpyOutput()
        {
            using var app = StartWithPhoto();
            var cam = app.Get<Camera>("CaptureCam");
            // Typing into the camera-data fields has to update the camera's physical lens settings
            // straight away.
            app.Run("type " + Panel + "CameraData/FocalLengthValue 35", "type " + Panel + "CameraData/SensorSizeWidthValue 36",
                "type " + Panel + "CameraData/SensorSizeHeightValue 30");
            Assert.Equal(35f, cam.focalLength, 3);
            Assert.Equal(new Vector2(36, 30), cam.sensorSize);

            // two vanishing points: the second axis replaces the horizon line and the camera data, and the camera takes fSpy's 30 mm on 36×24
            app.Run("click " + Panel + "VanishingPointNumber/v2Btn");
            Assert.True(app.Find(Sample + "vanishingPointAxis2").activeSelf);
            Assert.False(app.Find(Sample + "parallelAxis").activeSelf || app.Find(Panel + "CameraData").activeSelf);
            Assert.Equal(30f, cam.focalLength, 3);
            Assert.Equal(new Vector2(36, 24), cam.sensorSize);

            // drag the first axis's A1 handle and the floor point 100 px right and up (the overlays' origin is the sample's bottom centre)
            foreach (var handle in new[] { "vanishingPointAxis1/A1", "FloorPoint" })
            {
                // Each drag starts at the handle's current screen position, truncated to whole
                // pixels, and moves it 100 px on both axes.
                var p = app.Find(Sample + handle).transform.position;
                app.Run($"drag {(int)p.x} {(int)p.y} {(int)p.x + 100} {(int)p.y + 100}");
            }

            Directory.CreateDirectory(Temp);
            // The tool reads this fSpy output after Start. The translation column (1, 2, 3) of
            // `cameraTransform` is what later appears as the camera position with y flipped.
            File.WriteAllText(Path.Combine(Temp, "output.json"), @"{""warnings"":[],""cameraParameters"":{
                ""principalPoint"":{""x"":0,""y"":0},""horizontalFieldOfView"":1.1,""verticalFieldOfView"":0.8,
                ""cameraTransform"":{""rows"":[[1,0,0,1],[0,1,0,2],[0,0,1,3],[0,0,0,1]]},
                ""vanishingPointAxes"":[""xNegative"",""zPositive"",""yPositive""],""relativeFocalLength"":1.4,""imageWidth"":300,""imageHeight"":200}}");
            // The short wait lets Start write Record.json and Upload.png and apply the output
            // before they are read.
            app.Run("click " + Panel + "Start/StartBtn", "wait 0.2");

            var record = JSON.Parse(File.ReadAllText(Path.Combine(Temp, "Record.json")));
            Assert.Equal("TwoVanishingPoints", (string)record["globalSettings"]["calibrationMode"]);
            // Points are stored as fractions of the 1440×960 sample. For example, the floor point
            // dragged 100 px each way records 100/1440 ≈ 0.0694 and 100/960 ≈ 0.1042.
            AssertPoint(record["controlPointsStateBase"]["firstVanishingPoint"]["lineSegments"][0][0], 350f / 1440, 200f / 960);
            AssertPoint(record["controlPointsStateBase"]["origin"], 100f / 1440, 100f / 960);
            // Upload.png is the photo at its own size, not at the sample's display size.
            Assert.Equal((300, 200), PngSize(Path.Combine(Temp, "Upload.png")));

            // fSpy's camera (axes x−, z+): y flipped and turned about x; the lens keeps its 30 mm (not fSpy's field of view)
            Assert.Equal(new Vector3(1, -2, 3), cam.transform.position);
            // The rotation must be within 0.1° of a half turn about x. The message prints the
            // actual quaternion if it is not.
            Assert.True(Quaternion.Angle(Quaternion.AngleAxis(180f, Vector3.right), cam.transform.rotation) < 0.1f, cam.transform.rotation.ToString());
            Assert.Equal(30f, cam.focalLength, 3);
        }

        [Fact]
        public void PreviewTilesTheSampleFloorWithThePickedTileAndPatternAndWritesTheOutputs()
        {
            using var app = StartWithPhoto();
            var selector = app.Get<ITC_FloorSelector>("Canvas/FloorSelector");
            app.Run("click " + Panel + "FloorPanel/selectBtn");
            // The tile list loads after the select button opens the selector; the next clicks need
            // all four entries.
            app.WaitFor(() => selector.Tilings.Count == 4, 10, "tile list");
            // the fourth tile (the brick, 200 mm wide), laid at random: each row starts at another offset
            app.Run("click " + Selector + "FloorList/Viewport/Content/#4", "click " + Selector + "Arrangement/Scroll/Viewport/Content/random-horizontal",
                "click Canvas/FloorSelector/OutterClosebtn", "print " + Panel + "FloorPanel", "click " + Panel + "Start/StartBtn");
            Assert.Contains("name [active] text=\"Terracotta Brick 20x10\"", app.Output);
            Assert.Contains("size [active] text=\"200x100\"", app.Output);
            app.WaitFor(() => File.Exists(Path.Combine(Temp, "MonoOutput.png")), 10, "MonoOutput.png");
            app.Run("wait 0.1");

            // The chosen tile's texture list must hold exactly one texture, and this checks the
            // colour of its first pixel.
            Assert.Equal(new[] { new Color32(0xb5, 0x56, 0x3a, 255) }, selector.CurrentFloorData.floorTexture.Select(t => (Color32)t.GetPixel(0, 0)));
            var tiles = app.Find("Floor/FloorParent").GetComponentsInChildren<MeshRenderer>();
            // Laying the sample floor should produce many tile renderers; 100 is a lower bound.
            Assert.True(tiles.Length > 100, $"{tiles.Length} tiles");
            // Tiles are grouped into rows by z, rounded to 4 places so float noise doesn't split a
            // row. The smallest x in each row is taken as that row's start offset.
            var rowStarts = tiles.GroupBy(t => System.Math.Round(t.transform.localPosition.z, 4)).OrderBy(g => g.Key)
                .Select(g => System.Math.Round(g.Min(t => t.transform.localPosition.x), 4)).ToArray();
            // For a random pattern, no two neighbouring rows may begin at the same offset. More
            // than 20 rows keeps a chance match from passing unnoticed.
            Assert.True(rowStarts.Length > 20 && rowStarts.Zip(rowStarts.Skip(1)).All(p => p.First != p.Second), string.Join(" ", rowStarts));

            // the mono output: tiles white with their outlines back on; both captures are the photo's size
            Assert.All(tiles, t => Assert.Equal("white", t.sharedMaterial.name));
            Assert.All(tiles, t => Assert.True(t.GetComponent<Outlinable>().enabled));
            Assert.Equal((300, 200), PngSize(Path.Combine(Temp, "FloorOutput.png")));
            Assert.Equal((300, 200), PngSize(Path.Combine(Temp, "MonoOutput.png")));

            // the turned patterns lay their tiles (the first tile, the oak plank) and write their outputs too
            foreach (var pattern in new[] { "parallel-vertical", "random-vertical", "staggered_vertical 6-8", "parallel-slope", "random-slope", "staggered_slope 6-8" })
            {
                // The old file is removed so the wait below only passes once this pattern has
                // written a new MonoOutput.png.
                File.Delete(Path.Combine(Temp, "MonoOutput.png"));
                app.Run("click " + Panel + "FloorPanel/selectBtn");
                // The first tile is chosen by invoking its button's handler directly.
                app.Find(Selector + "FloorList/Viewport/Content").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
                app.Run($"click \"{Selector}Arrangement/Scroll/Viewport/Content/{pattern}\"", "click Canvas/FloorSelector/OutterClosebtn", "click " + Panel + "Start/StartBtn");
                app.WaitFor(() => File.Exists(Path.Combine(Temp, "MonoOutput.png")), 10, pattern);
                Assert.True(app.Find("Floor/FloorParent").GetComponentsInChildren<MeshRenderer>().Length > 100, pattern);
            }
            // Covers the whole run: no exception text may appear in anything the app printed.
            Assert.DoesNotContain("Exception", app.Output);
        }

        [Fact]
        public void PatternButtonsChooseTheirLayingMethod()
        {
            using var app = new TestApp(scene: "TilingMaster");
            // No photo is uploaded here, because choosing a pattern does not depend on one.
            app.Run("wait 0.2", "click " + Panel + "FloorPanel/selectBtn");
            var selector = app.Get<ITC_FloorSelector>("Canvas/FloorSelector");
            var patterns = new[]
            {
                ("parallel-horizontal", PlaceMethod.parallelHorizontal), ("random-horizontal", PlaceMethod.randomHorizontal),
                ("staggered_horizontal 6-8", PlaceMethod.staggeredHorizontal), ("parallel-vertical", PlaceMethod.parallelVertical),
                ("random-vertical", PlaceMethod.randomVertical), ("staggered_vertical 6-8", PlaceMethod.staggeredVertical),
                ("parallel-slope", PlaceMethod.parallelSlope), ("random-slope", PlaceMethod.randomSlope), ("staggered_slope 6-8", PlaceMethod.staggeredSlope),
            };
            foreach (var (button, method) in patterns)
            {
                app.Run($"click \"{Selector}Arrangement/Scroll/Viewport/Content/{button}\"");
                // Each button name must map to its own `PlaceMethod`, as listed in the pairs
                // above.
                Assert.Equal(method, selector.CurrentPlaceMethod);
                // Exactly one highlight is active at a time, and it belongs to the button just
                // clicked.
                foreach (var (other, _) in patterns)
                    Assert.Equal(other == button, app.Find($"{Selector}Arrangement/Scroll/Viewport/Content/{other}/highlight").activeSelf);
            }
        }
    }
}
