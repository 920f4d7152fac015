// Stand-in for the Unity engine (UnityEngine): the player loop. Each frame: Start for new behaviours,
// FixedUpdate, Update, coroutines, LateUpdate, OnRenderObject, end-of-frame coroutines, then the
// destroyed objects go. Quit sends OnApplicationQuit, then OnDisable and OnDestroy to every live object,
// and saves the player preferences.
// The loop is the engine's part: the Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Real seconds one frame lasts.</summary>
        public static float frameTime = 1f / 60f;

        internal static readonly List<GameObject> liveObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        internal static int _suspendWake = 0;
        static double _frameStart = 0.0;
        static float _frameLength = 0f;
        static int _phase = 0;

        /// <summary>Real time goes on within a frame: each phase of the loop starts a little later, within
        /// the frame's own length.</summary>
        internal static float realtime { get { return (float)(_frameStart + _phase * _frameLength / 8.0); } }

        internal static void Register(GameObject go) { liveObjects.Add(go); }

        internal static void Register(MonoBehaviour mb)
        {
            _behaviours.Add(mb);
            if (_suspendWake == 0 && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken) { mb._awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb._destroyed) Send(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (_suspendWake > 0) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb._destroyed || mb.gameObject.activeInHierarchy != active) continue;
                if (active) Wake(mb);
                else if (mb.enabled && mb._awoken) Send(mb, "OnDisable");
            }
        }

        /// <summary>Sends a message the way the engine does: the method of that name, public or not,
        /// found on the object's class or a base class. An exception is logged, not thrown.</summary>
        public static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static MethodInfo Find(System.Type type, string message, int argCount)
        {
            string key = type.FullName + "::" + message + "/" + argCount;
            lock (_methods)
            {
                if (_methods.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (System.Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == message && m.GetParameters().Length == argCount && !m.IsAbstract) { found = m; break; }
                _methods[key] = found;
                return found;
            }
        }

        static bool Runs(MonoBehaviour mb) { return !mb._destroyed && mb._awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        static void Phase(string message)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (Runs(mb) && mb._started) Send(mb, message);
        }

        static void StartPhase()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                    if (Runs(mb) && !mb._started) { mb._started = true; again = true; Send(mb, "Start"); }
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            // A frame starts where the last one ended (the first one a frame in), whatever the frame
            // time is now.
            _frameStart += Time.frameCount == 0 ? frameTime : _frameLength;
            _frameLength = frameTime;
            _phase = 0;
            Time.BeginFrame(frameTime);
            StartPhase();
            _phase = 1; Phase("FixedUpdate");
            _phase = 2; Phase("Update");
            _phase = 3; ResumeCoroutines(false);
            _phase = 4; StartPhase(); Phase("LateUpdate");
            _phase = 5; Phase("OnRenderObject");
            _phase = 6; ResumeCoroutines(true);
            _phase = 7; ProcessDestroyQueue();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        /// <summary>Quits the application: OnApplicationQuit, then OnDisable and OnDestroy on every live
        /// object, then the player preferences are saved; the world is then empty, as in a new run.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (!mb._destroyed && mb._awoken) Send(mb, "OnApplicationQuit");
            foreach (GameObject go in liveObjects.ToArray())
                if (!go._destroyed && go.transform.parent == null) DestroyNow(go);
            PlayerPrefs.Save();
            liveObjects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroyQueue.Clear();
            SceneManagement.SceneManager.Clear();
            QualitySettings.Reset();
            Time.Reset();
            Input.Reset();
            _frameStart = 0.0; _frameLength = 0f; _phase = 0;
        }

        #region destroy
        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> p in _destroyQueue.ToArray())
            {
                if (p.Value > Time.time) continue;
                _destroyQueue.Remove(p);
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                for (int i = go.transform.childCount - 1; i >= 0; i--) DestroyNow(go.transform.GetChild(i).gameObject);
                foreach (Component c in go._components.ToArray()) DestroyComponent(c, go.activeInHierarchy);
                go.transform.DetachForDestroy();
                go._destroyed = true;
                liveObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb._awoken)
            {
                if (active && mb.enabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            c._destroyed = true;
            if (c is MonoBehaviour b) _behaviours.Remove(b);
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            Step(co);
            if (!co._done) _coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines) if (co._owner == owner) co._stopped = true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._stopped || co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) { co._done = true; _coroutines.Remove(co); continue; }
                if (co._waitEndOfFrame != endOfFrame || !Ready(co)) continue;
                Step(co);
                if (co._done) _coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co._waitFor;
            if (w is WaitForSeconds s) return Time.time >= co._waitStart + s._seconds;
            if (w is Coroutine inner) return inner._done;
            return Time.frameCount > co._yieldFrame || co._waitEndOfFrame;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co._done = true; return; }
                if (!more)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { co._done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
                co._waitFor = y;
                co._waitEndOfFrame = y is WaitForEndOfFrame;
                co._waitStart = Time.time;
                co._yieldFrame = Time.frameCount;
                return;
            }
        }
        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitFor;
        internal bool _waitEndOfFrame, _done, _stopped;
        internal float _waitStart;
        internal int _yieldFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
