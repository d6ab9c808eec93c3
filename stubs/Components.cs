// Stand-in for the Unity engine's built-in components (UnityEngine) and TextMeshPro's text (TMPro):
// transforms, plain physics bodies and colliders, and sound, animation and screen kept plain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Keeps its place relative to its parent, so children move and turn with it.</summary>
    public class Transform : Component
    {
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new();

        public Transform parent => _parent;

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _parent.rotation * _localPosition;
            set => _localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        /// <summary>Keeps the world position and rotation.</summary>
        public void SetParent(Transform parent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            gameObject.Refresh();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>Bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x = sizeDelta.x / 2, y = sizeDelta.y / 2;
            fourCornersArray[0] = position + new Vector3(-x, -y, 0);
            fourCornersArray[1] = position + new Vector3(-x, y, 0);
            fourCornersArray[2] = position + new Vector3(x, y, 0);
            fourCornersArray[3] = position + new Vector3(x, -y, 0);
        }
    }

    /// <summary>No gravity and no collision response: the physics step moves it by its velocity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        private Vector3? _moveTo;

        public void MovePosition(Vector3 position) => _moveTo = position;

        internal void Simulate()
        {
            if (_moveTo.HasValue) transform.position = _moveTo.Value;
            else if (!isKinematic) transform.position += velocity * Time.deltaTime;
            _moveTo = null;
        }
    }

    /// <summary>A box of the given size around its transform.</summary>
    public class Collider : Behaviour
    {
        public Vector3 size = new(1, 1, 1);
        public Bounds bounds => new(transform.position, size);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Console.WriteLine("Sound: " + name);
        /// <summary>Plays the clip on its own, apart from any object.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("Sound: " + clip.name);
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new();
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Active<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>Seen from above: a world unit is twenty pixels from the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new(Screen.width / 2 + (position.x - transform.position.x) * 20, Screen.height / 2 + (position.z - transform.position.z) * 20, Vector3.Distance(position, transform.position));
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
