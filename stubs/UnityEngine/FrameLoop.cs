// Stand-in for the Unity player loop (the Unity engine is not here): calls the MonoBehaviour
// messages by reflection, sends the physics step's trigger messages (FrameLoop.Triggers.cs), runs
// coroutines and Invoke timers, loads levels and destroys objects.
// The start (player/) and the tests drive it frame by frame with Tick/RunFrames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class FrameLoop
    {
        /// <summary>The scenes "in the build settings", in order: name and the code that fills it.</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Called with the level name after each level load.</summary>
        public static event Action<string> LevelLoaded;

        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
        // Hierarchies whose OnDestroy messages are being sent (their objects are not gone yet).
        private static readonly HashSet<GameObject> s_dying = new HashSet<GameObject>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private static string s_pendingLevel;
        private static AsyncOperation s_pendingOp;
        internal static bool s_quitRequested;

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        public static bool QuitRequested { get { return s_quitRequested; } }

        /// <summary>Registers a scene; the first one added is level 0.</summary>
        public static void AddScene(string name, Action build) { Scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        internal static int SceneIndex(string name) { return Scenes.FindIndex(s => s.Key == name); }

        /// <summary>Builds level 0 as the player's first scene (no OnLevelWasLoaded for it, as in the engine).</summary>
        public static void LoadFirstScene()
        {
            ApplyLevel(Scenes[0].Key, false);
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Tick(float dt)
        {
            // A Destroy called between frames (a test's tap stands for input inside the last frame)
            // is done at that frame's end: the object gets no Start.
            RunDestroys(false);
            Time.Advance(dt);
            // A behaviour added by a Start is started in the same pass, before the frame's Update,
            // as the engine does.
            for (bool started = true; started; )
            {
                started = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (!mb._started && (mb.isActiveAndEnabled || (mb._startAtLoad && mb.enabled)) && !mb._destroyed)
                    {
                        mb._started = true;
                        started = true;
                        IEnumerator routine = CallMethod(mb, "Start", null) as IEnumerator;
                        if (routine != null) { StartCoroutine(mb, routine, "Start"); }
                    }
                }
            }
            RunTriggers();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) { CallMethod(mb, "Update", null); }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) { CallMethod(mb, "LateUpdate", null); }
            }
            if (s_pendingLevel != null)
            {
                string level = s_pendingLevel;
                AsyncOperation op = s_pendingOp;
                s_pendingLevel = null;
                s_pendingOp = null;
                ApplyLevel(level);
                if (op != null) { op.Complete(); }
            }
            RunCoroutines(true);
            RunDestroys(false);
            if (s_quitRequested)
            {
                foreach (MonoBehaviour mb in LiveBehaviours()) { CallMethod(mb, "OnApplicationQuit", null); }
                PlayerPrefs.Save();
            }
        }

        public static void RunFrames(int frames, float dt = 1f / 30f)
        {
            for (int i = 0; i < frames && !s_quitRequested; i++) { Tick(dt); }
        }

        /// <summary>Runs frames until the condition holds or the game quits; false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames, float dt = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) { return true; }
                if (s_quitRequested) { return false; }
                Tick(dt);
            }
            return condition();
        }

        /// <summary>Destroys every object and clears the loop, time and the static scene state.</summary>
        public static void Reset()
        {
            // Objects made by OnDestroy while tearing down are torn down too. As when Unity quits,
            // the scene's objects go first, then the ones kept across scenes, one at a time, the last
            // made first (its OnDestroy may still call on what was made before it, as a voice
            // preloader releases its voices through the audio controller kept since the boot).
            List<GameObject> roots;
            while ((roots = GameObject.s_all.FindAll(go => !go._destroyed && go.transform.parent == null)).Count > 0)
            {
                List<GameObject> scene = roots.FindAll(go => !go._dontDestroyOnLoad);
                if (scene.Count > 0)
                {
                    scene.ForEach(Unload);
                    foreach (GameObject go in scene) { DestroyNow(go); }
                    continue;
                }
                for (int i = roots.Count - 1; i >= 0; i--)
                {
                    if (roots[i]._destroyed) { continue; }
                    Unload(roots[i]);
                    DestroyNow(roots[i]);
                }
            }
            GameObject.s_all.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroy.Clear();
            s_dying.Clear();
            s_touching.Clear();
            s_physics.Clear();
            s_pendingLevel = null;
            s_pendingOp = null;
            s_quitRequested = false;
            Scenes.Clear();
            LevelLoaded = null;
            Application.s_loadedLevelName = string.Empty;
            Application.s_loadedLevel = -1;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go._destroyed) { continue; }
                foreach (Component c in go._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb._destroyed) { list.Add(mb); }
                }
            }
            return list;
        }

        // ---- levels ----
        internal static void RequestLevel(string name, AsyncOperation op)
        {
            s_pendingLevel = name;
            s_pendingOp = op;
        }

        private static void ApplyLevel(string name, bool loaded = true)
        {
            // As the engine unloads a scene: every object of it is disabled first, then destroyed.
            List<GameObject> scene = GameObject.s_all.FindAll(go => !go._destroyed && go.transform.parent == null && !go._dontDestroyOnLoad);
            scene.ForEach(Unload);
            foreach (GameObject go in scene)
            {
                DestroyNow(go);
            }
            int index = SceneIndex(name);
            Application.s_loadedLevelName = name;
            Application.s_loadedLevel = index;
            Time.LevelLoaded();
            if (index >= 0 && Scenes[index].Value != null) { Scenes[index].Value(); }
            if (loaded)
            {
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb.isActiveAndEnabled) { CallMethod(mb, "OnLevelWasLoaded", index); }
                }
            }
            if (LevelLoaded != null) { LevelLoaded(name); }
        }

        // ---- life cycle ----
        internal static void ComponentAdded(Component c)
        {
            PhysicsAdded(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.gameObject._isAsset || !c.gameObject.activeInHierarchy) { return; }
            Activate(mb);
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                CallMethod(mb, "Awake", null);
            }
            if (mb.enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                CallMethod(mb, "OnEnable", null);
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                CallMethod(mb, "OnDisable", null);
            }
        }

        /// <summary>
        /// A loaded prefab's behaviours that came up active start in the next frame's starts, as
        /// Unity starts them at load, even if something hides them before then.
        /// </summary>
        internal static void StartAtLoad(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                mb._startAtLoad = mb._onEnableCalled;
            }
        }

        internal static void HierarchyActivityChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb._destroyed) { continue; }
                if (nowActive) { Activate(mb); }
                else
                {
                    Deactivate(mb);
                    StopCoroutines(mb, r => true);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child.gameObject.activeSelf) { HierarchyActivityChanged(child.gameObject, nowActive); }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy) { return; }
            if (mb.enabled) { Activate(mb); } else { Deactivate(mb); }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float at)
        {
            s_destroy.Add(new KeyValuePair<Object, float>(obj, at));
        }

        private static void RunDestroys(bool all)
        {
            List<KeyValuePair<Object, float>> due = s_destroy.FindAll(p => all || p.Value <= Time.time);
            s_destroy.RemoveAll(p => all || p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due) { DestroyNow(p.Key); }
        }

        /// <summary>
        /// The engine's first step in destroying an object: it and its children go inactive
        /// (OnDisable, their coroutines stop, none can start) before any OnDestroy is sent.
        /// </summary>
        private static void Unload(GameObject go)
        {
            if (go._unloading) { return; }
            bool wasActive = go.activeInHierarchy;
            go._unloading = true;
            if (wasActive) { HierarchyActivityChanged(go, false); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) { return; }
            GameObject go = obj as GameObject;
            if (go != null) { DestroyHierarchy(go); return; }
            Component comp = obj as Component;
            if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            // A component of an object on its way out goes with it.
            if (comp != null) { if (!s_dying.Contains(comp.gameObject)) { DestroyComponent(comp); } return; }
            obj._destroyed = true;
        }

        /// <summary>
        /// As Unity: the hierarchy is disabled first (OnDisable, parent first; no coroutine starts
        /// on it from then on), then OnDestroy runs parent first, then the children; the objects
        /// go once all had it.
        /// </summary>
        private static void DestroyHierarchy(GameObject go)
        {
            if (s_dying.Contains(go)) { return; }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            s_dying.UnionWith(tree);
            HierarchyActivityChanged(go, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (!(c is Transform)) { SendDestroy(c); }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (!(c is Transform)) { RemoveComponent(c); }
                }
                g._destroyed = true;
                g.transform._destroyed = true;
                GameObject.s_all.Remove(g);
                s_dying.Remove(g);
            }
            go.transform.SetParentRaw(null);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform._children.ToArray()) { CollectTree(child.gameObject, tree); }
        }

        private static void DestroyComponent(Component c)
        {
            SendDestroy(c);
            RemoveComponent(c);
        }

        private static void SendDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb._destroyed)
            {
                Deactivate(mb);
                StopCoroutines(mb, r => true);
                CancelInvoke(mb, null);
                if (mb._awoken) { CallMethod(mb, "OnDestroy", null); }
            }
        }

        private static void RemoveComponent(Component c)
        {
            c._destroyed = true;
            if (c.gameObject != null) { c.gameObject._components.Remove(c); }
        }

        // ---- reflection ----
        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) { return found; }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
                }
                if (found != null) { break; }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method (the most derived one, private too); exceptions are logged.</summary>
        internal static object CallMethod(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) { return null; }
            return CallResolved(mb, m, arg);
        }

        private static object CallResolved(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                return m.Invoke(mb, ps.Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls a method by name; true if the behaviour has one.</summary>
        internal static bool Invoke(MonoBehaviour mb, string name, object arg, bool log)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) { return false; }
            CallResolved(mb, m, arg);
            return true;
        }

        // ---- Invoke timers ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.time > Time.time || !s_invokes.Contains(e)) { continue; }
                if (e.owner._destroyed) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0f) { e.time += e.repeat; } else { s_invokes.Remove(e); }
                if (!Invoke(e.owner, e.method, null, false))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { return null; }
            if (!owner.gameObject.activeInHierarchy || s_dying.Contains(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.owner == (object)owner && match(c)) { Finish(c); }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.finished = true;
            s_coroutines.Remove(c);
        }

        private static void Step(Coroutine c)
        {
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.finished) { return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                Coroutine inner = y as Coroutine;
                if (inner != null && inner.finished) { continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) { c.resumeAt = Time.time + ws.m_Seconds; }
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (w is WaitForEndOfFrame) { return endOfFrame; }
            if (endOfFrame) { return false; }
            if (w is Coroutine) { return ((Coroutine)w).finished; }
            if (w is AsyncOperation) { return ((AsyncOperation)w).isDone; }
            if (w is WWW) { return ((WWW)w).isDone; }
            if (c.yieldFrame >= Time.frameCount) { return false; }
            if (w is WaitForSeconds) { return Time.time >= c.resumeAt; }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            bool progressed = true;
            for (int pass = 0; progressed && pass < 16; pass++)
            {
                progressed = false;
                foreach (Coroutine c in s_coroutines.ToArray())
                {
                    if (c.finished) { continue; }
                    if (c.owner._destroyed) { Finish(c); continue; }
                    if (!Ready(c, endOfFrame)) { continue; }
                    c.wait = null;
                    Step(c);
                    progressed = true;
                }
            }
        }
    }
}
