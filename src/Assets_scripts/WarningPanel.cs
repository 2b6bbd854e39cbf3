/*
 * Shows a server-maintenance warning window on demand and hides it when the close button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningPanel : MonoBehaviour
{
    Transform window;
    public Button CloseBtn;
    // Start is called before the first frame update
    void Start()
    {
        window = transform.Find("Container");
        CloseBtn.onClick.AddListener(delegate ()
        {
            window.gameObject.SetActive(false);
        });
    }

    public void triggerServerMaintenaceWarning()
    {
        // The window field is set in Start, so this needs Start to have run first.
        window.gameObject.SetActive(true);
    }
}
