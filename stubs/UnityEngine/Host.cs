// Stand-in for UnityEngine (Unity's engine API): the host's frame loop (life cycle messages, destroys, time, keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<string, Dictionary<Type, MethodInfo>> messages = new Dictionary<string, Dictionary<Type, MethodInfo>>();
        static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static readonly List<Action> nextFrame = new List<Action>();
        static string persistentDataPath;
        internal static int mainThread = -1;

        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null) PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                return persistentDataPath;
            }
            set { persistentDataPath = value; Directory.CreateDirectory(value); }
        }

        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        // For the device stand-ins (an ad dismissed by the player): a call made at the start of the next frame.
        internal static void NextFrame(Action action) => nextFrame.Add(action);

        public static void Run(float seconds)
        {
            double end = Time.unscaledValue + seconds - 1e-6;
            while (Time.unscaledValue < end) Step();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            Time.Advance();
            Input.BeginFrame(pendingKeys);
            pendingKeys.Clear();
            foreach (Action action in nextFrame.ToArray())
            {
                nextFrame.Remove(action);
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            var all = new List<Component>();
            foreach (GameObject go in objects) all.AddRange(go.components);
            foreach (Component c in all)
                if (c is Behaviour b && b.enableCalled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // One FixedUpdate pass and one physics step run every frame here, whereas Unity runs
            // FixedUpdate zero or more times a frame, as often as the fixed timestep fits into the
            // elapsed time.
            Pass(all, "FixedUpdate");
            Physics.Step();
            foreach (Component c in all)
                if (c is AI.NavMeshAgent agent && agent.enableCalled && !agent.destroyed) agent.Move(Time.deltaTime);
            Pass(all, "Update");
            ResumeCoroutines(false);
            Pass(all, "LateUpdate");
            // No Layout event goes before each event here; Unity sends OnGUI a Layout event ahead
            // of each one unless useGUILayout is off.
            foreach (Event e in Input.Events())
            {
                Event.current = e;
                Pass(all, "OnGUI");
            }
            Event.current = new Event { type = EventType.Repaint };
            Pass(all, "OnGUI");
            ResumeCoroutines(true);
            for (int n = 0; n < 100; n++)
            {
                var due = pendingDestroys.Where(d => d.time <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(d => d.time <= Time.time + 1e-5f);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        // Started, enabled behaviours of active objects (enableCalled: OnEnable ran and OnDisable did not since).
        static void Pass(List<Component> all, string message)
        {
            foreach (Component c in all)
                if (c is Behaviour b && b.enableCalled && b.started && !b.destroyed && FindMessage(c.GetType(), message) != null)
                    Send(b, message);
        }

        // Fresh scene: every object destroyed at once, time, input and random reset.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentField == null) DestroyNow(go);
            objects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            pendingKeys.Clear();
            nextFrame.Clear();
            Physics.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            Input.BeginFrame(pendingKeys);
            // A fixed seed, so every reset replays the same random numbers; Unity seeds its
            // generator with a different value on each run.
            Random.InitState(12345);
            // A fresh scene, as at a new start: the messenger's listeners and the ad SDK's singleton go too
            Messenger.Cleanup();
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            if (mainThread < 0) mainThread = Environment.CurrentManagedThreadId;
            objects.Add(go);
        }
        internal static GameObject[] AllObjects() => objects.ToArray();
        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found;
        }

        // The object and its descendants, depth first; inactive children are skipped unless asked for.
        internal static List<GameObject> Subtree(GameObject root, bool includeInactive)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children)
                    if (includeInactive || child.gameObject.activeSelfField) list.Add(child.gameObject);
            return list;
        }

        // ---- messages: found by name on the most derived declaration, private or not ----
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue(name, out var byType)) messages[name] = byType = new Dictionary<Type, MethodInfo>();
            if (byType.TryGetValue(type, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            return byType[type] = found;
        }

        internal static void Send(Component target, string name, object arg = null)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
            catch (ArgumentException e) { Debug.LogException(e, target); }
        }

        internal static void SendToObject(GameObject go, string name, object arg = null)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Send(c, name, arg);
        }

        // ---- life cycle ----
        internal static void AwakeAndEnable(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            b.enableCalled = true;
            Send(b, "OnEnable");
        }
        internal static void Disable(Behaviour b)
        {
            b.enableCalled = false;
            Send(b, "OnDisable");
        }
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false))
                foreach (Component c in g.components.ToArray())
                {
                    if (!g.activeInHierarchy) break;
                    AwakeAndEnable(c);
                }
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false))
                foreach (Component c in g.components.ToArray())
                {
                    if (c is Behaviour b && b.enableCalled) Disable(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, r => true);
                }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float time)
        {
            int i = pendingDestroys.FindIndex(d => ReferenceEquals(d.obj, obj));
            if (i < 0) pendingDestroys.Add((obj, time));
            else if (time < pendingDestroys[i].time) pendingDestroys[i] = (obj, time);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component comp)
            {
                EndComponent(comp);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go, true);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.enableCalled) Disable(b);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) EndComponent(c);
                Transform parent = go.transform.parentField;
                parent?.children.Remove(go.transform);
                go.transform.parentField = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                parent?.ChildrenChanged();
                return;
            }
            // Only OnDestroy reaches a destroyed ScriptableObject here; Unity sends it OnDisable
            // first.
            if (obj is ScriptableObject so) Send(so, "OnDestroy");
            obj.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.enableCalled) Disable(b);
            if (c.awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) StopCoroutines(mb, r => true);
        }

        // Messages to a ScriptableObject (Awake, OnEnable, OnDestroy).
        internal static void Send(ScriptableObject target, string name)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); m == null && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            try { m?.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
        }
    }
}
