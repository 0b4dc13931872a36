/*
 * Rotates about local z once per period seconds of game time. A zero period stops it.
 */
using UnityEngine;

public class Spinning : MonoBehaviour {

	public float period = 1;

	void Update () {
		if( period != 0 ) {
			transform.localEulerAngles = new Vector3( 0, 0, transform.localEulerAngles.z + Game.timeDelta * (360/period) );
		}
	}
}
