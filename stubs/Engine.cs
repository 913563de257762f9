// The host side of the Unity stand-in: what Unity itself would do around the scripts. It keeps the
// objects of the scene, runs the lifecycle and the coroutines frame by frame on a simulated clock,
// loads scenes through the builders that the start (play/) registers, and lets the start pass game
// time. Not Unity API: the scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStub
{
    public static class Engine
    {
        /// <summary>Game seconds a frame.</summary>
        public const float Step = 1f / 60f;
        /// <summary>Game seconds without a visible change after which the game is taken to wait for the player.</summary>
        public const float QuietSeconds = 8f;
        const float MaxSettleSeconds = 600f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferAwake;
        static string pendingScene;

        public static float Time { get; private set; }
        public static int FrameCount { get; private set; }
        public static float LastChange { get; private set; }
        public static string CurrentScene { get; private set; }
        public static int SceneLoads { get; private set; }

        public static readonly List<string> Errors = new List<string>();
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static TextWriter Output = Console.Out;
        public static TextWriter LogWriter = Console.Error;
        /// <summary>Told each time an AudioSource starts to play, for the start to show the sound.</summary>
        public static Action<AudioSource> Played;

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Every object of the scene, prefabs left out, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects
        {
            get { foreach (GameObject go in objects.ToArray()) if (InScene(go)) yield return go; }
        }

        /// <summary>The components on an object, for the start to look through.</summary>
        public static IEnumerable<Component> ComponentsOf(GameObject go) { return go.components.ToArray(); }

        /// <summary>Takes an object out of the scene: a prefab that Instantiate copies.</summary>
        public static void AsPrefab(GameObject go) { go.isPrefab = true; }

        internal static void Log(object message) { LogWriter.WriteLine(message); }
        internal static void Print(string message) { Output.WriteLine(message); }
        internal static void MarkChanged() { LastChange = Time; }

        /// <summary>Destroys every object and forgets all state, as when the application quits.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            CurrentScene = null;
            Time = LastChange = 0;
            FrameCount = 0;
            Errors.Clear();
            UnityEngine.PlayerPrefs.values.Clear();
            PreviewLabs.PlayerPrefs.Forget();
            UnityEngine.Purchasing.UnityPurchasing.Forget();
        }

        public static void LoadSceneNow(string name)
        {
            pendingScene = name;
            ProcessSceneLoad();
        }

        /// <summary>One frame: Start, Update, coroutines, then what was destroyed or loaded in it.</summary>
        public static void Frame()
        {
            Time += Step;
            FrameCount++;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && !mb.started && mb.enabled && Active(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.enabled && Active(mb)) Call(mb, "Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.dead && IsReady(co)) Resume(co);
            coroutines.RemoveAll(co => co.dead);
            FlushDestroy();
            ProcessSceneLoad();
        }

        public static void Wait(float seconds, Action afterFrame = null)
        {
            float end = Time + seconds;
            while (Time < end - Step / 2)
            {
                Frame();
                afterFrame?.Invoke();
            }
        }

        /// <summary>Runs frames until the game waits for the player: nothing visible changed for a while.</summary>
        public static void Settle(Action afterFrame = null)
        {
            float start = Time;
            LastChange = Time;
            while (Time - LastChange < QuietSeconds && Time - start < MaxSettleSeconds)
            {
                Frame();
                afterFrame?.Invoke();
            }
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go) { objects.Add(go); MarkChanged(); }

        internal static GameObject Root(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent_ != null) t = t.parent_;
            return t.gameObject;
        }

        internal static bool InScene(GameObject go) { return !go.destroyed && !Root(go).isPrefab; }
        static bool Active(Component c) { return InScene(c.gameObject) && c.gameObject.activeInHierarchy; }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (deferAwake == 0 && Active(mb)) Awake(mb);
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }

        /// <summary>Awake for the components not yet awoken that are active, under root (or anywhere).</summary>
        static void AwakeAll(GameObject root = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.awoken && Active(mb) && (root == null || IsUnder(mb.gameObject, root))) Awake(mb);
        }

        static bool IsUnder(GameObject go, GameObject root)
        {
            for (Transform t = go.transform; t != null; t = t.parent_)
                if (t.gameObject == root) return true;
            return false;
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            MarkChanged();
            if (active)
            {
                if (deferAwake == 0) AwakeAll(go);
            }
            else
            {
                foreach (Coroutine co in coroutines)
                    if (!Active(co.owner)) co.dead = true;
            }
        }

        internal static void ParentChanged(GameObject go) { MarkChanged(); }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) Root(go).keepOnLoad = true;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Split(new[] { '/' }, 2);
                foreach (GameObject go in objects)
                {
                    if (go.name != parts[0] || !InScene(go) || !go.activeInHierarchy) continue;
                    Transform found = go.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in objects)
                if (go.name == name && InScene(go) && go.activeInHierarchy) return go;
            return null;
        }

        internal static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            foreach (GameObject go in objects)
                if (go.tag == tag && InScene(go) && go.activeInHierarchy) return go;
            return null;
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (Object.IsAlive(obj)) pendingDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            foreach (Object obj in pendingDestroy.ToArray())
            {
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c && !c.destroyed)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
            }
            pendingDestroy.Clear();
            foreach (Coroutine co in coroutines)
                if (co.owner.destroyed) co.dead = true;
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.SetParent(null, false);
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            objects.Remove(go);
            foreach (Coroutine co in coroutines)
                if (co.owner.gameObject == null || co.owner.destroyed) co.dead = true;
            MarkChanged();
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        static void ProcessSceneLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent_ == null && !go.keepOnLoad) DestroyNow(go);
            coroutines.RemoveAll(co => co.dead);
            if (!sceneBuilders.TryGetValue(name, out Action build))
                throw new InvalidOperationException("No builder for scene " + name);
            CurrentScene = name;
            SceneLoads++;
            deferAwake++;
            try { build(); }
            finally { deferAwake--; }
            AwakeAll();
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            deferAwake++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                copy.transform.SetParent(parent, false);
            }
            finally { deferAwake--; }
            if (deferAwake == 0) AwakeAll(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelf_ = source.activeSelf_;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    map[c] = copy.transform;
                    continue;
                }
                Component component = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(component);
                Added(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Copies every instance field that is not readonly, including private ones without
        /// SerializeField, where Unity's Instantiate copies only serialized fields. Plain class
        /// objects are shared with the original rather than copied, and only arrays and
        /// List&lt;T&gt; are duplicated.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.Name == "parent_") continue;
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!Active(owner))
            {
                Log("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static bool IsReady(Coroutine co)
        {
            if (FrameCount <= co.yieldFrame) return false;
            try
            {
                switch (co.waitFor)
                {
                    case WaitForSeconds _: return Time >= co.resumeTime;
                    case WaitUntil until: return until.predicate();
                    case Coroutine other: return other.dead;
                    // Any other yielded value, an IEnumerator included, just waits one frame.
                    // Unity runs a yielded IEnumerator as a nested coroutine and waits for it to
                    // end.
                    default: return true;
                }
            }
            catch (Exception e)
            {
                co.dead = true;
                Fail(co.owner, "coroutine", e);
                return false;
            }
        }

        static void Resume(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.dead = true;
                    return;
                }
                co.waitFor = co.routine.Current;
                co.yieldFrame = FrameCount;
                if (co.waitFor is WaitForSeconds wait) co.resumeTime = Time + wait.seconds - Step / 1000f;
            }
            catch (Exception e)
            {
                co.dead = true;
                Fail(co.owner, "coroutine", e);
            }
        }

        // ---------------------------------------------------------------- messages

        static void Call(MonoBehaviour mb, string method)
        {
            // Engine sends only Awake, Start and Update. OnEnable, OnDisable, LateUpdate and
            // OnDestroy, which Unity sends, are never called here.
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = info;
            }
            if (info == null) return;
            // A Start declared to return IEnumerator, which Unity runs as a coroutine, is only
            // invoked here and its enumerator is dropped, so its body never runs.
            try { info.Invoke(mb, null); }
            catch (TargetInvocationException e) { Fail(mb, method, e.InnerException); }
        }

        /// <summary>Logs an exception that a script threw, as Unity does, and keeps it for the tests.</summary>
        public static void Fail(Object where, string what, Exception e)
        {
            string message = string.Format("{0} in {1}.{2}: {3}", e.GetType().Name, where?.GetType().Name, what, e);
            Errors.Add(message);
            Log(message);
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null) return type;
            }
            throw new InvalidOperationException("Unknown entity class " + name);
        }
    }
}
