/*
 * Keeps a static reference to the first instance created and switches its PlayerInput between the
 * Menu and Player action maps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance;

    private PlayerInput _playerInput;
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        _playerInput = GetComponent<PlayerInput>();
    }
    
    public void ToMenu() => _playerInput.SwitchCurrentActionMap("Menu");
    public void ToGame() => _playerInput.SwitchCurrentActionMap("Player");
}
