/*
 * Moves a flapping object from its spawn point toward negative z at a randomised speed, wobbling
 * on x and y along unit cosine curves with random phases. It is destroyed once its z passes behind
 * the main camera.
 */
using UnityEngine;

public class Bat : MonoBehaviour {
	private float speed=3;
	private float wobbly=1.0f;
	public enum FlightType { Forward, Area }
	public FlightType flightType;
	
	void Start () {
		startp=transform.position;
		speed+=Random.Range(-1f,1f)/2;
		// The integer overload of Random.Range excludes its maximum, so wobbly is 2 or 3.
		wobbly=Random.Range(2, 4);
		siny=Random.value*Mathf.PI*2;
		sinx=Random.value*Mathf.PI*2;
		
		animation["Flap"].enabled=true;
		animation["Flap"].weight=1;
		animation["Flap"].normalizedTime=Random.value;
	}
	
	
	
	private float siny=0;
	private float sinx=0;
	private float zpos=0;
	private Vector3 startp;
	public Vector3 startPos;
	void Update () {		
		zpos-=Time.deltaTime*speed;
		
		siny+=Time.deltaTime*wobbly;
		sinx+=Time.deltaTime*wobbly;
		Vector3 newpos=new Vector3(Mathf.Cos(sinx), Mathf.Cos(siny), zpos);
		transform.position=startp+newpos;

		if(transform.position.z<Camera.main.transform.position.z)
			Destroy(this.gameObject);
	}
}
