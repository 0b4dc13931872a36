/*
 * Keeps the shared list of live dots and a per-type pool for reusing them. Create puts each new
 * dot in newdots and runs its Initialize then OnSpawn. Update moves newdots into all and re-sorts
 * all by Zindex, then by descending radius. Unspawn takes a dot out of both lists and calls
 * OnRemoved, which clears its particles and calls Release to pool or destroy it. The instance also
 * holds particle templates that dot subclasses copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DotManager : MonoBehaviour
{
	/// <summary>
	/// Dots made by Create reach this list only through Update.
	/// </summary>
	public static readonly List<Dot> all     = new List<Dot>();
	public static readonly List<Dot> newdots = new List<Dot>();

	public static DotManager Instance { get; private set; }

	//====================

	public ParticleSystem particle_enemy_impact_template;
	public ParticleSystem particle_enemy_excited_template;
	public ParticleSystem particle_enemy_death_template;
	public ParticleSystem particle_enemy_death2_template;
	public ParticleSystem particle_enemy_gameover_template;
	public ParticleSystem particle_coins_trail_template;
	public ParticleSystem particle_coins_death_template;
	public ParticleSystem particle_coins_gameover_template;
	public ParticleSystem particle_player_trail_template;
	public ParticleSystem particle_player_jumping_template;
	public ParticleSystem particle_player_impact_template;
	public ParticleSystem particle_player_excited_template;
	public ParticleSystem particle_player_death_template;
	public ParticleSystem particle_player_gameover_template;

	//====================

	private static Dictionary<Type,Stack<Dot>> pool = new Dictionary<Type, Stack<Dot>>();

	/// <summary>
	/// Reuses a pooled dot of exactly type T when one exists; otherwise builds a new GameObject
	/// named after T.
	/// </summary>
	public static T Create<T>() where T : Dot
	{
		T value = null;
		Stack<Dot> stack = null;
		if (pool.TryGetValue (typeof(T), out stack) && stack.Count>0)
		{
			value = stack.Pop() as T;
			value.gameObject.SetActive (true);
		}
		else
		{
			value = new GameObject { name=typeof(T).Name }.AddComponent<T> ();
			value.recycle = false;
		}

		Initialize (value);
		return value;
	}

	public static T Create<T>(T template) where T : Dot
	{
		// Always clones the template; the pool is not used.
		T value = Instantiate(template);
		value.gameObject.SetActive (true);
		value.recycle = false;

		Initialize (value);
		return value;
	}

	// ----------------

	static void Initialize(Dot dot)
	{
		dot.transform.parent = Game.Instance.transform;

		newdots.Add(dot);
		dot.Initialize();
		dot.OnSpawn();
	}

	public static void Unspawn(Dot dot)
	{
		all.Remove(dot);
		newdots.Remove(dot);
		dot.OnRemoved();
	}

	public static void Release(Dot value)
	{
		if (value == null) return;

		Type valueType = value.GetType();
		Stack<Dot> stack;
		if (!pool.TryGetValue(valueType, out stack))
		{
			stack = new Stack<Dot>();
			pool.Add(valueType, stack);
		}

		value.gameObject.SetActive(false);
		// Only dots with recycle set are kept for Create<T>. Stacks are keyed by runtime type, so
		// each subclass has its own.
		if (value.recycle)
			stack.Push(value);
		else
			Destroy(value.gameObject);
	}

	// ============ UNITY =============

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
	}
	
	void Update()
	{
		if (newdots.Count > 0)
		{
			foreach (Dot d in newdots) all.Add(d);
			newdots.Clear();
		}

		all.Sort( (a,b) =>
		{
			int order = a.Zindex.CompareTo(b.Zindex);
			if (order != 0)
				return order;

			// Within the same Zindex, larger radii come first.
			return b.radius.CompareTo(a.radius);
		});
	}
}
