// Stand-in for the Unity engine's UI (UnityEngine.UI, .EventSystems, .Events), not the real engine: the widgets keep
// their state; a Button is pressed by the player's click, through its onClick as the inspector wired it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // listeners wired in the scene (as the inspector would): a target object, its method and arguments
        private List<KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>> persistent = new List<KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>>();

        public int GetPersistentEventCount() { return persistent.Count; }

        // Host: wires a public method of target, as a scene's UnityEvent would.
        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            persistent.Add(new KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>(target, new KeyValuePair<MethodInfo, object[]>(method, args)));
        }

        protected void InvokePersistent()
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.Key == null) continue;
                try
                {
                    call.Value.Key.Invoke(call.Key, call.Value.Value);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var call in persistent)
            {
                Object target = map.TryGetValue(call.Key, out Object mapped) ? mapped : call.Key;
                copy.persistent.Add(new KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>(target, call.Value));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        // removes the listeners added from code, not the ones wired in the scene (as Unity does)
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem currentSystem;

        public int pixelDragThreshold = 10;

        public static EventSystem current
        {
            get
            {
                if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
                return currentSystem;
            }
        }

        // UI is pressed with the player's click, never through a touch
        public bool IsPointerOverGameObject(int pointerId) { return false; }
        public bool IsPointerOverGameObject() { return false; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Host: a click, which Unity only lets through to an active, enabled and interactable button.
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}
