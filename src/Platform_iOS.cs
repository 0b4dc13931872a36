/*
 * Deactivates its GameObject on Awake.
 */
using UnityEngine;

public class Platform_iOS : MonoBehaviour {
	private void Awake() {
		gameObject.SetActive( false );
	}
}
