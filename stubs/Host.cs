// Stand-in of the engine's player loop, not the engine: it runs frames, sends the engine messages,
// steps coroutines, carries out Destroy, and sends the application and editor messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static int frameCount;

        /// <summary>
        /// One frame: Start for the behaviours that have not started, Update, the coroutines that are
        /// due, those waiting for the end of the frame, then the Destroy calls that are due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.down.Clear();
            Input.down.UnionWith(pressed);
            pressed.Clear();

            Behaviour[] behaviours = components.OfType<Behaviour>().ToArray();
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.isOn && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.isOn && behaviour.started)
                    Send(behaviour, "Update");
            }

            Step(r => !(r.waitingFor is WaitForEndOfFrame) && r.frame < frameCount && Time.time >= r.until);
            Step(r => r.waitingFor is WaitForEndOfFrame);

            foreach (KeyValuePair<Object, float> entry in doomed.Where(d => d.Value <= Time.time).ToArray())
            {
                doomed.Remove(entry);
                Remove(entry.Key);
            }
        }

        /// <summary>Sends OnApplicationPause to every behaviour of the active objects.</summary>
        public static void Pause(bool paused)
        {
            SendAll("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            SendAll("OnApplicationQuit");
        }

        /// <summary>The key reads as pressed in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        /// <summary>Sends OnValidate, as the editor does when a field changes in the inspector.</summary>
        public static void Validate(MonoBehaviour target)
        {
            Send(target, "OnValidate");
        }

        /// <summary>Unloads the objects and resets time, as a new start of the game; PlayerPrefs stay.</summary>
        public static void Unload()
        {
            objects.Clear();
            components.Clear();
            routines.Clear();
            doomed.Clear();
            pressed.Clear();
            Input.down.Clear();
            frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
        }

        /// <summary>Unloads everything, PlayerPrefs and the host's settings too, before another run.</summary>
        public static void Clear()
        {
            Unload();
            PlayerPrefs.DeleteAll();
            Application.isPlaying = true;
            Application.dataPath = Application.DefaultDataPath;
        }

        internal static void Doom(Object target, float time)
        {
            doomed.Add(new KeyValuePair<Object, float>(target, time));
        }

        /// <summary>Destroys an object with its children, or a component, now.</summary>
        internal static void Remove(Object target)
        {
            if (target is GameObject gameObject)
            {
                if (gameObject.destroyed)
                    return;
                gameObject.SetActive(false);
                foreach (Transform child in gameObject.transform)
                    Remove(child.gameObject);
                gameObject.transform.Detach();
                gameObject.destroyed = true;
                objects.Remove(gameObject);
                foreach (Component component in gameObject.components)
                    Forget(component);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                Forget(component);
            }
        }

        private static void Forget(Component component)
        {
            components.Remove(component);
            StopRoutines(component);
        }

        internal static void StopRoutines(Component owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        internal static void Advance(Coroutine routine)
        {
            if (!routines.Contains(routine))
                return;
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.waitingFor = routine.body.Current;
            routine.frame = frameCount;
            WaitForSeconds wait = routine.waitingFor as WaitForSeconds;
            routine.until = wait == null ? 0f : Time.time + wait.seconds;
        }

        private static void Step(Func<Coroutine, bool> due)
        {
            foreach (Coroutine routine in routines.Where(due).ToArray())
                Advance(routine);
        }

        private static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message, args);
            }
        }

        /// <summary>
        /// Calls the message's method, public or private, found by name on the class or its bases;
        /// a component without one is skipped.
        /// </summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            string key = type.FullName + ":" + message + ":" + args.Length;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type current = type; method == null && current != typeof(MonoBehaviour) && current != null; current = current.BaseType)
                {
                    method = current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
