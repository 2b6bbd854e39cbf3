/*
 * Pulses the alpha of the Image on this object between 0.1 and 0.5. It also offers helpers that
 * show the object, or hide or destroy it after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageShiningEffect : MonoBehaviour
{
    Image image;
    bool run = false, adding = false;


    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        adding = true;
    }

    // Update is called once per frame
    void Update()
    {
        Color color = image.color;
        float currentalpha = image.color.a;
        if (adding == true) /*Increase alpha*/
        {
            // At 0.008 per frame, a sweep from 0.1 to 0.5 takes 50 frames, so the pulse speed
            // follows the frame rate.
            currentalpha += 0.008f;
            if (currentalpha >= 0.5f)
                currentalpha = 0.5f;
        }
        else /*Decrease alpha*/
        {
            currentalpha -= 0.008f;
            if (currentalpha <= 0.1f)
                currentalpha = 0.1f;
        }

        color.a = currentalpha;
        image.color = color;

        if (image.color.a >= 0.5f)
            adding = false;
        else if (image.color.a <= 0.1f)
            adding = true;
    }

    public void SetShine(bool run)
    {
        this.run = run;
    }

    public void ActiveObject()
    {
        gameObject.SetActive(true);
    }


    /// <summary>
    /// These coroutines run only when started with StartCoroutine; this one destroys the object
    /// after two seconds.
    /// </summary>
    public IEnumerator WaitToDelete()
    {
        yield return new WaitForSeconds(2f);
        Destroy(this.gameObject);
    }

    public IEnumerator WaitToInactive()
    {
        yield return new WaitForSeconds(4f);
        this.gameObject.SetActive(false);
    }
}
