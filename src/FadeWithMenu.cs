/*
 * Each frame sets alpha to one minus Menu.animation, so the item fades as that value rises.
 */
using UnityEngine;

public class FadeWithMenu : ColorableItem {
	void Update() {
		color = color.WithAlpha( 1 - Menu.animation );
	}
}
