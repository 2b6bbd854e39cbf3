// Stand-in for the SK File Browser WebGL plugin (SK.FileBrowserWebGL): the drop zone component and the dropped file's info (plain).
using UnityEngine;

namespace SK.FileBrowserWebGL
{
    /// <summary>Marks a UI element on which the browser page lets files be dropped; there is no browser page here.</summary>
    public class SK_Dropzone : MonoBehaviour
    {
    }
}

namespace SK.FileBrowserWebGL.Models
{
    /// <summary>Describes a file the page handed over (only passed around by the code).</summary>
    public class FileInfo
    {
    }
}
