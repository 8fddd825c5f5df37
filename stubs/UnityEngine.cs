// Stand-in of the Unity engine, not the engine: the members the game's scripts call and what the
// engine itself does to run them (objects and components, engine messages, coroutines, prefs). No
// drawing, physics, sound output or animation clips. The player loop is Host, in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;

        public string name
        {
            get { return this is Component component ? component.gameObject.name : objectName; }
            set { if (this is Component component) component.gameObject.name = value; else objectName = value; }
        }

        /// <summary>
        /// Position and rotation are ignored here, unlike Unity, which places the clone at them;
        /// this overload only forwards to the parent overload with no parent.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, (Transform)null);
        }

        /// <summary>
        /// Clones the original's object, its components field by field and its children; references
        /// to objects inside the original point to their copies, as in the engine.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, source.name + "(Clone)", copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields((Component)pair.Key, (Component)pair.Value, copies);
            }
            copy.transform.SetParent(parent, false);
            // Built inactive so that no message reaches a half-copied object.
            copy.SetActive(source.activeSelf);
            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, string name, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name);
            copy.SetActive(false);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                    copies[component] = copy.AddComponent(component.GetType(), false);
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = Copy(child.gameObject, child.name, copies);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }

        /// <summary>
        /// Copies what the engine serializes: public fields that are not [NonSerialized] and
        /// [SerializeField] ones; other fields keep what the constructor gave them.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> copies)
        {
            for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute))) || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Remap(field.GetValue(from), copies));
                }
            }
            if (from is Behaviour behaviour)
                ((Behaviour)to).enabled = behaviour.enabled;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object original)
                return copies.TryGetValue(original, out Object copy) ? copy : original;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), copies), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, copies));
                return copy;
            }
            return value;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Host.Doom(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.Remove(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>Looks at active objects only.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject gameObject in Host.objects)
            {
                if (!gameObject.activeInHierarchy)
                    continue;
                foreach (Component component in gameObject.components)
                {
                    if (type.IsInstanceOfType(component))
                        return component;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Refresh();
        }

        /// <summary>Adds first the components that [RequireComponent] names, as the engine does.</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), true);
        }

        internal Component AddComponent(Type type, bool addRequired)
        {
            if (addRequired)
            {
                foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                {
                    if (components.All(c => !required.type.IsInstanceOfType(c)))
                        AddComponent(required.type, true);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Host.components.Add(component);
            component.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Depth first, this object first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform)
                child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>Sends the activation messages that a change of state calls for, children too.</summary>
        internal void Refresh()
        {
            foreach (Component component in components.ToArray())
                component.Refresh();
            foreach (Transform child in transform)
                child.gameObject.Refresh();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>This object first, then its parents.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        internal virtual void Refresh()
        {
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>There are no positions here, so worldPositionStays changes nothing.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Detach();
            parentTransform = parent;
            if (parent != null)
                parent.children.Add(this);
            gameObject.Refresh();
        }

        internal void Detach()
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = null;
        }

        /// <summary>Walks a copy, so that children may be destroyed or moved on the way.</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        private bool enabledState = true;
        internal bool awoken;
        internal bool isOn;
        internal bool started;

        public bool enabled
        {
            get { return enabledState; }
            set { enabledState = value; Refresh(); }
        }

        /// <summary>
        /// Awake at the first activation, then OnEnable or OnDisable when active and enabled
        /// together change; a deactivated object's coroutines stop.
        /// </summary>
        internal override void Refresh()
        {
            if (gameObject.destroyed)
                return;
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Host.Send(this, "Awake");
            }
            bool on = enabledState && gameObject.activeInHierarchy;
            if (on == isOn)
                return;
            isOn = on;
            if (!gameObject.activeInHierarchy)
                Host.StopRoutines(this);
            Host.Send(this, on ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, body = routine };
            Host.routines.Add(coroutine);
            // The routine starts even if its object is inactive. Unity refuses with an error and
            // returns null in that case.
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Host.StopRoutines(this);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal object waitingFor;
        internal float until;
        internal int frame;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public struct Vector3
    {
        public static Vector3 zero { get { return new Vector3(); } }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        /// <summary>Seconds in the current state: a state lasts one second here.</summary>
        public float normalizedTime;

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    /// <summary>Keeps its state and parameters; there are no clips, so nothing moves.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        private string state;
        private float stateStart = Time.time;

        public void Play(string stateName)
        {
            state = stateName;
            stateStart = Time.time;
        }

        public void SetTrigger(string name)
        {
            // The trigger stays true until ResetTrigger. In Unity, a transition that uses a
            // trigger also clears it.
            parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out bool value) && value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state, normalizedTime = Time.time - stateStart };
        }

        public bool IsInTransition(int layerIndex)
        {
            // Always false in this stub. Unity returns true while a transition between states is
            // running.
            return false;
        }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class SpriteRenderer : Component
    {
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
    }

    public class Rigidbody2D : Component
    {
        public float drag;
        public float gravityScale = 1f;
    }

    /// <summary>Plays nothing aloud: it keeps its state and the one-shots it was asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        [NonSerialized]
        public List<AudioClip> playedOneShots = new List<AudioClip>();
        private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            // isPlaying stays true until Stop is called. In Unity, a clip that does not loop sets
            // it back to false when it ends.
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored, and isPlaying stays as it was. Unity plays the clip once at
            // the source's volume times volumeScale.
            playedOneShots.Add(clip);
        }
    }

    /// <summary>Kept in memory for the run; Host.Clear empties it.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble never reaches 1, so max itself never comes back. Unity's float Range can
            // return max.
            return min + (float)generator.NextDouble() * (max - min);
        }

        /// <summary>
        /// This is in [0, 1) here. Unity's Random.value can also return 1.
        /// </summary>
        public static float value { get { return (float)generator.NextDouble(); } }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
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
    }

    public static class Application
    {
        /// <summary>True unless the host says it runs in the editor.</summary>
        public static bool isPlaying { get; set; } = true;

        /// <summary>The game's Assets folder, by default under the working folder.</summary>
        public static string dataPath { get; set; } = DefaultDataPath;

        internal static string DefaultDataPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Alpha1 = 49
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing and returns nothing. Unity starts an unload of the unused assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    /// <summary>Hands on to System.Text.Json with public fields.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // System.Text.Json also writes public properties and leaves out private
            // [SerializeField] fields. Unity's JsonUtility does the reverse on both counts.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                throw new ArgumentException("JSON parse error: The document is empty.");
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
