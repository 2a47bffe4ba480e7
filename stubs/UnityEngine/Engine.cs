// Stand-in for the Unity engine (UnityEngine), not the real engine: the host side that runs frames.
// The player (and the tests) build a scene with callbacks held back, then run Step() at a fixed frame time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 0.02f;
        // Builds the named scene's objects; set by the player.
        public static Action<string> SceneBuilder;
        public static long FrameCount;

        private static List<GameObject> objects = new List<GameObject>();
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static HashSet<GameObject> persistent = new HashSet<GameObject>();
        private static Dictionary<string, MethodInfo> callbacks = new Dictionary<string, MethodInfo>();
        private static string pendingScene;
        private static bool loading;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }
        public static string SceneName { get; private set; }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            persistent.Clear();
            pendingScene = null;
            loading = false;
            FrameCount = 0;
            Time.Reset();
            Application.systemLanguage = Application.OsLanguage();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            DG.Tweening.DOTween.Clear();
        }

        // Builds a scene now: destroys what is not persistent, builds with callbacks held back, then wakes it.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!persistent.Contains(Root(go))) DestroyNow(go);
            }
            SceneName = name;
            Time.timeSinceLevelLoad = 0f;
            loading = true;
            SceneBuilder(name);
            loading = false;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy && !go.destroyed) WakeObject(go);
            }
            ProcessDestroys();
        }

        public static void Step()
        {
            // Only Start, Update, coroutines, tweens, LateUpdate and OnGUI run in a frame here;
            // FixedUpdate and physics messages are never sent, unlike Unity.
            FrameCount++;
            Time.Advance(FrameTime);
            MonoBehaviour[] behaviours = LiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    object result = Call(mb, "Start");
                    if (result is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            foreach (MonoBehaviour mb in behaviours) CallIfLive(mb, "Update");
            StepCoroutines();
            DG.Tweening.DOTween.Tick(FrameTime);
            foreach (MonoBehaviour mb in behaviours) CallIfLive(mb, "LateUpdate");
            // OnGUI is called once per frame here, whereas Unity may call it several times per
            // frame, once per GUI event such as layout and repaint.
            foreach (MonoBehaviour mb in behaviours) CallIfLive(mb, "OnGUI");
            ProcessDestroys();
            Input.EndFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        private static MonoBehaviour[] LiveBehaviours()
        {
            return objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
        }

        private static void CallIfLive(MonoBehaviour mb, string method)
        {
            if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, method);
        }

        private static object Call(MonoBehaviour mb, string method)
        {
            Type type = mb.GetType();
            string key = type.FullName + ":" + method;
            MethodInfo info;
            if (!callbacks.TryGetValue(key, out info))
            {
                for (Type t = type; info == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                callbacks[key] = info;
            }
            if (info == null) return null;
            try
            {
                return info.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        // Takes a prefab out of the scene: it is kept as an asset, never woken, found or updated.
        public static void MakePrefab(GameObject go)
        {
            objects.Remove(go);
            go.isAsset = true;
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!loading && c is MonoBehaviour mb && c.gameObject.activeInHierarchy && !c.gameObject.isAsset) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }

        private static void WakeObject(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (go.activeInHierarchy && !mb.destroyed) Wake(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loading || go.isAsset) return;
            foreach (GameObject g in Hierarchy(go))
            {
                if (g != go && !g.active) continue;
                if (nowActive)
                {
                    WakeObject(g);
                }
                else
                {
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
                    {
                        if (mb.enabled) Call(mb, "OnDisable");
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool nowEnabled)
        {
            if (loading || mb.gameObject.isAsset) return;
            if (nowEnabled) Wake(mb);
            else Call(mb, "OnDisable");
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
            }
        }

        private static GameObject Root(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object makes its whole root persistent here, whereas Unity warns that
            // DontDestroyOnLoad only works for root GameObjects and leaves the child to be
            // destroyed on load.
            if (go != null) persistent.Add(Root(go));
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.Now + t));
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, double> pending in pendingDestroys.ToArray())
            {
                if (pending.Value > Time.Now + 1e-6) continue;
                pendingDestroys.Remove(pending);
                if (pending.Key is GameObject go) DestroyNow(go);
                else if (pending.Key is Component c && !(c is Transform))
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else pending.Key.destroyed = true;
            }
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.transform.parentTransform = null;
            MarkDestroyed(go);
        }

        /// <summary>
        /// Reset, LoadScene and Destroy all end here, and none of them sends OnDisable or
        /// OnDestroy, unlike Unity, which sends OnDisable to enabled scripts and OnDestroy to
        /// awoken ones before removing them.
        /// </summary>
        private static void MarkDestroyed(GameObject go)
        {
            foreach (GameObject g in Hierarchy(go).ToArray())
            {
                g.destroyed = true;
                objects.Remove(g);
                persistent.Remove(g);
                foreach (Component c in g.components) c.destroyed = true;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, startedFrame = FrameCount };
            co.routines.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (Object)owner || ReferenceEquals(co.owner, owner)) co.done = true;
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.startedFrame == FrameCount) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (Time.Now + 1e-6 < co.resumeAt) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.resumeAt = 0;
            while (!co.done && co.routines.Count > 0)
            {
                IEnumerator routine = co.routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.routines.Clear();
                }
                if (!more)
                {
                    if (co.routines.Count > 0) co.routines.Pop();
                    continue;
                }
                object current = routine.Current;
                if (current is WaitForSeconds wait) co.resumeAt = Time.Now + wait.seconds;
                else if (current is Coroutine other) co.waitFor = other;
                else if (current is IEnumerator nested)
                {
                    co.routines.Push(nested);
                    continue;
                }
                return;
            }
            co.done = true;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = loading;
            loading = true;
            GameObject clone = CloneObject(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            loading = wasLoading;
            if (!loading && clone.activeInHierarchy)
            {
                foreach (GameObject go in Hierarchy(clone))
                {
                    if (go.activeInHierarchy) WakeObject(go);
                }
            }
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Type[] rect = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            GameObject clone = new GameObject(source.name, rect);
            clone.tag = source.tag;
            clone.active = source.active;
            map[source] = clone;
            map[source.transform] = clone.transform;
            Transform t = clone.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform r) ((RectTransform)t).sizeDelta = r.sizeDelta;
            t.SetParent(parent, false);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CloneObject(child.gameObject, t, map);
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            foreach (FieldInfo field in InstanceFields(from.GetType()))
            {
                if (engineType || IsSerialized(field)) field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Events.UnityEventBase e) return e.Clone(map);
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Any other reference value, such as an instance of a [Serializable] class, is shared
            // between original and clone here, whereas Unity's Instantiate gives the clone its own
            // copy of such serialized fields.
            return value;
        }

        private static IEnumerable<FieldInfo> InstanceFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            // The field's type is not checked here, so a public field whose type Unity cannot
            // serialize, such as a Dictionary or a class without [Serializable], is still copied
            // on Instantiate, where Unity would leave the clone's own initial value.
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        // Unity's defaults for serialized fields the scene does not set: strings "", arrays empty, UnityEvents created.
        internal static void SetSerializedDefaults(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo field in InstanceFields(c.GetType()))
            {
                if (!IsSerialized(field) || field.GetValue(c) != null) continue;
                Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(c, "");
                else if (type.IsArray) field.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(type)) field.SetValue(c, Activator.CreateInstance(type));
            }
        }
    }
}
