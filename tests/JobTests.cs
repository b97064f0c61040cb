/*
 * Plays the game through text commands and checks both the screen text that Game.Do returns and
 * component state found in the scene. Almost every test starts a fresh game and reaches Level1 by
 * pressing enter three times on the start menu. Play runs its commands in order and keeps only the
 * last screen, so each assertion reads the state after the final command. All tests drive one
 * static Game, which is why the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using Enemies;
using Environment;
using Routines;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of shared/JOBS.md, played through example/'s scenes and keys, with the rules the jobs rest on.
public class JobTests
{
	/// <summary>
	/// The accumulator is discarded, so the result is the screen from the last command, or "" when
	/// there are no commands.
	/// </summary>
	private static string Play(params string[] commands) => commands.Aggregate("", (_, c) => Game.Do(c));
	/// <summary>
	/// The search runs anew on every use. After a restart, Albin therefore returns the newly built
	/// object rather than the old one.
	/// </summary>
	private static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();
	private static Albin Albin => Find<Albin>();
	private static float X => Albin.transform.position.x;

	private static Albin Level()
	{
		Game.Start();
		// The three enters press Start, then Let's go, then Level 1.
		Play("enter", "enter", "enter");
		return Albin;
	}

	// Walks right past the spawner's trigger and waits until an enemy is within reach.
	private static Enemy EnemyWithin(float distance, string walk = "wait 3.4")
	{
		Play("right", walk, "stop");
		// Up to 400 waits of 0.02 give an enemy about 8 seconds of game time to come within reach.
		// Unity's bool conversion treats a missing enemy as false.
		for (var i = 0; i < 400; i++)
		{
			var enemy = Find<Enemy>();
			if (enemy && Math.Abs(enemy.transform.position.x - X) < distance) return enemy;
			Play("wait 0.02");
		}
		throw new TimeoutException("no enemy came");
	}

	/// <summary>
	/// The first walk ends in front of the cage, where pressing e leaves it shut. The second walk
	/// reaches the key, which then rides as Albin's child, and returns to the cage, where e opens
	/// it.
	/// </summary>
	private static void OpenCage()
	{
		Level();
		Assert.Contains("CantOpen", Play("right", "wait 1.5", "stop", "wait 0.1"));
		Play("e");
		Assert.True(Find<Cage>().gameObject.activeSelf);
		Assert.Contains("CanOpen", Play("right", "wait 0.7", "stop", "wait 0.6", "left", "wait 0.8", "stop", "wait 0.6"));
		Assert.NotNull(Albin.GetComponentInChildren<Key>());
		Play("e");
	}

	[Fact]
	public void StartMenuLeadsThroughInformationToLevel1AndQuits()
	{
		Game.Start();
		// The screen reads scene, then selected button, then active canvases, separated by " | ".
		Assert.Equal("StartMenu | selected: Start | canvases: InitialCanvas", Game.Screen());
		Assert.Equal("StartMenu | selected: Let's go | canvases: InformationCanvas", Play("enter"));
		Assert.Equal("StartMenu | selected: Level 1 | canvases: LevelSelectCanvas", Play("enter"));
		Assert.StartsWith("Level1 |", Play("enter"));
		Game.Start();
		Play("click Quit");
		Assert.False(Game.running);
		Assert.StartsWith("unknown command", Play("fly"));
	}

	[Fact]
	public void RunFacesTheWayAndStopsWhenReleased()
	{
		var albin = Level();
		Assert.Contains("facing right", Play("right", "wait 0.5"));
		Assert.True(X > 1.5f);
		Assert.Contains("facing left", Play("left", "wait 1"));
		Assert.True(X < 0f && albin.transform.localScale.x < 0);
		var stopped = Play("stop", "wait 1");
		// Two equal screens, 0.5 seconds apart, show that nothing moves once Albin has stopped.
		Assert.Equal(stopped, Play("wait 0.5"));
		Assert.False(albin.isMoving);
	}

	[Fact]
	public void JumpOnceMoreInTheAirThenLand()
	{
		var albin = Level();
		var animator = albin.GetComponentInChildren<Animator>();
		Play("space", "wait 0.2");
		Assert.True(animator.GetBool("Jumping"));
		Play("wait 0.2");
		var single = Albin.transform.position.y;
		Assert.True(single > 2.5f);
		// The second press in the air raises him more than 2 above the first peak. A third press
		// does not rise at all.
		Play("space", "wait 0.4");
		var twice = Albin.transform.position.y;
		Assert.True(twice > single + 2f);
		Play("space", "wait 0.1");
		Assert.True(Albin.transform.position.y < twice, "a third jump in the air");
		Assert.True(animator.GetBool("Falling"));
		Play("wait 2");
		// Albin lands at y 0.5: the ground's top at 0 plus half of his 1-high box.
		Assert.Equal(0.5f, Albin.transform.position.y, 2);
		Assert.True(animator.GetBool("Landed") && !animator.GetBool("Falling"));
	}

	[Fact]
	public void DashThroughAnEnemyUnhurtThenCooldown()
	{
		var albin = Level();
		Play("shift", "wait 0.3");
		var x = X;
		Assert.True(x > 2f);
		// A dash during cooldown leaves him where he was, and the cooldown ends within a second.
		Play("shift", "wait 0.2");
		Assert.Equal(x, X, 2);
		Assert.False(albin.canDash);
		Play("wait 1");
		Assert.True(albin.canDash);
		var enemy = EnemyWithin(1.6f);
		Play("shift", "wait 0.2");
		Assert.True(X > enemy.transform.position.x);
		Assert.Equal(3, albin.health.hitpoints);
	}

	[Fact]
	public void BashHurtsFlashesKnocksBackAndKillsAnEnemy()
	{
		Level();
		// The enemy has 2 hitpoints. One bash leaves 1, fades its sprite and pushes it away, and
		// the second bash deactivates it.
		var enemy = EnemyWithin(1.75f);
		var x = enemy.transform.position.x;
		Play("j");
		Assert.Equal(1, enemy.health.hitpoints);
		Assert.True(enemy.GetComponent<SpriteRenderer>().color.a < 1f);
		Assert.True(enemy.transform.position.x > x);
		Play("wait 1.5");
		while (Math.Abs(enemy.transform.position.x - X) > 1.75f) Play("wait 0.02");
		Play("j");
		Assert.False(enemy.gameObject.activeSelf);
	}

	[Fact]
	public void HurtThenDieAndRespawnWithTheLevelReset()
	{
		var albin = Level();
		Play("right", "wait 0.3", "stop", "wait 0.6", "e");
		var station = Find<ChargingStation>();
		// Using the station at full health still drains it.
		Assert.True(station.drained);
		var enemy = EnemyWithin(1.75f, "wait 3");
		Play("j");
		Assert.Equal(1, enemy.health.hitpoints);
		while (albin.health.hitpoints == 3) Play("wait 0.02");
		Assert.Contains("AlbinHealth", Game.Screen());
		// 2 of 3 hitpoints gives a fill of 2/3.
		Assert.Equal(2f / 3f, albin.health.representation.fillAmount, 3);
		Assert.True(albin.GetComponent<Rigidbody2D>().velocity.y > 0f);
		Play("right", "wait 0.5");
		Assert.False(albin.isMoving);
		Assert.Equal(2, albin.health.hitpoints);
		Play("stop");
		while (albin.transform.position.y > -1f) Play("wait 0.02");
		Play("wait 1");
		// After the fall he is back at the handler's point (0, 0.5), with his hitpoints, the
		// enemy's hitpoints and the station all restored.
		Assert.Equal(new Vector2(0f, 0.5f), (Vector2)albin.transform.position);
		Assert.Equal(3, albin.health.hitpoints);
		Assert.Equal(2, enemy.health.hitpoints);
		Assert.False(station.drained);
	}

	[Fact]
	public void InteractOnlyNearAndTheComputerBoots()
	{
		Level();
		var computer = Find<Computer>();
		// Without an interactable in reach, e shows no hint and boots nothing.
		Assert.DoesNotContain("Hint", Play("e"));
		Assert.False(computer.animator.GetBool("Boot"));
		Assert.Contains("ComputerHint", Play("right", "wait 0.9", "stop", "wait 0.6"));
		Play("e");
		Assert.True(computer.animator.GetBool("Boot"));
		Assert.True(computer.GetComponent<AudioSource>().isPlaying);
		Assert.DoesNotContain("ComputerHint", Play("left", "wait 0.5"));
	}

	[Fact]
	public void ChargingStationHealsPointByPointOnce()
	{
		var albin = Level();
		albin.health.hitpoints = 1;
		// The station heals one point at a time: from 1 to 2 after 0.6 seconds and to 3 after
		// another 1.5. Once drained, it heals nothing more.
		Play("right", "wait 0.3", "stop", "wait 0.6", "e", "wait 0.6");
		Assert.Equal(2, albin.health.hitpoints);
		Play("wait 1.5");
		Assert.Equal(3, albin.health.hitpoints);
		albin.health.hitpoints = 1;
		Play("e", "wait 2");
		Assert.Equal(1, albin.health.hitpoints);
	}

	[Fact]
	public void KeyOpensTheCage()
	{
		OpenCage();
		Assert.False(Find<Cage>());
		Assert.Null(Albin.GetComponentInChildren<Key>());
		Assert.Contains("DateVattenHint", Play("wait 0.1"));
	}

	[Fact]
	public void FreedKossuWinsAndContinueOpensTheNextLevel()
	{
		OpenCage();
		Play("e", "wait 2.1");
		Assert.Equal(1, Albin.kontainer.count);
		Assert.True(Albin.kontainer.kossus[0].activeSelf);
		Assert.Contains("selected: Continue | canvases: WinCanvas", Game.Screen());
		Assert.StartsWith("Level2 |", Play("enter"));
	}

	[Fact]
	public void RefillResetsJumpAndDashAndComesBack()
	{
		var albin = Level();
		// After two jumps the air jump is spent. The dash carries him through the bottle, which
		// restores both the jump and the dash and hides its sprite for the 3-second cooldown.
		Play("left", "wait 0.1", "stop", "wait 0.6", "space", "wait 0.2", "space", "wait 1.5");
		Assert.False(albin.canJumpAgain);
		Play("shift", "wait 0.3");
		var bottle = Find<ResetJumpDash>();
		Assert.True(albin.canDash && albin.canJumpAgain);
		Assert.False(bottle.sr.enabled);
		Play("right", "wait 0.3", "stop", "wait 3");
		Assert.True(bottle.sr.enabled);
	}

	[Fact]
	public void SpawnerOpensItsDoorAndSpawnsEachIntervalOncePassed()
	{
		Level();
		// Nothing spawns until Albin passes the spawner.
		Play("wait 4");
		Assert.Empty(UnityEngine.Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
		Assert.Contains("Door[Open]", Play("right", "wait 3.2", "stop"));
		Play("wait 0.5");
		Assert.Single(UnityEngine.Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
		// With an interval of 2, a second enemy is out 2.6 seconds after the first.
		Play("wait 2.6");
		Assert.Equal(2, UnityEngine.Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Length);
	}

	[Fact]
	public void PauseMenuPausesResumesRestartsAndLeaves()
	{
		var albin = Level();
		var input = Find<PlayerInput>();
		// Split(" | ", 4)[3] keeps the level's part of the screen, which must now be followed by "
		// | paused".
		Assert.EndsWith("selected: Resume | canvases: PauseCanvas | " + Game.Screen().Split(" | ", 4)[3] + " | paused", Play("escape"));
		Assert.Equal("Menu", input.currentActionMap.name);
		Assert.Contains("selected: Back | canvases: ControlsCanvas", Play("click Controls"));
		Assert.Contains("selected: Resume | canvases: PauseCanvas", Play("enter"));
		Assert.DoesNotContain("paused", Play("enter"));
		Assert.Equal("Player", input.currentActionMap.name);
		Play("wait 1.1", "escape", "escape");
		Assert.True(albin.IsDamageable(), "resuming gave Albin a hit's invulnerability");
		// A restart builds a new Albin at x 0, and leaving for the main menu restores the time
		// scale to 1.
		Play("right", "wait 0.5", "escape", "click Restart");
		Assert.NotSame(albin, Albin);
		Assert.Equal(0f, X);
		Assert.Contains("paused", Play("escape"));
		Assert.Equal("Menu", Find<PlayerInput>().currentActionMap.name);
		Assert.StartsWith("StartMenu |", Play("click Main Menu"));
		Assert.Equal(1f, Time.timeScale);
		Level();
		Play("escape", "click Quit");
		Assert.False(Game.running);
	}

	[Fact]
	public void BackgroundCrossfadesUpAndBackDown()
	{
		Level();
		Assert.Contains("background: Huvudratt", Play("space", "wait 0.2", "space", "wait 0.1"));
		Assert.Contains("background: Efterratt", Play("wait 0.3"));
		var images = UnityEngine.Object.FindObjectsByType<BackgroundImage>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
		Assert.Equal(new[] { 0f, 0f, 1f }, images.Select(i => i.images[0].canvasRenderer.GetAlpha()));
		Assert.Contains("background: Forratt", Play("wait 2"));
		Assert.Equal(1f, images[0].images[0].canvasRenderer.GetAlpha());
		Assert.Contains("background: Efterratt", Play("space", "wait 0.2", "space", "wait 0.4"));
		var errors = new StringWriter();
		Console.SetError(errors);
		// Below the first height in one step, as a respawn puts him back at the spawn.
		Albin.transform.position = new Vector3(0f, 0.5f);
		Assert.Contains("background: Forratt", Play("wait 0.1"));
		Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void GameSpeedSetsTheTimeScale()
	{
		Level();
		var game = Find<GameController>();
		game.timeScale = 0.5f;
		Play("wait 0.1");
		Assert.Equal(0.5f, Time.timeScale);
		game.timeScale = 0f;
		Play("wait 0.1");
		// A time scale of 0 is expected to come out as 0.05.
		Assert.Equal(0.05f, Time.timeScale);
	}

	[Fact]
	public void SaveThenLoadOpensTheSavedScene()
	{
		Level();
		var path = Path.Combine(System.Environment.CurrentDirectory, "Albin.txt");
		// The file is first filled with more than a save's length, so the check that follows reads
		// only what the save left in it.
		File.WriteAllText(path, new string(' ', 400) + "longer than a save");
		Persistance.Save();
		Assert.Contains("\"scene\":\"Level1\"", File.ReadAllText(path));
		Play("escape", "click Main Menu");
		Persistance.Load();
		Assert.StartsWith("Level1 |", Play("wait 0.02"));
		File.Delete(path);
		// With the file deleted, Load is still expected to open Level1.
		Persistance.Load();
		Assert.StartsWith("Level1 |", Play("wait 0.02"));
	}

	[Fact]
	public void HealthbarFillsByValueOverMaximum()
	{
		var bar = new GameObject("Healthbar").AddComponent<Healthbar>();
		bar.representation = bar.gameObject.AddComponent<UnityEngine.UI.Image>();
		bar.UpdateHealthbar(1, 4);
		// A value of 1 over a maximum of 4 gives a fill of 0.25.
		Assert.Equal(0.25f, bar.representation.fillAmount);
	}

	[Fact]
	public void SlowUpdateCallsBackEveryInterval()
	{
		Level();
		var calls = 0;
		var game = Find<GameController>();
		game.StartCoroutine(game.SlowUpdate(() => calls++, 0.5f));
		Play("wait 1.1");
		// Three calls in 1.1 seconds at a 0.5-second interval fits a first call at once, then
		// calls at 0.5 and 1.0.
		Assert.Equal(3, calls);
	}
}
