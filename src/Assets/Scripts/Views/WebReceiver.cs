/*
 * Keeps a launch parameter as the user token only when it is longer than 200 characters.
 */
using UnityEngine;

public class WebReceiver : MonoBehaviour
{
    public void WebLaunch(string para)
    {
        if (para.Length > 200)
        {
            AppConfig.UserToken = para;
        }
    }
}
