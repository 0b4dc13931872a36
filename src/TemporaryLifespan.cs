/*
 * Counts game time since the first update, then deactivates and destroys its GameObject once
 * lifespan is reached.
 */
using UnityEngine;

public class TemporaryLifespan : MonoBehaviour {
	public float lifespan;

	public float time_alive { get; private set; }

	void Update() {
		time_alive += Game.timeDelta;
		if( time_alive >= lifespan ) {
			// Destruction is deferred, so deactivating first hides the object immediately.
			gameObject.SetActive( false );
			DestroyObject( gameObject );
		}
	}
}
