using UnityEngine;

public class Splash : MonoBehaviour {

	private float splash=1.0f;

	private bool checkit=false;
	// Use this for initialization
	void Start () {
		// Genuineness is checked only where the platform supports the check.
		if(Application.genuineCheckAvailable)
			checkit=true;
	}
	
	// Update is called once per frame
	void Update () {
		if(splash>0)
		{
			splash-=Time.deltaTime;
		}
		else
		{
			if(checkit)
		    {
				// If the check fails, the splash stays and Update keeps retrying each frame.
				if(Application.genuine)
					Application.LoadLevel("Start");
			}
			else
		    {
				Application.LoadLevel("Start");
			}
		}
	}
}
