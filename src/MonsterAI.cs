/*
 * Drives a monster that senses the player, chases and strikes, is stunned and killed by fire, then
 * walks away and is removed. Each frame Update times step sounds to the walk loop, then either
 * runs the death walk or, while Game.ingame, handles grunts, sensing, the memory of the last
 * sighting, the stun countdown and the idle/walk/strike choice. The trigger handlers lower health
 * and set shock, which Update reads on later frames. animName holds the current clip, so each
 * state change crossfades only once.
 */
using UnityEngine;

public class MonsterAI : MonoBehaviour {

	Transform AICharacter;
	public float fireDamage;
	public float fireShock;
	/// <summary>
	/// Starts just under 1. For example, with fireDamage 1 the entry hit takes 0.1, and standing in
	/// fire then removes 1 per second, so death comes about 0.9 s later.
	/// </summary>
	private float health = 0.99f;
	private float shock = 0;
	public float memoryTime = 3f;
	public float turnspeed = 2f;
	public float runspeed = 2f;
	public float detectFar = 10f;
	public float detectRear = 4f;
	public float detectAttk = 2f;
	
	private GameObject Target;
	private Vector3 CurrentTarget;
	public bool TargetVisible;
	private bool MoveToTarget;
	private bool damdealt = false;
	
	public AudioClip stepSound;
	public AudioClip dieSound;
	public AudioClip gruntSound;
	
	private bool stop = false;
	public bool IsDead = false;
	private bool DeadPlayed = false;
	private bool Swing = false;
	
	private string animName = "idle"; 
	private float nextAnimState = 0f;
	private float lsTime;
	private Vector3 lastSeen;
	/// <summary>
	/// Seconds the body stays after death. It is reset to 5 at death and counted down in Update.
	/// </summary>
	private float removeObj = 5f;
		
	private float nextGrunt = 5f;
	
	public float pdirection;
	public float pdistance;
	public string pHitObj;
	public GameObject onFire;

	void Start () {
		if (!AICharacter)
			AICharacter = transform;
		Target = Game.player;
		// Starting far above memoryTime makes the monster begin idle, as if the player had never
		// been seen.
		lsTime = 99f;
		nextGrunt = Random.Range(1f, 10f);
		
		// set default animation
		AICharacter.animation.Play(animName);
	}
		
