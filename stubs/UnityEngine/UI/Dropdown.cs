// Stand-in for Unity's UnityEngine.UI.Dropdown: options, value (clamped, onValueChanged on change) and the shown caption; no list pops up.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The input script's `select` picks an option as a user would; `print` shows `value=N "caption"`.</summary>
    public class Dropdown : Selectable, IPointerClickHandler, IScriptSelectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> _options = new List<OptionData>();
        int _value;

        /// <summary>Shows the chosen option's text; may be null, as nothing wires it on a placeholder.</summary>
        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => _options; set { _options = value ?? new List<OptionData>(); RefreshShownValue(); } }

        public int value { get => _value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        /// <summary>As Unity's: ignored while there are no options; otherwise clamped, shown, and announced.</summary>
        void Set(int input, bool sendCallback)
        {
            if (input == _value || _options.Count == 0) return;
            _value = Mathf.Clamp(input, 0, _options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(_value);
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = _value < _options.Count ? _options[_value].text ?? "" : "";
        }

        public void AddOptions(List<OptionData> options) { _options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) _options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (var s in options) _options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        protected override void Start() => RefreshShownValue();

        /// <summary>The list would open and close; the stand-in draws none.</summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }

        void IScriptSelectable.ScriptSelect(int index)
        {
            if (!IsInteractable()) { InputScript.Output.WriteLine($"input: {name} is not interactable"); return; }
            if (index < 0 || index >= _options.Count) { InputScript.Output.WriteLine($"input: {name} has no option {index} ({_options.Count} options)"); return; }
            value = index;
        }

        internal override string Describe() => "value=" + _value + " " + Graphic.Quote(_value < _options.Count ? _options[_value].text : "");
    }
}
