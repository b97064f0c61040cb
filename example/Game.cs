// The host's part of Unity: the player's keys, the frames and one line of what the screen shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Enemies;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
	/// <summary>
	/// The move commands hold this path; PlayerControls binds Move to it, so Set reaches that
	/// action while it is enabled.
	/// </summary>
	private const string Stick = "<Gamepad>/leftStick";
	/// <summary>
	/// Maps each command word to a binding path: the paths of Jump, Dash, Interact and PAtk in
	/// PlayerControls.
	/// </summary>
	private static readonly Dictionary<string, string> Keys = new()
	{
		["space"] = "<Keyboard>/space", ["shift"] = "<Keyboard>/leftShift", ["e"] = "<Keyboard>/e", ["j"] = "<Keyboard>/j"
	};
	/// <summary>
	/// These are the Animator bools that Screen reports; a bool not listed here is never shown.
	/// </summary>
	private static readonly string[] Flags = { "Moving", "Jumping", "Falling", "Landed", "Dashing", "Bashing", "Win", "Boot", "Open", "Close" };

	public static bool running;

	public static void Start()
	{
		Scenes.Register();
		// The project's physics settings: enemies pass interactables by.
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Interactable"));
		running = true;
		// Removing Quit first keeps a repeated Start from subscribing it twice.
		Application.quitting -= Quit;
		Application.quitting += Quit;
		SceneManager.LoadScene("StartMenu");
		Engine.Frame();
		Time.timeScale = 1f;
	}

	private static void Quit() => running = false;

	public static string Do(string line)
	{
		// The line splits into at most two parts: "click Play Button" gives "click" and arg "Play
		// Button". An empty line gives one empty word and ends in the default case.
		var words = line.Trim().Split(' ', 2);
		var arg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "left": InputSystem.Set(Stick, new Vector2(-1f, 0f)); break;
			case "right": InputSystem.Set(Stick, new Vector2(1f, 0f)); break;
			case "stop": InputSystem.Set(Stick, Vector2.zero); break;
			// This is a tap: the key is held for one frame and released before the frame after the
			// switch. An enabled action bound to it therefore gets started, performed, then
			// canceled.
			case "space" or "shift" or "e" or "j":
				InputSystem.Set(Keys[words[0]], Vector2.right);
				Engine.Frame();
				InputSystem.Set(Keys[words[0]], Vector2.zero);
				break;
			// Escape counts as down only in the frame run after the switch.
			case "escape": Input.Press(KeyCode.Escape); break;
			case "enter" or "click":
				var button = words[0] == "enter"
					? EventSystem.current?.currentSelectedGameObject?.GetComponent<Button>()
					: Object.FindObjectsByType<Button>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault(b => b.name == arg);
				if (button == null) return "no button " + (arg == "" ? "selected" : arg);
				button.onClick.Invoke();
				break;
			// Waiting runs whole fixed frames: "wait 1.5" gives 75 frames of 0.02. An unparsable
			// number falls through to the unknown-command reply.
			case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
				Engine.Run(seconds);
				return Screen();
			default: return "unknown command: " + line;
		}
		Engine.Frame();
		return Screen();
	}

	public static string Screen()
	{
		var selected = EventSystem.current?.currentSelectedGameObject;
		var canvases = Object.FindObjectsByType<Canvas>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Where(c => c.enabled);
		var parts = new List<string>
		{
			SceneManager.GetActiveScene().name,
			"selected: " + (selected ? selected.name : "-"),
			"canvases: " + string.Join(", ", canvases.Select(c => c.name))
		};
		var albin = Object.FindFirstObjectByType<Albin>();
		if (albin)
		{
			var t = albin.transform;
			// Facing comes from the sign of the x scale, so a scale of zero reads as left.
			parts.Add($"Albin {(Vector2)t.position} hp {albin.health.hitpoints}/{albin.health._hpMax} facing {(t.localScale.x > 0 ? "right" : "left")} kossus {albin.kontainer.count}");
			var enemies = Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
			parts.Add("enemies: " + string.Join(", ", enemies.Select(e => $"{e.name} {(Vector2)e.transform.position} hp {e.health.hitpoints}")));
			var animators = Object.FindObjectsByType<Animator>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
			// Each animator shows only its true flags, as name[Moving,Jumping]; an animator with
			// none is left out.
			parts.Add("animations: " + string.Join(" ", animators.Select(a => (a.name, flags: Flags.Where(a.GetBool)))
				.Where(a => a.flags.Any()).Select(a => $"{a.name}[{string.Join(",", a.flags)}]")));
			parts.Add("background: " + Object.FindFirstObjectByType<BackgroundCrossfader>().current.name);
		}
		if (Time.timeScale == 0f) parts.Add("paused");
		return string.Join(" | ", parts);
	}
}
