/*
 * Plays a one-shot tap marker: iTween scales the Image to 4 over 0.8 s and then destroys the
 * object, while FadeTo and the updateColor callback lower its alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointEffect: MonoBehaviour {
    private Image image;
    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        iTween.ScaleTo(gameObject, iTween.Hash("x", 4, "y", 4, "time", 0.8f, "oncomplete", "waitToRemove", "oncompletetarget", gameObject));
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.25f, "to", 0f, "time", 1, "onupdate", "updateColor"));
    }

    /// <summary>
    /// Receives the tweened 0.25-to-0 value as the Image alpha.
    /// </summary>
    public void updateColor(float val)
    {
        Color c = image.color;
        c.a = val;
        GetComponent<Image>().color = c;
    }
    public void waitToRemove()
    {
        Destroy(gameObject);
    }

}
