// Stand-in for the Unity engine's input system, not the package itself: controls by path that the
// host sets, the mouse and the gamepad, and actions that raise their events as bound controls change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>A control such as "&lt;Keyboard&gt;/space" (1 pressed) or "&lt;Mouse&gt;/delta".</summary>
    public class InputControl
    {
        static readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>();
        Vector2 value;

        public Vector2 ReadValue() => value;

        internal static InputControl At(string path) =>
            controls.TryGetValue(path, out var control) ? control : controls[path] = new InputControl();

        internal static void Set(string path, Vector2 value)
        {
            At(path).value = value;
            foreach (var action in InputAction.enabled.ToList())
                action.Check();
        }

        internal static void Reset()
        {
            foreach (var control in controls.Values)
                control.value = default;
            InputAction.enabled.Clear();
        }
    }

    public class Mouse
    {
        /// <summary>
        /// Mouse.current and Gamepad.current are never null here, while Unity's are null when no
        /// such device is present; both controls read (0, 0) until the host sets them.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public readonly InputControl delta = InputControl.At("<Mouse>/delta");
    }

    public class Gamepad
    {
        public static Gamepad current { get; } = new Gamepad();
        public readonly InputControl rightStick = InputControl.At("<Gamepad>/rightStick");
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public class InputActionMap
    {
        public readonly string name;
        readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name)
        {
            this.name = name;
        }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());

        public void Disable() => actions.ForEach(a => a.Disable());
    }

    /// <summary>Leaving zero raises started then performed, another non-zero value performed, and
    /// zero again canceled; a pass-through action raises performed on every change.</summary>
    public class InputAction
    {
        internal static readonly List<InputAction> enabled = new List<InputAction>();
        public readonly string name;
        readonly InputActionType type;
        readonly string binding;
        readonly Dictionary<string, string> parts = new Dictionary<string, string>();
        Vector2 last;

        public event Action<CallbackContext> started, performed, canceled;

        internal InputAction(string name, InputActionType type, string binding)
        {
            this.name = name;
            this.type = type;
            this.binding = binding;
        }

        /// <summary>"2DVector" from the parts Up, Down, Left and Right.</summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public void Enable()
        {
            if (!enabled.Contains(this))
                enabled.Add(this);
        }

        public void Disable() => enabled.Remove(this);

        float Part(string part) => InputControl.At(parts[part]).ReadValue().x;

        internal void Check()
        {
            // Up and Right held together give (1, 1) here, whereas Unity's 2DVector composite by
            // default normalizes the diagonal to about (0.71, 0.71).
            var value = parts.Count > 0 ? new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down")) : InputControl.At(binding).ReadValue();
            if (value.x == last.x && value.y == last.y)
                return;
            bool wasZero = last.x == 0 && last.y == 0;
            last = value;
            var context = new CallbackContext { value = value };
            if (type == InputActionType.PassThrough)
                performed?.Invoke(context);
            else if (wasZero)
            {
                started?.Invoke(context);
                performed?.Invoke(context);
            }
            else if (value.x == 0 && value.y == 0)
                canceled?.Invoke(context);
            else
                performed?.Invoke(context);
        }

        public struct CallbackContext
        {
            /// <summary>
            /// Reading a float from a Vector2 action gives its x here, whereas Unity throws an
            /// InvalidOperationException when the requested type does not match the control's value
            /// type.
            /// </summary>
            internal Vector2 value;

            /// <summary>A Vector2, or a button's float.</summary>
            public T ReadValue<T>() where T : struct => (T)(typeof(T) == typeof(Vector2) ? (object)value : value.x);
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;

            internal CompositeSyntax(InputAction action)
            {
                this.action = action;
            }

            public CompositeSyntax With(string part, string binding)
            {
                action.parts[part] = binding;
                return this;
            }
        }
    }
}
