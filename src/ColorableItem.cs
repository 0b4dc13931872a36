/*
 * Gives subclasses one colour property across a ParticleSystem, TextMesh, TextMeshPro or
 * SpriteRenderer on the same object. The getter returns the first one found in that order.
 */
using UnityEngine;

public abstract class ColorableItem : MonoBehaviour {
	public Color color {
		get { 
			ParticleSystem particle_system = GetComponent<ParticleSystem>();
			if( particle_system != null ) {
				return particle_system.startColor;
			}

			TextMesh text = GetComponent<TextMesh>();
			if( text != null ) {
				return text.color;
			}

			TMPro.TextMeshPro text_pro = GetComponent<TMPro.TextMeshPro>();
			if( text_pro != null ) {
				return text_pro.color;
			}

			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			if( sprite != null ) {
				return sprite.color;
			}

			// With none of the four components present, reading the colour throws.
			throw new MissingComponentException();
		}
		// Writes to every supported component present. With none present it does nothing.
		set {
			ParticleSystem particle_system = GetComponent<ParticleSystem>();
			if( particle_system != null ) {
				particle_system.startColor = value;
			}

			TextMesh text = GetComponent<TextMesh>();
			if( text != null ) {
				text.color = value;
			}

			TMPro.TextMeshPro text_pro = GetComponent<TMPro.TextMeshPro>();
			if( text_pro != null ) {
				text_pro.color = value;
			}

			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			if( sprite != null ) {
				sprite.color = value;
			}
		}
	}
}
