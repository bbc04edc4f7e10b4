// Stand-in for the engine's events and UI: UnityAction, UnityEvent, UIBehaviour, Graphic, Image, Button, GridLayoutGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase {
        List<Delegate> _calls = new List<Delegate>();

        protected void Add(Delegate call) {
            _calls.Add(call);
        }

        // Listeners added while invoking wait for the next Invoke.
        protected Delegate[] Calls() {
            return _calls.ToArray();
        }

        public void RemoveAllListeners() {
            _calls.Clear();
        }

        // A copy for a cloned object, its listeners passed through map.
        internal UnityEventBase Clone(Func<Delegate, Delegate> map) {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy._calls = _calls.ConvertAll(c => map(c));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) {
            Add(call);
        }

        public void Invoke() {
            foreach (Delegate call in Calls()) ((UnityAction)call)();
        }
    }
}

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour {
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    // Something drawn on screen, in a colour.
    public class Graphic : UIBehaviour {
        public Color color = Color.white;
    }

    public class Image : Graphic {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class GridLayoutGroup : UIBehaviour {
        public int constraintCount = 2;
    }
}
