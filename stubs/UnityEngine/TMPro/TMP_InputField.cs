// Stand-in for TextMesh Pro's TMP_InputField: text with the input field's character rules and events; the input script types into it.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>The input script's `type` replaces the text as a user would and leaves the field: onValueChanged, then onEndEdit (all in InputFieldBase, shared with UI's InputField).</summary>
    public class TMP_InputField : InputFieldBase<TMP_Text>
    {
        internal override void ShowText(TMP_Text textComponent, string shown) => textComponent.text = shown;
    }
}
