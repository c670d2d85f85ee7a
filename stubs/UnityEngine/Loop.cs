// Plain stand-in for the Unity engine: MonoBehaviour, coroutines, the frame loop and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Loop.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopAllCoroutines() { foreach (var c in Loop.coroutines) if (c.owner == this) c.done = true; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    internal sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string method;
        internal bool done;
        object wait;
        float resumeAt;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; this.routine = routine;
            method = routine == null ? null : routine.GetType().Name.Split('>')[0].TrimStart('<');
        }

        internal bool Ready(Loop.Phase phase)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return phase == Loop.Phase.EndOfFrame;
            if (wait is WaitForFixedUpdate) return phase == Loop.Phase.Fixed;
            if (phase != Loop.Phase.Update) return false;
            if (wait is WaitForSeconds) return Time.time >= resumeAt;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return Time.frameCount >= resumeFrame;
        }

        internal void Step()
        {
            bool more;
            try { more = routine != null && routine.MoveNext(); }
            catch (Exception e) { Loop.Report(e); more = false; }
            if (!more) { done = true; return; }
            wait = routine.Current;
            resumeFrame = Time.frameCount + 1;
            if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
            if (wait is IEnumerator) wait = owner.StartCoroutine((IEnumerator)wait);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool finished;
        internal bool isDone { get { return finished; } }
        public float progress { get { return progressValue; } }
        internal bool allowSceneActivation { get; set; } = true;
    }

    internal static class Loop
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal static bool quit;
        static readonly HashSet<string> reported = new HashSet<string>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messages.TryGetValue(type, out byName)) messages[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return byName[name] = m;
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var at = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0);
            var line = e.GetType().Name + ": " + e.Message + (at == null ? "" : " (" + at + ")");
            // As Unity's console collapses them, an exception already shown is not printed again.
            bool quiet = Debug.quiet;
            Debug.quiet |= !reported.Add(line);
            Debug.LogError(line);
            Debug.quiet = quiet;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Send(Object target, string message)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            var result = Call(target, m, null);
            if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Send(c, "Awake");
            var b = c as Behaviour;
            if (b != null && b.enabled && !c.destroyed && c.go.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!c.awoken) Awaken(c);
                else if (c is Behaviour && ((Behaviour)c).enabled) Send(c, "OnEnable");
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.go.activeSelf) Activate(child.go);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour && ((Behaviour)c).enabled && c.awoken) Send(c, "OnDisable");
                foreach (var co in coroutines) if (co.owner == c) co.done = true;
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.go);
        }

        static IEnumerable<Behaviour> Live()
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b != null && b.enabled && b.awoken && !b.destroyed && go.activeInHierarchy) yield return b;
                }
            }
        }

        static void Broadcast(string message)
        {
            // As Unity's behaviour lists: one enabled during this pass gets the message from the next pass on.
            foreach (var b in Live().ToList()) if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        static void RunStarts()
        {
            foreach (var b in Live())
                if (!b.started) { b.started = true; Send(b, "Start"); }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(phase)) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // One frame: fixed steps, Update, coroutines, LateUpdate, end of frame, OnGUI, destroys.
        internal static void Frame()
        {
            Time.frames++;
            // Time moves by the fixed frameTime times timeScale, whereas Unity's deltaTime follows
            // the real time that passed.
            Time.now += Time.frameTime * Time.timeScale;
            RunStarts();
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-4f)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                    RunCoroutines(Phase.Fixed);
                }
                finally { Time.inFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines(Phase.Update);
            SceneManagement.SceneManager.Progress();
            Broadcast("LateUpdate");
            // WaitForEndOfFrame resumes here before OnGUI; in Unity it resumes after rendering and
            // GUI, so after OnGUI.
            RunCoroutines(Phase.EndOfFrame);
            // Sent once per frame; Unity calls OnGUI at least twice per frame, for layout and
            // repaint events.
            Broadcast("OnGUI");
            var due = pendingDestroys.Where(p => p.Value <= Time.now + 1e-4f).ToList();
            pendingDestroys.RemoveAll(due.Contains);
            DestroyNow(due.Select(p => p.Key).ToList());
            Input.EndFrame();
        }

        // Destroys a batch: every OnDestroy first (the objects are still there), then the objects go.
        internal static void DestroyNow(List<Object> batch)
        {
            var components = new List<Component>();
            var objects = new List<GameObject>();
            foreach (var o in batch)
            {
                if (o == null) continue;
                if (o is GameObject) Gather(((GameObject)o).transform, components, objects);
                else if (o is Transform) Gather((Transform)o, components, objects);
                else if (o is Component) components.Add((Component)o);
                else o.destroyed = true;
            }
            components = components.Distinct().ToList();
            // Sends no OnDisable first, whereas Unity calls OnDisable on an enabled, active
            // behaviour before its OnDestroy.
            foreach (var c in components)
                if (c.awoken && !c.destroyed && c is MonoBehaviour) Send(c, "OnDestroy");
            foreach (var c in components)
            {
                if (c.destroyed) continue;
                c.destroyed = true;
                try { c.OnDestroyedInternal(); } catch (Exception e) { Report(e); }
                foreach (var co in coroutines) if (co.owner == c) co.done = true;
                if (!(c is Transform) && c.go != null) c.go.components.Remove(c);
            }
            foreach (var go in objects)
            {
                go.destroyed = true;
                var t = go.transform;
                if (t.parentT != null && !t.parentT.go.destroyed) t.parentT.children.Remove(t);
                GameObject.all.Remove(go);
            }
        }

        static void Gather(Transform t, List<Component> components, List<GameObject> objects)
        {
            if (t.go.destroyed) return;
            objects.Add(t.go);
            components.AddRange(t.go.components.Where(c => !(c is Transform)));
            foreach (var child in t.children.ToArray()) Gather(child, components, objects);
            components.Add(t);
        }

        // A fresh start in the same process (tests): everything goes, time and devices start over.
        internal static void Reset()
        {
            Shutdown();
            DestroyNow(GameObject.all.Cast<Object>().ToList());
            GameObject.all.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            quit = false;
            Time.now = Time.fixedNow = 0f;
            Time.frames = 0;
            Time.timeScale = 1f;
            Input.Reset();
            Debug.history.Clear();
            SceneManagement.SceneManager.Reset();
            Networking.NetworkServer.Reset();
            Physics.Clear();
        }

        // Unity's part at quit: every object in the scene is destroyed and gets OnDestroy.
        internal static void Shutdown()
        {
            DestroyNow(GameObject.all.Where(g => g.transform.parent == null && !g.asset).Cast<Object>().ToList());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string current;
        static string loading;
        static AsyncOperation operation;
        const int loadFrames = 10;

        /// <summary>
        /// Internal here, and it loads at once: the old root objects are destroyed and the new
        /// scene is built within this call. Unity's public LoadScene completes the load in the next
        /// frame.
        /// </summary>
        internal static void LoadScene(string sceneName)
        {
            Action build;
            if (!builders.TryGetValue(sceneName, out build)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Loop.DestroyNow(GameObject.all.Where(g => g.transform.parent == null && !g.asset && !g.dontDestroy).Cast<Object>().ToList());
            current = sceneName;
            build();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) { LoadScene(sceneName); return null; }
            loading = sceneName;
            return operation = new AsyncOperation();
        }

        internal static void Reset() { builders.Clear(); operation = null; current = loading = null; }

        internal static void Progress()
        {
            if (operation == null) return;
            // Progress rises by a fixed 0.09 per frame, so it reaches 0.9 after ten frames,
            // whatever the scene holds; in Unity it follows the actual loading work.
            operation.progressValue = Mathf.Min(0.9f, operation.progressValue + 0.9f / loadFrames);
            if (operation.progressValue < 0.9f || !operation.allowSceneActivation) return;
            var op = operation;
            operation = null;
            LoadScene(loading);
            op.progressValue = 1f;
            op.finished = true;
        }
    }
}
