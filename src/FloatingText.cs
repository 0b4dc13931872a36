/*
 * Shows pooled floating labels that drift or follow a dot, fade, and return themselves to the
 * pool. Get takes an instance from the pool or clones the HUD template, resets it and records its
 * spawn time. Update moves the label each frame and calls Release once lifespan has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : TextSprite
{
	public Vector2 velocity;
	public Dot anchor;

	public float time_spawned;

	public float lifespan = 1;

	public TextSprite subtext_sprite;

	private static Stack<FloatingText> pool = new Stack<FloatingText>();

	private static FloatingText template { get { return HUD.Instance.floatingtext_template; } }
	public float timer { get { return Game.timeElapsed - time_spawned; } }

	public string subtext
	{
		get { return subtext_sprite==null ? null : subtext_sprite.text; }
		set
		{
			if (subtext_sprite == null)
				throw new UnassignedReferenceException();
			subtext_sprite.text = value;
		}
	}

	public Vector2 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

    // -----------------------

    public static FloatingText Get()
    {
		FloatingText f;
    	if (pool.Count == 0)
    	     f = Instantiate(template);
    	else f = pool.Pop();

		f.Reset();
		f.time_spawned = Game.timeElapsed;
		f.gameObject.SetActive(true);
		return f;
    }

    // -----------------------

	void Update()
	{
		// With an anchor the label sits at the dot's position plus velocity times age; without one
		// it adds velocity each frame.
		if (anchor == null)
		     position += velocity * Game.timeDelta;
		else position = anchor.position_xy + velocity*timer;

		// Alpha goes from 0.5 at spawn to 1 at lifespan.
		float opacity = timer/lifespan * 0.5f + 0.5f;
		Color c = color;
		c.a = opacity;
		color = c;

		// A released label still runs the rest of this Update.
		if (timer >= lifespan)
			Release();

		if (string.IsNullOrEmpty(subtext))
		{
			textmesh.alignment = TMPro.TextAlignmentOptions.Midline;
		}
		else
		{
			textmesh.alignment = TMPro.TextAlignmentOptions.MidlineRight;
			subtext_sprite.textmesh.alignment = TMPro.TextAlignmentOptions.MidlineLeft;
		}
	}

	void Reset()
	{
		anchor = null;
		velocity = Vector2.zero;
		text = "???";
		// The subtext setter throws when subtext_sprite is unassigned, so every instance needs
		// one.
		subtext = String.Empty;
		color = Color.white;
		transform.position = Vector3.zero;
		transform.localScale = template.transform.localScale;
		transform.rotation = Quaternion.identity;
		GetComponent<Renderer>().sortingLayerName = "Text";
		GetComponent<Renderer>().sortingOrder = 10;
	}

	public void Release()
	{
		gameObject.SetActive(false);
		Reset();
		pool.Push(this);
	}

}
