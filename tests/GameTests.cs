/*
 * Drives the game through the text commands of its start and checks what it prints, what its
 * objects hold and what it saves. The helpers build on each other: Menu seeds the saved progress
 * and the random generator and loads the start scene, Play presses Return and waits out the intro,
 * and Arena lays floor tiles and puts the player on them. Do sends each command through
 * Scenes.Command and catches console output, so tests can check log lines and look screens alike.
 * Tests touch static state such as Player.health, Screen.width and PlayerPrefs, and the assembly
 * attribute runs them one at a time. One test instead starts the built program in its own process
 * to check what survives between runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads its scene through the start, as the program does, from cleared PlayerPrefs.</summary>
public class GameTests {
	/// <summary>
	/// Takes the first Game object found, so a scene holding no Game makes this throw.
	/// </summary>
	static Game game { get { return (Game)Object.FindObjectsOfType(typeof(Game))[0]; } }
	static Transform player { get { return Game.player.transform; } }

	/// <summary>
	/// xUnit builds a new instance for each test, so this constructor runs before every test.
	/// </summary>
	public GameTests () { PlayerPrefs.DeleteAll(); }

	/// <summary>Runs commands of the start and returns what they printed.</summary>
	static string Do (params string[] commands) {
		// Console output is redirected while the commands run, so lines the game prints (such as
		// "Fire!" or "NEED KEY") end up in the result along with what Command returns. The finally
		// puts the console back even when a command throws.
		TextWriter was = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			foreach (string c in commands) output.Write(Scenes.Command(c));
		} finally {
			Console.SetOut(was);
		}
		return output.ToString();
	}

	static void Menu (int level = 1, int points = 0) {
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.SetInt("points", points);
		// The seed is set before the scene loads, so the maze, the chest coins and other Random
		// draws come out the same in each test.
		UnityEngine.Random.seed = 7;
		Scenes.Load("Start");
		Do("wait 0.1");
	}

	static void Play (int level = 1, int points = 0) {
		Menu(level, points);
		// The 3.5 s wait covers the intro: the tap test shows the game not yet running 1 s after
		// starting, and running after 3.5 s.
		Do("key Return", "wait 3.5");
	}

	/// <summary>Open floor away from the maze, the player in its middle facing +z, or -z when turned.</summary>
	static void Arena (bool turned = false, int points = 0) {
		Play(1, points);
		// Forty s0 copies, 5 columns by 8 rows 3 units apart, cover x from -36 to -24 and z from
		// -9 to 12, with the player at x -30 on the middle column.
		for (int x = -2; x <= 2; x++) {
			for (int z = -3; z <= 4; z++) Object.Instantiate(game.mazeGen.s0, new Vector3(-30 + 3 * x, 0, 3 * z), Quaternion.identity);
		}
		player.position = new Vector3(-30, 0, 0);
		player.rotation = Quaternion.Euler(0, turned ? 180 : 0, 0);
		Do("wait 1");
	}

	static GameObject Put (GameObject prefab, float z, float yaw = 0) {
		// Everything goes on the player's column at x -30, so a yaw of 180 turns an object placed
		// at a positive z to face the player at z 0.
		return (GameObject)Object.Instantiate(prefab, new Vector3(-30, 0, z), Quaternion.Euler(0, yaw, 0));
	}

	[Fact]
	public void SplashLoadsTheGameOnlyWhenGenuine () {
		// After 2 s the splash is still up, since genuine is false; genuine is static, so the
		// finally clears it again before later tests run.
		Scenes.Load(null);
		Do("wait 2");
		Assert.Equal("Splash", Application.loadedLevelName);
		try {
			Application.genuine = true;
			Do("wait 0.1");
			Assert.Equal("Start", Application.loadedLevelName);
		} finally {
			Application.genuine = false;
		}
	}

	[Fact]
	public void MenuShowsSavedProgressMusicAndBats () {
		Menu(3, 42);
		string screen = Do("wait 3", "look");
		Assert.Contains("text level: 03", screen);
		Assert.Contains("text count: 42", screen);
		Assert.True(game.menuMusic.audio.isPlaying);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(Bat)));
		Do("key Return", "wait 4");
		Assert.False(game.menuMusic.audio.isPlaying);
	}

	[Fact]
	public void SwipeOnPlaySelectsALevelBetweenOneAndTheHighestReached () {
		Menu(2);
		// With level 2 as the highest reached, two drags to the right both give level 01, and two
		// drags to the left both give 02. The last drag starts at x 100 and goes right like the
		// first two, yet it leaves the level at 02.
		Assert.Contains("level: 01", Do("drag 400 50 480 50 0", "look"));
		Assert.Contains("level: 01", Do("drag 400 50 480 50 0", "look"));
		Assert.Contains("level: 02", Do("drag 400 50 320 50 0", "look"));
		Assert.Contains("level: 02", Do("drag 400 50 320 50 0", "look"));
		Assert.Contains("level: 02", Do("drag 100 50 480 50 0", "look"));
	}

	[Fact]
	public void TapOnPlayBuildsTheMazeAndPlaysAfterTheIntro () {
		Menu();
		Do("click 400 50", "wait 1");
		Assert.NotEmpty(game.mazeGen.parentObj.transform.Cast<Transform>());
		Assert.False(Game.ingame);
		Do("wait 2.5");
		Assert.True(Game.ingame);
		Assert.True(game.compass.gameObject.activeSelf);
		Assert.True(game.TutorialObj.animation.IsPlaying("Tutorial"));
	}

	[Fact]
	public void MazeHasBorderTopExitFreeStartAndOneKey () {
		Play(8);
		// Level 8 gives a 12 by 13 grid; cx and cy divide world x and z by the tile spacing of 3
		// to get grid cells.
		int xs = 12, ys = 13;
		Transform[] all = game.mazeGen.parentObj.transform.Cast<Transform>().ToArray();
		Func<Transform, int> cx = t => (int)Math.Round(t.position.x / 3), cy = t => (int)Math.Round(t.position.z / 3);
		Transform[] tiles = all.Where(t => t.name == "wall" || t.name == "floor" || t.name == "door" || t.name == "exitTile").ToArray();
		Assert.Equal(xs * ys, tiles.Length);
		Transform[] border = tiles.Where(t => cx(t) == 0 || cy(t) == 0 || cx(t) == xs - 1 || cy(t) == ys - 1).ToArray();
		Transform exit = Assert.Single(border, t => t.name != "wall");
		Assert.Equal("exitTile", exit.name);
		Assert.Equal(ys - 1, cy(exit));
		Assert.InRange(cx(exit), 1, xs - 2);
		Assert.Contains(tiles, t => t.name == "door");
		Assert.Contains(tiles, t => t.name == "wall" && cx(t) > 0 && cy(t) > 0 && cx(t) < xs - 1 && cy(t) < ys - 1);
		Assert.Single(all, t => t.name == "key");
		Transform[] things = all.Where(t => t.name == "key" || t.name == "monster" || t.name == "goblin" || t.name == "chest" || t.name == "bottle").ToArray();
		Assert.Contains(things, t => t.name == "monster" || t.name == "goblin");
		Assert.Contains(things, t => t.name == "chest");
		// No key, monster, goblin, chest or bottle lies in the 4 by 4 cells of the start corner.
		Assert.DoesNotContain(things, t => cx(t) < 4 && cy(t) < 4);
	}

	[Fact]
	public void ArrowsWalkAndTurnThePlayerWhomWallsStopAndTheCameraFollows () {
		Arena();
		Do("axis Vertical 1", "wait 1", "axis Vertical 0");
		// One second of forward input moves about 2 units, and 0.75 s of turning gives about 90
		// degrees.
		Assert.InRange(player.position.z, 1.8f, 2.2f);
		Do("axis Horizontal 1", "wait 0.75", "axis Horizontal 0");
		Assert.InRange(player.eulerAngles.y, 88, 92);
		player.rotation = Quaternion.identity;
		// A wall at z 7.5 stops the player at about 5.7, and the camera then trails at (0, 3, -3).
		// A second wall at z 3.5 lies between player and camera, and the camera then moves in to
		// (0, 3, -2).
		Put(game.mazeGen.s1, 7.5f);
		Do("axis Vertical 1", "wait 4", "axis Vertical 0", "wait 2");
		Assert.InRange(player.position.z, 5.6f, 5.75f);
		Assert.True(Vector3.Distance(Camera.main.transform.position, player.position + new Vector3(0, 3, -3)) < 0.1f);
		Put(game.mazeGen.s1, 3.5f);
		Do("wait 2");
		Assert.True(Vector3.Distance(Camera.main.transform.position, player.position + new Vector3(0, 3, -2)) < 0.1f);
		// Two readings 0.1 s apart must differ, so the touch light's intensity changes over time.
		float light = Game.player.GetComponent<Player>().touchlight.intensity;
		Do("wait 0.1");
		Assert.NotEqual(light, Game.player.GetComponent<Player>().touchlight.intensity);
	}

	[Fact]
	public void TapWalksToThePointSwipeSteersAndDoubleTapStrikes () {
		Arena();
		// A click at screen point (400, 240) walks the player about 2.5 units forward in 3 s, and
		// an upward drag then moves it to z 4 or 5.
		Do("click 400 240", "wait 3");
		Assert.InRange(player.position.z, 2.2f, 2.8f);
		Do("drag 400 150 400 350 1");
		Assert.InRange(player.position.z, 4, 5);
		Do("wait 1", "click 400 300", "click 400 300");
		Assert.True(Game.player.animation.IsPlaying("strike"));
	}

	[Fact]
	public void TapSwipeReportsTapsDoubleTapsAndSwipes () {
		Menu();
		TapSwipe swipe = Game.swipe;
		// A second click 2 pixels from the first counts as a double tap. A 5 pixel drag over 0.5 s
		// gives no gesture at all. A held pointer moved 40 pixels to the right gives one swipe
		// along +x, and releasing it empties the list.
		Do("click 10 300");
		Assert.Equal(TapSwipe.GestureType.Tap, Assert.Single(swipe.gestures).type);
		Do("click 12 300");
		Assert.Equal(TapSwipe.GestureType.DoubleTap, Assert.Single(swipe.gestures).type);
		Do("wait 1", "drag 10 300 15 300 0.5");
		Assert.Empty(swipe.gestures);
		Host.Pointer(10, 300, true);
		Do("wait 0.1");
		Host.Pointer(50, 300, true);
		Do("wait 0.1");
		TapSwipe.Gesture g = Assert.Single(swipe.gestures);
		Assert.Equal(TapSwipe.GestureType.Swipe, g.type);
		Assert.Equal(1, g.direction.x, 3);
		Host.Pointer(50, 300, false);
		Do("wait 0.1");
		Assert.Empty(swipe.gestures);
	}

	[Fact]
	public void MonstersStrikeAPlayerNearThemWithFistOrClaws () {
		Arena();
		GameObject goblin = Put(game.mazeGen.goblin, -3);
		Do("wait 2");
		// Health starts at 0.99 and each goblin hit takes 0.05, so the hits worked out from it
		// must be a whole number of at least one. For example, 3 hits leave 0.84, and the health
		// bar is then 168 pixels wide (200 times health). A monster hit takes 0.2.
		float health = Player.health, hits = (0.99f - health) / 0.05f;
		Assert.True(hits > 0.9f && Math.Abs(hits - Math.Round(hits)) < 0.01f);
		Assert.Equal(200 * health, game.healthBar.guiTexture.pixelInset.width, 1);
		Object.Destroy(goblin);
		Put(game.mazeGen.monster, -3);
		Do("wait 2");
		hits = (health - Player.health) / 0.2f;
		Assert.True(hits > 0.9f && Math.Abs(hits - Math.Round(hits)) < 0.01f);
	}

	[Fact]
	public void MonstersSeeThePlayerAheadOnlyInLineOfSightAndForget () {
		Arena(true);
		// The player faces -z and the monster at z 9 faces -z, toward the player. Once the player
		// moves out of sight, the monster walks for a while and then goes idle.
		MonsterAI seen = Put(game.mazeGen.monster, 9, 180).GetComponent<MonsterAI>();
		Do("wait 0.5");
		Assert.True(seen.TargetVisible);
		player.position = new Vector3(-30, 0, -20);
		Do("wait 2");
		Assert.True(seen.animation.IsPlaying("walk"));
		Do("wait 2");
		Assert.True(seen.animation.IsPlaying("idle"));
		player.position = new Vector3(-30, 0, 0);
		Object.Destroy(seen.gameObject);
		// With a wall at z 4.5 between them, the monster's view is blocked and the wall is what it
		// hits. Then the monster is put at z 2 facing +z, with the player behind it, and it still
		// does not see the player.
		Put(game.mazeGen.s1, 4.5f);
		MonsterAI hidden = Put(game.mazeGen.monster, 9, 180).GetComponent<MonsterAI>();
		Do("wait 1");
		Assert.False(hidden.TargetVisible);
		Assert.Equal("wall", hidden.pHitObj);
		hidden.transform.rotation = Quaternion.identity;
		hidden.transform.position = new Vector3(-30, 0, 2);
		Do("wait 0.1");
		Assert.False(hidden.TargetVisible);
	}

	[Fact]
	public void FireBurnsAndStunsMonstersThatDieWalkOffAndVanish () {
		Arena();
		// A monster 1.8 units ahead sets off "Fire!" within 0.1 s. In the next 0.5 s its z does
		// not go down, so it comes no closer. It is dead after 8 s more and destroyed after
		// another 6, and a destroyed object tests false.
		MonsterAI monster = Put(game.mazeGen.monster, 1.8f, 180).GetComponent<MonsterAI>();
		string log = Do("wait 0.1");
		Assert.Contains("Fire!", log);
		float z = monster.transform.position.z;
		Do("wait 0.5");
		Assert.True(monster.transform.position.z >= z);
		Do("wait 8");
		Assert.True(monster.IsDead);
		Do("wait 6");
		Assert.False(monster);
	}

	[Fact]
	public void ABottleHealsAndAtZeroHealthCoinsDropTheRunsCoinsAreLostAndTheMenuReturns () {
		// The run starts with 5 saved points. A bottle restores health to 0.99, and a chest's 3 or
		// 4 coins raise the count to 8 or 9. At zero health, 3 or 4 coins drop, the count falls
		// back to 5, and the 5 saved points are what remains after the return to the menu.
		Arena(false, 5);
		Player.health = 0.5f;
		Put(game.mazeGen.bottle, 0);
		Do("wait 0.1");
		Assert.Equal(0.99f, Player.health);
		Put(game.mazeGen.chest, 0);
		Do("wait 3");
		Assert.Matches("^[89]$", game.CountText.text);
		Player.health = 0;
		string log = Do("wait 1");
		Assert.Matches("DROP:[34]", log);
		Assert.Equal("5", game.CountText.text);
		Assert.All(Object.FindObjectsOfType(typeof(DropObj)), c => Assert.True(((DropObj)c).audio.isPlaying));
		Do("wait 3.1");
		Assert.False(Game.ingame);
		Assert.Equal(5, gameData.points);
	}

	[Fact]
	public void CompassPointsAtTheKeyThenAtTheExit () {
		Arena();
		// The key lies 5 units along +x from a player facing +z, so the compass reads 90. Once the
		// key is taken, it points at the exit straight ahead and reads 0.
		Game.key.transform.position = new Vector3(-25, 0.5f, 0);
		Game.exit.transform.position = new Vector3(-30, 0, 10);
		Do("wait 0.1");
		Assert.Equal(90, game.compass.angle, 0);
		Game.key.transform.position = player.position;
		Do("wait 0.1");
		Assert.True(Game.hasKey);
		Assert.Equal(0, game.compass.angle, 0);
	}

	[Fact]
	public void ExitNeedsTheKeyThenOpensAndTheEndWinsTheLevel () {
		Play();
		Transform exit = game.mazeGen.parentObj.transform.Cast<Transform>().First(t => t.name == "exitTile");
		// Walking into the exit without the key prints "NEED KEY", shows the nokey alert and keeps
		// the player short of the exit tile.
		player.position = exit.position + new Vector3(0, 0, -3);
		string log = Do("axis Vertical 1", "wait 2");
		Assert.Contains("NEED KEY", log);
		Assert.Equal("nokey", ((Alert)Object.FindObjectsOfType(typeof(Alert))[0]).GetComponent<GUITexture>().texture.name);
		Assert.True(player.position.z < exit.position.z);
		player.position = Game.key.transform.position;
		Object.Instantiate(game.mazeGen.chest, player.position, Quaternion.identity);
		Do("wait 3");
		int coins = int.Parse(game.CountText.text);
		player.position = exit.position + new Vector3(0, 0, -3);
		log = Do("wait 3");
		Assert.Contains("EXIT LEVEL", log);
		Assert.Contains("won", Do("look"));
		Assert.False(Game.ingame);
		Assert.Equal(2, PlayerPrefs.GetInt("level", 0));
		// Winning saves level 2 and the points, which equal the 3 or 4 chest coins picked up plus
		// 7.
		Assert.Equal(coins + 7, PlayerPrefs.GetInt("points", 0));
		Assert.InRange(coins, 3, 4);
	}

	[Fact]
	public void AChestGivesThreeOrFourCoinsEachAPointWithASound () {
		Arena();
		Put(game.mazeGen.chest, 0);
		Do("wait 0.1");
		Object[] coins = Object.FindObjectsOfType(typeof(Collect));
		Assert.InRange(coins.Length, 3, 4);
		Do("wait 3");
		Assert.Equal(coins.Length.ToString(), game.CountText.text);
		// Each coin plays the kaching clip once and is destroyed after being collected.
		Assert.All(coins, c => Assert.Equal("kaching", ((Collect)c).audio.lastOneShot.name));
		Assert.All(coins, c => Assert.False(c));
	}

	[Fact]
	public void CloseAndEscapeLeaveTheGameThenQuit () {
		Play();
		Do("click 780 460");
		Assert.False(Game.ingame);
		// Once the run is closed, Escape on the menu prints "QUIT" and sets the host's quit flag.
		Assert.Contains("QUIT", Do("key Escape"));
		Assert.True(Host.quit);
	}

	[Fact]
	public void SettingsPanelSetsAndSavesTheVolumeAndInfoShowsHowToPlay () {
		Menu();
		// The settings panel's slider starts at 1.00, and the click at (335, 265) sets the volume
		// to 0.25. The click at (400, 50) while the panel is open does not start a run. After the
		// panel is closed, the new volume is found in PlayerPrefs.
		Assert.Contains("gui slider 1.00", Do("click 30 30", "look"));
		Do("click 335 265");
		Assert.Equal(0.25f, AudioListener.volume, 2);
		Do("click 400 50", "click 400 180", "wait 1");
		Assert.False(Game.ingame);
		Assert.DoesNotContain("gui", Do("look"));
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("volume", 0), 2);
		Assert.Contains("Find the key", Do("click 770 30", "look"));
		Assert.DoesNotContain("gui", Do("click 400 180", "wait 0.1", "look"));
	}

	[Fact]
	public void ProgressAndVolumeAreKeptBetweenRuns () {
		PlayerPrefs.SetInt("level", 4);
		PlayerPrefs.SetInt("points", 99);
		// Save writes the prefs out so that the child processes started by Run can read them. The
		// first run changes the volume, and the second run, started fresh, shows the saved level,
		// points and volume.
		PlayerPrefs.Save();
		Run("click 30 30\nclick 335 265\nclick 400 180\n");
		string screen = Run("look\nclick 30 30\nlook\n");
		Assert.Contains("text level: 04", screen);
		Assert.Contains("text count: 99", screen);
		Assert.Contains("gui slider 0.25", screen);
	}

	static string Run (string input) {
		// The program runs with the argument "Start" and reads its commands from standard input.
		// Closing that input ends the commands, so ReadToEnd can return once the process exits.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll") + " Start") {
			RedirectStandardInput = true, RedirectStandardOutput = true
		};
		using (Process p = Process.Start(start)) {
			p.StandardInput.Write(input);
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void AnAdIsRequestedOnceWhenARunEnds () {
		Play();
		string log = Do("key Escape", "wait 1");
		// Leaving a run and waiting 1 s gives exactly one log line starting with "AD:".
		Assert.Single(log.Split('\n'), l => l.StartsWith("AD:"));
	}

	[Fact]
	public void AlertAndCompassScaleToTheScreenWidthAndTheAlertZoomsAndFades () {
		try {
			// At a screen width of 320, the alert is 160 by 40 pixels, centred by its -80 and -20
			// inset, and the compass is 64 by 64. Half a second after the won alert starts, it is
			// 80 to 120 pixels wide with alpha 0.3 to 0.5. Width 800 is restored in the finally
			// because Screen.width is static.
			Screen.width = 320;
			Menu();
			Alert alert = (Alert)Object.FindObjectsOfType(typeof(Alert))[0];
			GUITexture gui = alert.GetComponent<GUITexture>();
			Assert.Equal(new Rect(-80, -20, 160, 40), gui.pixelInset);
			Assert.Equal(new Vector2(64, 64), game.compass.size);
			Alert.Type = "won";
			Do("wait 0.5");
			Assert.Equal("won", gui.texture.name);
			Assert.InRange(gui.pixelInset.width, 80, 120);
			Assert.InRange(gui.color.a, 0.3f, 0.5f);
		} finally {
			Screen.width = 800;
		}
	}

	[Fact]
	public void TinyXmlReaderReadsNestedTagsSkipsDeclarationsAndCommentsAndStopsAtAnUnclosedOne () {
		TinyXmlReader reader = new TinyXmlReader("<a x=\"1\"><b> hi </b></a>");
		Assert.True(reader.Read());
		Assert.Equal("a", reader.tagName);
		Assert.Equal("<b> hi </b>", reader.content);
		// Read with a tag name keeps stepping through the tags inside that tag, including closing
		// ones such as </b>, and gives false on reaching that tag's own closing tag.
		Assert.True(reader.Read("a"));
		Assert.Equal("hi", reader.content);
		Assert.True(reader.Read("a"));
		Assert.False(reader.isOpeningTag);
		Assert.False(reader.Read("a"));
		TinyXmlReader unclosed = new TinyXmlReader("<a><b>x</a>");
		// In "<a><b>x</a>" the b is never closed, so the second Read gives false.
		Assert.True(unclosed.Read());
		Assert.False(unclosed.Read());
		TinyXmlReader doc = new TinyXmlReader("<?xml version=\"1.0\"?><!-- <c>no</c> --><a><br/><c /><c><cd>yes</cd></c></a>");
		// The declaration and the comment are skipped, even though the comment holds a <c> tag.
		// Self-closing tags such as br and c give empty content.
		Assert.True(doc.Read());
		Assert.Equal("a", doc.tagName);
		Assert.True(doc.Read());
		Assert.Equal("br", doc.tagName);
		Assert.True(doc.Read());
		Assert.Equal("", doc.content);
		Assert.True(doc.Read());
		Assert.Equal("<cd>yes</cd>", doc.content);
		Assert.True(doc.Read());
		Assert.Equal("yes", doc.content);
	}
}
