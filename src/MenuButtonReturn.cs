using UnityEngine;

/// <summary>
/// The in-game return button: shown while a game is played; a click forfeits the game.
/// </summary>
public class MenuButtonReturn : MonoBehaviour
{
	/// <summary>
	/// Set by a click; Game clears it at game over.
	/// </summary>
	public static bool disabled;

	public static bool visible { get { return Game.Playing && !disabled; } }

	void Update()
	{
		bool show = visible;

		Renderer renderer = GetComponent<Renderer>();
		if (renderer != null) renderer.enabled = show;

		Collider collider = GetComponent<Collider>();
		if (collider != null) collider.enabled = show;
	}

	void OnMouseDown()
	{
		if (!visible) return;

		MenuButton.Interacted();
		SoundManager.Play(SoundManager.SoundEvent.Click, 1);

		disabled = true;

		// The player dies, so the game ends through the normal game-over path.
		if (PlayerDot.Instance != null)
			PlayerDot.Instance.KilledBy(null);
	}
}
