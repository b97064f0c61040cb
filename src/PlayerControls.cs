/*
 * Builds an input asset with a Player map of five actions, each bound to one control path, and an
 * empty Menu map. SetCallbacks hooks an IPlayerActions object to the Player actions. Enable or
 * Disable switches every map of the asset at once.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// The class that Unity generates from the game's input actions, in its plainest form.
public class PlayerControls
{
	public InputActionAsset asset { get; }
	private readonly InputActionMap m_Player;

	public PlayerControls()
	{
		asset = ScriptableObject.CreateInstance<InputActionAsset>();
		m_Player = asset.AddActionMap("Player");
		m_Player.AddAction("Move", binding: "<Gamepad>/leftStick");
		m_Player.AddAction("Jump", binding: "<Keyboard>/space");
		m_Player.AddAction("Dash", binding: "<Keyboard>/leftShift");
		m_Player.AddAction("Interact", binding: "<Keyboard>/e");
		m_Player.AddAction("PAtk", binding: "<Keyboard>/j");
		asset.AddActionMap("Menu");
	}

	public void Enable() => asset.Enable();
	public void Disable() => asset.Disable();

	/// <summary>
	/// Each read makes a new wrapper over the same map, so callbacks set through it stay on the
	/// actions.
	/// </summary>
	public PlayerActions Player => new PlayerActions(this);

	public struct PlayerActions
	{
		private readonly PlayerControls m_Wrapper;

		public PlayerActions(PlayerControls wrapper) => m_Wrapper = wrapper;

		public void SetCallbacks(IPlayerActions instance)
		{
			Bind("Move", instance.OnMove);
			Bind("Jump", instance.OnJump);
			Bind("Dash", instance.OnDash);
			Bind("Interact", instance.OnInteract);
			Bind("PAtk", instance.OnPAtk);
		}

		private void Bind(string action, System.Action<InputAction.CallbackContext> callback)
		{
			var a = m_Wrapper.m_Player.FindAction(action);
			// All three phases go to the same method, so it must check started, performed or
			// canceled itself. Calling SetCallbacks twice calls that method twice per phase.
			a.started += callback;
			a.performed += callback;
			a.canceled += callback;
		}
	}

	public interface IPlayerActions
	{
		void OnMove(InputAction.CallbackContext context);
		void OnJump(InputAction.CallbackContext context);
		void OnDash(InputAction.CallbackContext context);
		void OnInteract(InputAction.CallbackContext context);
		void OnPAtk(InputAction.CallbackContext context);
	}
}
