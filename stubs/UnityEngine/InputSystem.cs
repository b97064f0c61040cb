// Stands in for Unity's Input System package (UnityEngine.InputSystem): action assets, maps and actions,
// PlayerInput, and a plain device that the host drives by binding path.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public enum InputActionPhase { Started, Performed, Canceled }

	public class InputActionAsset : ScriptableObject
	{
		private readonly List<InputActionMap> _maps = new();

		public InputActionMap AddActionMap(string name)
		{
			var map = new InputActionMap(name);
			_maps.Add(map);
			return map;
		}

		/// <summary>
		/// Names match case-sensitively here; the Input System compares map and action names
		/// ignoring case.
		/// </summary>
		public InputActionMap FindActionMap(string nameOrId) => _maps.Find(m => m.name == nameOrId);
		public void Enable() => _maps.ForEach(m => m.Enable());
		public void Disable() => _maps.ForEach(m => m.Disable());
	}

	public class InputActionMap
	{
		private readonly List<InputAction> _actions = new();

		public InputActionMap(string name) => this.name = name;

		public string name { get; }

		public InputAction AddAction(string name, string binding)
		{
			var action = new InputAction(name, binding);
			_actions.Add(action);
			return action;
		}

		public InputAction FindAction(string nameOrId) => _actions.Find(a => a.name == nameOrId);
		public void Enable() => _actions.ForEach(a => a.Enable());
		public void Disable() => _actions.ForEach(a => a.Disable());
	}

	public class InputAction
	{
		internal static readonly List<InputAction> Enabled = new();
		internal readonly string binding;
		private Vector2 _value;

		public InputAction(string name, string binding)
		{
			this.name = name;
			this.binding = binding;
		}

		public string name { get; }
		public bool enabled => Enabled.Contains(this);
		public event Action<CallbackContext> started, performed, canceled;

		// An enabled action picks up a control that is already held.
		public void Enable()
		{
			if (enabled) return;
			Enabled.Add(this);
			if (InputSystem.State.TryGetValue(binding, out var held)) Actuate(held);
		}

		// Disabling cancels an action in progress.
		public void Disable()
		{
			Actuate(Vector2.zero);
			Enabled.Remove(this);
		}

		internal void Actuate(Vector2 value)
		{
			var was = _value != Vector2.zero;
			_value = value;
			if (value == Vector2.zero)
			{
				if (was) canceled?.Invoke(new CallbackContext(this, InputActionPhase.Canceled));
				return;
			}
			if (!was) started?.Invoke(new CallbackContext(this, InputActionPhase.Started));
			performed?.Invoke(new CallbackContext(this, InputActionPhase.Performed));
		}

		public readonly struct CallbackContext
		{
			private readonly InputAction _action;
			private readonly InputActionPhase _phase;

			internal CallbackContext(InputAction action, InputActionPhase phase)
			{
				_action = action;
				_phase = phase;
			}

			public bool started => _phase == InputActionPhase.Started;
			public bool performed => _phase == InputActionPhase.Performed;
			public bool canceled => _phase == InputActionPhase.Canceled;
			public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)_action._value;
		}
	}

	// The plain device: a control is set by its binding path, and each enabled action bound to it fires.
	public static class InputSystem
	{
		internal static readonly Dictionary<string, Vector2> State = new();

		public static void Set(string path, Vector2 value)
		{
			State[path] = value;
			foreach (var action in InputAction.Enabled.ToArray())
				if (action.binding == path) action.Actuate(value);
		}
	}

	/// <summary>
	/// No map is enabled here until SwitchCurrentActionMap is called; Unity's PlayerInput enables
	/// its default map when it is enabled.
	/// </summary>
	public class PlayerInput : MonoBehaviour
	{
		public InputActionAsset actions;
		public InputActionMap currentActionMap { get; private set; }

		public void SwitchCurrentActionMap(string mapNameOrId)
		{
			currentActionMap?.Disable();
			currentActionMap = actions.FindActionMap(mapNameOrId);
			currentActionMap.Enable();
		}
	}
}
