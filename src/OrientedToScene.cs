/*
 * Resets world rotation to zero every frame, so the object stays unrotated whatever its parent
 * does.
 */
using UnityEngine;

public class OrientedToScene : MonoBehaviour{
	
	void Update () {
		transform.eulerAngles = new Vector3 (0, 0, 0);
	}
	
}
