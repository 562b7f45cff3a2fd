/*
 * Holds the saved progress and settings in static fields that any script can read. Awake loads
 * level, points and volume from PlayerPrefs, and savePrefs writes them back. Other code opens a
 * panel by setting showsettings or calling getInfo. Each Update turns gameActive off while either
 * panel is open and forwards a pending "show" ad request once. OnGUI draws the open panels,
 * applies the volume slider at once and saves when the settings panel closes.
 */
using UnityEngine;

/// <summary>
/// The saved progress and settings, the settings and info panels, and the ad requests.
/// </summary>
public class gameData : MonoBehaviour {
	public static int level = 1;
	public static int points = 0;
	public static float setVol = 1f;
	public static bool gameActive = true;
	public static bool showsettings = false;
	public static string adControl = "";
	static bool showinfo = false;
	
	void Awake () {
		level = PlayerPrefs.GetInt("level", 1);
		points = PlayerPrefs.GetInt("points", 0);
		setVol = PlayerPrefs.GetFloat("volume", 1f);
	}
	
	public static void savePrefs () {
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.SetInt("points", points);
		PlayerPrefs.SetFloat("volume", setVol);
		PlayerPrefs.Save();
	}
	
	public static void getInfo () {
		showinfo = true;
	}
	
	void Update () {
		// Taps must not reach the menu under an open panel.
		gameActive = !showsettings && !showinfo;
		if (adControl == "show") {
			Ads.show();
			// Clearing the request means each "show" gives one ad call.
			adControl = "";
		}
	}
	
	void OnGUI () {
		Rect box = new Rect(Screen.width/2 - 150, Screen.height/2 - 100, 300, 200);
		if (showsettings) {
			GUI.Label(new Rect(box.x+20, box.y+20, 260, 30), "Volume");
			setVol = GUI.HorizontalSlider(new Rect(box.x+20, box.y+60, 260, 30), setVol, 0f, 1f);
			AudioListener.volume = setVol;
			if (GUI.Button(new Rect(box.x+100, box.y+140, 100, 40), "Close")) {
				showsettings = false;
				savePrefs();
			}
		}
		if (showinfo) {
			GUI.Label(new Rect(box.x+20, box.y+20, 260, 100), "Tap to walk, double tap to strike, swipe to steer. Find the key, then the exit.");
			if (GUI.Button(new Rect(box.x+100, box.y+140, 100, 40), "Close")) {
				showinfo = false;
			}
		}
	}
}
