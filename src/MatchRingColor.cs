/*
 * Sets the colour to Game.RingColor every frame while keeping its own alpha. Start applies it
 * before the first frame.
 */
using UnityEngine;

public class MatchRingColor : ColorableItem {
	void Start() {
		Update();
	}

	void Update() {
		color = Game.RingColor.WithAlpha( color.a );
	}
}
