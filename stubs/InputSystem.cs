// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions grouped in maps,
// fed by the host through Engine.Stick and Engine.Perform. A disabled action ignores input.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext { }

        internal Vector2 value;
        private int _performedFrame = -1;

        public event Action<CallbackContext> performed;
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public T ReadValue<T>() where T : struct => enabled && value is T read ? read : default;
        /// <summary>True for the whole frame in which the action was performed.</summary>
        public bool WasPerformedThisFrame() => _performedFrame == Time.frameCount;

        internal void Perform()
        {
            if (!enabled) return;
            _performedFrame = Time.frameCount;
            Engine.Try(() => performed?.Invoke(default));
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new();

        public InputAction AddAction(string name)
        {
            var action = new InputAction { actionMap = this };
            _actions.Add(action);
            return action;
        }

        public void Enable() => _actions.ForEach(a => a.Enable());
        public void Disable() => _actions.ForEach(a => a.Disable());
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action;
    }
}
