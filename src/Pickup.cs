using UnityEngine;

/// <summary>
/// Base of the dots that the player takes by running through them (coins, powerups).
/// </summary>
public class Pickup : Dot
{
	private bool taken = false;

	public override void Initialize()
	{
		base.Initialize();
		taken = false;
	}

	protected override bool TestCollision_(Dot other)
	{
		if (!base.TestCollision_(other)) return false;

		// Only the player takes pickups.
		return other is PlayerDot;
	}

	/// <summary>
	/// False for a pickup already taken, so each is taken once.
	/// </summary>
	public virtual bool Activate(PlayerDot player)
	{
		if (taken || Killed) return false;

		taken = true;
		return true;
	}
}
