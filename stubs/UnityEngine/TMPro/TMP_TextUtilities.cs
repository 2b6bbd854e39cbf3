// Stand-in for TextMesh Pro's TMP_TextUtilities: link hit-testing without text layout.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The index of the link under the point, or -1. The stand-in lays out no text, so a point counts as on the
        /// text's first link whenever the text has one (a click on the text is taken to hit its link).
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
            => text != null && text.textInfo.linkCount > 0 ? 0 : -1;
    }
}
