/*
 * Places and moves a dot on a circle around the origin, tracked by height (distance from the
 * centre) and angle. A dot falls toward ground_level, waits landing_delay, then slides around the
 * circle. DotManager creates, pools and removes dots, and callers drive each one through
 * UpdatePosition, UpdateLogic, UpdateAppearence and Draw. Pairwise TestCollision and
 * ResolveCollision give both dots a say through protected overrides. A kill is stored as a
 * timestamp; the dot then drifts along killed_direction and is unspawned five seconds later.
 * Particle systems are created on demand from per-subclass templates into five slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Dot : MonoBehaviour
{
	public float maximum_speed = 1;
	public float falling_speed = 2;
	public float acceleration = 1;
	/// <summary>
	/// Speed around the circle in full turns per second, since UpdatePosition adds t *
	/// current_speed to position_circle.
	/// </summary>
	public float current_speed = 0;
	/// <summary>
	/// Seconds a landed dot waits before moving; compared against landed_timer.
	/// </summary>
	public float landing_delay = 0;
	public float radius = 0.1f;
	/// <summary>
	/// Passed to Game.DrawCircle in Draw as a fraction of radius.
	/// </summary>
	public float donut = 0;
	/// <summary>
	/// Raises ground_level in units of radius; Enemy animates it for bounces.
	/// </summary>
	public float height_offset = 0;
	/// <summary>
	/// Drawing depth: position_xy writes -Zindex as z, and DotManager sorts its list by it.
	/// </summary>
	public float Zindex = 0;
	/// <summary>
	/// New dots start with this false; DotManager.Release pools the dot only when it is true, and
	/// otherwise destroys it.
	/// </summary>
	[NonSerialized]
	public bool recycle = false;

	public Color color = Color.white;

	public float noise = 0;
	public float excited = 0;
	public float trail = 0;
	public float killed_animation_timer = 0;
	public float landed_timer = 0;
	public Vector2 killed_position;
	public Vector2 killed_direction;
	private float time_spawned;
	/// <summary>
	/// NaN means alive; Killed reads and writes this sentinel.
	/// </summary>
	private float time_killed = float.NaN;

	/// <summary>
	/// Circle area, used to scale knockback in KilledBy. Radius 0.2 gives about 0.126.
	/// </summary>
	public float mass  { get { return radius*radius * Mathf.PI; } }
	
	public virtual bool canCollide { get { return !Killed; } }

	// -----------------------------

	protected ParticleSystem particles_death_template;
	protected ParticleSystem particles_trail_template;
	protected ParticleSystem particles_excited_template;
	protected ParticleSystem particles_impact_template;
	protected ParticleSystem particles_gameover_template;
	/// <summary>
	/// Peek accessors read a slot without creating anything; slots 0 to 4 are death, trail,
	/// excited, impact and gameover.
	/// </summary>
	public ParticleSystem particles_death_peek { get { return GetParticles(0,false); } }
	public ParticleSystem particles_trail_peek { get { return GetParticles(1,false); } }
	public ParticleSystem particles_excited_peek { get { return GetParticles(2,false); } }
	public ParticleSystem particles_impact_peek { get { return GetParticles(3,false); } }
	public ParticleSystem particles_gameover_peek { get { return GetParticles(4,false); } }
	/// <summary>
	/// Reading creates the system from its template on demand; assigning null destroys it, and
	/// assigning anything else throws.
	/// </summary>
	public ParticleSystem particles_death { get { return GetParticles(0); } set { if (value==null) ClearParticles(0); else throw new InvalidOperationException(); } }
	public ParticleSystem particles_trail { get { return GetParticles(1); } set { if (value==null) ClearParticles(1); else throw new InvalidOperationException(); } }
	public ParticleSystem particles_excited { get { return GetParticles(2); } set { if (value==null) ClearParticles(2); else throw new InvalidOperationException(); } }
	public ParticleSystem particles_impact { get { return GetParticles(3); } set { if (value==null) ClearParticles(3); else throw new InvalidOperationException(); } }
	public ParticleSystem particles_gameover { get { return GetParticles(4); } set { if (value==null) ClearParticles(4); else throw new InvalidOperationException(); } }
	/// <summary>
	/// Allocated on first use and set back to null once every slot is empty.
	/// </summary>
	public ParticleSystem[] particles { get; private set; }

	// -----------------------------

	private float position_height_;
	public float position_height
	{
		get { return position_height_; }
		set
		{
			// Setting height or angle immediately moves the transform to match the pair.
			position_height_ = value;
			position_xy = position_height_.ToVector(position_radians_);
		}
	}

	/// <summary>
	/// Radius of the circle a dot rests on. Radius 0.3 with height_offset 2 gives 1.6.
	/// </summary>
	public float ground_level { get { return 1 + height_offset * radius; } }

	private float position_radians_;
	public float position_radians
	{
	    get { return position_radians_; }
	    set
		{
			position_radians_ = value.RoundRadians();
			position_xy = position_height_.ToVector(position_radians_);
		}
	}

	public float position_degrees
	{
	    get { return position_radians.ToDegrees(); }
	    set { position_radians = value.ToRadians(); }
	}

	public float position_circle
	{
	    // Angle as a fraction of a full turn: 0.25 is π/2 radians.
	    get { return position_radians / (Mathf.PI*2); }
	    set { position_radians = value * (Mathf.PI*2); }
	}

	/// <summary>
	/// Judged with CloseToZero on the gap to ground_level rather than exact equality.
	/// </summary>
	public bool Landed { get { return (position_height - ground_level).CloseToZero(); } }
	
	public bool Killed
	{
		get { return !float.IsNaN(time_killed); }
		set
		{
			// Setting true again keeps the first kill time, so timer_killed does not restart.
			if (!value)
				time_killed = float.NaN;
			else if (!Killed)
				time_killed = Game.timeElapsed;
		}
	}
	
	/// <summary>
	/// NaN while alive, because time_killed is NaN.
	/// </summary>
	public float timer_killed { get { return Game.timeElapsed - time_killed; } }
	public float timer_spawned { get { return Game.timeElapsed - time_spawned; } }

	public float timer_to_landing
	{
		get
		{
			// Height to fall divided by speed. From below ground the path is the gap plus
			// ground_level: height 0.5, ground 1 and falling_speed 2 give (0.5 + 1) / 2 = 0.75.
			float fullpathheight = position_height - ground_level;
			if (fullpathheight < 0)
				fullpathheight = -fullpathheight + ground_level;

			return fullpathheight / Mathf.Abs(falling_speed);
		}
	}

	// -----------------------------

	public Vector2 position_xy
	{
		get { return transform.position; }
		// The transform's z is the negated Zindex.
		private set { transform.position = new Vector3(value.x,value.y, -Zindex); }
	}

	public Vector2 velocity_xy { get; private set; }

	// -----------------------------

	public static void SpreadDotsApart(List<Dot> list)
	{
		// Sorting by angle means each dot is checked only against its next neighbour around the
		// circle; the modulo pairs the last dot with the first.
		list.Sort((a,b) => a.position_radians.CompareTo(b.position_radians));
		for (int i=0; i < list.Count; i++)
		{
			Dot a = list[i];
			Dot b = list [(i+1) % list.Count];
			Vector2 difference = b.position_xy - a.position_xy;
			float sum = a.radius + b.radius;
			// Overlap test on squared distance against the squared sum of radii.
			if (difference.sqrMagnitude < Misc.sq(sum))
			{
				float sign;
				if (a.position_radians == b.position_radians) // if positioned exactly on top of eachother
					sign = Mathf.Sign (a.position_height - b.position_height); // make them spread along height
				else
					sign = Mathf.Sign( Misc.DeltaRadians(b.position_radians, a.position_radians) );

				// The two dots move by the same amount in opposite directions, each by its radius
				// times timeDelta in turns. Radius 0.2 and timeDelta 0.02 shift it by 0.004 turns.
				a.position_circle += Game.timeDelta * a.radius * sign;
				b.position_circle -= Game.timeDelta * b.radius * sign;
			}
		}
	}

	// -----------------------------

	public virtual void Initialize()
	{
		// Pooled dots come back with values from their previous life, so per-spawn state is reset
		// here; the kill animation timer starts at negative infinity.
		Killed = false;
		killed_direction = Vector2.zero;
		killed_position = Vector2.zero;
		killed_animation_timer = float.NegativeInfinity;
		donut = 0;
		noise = 0;
		excited = 0;
		trail = 0;
		Zindex = 0;
		current_speed = 0;
	}

	public virtual void UpdatePosition(float t)
	{
		Vector2 xy_prev = position_xy;

		// ---------------------
		
		if (Killed)
		{
			// A killed dot ignores the circle and drifts in a straight line at killed_direction
			// per second.
			position_xy += killed_direction * t;
		}
		else if (!Landed)
		{
			landed_timer = 0;
			
			float distance_from_ground = Mathf.Abs(ground_level - position_height);
			float distance_to_travel = falling_speed * t;

			if (distance_to_travel < 0) distance_from_ground += position_height;
			
			// If this step would carry the dot past the ground, it snaps to ground and fires
			// OnLanded. The rest of t is then spent in the landed branch by recursing. Gap 0.3,
			// travel 0.5 and t 0.1 leave t = 0.1 × (1 − 0.6) = 0.04.
			if (Mathf.Abs(distance_to_travel) > distance_from_ground)
			{
				position_height = ground_level;
				OnLanded();
				t *= 1 - (distance_from_ground / distance_to_travel);
				UpdatePosition(t);
				return; // - - - - - - - - - - - - - - -
			}

			// Moves toward the ground from either side, because the sign flips when the dot is
			// below ground_level.
			position_height += distance_to_travel * Mathf.Sign(ground_level-position_height);
			position_xy = Misc.ToVector(position_height,position_radians);
		}
		else
		{
			landed_timer += t;
			float timer = landed_timer - landing_delay;
			// Only the part of the step past landing_delay counts. With delay 0.5 and landed_timer
			// going from 0.45 to 0.55 over t 0.1, the dot moves for 0.05.
			t = Mathf.Min(t, timer);
			
			if (t > 0)
			{
				if (current_speed != maximum_speed)
				{
					float speed = acceleration * t;
					if (current_speed < maximum_speed)
					     current_speed = Mathf.Min (maximum_speed, current_speed + speed);
					else current_speed = Mathf.Max (maximum_speed, current_speed - speed*4);
					current_speed = maximum_speed;
				}

				float distance = t * current_speed;
				position_circle += distance;
			}
		}
		
		// ---------------------

		transform.localScale = Vector3.one * radius;
		// Faces the velocity from the previous step, because UpdateVelocity runs afterwards.
		transform.localEulerAngles = new Vector3(0, 0, velocity_xy.Degrees());

		UpdateVelocity(t, xy_prev);
	}

	public void UpdatePosition(float t, Vector2 force_position)
	{
		// sometimes we just need to edit position, for example when updating positions of all dots simultaneously
		// this kind of method is for that
		// does not use any of the current variables (position_height, position_circle, etc.)

		Vector2 xy_prev = position_xy;

		position_xy = force_position;
		// The zero vector has no direction, so the old angle is kept for it.
		if (force_position!=Vector2.zero) position_radians_ = force_position.Radians();
		position_height_ = force_position.magnitude;

		transform.localScale = Vector3.one * radius;
		// Unlike the other overload, rotation follows the angle around the centre, not the
		// velocity.
		transform.localEulerAngles = new Vector3(0, 0, position_degrees);

		UpdateVelocity(t, xy_prev);
	}

	private void UpdateVelocity(float t, Vector2 xy_prev)
	{
		// Velocity is displacement over this step; a NaN result, such as 0/0 from no movement in a
		// zero-length step, becomes zero.
		velocity_xy = (position_xy - xy_prev)/t;
		if (velocity_xy.IsNaN()) velocity_xy = Vector2.zero;
	}

	public virtual void UpdateLogic()
	{
		if (Killed)
		{
			float prev = killed_animation_timer;
			killed_animation_timer += Game.timeDelta;
			if ( Mathf.Sign(prev) != Mathf.Sign(prev - Game.timeDelta) )
				OnStartKillAnimation();

			// Five seconds after death the dot goes back to DotManager, which ends in OnRemoved.
			if (timer_killed > 5)
				DotManager.Unspawn(this);
		}
	}

	public virtual void UpdateAppearence()
	{
		float maxemission;

		// ---------------------


		maxemission = particles_excited_template==null ? float.NaN : this.excited;
		if (maxemission > 0)
		     particles_excited.emissionRate =   maxemission * particles_excited_template.emissionRate;
		else particles_excited = null;

		maxemission = particles_trail_template==null ? float.NaN : this.trail;
		if (maxemission > 0)
		     particles_trail.emissionRate =   maxemission * particles_trail_template.emissionRate;
		else particles_trail = null;

		
		// Systems that have stopped are destroyed, so their slots can be recreated later.
		var particles = this.particles;
		if (particles != null)
		for (int i=0; i < particles.Length; i++)
		{
			ParticleSystem p = particles[i];
			if (p != null && p.isStopped)
				ClearParticles(i);
		}
	}

	// --------------

	public bool TestCollision(Dot other)
	{
		if (other == null) return false;
		if (other == this) return false;

		// step 1 ---------

		if (!canCollide)  return false;
		if (!other.canCollide) return false;

		// step 2 ---------

		if (!Intersects(other)) return false;

		// step 3 ---------

		if (!TestCollision_(other)) return false;
		// Both sides must accept, so either subclass can veto; Enemy accepts only a PlayerDot.
		if (!other.TestCollision_(this)) return false;

		// -----------------

		return true;
	}

	// (THIS COLLIDER (other COLLIDER))
	protected virtual bool TestCollision_(Dot other) { return true; }

	public void ResolveCollision(Dot other)
	{
		if (Killed || other.Killed) return;

		ResolveCollision_(other);
		// Each side applies its own response, this dot first.
		other.ResolveCollision_(this);
	}

	protected virtual void ResolveCollision_(Dot other) { }

	// --------------

	public virtual void OnSpawn()
	{
		Killed = false;
		time_spawned = Game.timeElapsed;
	}

	public virtual void OnRemoved()
	{
		ClearParticles(-1);
		DotManager.Release(this);
	}

	// --------------

	// "AutoCreate"
	// - set to "false" when you need to "peek" and make sure the particles do not get created in the process
	public ParticleSystem GetParticles(int index=0, bool AutoCreate=true)
	{
		// With AutoCreate false nothing is allocated, and null means no live system.
		if (particles == null)
		{
			if (!AutoCreate) return null;
			particles = new ParticleSystem[5];
		}

		if (particles[index] == null)
		{
			if (!AutoCreate) return null;
			
			ParticleSystem template;
			switch (index)
			{
				case 0: template = particles_death_template;		break;
				case 1: template = particles_trail_template;		break;
				case 2: template = particles_excited_template;		break;
				case 3: template = particles_impact_template;		break;
				case 4: template = particles_gameover_template;		break;
				default: throw new IndexOutOfRangeException();
			}
			// A subclass with no template for this slot gets null.
			if (template == null) return null;
			
			ParticleSystem p = particles[index] = Instantiate(template);
			// Impact particles are parented to the game object rather than the dot, so they stay
			// where they spawned; the others follow the dot.
			if (index==3) p.transform.parent = Game.Instance.transform;
			else          p.transform.parent = transform;
			p.transform.localRotation = template.transform.localRotation;
			p.transform.localPosition = Vector3.zero;
			p.transform.localScale = template.transform.localScale;
			p.gameObject.SetActive(true);
			// Stop then Play restarts emission from the beginning.
			p.Stop();
			p.Play();
		}
		return particles[index];
	}

	public void ClearParticles(int index = -1)
	{
		if (particles == null) return;
		
		// A negative index clears every slot; a non-negative index clears only that slot. The
		// array is dropped when no slot is left in use.
		bool clean = true;
		
		for (int i=0; i < particles.Length; i++)
		{
			if (i != index && index>=0)
			{
				if (particles[i] != null) clean = false;
				continue; // - - - - - - - - - - - - - - - - - - - - - - - 
			}

			if (particles[i] == null) continue; // - - - - - - - - - - - -

			particles[i].Clear();
			particles[i].Stop();
			particles[i].gameObject.SetActive (false);
			GameObject.Destroy (particles[i].gameObject);
			particles[i] = null;
		}
		
		if (clean)
			particles = null;
	}

	// -----------------------------

	public virtual void OnLanded()
	{
		Vector2 dir = velocity_xy.normalized;
		// Same formula as mass; the shake points against the direction of travel. Radius 0.3 gives
		// about 0.283, times 0.45 gives 0.127.
		float intensity = radius*radius * Mathf.PI;

		Game.camera_shake += -dir * intensity * 0.45f;
		
		if (particles_impact_template != null)
		{
			particles_impact = null;
			if (particles_impact != null)
			{}
		}
	}

	// -----------------------------

	public virtual void KilledBy(Dot dot)
	{
		if (Killed) return;
		// With no killer the dot counts as killed by itself, so relative velocity and direction
		// are zero and the fallback below applies.
		if (dot == null) dot = this;

		// ------------------------------------- PREPARE ANIMATION

		Killed = true;

		// Relative speed, reduced when the killer is lighter: speed 2 against a killer of half the
		// mass gives 1.
		float speed = (velocity_xy - dot.velocity_xy).magnitude * Mathf.Min (1, dot.mass/mass);
		killed_position = position_xy;
		killed_direction = (position_xy - dot.position_xy).normalized * speed;
		// Weak pushes are replaced by a drift of 0.25 along position_radians.ToNormal().
		if (killed_direction.magnitude < 0.25f)
			killed_direction = position_radians.ToNormal() * 0.25f;

		if (particles_death != null)
			{}

		// ------------------------------------- REMOVE ENTITIES

		trail = 0;
	}

	public virtual void KilledPlayer(PlayerDot dot, bool gameover = false)
	{}

	public virtual void OnStartKillAnimation()
	{}

	// -----------------------------

	public virtual void Draw()
	{
		if (Menu.animation == 0) return;

		if (color.a > 0)
		{
			// Fades from black toward the colour as Menu.animation rises, keeping the colour's own
			// alpha.
			Color color = Color.Lerp(Color.black,this.color,  Lerp.cubicInOut(Menu.animation, 0,1));
			color.a = this.color.a;
			Game.DrawCircle(color, position_xy, radius, donut*radius, transform.position.z);
		}
	}
	
	/// <summary>
	/// The circles overlap when their centres are closer than the summed radii.
	/// </summary>
	public bool Intersects(Dot b) { return position_xy.DistanceLessThan(b.position_xy, radius+b.radius); }
}
