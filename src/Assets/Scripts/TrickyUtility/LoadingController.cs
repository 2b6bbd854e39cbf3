/*
 * Drives a loading screen's portrait and landscape progress text and bars. Start takes the view
 * from MyView and resets it through OnActive. InitProgress picks a message from the WebGLLoader's
 * project option and zeroes both layouts. SetDownloadProgress eases the shown value toward a third
 * of the reported progress.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static UnityEngine.Networking.UnityWebRequest;

public class LoadingController : Controller
{
    private LoadingView lv;
    private float smoothValue;
    private void Start() {
        base.Start();
        lv = (LoadingView)MyView;
        OnActive();
    }

    public void SetDownloadProgress(float value)
    {
        value = value / 3;
        // Closes part of the gap each call. At 60 fps that is about 8% (0.0167 × 5), so the
        // display lags the real value.
        smoothValue = Mathf.Lerp(smoothValue, value, Time.unscaledDeltaTime * 5);
        string t = (smoothValue * 100).ToString("F0");
        lv.ProgressValueText.text = t + "%";
        lv.BarValue.fillAmount = smoothValue;

        lv.ProgressValueText_land.text = t + "%";
        lv.BarValue_land.fillAmount = smoothValue;

        // This tests the divided value, so it only fires once the raw input reaches 2.7. It then
        // forces both layouts to 100%.
        if (value >= 0.9) {
            lv.ProgressValueText.text = "100%";
            lv.BarValue.fillAmount = 1;

            lv.ProgressValueText_land.text = "100%";
            lv.BarValue_land.fillAmount = 1;
        }
        
    }

    void InitProgress() {
        smoothValue = 0;
        if (GetComponent<WebGLLoader>().ProjectOption ==
            WebGLLoader.LoadOption.CityOneShatin) {
            lv.Message.text = "讀取場景中";
            lv.Message_land.text = "讀取場景中";
        }
        else {
            lv.Message.text = "Loading";
            lv.Message_land.text = "Loading";
        }
        lv.ProgressValueText.text = "0%";
        lv.BarValue.fillAmount = 0;

        lv.ProgressValueText_land.text = "0%";
        lv.BarValue_land.fillAmount = 0;
    }
    public override void OnActive() {
        InitProgress();
    }
}
