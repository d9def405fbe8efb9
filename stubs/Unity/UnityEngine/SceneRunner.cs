// Stand-in for what the Unity player does around the scripts: loads a scene (a root component
// whose references are filled with blank objects, as the missing scene would have held them),
// calls the lifecycle messages, runs frames and coroutines, destroys at the end of a frame, and
// delivers clicks and the application messages. Used by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plays the part of the Unity player for the host and tests: Load builds a fresh scene, Start
    /// wakes it, and Frame or Wait then drive the lifecycle messages, coroutines and delayed
    /// destroys, all kept in static lists that the next Load clears. Messages are found by
    /// reflection, cached by type, name and parameter count, and an exception they throw is logged
    /// instead of passed on. Register, ComponentAdded, ActivityChanged and EnabledChanged take in
    /// new objects and state changes; the loading flag holds back waking until Start, and
    /// suppressFill holds back filling and waking while Load shares field objects or an object is
    /// copied. Keys, buttons and scroll set through PressKey and SetPointer are cleared at the end
    /// of the next frame.
    /// </summary>
    public static class SceneRunner
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool loading;
        static int suppressFill;
        static int fillDepth;

        /// <summary>Set once Application.Quit ran: the host ends.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Creates the scene's root object with the root component and fills the references of
        /// every component with blank objects. A field whose type is one of the root's components
        /// or of the components that the holders hold gets that one shared object. Nothing is
        /// awake until Start.
        /// </summary>
        public static T Load<T>(params Type[] holders) where T : MonoBehaviour
        {
            Reset();
            loading = true;
            suppressFill++;
            GameObject rootObject = new GameObject(typeof(T).Name);
            T root = rootObject.AddComponent<T>();
            List<Component> sharedOnes = new List<Component>();
            ShareFieldObjects(root, sharedOnes);
            foreach (Type holder in holders)
                ShareFieldObjects(shared[holder], sharedOnes);
            suppressFill--;
            Fill(root, rootObject);
            foreach (Component c in sharedOnes)
                Fill(c, c.gameObject);
            return root;
        }

        static void ShareFieldObjects(Component holder, List<Component> sharedOnes)
        {
            foreach (FieldInfo f in SerializedFields(holder.GetType()))
            {
                Type t = f.FieldType;
                if (!typeof(Component).IsAssignableFrom(t) || t.Assembly == typeof(Component).Assembly || t.IsAbstract) continue;
                if (!shared.ContainsKey(t))
                {
                    GameObject go = new GameObject(f.Name);
                    go.transform.SetParent(holder.transform, false);
                    shared[t] = go.AddComponent(t);
                    sharedOnes.Add(shared[t]);
                }
                if (ReferenceEquals(f.GetValue(holder), null)) f.SetValue(holder, shared[t]);
            }
        }

        /// <summary>Wakes the scene (every object before the root) and runs its first frame.</summary>
        public static void Start()
        {
            loading = false;
            MonoBehaviour root = behaviours.FirstOrDefault();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb != root && mb.gameObject.activeInHierarchy) Wake(mb);
            if (root != null) Wake(root);
            Frame();
        }

        /// <summary>A new scene: the objects of the last one are destroyed (OnDestroy runs on those
        /// that woke, as Unity unloads a scene).</summary>
        static void Reset()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            shared.Clear();
            QuitRequested = false;
            Time.timeValue = 0;
            ClearInput();
            PlayerPrefs.Reset();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (suppressFill > 0) return;
            Fill(c, c.gameObject);
            if (!loading && c is MonoBehaviour m && c.gameObject.activeInHierarchy) Wake(m);
        }

        /// <summary>While an object is copied, its components are neither filled nor woken.</summary>
        internal static void BeginCopy() { suppressFill++; }

        internal static void EndCopy() { suppressFill--; }

        internal static void WakeCopy(GameObject copy)
        {
            if (loading || !copy.activeInHierarchy) return;
            foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>())
                Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ActivityChanged(GameObject go, bool active)
        {
            if (loading || suppressFill > 0) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.gameObject.activeInHierarchy != active) continue;
                if (active) Wake(mb);
                else
                {
                    Sleep(mb);
                    StopCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (loading || suppressFill > 0) return;
            if (enabled) Wake(mb);
            else Sleep(mb);
        }

        #region Filling references with blank objects

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && t.GetConstructor(Instance, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>
        /// Every serialized reference that is null gets a blank child object named after the field,
        /// carrying the component; serializable plain classes get instances, arrays and lists stay
        /// as declared or empty.
        /// </summary>
        static void Fill(object target, GameObject owner)
        {
            if (fillDepth > 12) return;
            fillDepth++;
            try
            {
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    Type t = f.FieldType;
                    object value = f.GetValue(target);
                    if (t == typeof(GameObject) || t == typeof(Transform) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        if (!ReferenceEquals(value, null)) continue;
                        Component shareOne;
                        if (shared.TryGetValue(t, out shareOne)) { f.SetValue(target, shareOne); continue; }
                        GameObject child = new GameObject(f.Name);
                        child.transform.SetParent(owner.transform, false);
                        if (t == typeof(GameObject)) f.SetValue(target, child);
                        else if (t == typeof(Transform)) f.SetValue(target, child.transform);
                        else f.SetValue(target, child.AddComponent(t));
                    }
                    else if (t.IsArray && t.GetArrayRank() == 1)
                    {
                        if (value == null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                        else if (IsPlainSerializable(t.GetElementType()))
                            foreach (object element in (Array)value)
                                if (element != null) Fill(element, owner);
                    }
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (value == null) f.SetValue(target, Activator.CreateInstance(t));
                    }
                    else if (IsPlainSerializable(t))
                    {
                        if (value == null)
                        {
                            value = Activator.CreateInstance(t, true);
                            f.SetValue(target, value);
                        }
                        Fill(value, owner);
                    }
                }
            }
            finally { fillDepth--; }
        }

        #endregion

        #region Frames, messages and coroutines

        /// <summary>One frame: Start where due, FixedUpdate, Update, coroutines, LateUpdate, then
        /// the destroys that are due; game time advances by Time.deltaTime.</summary>
        public static void Frame()
        {
            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour mb in current)
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            // FixedUpdate runs exactly once per frame here, just before Update, while Unity runs
            // it on its own fixed time step, zero or more times per frame.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour mb in current)
                    if (Runs(mb) && mb.started) Call(mb, message);
            foreach (Coroutine co in coroutines.ToArray())
                Step(co);
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour mb in current)
                if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
            ClearInput();
            Time.timeValue += Time.deltaTime;
            foreach (var kv in pendingDestroys.ToArray())
                if (kv.Value <= Time.timeValue + 1e-4f)
                {
                    pendingDestroys.Remove(kv);
                    DestroyNow(kv.Key);
                }
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Wait(float seconds)
        {
            int count = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;
        }

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged, not thrown.</summary>
        static void Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg ? 1 : 0);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, withArg ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>SendMessage: the method with the argument if it takes one, else without.</summary>
        internal static void Invoke(MonoBehaviour mb, string name, object arg)
        {
            bool withArg = FindMethod(mb.GetType(), name, 1) != null && (arg != null || FindMethod(mb.GetType(), name, 0) == null);
            Call(mb, name, arg, withArg);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            object w = co.waitingFor;
            if (w is WaitForSeconds && Time.timeValue + 1e-4f < co.resumeAt) return;
            if (w is WWW www) www.Wait();
            if (w is Coroutine inner && !inner.done) return;
            Advance(co);
        }

        static void Advance(Coroutine co)
        {
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is WaitForSeconds wait) co.resumeAt = Time.timeValue + wait.seconds;
                co.waitingFor = current;
                return;
            }
            co.done = true;
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.timeValue + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyComponent(c);
                if (go.transform.parentValue is not null) go.transform.parentValue.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        #endregion

        #region The player's input and the application messages

        static void ClearInput()
        {
            Input.keysDown.Clear();
            Input.buttons.Clear();
            Input.touches.Clear();
            Input.axes.Clear();
        }

        /// <summary>That key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        /// <summary>Input for the next frame: pointer position, left button, scroll wheel.</summary>
        public static void SetPointer(Vector3 position, bool leftButton, float scroll = 0f)
        {
            Input.mouse = position;
            if (leftButton) Input.buttons.Add(0);
            if (scroll != 0f) Input.axes["Mouse ScrollWheel"] = scroll;
        }

        /// <summary>The first active object with that name, or whose path ends with it; or the
        /// one after as many such objects as skip says (copies of one prefab share a path).</summary>
        public static GameObject FindActive(string nameOrPath, int skip = 0)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy && (go.name == nameOrPath || nameOrPath.Contains("/") && ("/" + go.transform.GetPath()).EndsWith("/" + nameOrPath)))
                    if (skip-- == 0) return go;
            return null;
        }

        /// <summary>Every live object, in the order they were made.</summary>
        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

        /// <summary>Sends a message to every behaviour of the object, as NGUI's camera sends a tap.</summary>
        public static void Send(GameObject go, string message, object arg = null)
        {
            go.SendMessage(message, arg);
        }

        /// <summary>Sends a message to every running behaviour, as the player sends the
        /// application messages (OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                    Invoke(mb, message, arg);
        }

        /// <summary>OnApplicationQuit, the preferences written, and the host told to end.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        #endregion
    }
}
