/*
 * Fades a child Text in and then out once on Start, while its Image never blocks clicks; both
 * fades share one colour field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeEffect : MonoBehaviour
{
    public Text titleText;
    Color color;

    Image Block;

    // Start is called before the first frame update
    void Start()
    {
        titleText = transform.GetComponentInChildren<Text>();
        Block = GetComponent<Image>();
        color = titleText.color;
        color.a = 0;
        titleText.color = color;
        // Turning off raycastTarget lets clicks pass through the overlay image.
        Block.raycastTarget = false;

        FadeInAndOut();
    }

    public void FadeInAndOut()
    {
        color.a = 0;
        titleText.color = color;
        StartCoroutine(FadeInAni(true));
    }

    /// <summary>
    /// Alpha rises by 0.02 per step with a wait of at least 0.01 s each, so a fade takes about 50
    /// steps; after the loop it is snapped to exactly 1 to drop float drift.
    /// </summary>
    IEnumerator FadeInAni(bool AndOut = false)
    {
        color.a = 0;
        titleText.color = color;

        while (color.a < 1.0f)
        {
            color.a += 0.02f;
            titleText.color = color;
            yield return new WaitForSeconds(0.01f);
        }
        color.a = 1;
        titleText.color = color;
        if (AndOut)
        {
            StartCoroutine(FadeOutAni());
        }
    }

    IEnumerator FadeOutAni()
    {
        color.a = 1;
        titleText.color = color;
        while (color.a > 0.0f)
        {
            color.a -= 0.02f;
            titleText.color = color;
            yield return new WaitForSeconds(0.01f);
        }
        color.a = 0;
        titleText.color = color;
    }

}
