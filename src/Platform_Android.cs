/*
 * A component whose Awake does nothing, leaving its GameObject active.
 */
using UnityEngine;

public class Platform_Android : MonoBehaviour {
	private void Awake() {
	}
}
