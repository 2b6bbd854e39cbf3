// Stand-in for Unity's UnityEngine.UI selectables: Selectable, Button, Toggle, ToggleGroup and Slider with Unity's events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the controls a user can operate; the input script prints `interactable=False` when it is off.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler, IScriptDescribed
    {
        bool _interactable = true;
        public bool interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value) return;
                _interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable() => _interactable;

        /// <summary>Makes this the selected object (the event system sends OnSelect).</summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
            else OnSelect(new BaseEventData(null));
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        /// <summary>A press selects the control, as Unity's does.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject, eventData);
        }

        string IScriptDescribed.ScriptDescribe()
        {
            var own = Describe();
            var state = IsInteractable() ? null : "interactable=False";
            return own == null ? state : state == null ? own : own + " " + state;
        }
        internal virtual string Describe() => null;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click fires onClick, only while the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        // The stand-in starts off (Unity's component default is on; a scene sets its own): nothing is chosen until the code or the user chooses it.
        bool _isOn;
        ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => _group;
            set { SetGroup(value); }
        }

        public bool isOn { get => _isOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive())
            {
                // in a group, the last toggle on stays on unless the group allows switching off
                if (_isOn || (!_group.allowSwitchOff && !_group.AnyTogglesOn()))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this, notify);
                }
            }
            if (notify) onValueChanged.Invoke(_isOn);
        }

        void SetGroup(ToggleGroup g)
        {
            if (_group != null) _group.UnregisterToggle(this);
            _group = g;
            if (g != null && IsActive())
            {
                g.RegisterToggle(this);
                if (_isOn) g.NotifyToggleOn(this);
            }
        }

        protected override void OnEnable()
        {
            if (_group != null)
            {
                _group.RegisterToggle(this);
                if (_isOn) _group.NotifyToggleOn(this);
            }
        }
        protected override void OnDisable()
        {
            if (_group != null) _group.UnregisterToggle(this);
        }

        /// <summary>A left click flips the toggle, while it is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal override string Describe() => "isOn=" + _isOn;
    }

    /// <summary>Keeps at most one of its toggles on; with allowSwitchOff off, one stays on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> _toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        /// <summary>A clone keeps only the toggles that name it as their group.</summary>
        protected override void Awake() => _toggles.RemoveAll(t => t == null || t.group != this);
        protected override void Start() => EnsureValidState();
        protected override void OnEnable() => EnsureValidState();

        public void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => _toggles.Remove(toggle);

        /// <summary>Turns the other toggles off after one was turned on.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !_toggles.Contains(toggle))
                throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
            foreach (var t in _toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => _toggles.Any(t => t != null && t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => _toggles.Where(t => t != null && t.isOn);
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in _toggles.ToArray())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = keep;
        }

        /// <summary>Without switch-off, one toggle is on (the first); never more than one.</summary>
        public void EnsureValidState()
        {
            _toggles.RemoveAll(t => t == null);
            if (!allowSwitchOff && !AnyTogglesOn() && _toggles.Count != 0) _toggles[0].isOn = true;
            if (ActiveToggles().Count() > 1) NotifyToggleOn(GetFirstActiveToggle());
        }
    }

    public class Slider : Selectable, IScriptSlidable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float _min, _max = 1f, _value;
        bool _whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => _min; set { if (_min == value) return; _min = value; Set(_value, true); } }
        public float maxValue { get => _max; set { if (_max == value) return; _max = value; Set(_value, true); } }
        public bool wholeNumbers { get => _whole; set { if (_whole == value) return; _whole = value; Set(_value, true); } }
        public virtual float value { get => _whole ? Mathf.Round(_value) : _value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(_min, _max) ? 0f : Mathf.InverseLerp(_min, _max, value);
            set => this.value = Mathf.Lerp(_min, _max, value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        /// <summary>Clamps (and rounds, for whole numbers) the value; fires onValueChanged when it changed.</summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
            if (_whole) v = Mathf.Round(v);
            if (_value == v) return;
            _value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        void IScriptSlidable.ScriptSlide(float v)
        {
            if (!IsInteractable()) { InputScript.Output.WriteLine($"input: {name} is not interactable"); return; }
            value = v;
        }
        internal override string Describe() => "value=" + Graphic.Num(value);
    }
}
