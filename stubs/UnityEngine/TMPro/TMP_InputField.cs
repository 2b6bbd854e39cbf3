// Stand-in for TextMesh Pro's TMP_InputField: text with the input field's character rules and events; the input script types into it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>The input script's `type` replaces the text as a user would and leaves the field: onValueChanged, then onEndEdit.</summary>
    public class TMP_InputField : Selectable, IPointerClickHandler, IScriptTextInput
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string _text = "";
        TMP_Text _textComponent;
        Graphic _placeholderGraphic;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public bool isFocused { get; private set; }
        /// <summary>Shows the text (stars for a password); may be null, as nothing wires it on a placeholder.</summary>
        public TMP_Text textComponent { get => _textComponent; set { _textComponent = value; Show(); } }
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
            if (_textComponent != null) _textComponent.text = contentType == ContentType.Password ? new string('*', _text.Length) : _text;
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
    }
}
