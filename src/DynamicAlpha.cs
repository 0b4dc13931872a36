/*
 * Fades alpha from alpha_max toward alpha_min as the timer, advanced by game time, runs from
 * time_delay to time_delay + time_fade. RGB stays unchanged.
 */
using UnityEngine;

public class DynamicAlpha : ColorableItem {
	public float alpha_max = 1;
	public float alpha_min;

	public float time_delay;
	public float time_fade;

	float timer;

	public float alpha {
		get { return Lerp.Linear( Lerp.Normalize( timer, time_delay, time_delay + time_fade ), alpha_max, alpha_min ); }
	}

	void Update() {
		timer += Game.timeDelta;

		color = color.WithAlpha( alpha );
	}
}
