/*
 * Runs the menu and each maze run through static state that other scripts reach via the static
 * methods and instance. Start loads the saved level and points, then endGame resets to the menu; a
 * Play tap or Enter sets trigger, which on later frames builds the maze, plays a three-second
 * camera intro, then switches to play. While playing, Update points the compass at the key or the
 * exit, and updateHealth ends the run four seconds after health reaches zero; wonGame banks points
 * and unlocks the next level.
 */
using UnityEngine;

public class Game : MonoBehaviour {
	public static GameObject player;
	public static GameObject key;
	public static GameObject exit;
	
	public static bool hasKey;
	
	public TapSwipe swipeController;
	public static TapSwipe swipe;
	public GUITexture guiClose;
	public GUITexture guiPlay;
	public GUITexture guiSettings;
	public GUITexture guiInfo;
	public GUIText guiLoading;
	public GUIText guiMenuLevel;
	public GUIText guiMenuLevelShad;
	public GameObject menuMusic;
	public MazeGenerator mazeGen;
	public GameObject MenuObjs;
	public GameObject TutorialObj;
	public GameObject healthBar;
	public GameObject healthOver;
	public GameObject CountOver;
	public GUIText CountText;
	public Compass compass;
	public GameObject compassDial;
	public GameObject batEmit;
	/// <summary>
	/// Internal maze size; the displayed level is levelsize minus 5, so 6 shows as level 01.
	/// </summary>
	static int levelsize = 6;
	static int points = 0;
	/// <summary>
	/// Points collected in the current run, added to points only by wonGame.
	/// </summary>
	static int lvlpoints = 0;
	public GameObject menuPlayer;
	public Vector3 camStartPos;
	public Vector3 camStartLook;
	
	public static bool ingame = false;
	public static Game instance;
	
	void Start () {
		swipe = swipeController;
		// instance must be set before endGame runs below, since endGame reads it.
		instance = this;
		showMenu();
		levelsize = gameData.level + 5;
		points = gameData.points;
		
		AudioListener.volume = gameData.setVol;
		
		CountText.text = points.ToString();
		endGame();
	}
	
	/// <summary>
	/// trigger runs the start sequence across frames: "start" builds the maze, "start2" counts down
	/// triggerTime while the intro plays; any other value is dropped.
	/// </summary>
	string trigger = null;
	float triggerTime = 0;
	/// <summary>
	/// Seconds of zero health before the run ends; reset to 4 after it fires.
	/// </summary>
	float endDelay = 4f;
	
	void Update () {
		if (trigger != null) {
			if (trigger == "start") {
				GameStart();
				triggerTime = 3f;
				trigger = "start2";
			}else if (trigger == "start2") {
				triggerTime -= Time.deltaTime;
				if (triggerTime < 0) {
					trigger = null;
					GameStart2();
				}else{
					DoIntro();
				}
			}else{
				trigger = null;
			}
		}
		
		foreach (TapSwipe.Gesture gesture in swipe.gestures) {
			if(gesture.type == TapSwipe.GestureType.Tap && gameData.gameActive) {
				if (guiClose.GetScreenRect().Contains(gesture.start)) { 
					if (ingame) {
						endGame();
					}else{
						Debug.Log("QUIT");
						Application.Quit();
					}
				}
				
				if (guiPlay.GetScreenRect().Contains(gesture.start)) { 
					guiLoading.gameObject.SetActive(true);
					guiPlay.gameObject.SetActive(false);
					trigger = "start";
				}
				
				if (guiSettings.GetScreenRect().Contains(gesture.start)) { 
					gameData.showsettings = true;
				}
				
				if (guiInfo.GetScreenRect().Contains(gesture.start)) { 
					gameData.getInfo();
				}
			}
			if(gesture.type == TapSwipe.GestureType.Swipe && gameData.gameActive) {
				if (guiPlay.GetScreenRect().Contains(gesture.start)) { 
					// Swiping left on Play raises the level up to the highest unlocked
					// (gameData.level + 5); any other swipe lowers it, down to 6.
					if (gesture.direction.x < 0) {
						if (levelsize < gameData.level+5) {
							levelsize ++;
						}
					}else{
						if (levelsize > 6) {
							levelsize --;
						}
					}
					instance.guiMenuLevel.text = (levelsize-5).ToString("00");
					instance.guiMenuLevelShad.text = (levelsize-5).ToString("00");
				}
			}
		}
		
		if (Input.GetMouseButtonDown(0) && gameData.gameActive) {
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (ingame) {
				endGame();
			}else{
				Debug.Log("QUIT");
				Application.Quit();
			}
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
			if (!ingame) {
				guiLoading.gameObject.SetActive(true);
				guiPlay.gameObject.SetActive(false);
				trigger = "start";
			}
		}
		
		updateHealth();
		
		if (ingame) {
			Vector3 target;
			if (hasKey) {
				target = exit.transform.position - player.transform.position;
			}else{
				target = key.transform.position - player.transform.position;
			}
			// Vector3.Angle is unsigned (0 to 180), so the sign comes from the cross product's y,
			// telling left from right of the player's facing.
			float angle = Vector3.Angle(target, player.transform.forward);
			float side = Vector3.Cross( player.transform.forward, target ).y;
			if (side < 0) {
				angle *= -1;
			}

			compass.angle = angle;
		}else{
			CountText.text = points.ToString();
		}
	}
	
