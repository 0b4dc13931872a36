/*
 * Deactivates its GameObject on Awake, so the object starts hidden.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour {
	private void Awake() {
		gameObject.SetActive( false );
	}
}
