/*
 * Shows a child object named On while the toggle is on and hides it while off, syncing once at
 * start and then on every change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ImageToggle : MonoBehaviour
{
    public Toggle toggle;
    public Transform OnImage;
    void Start()
    {
        toggle = GetComponent<Toggle>();
        // Without such a child, any OnImage assigned in the inspector is kept.
        if (transform.Find("On") != null) {
            OnImage = transform.Find("On");
        }

        toggle.onValueChanged.AddListener((bool value) =>
        {
            if (OnImage != null) {
                OnImage.gameObject.SetActive(value);
            }
        });


        if(OnImage != null) {
            OnImage.gameObject.SetActive(toggle.isOn);
            
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
