// Stand-in for the In-App Browser plugin (static class InAppBrowser, InAppBrowserBridge): opening a page prints it like
// Application.OpenURL and loads it through the web stack; the page the browser ends on (after its redirects) posts its text
// to the scene's InAppBrowserBridge.onJSCallback, as a page script's message would.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public static class InAppBrowser
{
    /// <summary>Whether the stand-in browser has a page open.</summary>
    public static bool IsOpen { get; private set; }

    /// <summary>Opens the page in the device's browser: prints "OpenURL: &lt;url&gt;" to stdout, then loads it.</summary>
    public static void OpenURL(string URL)
    {
        IsOpen = true;
        Application.OpenURL(URL);
        var www = UnityWebRequest.Get(URL);
        www.SendWebRequest().completed += _ =>
        {
            var bridge = UnityEngine.Object.FindObjectOfType<InAppBrowserBridge>();
            if (IsOpen && bridge != null && www.result == UnityWebRequest.Result.Success) bridge.onJSCallback.Invoke(www.downloadHandler.text);
        };
    }

    public static void CloseBrowser() => IsOpen = false;
}

/// <summary>The scene object that receives the browser's messages (wired in the scene to the view that handles them).</summary>
public class InAppBrowserBridge : MonoBehaviour
{
    [Serializable] public class BrowserJSCallbackEvent : UnityEvent<string> { }
    public BrowserJSCallbackEvent onJSCallback = new BrowserJSCallbackEvent();
}
