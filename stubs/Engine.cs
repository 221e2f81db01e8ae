// Stand-in for the Unity engine, not the engine itself: the host's side of it. The host registers
// scene builders, starts the game with a scene, sets input controls and steps frames of 0.02 s;
// each frame calls the scripts' own methods in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static string pendingScene;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int frame;

        public static string scene { get; private set; }

        /// <summary>Raised after each scene load with the scene's name.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>The builder makes the scene's objects as its scene file would hold them.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>Starts the game afresh: time 0, no input held, default physics, then the scene.</summary>
        public static void Play(string sceneName)
        {
            frame = 0;
            Time.time = 0;
            InputControl.Reset();
            Physics.Reset();
            Cursor.lockState = CursorLockMode.None;
            Load(sceneName);
        }

        public static void Set(string path, float x, float y = 0) => InputControl.Set(path, new Vector2(x, y));

        /// <summary>One frame: Start where due, FixedUpdate, physics, Update, coroutines, LateUpdate,
        /// destroys, then a pending scene load.</summary>
        public static void Step()
        {
            foreach (var behaviour in Live())
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            Send("FixedUpdate");
            Physics.Simulate();
            Send("Update");
            foreach (var routine in routines.ToList())
            {
                if (routines.Contains(routine) && routine.due <= Time.time + 0.001f)
                    routine.Next();
            }
            Send("LateUpdate");
            while (doomed.Count > 0)
            {
                Kill(doomed[0]);
                doomed.RemoveAt(0);
            }
            if (pendingScene != null)
            {
                var sceneName = pendingScene;
                pendingScene = null;
                Load(sceneName);
            }
            frame++;
            Time.time = frame * Time.deltaTime;
        }

        static void Load(string sceneName)
        {
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList())
                Kill(root);
            scene = sceneName;
            if (builders.TryGetValue(sceneName, out var build))
            {
                building = true;
                build();
                building = false;
                foreach (var root in objects.Where(g => g.transform.parent == null).ToList())
                    Refresh(root);
            }
            SceneLoaded?.Invoke(sceneName);
        }

        static List<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.live).ToList();

        static void Send(string method)
        {
            foreach (var behaviour in Live())
            {
                if (behaviour.live && behaviour.started)
                    Call(behaviour, method);
            }
        }

        /// <summary>Sends a message to the object's live scripts that have the method.</summary>
        internal static void Send(GameObject target, string method, object argument)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.live)
                    Call(behaviour, method, argument);
            }
        }

        static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            var key = (behaviour.GetType(), method);
            if (!methods.TryGetValue(key, out var info))
                methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        /// <summary>Brings the scripts under the object in line with its activity: Awake once and
        /// OnEnable when they become active, OnDisable (and their coroutines stop) when they don't.</summary>
        internal static void Refresh(GameObject root)
        {
            if (building)
                return;
            foreach (var behaviour in root.transform.GetComponentsInChildren<MonoBehaviour>())
            {
                bool active = behaviour.gameObject.activeInHierarchy && !behaviour.destroyed;
                if (active && !behaviour.live)
                {
                    behaviour.live = true;
                    if (!behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        Call(behaviour, "Awake");
                    }
                    Call(behaviour, "OnEnable");
                }
                else if (!active && behaviour.live)
                    Disable(behaviour);
            }
        }

        static void Disable(MonoBehaviour behaviour)
        {
            behaviour.live = false;
            routines.RemoveAll(r => r.owner == behaviour);
            Call(behaviour, "OnDisable");
        }

        static void Kill(GameObject root)
        {
            if (root.destroyed)
                return;
            foreach (var behaviour in root.transform.GetComponentsInChildren<MonoBehaviour>().Where(b => b.live))
                Disable(behaviour);
            foreach (var transform in root.transform.Subtree())
            {
                transform.gameObject.destroyed = true;
                transform.gameObject.components.ForEach(c => c.destroyed = true);
                objects.Remove(transform.gameObject);
            }
            root.transform.SetParent(null);
        }

        /// <summary>Copies the hierarchy to the root: scripts are new instances given the public
        /// fields that are not [NonSerialized], engine components keep their settings, and references
        /// into the hierarchy point at the copies. Returns each original's copy.</summary>
        internal static Dictionary<Object, Object> Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            var root = Copy(original, null, copies);
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (var pair in copies.Where(p => p.Key is MonoBehaviour))
            {
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            }
            Refresh(root);
            return copies;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var clone = component is MonoBehaviour ? (Component)Activator.CreateInstance(component.GetType()) : component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object[] array)
            {
                var copy = (Object[])array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy[i] = (Object)Remap(copy[i], copies);
                return copy;
            }
            return value is Object original && copies.TryGetValue(original, out var clone) ? clone : value;
        }

        /// <summary>Runs to the first yield at once.</summary>
        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            routine.Next();
        }

        class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal float due;

            // WaitForSeconds waits game time; any other yield waits one frame.
            internal void Next()
            {
                if (body.MoveNext())
                    due = Time.time + (body.Current is WaitForSeconds wait ? wait.seconds : 0.01f);
                else
                    routines.Remove(this);
            }
        }
    }
}
