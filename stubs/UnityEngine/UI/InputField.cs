// Stand-in for Unity's UnityEngine.UI.InputField: text with Unity's character rules and events; the input script types into it.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>What InputField and TMP_InputField share (TText shows the text). The input script's `type` replaces the text as a user would and leaves the field: onValueChanged, then onEndEdit.</summary>
    public abstract class InputFieldBase<TText> : Selectable, IPointerClickHandler, IScriptTextInput where TText : Graphic
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string _text = "";
        TText _textComponent;
        Graphic _placeholderGraphic;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public bool isFocused { get; private set; }
        /// <summary>Shows the text (stars for a password); may be null, as nothing wires it on a placeholder.</summary>
        public TText textComponent { get => _textComponent; set { _textComponent = value; Show(); } }
        /// <summary>Enabled while the text is empty; may be null.</summary>
        public Graphic placeholder { get => _placeholderGraphic; set { _placeholderGraphic = value; Show(); } }

        /// <summary>Setting it applies the content type's rules and the limit, and fires onValueChanged if it changed.</summary>
        public string text
        {
            get => _text;
            set
            {
                var v = TextRules.Clean(value ?? "", characterLimit, TextRules.For((int)contentType));
                if (_text == v) return;
                _text = v;
                Show();
                onValueChanged.Invoke(_text);
            }
        }

        void Show()
        {
            if (_textComponent != null) ShowText(_textComponent, contentType == ContentType.Password ? new string('*', _text.Length) : _text);
            if (_placeholderGraphic != null) _placeholderGraphic.enabled = _text.Length == 0;
        }
        protected override void OnEnable() => Show();

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable()) isFocused = true;
        }
        /// <summary>Leaves the field: onEndEdit fires with the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        void IScriptTextInput.ScriptType(string typed)
        {
            if (!IsInteractable()) { InputScript.Output.WriteLine($"input: {name} is not interactable"); return; }
            Select();
            ActivateInputField();
            text = typed;
            TextRules.LeaveField(gameObject);
            DeactivateInputField();
        }

        internal override string Describe() => "text=" + Graphic.Quote(_text);
        internal abstract void ShowText(TText textComponent, string shown);
    }

    /// <summary>The input script's `type` replaces the text as a user would and leaves the field: onValueChanged, then onEndEdit.</summary>
    public class InputField : InputFieldBase<Text>
    {
        internal override void ShowText(Text textComponent, string shown) => textComponent.text = shown;
    }

    /// <summary>The character rules that input fields apply to entered text (shared with TMP_InputField, whose content types have the same numbers).</summary>
    internal static class TextRules
    {
        internal enum Validation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress, Digit }
        const string EmailSpecials = "!#$%&'*+-/=?^_`{|}~.@";

        internal static Validation For(int contentType)
        {
            switch (contentType)
            {
                case 2: return Validation.Integer;
                case 3: return Validation.Decimal;
                case 4: return Validation.Alphanumeric;
                case 5: return Validation.Name;
                case 6: return Validation.EmailAddress;
                case 8: return Validation.Digit;
                default: return Validation.None;
            }
        }

        /// <summary>Drops what a user could not enter: characters the content type refuses and anything past the limit.</summary>
        internal static string Clean(string value, int limit, Validation validation)
        {
            value = value.Replace("\0", "");
            if (validation != Validation.None)
            {
                var sb = new StringBuilder();
                foreach (var ch in value)
                    if (Accepts(sb.ToString(), ch, validation)) sb.Append(ch);
                value = sb.ToString();
            }
            if (limit > 0 && value.Length > limit) value = value.Substring(0, limit);
            return value;
        }

        static bool Accepts(string s, char ch, Validation v)
        {
            bool digit = ch >= '0' && ch <= '9';
            switch (v)
            {
                case Validation.Digit: return digit;
                case Validation.Integer: return digit || ch == '-' && s.Length == 0;
                case Validation.Decimal: return digit || ch == '-' && s.Length == 0 || (ch == '.' || ch == ',') && s.IndexOf('.') < 0 && s.IndexOf(',') < 0;
                case Validation.Alphanumeric: return ch < 128 && char.IsLetterOrDigit(ch);
                case Validation.Name: return char.IsLetter(ch) || ch == ' ' && s.Length > 0 && !s.EndsWith(" ") || ch == '\'' && s.IndexOf('\'') < 0;
                case Validation.EmailAddress: return ch < 128 && char.IsLetterOrDigit(ch) || EmailSpecials.IndexOf(ch) >= 0 && !(ch == '@' && s.IndexOf('@') >= 0) && !(ch == '.' && s.EndsWith("."));
                default: return true;
            }
        }

        /// <summary>Moves the event system's selection off the field, as a user leaving it (it gets OnDeselect).</summary>
        internal static void LeaveField(GameObject field)
        {
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == field) es.SetSelectedGameObject(null);
        }
    }
}
