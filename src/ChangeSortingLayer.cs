using UnityEngine;

[ExecuteInEditMode]
public class ChangeSortingLayer : MonoBehaviour {
	public string layer = "Default";
	public int order;

	/// <summary>
	/// Applies in edit mode too, so the editor shows the same draw order as play.
	/// </summary>
	void Start() {
		Renderer renderer = GetComponent<Renderer>();
		renderer.sortingLayerName = layer;
		renderer.sortingOrder = order;
	}
}
