/*
 * Keeps a static reference to itself across scene loads, picks a device type, and switches to the
 * pad layout when opening the AI panel. It then either hands an AI request to the WebPelbeRo
 * inside that layout or resets the panel's fields.
 */
using UnityEngine;

public class MainUIController : MonoBehaviour{
    public static MainUIController AIInstance;

    public GameObject PhoneLayout;
    public GameObject PadLayout;

    public static _DeviceType DeviceType; 

    public enum _DeviceType{ Pad,Phone,PC}
    void Start(){
        AIInstance = this;
        // Keeps this object and both layouts alive across scene changes, so AIInstance stays valid
        // after a load.
        DontDestroyOnLoad(gameObject);
        
        if(Camera.main.aspect >= 1.7){
            DeviceType = _DeviceType.Phone;
            var rt = PadLayout.transform.Find("PelbeRo").GetComponent<RectTransform>();
        }else{
            DeviceType = _DeviceType.Pad;
        }

        DeviceType = _DeviceType.Pad;


    }
    
    /// <summary>
    /// Always shows PadLayout and hides PhoneLayout. When isAINow is false, the texture argument is
    /// ignored and the panel's flags and prompt go back to their defaults.
    /// </summary>
    public void ActiveAIPanel(bool isAINow = false, Texture2D imgString = null, bool CanSeeWindow = false, bool CanSeeDoor = false, string additionPrompt = ""){
        PadLayout.SetActive(true);
        PhoneLayout.SetActive(false);

        var ui = PadLayout.GetComponentInChildren<WebPelbeRo>();
        if(isAINow ){
           ui.AINow(imgString, CanSeeWindow, CanSeeDoor, additionPrompt);
        }else{
           ui.isAINow = false;
           ui.CanSeeWindow = false;
            ui.CanSeeDoor = false;
            ui.additionPrompt = "";
        }
    }
}
