/*
 * Draws a texture rotated by angle around its own centre with immediate-mode GUI, placed at the
 * transform's x and y as pixel coordinates, with size and position scaled once in Awake to the
 * screen width.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Compass : MonoBehaviour
{
	public Texture2D texture;
	public Vector2 size = new Vector2(128, 128);
	
	public float angle = 0f;
	
	public float refWidth = 800f;
	public float minMultiply = 0.5f;
	public float maxMultiply = 2f;
	
	private Vector2 pos = new Vector2(0f,0f);
	private Rect rect;
	private Vector2 pivot;
	private float rel = 1f;
	
	void Awake () {
		if (Screen.width != refWidth) {
			// Ratio to refWidth clamped to [minMultiply, maxMultiply]: with the defaults a
			// 400-wide screen gives 0.5, and a 1920-wide one gives 2.4, clamped to 2.
			rel = Screen.width / refWidth;
			if (rel < minMultiply) {
				rel = minMultiply;
			}
			if (rel > maxMultiply) {
				rel = maxMultiply;
			}
			size = new Vector2(Mathf.Round(size.x * rel), Mathf.Round(size.y * rel));
			transform.position = new Vector3(Mathf.Round(transform.position.x * rel), Mathf.Round(transform.position.y * rel), transform.position.z);
			Debug.Log("COMPASS RESIZE: " + rel);
		}
	}
	
	void Start()
	{
		UpdateSettings();
	}

	void UpdateSettings()
	{
		pos = new Vector2(transform.localPosition.x, transform.localPosition.y);
		rect = new Rect(pos.x - size.x*0.5f, pos.y - size.y*0.5f, size.x, size.y);
		pivot = new Vector2(rect.xMin + rect.width * 0.5f, rect.yMin + rect.height*0.5f);
	}

	void OnGUI()
	{
		if (Application.isEditor)
			UpdateSettings();

		Matrix4x4 matrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(angle, pivot);
		
		GUI.DrawTexture(rect, texture);
		// Restoring the saved matrix keeps the rotation from applying to any GUI drawn afterwards.
		GUI.matrix = matrix;
	}
}
