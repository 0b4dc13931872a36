using UnityEngine;

/// <summary>
/// A menu button with a collider, clicked through OnMouseDown. action picks what it does.
/// </summary>
public class MenuButton : MonoBehaviour
{
	public enum Action
	{
		Play,
		Sound,
		Quickplay,
		Vibrate,
		Twitter,
		Rate,
	}

	public Action action;

	static float time_interacted = float.NegativeInfinity;

	/// <summary>
	/// True for a short while after a button was clicked, so that the click is not also a jump.
	/// </summary>
	public static bool InteractingRecently
	{
		get { return Time.realtimeSinceStartup - time_interacted < 0.25f; }
	}

	public static void Interacted()
	{
		time_interacted = Time.realtimeSinceStartup;
	}

	void OnMouseDown()
	{
		if (!Menu.active) return;

		Interacted();
		SoundManager.Play(SoundManager.SoundEvent.Click, 1);

		switch (action)
		{
		case Action.Play:
			Menu.Hide();
			Game.StartNewGame();
			break;
		case Action.Sound:
			SoundManager.mute = !SoundManager.mute;
			break;
		case Action.Quickplay:
			Menu.quickplay_enabled = !Menu.quickplay_enabled;
			break;
		case Action.Vibrate:
			Game.vibrate_enabled = !Game.vibrate_enabled;
			break;
		case Action.Twitter:
			TwitterManager.UploadScoreBrag();
			PlayerPrefs.SetInt("UI.clicked.Twitter", 1);
			break;
		case Action.Rate:
			Application.OpenURL("market://details?id=" + Game.Instance.bundleID);
			PlayerPrefs.SetInt("UI.clicked.Rate", 1);
			break;
		}
	}
}
