/*
 * Makes a UI Image pulse by moving its alpha between 0.1 and 0.6 in steps of 0.01 each frame,
 * reversing direction at either limit. SetShine pauses or resumes the pulse, and the two
 * coroutines deactivate or destroy the object after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShiningEffect : MonoBehaviour
{
    private Material[] materials;
    bool adding = false;
    bool run = true;

    void Start()
    {
        adding = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!run)
        {
            return;
        }

        Color color = gameObject.GetComponent<Image>().color;

        float tempVal = color.a;

        // The step is per frame, not per second, so one sweep from 0.1 to 0.6 takes 50 frames and
        // runs faster at higher frame rates.
        if (adding)
        {
            tempVal += 0.01f;
            if (tempVal >= 0.6f)
            {
                tempVal = 0.6f;
            }
        }
        else
        {
            tempVal -= 0.01f;
            if (tempVal <= 0.1f)
            {
                tempVal = 0.1f;
            }
        }

        color.a = tempVal;

        gameObject.GetComponent<Image>().color = color;

        // The direction flips only once the alpha reaches a clamped limit, so the pulse runs back
        // and forth between 0.1 and 0.6.
        if (color.a >= 0.6f)
        {
            adding = false;
        }
        else if (color.a <= 0.1f)
        {
            adding = true;
        }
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
    /// Must be started with StartCoroutine; calling it directly only creates the iterator and does
    /// nothing.
    /// </summary>
    public IEnumerator WaitToDelete()
    {
        yield return new WaitForSeconds(2);

        Destroy(gameObject);
    }

    public IEnumerator WaitToInactive()
    {
        yield return new WaitForSeconds(2);

        gameObject.SetActive(false);
    }
}
