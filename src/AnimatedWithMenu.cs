/*
 * Plays a named Animator state when the menu hides or appears, setting the Animator's speed to the
 * menu's animation speed first. An empty or null state name skips that transition. Start adds the
 * component to the menu's item list.
 */
using UnityEngine;
using System;

// This class is responsible for animating objects that interact with the menu.
public class AnimatedWithMenu : MonoBehaviour
{
	public string onMenuOpen;
	public string onMenuClose;

	public bool AutoSpeed = true;

	Animator animator { get { return GetComponent<Animator>(); } }

	void Start()
	{
		// The list holds a WeakReference, so being listed does not by itself keep this component
		// from being collected.
		Menu.AnimatedItems.Add( new WeakReference(this) );
	}

	public void OnMenuHiding()
	{
		if( !String.IsNullOrEmpty(onMenuClose) )
		{
			Animator a = animator;
			a.speed = Menu.instance.animation_speed;
			a.Play( onMenuClose );
		}
	}

	public void OnMenuAppearing()
	{
		if( !String.IsNullOrEmpty(onMenuOpen) )
		{
			Animator a = animator;
			a.speed = Menu.instance.animation_speed;
			a.Play( onMenuOpen );
		}
	}
}
