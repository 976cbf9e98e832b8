// Stand-in for the Unity engine: the scene, its messages, coroutines and the frame loop that the host runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly HashSet<Component> s_Awoken = new HashSet<Component>();
        static readonly HashSet<Component> s_Started = new HashSet<Component>();
        static readonly HashSet<Component> s_Live = new HashSet<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_Objects.Where(go => go.inScene).ToArray();
        }

        internal static IEnumerable<Object> AllObjects()
        {
            return s_Objects.Cast<Object>().Concat(s_Objects.SelectMany(go => go.m_Components)).ToArray();
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!s_Messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Messages[(type, name)] = method;
            }
            return method;
        }

        static void Send(Component c, string message)
        {
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(c, null);
                if (result is IEnumerator routine)
                {
                    StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        static bool IsLive(Component c)
        {
            return !c.m_Destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static List<Component> Subtree(GameObject go)
        {
            List<Component> found = new List<Component>(go.m_Components);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                found.AddRange(Subtree(child.gameObject));
            }
            return found;
        }

        /// <summary>
        /// Applies a change to activation, enabling or parenting, then sends Awake, OnEnable and
        /// OnDisable to the components whose state it changed.
        /// </summary>
        internal static void Change(GameObject go, Action change)
        {
            change();
            Refresh(Subtree(go));
        }

        static void Refresh(List<Component> components)
        {
            foreach (Component c in components)
            {
                bool live = IsLive(c);
                if (!s_Awoken.Contains(c) && !c.m_Destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy)
                {
                    s_Awoken.Add(c);
                    Send(c, "Awake");
                }
                if (live && s_Live.Add(c))
                {
                    Send(c, "OnEnable");
                }
                else if (!IsLive(c) && s_Live.Remove(c))
                {
                    Send(c, "OnDisable");
                }
            }
        }

        internal static void Added(Component c)
        {
            s_Components.Add(c);
            Refresh(new List<Component> { c });
        }

        internal static void DestroyComponent(Component c)
        {
            if (s_Live.Remove(c))
            {
                Send(c, "OnDisable");
            }
            if (s_Awoken.Remove(c))
            {
                Send(c, "OnDestroy");
            }
            c.m_Destroyed = true;
            s_Started.Remove(c);
            s_Components.Remove(c);
        }

        internal static void Destroy(GameObject go)
        {
            if (go.transform.m_Parent != null)
            {
                go.transform.m_Parent.m_Children.Remove(go.transform);
            }
            foreach (Component c in Subtree(go))
            {
                DestroyComponent(c);
                if (!c.gameObject.m_Destroyed)
                {
                    c.gameObject.m_Destroyed = true;
                    s_Objects.Remove(c.gameObject);
                }
            }
        }

        /// <summary>
        /// Clones a hierarchy with its components' fields; references to objects inside the
        /// hierarchy point at their clones. Scripts keep their public fields, as Unity serializes them.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject clone = CloneObject(original, null, map, pairs);
            clone.name = original.name + "(Clone)";
            foreach ((Component source, Component copy) in pairs)
            {
                for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    bool engineType = t.Assembly == typeof(Component).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Private script fields are skipped here even when marked SerializeField,
                        // while Unity's Instantiate copies those fields too.
                        if ((f.IsPublic || engineType) && !f.IsInitOnly && t != typeof(Transform))
                        {
                            object value = f.GetValue(source);
                            // The value is assigned as it stands, so a public list or array ends
                            // up shared by the original and the clone. A public field of a type
                            // Unity cannot serialize is copied as well. Unity's Instantiate gives
                            // the clone its own copy of serialized collections and leaves
                            // unserializable fields at their defaults.
                            f.SetValue(copy, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            Refresh(Subtree(clone));
            return clone;
        }

        static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(original.name, original.transform.GetType());
            map[original] = go;
            go.tag = original.tag;
            go.m_ActiveSelf = original.m_ActiveSelf;
            Transform t = go.transform;
            Transform source = original.transform;
            map[source] = t;
            t.localPosition = source.localPosition;
            t.localRotation = source.localRotation;
            t.localScale = source.localScale;
            t.m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(t);
            }
            foreach (Component c in original.m_Components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                s_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.m_Children)
            {
                CloneObject(child.gameObject, t, map, pairs);
            }
            return go;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (Advance(c))
            {
                s_Coroutines.Add(c);
            }
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Name == name))
            {
                c.m_Done = true;
            }
        }

        static bool Advance(Coroutine c)
        {
            c.m_Frame = Time.frameCount;
            try
            {
                if (c.m_Routine.MoveNext())
                {
                    c.m_Waiting = c.m_Routine.Current;
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            c.m_Done = true;
            return false;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.m_Done = true;
                    continue;
                }
                // A yielded value other than null, a Coroutine, a CustomYieldInstruction or a
                // WaitForEndOfFrame never becomes ready here, so the coroutine stalls for good.
                // Unity instead treats such a value, as in yield return 0, as a wait of one frame.
                bool ready = endOfFrame
                    ? c.m_Waiting is WaitForEndOfFrame
                    : c.m_Frame < Time.frameCount && (c.m_Waiting == null
                        || (c.m_Waiting is Coroutine inner && inner.m_Done)
                        || (c.m_Waiting is CustomYieldInstruction custom && !custom.keepWaiting));
                if (ready)
                {
                    Advance(c);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Broadcast(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!s_Started.Contains(c) && IsLive(c))
                {
                    s_Started.Add(c);
                    Send(c, "Start");
                }
            }
            foreach (Component c in s_Components.ToArray())
            {
                if (s_Started.Contains(c) && IsLive(c))
                {
                    Send(c, message);
                }
            }
        }

        /// <summary>
        /// Runs one frame: FixedUpdate once, Update, coroutines, LateUpdate, then end-of-frame
        /// coroutines. Start is sent before a component's first update.
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Graphics.s_Drawn.Clear();
            Gizmos.s_Lines.Clear();
            // FixedUpdate is sent exactly once per frame here. Unity sends it zero or more times
            // per frame to keep a fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            StepCoroutines(false);
            Broadcast("LateUpdate");
            StepCoroutines(true);
        }

        /// <summary>
        /// Empties the scene: every object is destroyed, so OnDisable lets static events go.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject go in s_Objects.Where(go => go.transform.parent == null).ToArray())
            {
                Destroy(go);
            }
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            Time.frameCount = 0;
            Input.Clear();
            Application.quitRequested = false;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal object m_Waiting;
        internal int m_Frame;
        internal bool m_Done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // This is a fixed 0.02 every frame, unlike Unity, where deltaTime is the measured
            // duration of the last frame.
            get { return 0.02f; }
        }

        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host's loop reads it.</summary>
        public static bool quitRequested;

        public static void Quit()
        {
            // This only sets the flag, while Unity's Quit ends the running player.
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
