// Stand-in for the In-App Browser plugin (static class InAppBrowser): opening a page prints it like Application.OpenURL.
using UnityEngine;

public static class InAppBrowser
{
    /// <summary>Whether the stand-in browser has a page open.</summary>
    public static bool IsOpen { get; private set; }

    /// <summary>Opens the page in the device's browser: prints "OpenURL: &lt;url&gt;" to stdout.</summary>
    public static void OpenURL(string URL)
    {
        IsOpen = true;
        Application.OpenURL(URL);
    }

    public static void CloseBrowser() => IsOpen = false;
}
