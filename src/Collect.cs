/*
 * A pickup that spins and rises at a random 2.4 to 3.6 units per second, scores one point with a
 * sound once past height 4, and is destroyed above height 6.
 */
using UnityEngine;

public class Collect : MonoBehaviour {
	private float upspeed = 3f;
	private bool played = false;
	public AudioClip kaching;
	
	void Start () {
		upspeed = Random.Range(upspeed*0.8f,upspeed*1.2f);
	}
	
	void Update () {
		transform.Rotate(0, Time.deltaTime * 360, 0, Space.World);
		transform.Translate(new Vector3(0, upspeed * Time.deltaTime, 0));
		
		if (transform.position.y > 4 && !played) {
			played = true;
			audio.PlayOneShot(kaching);
			Game.addPoint();
		}
		
		if (transform.position.y > 6) {
			Destroy(gameObject);
		}
	}
}
