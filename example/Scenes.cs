// The game's scenes, built in code as the editor's scene files would hold them; art and sounds are blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using AlbinBehaviour;
using Cinemachine;
using Enemies;
using Environment;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scenes are built in code: Register ties each scene name to a method that builds that scene's
/// objects. The two levels share one builder and differ only in the scene name passed as next,
/// which the win canvas's Continue button later hands to GameController.NextScene. Level1 leads to
/// Level2, and Level2 leads back to StartMenu.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		SceneManager.Register("StartMenu", Menu);
		SceneManager.Register("Level1", () => Level("Level2"));
		SceneManager.Register("Level2", () => Level("StartMenu"));
	}

	/// <summary>
	/// Builds three canvases under one StartMenu object and hands all three to StartMenu, so it can
	/// switch between them. Each canvas holds only the buttons for its own step: Start and Quit,
	/// then Let's go, then Level 1.
	/// </summary>
	private static void Menu()
	{
		Obj("EventSystem").AddComponent<EventSystem>();
		var menu = Obj("StartMenu");
		var start = menu.AddComponent<StartMenu>();
		var initial = Canvas("InitialCanvas", menu.transform).gameObject;
		var information = Canvas("InformationCanvas", menu.transform).gameObject;
		var levels = Canvas("LevelSelectCanvas", menu.transform).gameObject;
		var select = levels.AddComponent<LevelSelect>();
		start.initialCanvas = initial;
		start.informationCanvas = information;
		start.levelSelectCanvas = levels;
		// Set stores the sound and the three buttons in private fields by name. A Button is a
		// Component, so if a field is declared as GameObject, Set stores the button's object
		// instead of the component.
		Set(start, ("clickSoundEffect", Sound(menu)),
			("_start", Button("Start", initial, start.onPlayButtonPressed)),
			("_letsGo", Button("Let's go", information, start.OnLetsGoPressed)),
			("_level1", Button("Level 1", levels, () => select.SelectLevel("Level1"))));
		// Quit is only wired to its click handler; no field keeps it.
		Button("Quit", initial, start.onQuitButtonPressed);
	}

	/// <summary>
	/// Builds a whole level. next is the scene name that the win canvas's Continue button opens.
	/// </summary>
	private static void Level(string next)
	{
		Obj("EventSystem").AddComponent<EventSystem>();
		// Positions are box centres, so the ground spans x from -20 to 60 with its top at y 0. The
		// platforms' tops sit at y 2, 4 and 6.
		Solid("Ground", 20f, -0.5f, 80f, 1f);
		Solid("Platform1", -8f, 1.75f, 3f, 0.5f);
		Solid("Platform2", -12f, 3.75f, 3f, 0.5f);
		Solid("Platform3", -8f, 5.75f, 3f, 0.5f);

		// The box is 1 high and its centre is at y 0.5, so Albin starts exactly on the ground's
		// top at y 0. The tag "Albin" is what Key's trigger checks before it follows him.
		var albinObj = Obj("Albin", null, 0f, 0.5f, "Albin");
		albinObj.tag = "Albin";
		var rb = albinObj.AddComponent<Rigidbody2D>();
		rb.gravityScale = 3f;
		rb.mass = 4f;
		Box(albinObj, 1f, 1f, false);
		var health = Health(albinObj, 3);
		// At y -0.55 the ground check sits just under the bottom edge of the box, which is at
		// -0.5. The attack point sits 0.8 ahead of the centre.
		var groundCheck = Obj("GroundCheck", albinObj.transform, 0f, -0.55f);
		var attackPoint = Obj("AttackPoint", albinObj.transform, 0.8f, 0f);
		var representation = Obj("AlbinSprite", albinObj.transform);
		representation.AddComponent<Animator>().AddEvent("Bashing", "PickSprite");
		var picker = representation.AddComponent<RandomSpritePicker>();
		// The container has a single kossu slot, hidden at first. The first pickup shows it and
		// moves count to 1.
		var kontainer = Obj("KossuKontainer", albinObj.transform, 0f, 0.8f).AddComponent<KossuKontainer>();
		var kossu = Obj("Kossu", kontainer.transform);
		kossu.SetActive(false);
		kontainer.kossus = new[] { kossu };
		var mixer = new AudioMixer();
		var albin = albinObj.AddComponent<Albin>();
		albin.pAttackRender = attackPoint.AddComponent<SpriteRenderer>();
		albin.albinRender = representation.AddComponent<SpriteRenderer>();
		albin.mixer = new AudioMixerGroup { audioMixer = mixer };
		albin.snapshots = new[] { new AudioMixerSnapshot { audioMixer = mixer }, new AudioMixerSnapshot { audioMixer = mixer } };
		albin.kontainer = kontainer;
		// GetMask returns an int, and FieldInfo.SetValue applies no implicit conversion, so the
		// value is cast to LayerMask to match the field's type. The body's gravityScale and
		// Albin's own gravityScale field are both set to 3.
		Set(albin, ("rb", rb), ("gravityScale", 3f), ("groundCheck", groundCheck.transform), ("pAttack", attackPoint.transform),
			("albinRepresentation", representation), ("enemyLayer", (LayerMask)LayerMask.GetMask("Enemy")),
			("kossuAnimator", new[] { kossu.AddComponent<Animator>() }), ("moveSpeed", 5f), ("jumpForce", 48f), ("acceleration", 160f),
			("timeInvulnerable", 1f), ("damage", 1), ("knockbackMultiplier", 20f));
		// Each of the seven fields, jumpSoundEffect through damageSoundEffect, gets its own
		// AudioSource on Albin's object.
		foreach (var sound in new[] { "jump", "death", "walk", "dash", "bash", "heal", "damage" })
			Set(albin, (sound + "SoundEffect", Sound(albinObj)));
		picker.dmg.AddListener(albin.ApplyDamageCollision2D);

		// The handler sits at Albin's start point (0, 0.5) and uses its own transform as the spawn
		// point, so a reset puts Albin back where the level began.
		var handler = Obj("AlbinHandler", null, 0f, 0.5f).AddComponent<AlbinHandler>();
		var camera = Obj("Camera");
		var custom = camera.AddComponent<CustomCamera>();
		custom.cam = camera.AddComponent<Camera>();
		custom.cmCam = camera.AddComponent<CinemachineVirtualCamera>();
		custom.cmCam.Follow = albinObj.transform;
		handler.mSpawnPoint = handler.transform;
		handler.mAlbin = albin;
		handler.cm = custom.cmCam;
		// Albin's death runs the handler's reset.
		health.onPlayerDeath.AddListener(handler.ResetAlbin);
		Obj("EnemyController").AddComponent<EnemyController>();
		Obj("EnvironmentController").AddComponent<EnvironmentController>();
		var game = Obj("GameController").AddComponent<GameController>();
		Set(game, ("continueSoundEffect", Sound(game.gameObject)));

		// A refill bottle at x -3 with a 0.5 trigger box and a 3-second cooldown.
		var bottle = Obj("Bottle", null, -3f, 0.5f, "Interactable");
		Box(bottle, 0.5f, 0.5f, true);
		var refill = bottle.AddComponent<ResetJumpDash>();
		refill.albin = albin;
		refill.pSys = bottle.AddComponent<ParticleSystem>();
		refill.sr = bottle.AddComponent<SpriteRenderer>();
		refill.cooldown = 3f;
		Set(refill, ("beerSoundEffect", Sound(bottle)));

		// Both listeners run on one interaction, in the order they were added: health.HealToFull
		// first, then albin.Heal.
		var station = Interactable<ChargingStation>("ChargingStation", 3f, 1f);
		station.interactionEvent.AddListener(health.HealToFull);
		station.interactionEvent.AddListener(albin.Heal);

		var computer = Interactable<Computer>("Computer", 6f, 1f);
		computer.animator = computer.gameObject.AddComponent<Animator>();
		Set(computer, ("computerSoundEffect", Sound(computer.gameObject)));

		// The DateVatten and the Cage share x 9. The cage's trigger is 2 wide against the
		// DateVatten's 1.
		var vatten = Interactable<DateVatten>("DateVatten", 9f, 1f);
		vatten.animator = vatten.gameObject.AddComponent<Animator>();
		// The win canvas stays hidden until a win. Its Continue lambda captures next, so each
		// level opens its own follow-up scene.
		vatten.winCanvas = Canvas("WinCanvas", null);
		vatten.winCanvas.gameObject.SetActive(false);
		Button("Continue", vatten.winCanvas.gameObject, () => game.NextScene(next));
		vatten.interactionEvent.AddListener(handler.PickUpKossu);
		Set(vatten, ("winSoundEffect", Sound(vatten.gameObject)));
		var cage = Interactable<Cage>("Cage", 9f, 2f);
		// The two labels are separate canvases, CanOpen and CantOpen, under the cage, which
		// decides which one to show.
		cage.canOpen = Label("CanOpen", cage.transform);
		cage.cantOpen = Label("CantOpen", cage.transform);
		cage.interactionEvent.AddListener(cage.InteractionEvent);

		// The key is not an InteractableBase. It is taken by touching its trigger, at x 13.
		var key = Obj("Key", null, 13f, 0.5f, "Interactable");
		Box(key, 0.5f, 0.5f, true);
		key.AddComponent<Key>();

		// An inactive template on the Enemy layer. The pooler at x 24 holds 3 copies and releases
		// them 2 seconds apart; the spawner sits at x 18.
		var prefab = Obj("Enemy", null, 0f, 0f, "Enemy");
		prefab.SetActive(false);
		var enemyBody = prefab.AddComponent<Rigidbody2D>();
		Box(prefab, 1f, 1f, false);
		Health(prefab, 2);
		Set(prefab.AddComponent<Enemy>(), ("rb", enemyBody), ("sr", prefab.AddComponent<SpriteRenderer>()), ("moveSpeed", 2f),
			("damage", 1), ("timeInvulnerable", 0.5f), ("knockbackMultiplier", 6f));
		var pooler = Obj("Pooler", null, 24f, 0.5f).AddComponent<ObjectPooler>();
		Obj("Door", pooler.transform).AddComponent<Animator>().gameObject.AddComponent<DecoupledAnimator>();
		pooler.gObj = prefab;
		pooler.size = 3;
		pooler.interval = 2f;
		pooler.animationStartOffset = 0.5f;
		Obj("Spawner", null, 18f, 0.5f).AddComponent<SpawnerController>().pooler = pooler;

		// PausePanel holds two canvases. Resume and Back are kept in fields, while the other four
		// buttons are only wired to their handlers.
		var pause = Obj("PauseMenu").AddComponent<PauseMenu>();
		pause.pauseMenu = Obj("PausePanel", pause.transform);
		pause.pauseCanvas = Canvas("PauseCanvas", pause.pauseMenu.transform).gameObject;
		pause.controlsCanvas = Canvas("ControlsCanvas", pause.pauseMenu.transform).gameObject;
		Set(pause, ("clickSoundEffect", Sound(pause.gameObject)),
			("Resume", Button("Resume", pause.pauseCanvas, pause.ResumeGame)), ("Back", Button("Back", pause.controlsCanvas, pause.GoBack)));
		Button("Controls", pause.pauseCanvas, pause.OpenControls);
		Button("Main Menu", pause.pauseCanvas, pause.GoToMainMenu);
		Button("Restart", pause.pauseCanvas, pause.RestartLevel);
		Button("Quit", pause.pauseCanvas, pause.QuitGame);
		var input = Obj("InputManager");
		input.AddComponent<PlayerInput>().actions = new PlayerControls().asset;
		input.AddComponent<InputManager>();

		// Three backgrounds form a chain, 0 to 1 to 2, through fadeTo and fadeFrom. The crossfader
		// starts on the first and gets markers at y 3 and y 5.
		var images = new[] { "Forratt", "Huvudratt", "Efterratt" }.Select(n => Obj(n).AddComponent<Image>().gameObject.AddComponent<BackgroundImage>()).ToArray();
		images[0].fadeTo = images[1];
		(images[1].fadeFrom, images[1].fadeTo) = (images[0], images[2]);
		images[2].fadeFrom = images[1];
		var fader = Obj("Background").AddComponent<BackgroundCrossfader>();
		fader.current = images[0];
		fader.albin = albin;
		fader.first = Obj("FirstHeight", null, 0f, 3f).transform;
		fader.second = Obj("SecondHeight", null, 0f, 5f).transform;
	}

	/// <summary>
	/// The layer is looked up by name. Without a parent, the local position is the world position,
	/// with z at 0.
	/// </summary>
	private static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, string layer = "Default")
	{
		var g = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
		g.transform.SetParent(parent);
		g.transform.localPosition = new Vector3(x, y);
		return g;
	}

	// Private serialized fields, as the scene file sets them.
	private static void Set(object target, params (string field, object value)[] fields)
	{
		foreach (var (name, value) in fields)
		{
			FieldInfo f = null;
			// GetField with these flags never returns a private field declared on a base class, so
			// the loop walks up through the base types until some type declares the name. A name
			// that no type in the chain declares leaves t null and ends in a
			// NullReferenceException.
			for (var t = target.GetType(); f == null; t = t.BaseType)
				f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A Component is stored as its GameObject only when the field is declared as
			// GameObject. Any other value is stored unchanged, so its type must match the field
			// exactly.
			f.SetValue(target, value is Component c && f.FieldType == typeof(GameObject) ? c.gameObject : value);
		}
	}

	private static void Box(GameObject g, float width, float height, bool trigger)
	{
		var box = g.AddComponent<Collider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
	}

	private static void Solid(string name, float x, float y, float width, float height) => Box(Obj(name, null, x, y, "Ground"), width, height, false);

	/// <summary>
	/// Each call adds a new AudioSource, so one object can carry several, as Albin's object does.
	/// </summary>
	private static AudioSource Sound(GameObject g) => g.AddComponent<AudioSource>();

	private static Canvas Canvas(string name, Transform parent) => Obj(name, parent).AddComponent<Canvas>();

	private static RectTransform Label(string name, Transform parent) => Canvas(name, parent).gameObject.AddComponent<RectTransform>();

	private static Button Button(string name, GameObject canvas, UnityAction onClick)
	{
		var button = Obj(name, canvas.transform).AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// The health canvas is named after its owner, such as AlbinHealth, and its Fill image is the
	/// bar that health updates.
	/// </summary>
	private static Health Health(GameObject g, int hitpoints)
	{
		var health = g.AddComponent<Health>();
		health._hpMax = hitpoints;
		health.canvas = Canvas(g.name + "Health", g.transform);
		health.representation = Obj("Fill", health.canvas.transform).AddComponent<Image>();
		return health;
	}

	/// <summary>
	/// Each interactable stands at y 0.5 on a square trigger. Its hint canvas is named name+"Hint",
	/// such as ComputerHint.
	/// </summary>
	private static T Interactable<T>(string name, float x, float size) where T : InteractableBase
	{
		var g = Obj(name, null, x, 0.5f, "Interactable");
		Box(g, size, size, true);
		var interactable = g.AddComponent<T>();
		interactable.interactText = Canvas(name + "Hint", g.transform);
		return interactable;
	}
}
