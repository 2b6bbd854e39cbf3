/*
 * Animates this image from its current place and size toward the screen centre, then fades it and
 * destroys it. Start drives the default path with iTween: a 3-second move and scale, whose
 * completion callback sets the flag Update uses to fade the colour. StartTransition is a separate
 * coroutine path that reuses the per-step values Start prepared. It moves and widens the rect in
 * twentieths, then fades the alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagicTransition : MonoBehaviour
{
    AspectRatioFitter ratioFitter;
    RectTransform rectTransform;
    RawImage image;
    Color color;

    public float distancex;
    public float distancey;
    public float scalediff;
    public float nowwidth;
    public float screenwidth;
    public float fadeSpeed = .7f;
    bool fadeStarting = false;

    // Start is called before the first frame update
    void Start()
    {
        ratioFitter = GetComponent<AspectRatioFitter>();
        ratioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        ratioFitter.aspectRatio = 1;
        ratioFitter.enabled = true;
        rectTransform = GetComponent<RectTransform>();
        nowwidth = rectTransform.sizeDelta.x;
        screenwidth = Screen.width / 2f;
        distancex = this.transform.position.x - Screen.width / 2;
        distancey = this.transform.position.y - Screen.height / 2;
        scalediff = screenwidth - nowwidth;
        distancex /= 20f;
        distancey /= 20f;
        scalediff /= 20f;
        image = GetComponent<RawImage>();

        color = image.color;
        float screenscale;
        // The target scale makes the width reach half the screen: a 200-wide image on a 1920-pixel
        // screen gives 960 / 200 = 4.8.
        screenscale = (Screen.width / 2f) / nowwidth; 
        iTween.MoveTo(gameObject, new Vector3(Screen.width / 2, Screen.height / 2, 2), 3);
        Hashtable ht = iTween.Hash("name", "name", "x", screenscale, "y", screenscale, "z", screenscale, "time", 3f,
                "oncompletetarget", this.gameObject, "oncomplete", "StartColorTransition");
        iTween.ScaleTo(gameObject, ht);
    }


    void StartColorTransition()
    {
        fadeStarting = true;
    }

    public void StartTransition()
    {
        StartCoroutine(StartTransitionThread());
    }
    IEnumerator StartTransitionThread()
    {


        // Each step adds one twentieth of the width gap and moves one twentieth of the offset, so
        // from Start's values the image reaches the centre in about 20 steps of 0.03 s.
        while (nowwidth < screenwidth)
        {
            nowwidth += scalediff;
            Vector2 s = rectTransform.sizeDelta;
            s.x = nowwidth;
            Vector3 v = rectTransform.position;


            v.x -= distancex;
            v.y -= distancey;
            rectTransform.position = v;
            rectTransform.sizeDelta = s;
            yield return new WaitForSecondsRealtime(0.03f);
        }

        while (color.a > 0f)
        {
            // At 0.045 per step, a fully opaque colour becomes clear in 23 steps.
            color.a -= 0.045f;
            image.color = color;
            yield return new WaitForSecondsRealtime(0.03f);
        }
        DestroyImmediate(gameObject);
    }
    // Update is called once per frame
    void Update()
    {
        if (fadeStarting)
        {
            FadeToClear();

            if (image.color.a < 0.1f)
            {
                image.color = Color.clear;
                fadeStarting = false;
                DestroyImmediate(gameObject);
            }
        }
    }

    void FadeToClear()
    {
        image.color = Color.Lerp(image.color, Color.clear, fadeSpeed * Time.deltaTime);
    }
}
