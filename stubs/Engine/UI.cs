// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events), written from the callers in src/.
// Nothing is drawn; the components keep their state, and a pointer click on a Button/Toggle acts as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0> {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        string _text = "";
        public string text {
            get { return _text; }
            set {
                if (_text == value) return;
                _text = value;
                EngineHost.TextChanged?.Invoke(this, value);
            }
        }
    }

    public class Image : MaskableGraphic {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer click on an active, enabled Button fires onClick in this stub, unlike Unity,
        /// which also requires the left button and an interactable Button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool _isOn;
        public bool isOn {
            get { return _isOn; }
            set {
                if (_isOn == value) return;
                _isOn = value;
                if (value && group != null)
                    foreach (Toggle t in group.GetComponentsInChildren<Toggle>()) if (t != this && t.group == group) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && !(isOn && group != null)) isOn = !isOn; }
    }

    /// <summary>Its toggles are on one at a time, and a tap on the one that is on leaves it on.</summary>
    public class ToggleGroup : UIBehaviour { }

    public class InputField : Selectable {
        public string text = "";
    }
}
