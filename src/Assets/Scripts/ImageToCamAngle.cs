/*
 * Drives a photo-to-camera calibration screen. Start looks up the UI pieces and the capture
 * camera, wires the button and input handlers, and builds the Floor. Uploading a gallery image
 * sets the sample texture, its aspect ratio and the stored image size; CalibrationLinePanel then
 * resizes the overlay axes and gives the capture camera a render texture of that size. The start
 * button runs OutputData, which saves the marked lines, the camera data and the image, then loads
 * a camera from output.json if one exists. It then starts ApplyFloorForSample, which downloads
 * textures if needed, generates the floor and captures two PNGs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using TMPro;

public class ImageToCamAngle : MonoBehaviour
{
    /// <summary>
    /// Both RawImage fields are public but are overwritten by lookups in Start.
    /// </summary>
    public RawImage UploadImage;
    public RawImage OutputView;
    private Camera CapCam;
    public Floor SampleFloor;
    /// <summary>
    /// Only switchVanishingPointNumber changes this; the value is written to the JSON as
    /// calibrationMode.
    /// </summary>
    public string CalibrationMode = "OneVanishingPoint"; // OneVanishingPoint, TwoVanishingPoints
    /// <summary>
    /// These 768 defaults size the render texture until an upload replaces them with the picked
    /// image's pixel size.
    /// </summary>
    public float ImageWidth = 768;
    public float ImageHeight = 768;
    /// <summary>
    /// CapCam must be found before the handlers run and before the default
    /// switchVanishingPointNumber(1) call near the end, since that call writes to the camera.
    /// </summary>
    void Start()
    {
        Transform controlPanel = transform.Find("ControlPanel");
        // Found by name across the scene, so an object called CaptureCam with a Camera must exist
        // when Start runs.
        CapCam = GameObject.Find("CaptureCam").GetComponent<Camera>();
        UploadImage = transform.Find("Background/Sample").GetComponent<RawImage>();
        OutputView = transform.Find("OutputView").GetComponent<RawImage>();



        // add floor choose event
        controlPanel.Find("FloorPanel/selectBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Opens the floor selector; its current choice is read later by ApplyFloorForSample.
            ITC_FloorSelector.instance.SetWindow(true);
        });


        // add vanishing point event
        controlPanel.Find("VanishingPointNumber/v1Btn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Only the chosen button's highlight stays visible.
            controlPanel.Find("VanishingPointNumber/v1Btn/highlight").gameObject.SetActive(true);
            controlPanel.Find("VanishingPointNumber/v2Btn/highlight").gameObject.SetActive(false);
            switchVanishingPointNumber(1);
        });
        controlPanel.Find("VanishingPointNumber/v2Btn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            controlPanel.Find("VanishingPointNumber/v1Btn/highlight").gameObject.SetActive(false);
            controlPanel.Find("VanishingPointNumber/v2Btn/highlight").gameObject.SetActive(true);
            switchVanishingPointNumber(2);
        });

        // add camera parameter change event
        controlPanel.Find("CameraData/FocalLengthValue").GetComponent<TMPro.TMP_InputField>().onEndEdit.AddListener(delegate (string a) {
            // The value is parsed from the field's text. Text that is not a number makes
            // float.Parse throw inside the handler, and the camera keeps its old focal length.
            CapCam.focalLength = float.Parse(controlPanel.Find("CameraData/FocalLengthValue").GetComponent<TMPro.TMP_InputField>().text);
        });
        controlPanel.Find("CameraData/SensorSizeWidthValue").GetComponent<TMPro.TMP_InputField>().onEndEdit.AddListener(delegate (string a)
        {
            // sensorSize is a struct, so the whole vector is rebuilt while the other component is
            // kept.
            CapCam.sensorSize = new Vector2(float.Parse(controlPanel.Find("CameraData/SensorSizeWidthValue").GetComponent<TMPro.TMP_InputField>().text), CapCam.sensorSize.y);
        });
        controlPanel.Find("CameraData/SensorSizeHeightValue").GetComponent<TMPro.TMP_InputField>().onEndEdit.AddListener(delegate (string a) {
            CapCam.sensorSize = new Vector2(CapCam.sensorSize.x, float.Parse(controlPanel.Find("CameraData/SensorSizeHeightValue").GetComponent<TMPro.TMP_InputField>().text));
        });

        // add upload event
        controlPanel.Find("Upload/uploadBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            NativeGallery.GetImageFromGallery((path) =>
            {
                // A null path means no image came back, and the click then has no effect.
                if (path != null)
                {
                    Texture2D texture = NativeGallery.LoadImageAtPath(path, -1, false, true, false);
                    // If loading fails, the failure is logged and the current image and sizes stay
                    // as they were.
                    if (texture == null)
                    {
                        Debug.Log("Couldn't load texture from " + path);
                        return;
                    }
                    UploadImage.texture = texture;
                    var r = SetRawImageRatio(UploadImage);
                    UploadImage.GetComponent<AspectRatioFitter>().aspectRatio = r;
                    controlPanel.Find("Upload/name").GetComponent<TextMeshProUGUI>().text = path;
                    controlPanel.Find("Upload/size").GetComponent<TextMeshProUGUI>().text = UploadImage.texture.width.ToString() + "x" + UploadImage.texture.height.ToString();
                    // The size is stored before CalibrationLinePanel runs because that method
                    // builds the render texture from it.
                    ImageWidth = UploadImage.texture.width;
                    ImageHeight = UploadImage.texture.height;

                    CalibrationLinePanel();
                }
            }, "", "image/*");
        });






        // default event
        switchVanishingPointNumber(1);
        // OutputData runs first and synchronously, then the floor coroutine starts; the JSON
        // object it returns is not used here.
        controlPanel.Find("Start/StartBtn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            OutputData();
            StartCoroutine(ApplyFloorForSample());
        });

        // init object
        SampleFloor = new Floor(GameObject.Find("Floor"),0);
    }

    /// <summary>
    /// Mode 1 shows the parallel axis and the camera-data panel and applies the typed focal length
    /// and sensor size. Mode 2 shows the second vanishing-point axis, hides the panel, and sets a
    /// fixed 30 focal length and a 36x24 sensor. Any other number changes nothing.
    /// </summary>
    private void switchVanishingPointNumber(int number)
    {
        switch (number)
        {
            case 1:
                CalibrationMode = "OneVanishingPoint";
                transform.Find("Background/Sample/vanishingPointAxis2").gameObject.SetActive(false);
                transform.Find("Background/Sample/parallelAxis").gameObject.SetActive(true);
                transform.Find("ControlPanel/CameraData").gameObject.SetActive(true);
                // This runs from Start as well, so the three input fields must hold parseable
                // numbers at launch.
                CapCam.focalLength = float.Parse(transform.Find("ControlPanel/CameraData/FocalLengthValue").GetComponent<TMPro.TMP_InputField>().text);
                // Width and height are applied in two steps, each keeping the other component.
                CapCam.sensorSize = new Vector2(float.Parse(transform.Find("ControlPanel/CameraData/SensorSizeWidthValue").GetComponent<TMPro.TMP_InputField>().text), CapCam.sensorSize.y);
                CapCam.sensorSize = new Vector2(CapCam.sensorSize.x, float.Parse(transform.Find("ControlPanel/CameraData/SensorSizeHeightValue").GetComponent<TMPro.TMP_InputField>().text));
                break;
            case 2:
                CalibrationMode = "TwoVanishingPoints";
                transform.Find("Background/Sample/vanishingPointAxis2").gameObject.SetActive(true);
                transform.Find("Background/Sample/parallelAxis").gameObject.SetActive(false);
                transform.Find("ControlPanel/CameraData").gameObject.SetActive(false);
                CapCam.focalLength = 30f;
                CapCam.sensorSize = new Vector2(36f, 24f);
                break;
        }
    }

    /// <summary>
    /// Builds the calibration JSON from the overlay handles, which give their coordinates through
    /// their GetCal* methods. Both the one-point and two-point sections are always written,
    /// whatever the mode, and the mode itself is only recorded in globalSettings. As side effects
    /// it starts SaveJsonFile and calls ApplyCameraPAndR before returning.
    /// </summary>
    private SimpleJSON.JSONObject OutputData()
    {
        // for every vanishing point axis
        ITC_VanishingPointAxis va1 = transform.Find("Background/Sample/vanishingPointAxis1").GetComponent<ITC_VanishingPointAxis>();
        ITC_VanishingPointAxis va2 = transform.Find("Background/Sample/vanishingPointAxis2").GetComponent<ITC_VanishingPointAxis>();
        // Passing true includes inactive children, so the parallel axis and floor point are still
        // found when they are hidden.
        ITC_ParallelAxis pa = this.GetComponentInChildren<ITC_ParallelAxis>(true);
        ITC_FloorPoint fp = this.GetComponentInChildren<ITC_FloorPoint>(true);

        var outputObj = new SimpleJSON.JSONObject();

        // globalSettings
        var globalSettings = new SimpleJSON.JSONObject();
        globalSettings.Add("calibrationMode", CalibrationMode);
        globalSettings.Add("imageOpacity", 0.2);
        globalSettings.Add("overlay3DGuide", "ZXGridFloor");
        outputObj.Add("globalSettings", globalSettings);

        // calibrationSettingsBase 
        var calibrationSettingsBase = new SimpleJSON.JSONObject();
        calibrationSettingsBase.Add("referenceDistanceAxis", null);
        calibrationSettingsBase.Add("referenceDistance", 4);
        calibrationSettingsBase.Add("referenceDistanceUnit", "Meters");
        SimpleJSON.JSONObject cameraData = new SimpleJSON.JSONObject();
        cameraData.Add("presetId", null);
        cameraData.Add("presetData", null);
        // The camera's floats are cast to double for the JSON numbers.
        cameraData.Add("customSensorWidth", (double)CapCam.sensorSize.x);
        cameraData.Add("customSensorHeight", (double)CapCam.sensorSize.y);
        calibrationSettingsBase.Add("cameraData", cameraData);
        // The axis labels are fixed and do not depend on the UI.
        calibrationSettingsBase.Add("firstVanishingPointAxis", "xNegative");
        calibrationSettingsBase.Add("secondVanishingPointAxis", "zPositive");
        outputObj.Add("calibrationSettingsBase", calibrationSettingsBase);

        // calibrationSettings for 1VP
        var calibrationSettings1VP = new SimpleJSON.JSONObject();
        calibrationSettings1VP.Add("principalPointMode", "Default");
        calibrationSettings1VP.Add("absoluteFocalLength", (double)CapCam.focalLength);
        outputObj.Add("calibrationSettings1VP", calibrationSettings1VP);
        // calibrationSettings for 2VP
        var calibrationSettings2VP = new SimpleJSON.JSONObject();
        calibrationSettings2VP.Add("principalPointMode", "Default");
        calibrationSettings2VP.Add("quadModeEnabled", false);
        outputObj.Add("calibrationSettings2VP", calibrationSettings2VP);

        // controlPointsState.
        var controlPointsStateBase = new SimpleJSON.JSONObject();
        SimpleJSON.JSONObject principalPoint = new SimpleJSON.JSONObject();
        // The principal point is always written as the centre, 0.5,0.5, in the same fractional
        // coordinates that GetCalFloorPoint returns.
        principalPoint.Add("x", 0.5);
        principalPoint.Add("y", 0.5);
        controlPointsStateBase.Add("principalPoint", principalPoint);
        SimpleJSON.JSONObject origin = new SimpleJSON.JSONObject();
        // The origin and the reference-distance anchor both come from the same floor point, and
        // each coordinate reads GetCalFloorPoint again.
        origin.Add("x", fp.GetCalFloorPoint().x);
        origin.Add("y", fp.GetCalFloorPoint().y);
        controlPointsStateBase.Add("origin", origin);
        SimpleJSON.JSONObject referenceDistanceAnchor = new SimpleJSON.JSONObject();
        referenceDistanceAnchor.Add("x", fp.GetCalFloorPoint().x);
        referenceDistanceAnchor.Add("y", fp.GetCalFloorPoint().y);
        controlPointsStateBase.Add("referenceDistanceAnchor", referenceDistanceAnchor);
        SimpleJSON.JSONArray referenceDistanceHandleOffsets = new SimpleJSON.JSONArray();
        // These offsets are constants, not derived from the UI.
        referenceDistanceHandleOffsets.Add(0.13108430697783005);
        referenceDistanceHandleOffsets.Add(0.065990108556575);
        controlPointsStateBase.Add("referenceDistanceHandleOffsets", referenceDistanceHandleOffsets);
        // The first vanishing point is given as two segments, A1–A2 and B1–B2, both taken from the
        // first axis overlay.
        SimpleJSON.JSONObject firstVanishingPoint = new SimpleJSON.JSONObject();
        SimpleJSON.JSONArray firstVanishingPoint_lineSegments = new SimpleJSON.JSONArray();
        SimpleJSON.JSONArray firstVanishingPoint_lineSegments_segment1 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line1_A1 = new SimpleJSON.JSONObject();
        line1_A1.Add("x", va1.GetCalA1().x);
        line1_A1.Add("y", va1.GetCalA1().y);
        firstVanishingPoint_lineSegments_segment1.Add(line1_A1);
        SimpleJSON.JSONObject line1_A2 = new SimpleJSON.JSONObject();
        line1_A2.Add("x", va1.GetCalA2().x);
        line1_A2.Add("y", va1.GetCalA2().y);
        firstVanishingPoint_lineSegments_segment1.Add(line1_A2);
        firstVanishingPoint_lineSegments.Add(firstVanishingPoint_lineSegments_segment1);
        SimpleJSON.JSONArray firstVanishingPoint_lineSegments_segment2 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line2_A1 = new SimpleJSON.JSONObject();
        line2_A1.Add("x", va1.GetCalB1().x);
        line2_A1.Add("y", va1.GetCalB1().y);
        firstVanishingPoint_lineSegments_segment2.Add(line2_A1);
        SimpleJSON.JSONObject line2_A2 = new SimpleJSON.JSONObject();
        line2_A2.Add("x", va1.GetCalB2().x);
        line2_A2.Add("y", va1.GetCalB2().y);
        firstVanishingPoint_lineSegments_segment2.Add(line2_A2);
        firstVanishingPoint_lineSegments.Add(firstVanishingPoint_lineSegments_segment2);
        firstVanishingPoint.Add("lineSegments", firstVanishingPoint_lineSegments);
        controlPointsStateBase.Add("firstVanishingPoint", firstVanishingPoint);
        outputObj.Add("controlPointsStateBase", controlPointsStateBase);

        // controlPointsState for 1VP
        SimpleJSON.JSONObject controlPointsState1VP = new SimpleJSON.JSONObject();
        // The horizon is an object with string keys "0" and "1", not an array, and both points
        // come from the parallel axis.
        SimpleJSON.JSONObject controlPointsState1VP_horizon = new SimpleJSON.JSONObject();
        SimpleJSON.JSONObject controlPointsState1VP_horizon_0 = new SimpleJSON.JSONObject();
        controlPointsState1VP_horizon_0.Add("x", pa.GetCalA1().x);
        controlPointsState1VP_horizon_0.Add("y", pa.GetCalA1().y);
        controlPointsState1VP_horizon.Add("0", controlPointsState1VP_horizon_0);
        SimpleJSON.JSONObject controlPointsState1VP_horizon_1 = new SimpleJSON.JSONObject();
        controlPointsState1VP_horizon_1.Add("x", pa.GetCalA2().x);
        controlPointsState1VP_horizon_1.Add("y", pa.GetCalA2().y);
        controlPointsState1VP_horizon.Add("1", controlPointsState1VP_horizon_1);
        controlPointsState1VP.Add("horizon", controlPointsState1VP_horizon);
        outputObj.Add("controlPointsState1VP", controlPointsState1VP);

        // controlPointsState for 2VP
        SimpleJSON.JSONObject controlPointsState2VP = new SimpleJSON.JSONObject();
        // The second axis is read even in one-point mode, when its overlay is hidden.
        SimpleJSON.JSONObject secondVanishingPoint = new SimpleJSON.JSONObject();
        SimpleJSON.JSONArray secondVanishingPoint_lineSegments = new SimpleJSON.JSONArray();
        SimpleJSON.JSONArray secondVanishingPoint_lineSegments_segment1 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line1_A1_2 = new SimpleJSON.JSONObject();
        line1_A1_2.Add("x", va2.GetCalA1().x);
        line1_A1_2.Add("y", va2.GetCalA1().y);
        secondVanishingPoint_lineSegments_segment1.Add(line1_A1_2);
        SimpleJSON.JSONObject line1_A2_2 = new SimpleJSON.JSONObject();
        line1_A2_2.Add("x", va2.GetCalA2().x);
        line1_A2_2.Add("y", va2.GetCalA2().y);
        secondVanishingPoint_lineSegments_segment1.Add(line1_A2_2);
        secondVanishingPoint_lineSegments.Add(secondVanishingPoint_lineSegments_segment1);
        SimpleJSON.JSONArray secondVanishingPoint_lineSegments_segment2 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line2_A1_2 = new SimpleJSON.JSONObject();
        line2_A1_2.Add("x", va2.GetCalB1().x);
        line2_A1_2.Add("y", va2.GetCalB1().y);
        secondVanishingPoint_lineSegments_segment2.Add(line2_A1_2);
        SimpleJSON.JSONObject line2_A2_2 = new SimpleJSON.JSONObject();
        line2_A2_2.Add("x", va2.GetCalB2().x);
        line2_A2_2.Add("y", va2.GetCalB2().y);
        secondVanishingPoint_lineSegments_segment2.Add(line2_A2_2);
        secondVanishingPoint_lineSegments.Add(secondVanishingPoint_lineSegments_segment2);
        secondVanishingPoint.Add("lineSegments", secondVanishingPoint_lineSegments);
        controlPointsState2VP.Add("secondVanishingPoint", secondVanishingPoint);
        // The third vanishing point's segments are constant coordinates, not read from any handle.
        SimpleJSON.JSONObject thirdVanishingPoint = new SimpleJSON.JSONObject();
        SimpleJSON.JSONArray thirdVanishingPoint_lineSegments = new SimpleJSON.JSONArray();
        SimpleJSON.JSONArray thirdVanishingPoint_lineSegments_segment1 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line3_A1 = new SimpleJSON.JSONObject();
        line3_A1.Add("x", 0.33624078624078624);
        line3_A1.Add("y", 0.6067665545026896);
        thirdVanishingPoint_lineSegments_segment1.Add(line3_A1);
        SimpleJSON.JSONObject line3_A2 = new SimpleJSON.JSONObject();
        line3_A2.Add("x", 0.30893837018837017);
        line3_A2.Add("y", 0.3142575174095972);
        thirdVanishingPoint_lineSegments_segment1.Add(line3_A2);
        thirdVanishingPoint_lineSegments.Add(thirdVanishingPoint_lineSegments_segment1);
        SimpleJSON.JSONArray thirdVanishingPoint_lineSegments_segment2 = new SimpleJSON.JSONArray();
        SimpleJSON.JSONObject line4_A1 = new SimpleJSON.JSONObject();
        line4_A1.Add("x", 0.6774662162162162);
        line4_A1.Add("y", 0.6094667009961638);
        thirdVanishingPoint_lineSegments_segment2.Add(line4_A1);
        SimpleJSON.JSONObject line4_A2 = new SimpleJSON.JSONObject();
        line4_A2.Add("x", 0.7070341932841933);
        line4_A2.Add("y", 0.35057030079777063);
        thirdVanishingPoint_lineSegments_segment2.Add(line4_A2);
        thirdVanishingPoint_lineSegments.Add(thirdVanishingPoint_lineSegments_segment2);
        thirdVanishingPoint.Add("lineSegments", thirdVanishingPoint_lineSegments);
        controlPointsState2VP.Add("thirdVanishingPoint", thirdVanishingPoint);
        outputObj.Add("controlPointsState2VP", controlPointsState2VP);

        // The coroutine runs up to its first yield right away, so Record.json is already written
        // when StartCoroutine returns; the PNG is written a frame later. ApplyCameraPAndR reads
        // output.json, which nothing in this class writes.
        StartCoroutine(SaveJsonFile(outputObj));
        ApplyCameraPAndR();

        return outputObj;
    }

    /// <summary>
    /// Stretches each overlay to the sample's rect and moves it down by half its height (a 600-high
    /// rect gives y = -300). It then swaps the capture camera's render texture for one of the
    /// stored image size with a 16-bit depth buffer and shows it in OutputView.
    /// </summary>
    public void CalibrationLinePanel()
    {
        Rect r = transform.Find("Background/Sample").GetComponent<RectTransform>().rect;
        Vector2 position = transform.Find("Background/Sample/vanishingPointAxis1").GetComponent<RectTransform>().anchoredPosition;
        position.y = r.height / -2;
        transform.Find("Background/Sample/vanishingPointAxis1").GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        transform.Find("Background/Sample/vanishingPointAxis1").GetComponent<RectTransform>().anchoredPosition = position;
        transform.Find("Background/Sample/vanishingPointAxis2").GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        transform.Find("Background/Sample/vanishingPointAxis2").GetComponent<RectTransform>().anchoredPosition = position;
        transform.Find("Background/Sample/parallelAxis").GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        transform.Find("Background/Sample/parallelAxis").GetComponent<RectTransform>().anchoredPosition = position;

        OutputView.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        // The old texture is released before it is replaced, which requires the camera to already
        // have a target texture.
        CapCam.targetTexture.Release();
        CapCam.targetTexture = new RenderTexture((int)ImageWidth, (int)ImageHeight, 16);
        OutputView.texture = CapCam.targetTexture;
    }

    /// <summary>
    /// Saves to a Temp folder, which is under persistentDataPath on the Windows editor and player
    /// and under streamingAssetsPath on other platforms, and is created if missing. Record.json is
    /// written first. After the end of the frame, the sample texture is encoded as Upload.png.
    /// </summary>
    public IEnumerator SaveJsonFile(SimpleJSON.JSONObject json)
    {
        string path;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.persistentDataPath + "/Temp";
        }
        else
        {
            path = Application.streamingAssetsPath + "/Temp";
        }
        //Check if directory doesn't exist 
        if (!Directory.Exists(path))
        {
            //if it doesn't, create it
            Directory.CreateDirectory(path);
        }
        File.WriteAllText(path + "/" + "Record.json", json.ToString());
        yield return new WaitForEndOfFrame();

        var fileName = "Upload.png";
 
        // From here on, path names the PNG file rather than the folder.
        path = path + "/" + fileName;

        byte[] bytesPNG = ImageConversion.EncodeToPNG(transform.Find("Background/Sample").GetComponent<RawImage>().texture as Texture2D);
        File.WriteAllBytes(path, bytesPNG);
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// Uses the same folder choice as SaveJsonFile. When output.json is missing the camera is left
    /// unchanged; otherwise its text goes to TC_FspyLoader.
    /// </summary>
    public void ApplyCameraPAndR()
    {
        string filePath;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            filePath = Application.persistentDataPath + "/Temp/output.json";
        }
        else
        {
            filePath = Application.streamingAssetsPath + "/Temp/output.json";
        }
        if (File.Exists(filePath))
        {
            TC_FspyLoader.LoadfSpyFileByText(File.ReadAllText(filePath), null);
        }
    }
    /// <summary>
    /// Multiplying by 1f avoids integer division: 1920x1080 gives 1.777…, where integer division
    /// would give 1.
    /// </summary>
    private float SetRawImageRatio(RawImage target)
    {
        float imageRatio = (target.texture.width * 1f) / (target.texture.height * 1f);
        target.transform.GetComponent<AspectRatioFitter>().aspectRatio = imageRatio;
        return imageRatio;
    }




    public IEnumerator ApplyFloorForSample()
    {
        // When no floor is selected the coroutine ends without doing anything.
        if (ITC_FloorSelector.instance.CurrentFloorData != null)
        {
            FloorData fd = ITC_FloorSelector.instance.CurrentFloorData;
            // Waits on the flag that DownloadTilingTexture sets at the end. It sets that flag even
            // when some requests fail, so this wait does not hang on failed downloads.
            if (!fd.downloadedAll)
            {
                StartCoroutine(DownloadTilingTexture(fd));
                yield return new WaitUntil(() => fd.downloadedAll == true);
            }
            // Passed to GenFloor so the capture is started through the callback handed to floor
            // generation.
            System.Action callback = delegate ()
            {
                
                StartCoroutine(CaptureOutputImage());
            };
            StartCoroutine(SampleFloor.GenFloor(fd, ITC_FloorSelector.instance.CurrentPlaceMethod, callback));
         }

    }

    /// <summary>
    /// Takes two captures from the capture camera into the same Temp folder. The first,
    /// FloorOutput.png, is taken with outlines switched off. Then the first material of each
    /// renderer under FloorParent becomes the white material, outlines are switched back on, and
    /// MonoOutput.png is taken. The real-time waits let rendering catch up before each read and
    /// also run when timeScale is 0.
    /// </summary>
    public IEnumerator CaptureOutputImage()
    {
        string path;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path = Application.persistentDataPath + "/Temp";
        }
        else
        {
            path = Application.streamingAssetsPath + "/Temp";
        }

        // Disable Outline component
        foreach (EPOOutline.Outlinable ol in SampleFloor.ByObject.GetComponentsInChildren<EPOOutline.Outlinable>())
        {
            ol.enabled = false;
        }
        // The wait gives the disabled outlines time to leave the rendered frame before it is read.
        yield return new WaitForSecondsRealtime(1f); 

        string fileName = "FloorOutput.png";
        string savePath = path + "/" + fileName;
        byte[] bytesPNG = ImageConversion.EncodeToPNG(toTexture2D(CapCam.targetTexture));
        File.WriteAllBytes(savePath, bytesPNG);
        yield return new WaitForEndOfFrame();

        // Capture a white output for camera ouput.
        yield return new WaitForSecondsRealtime(1f);
        // Recolouring is skipped when there is no FloorParent child. The white materials are not
        // put back here, so the floor stays white after this runs.
        if (SampleFloor.ByObject.transform.Find("FloorParent"))
        {
            foreach (MeshRenderer t in SampleFloor.ByObject.transform.Find("FloorParent").GetComponentsInChildren<MeshRenderer>())
            {
                // The materials array is changed as a whole and assigned back, because changing an
                // element of the array that Renderer.materials returns does not change the
                // renderer.
                Material[] ms = t.materials;
                ms[0] = Resources.Load<Material>("AI/white");
                t.materials = ms;
            }
        }

        // Enable Outline component
        foreach (EPOOutline.Outlinable ol in SampleFloor.ByObject.GetComponentsInChildren<EPOOutline.Outlinable>())
        {
            ol.enabled = true;
        }

        yield return new WaitForEndOfFrame();

        yield return new WaitForSecondsRealtime(1f);
        fileName = "MonoOutput.png";
        savePath = path + "/" + fileName;
        bytesPNG = ImageConversion.EncodeToPNG(toTexture2D(CapCam.targetTexture));
        File.WriteAllBytes(savePath, bytesPNG);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Copies the full render texture into a new RGB24 texture on each call. RenderTexture.active
    /// is left pointing at rTex afterwards.
    /// </summary>
    private Texture2D toTexture2D(RenderTexture rTex)
    {
        Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        // ReadPixels looks at the active RenderTexture.
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        // Apply uploads the pixels that were read so the texture can be encoded.
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Download a tiling texture by given details. 
    /// </summary>
    /// <param name="tiling">Floor data whose textures are loaded.</param>
    public IEnumerator DownloadTilingTexture(FloorData tiling)
    {
        // Local floors load every Texture2D found under LocalResourcesPath plus the floor name in
        // Resources.
        if (tiling.IsLocal)
        {
            // Load resources from AssetBundle or Resources.
            foreach (Texture2D texture in Resources.LoadAll<Texture2D>(tiling.LocalResourcesPath + tiling.name))
            {
                tiling.AddTexture(texture);
            }
        }
        else
        {
            // textureList must parse as a JSON array of objects with an apiGetFileUrl entry. Each
            // URL is requested one after another, joined to the API root.
            SimpleJSON.JSONArray textureAry = (SimpleJSON.JSONArray)SimpleJSON.JSON.Parse(tiling.textureList);
            for (int i = 0; i < textureAry.Count; i++)
            {
                string iconUrl = AppConfig.CalnotiaAPIRoot + "/" + (string)textureAry[i]["apiGetFileUrl"];
                UnityEngine.Networking.UnityWebRequest iconRequest;
                iconRequest = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(iconUrl);
                yield return iconRequest.SendWebRequest();
                // Textures from failed requests are skipped and the loop goes on.
                if (!iconRequest.isNetworkError && !iconRequest.isHttpError)
                {
                    Texture2D texture = ((UnityEngine.Networking.DownloadHandlerTexture)iconRequest.downloadHandler).texture as Texture2D;
                    // Compressed at normal quality to lower memory use before being added.
                    texture.Compress(false);
                    tiling.AddTexture(texture);
                }
                // The handler and request are disposed on every pass, whether the download worked
                // or not.
                iconRequest.downloadHandler.Dispose();
                iconRequest.Dispose();
            }
        }
        // Set after the loop even if some textures failed, which ends the wait in
        // ApplyFloorForSample.
        tiling.downloadedAll = true;
    }

}
