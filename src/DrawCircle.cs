/*
 * Each frame asks Game to draw a circle or ring at this transform, using its z as depth. The mask
 * flag is passed inverted.
 */
using UnityEngine;

public class DrawCircle : MonoBehaviour {
	public float radius;
	public float radius_inner;

	public bool draw_mask;

	public Color color;

	void Update() {
		Game.DrawCircle( color, (Vector2)transform.position, radius, radius_inner, transform.position.z, !draw_mask );
	}
}
