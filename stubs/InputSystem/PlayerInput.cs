// Stand-in for Unity (not the engine): PlayerInput in Send Messages mode, and the InputValue it sends.
using System;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object _value;

        internal InputValue(object value, bool isPressed)
        {
            _value = value;
            this.isPressed = isPressed;
        }

        public bool isPressed { get; }

        public TValue Get<TValue>() where TValue : struct => _value is TValue v ? v : default;
    }

    /// <summary>
    /// While enabled, its actions are enabled and each performed or canceled action sends
    /// On&lt;Action&gt;(InputValue) to its GameObject.
    /// </summary>
    public class PlayerInput : Behaviour
    {
        [SerializeField] private InputActionAsset m_Actions;
        // Whether m_Actions is this instance's own copy (clones copy the reference, not the state).
        [NonSerialized] private bool _ownsActions;
        [NonSerialized] private InputActionAsset _active;
        [NonSerialized] private Action<InputAction.CallbackContext> _send;

        public InputActionAsset actions
        {
            get
            {
                if (!_ownsActions && m_Actions != null)
                {
                    m_Actions = m_Actions.Clone();
                    _ownsActions = true;
                }
                return m_Actions;
            }
            set
            {
                bool active = _active != null;
                if (active) OnDisable();
                m_Actions = value;
                _ownsActions = true;
                if (active) OnEnable();
            }
        }

        private void OnEnable()
        {
            var asset = actions;
            if (asset == null || _active != null) return;
            _active = asset;
            _send ??= Send;
            foreach (var (_, action) in asset.actions)
            {
                action.performed += _send;
                action.canceled += _send;
            }
            asset.Enable();
        }

        private void OnDisable()
        {
            if (_active == null) return;
            foreach (var (_, action) in _active.actions)
            {
                action.performed -= _send;
                action.canceled -= _send;
            }
            _active.Disable();
            _active = null;
        }

        private void Send(InputAction.CallbackContext context) =>
            Engine.Send(gameObject, "On" + context.action.name, new InputValue(context.value, context.performed));
    }
}
