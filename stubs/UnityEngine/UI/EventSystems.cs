// Stand-in for Unity's UnityEngine.EventSystems: event data, handler interfaces, ExecuteEvents and the EventSystem (UI raycasts only through a canvas's GraphicRaycaster).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }
    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem _system;
        public BaseEventData(EventSystem eventSystem) { _system = eventSystem; }
        /// <summary>
        /// Gives the event system passed to the constructor, unlike Unity, where this is the
        /// current BaseInputModule.
        /// </summary>
        public EventSystem currentInputModule => _system;
        /// <summary>
        /// A plain property in this stub, unlike Unity, where it reads and sets the event system's
        /// selected object.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed = 0, Released = 1, PressedAndReleased = 2, NotChanged = 3 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered { get; set; } = new List<GameObject>();
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module { get; set; }
        public float distance { get; set; }
        public float index { get; set; }
        public int depth { get; set; }
        public int sortingLayer { get; set; }
        public int sortingOrder { get; set; }
        public Vector3 worldPosition { get; set; }
        public Vector3 worldNormal { get; set; }
        public Vector2 screenPosition { get; set; }
        public int displayIndex { get; set; }
        /// <summary>
        /// Only the object is checked here, unlike Unity, which also requires a module.
        /// </summary>
        public bool isValid => gameObject != null;
        public void Clear() => this = default;
    }

    /// <summary>Base of the UI components; the engine calls these messages by name, so overrides run.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    /// <summary>The scene's event system. RaycastAll asks the scene's active raycasters (a canvas's GraphicRaycaster); with none
    /// (placeholder canvases have none) it finds nothing, so taps reach the 3D scene.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current { get => _current != null ? _current : null; set => _current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true while SetSelectedGameObject
        /// runs.
        /// </summary>
        public bool alreadySelecting => false;
        protected override void OnEnable() { if (_current == null) _current = this; }
        protected override void OnDisable() { if (_current == this) _current = null; }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Results stay in the order the raycasters add them, unlike Unity, which sorts them,
            // so hits[0] here may not be the front-most hit.
            foreach (var r in FindObjectsOfType<BaseRaycaster>()) if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
        }
        // the input module's part for the mouse: the UI under a press gets pointer down, then (once it moves) begin drag and drags
        // while held, then pointer up and end drag
        PointerEventData _press;
        /// <summary>
        /// Only the left mouse button is handled here, and no click, enter, exit, scroll or
        /// selection events are sent, unlike Unity's input modules.
        /// </summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var data = new PointerEventData(this) { position = Input.mousePosition, pressPosition = Input.mousePosition };
                var hits = new List<RaycastResult>();
                RaycastAll(data, hits);
                if (hits.Count == 0) return;
                data.pointerCurrentRaycast = data.pointerPressRaycast = hits[0];
                data.pointerPress = ExecuteEvents.ExecuteHierarchy(hits[0].gameObject, data, ExecuteEvents.pointerDownHandler) ?? hits[0].gameObject;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hits[0].gameObject);
                _press = data;
            }
            else if (_press != null)
            {
                _press.delta = (Vector2)Input.mousePosition - _press.position;
                _press.position = Input.mousePosition;
                if (Input.GetMouseButton(0))
                {
                    // Any movement starts a drag and pixelDragThreshold is ignored, unlike Unity.
                    if (_press.delta == Vector2.zero) return;
                    if (!_press.dragging) { _press.dragging = true; ExecuteEvents.Execute(_press.pointerDrag, _press, ExecuteEvents.beginDragHandler); }
                    ExecuteEvents.Execute(_press.pointerDrag, _press, ExecuteEvents.dragHandler);
                }
                else
                {
                    // No pointer click or drop event is sent on release, unlike Unity.
                    ExecuteEvents.ExecuteHierarchy(_press.pointerPress, _press, ExecuteEvents.pointerUpHandler);
                    if (_press.dragging) ExecuteEvents.Execute(_press.pointerDrag, _press, ExecuteEvents.endDragHandler);
                    _press = null;
                }
            }
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the pointer is over a UI
        /// object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        /// <summary>Moves the selection: the old object gets OnDeselect, the new one OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (currentSelectedGameObject == selected) return;
            var old = currentSelectedGameObject;
            // The selection changes before OnDeselect runs, so the old object already sees the new
            // selection, unlike Unity, which sends OnDeselect first.
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
        public static EventFunction<IScrollHandler> scrollHandler => (h, e) => h.OnScroll((PointerEventData)e);
        public static EventFunction<ISubmitHandler> submitHandler => (h, e) => h.OnSubmit(e);
        public static EventFunction<ISelectHandler> selectHandler => (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, e) => h.OnDeselect(e);

        /// <summary>Sends the event to every enabled handler on the object; returns whether one handled it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    any = true;
                    try { functor(h, eventData); } catch (Exception ex) { Debug.LogException(ex); }
                }
            return any;
        }
        /// <summary>Sends the event to the first object up the hierarchy that handles it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        /// <summary>
        /// Any component of type T counts here, enabled or not, unlike Unity, which counts only
        /// components that are active and enabled.
        /// </summary>
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => go != null && go.GetComponent<T>() != null;
    }
}
