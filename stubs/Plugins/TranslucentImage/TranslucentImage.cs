// Stand-in for Le Tai's Translucent Image (LeTai.Asset.TranslucentImage): an Image whose blurred-background look is not drawn.
using UnityEngine.UI;

namespace LeTai.Asset.TranslucentImage
{
    /// <summary>An Image that would show the blurred scene behind it; here it is a plain Image (colour, sprite).</summary>
    public class TranslucentImage : Image
    {
    }
}