	void Update () {
		if (animName != null )
			if (animation[animName].time > nextAnimState) {
				if (animName == "walk") {
					// Scales the step to the cycle, so a 0.5 s step on a 1 s walk loop plays at
					// pitch 0.5.
					audio.pitch = (stepSound.length / animation[animName].length );
					audio.PlayOneShot( stepSound );
				}
				nextAnimState = animation[animName].time + animation[animName].length;
			}
		
		
		if (health <= 0)
			IsDead = true;
		
		if (IsDead) {
			// The negated direction turns the dead monster away from where it last saw the player,
			// so it walks off.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation((lastSeen-transform.position)*-1), turnspeed*Time.deltaTime);
			transform.position += transform.forward * runspeed * Time.deltaTime;
			AICharacter.animation.wrapMode = WrapMode.Loop;
			if (animName != "walk") {
				animName = "walk";
				AICharacter.animation.Play(animName);
				nextAnimState = 0;
			}
			removeObj -= Time.deltaTime;
			if (removeObj < 0)
				Destroy(this.gameObject);
		}
		else if (Game.ingame) {
			
			// idle grunt 
			nextGrunt -= Time.deltaTime;
			if (nextGrunt < 0) {
				audio.PlayOneShot( gruntSound );
				nextGrunt = Random.Range(3f, 8f);
			}
			
			// find the player
			RaycastHit hit = new RaycastHit();
			Vector3 dirToTarg = Target.transform.position - transform.position;
			// Cosine between facing and the direction to the player: 1 ahead, 0 beside, -1 behind.
			pdirection = Vector3.Dot(dirToTarg.normalized, transform.forward);
			pdistance = dirToTarg.magnitude;
			TargetVisible = false;
			// Inside detectRear the player is sensed in any direction without a sight check. Out
			// to detectFar the player must be in the front half, and a linecast at 1.5 height must
			// first hit an object named "player".
			if (pdistance < detectRear)
				TargetVisible = true;
			else if (pdistance < detectFar && pdirection > 0) {
				if (Physics.Linecast(transform.position + new Vector3(0,1.5f,0), Target.transform.position + new Vector3(0,1.5f,0), out hit)){
					if (hit.collider.gameObject.name == "player")
						TargetVisible = true;
					pHitObj = hit.collider.gameObject.name;
				}
			}
			
			// Seconds since the player was last sensed. While this is below memoryTime, the
			// monster keeps turning toward lastSeen and chasing without sight.
			lsTime += Time.deltaTime;
			if (TargetVisible) {
				lastSeen = Target.transform.position;
				lsTime = 0;
			}
			
			// if being shocked, stun the monster
			if (shock > 0) {
				shock -= Time.deltaTime;
				AICharacter.animation.wrapMode = WrapMode.Once;
				// A null animName skips the step-sound block. Because no state name matches null,
				// the next chosen state also crossfades again.
				animName = null;
			}
			else {
				// AI has seen the player recently
				if ( lsTime < memoryTime ) {
				
					// aim to last seen
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lastSeen-transform.position), turnspeed*Time.deltaTime);
				
					// run to player
					if (pdistance > detectAttk) {
						transform.position += transform.forward * runspeed * Time.deltaTime;
						if (animName != "walk") {
							animName = "walk";
							AICharacter.animation.wrapMode = WrapMode.Loop;
							AICharacter.animation.CrossFade(animName, 0.4f);
							nextAnimState = 0;
						}
					}
					// attack player
					else {
						// Within detectAttk the monster creeps forward at 30% speed while the
						// strike clip loops.
						transform.position += transform.forward * runspeed * 0.3f * Time.deltaTime;
						if (animName != "strike") {
							animName="strike";
							AICharacter.animation.wrapMode = WrapMode.Loop;
							AICharacter.animation.CrossFade( animName, 0.2f );
							audio.Stop();
						}
					}
				} 
				// reset to idle, AI has forgotten
				else if (animName != "idle") {
					animName="idle";
					AICharacter.animation.wrapMode = WrapMode.Loop;
					AICharacter.animation.CrossFade( animName, 0.4f );
					audio.Stop();
				}
			}
		}
		// Keeps only yaw, so turning toward targets at other heights never tilts the body.
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
	}
	
	void OnTriggerStay(Collider other) {
		// The health > 0 test makes the death effects run once.
		if (other.gameObject.name == "fire" && health > 0)	{
			Debug.Log("Fire!");
			health -= fireDamage * Time.deltaTime;
			transform.position += other.gameObject.transform.forward * 0.1f;
			// Each contact refreshes the stun, so staying in fire keeps the monster stunned.
			shock = fireShock;
			if (health <= 0) {
				// Parented to the monster, the effect follows the body through the death walk.
				GameObject fireFX = Instantiate(onFire, new Vector3(transform.position.x, 0.5f, transform.position.z), Quaternion.identity) as GameObject;
				fireFX.transform.parent = transform;
				removeObj = 5f;
				
				audio.PlayOneShot( dieSound );
				
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.name == "fire" && health > 0)	{
			Debug.Log("Fire!");
			// A one-off hit of a tenth of fireDamage on entry, added to the per-second damage from
			// OnTriggerStay.
			health -= fireDamage/10;
			transform.position += other.gameObject.transform.forward * 0.1f;
			shock = fireShock;
			if (health <= 0) {
				GameObject fireFX = Instantiate(onFire, new Vector3(transform.position.x, 0.5f, transform.position.z), Quaternion.identity) as GameObject;
				fireFX.transform.parent = transform;
				removeObj = 5f;
				
				audio.PlayOneShot( dieSound );
				
			}
		}
	}
}
