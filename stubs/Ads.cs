// Stand-in for the ad network: it shows no ad and prints one line for each request.
using UnityEngine;

public static class Ads {
	public static void show () {
		Debug.Log("AD: an ad was requested (stand-in, none shown)");
	}
}
