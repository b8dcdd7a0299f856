// Stand-in for Unity's native player loop: runs one frame at a time (lifecycle messages, Update, coroutines, LateUpdate, OnGUI, destroys, time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Fixed simulated duration of one frame (Time.deltaTime).
        public static float FrameSeconds = 1f / 30f;

        // While true (from start-up or Reset until the first RunFrame), Awake/OnEnable are deferred as in a scene load:
        // the objects built before the first frame are all wired up before any of them gets a message.
        public static bool SceneLoading = true;


        // Called at the end of a frame in which Application.LoadLevel asked for a level (after the old scene's objects are destroyed).
        public static Action<string> LevelLoader;

        static bool s_InFrame;
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
        static string s_PendingLevel;
        static readonly List<AsyncOperation> s_LevelOperations = new List<AsyncOperation>();

        // ---- the frame ----
        public static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.BeginFrame();
                EndSceneLoad();
                Input.BeginFrame();
                RunStarts();
                // No FixedUpdate or physics step runs in this frame, unlike Unity's loop, which
                // calls FixedUpdate before Update.
                foreach (MonoBehaviour mb in LiveBehaviours())
                    if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "Update");
                StepCoroutines(false);
                foreach (MonoBehaviour mb in LiveBehaviours())
                    if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "LateUpdate");
                GUIFrame.Run(CallOnGUIOfAll);
                StepCoroutines(true);
                ProcessDestroys();
                ProcessLevelLoad();
                Time.Advance(FrameSeconds);
            }
            finally
            {
                s_InFrame = false;
            }
        }

        static void CallOnGUIOfAll()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "OnGUI");
        }

        // Ends the scene-load phase: Awake/OnEnable for everything that was built before.
        public static void EndSceneLoad()
        {
            if (!SceneLoading && s_Deferred.Count == 0) return;
            SceneLoading = false;
            List<MonoBehaviour> deferred = new List<MonoBehaviour>(s_Deferred);
            s_Deferred.Clear();
            foreach (MonoBehaviour mb in deferred) mb.UpdateActivation();
        }

        internal static void DeferActivation(MonoBehaviour mb)
        {
            if (!s_Deferred.Contains(mb)) s_Deferred.Add(mb);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            s_StartQueue.Add(mb);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 10 && s_StartQueue.Count > 0; round++)
            {
                List<MonoBehaviour> queue = new List<MonoBehaviour>(s_StartQueue);
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in queue)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.m_EnabledState) continue;   // queued again by its next OnEnable
                    mb.m_Started = true;
                    CallMessage(mb, "Start");
                }
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go.m_Destroyed) continue;
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && !mb.m_Destroyed) result.Add(mb);
                }
            }
            return result;
        }

        // ---- application messages ----
        public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        public static void SendApplicationPause(bool pause)
        {
            Broadcast("OnApplicationPause", pause);
            if (pause) PlayerPrefs.Save();
        }
        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.m_EnabledState) CallMessage(mb, message, arg);
        }

        // ---- message dispatch ----
        // The method named name on the most-derived type that declares it (any access), below UnityEngine.MonoBehaviour.
        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + argCount;
            MethodInfo found;
            if (s_MethodCache.TryGetValue(key, out found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || n == argCount) best = m;
                }
                if (best != null) { found = best; break; }
            }
            s_MethodCache[key] = found;
            return found;
        }

        internal static bool CallMessage(MonoBehaviour mb, string name) { return CallMessage(mb, name, null, 0); }
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg) { return CallMessage(mb, name, arg, 1); }

        static bool CallMessage(MonoBehaviour mb, string name, object arg, int argCount)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, argCount);
            if (m == null) return false;
            Invoke(mb, m, arg);
            return true;
        }

        // SendMessage: the method (found like a message) called with the value when it takes one parameter.
        internal static bool SendMessageTo(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, value == null ? 0 : 1);
            if (m == null) return false;
            Invoke(mb, m, value);
            return true;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, mb);
            }
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.m_Waiting = null;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                co.m_Done = true;
                Debug.LogException(e, co.m_Owner);
                return;
            }
            if (!more) { co.m_Done = true; return; }
            object y = co.m_Routine.Current;
            co.m_WaitFrame = Time.frameCount;
            if (y is IEnumerator && !(y is CustomYieldInstruction))
                y = StartCoroutine(co.m_Owner, (IEnumerator)y);
            co.m_Waiting = y;
        }

        static PropertyInfo IsDoneProperty(object o)
        {
            PropertyInfo p = o.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            return (p != null && p.PropertyType == typeof(bool)) ? p : null;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            bool nextFrame = Time.frameCount > co.m_WaitFrame;
            if (w == null) return nextFrame;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            PropertyInfo isDone = IsDoneProperty(w);
            if (isDone != null)
            {
                bool done;
                try { done = (bool)isDone.GetValue(w, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); done = true; }
                return done;
            }
            return nextFrame;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in new List<Coroutine>(s_Coroutines))
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(e => e.Value <= Time.time);
                if (due.Count == 0) break;
                s_DestroyQueue.RemoveAll(e => e.Value <= Time.time);
                foreach (KeyValuePair<Object, float> e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj)) return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null)) { DestroyGameObject(go); return; }
            Transform t = obj as Transform;
            if (!ReferenceEquals(t, null))
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                DestroyComponent(c);
                if (!ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
            obj.OnEngineDestroy();
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                if (mb.m_EnabledState) { mb.m_EnabledState = false; CallMessage(mb, "OnDisable"); }
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
                StopCoroutinesOf(mb);
                s_Deferred.Remove(mb);
            }
            c.m_Destroyed = true;
            c.OnEngineDestroy();
        }

        static void DestroyGameObject(GameObject go)
        {
            foreach (Transform child in go.transform.ChildrenSnapshot()) DestroyGameObject(child.gameObject);
            foreach (Component c in go.ComponentsSnapshot())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && mb.m_EnabledState) { mb.m_EnabledState = false; CallMessage(mb, "OnDisable"); }
            }
            foreach (Component c in go.ComponentsSnapshot())
                if (!c.m_Destroyed) DestroyComponent(c);
            Transform parent = go.transform.m_Parent;
            if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            go.m_Destroyed = true;
            GameObject.Unregister(go);
            go.OnEngineDestroy();
        }

        // ---- levels ----
        internal static void RequestLevel(string level) { RequestLevel(level, null); }
        internal static void RequestLevel(string level, AsyncOperation operation)
        {
            s_PendingLevel = level;
            if (operation != null) s_LevelOperations.Add(operation);
        }

        static void ProcessLevelLoad()
        {
            if (s_PendingLevel == null) return;
            string level = s_PendingLevel;
            s_PendingLevel = null;
            List<AsyncOperation> operations = new List<AsyncOperation>(s_LevelOperations);
            s_LevelOperations.Clear();
            try
            {
                LoadLevelNow(level);
            }
            finally
            {
                foreach (AsyncOperation op in operations) op.Complete();
            }
        }

        static void LoadLevelNow(string level)
        {
            if (LevelLoader == null)
            {
                Debug.Log("LoadLevel: " + level + " (no level loader set; the scene stays)");
                return;
            }
            foreach (GameObject go in GameObject.AllLive())
                if (!go.m_Destroyed && ReferenceEquals(go.transform.m_Parent, null) && !go.m_DontDestroyOnLoad) DestroyGameObject(go);
            // The new level's objects are all built before any of them gets Awake/OnEnable, as in a scene load.
            SceneLoading = true;
            try
            {
                LevelLoader(level);
            }
            finally
            {
                EndSceneLoad();
            }
        }

        // ---- tests ----
        // Destroys every object (no messages) and clears the engine's static state; the next objects form a new scene.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            GameObject.ClearRegistry();
            s_Deferred.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_PendingLevel = null;
            s_LevelOperations.Clear();
            SceneLoading = true;
            LevelLoader = null;
            FrameSeconds = 1f / 30f;
            Time.ResetState();
            Input.ResetState();
            Screen.ResetState();
            Application.ResetState();
            PlayerPrefs.ResetState();
            SystemInfo.ResetState();
            GUIFrame.Reset();
            Device.ResetState();
            Resources.ResetState();
            RenderTexture.active = null;
        }
    }
}
