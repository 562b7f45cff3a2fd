/*
 * While the game is not running, each frame spawns a birdPrefab with probability density, placed
 * at a jittered point near this object, turned 180 degrees about y and parented here.
 */
using UnityEngine;

public class flock : MonoBehaviour {
	public GameObject birdPrefab;
	public float density=0.03f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(!Game.ingame) {
			// At 60 frames per second with density 0.03, this gives about 1.8 spawns per second.
			if(Random.value<density)
				Make();
		}
	}
	public void Make()
	{
		Quaternion fwd=Quaternion.Euler(0, 180, 0);
		Vector3 where=new Vector3(transform.position.x+Random.Range(-0.5f,0.5f), transform.position.y+Random.Range(0f,1f), transform.position.z);
		
		GameObject newBat = Instantiate (birdPrefab, where, fwd) as GameObject;
		newBat.transform.parent=this.gameObject.transform;
	}

}
