// Stand-in for the Unity engine's core (UnityEngine): objects, components and their messages,
// assets, coroutines, logging, time and the key input that the game's scripts call. Plain and small.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This stub can only destroy GameObjects, because a component fails the cast and throws;
        /// Unity's Destroy also removes a single component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        /// <summary>
        /// Copies the object's GameObject with its components and children; the copy's references to
        /// its own parts point at the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            bool loading = Engine.loading;
            Engine.loading = true;
            GameObject copy = source.Copy(copies);
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(Members | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object part && copies.TryGetValue(part, out Object own))
                            field.SetValue(component, own);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.loading = loading;
            copy.Refresh();
            return (T)copies[original];
        }

        /// <summary>Calls the message by name, private or public; an exception is written out.</summary>
        internal void Send(string message, object value = null)
        {
            MethodInfo method = GetType().GetMethod(message, Members);
            if (method != null) Engine.Try(() => method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool inScene = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform transform)
            {
                // A RectTransform takes the place of the plain Transform.
                components.Remove(this.transform);
                this.transform = transform;
            }
            components.Add(component);
            Refresh();
            return component;
        }

        public void SendMessage(string methodName, object value = null)
        {
            // This stub calls the method even on an inactive object and does nothing when no
            // behaviour has it. Unity sends no messages to inactive objects and logs an error when
            // there is no receiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Send(methodName, value);
        }

        internal void Refresh()
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Refresh();
            foreach (Transform child in transform.children.ToList()) child.gameObject.Refresh();
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components.Where(c => c != transform))
            {
                Component clone = component.Clone();
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copies).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; gameObject.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private bool _awake;
        internal bool on, started;

        /// <summary>Sends Awake, OnEnable or OnDisable when the behaviour starts or stops taking part.</summary>
        internal void Refresh()
        {
            bool live = enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy && !Engine.loading;
            if (live == on) return;
            if (live && !_awake)
            {
                _awake = true;
                Send("Awake");
            }
            on = live;
            Send(live ? "OnEnable" : "OnDisable");
        }

        internal override Component Clone()
        {
            var clone = (MonoBehaviour)base.Clone();
            clone._awake = clone.on = clone.started = false;
            return clone;
        }

        public void Invoke(string methodName, float time) => LanreNo.Utils.InvokeUtils.Invoke(this, () => Send(methodName), time);
        public void StartCoroutine(IEnumerator routine) => Engine.Advance(new Engine.Routine { owner = this, routine = routine });
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Makes the asset as the engine loads one: its serializable class fields filled, then OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T asset = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
                if (field.GetValue(asset) == null && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(asset, Activator.CreateInstance(field.FieldType));
            asset.Send("OnEnable");
            return asset;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TextAreaAttribute : PropertyAttribute { }
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
        public string fileName;
    }

    public static class Debug
    {
        private static string _last;
        private static int _lastFrame;

        public static void Log(object message) => Write(message?.ToString());
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message);

        // Like the console's Collapse: a line repeated within two frames is shown once.
        private static void Write(string line)
        {
            bool repeated = line == _last && Time.frameCount - _lastFrame <= 2;
            _last = line;
            _lastFrame = Time.frameCount;
            if (!repeated) Console.WriteLine(line);
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.Quit = true;
    }

    public static class Time
    {
        /// <summary>
        /// The frame time is fixed in this stub, unlike Unity, where it varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static int escapeFrame = -1;
        /// <summary>
        /// This stub only knows Escape, and any other key reads as not pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && escapeFrame == Time.frameCount;
    }
}
