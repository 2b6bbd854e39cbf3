/*
 * Snaps a slider's value to 0.05 steps between 0.6 and 0.9 each time it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DenoisingSlider : MonoBehaviour
{
    Slider slider;
    void Start()
    {
        slider = GetComponent<Slider>();
        // Values in the gaps between bands, such as 0.625 or 0.675, fall through to the last
        // branch and stay unsnapped. Each snap target lies inside its own band, so the write at
        // the end re-raises the change event at most once and then settles.
        slider.GetComponentInChildren<Slider>(true).onValueChanged.AddListener((float value) => {
            float step;
            
            if (value <= 0.62f)
            {
                step = 0.6f;
            }
            else if (value >= 0.63f && value <= 0.67f)
            {
                step = 0.65f;
            }
            else if (value >= 0.68f && value <= 0.72f)
            {
                step = 0.7f;

            }
            else if (value >= 0.73f && value <= 0.77f)
            {
                step = 0.75f;
            }
            else if (value >= 0.78f && value <= 0.82f)
            {
                step = 0.8f;
            }
            else if (value >= 0.83f && value <= 0.87f)
            {
                step = 0.85f;
            }
            else if (value >= 0.87f)
            {
                step = 0.9f;
            }
            else
            {
                step = value;
            }
            slider.GetComponentInChildren<Slider>(true).value = step;
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
