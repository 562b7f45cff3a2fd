// The start: does the engine host's part for the game's scripts. It builds the scenes in code with
// blank placeholder art, reads commands from standard input and prints the screen as text.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes {
	/// <summary>
	/// Runs before Main and registers the scenes in build order: index 0 is Load, 1 is Splash and 2
	/// is Start, so Load(null) opens Load.
	/// </summary>
	static Scenes () {
		Host.AddScene("Load", () => Obj("load").AddComponent<SplashLoad>());
		Host.AddScene("Splash", () => GuiTex("splash", 0.5f, 0.5f, -128, -64, 256, 128).gameObject.AddComponent<Splash>());
		Host.AddScene("Start", BuildStart);
	}

	public static void Main (string[] args) {
		// A name that was never registered gives index -1 from IndexOf, and the scene lookup then
		// throws before the loop starts.
		if (args.Length > 0) Load(args[0]); else Load(null);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			try {
				Console.Write(Command(line));
			} catch (Exception e) {
				// Parse errors, missing arguments and unknown commands end up here; the message is
				// printed and reading goes on. Errors thrown inside game scripts are logged by the
				// frame loop instead.
				Console.WriteLine("bad command '" + line + "': " + e.Message);
			}
		}
	}

	/// <summary>Loads a scene by name, or build index 0 for null, and runs its first frame.</summary>
	public static void Load (string scene) {
		Host.quit = false;
		if (scene == null) Host.Load(0); else Host.Load(scene);
		Host.Frame();
	}

	/// <summary>Runs one command; only look returns text.</summary>
	public static string Command (string line) {
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Numbers are read with a dot as the decimal point whatever the system culture; a missing
		// argument makes a[i] throw.
		Func<int, float> f = i => float.Parse(a[i], CultureInfo.InvariantCulture);
		switch (a.Length == 0 ? "" : a[0]) {
			// Runs round(S / deltaTime) frames: at 1/60, wait 0.5 runs 30 frames and wait 0.001
			// runs none.
			case "wait": Host.Run(f(1)); break;
			// The name must match a KeyCode member exactly, such as Return. Frame clears the key
			// set at its end, so GetKeyDown sees the key in this one frame only.
			case "key": Host.Key(Enum.Parse<KeyCode>(a[1])); Host.Frame(); break;
			case "axis": Host.Axis(a[1], f(2)); break;
			case "click":
				// Press in one frame, release in the next: GetMouseButtonDown holds in the first
				// and GetMouseButtonUp in the second. With 1/60 s elapsed and no movement,
				// TapSwipe counts a tap.
				Host.Pointer(f(1), f(2), true); Host.Frame();
				Host.Pointer(f(1), f(2), false); Host.Frame();
				break;
			case "drag":
				// The pointer jumps to the end point while held, so TapSwipe reports a swipe once
				// the two points lie more than its minSwipeDistance (30 pixels by default) apart;
				// release comes after S seconds.
				Host.Pointer(f(1), f(2), true); Host.Frame();
				Host.Pointer(f(3), f(4), true); Host.Frame();
				Host.Run(f(5));
				Host.Pointer(f(3), f(4), false); Host.Frame();
				break;
			case "look": return Look();
			case "": break;
			default: throw new ArgumentException("commands: wait S, key NAME, axis NAME V, click X Y, drag X1 Y1 X2 Y2 S, look");
		}
		return "";
	}

	/// <summary>
	/// Sees only components on active objects in the scene, so prefabs never appear. Frame clears
	/// GUI.shown just before each OnGUI pass, so the gui lines come from the last frame.
	/// </summary>
	static string Look () {
		StringBuilder s = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (GUIText t in Object.FindObjectsOfType(typeof(GUIText))) s.AppendLine("text " + t.gameObject.name + ": " + t.text);
		foreach (GUITexture t in Object.FindObjectsOfType(typeof(GUITexture))) s.AppendLine("texture " + t.gameObject.name + " " + (t.texture ? t.texture.name : "-") + " " + t.GetScreenRect());
		foreach (Compass c in Object.FindObjectsOfType(typeof(Compass))) s.AppendLine("compass " + c.angle.ToString("0", CultureInfo.InvariantCulture));
		foreach (string g in GUI.shown) s.AppendLine("gui " + g);
		if (Camera.main) s.AppendLine("camera " + Camera.main.transform.position);
		return s.ToString();
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to it; the GameObject
	/// constructor has already put the object in the scene.
	/// </summary>
	static GameObject Obj (string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) {
		GameObject g = new GameObject(name);
		if (parent) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}
	/// <summary>
	/// Host.Prefab removes only the children attached at this call, so children must be added
	/// first, as exit is added under exitTile.
	/// </summary>
	static GameObject Prefab (GameObject g) { Host.Prefab(g); return g; }
	static GameObject Box (GameObject g, float centerY, float x, float y, float z, bool trigger) {
		Collider c = g.AddComponent<Collider>();
		c.center = new Vector3(0, centerY, 0);
		c.size = new Vector3(x, y, z);
		c.isTrigger = trigger;
		return g;
	}
	static GameObject Anim (GameObject g, params string[] clips) {
		g.AddComponent<Animation>().clips = Array.ConvertAll(clips, n => new AnimationClip { name = n, length = 1 });
		return g;
	}
	static AudioClip Clip (string name) { return AudioClip.Create(name, 22050, 1, 44100, false, false); }
	static Texture2D Tex (string name) { return new Texture2D(1, 1) { name = name }; }
	/// <summary>
	/// x and y place the object as a fraction of the screen, and the inset shifts the image in
	/// pixels: close at (1, 1) with inset -64, -64, 64, 64 fills the top right corner.
	/// </summary>
	static GUITexture GuiTex (string name, float x, float y, float ix, float iy, float w, float h) {
		GUITexture t = Obj(name, null, x, y).AddComponent<GUITexture>();
		t.texture = Tex(name);
		t.pixelInset = new Rect(ix, iy, w, h);
		return t;
	}
	static GUIText Text (string name, string text) {
		GUIText t = Obj(name).AddComponent<GUIText>();
		t.text = text;
		return t;
	}

	static void BuildStart () {
		Obj("camera").AddComponent<Camera>();
		Obj("light", null, 0, 10, 0).AddComponent<Light>();
		GameObject controller = Obj("game");
		// TapSwipe precedes Game on this object and Frame updates components in that order, so the
		// gesture list is rebuilt before Game's Update in the same frame.
		TapSwipe swipe = controller.AddComponent<TapSwipe>();
		// Load wakes behaviours in component order, so this Awake reads the saved prefs before
		// Game's Awake runs.
		controller.AddComponent<gameData>();
		Game game = controller.AddComponent<Game>();
		game.swipeController = swipe;
		game.guiClose = GuiTex("close", 1, 1, -64, -64, 64, 64);
		game.guiPlay = GuiTex("play", 0.5f, 0, -64, 8, 128, 96);
		game.guiSettings = GuiTex("settings", 0, 0, 0, 0, 64, 64);
		game.guiInfo = GuiTex("info", 1, 0, -64, 0, 64, 64);
		game.guiLoading = Text("loading", "Loading...");
		game.guiMenuLevel = Text("level", "");
		game.guiMenuLevelShad = Text("levelShadow", "");
		game.menuMusic = Obj("menuMusic");
		AudioSource music = game.menuMusic.AddComponent<AudioSource>();
		music.clip = Clip("music");
		music.Play();
		game.MenuObjs = Anim(Obj("menu"), "menuin", "menuout");
		game.TutorialObj = Anim(Obj("tutorial"), "Tutorial");
		game.healthOver = GuiTex("healthOver", 0, 1, 10, -30, 200, 20).gameObject;
		game.healthBar = GuiTex("healthBar", 0, 1, 10, -30, 200, 20).gameObject;
		game.CountOver = GuiTex("coins", 0, 1, 220, -30, 20, 20).gameObject;
		game.CountText = Text("count", "0");
		game.compass = Obj("compass", null, 80, 80).AddComponent<Compass>();
		game.compass.texture = Tex("compass");
		game.compassDial = GuiTex("dial", 0, 1, 16, -144, 128, 128).gameObject;
		game.batEmit = Obj("bats", null, 0, 2, 12);
		GameObject bat = Prefab(Anim(Obj("bat"), "Flap"));
		bat.AddComponent<Bat>();
		game.batEmit.AddComponent<flock>().birdPrefab = bat;
		game.menuPlayer = Anim(Obj("menuPlayer", null, 0, 0, 3), "idle", "slowWalk");
		game.camStartPos = new Vector3(0, 2, -4);
		game.camStartLook = new Vector3(0, 1, 4);
		Alert alert = GuiTex("alert", 0.5f, 1.5f, -200, -50, 400, 100).gameObject.AddComponent<Alert>();
		alert.nokey = Tex("nokey");
		alert.won = Tex("won");

		MazeGenerator maze = Obj("maze").AddComponent<MazeGenerator>();
		game.mazeGen = maze;
		maze.parentObj = Obj("level");
		// Centred 1.5 up and 3 tall, the wall spans 0 to 3 above its origin; the floor, centred at
		// -0.5 and 1 tall, spans -1 to 0.
		maze.s1 = maze.x1 = maze.y1 = Prefab(Box(Obj("wall"), 1.5f, 3, 3, 3, false));
		maze.s0 = Prefab(Box(Obj("floor"), -0.5f, 3, 1, 3, false));
		maze.x0 = maze.y0 = Prefab(Box(Obj("door"), -0.5f, 3, 1, 3, false));
		// The door blocks the exit tile until it opens; its trigger reaches further, so it is met first.
		GameObject exitTile = Box(Obj("exitTile"), -0.5f, 3, 1, 3, false);
		GameObject exit = Anim(Obj("exit", exitTile), "open");
		// Both boxes are 3 by 3 and centred 1.5 up. The solid one, 0.4 deep, reaches 0.2 each
		// side, and the trigger, 1.6 deep, reaches 0.8.
		Box(Box(exit, 1.5f, 3, 3, 0.4f, false), 1.5f, 3, 3, 1.6f, true);
		maze.ex = Prefab(exitTile);
		maze.end = Prefab(Box(Obj("end"), 1, 3, 2, 3, true));
		maze.key = Prefab(Box(Obj("key"), 0, 1, 1, 1, true));
		GameObject chest = Anim(Obj("chest"), "open");
		// The trigger sits on a child also named chest while the animation stays on the parent;
		// Prefab on the next line removes both.
		Box(Obj("chest", chest), 0.5f, 1, 1, 1, true);
		maze.chest = Prefab(chest);
		maze.bottle = Prefab(Box(Obj("bottle"), 0.5f, 0.6f, 1, 0.6f, true));
		GameObject fire = Prefab(Obj("onFire"));
		maze.monster = Creature("monster", "fist", fire);
		maze.goblin = Creature("goblin", "claws", fire);

		GameObject p = Box(Anim(Obj("player"), "idle", "walk", "strike", "wacked", "drink", "die"), 1, 0.6f, 2, 0.6f, false);
		p.AddComponent<Rigidbody>();
		p.AddComponent<AudioSource>();
		Player player = p.AddComponent<Player>();
		player.stepSound = Clip("step");
		player.ouchSound = Clip("ouch");
		player.dieSound = Clip("die");
		player.clawSound = Clip("claw");
		player.pickupSound = Clip("pickup");
		player.doorSound = Clip("door");
		player.drinkSound = Clip("drink");
		player.touchlight = Obj("torch", p, 0.3f, 1.5f, 0.4f).AddComponent<Light>();
		player.leftHold = Obj("leftHand", p, -0.3f, 1, 0.3f);
		Box(Obj("fire", p, 0, 0, 1), 1, 0.8f, 2, 0.8f, true);
		GameObject coinUp = Obj("coin");
		coinUp.AddComponent<AudioSource>();
		coinUp.AddComponent<Collect>().kaching = Clip("kaching");
		GameObject coinDrop = Box(Obj("coin"), 0, 0.2f, 0.2f, 0.2f, false);
		coinDrop.AddComponent<Rigidbody>();
		coinDrop.AddComponent<AudioSource>().clip = Clip("clink");
		coinDrop.AddComponent<DropObj>();
		player.collectables = new[] { Prefab(coinUp), Prefab(coinDrop) };
		// With the player taken out of the scene, no player exists until this prefab is
		// instantiated.
		maze.player = Prefab(p);
	}

	/// <summary>
	/// Monster and goblin come from this one builder and differ only in their name and the name of
	/// the hand child, a 0.4 trigger cube placed 1 up and 0.7 along local z.
	/// </summary>
	static GameObject Creature (string name, string hand, GameObject fire) {
		GameObject m = Box(Anim(Obj(name), "idle", "walk", "strike"), 1, 1, 2, 1, false);
		m.AddComponent<Rigidbody>();
		m.AddComponent<AudioSource>();
		MonsterAI ai = m.AddComponent<MonsterAI>();
		ai.fireDamage = 2;
		ai.fireShock = 1;
		ai.stepSound = Clip("step");
		ai.dieSound = Clip("die");
		ai.gruntSound = Clip("grunt");
		ai.onFire = fire;
		Box(Obj(hand, m, 0, 1, 0.7f), 0, 0.4f, 0.4f, 0.4f, true);
		return Prefab(m);
	}
}
