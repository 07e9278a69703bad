// Stand-in for Unity's player loop, driven by the host (example/ or a test) one frame at a time:
// Engine.Step(dt) advances Time, runs FixedUpdate and the trigger checks on fixed steps, then Start,
// Update, Invoke calls, coroutines, LateUpdate, OnGUI and end-of-frame coroutines, and finally the
// objects destroyed during the frame. Messages are found by name on any visibility and base class;
// an exception in one is logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>While above zero, new objects are built outside the scene (prefabs, scenes being loaded).</summary>
        public static int Building;
        internal static bool SceneBuilding;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>Called after each fixed step's FixedUpdate messages (the physics step).</summary>
        internal static event Action FixedStep;

        static readonly List<Transform> s_roots = new List<Transform>();
        static readonly List<Component> s_components = new List<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static float s_fixedAccumulator;

        public class Snapshot
        {
            internal GameObject m_root;
            internal HashSet<GameObject> m_active = new HashSet<GameObject>();
        }

        sealed class InvokeCall
        {
            public MonoBehaviour m_owner;
            public string m_method;
            public float m_due;
        }

        // ---- objects and hierarchy ----

        internal static void Created(GameObject go)
        {
            go.m_live = Building == 0;
            go.m_pendingScene = Building > 0 && SceneBuilding;
            s_roots.Add(go.transform);
        }
        internal static void AddRoot(Transform t) { s_roots.Add(t); }
        internal static void RemoveRoot(Transform t) { s_roots.Remove(t); }
        internal static void ReplaceRoot(Transform old, Transform t)
        {
            int i = s_roots.IndexOf(old);
            if (i >= 0) s_roots[i] = t;
        }

        /// <summary>Every scene object, depth first, roots in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects(bool activeOnly)
        {
            foreach (Transform root in s_roots.ToArray())
            {
                if (root.m_go.m_live && !root.m_go.m_destroyed)
                {
                    foreach (GameObject go in Walk(root.m_go, activeOnly))
                    {
                        yield return go;
                    }
                }
            }
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (activeOnly && !go.activeInHierarchy)
            {
                yield break;
            }
            yield return go;
            foreach (Transform c in go.transform.m_children.ToArray())
            {
                foreach (GameObject g in Walk(c.m_go, activeOnly))
                {
                    yield return g;
                }
            }
        }

        internal static IEnumerable<Component> AllComponents(bool includeInactive)
        {
            foreach (GameObject go in AllObjects(!includeInactive))
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    yield return c;
                }
            }
        }

        /// <summary>Makes an object built outside the scene part of it, then wakes what is active.</summary>
        public static void Bring(GameObject go)
        {
            Snapshot before = ActiveStates(go);
            SetLive(go);
            ApplyActivation(before);
        }

        static void SetLive(GameObject go)
        {
            go.m_live = true;
            foreach (Transform c in go.transform.m_children)
            {
                SetLive(c.m_go);
            }
        }

        internal static Snapshot ActiveStates(GameObject go)
        {
            Snapshot s = new Snapshot { m_root = go };
            foreach (GameObject g in Walk(go, true))
            {
                s.m_active.Add(g);
            }
            return s;
        }

        internal static void ApplyActivation(Snapshot before)
        {
            foreach (GameObject go in Walk(before.m_root, false))
            {
                bool was = before.m_active.Contains(go);
                bool now = go.activeInHierarchy;
                if (now && !was)
                {
                    foreach (Component c in go.m_components.ToArray())
                    {
                        Awaken(c);
                    }
                }
                else if (was && !now)
                {
                    foreach (Component c in go.m_components.ToArray())
                    {
                        if (c is Behaviour b) Disable(b);
                    }
                    StopCoroutines(go, null);
                }
            }
        }

        /// <summary>Awake on the first activation, then OnEnable for an enabled behaviour.</summary>
        internal static void Awaken(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                s_components.Add(c);
                Send(c, "Awake", null);
            }
            if (c is Behaviour b && b.m_enabled && c.m_go.activeInHierarchy && !c.m_destroyed)
            {
                Enable(b);
            }
        }

        internal static void Enable(Behaviour b)
        {
            if (!b.m_enableSent)
            {
                b.m_enableSent = true;
                Send(b, "OnEnable", null);
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.m_enableSent)
            {
                b.m_enableSent = false;
                Send(b, "OnDisable", null);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                {
                    DestroyNow(child.m_go);
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.m_destroyed = true;
                if (go.transform.m_parent != null)
                {
                    go.transform.m_parent.m_children.Remove(go.transform);
                }
                else
                {
                    s_roots.Remove(go.transform);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    DestroyNow(c.m_go);
                    return;
                }
                DestroyComponent(c);
                c.m_go.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Disable(b);
            }
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m, x => true);
                CancelInvoke(m, null);
            }
            if (c.m_awoken)
            {
                Send(c, "OnDestroy", null);
            }
            c.m_destroyed = true;
            s_components.Remove(c);
        }

        /// <summary>Destroys every scene root but those kept with DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (Transform root in s_roots.ToArray())
            {
                if (root.m_go.m_live && !root.m_go.m_keepOnLoad)
                {
                    DestroyNow(root.m_go);
                }
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on a component if its type has it (with the value when it takes one).</summary>
        public static object Send(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 1);
            object[] args = new[] { value };
            if (m == null)
            {
                m = FindMethod(c.GetType(), name, 0);
                args = null;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                object ret = m.Invoke(c, args);
                // An Awake that returns an enumerator is also run as a coroutine here. Unity does
                // this only for Start.
                if (ret is IEnumerator e && c is MonoBehaviour mb && (name == "Start" || name == "Awake"))
                {
                    StartCoroutine(mb, e, null);
                }
                return ret;
            }
            catch (TargetInvocationException ex)
            {
                Report(ex.InnerException);
            }
            return null;
        }

        internal static void Report(Exception ex)
        {
            Debug.LogException(ex);
        }

        static void Broadcast(string message)
        {
            // Behaviours get each message in the order they were first awakened. No script
            // execution order settings are applied, unlike Unity.
            foreach (Component c in s_components.ToArray())
            {
                if (c is Behaviour b && b.m_enabled && b.m_started && !c.m_destroyed && c.m_go.activeInHierarchy)
                {
                    Send(c, message, null);
                }
            }
        }

        // ---- the frame ----

        /// <summary>Runs one frame of dt real seconds.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            StartPending();
            s_fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime changes for fixed steps, and Time.time keeps the frame's value.
                // Inside FixedUpdate, Unity reports fixedTime instead.
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                FixedStep?.Invoke();
                ResumeCoroutines(Coroutine.Phase.Fixed);
            }
            Time.deltaTime = frameDelta;
            StartPending();
            Broadcast("Update");
            RunInvokes();
            s_polls.RemoveAll(p => p());
            ResumeCoroutines(Coroutine.Phase.Update);
            Broadcast("LateUpdate");
            // OnGUI runs once a frame here. Unity calls it once per GUI event, often several times
            // a frame.
            Broadcast("OnGUI");
            ResumeCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    s_destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        /// <summary>Start for the behaviours enabled since the last call, before their first FixedUpdate or Update.</summary>
        static void StartPending()
        {
            foreach (Component c in s_components.ToArray())
            {
                if (c is Behaviour b && !b.m_started && b.m_enabled && !c.m_destroyed && c.m_go.activeInHierarchy)
                {
                    b.m_started = true;
                    Send(c, "Start", null);
                }
            }
        }

        /// <summary>Steps frames of dt until the seconds of real time have run.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += dt)
            {
                Step(dt);
            }
        }

        static readonly List<Func<bool>> s_polls = new List<Func<bool>>();

        /// <summary>Asks the condition once a frame (after Update) until it answers true.</summary>
        internal static void Poll(Func<bool> done) { s_polls.Add(done); }

        /// <summary>Makes live the roots built outside the scene by a scene builder.</summary>
        internal static void BringNewRoots()
        {
            List<Snapshot> pending = new List<Snapshot>();
            foreach (Transform root in s_roots.ToArray())
            {
                if (!root.m_go.m_live && root.m_go.m_pendingScene)
                {
                    root.m_go.m_pendingScene = false;
                    pending.Add(ActiveStates(root.m_go));
                }
            }
            // All of the scene is live before any Awake, so each can find the others.
            foreach (Snapshot s in pending)
            {
                SetLive(s.m_root);
            }
            foreach (Snapshot s in pending)
            {
                ApplyActivation(s);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_invokes.Add(new InvokeCall { m_owner = owner, m_method = method, m_due = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.m_owner == owner && (method == null || i.m_method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in s_invokes.ToArray())
            {
                if (call.m_due > Time.time || !s_invokes.Contains(call))
                {
                    continue;
                }
                s_invokes.Remove(call);
                if (call.m_owner == null)
                {
                    continue;
                }
                if (call.m_owner.m_go.activeInHierarchy)
                {
                    MethodInfo m = FindMethod(call.m_owner.GetType(), call.m_method, 0);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(call.m_owner, null);
                        }
                        catch (TargetInvocationException ex)
                        {
                            Report(ex.InnerException);
                        }
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, Func<IEnumerator> make, string name = null)
        {
            if (!owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_name = name, m_root = routine };
            s_coroutines.Add(co);
            if (routine == null)
            {
                // Registered before the method body runs, so StopCoroutine(name) inside it ends it.
                try
                {
                    routine = make();
                }
                catch (TargetInvocationException ex)
                {
                    Report(ex.InnerException);
                    Finish(co);
                    return co;
                }
                co.m_root = routine;
            }
            co.m_stack.Push(routine);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_owner == owner && match(co)) Finish(co);
            }
        }

        static void StopCoroutines(GameObject go, object unused)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_owner.m_go == go) Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Report(ex);
                    Finish(co);
                    return;
                }
                if (co.m_done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_wait = cur;
                co.m_phase = cur is WaitForEndOfFrame ? Coroutine.Phase.EndOfFrame
                    : cur is WaitForFixedUpdate ? Coroutine.Phase.Fixed : Coroutine.Phase.Update;
                if (cur is WaitForSeconds w)
                {
                    co.m_until = Time.time + w.m_seconds;
                }
                co.m_frame = Time.frameCount;
                return;
            }
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_phase != phase || !s_coroutines.Contains(co))
                {
                    continue;
                }
                object w = co.m_wait;
                bool ready;
                if (w is WaitForSeconds)
                {
                    ready = Time.time >= co.m_until;
                }
                else if (w is CustomYieldInstruction cy)
                {
                    ready = !cy.keepWaiting;
                }
                else if (w is AsyncOperation op)
                {
                    ready = op.isDone;
                }
                else if (w is Coroutine other)
                {
                    ready = other.m_done;
                }
                else
                {
                    ready = phase != Coroutine.Phase.Update || co.m_frame < Time.frameCount;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal MonoBehaviour m_owner;
        internal string m_name;
        internal IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal Phase m_phase;
        internal float m_until;
        internal int m_frame;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_isDone = () => true;
        internal Func<float> m_progress;
        public bool allowSceneActivation = true;
        public bool isDone { get { return m_isDone(); } }
        public float progress { get { return m_progress != null ? m_progress() : isDone ? 1 : 0; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { completed?.Invoke(this); }
    }
}
