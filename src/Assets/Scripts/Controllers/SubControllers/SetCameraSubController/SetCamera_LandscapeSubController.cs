/*
 * Landscape view logic for the camera setup screen, working with a SetCameraSubController that
 * owns the camera list and the selection. UpdateCameraList rebuilds the scroll list with one
 * button per camera, an add button and empty slots. SelectCamera aims the preview controls at the
 * selected camera, moves the highlight and loads its focal length and height into the sliders.
 * SetCameraSize and SetFullScene size the small and fullscreen previews.
 */
using Assets.Scripts.CameraControl;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SetCamera_LandscapeSubController : SubController
{
    /// <summary>
    /// new hides the inherited member of the same name; Start fills it by casting MyView, so that
    /// view must be a Design_LandscapeView.
    /// </summary>
    public new Design_LandscapeView dlv;
    private SetCamera_LandscapeModel sclm;
    /// <summary>
    /// Looked up on every access, so a SetCameraSubController must sit on this same GameObject.
    /// </summary>
    private SetCameraSubController _ssc => GetComponent<SetCameraSubController>();
    // Start is called before the first frame update
    void Start()
    {
        this.dlv = (Design_LandscapeView)MyView;
        this.sclm = (SetCamera_LandscapeModel)_myData;
    }


    public void ClearData()
    {
        foreach (Transform camTransform in dlv.CameraScrollContent)
        {
            Destroy(camTransform.gameObject);
        }
    }

    public void UpdateCameraList()
    {
        foreach (Transform camTransform in dlv.CameraScrollContent)
        {
            Destroy(camTransform.gameObject);
        }
        for (int i = 0; i < _ssc.GetCameraList().Count; i++)
        {
            GameObject cambtn = Instantiate(sclm.CamBtn_perfab, dlv.CameraScrollContent);
            //cambtn Event
            cambtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The handler reads cambtn.name when clicked, and by then the loop has renamed the
                // button to its camera's CamName, so the lookup is by name.
                _ssc.SelectCamera(_ssc.GetRoomCameraByName(cambtn.name));

                dlv.FOVBtn.onClick.Invoke();
            });

            if (_ssc.GetCameraList()[i].Is360)
            {
                cambtn.transform.Find("camIcon").gameObject.SetActive(false);
                cambtn.transform.Find("360camIcon").gameObject.SetActive(true);
            }

            //highlight button
            if (_ssc.SelectedCam && cambtn.GetComponentInChildren<Text>().text == _ssc.SelectedCam.name)
            {
                cambtn.transform.Find("highlight").gameObject.SetActive(true);
            }

            cambtn.GetComponentInChildren<Text>().text = _ssc.GetCameraList()[i].CamName;
            cambtn.name = _ssc.GetCameraList()[i].CamName;
        }

        // The add button appears only while there are fewer than ten cameras; under any project
        // option other than None its label becomes New.
        if (_ssc.GetCameraList().Count < 10)
        {
            GameObject addbtn = Instantiate(sclm.AddCamBtn, dlv.CameraScrollContent);
            if (GetComponent<WebGLLoader>().ProjectOption != WebGLLoader.LoadOption.None)
            {
                addbtn.GetComponentInChildren<Text>().text = "New";
            }
            addbtn.GetComponent<Button>().onClick.AddListener(() =>
            {
            _ssc.CreateCam(false);

            });
        }

        //empty slot
        int count = 5 - _ssc.GetCameraList().Count;
        // Pads the list to five entries: with 3 cameras count is 2, so two empty slots follow the
        // add button; with five or more cameras none are added.
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                Instantiate(sclm.EmptySlot, dlv.CameraScrollContent);
            }
        }
    }

    public void SelectCamera(string btnname)
    {
        // Requires SelectedCam to be set; the preview's remote controller is pointed at that
        // camera's child Camera.
        dlv.CameraBottomSelector.Find("layout/PreviewBroad/PreviewImg/CameraControlPanel").GetComponent<CameraRemoteController>()
            .SetTargetCamera(_ssc.SelectedCam.transform.GetComponentInChildren<Camera>());

        dlv.CameraPreview.transform.parent.gameObject.SetActive(true);
        foreach (Transform item in dlv.CameraScrollContent)
        {
            if (item.transform.Find("highlight"))
            {
                if (item.GetComponentInChildren<Text>().text == btnname)
                {
                    item.transform.Find("highlight").gameObject.SetActive(true);
                }
                else
                {
                    item.transform.Find("highlight").gameObject.SetActive(false);
                }
            }

        }

        //set height
        foreach (Transform camTransform in _ssc.CamGroup)
        {
            if (camTransform.name == btnname)
            {
                // Listeners are cleared before the sliders are set, so loading this height doesn't
                // forward through an earlier selection's listener, and listeners don't pile up.
                dlv.HeightSlider.onValueChanged.RemoveAllListeners();

                dlv.FOVSlider.value = camTransform.transform.GetComponentInChildren<Camera>().focalLength;
                dlv.HeightSlider.maxValue = 2.7f;
                dlv.HeightSlider.minValue = 0.3f;
                dlv.HeightSlider.value = camTransform.GetComponentInChildren<Camera>().transform.position.y;
                dlv.HeightSlider.onValueChanged.AddListener((float a) =>
                {

                    _ssc.dv.HeightSlider.value = dlv.HeightSlider.value;
                });
            }
        }
    }

    //设置fov值
    public void SetCameraFOV(int value)
    {
        dlv.FOVValue.text = value.ToString();
        dlv.FOVValue_fullscreen.text = value.ToString();
        if (dlv.FOVSlider.value != value)
        {
            dlv.FOVSlider.value = value;
        }

    }
    //set camera view size
    public void SetCameraSize(int width, int height, RenderTexture rt)
    {
        //update input field
        if (width > 1920)
        {
            // Width is clamped to 500–1920 and height to 500–1080 before the preview is sized and
            // the input fields are written.
            width = 1920;
        }
        if (height > 1080)
        {
            height = 1080;
        }

        if (width < 500)
        {
            width = 500;
        }
        if (height < 500)
        {
            height = 500;
        }


        // Fits the preview into a 669 by 399 box while keeping the aspect. For 1920x1080 the ratio
        // is min(0.348, 0.369) = 0.348, giving about 669x376. For 600x800 the height branch uses
        // 0.499, giving about 299x399.
        if (width > 669)
        {
            float ratio = Mathf.Min(669f / width, 399f / height);
            dlv.CameraPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width * ratio, height * ratio);
        }
        else if (height > 399)
        {
            float ratio = 399f / height;
            dlv.CameraPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width * ratio, 399f);
        }
        else
        {
            dlv.CameraPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        }

        dlv.CameraPreview.texture = rt;
        dlv.WidthIF.text = width.ToString();
        dlv.HeightIF.text = height.ToString();
    }

    //set fullview camera
    public void SetFullScene(bool state)
    {

        if (state)
        {

            dlv.FullscreenPreviewBroad.GetComponentInChildren<RawImage>().texture = _ssc.SelectedCam.GetComponentInChildren<Camera>().targetTexture;
            // level.y is the WidthScaler's width. The preview takes it as its height and takes
            // Width times level.y / Height as its width; a 1920x1080 camera with level.y 540 gives
            // 960x540.
            var level = new Vector2(dlv.FullscreenPreviewBroad.Find("HeightScaler").GetComponent<RectTransform>().sizeDelta.y, dlv.FullscreenPreviewBroad.Find("WidthScaler").GetComponent<RectTransform>().sizeDelta.x);
            //乘數
            var widthOffset = (float)level.y / _ssc.SelectedCam.Height;

            if (_ssc.SelectedCam.Height <= _ssc.SelectedCam.Width)
            {
                Debug.LogError($"widthOffset = {widthOffset}");
                dlv.FullscreenPreviewBroad.Find("PreviewImg").GetComponent<RectTransform>().sizeDelta = new Vector2(_ssc.SelectedCam.Width * widthOffset, level.y);
            }
            else
            {
                dlv.FullscreenPreviewBroad.Find("PreviewImg").GetComponent<RectTransform>().sizeDelta = new Vector2(_ssc.SelectedCam.Width * widthOffset, level.y);
            }

            dlv.FullscreenPreviewBroad.Find("PreviewImg/Joystick").GetComponent<Joystick_Land>().SetTargetCamera(_ssc.SelectedCam.transform.GetComponentInChildren<Camera>());
            dlv.FullscreenPreviewBroad.GetComponentInChildren<CameraRemoteController>()
                .SetTargetCamera(_ssc.SelectedCam.transform.GetComponentInChildren<Camera>());
        }
        // Runs for both states, so false only hides the board and leaves its texture and targets
        // as they were.
        dlv.FullscreenPreviewBroad.gameObject.SetActive(state);
    }
}
