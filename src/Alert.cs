/*
 * Shows one-shot alert banners: setting the static Type makes the next Update pick a texture and
 * start a zoom where the banner grows from 10% to full size while fading out, then it is parked
 * above the screen.
 */
using UnityEngine;

[RequireComponent (typeof(GUITexture))] 
public class Alert : MonoBehaviour {
	
	private GUITexture gui;
	public Rect trect;
	private float rel;
	private float xTrans;
	private float yTrans;
	
	public Texture nokey;
	public Texture won;
	
	public static string Type;
	
	void Start () {
		gui = GetComponent<GUITexture>();
		rel = Screen.width / 800f;
		
		trect = gui.pixelInset;
		// Rescales the inset from an 800-pixel-wide layout, e.g. width 100 becomes 200 on a
		// 1600-wide screen; trect then keeps this as the full-size rect the zoom scales.
		gui.pixelInset = new Rect(Mathf.Round(trect.x * rel), Mathf.Round(trect.y * rel), Mathf.Round(trect.width * rel), Mathf.Round(trect.height * rel));
		
		rel = 1f;
		trect = gui.pixelInset;
	}
	
	void Update () {
		if (Type != null) {
			fireAlert();
		}
		
		// rel climbs from 0.1 to 1 in about 0.9 seconds; once at 1 the banner is fully transparent
		// and moved to viewport y 1.5, off screen.
		if (rel < 1) {
			rel += Time.deltaTime;
			ZoomUpdate();
		}else{
			transform.position = new Vector3(0.5f, 1.5f, 1f);
		}
	}
	
	void ZoomUpdate () {
		gui.transform.position = new Vector3(gui.transform.position.x+(xTrans*Time.deltaTime), gui.transform.position.y+(yTrans*Time.deltaTime), 1);
		
		Color col = gui.color;
		col.a = 1f-rel;
		gui.color = col;
		
		gui.pixelInset = new Rect(Mathf.Round(trect.x * rel), Mathf.Round(trect.y * rel), Mathf.Round(trect.width * rel), Mathf.Round(trect.height * rel));
	}
	
	void fireAlert () {
		if (Type == "nokey") {
			gui.texture = nokey;
			xTrans = 0f;
			yTrans = 0f;
		}
		if (Type == "won") {
			gui.texture = won;
			xTrans = -0.3f;
			yTrans = 0.2f;
		}
		
		// Clearing Type makes each alert fire once; an unrecognised Type keeps the previous
		// texture and drift.
		Type = null;
		rel = 0.1f;
		transform.position = new Vector3(0.5f, 0.7f, 1f);
	}
}
