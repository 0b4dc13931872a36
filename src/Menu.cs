using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The menu. animation runs from 0 (menu fully shown) to 1 (menu gone); the rest of the game reads
/// it to fade and move its parts.
/// </summary>
public class Menu : MonoBehaviour
{
	public static float animation = 0;
	public static bool active { get; private set; }
	public static bool NotVisible { get { return animation >= 1; } }

	public static Menu instance { get; private set; }

	/// <summary>
	/// AnimatedWithMenu items, held weakly.
	/// </summary>
	public static List<WeakReference> AnimatedItems = new List<WeakReference>();

	public static StoredValue quickplay_enabled_ = new StoredValue("Settings.quickplay_enabled");
	public static bool quickplay_enabled { get { return quickplay_enabled_.v != 0; } set { quickplay_enabled_.v = value ? 1 : 0; } }

	public static Color color { get { return instance.color_Menu; } }

	public Color color_Menu = Color.white;
	public float animation_speed = 2;

	/// <summary>
	/// The buttons and texts; inactive while the menu is gone, so they take no clicks.
	/// </summary>
	public GameObject items;

	void Awake()
	{
		instance = this;
		Activate(true);
	}

	void Update()
	{
		float step = Time.deltaTime * animation_speed;
		animation = active ? Mathf.Max(0, animation - step) : Mathf.Min(1, animation + step);

		if (items != null)
			items.SetActive(!NotVisible);
	}

	/// <summary>
	/// Shows the menu: at once, or animated at animation_speed.
	/// </summary>
	public static void Activate(bool instant)
	{
		active = true;
		if (instant)
			animation = 0;

		foreach (AnimatedWithMenu item in Items())
			item.OnMenuAppearing();
	}

	public static void Hide()
	{
		active = false;

		foreach (AnimatedWithMenu item in Items())
			item.OnMenuHiding();
	}

	static List<AnimatedWithMenu> Items()
	{
		AnimatedItems.RemoveAll(r => !r.IsAlive || (r.Target as AnimatedWithMenu) == null);
		return AnimatedItems.ConvertAll(r => r.Target as AnimatedWithMenu);
	}
}
