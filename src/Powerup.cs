using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A pickup that slows time. It waits in Game.spawn_powerups, rides with the next enemy, drops to
/// the ring when that enemy dies, and is active for a few seconds of real time once taken.
/// </summary>
public class Powerup : Pickup
{
	public static class Manager
	{
		static readonly List<Powerup> all = new List<Powerup>();

		// Copies, so that a powerup may end itself while the caller walks the list.
		public static IEnumerable<Powerup> All { get { return all.ToArray(); } }
		public static IEnumerable<Powerup> AllActive { get { return all.Where(p => p.active).ToArray(); } }

		public static void Add(Powerup p) { if (!all.Contains(p)) all.Add(p); }
		public static void Remove(Powerup p) { all.Remove(p); }

		public static void OnLevelUp()
		{
			Queue();
		}

		/// <summary>
		/// One powerup each time the score passes a multiple of 100.
		/// </summary>
		public static void OnScoreChange(int prev_Score)
		{
			if (Game.Score / 100 > prev_Score / 100)
				Queue();
		}

		static void Queue()
		{
			if (!Game.Instance.EnablePowerups) return;

			Game.spawn_powerups.Enqueue(DotManager.Create<Powerup>());
		}
	}

	public Enemy owner;

	public float duration = 5f;
	public float time_rate = 0.5f;

	bool dropped;
	bool active;
	float time_activated;

	public override bool canCollide { get { return base.canCollide && dropped && !active; } }

	public override void Initialize()
	{
		base.Initialize();

		owner = null;
		dropped = false;
		active = false;

		radius = 0.07f;
		height_offset = 0;
		position_height = ground_level;
		maximum_speed = 0;
		falling_speed = 2f;
		Zindex = 1.5f;
	}

	public override void OnSpawn()
	{
		base.OnSpawn();
		Manager.Add(this);
	}

	public override void OnRemoved()
	{
		Manager.Remove(this);
		base.OnRemoved();
	}

	public override void UpdatePosition(float t)
	{
		if (owner != null)
		{
			if (!owner.Killed)
			{
				// Rides on its enemy.
				UpdatePosition(t, owner.position_xy);
				return;
			}

			// The enemy died: fall to the ring from where it was.
			dropped = true;
			position_radians = owner.position_radians;
			position_height = Mathf.Max(owner.position_height, ground_level);
			owner = null;
		}

		if (dropped && !active)
			base.UpdatePosition(t);
	}

	public override bool Activate(PlayerDot player)
	{
		if (!base.Activate(player)) return false;

		Stats.PowerUps++;
		active = true;
		time_activated = Time.realtimeSinceStartup;

		return true;
	}

	/// <summary>
	/// Runs before Game derives timeDelta, while the powerup is active.
	/// </summary>
	public void UpdateLogic_Pre()
	{
		if (Time.realtimeSinceStartup - time_activated > duration)
			Deactivate();
		else
			Game.timeRate = Mathf.Min(Game.timeRate, time_rate);
	}

	public void Deactivate()
	{
		if (!active) return;

		active = false;
		DotManager.Unspawn(this);
	}

	public override void UpdateAppearence()
	{
		color = new Color(0.3f, 0.9f, 1f);
		// Hidden while queued and once taken.
		color.a = ((owner == null && !dropped) || active) ? 0 : Menu.animation;

		base.UpdateAppearence();
	}
}
