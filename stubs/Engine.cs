// Stand-in for the Unity engine's player loop, scene loading and physics step, with the few calls
// that the console host and the tests make to do the engine's part: build scenes, run frames, input.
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
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator routine;
            internal int resumeFrame;
        }

        /// <summary>The objects of the loaded scene, for the host to look at.</summary>
        public static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> destroyed = new();
        internal static readonly List<Routine> routines = new();
        internal static bool loading;
        internal static string pendingScene;
        private static readonly Dictionary<string, Action> _builders = new();
        private static readonly List<InputAction> _input = new();
        private static readonly HashSet<(Collider, Collider)> _contacts = new();
        private static bool _escape;

        public static bool Quit { get; set; }
        public static string Scene { get; private set; }

        public static void Register(string scene, Action build) => _builders[scene] = build;
        /// <summary>Takes a prefab out of the scene: it takes no part in frames or contacts.</summary>
        public static void Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            prefab.inScene = false;
            foreach (Transform child in prefab.transform.children) Prefab(child.gameObject);
        }
        public static void Stick(InputAction action, Vector2 value) => action.value = value;
        public static void Perform(InputAction action) => _input.Add(action);
        public static void PressEscape() => _escape = true;

        /// <summary>
        /// One frame: input, FixedUpdate and the physics step, Update, then coroutines and tweens;
        /// destroyed objects and a scene load go at its end.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
                if (behaviour.on && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            if (_escape) Input.escapeFrame = Time.frameCount;
            _escape = false;
            foreach (InputAction action in _input.ToList()) action.Perform();
            _input.Clear();
            Broadcast("FixedUpdate");
            Simulate();
            Broadcast("Update");
            foreach (Routine routine in routines.ToList())
                if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy) routines.Remove(routine);
                else if (routine.resumeFrame <= Time.frameCount && routines.Contains(routine)) Advance(routine);
            LeanTween.Step();
            foreach (GameObject gameObject in destroyed.ToList()) Remove(gameObject);
            destroyed.Clear();
            if (pendingScene != null) Load();
        }

        internal static List<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

        internal static void Try(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        internal static void Advance(Routine routine)
        {
            bool more = false;
            Try(() => more = routine.routine.MoveNext());
            routines.Remove(routine);
            if (!more) return;
            routine.resumeFrame = Time.frameCount + (routine.routine.Current is WaitForSeconds wait ? Math.Max(1, (int)MathF.Round(wait.seconds / Time.deltaTime)) : 1);
            routines.Add(routine);
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
                if (behaviour.on && behaviour.started) behaviour.Send(message);
        }

        /// <summary>
        /// Moves bodies by their velocity, then sends OnTriggerEnter and OnTriggerExit to both sides
        /// of each pair of enabled colliders whose bounds start or stop overlapping.
        /// </summary>
        private static void Simulate()
        {
            foreach (Rigidbody body in Active<Rigidbody>()) body.Simulate();
            List<Collider> colliders = Active<Collider>().Where(c => c.enabled).ToList();
            var live = new HashSet<Collider>(colliders);
            _contacts.RemoveWhere(pair => !live.Contains(pair.Item1) || !live.Contains(pair.Item2));
            Bounds[] bounds = colliders.Select(c => c.bounds).ToArray();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    if (!bounds[i].Intersects(bounds[j])) { if (_contacts.Remove(pair)) Touch(pair, "OnTriggerExit"); }
                    else if (_contacts.Add(pair)) entered.Add(pair);
                }
            // Exits go first, so a step from one object onto the next ends on the next.
            foreach (var pair in entered) Touch(pair, "OnTriggerEnter");
        }

        private static void Touch((Collider a, Collider b) pair, string message)
        {
            pair.a.gameObject.SendMessage(message, pair.b);
            pair.b.gameObject.SendMessage(message, pair.a);
        }

        private static void Remove(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            foreach (Transform child in gameObject.transform.children.ToList()) Remove(child.gameObject);
            gameObject.inScene = false;
            gameObject.Refresh();
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components) component.destroyed = true;
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            objects.Remove(gameObject);
        }

        /// <summary>Unloads the scene's objects, then builds the pending scene and wakes its objects.</summary>
        private static void Load()
        {
            Scene = pendingScene;
            pendingScene = null;
            foreach (GameObject gameObject in objects.ToList()) Remove(gameObject);
            loading = true;
            _builders[Scene]();
            loading = false;
            foreach (GameObject gameObject in objects.ToList()) gameObject.Refresh();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
