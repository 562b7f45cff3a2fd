using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the pointer (mouse button 0, which also follows the first touch) into gestures. The list is
/// rebuilt on every Update, so it must run before the scripts that read it.
/// </summary>
public class TapSwipe : MonoBehaviour {
	public enum GestureType { Tap, DoubleTap, Swipe }
	
	public class Gesture {
		public GestureType type;
		public Vector2 start;
		public Vector2 direction;
	}
	
	public float maxTapTime = 0.3f;
	public float maxTapDistance = 20f;
	public float doubleTapTime = 0.4f;
	public float minSwipeDistance = 30f;
	
	public List<Gesture> gestures = new List<Gesture>();
	
	private Vector2 pressPos;
	private float pressTime;
	private float lastTapTime = -10f;
	private bool swiping = false;
	
	void Update () {
		gestures.Clear();
		Vector2 pos = Input.mousePosition;
		
		if (Input.GetMouseButtonDown(0)) {
			pressPos = pos;
			pressTime = Time.time;
			swiping = false;
		}
		
		if (Input.GetMouseButton(0)) {
			// Once the press has moved far enough it stays a swipe until it is let go.
			if ((pos - pressPos).magnitude > minSwipeDistance) {
				swiping = true;
			}
			if (swiping) {
				gestures.Add(new Gesture { type = GestureType.Swipe, start = pressPos, direction = (pos - pressPos).normalized });
			}
		}else if (Input.GetMouseButtonUp(0) && !swiping) {
			if (Time.time - pressTime < maxTapTime && (pos - pressPos).magnitude < maxTapDistance) {
				// A second tap soon after the first is a double tap instead.
				if (Time.time - lastTapTime < doubleTapTime) {
					gestures.Add(new Gesture { type = GestureType.DoubleTap, start = pressPos });
					lastTapTime = -10f;
				}else{
					gestures.Add(new Gesture { type = GestureType.Tap, start = pressPos });
					lastTapTime = Time.time;
				}
			}
		}
	}
}
