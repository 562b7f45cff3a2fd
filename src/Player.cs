/*
 * Drives the player from keyboard axes and TapSwipe gestures, animates it and steers the main
 * camera after it. Each frame one branch of a priority chain runs, in this order: stun, strike
 * timer, double-tap strike, tap-to-walk, axis or swipe movement, then idle. Trigger contacts with
 * named objects apply damage, pick up items and coins, open doors and end the level. The static
 * health value is shared with the rest of the game, and at zero a one-shot death sequence drops
 * the carried coins.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	private TapSwipe swipes;
	public AudioClip stepSound;
	public AudioClip ouchSound;
	public AudioClip dieSound;
	public AudioClip clawSound;
	public AudioClip pickupSound;
	public AudioClip doorSound;
	public AudioClip drinkSound;
	public Light touchlight;
	public GameObject leftHold;
	private GameObject tempObj;
	private float tempObjTimeout;
	/// <summary>
	/// A List, so a second key pickup adds a duplicate entry, and removeItem takes out only one of
	/// them.
	/// </summary>
	private List<string> _items = new List<string>();
	
	public float movespeed=2;
	public float camYOffset=3;
	public float camZOffset=-3;
	public bool camMove=true;
	public float camspeed=3;
	
	private Vector3 walkto=Vector3.zero;
	private string animName="idle";
	public GameObject[] collectables;

	private bool dead=false;
	private bool deathPlayed=false;
	
	/// <summary>
	/// Full health is 0.99. A fist hit costs 0.2, so the fifth hit ends at -0.01 and triggers
	/// death; claws cost 0.05, so it takes 20 claw hits.
	/// </summary>
	public static float health = 0.99f;
	private float shock=0;
	private float strike=0;
	private float atime=0;
	private bool dealdamage=false;
	int coins=0;
	/// <summary>
	/// A sliding window of the last 20 random samples, averaged by LightFlicker to smooth the
	/// light's flicker.
	/// </summary>
	float[] smoothing = new float[20];

	void Start()
	{
		swipes = Game.swipe;
		animation.Play(animName);
	}
	float nextAnimState=0;
	void Update () 
	{
		// nextAnimState is the clip time at which the next step sound plays, so walking gives one
		// step per loop of the clip. Setting it to 0 after a crossfade makes the step play on the
		// next frame.
		if(animation[animName].time>nextAnimState)
		{
			if(animName=="walk")
			{
				// Sets the pitch so the step sound lasts as long as one walk loop; for example, a
				// 0.5 s sound with a 1 s clip plays at pitch 0.5.
				audio.pitch = stepSound.length / animation[animName].length;
				audio.PlayOneShot(stepSound);
			}
			nextAnimState=(animation[animName].time + animation[animName].length);
		}
		
		// Counts down the 3 seconds set on a bottle pickup, then destroys the held bottle.
		if(tempObjTimeout>0)
		{
			tempObjTimeout-=Time.deltaTime;
			if(tempObjTimeout<=0)
			{
				Destroy(tempObj);
			}
		}

		if(Game.ingame && camMove)
		{
			if(health>0)
			{
				float z=0;
				float x=0;
				bool strikeit=false;
				
				z+=Input.GetAxis("Vertical");
				x+=Input.GetAxis("Horizontal");
				Vector2 dir=Vector2.zero;
				bool hasSwipe=false;
				// When several taps arrive in one frame, the last one sets the walk target.
				foreach(var gesture in swipes.gestures) {
					if(gesture.type==TapSwipe.GestureType.DoubleTap)
					{
						strikeit=true;
					}
					if(gesture.type==TapSwipe.GestureType.Tap)
					{
						Plane playerPlane = new Plane(Vector3.up, transform.position);
						Ray ray = Camera.main.ScreenPointToRay(gesture.start);
						float hitdist = 0.0f;
						if (playerPlane.Raycast (ray, out hitdist)) 
						{
							walkto=ray.GetPoint(hitdist);
						}
						else
						{
							// Vector3.zero means there is no walk target, so a tap that lands
							// exactly on the origin is ignored.
							walkto=Vector3.zero;
						}
					}
					if(gesture.type==TapSwipe.GestureType.Swipe)
					{
						dir=gesture.direction;
						hasSwipe=true;
					}
				}
				// A swipe is added to the keyboard axes and cancels any tap target, so a swipe
				// takes priority over tap-to-walk.
				if(hasSwipe)
				{
					z+=dir.y;
					x+=dir.x;
					walkto=Vector3.zero;
				}
				// Only the first matching branch runs. While stunned, timers and input are frozen,
				// and strike must count down before any new input is handled.
				if(shock>0) {
					shock-=Time.deltaTime;
				} else if(strike>0) {
					strike-=Time.deltaTime;
				} else if(strikeit)  {
					if(animName!="strike")  {
						animName="strike";
						animation.CrossFade(animName, 0.3f);
						nextAnimState=0;
						strike=0.5f;
					}
				} else if(walkto!=Vector3.zero)  {
					float dist=Vector3.Distance(walkto, transform.position);
					
					Quaternion rot = Quaternion.LookRotation(walkto - transform.position, Vector3.up);
					float ang = Quaternion.Angle(transform.rotation, rot);
					bool move=true;
					// Turns at 120 degrees per second while more than 5 degrees off the target,
					// and walks forward while more than 0.5 away and within 45 degrees, so it can
					// turn and walk at once. The target is cleared only when neither applies.
					if(ang>5)
					{
						transform.rotation=Quaternion.RotateTowards(transform.rotation, rot, 120*Time.deltaTime);
						move=false;
					}
					if(dist>.5 && ang<45)
					{
						transform.position+=transform.forward*movespeed*Time.deltaTime;
						move=false;
					}
					
					if(move)
					{
						walkto=Vector3.zero;
					}
					else
					{
						if(animName!="walk") {
							animName="walk";
							animation.CrossFade(animName, 0.5f); nextAnimState=0;
						}
					}
				} else if(z!=0 || x!=0)  {
					transform.Rotate(0, x*120*Time.deltaTime, 0);
					// The ±0.2 dead zone keeps small vertical input from moving the player, while
					// horizontal input always rotates it.
					if(z<-0.2f)
						transform.position-=transform.forward*movespeed*Time.deltaTime;
					else if(z>0.2f)
						transform.position+=transform.forward*movespeed*Time.deltaTime;
					if(animName!="walk") {
						animName="walk";
						animation.CrossFade(animName, 0.5f); nextAnimState=0;
					}
				} else {
					if(strike<=0 && animName!="idle") {
					animName="idle";
					animation.CrossFade(animName, 0.5f); audio.Stop(); nextAnimState=0;
					}
				}
			} else if(!deathPlayed) {
				// deathPlayed makes this run once. Each coin is spawned from collectables[1]
				// within 0.5 of the player at a height of 3 to 7, parented to the player.
				Debug.Log("DROP:"+coins);
				while(coins>0)
				{
					Vector3 where=new Vector3(transform.position.x+Random.Range(-0.5f,0.5f), 5+Random.Range(-2f,2f), transform.position.z+Random.Range(-0.5f,0.5f));
					GameObject drop = Instantiate(collectables[1], where, Quaternion.identity) as GameObject;
					drop.transform.parent=transform;
					coins--;
				}
				Game.losePoints();
				animName="die";
				animation.CrossFade(animName, 0.5f);
				audio.Stop();
				nextAnimState=0;
				audio.PlayOneShot(dieSound);
				deathPlayed=true;
			}
			
			if(camMove)
			{
				RaycastHit hit=new RaycastHit();
				Vector3 moveit;
				// A ray cast 1 unit backward from 2.5 above the player looks for a wall. If one is
				// hit, the camera comes 1 unit closer; with the default -3 it sits 2 units behind.
				if(Physics.Raycast(transform.position+new Vector3(0,2.5f,0), transform.forward*-1, 1))
				{
					moveit=transform.position+transform.forward*(camZOffset+1)+Vector3.up*camYOffset;
				}
				else
				{
					moveit=transform.position+transform.forward*camZOffset+Vector3.up*camYOffset;
				}
				// Speed grows with distance, so the camera eases in. With camspeed 3 and a 2-unit
				// gap it moves at 6 units per second.
				float movedist=Vector3.Distance(moveit, Camera.main.transform.position)*camspeed;					
				Camera.main.transform.position=Vector3.MoveTowards(Camera.main.transform.position, moveit, movedist*Time.deltaTime);
				
				Vector3 lookpos=transform.position+transform.forward+Vector3.up;
				Camera.main.transform.LookAt(lookpos);
			}
		}
		// Keeps the yaw and returns pitch and roll to level at 180 degrees per second. This runs
		// even when not in game.
		transform.rotation=Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0,transform.rotation.eulerAngles.y,0), 180*Time.deltaTime);
		LightFlicker();
	}
	
	public bool hasItem(string iName) {
		return _items.Contains(iName);
	}

	public void removeItem(string iName) {
		_items.Remove(iName);
	}
	
	private void OnTriggerEnter(Collider other) {
		
		// The knockback moves the player 0.1 along the striking object's forward direction.
		if(other.gameObject.name=="fist" && health>0)
		{
			Debug.Log ("HIT!");
			health-=0.2f;
			transform.position+=other.gameObject.transform.forward*0.1f;
			animName="wacked";
			animation.CrossFade(animName, 0.2f); audio.Stop(); audio.PlayOneShot(ouchSound);
			shock=0.4f;
		}
		if(other.gameObject.name=="claws" && health>0)
		{
			Debug.Log ("HIT!");
			health-=0.05f;
			transform.position+=other.gameObject.transform.forward*0.1f;
			animName="wacked";
			animation.CrossFade(animName, 0.2f); audio.Stop(); audio.PlayOneShot(clawSound);
			shock=0.2f;
		}
		
		if(other.gameObject.name=="key")
		{
			_items.Add("key");
			audio.PlayOneShot(pickupSound);
			Destroy(other.gameObject);
			Game.hasKey=true;
		}
		
		if(other.gameObject.name=="chest")
		{
			_items.Add("money");
			audio.PlayOneShot(doorSound);
			// Searches the chest's parent and its children for an Animation. The chest trigger is
			// destroyed only if one is found, but coins drop either way.
			Animation doorAnim=(Animation)other.gameObject.transform.parent.gameObject.GetComponentInChildren(typeof(Animation));
			if(doorAnim!=null)
			{
				doorAnim.Play("open");
				Destroy(other.gameObject);
			}

			// The integer Random.Range gives 3 or 4 coins. Each is counted in coins so it can be
			// dropped again on death.
			int dropit=Random.Range(3,5);
			while(dropit>0)
			{
				Vector3 where=new Vector3(other.gameObject.transform.position.x+Random.Range(-0.4f,0.4f), 0, other.gameObject.transform.position.z);
				Instantiate(collectables[0], where, Quaternion.identity);
				dropit--;
				coins++;
			}
		}
		
		if(other.gameObject.name=="bottle")
		{
			other.gameObject.transform.parent=leftHold.transform;
			other.gameObject.transform.localPosition = Vector3.zero;
			other.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			
			audio.PlayOneShot(pickupSound);
			animName="drink";
			animation.CrossFade(animName, 0.2f);
			audio.PlayOneShot(drinkSound);
			shock=2;
			// This destroys only the collider component, so the bottle stops triggering while it
			// stays in the hand. tempObj then removes the whole object after 3 s, and shock 2
			// blocks input during the drink.
			Destroy(other);
			tempObj=other.gameObject;
			tempObjTimeout=3;
			health=0.99f;
		}
		
		if(other.gameObject.name=="exit")
		{
			if(hasItem("key"))
			{
				audio.PlayOneShot(doorSound);
				Animation doorAnim=(Animation)other.gameObject.transform.parent.gameObject.GetComponentInChildren(typeof(Animation));
				// The key is consumed only when the door animation exists.
				if(doorAnim!=null)
				{
					doorAnim.Play("open");
					Destroy(other.gameObject);
					removeItem("key");
				}
			} else
			{
				Alert.Type="nokey";
				Debug.Log("NEED KEY");
			}
		}
		if(other.gameObject.name=="end")
		{
			Alert.Type="won";
			Debug.Log("EXIT LEVEL");
			Destroy(other.gameObject);
			Game.wonGame();
		}
	}
	
	/// <summary>
	/// Shifts the window one place, adds a new sample in [0.2, 1.2] and sets intensity to the mean
	/// plus 0.2, which centres near 0.9. The window starts as zeros, so intensity ramps up over the
	/// first 20 frames.
	/// </summary>
	void LightFlicker()
	{
		float sum = 0f;
		for ( int i = 1; i < smoothing.Length; ++i )
		{
			smoothing[i - 1] = smoothing[i];		
			sum += smoothing[i - 1];		
		}
		smoothing[smoothing.Length - 1] = Random.value + 0.2f;
		sum += smoothing[smoothing.Length - 1];

		touchlight.intensity = sum / smoothing.Length + 0.2f;	
	}
}
