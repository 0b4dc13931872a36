/*
 * Pushes the object outward from the world origin by up to Game.radius + 0.5, eased by the menu
 * animation. Invert uses one minus that value instead.
 */
using UnityEngine;

public class HideWithMenu : MonoBehaviour {
	public bool Invert;

	private Vector3 original_position;

	void Start(){
		original_position = transform.localPosition;
	}

	void Update() {
		// Resetting first keeps the offset from accumulating across frames.
		transform.localPosition = original_position;

		float real_anim = Invert ? 1 - Menu.animation : Menu.animation;

		if( real_anim == 0 ) return;

		Vector3 pos_dir = transform.position.normalized;
		Vector3 offset = pos_dir * ( Game.radius + 0.5f );
		
		transform.position += offset * Lerp.sineInLinearOut( real_anim );
	}
}
