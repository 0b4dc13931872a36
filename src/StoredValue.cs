/*
 * Keeps an integer stored under a PlayerPrefs key, loading it on first read and writing it back
 * whenever a different value is assigned. Each instance registers a weak reference with Manager,
 * which rewrites every live value when the application pauses and drops collected ones; those
 * callbacks only arrive once Initialize has created its persistent GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stored value. Manages reading from PlayerPrefs
/// </summary>
public class StoredValue
{
	// Important variables
	readonly string name;
	public int? value_cached;
	
	public StoredValue(string name)
	{
		Manager.Add(this);
		this.name = name;
		this.value_cached = null;
	}

	public int v
	{
		get
		{
			if(!value_cached.HasValue)
				Read();
			return value_cached.Value;
		}
		set
		{
			// A not-yet-loaded cache compares unequal, so the first assignment always writes;
			// reassigning the current value does not.
			if(value_cached!=value || !value_cached.HasValue)
			{
				value_cached = value;
				Write();
			}
		}
	}

	public void Read()
	{
		if(name==null) throw new System.InvalidOperationException();
		// A missing key reads as 0.
		value_cached = PlayerPrefs.GetInt(name,0);
	}
	
	public void Write()
	{
		if(name==null) throw new System.InvalidOperationException();
		if(value_cached.HasValue)
			PlayerPrefs.SetInt(name,value_cached.Value);
	}
	
	public static explicit operator int(StoredValue x)
	{ return x.v; }
	
	public class Manager : MonoBehaviour
	{
		static Manager instance=null;
		
		public static void Initialize()
		{
			if(instance!=null) return;
			var go = new GameObject("StoredValue Manager");
			instance = go.AddComponent<Manager>();
			DontDestroyOnLoad(go);
		}

		static List<WeakReference> list = new List<WeakReference>();

		public static void Add(StoredValue v)
		{
			list.Add(new WeakReference(v));
		}

		void OnApplicationPause(bool pauseStatus)
		{
			int i=0;
			// The index advances only for live entries, because RemoveAt shifts the next entry
			// into slot i.
			while(i<list.Count)
			{
				if(!list[i].IsAlive)
				{
					list.RemoveAt(i);
					continue;
				}
				var v = (list[i].Target as StoredValue);
				v.Write();
				i++;
			}
		}
	}
}