	public void updateHealth () {
		if (ingame) {
			healthOver.SetActive(true);
			healthBar.SetActive(true);
			Rect nRect = healthOver.guiTexture.pixelInset;
			if (Player.health > 0) {
				// The bar is the overlay's width times health, e.g. health 0.5 gives half its
				// width.
				nRect.width = nRect.width * Player.health;
			}else{
				nRect.width = 0;
				endDelay -= Time.deltaTime;
				if (endDelay < 0) {
					endDelay = 4;
					endGame();
				}
			}
			healthBar.guiTexture.pixelInset = nRect;
		}else{
			healthOver.SetActive(false);
			healthBar.SetActive(false);
		}
	}
	
	public void showMenu () {
		MenuObjs.animation.Play("menuin");
		guiLoading.gameObject.SetActive(false);
		guiPlay.gameObject.SetActive(true);
	}
	public void hideMenu () {
		MenuObjs.animation.Play("menuout");
	}
	
	public static void wonGame () {
		levelsize ++;
		// After the increment, e.g. levelsize 8 becomes 9, level 4 is unlocked if not already, and
		// the run earns lvlpoints plus 9.
		if (gameData.level < levelsize-5) {
			gameData.level = levelsize-5;
		}
		points = points + lvlpoints + levelsize;
		gameData.points = points;
		gameData.savePrefs();
		
		lvlpoints = 0;
		endGame();
	}
	
	public static void endGame () {
		ingame = false;
		instance.mazeGen.clear();
		instance.showMenu();
		Camera.main.transform.position = instance.camStartPos;
		Camera.main.transform.LookAt(instance.camStartLook);
		instance.menuMusic.SetActive(true);
		instance.compass.gameObject.SetActive(false);
		instance.compassDial.gameObject.SetActive(false);
		instance.guiMenuLevel.text = (levelsize-5).ToString("00");
		instance.guiMenuLevelShad.text = (levelsize-5).ToString("00");
		instance.CountText.text = points.ToString();
		gameData.adControl = "show";
	}
	
	public static void addPoint () {
		lvlpoints += 1;
		// The counter shows banked points plus this run's points.
		instance.CountText.text = (points + lvlpoints).ToString();
	}
	
	public static void losePoints () {
		lvlpoints = 0;
		instance.CountText.text = (points + lvlpoints).ToString();
	}
	
	void GameStart () {
		menuMusic.SetActive(false);
		lvlpoints = 0;
		Player.health = 0.99f;
		int roomSize = levelsize;
		// Room size grows half as fast past 12 and caps at 15: levelsize 14 gives 13, and
		// levelsize 20 gives 16, capped to 15.
		if (levelsize > 12) {
			roomSize = 12 + (levelsize-12)/2;
		}
		if (roomSize > 15) { roomSize = 15; }
		mazeGen.create(roomSize, levelsize);
		hideMenu();
		guiLoading.gameObject.SetActive(false);
	}
	void GameStart2 () {
		compass.gameObject.SetActive(true);
		compassDial.gameObject.SetActive(true);
		Camera.main.transform.position = new Vector3(4,4,-2);
		
		ingame = true;
		hasKey = false;
		
		menuPlayer.animation.Play("idle");
		menuPlayer.transform.position = new Vector3(2.2f, 0f, -24.4f);
		
		// The tutorial plays only on the first level.
		if (levelsize == 6) {
			TutorialObj.animation.Play("Tutorial");
		}
	}
	
	void DoIntro () {
		Vector3 v_pos = Camera.main.transform.position;
		v_pos.x -= Time.deltaTime/3;
		v_pos.y += Time.deltaTime/5;
		v_pos.z += Time.deltaTime/5;
		Camera.main.transform.position = v_pos;
		Camera.main.transform.Rotate(1*Time.deltaTime,1*Time.deltaTime,0);
		
		// In the last two seconds of the intro, the menu figure walks forward at 1.5 units per
		// second.
		if (triggerTime < 2f) {
			if (menuPlayer.animation.clip.name != "slowWalk") {
				menuPlayer.animation.CrossFade("slowWalk", 0.5f);
			}
			menuPlayer.transform.position += menuPlayer.transform.forward * 1.5f * Time.deltaTime;
		}
	}
	
}
