using UnityEngine;

public class DropObj : MonoBehaviour {
	
	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	
	/// <summary>
	/// Every contact restarts this object's audio clip from the beginning.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		audio.Play();
	}
}
