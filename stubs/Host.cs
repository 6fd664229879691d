// Stand-in for the Unity player itself: the scene list of the build, scene loading, the frame
// loop, coroutines and input. The example drives it; Unity's own API is in the other files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Host
    {
        internal const string Kept = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<string> build = new List<string>(), loaded = new List<string>();
        internal static string pendingLoad;
        static readonly Dictionary<string, (Action builder, string[] openWith)> scenes = new Dictionary<string, (Action, string[])>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<KeyCode> toPress = new HashSet<KeyCode>(), toRelease = new HashSet<KeyCode>();
        static string building, typed = "";
        static bool clickLeft, clickRight;
        static int frame;

        /// <summary>Registers a scene: in build order when inBuild, and with the scenes that open together with it.</summary>
        public static void AddScene(string name, Action builder, bool inBuild, params string[] openWith)
        {
            scenes[name] = (builder, openWith);
            if (inBuild && !build.Contains(name)) build.Add(name);
        }

        /// <summary>Makes a just-built object a prefab: kept aside, not updated, found or shown.</summary>
        public static void KeepAside(GameObject prefab) => objects.RemoveAll(g => Tree(prefab).Contains(g));

        /// <summary>Starts the player afresh with scene 0.</summary>
        public static void Start()
        {
            foreach (GameObject g in objects) MarkDestroyed(g);
            objects.Clear();
            routines.Clear();
            Input.held.Clear();
            toPress.Clear();
            toRelease.Clear();
            Time.timeScale = 1f;
            pendingLoad = null;
            Load(build[0]);
        }

        public static void Hold(KeyCode key) => toPress.Add(key);
        public static void Release(KeyCode key) => Input.held.Remove(key);
        public static void Press(KeyCode key) { toPress.Add(key); toRelease.Add(key); }
        public static void MoveMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static void Click(bool left) { if (left) clickLeft = true; else clickRight = true; }
        public static void Type(string text) => typed += text;

        /// <summary>Invokes the onClick of the active Button of that name; false when there is none.</summary>
        public static bool PressButton(string name)
        {
            UI.Button button = objects.Where(g => g.name == name && g.activeInHierarchy)
                .Select(g => g.GetComponent<UI.Button>()).FirstOrDefault(b => b != null && b.enabled);
            button?.onClick.Invoke();
            return button != null;
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            frame++;
            Input.down.Clear();
            Input.down.UnionWith(toPress.Except(Input.held));
            Input.held.UnionWith(toPress);
            toPress.Clear();
            Input.inputString = typed;
            typed = "";
            Mouse.current.leftButton.wasPressedThisFrame = clickLeft;
            Mouse.current.rightButton.wasPressedThisFrame = clickRight;
            clickLeft = clickRight = false;

            List<Behaviour> all = objects.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (Behaviour b in all) if (!b.awoken && b.gameObject.activeInHierarchy) Awake(b);
            foreach (Behaviour b in all)
                if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in all) if (Runs(b)) Send(b, "Update");
            StepCoroutines();
            // Physics and its messages run here after Update and the coroutines, while Unity steps
            // physics before Update.
            Physics.Step();
            foreach (GameObject g in objects.Where(g => g.dying).ToList()) Kill(g);
            if (pendingLoad != null) Load(pendingLoad);

            Input.held.ExceptWith(toRelease);
            toRelease.Clear();
        }

        /// <summary>The screen: the active scene and timeScale, then each active object of the loaded scenes.</summary>
        public static string Show()
        {
            StringBuilder text = new StringBuilder(FormattableString.Invariant($"scene {loaded[0]} timeScale {Time.timeScale}\n"));
            foreach (string scene in loaded.Append(Kept))
            {
                text.Append('[').Append(scene).Append("]\n");
                foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.sceneName == scene)) Print(text, g, "  ");
            }
            return text.ToString();
        }

        static void Print(StringBuilder text, GameObject g, string indent)
        {
            if (!g.activeSelf) return;
            Transform t = g.transform;
            text.Append(indent).Append(g.name);
            if (t is RectTransform r) text.Append(FormattableString.Invariant($" ui {r.anchoredPosition} scale {t.localScale.x:0.##}"));
            else text.Append(' ').Append(t.position);
            if (t is not RectTransform && t.rotation != Quaternion.identity)
            {
                Vector3 forward = t.rotation * new Vector3(0, 0, 1);
                text.Append(FormattableString.Invariant($" facing {Math.Atan2(forward.x, forward.z) * 180 / Math.PI:0}"));
            }
            foreach (Component c in g.components)
            {
                if (c is Renderer { enabled: false }) text.Append(" hidden");
                if (c is Renderer { material: not null } m) text.Append(" material=").Append(m.material.name);
                if (c is TMPro.TextMeshProUGUI label) text.Append(" text=\"").Append(label.text.Replace("\n\n", " | ")).Append('"');
                if (c is TMPro.TMP_InputField field) text.Append(" field=\"").Append(field.text).Append('"');
                if (c is Animator a) foreach (var flag in a.flags) text.Append($" {flag.Key}={flag.Value}");
            }
            text.Append('\n');
            foreach (Transform child in t) Print(text, child.gameObject, indent + "  ");
        }

        static bool Runs(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.dying;

        static void Awake(Behaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        /// <summary>Calls a message method of the script, as Unity does; an exception is logged and play goes on.</summary>
        static void Send(Component target, string message, params object[] args)
        {
            (Type, string) key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void SendAll(GameObject g, string message, object arg)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message, arg);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(t => Tree(t.gameObject)));

        internal static void Created(GameObject g)
        {
            g.sceneName = building ?? loaded[0];
            objects.Add(g);
        }

        /// <summary>While a scene is built, Awake waits until the whole scene stands, its fields set.</summary>
        internal static void Added(Component c)
        {
            if (building == null && c is Behaviour b && c.gameObject.activeInHierarchy) Awake(b);
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject g = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : System.Type.EmptyTypes);
            g.tag = original.tag;
            g.SetActive(original.activeSelf);
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            g.transform.localScale = original.transform.localScale;
            g.transform.SetParent(parent, false);
            foreach (Component c in original.components.Where(c => c is not Transform)) g.Attach(c.Clone());
            foreach (Transform child in original.transform) Copy(child.gameObject, g.transform);
            return g;
        }

        internal static GameObject Woken(GameObject copy)
        {
            copy.name += "(Clone)";
            foreach (Behaviour b in copy.GetComponentsInChildren<Behaviour>()) Awake(b);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, startFrame = frame };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) routines.Remove(c);
            else c.waitLeft = (c.routine.Current as WaitForSeconds)?.seconds ?? 0;
        }

        /// <summary>null resumes next frame, WaitForSeconds in scaled time, a web request when it is done.</summary>
        static void StepCoroutines()
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (!routines.Contains(c) || c.startFrame == frame) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { routines.Remove(c); continue; }
                if (c.routine.Current is WaitForSeconds && (c.waitLeft -= Time.deltaTime) > 0) continue;
                (c.routine.Current as AsyncOperation)?.task.Wait(TimeSpan.FromSeconds(30));
                Advance(c);
            }
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform) Kill(child.gameObject);
            foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
            MarkDestroyed(g);
            objects.Remove(g);
            g.transform.SetParent(null, false);
        }

        /// <summary>Every object not kept by DontDestroyOnLoad goes; the scene and those that open with it are built.</summary>
        static void Load(string name)
        {
            pendingLoad = null;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.sceneName != Kept).ToList()) Kill(g);
            loaded.Clear();
            loaded.Add(name);
            loaded.AddRange(scenes[name].openWith);
            foreach (string scene in loaded)
            {
                building = scene;
                scenes[scene].builder();
            }
            building = null;
            foreach (Behaviour b in objects.SelectMany(g => g.components.OfType<Behaviour>()).ToList())
                if (!b.awoken && b.gameObject.activeInHierarchy) Awake(b);
        }
    }
}
