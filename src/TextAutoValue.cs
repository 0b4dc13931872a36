/*
 * Each frame builds a string from the chosen game value, wraps it in prefix and postfix, and
 * writes it to the TextMesh and TextMeshPro components on the object.
 */
using System;
using UnityEngine;

public class TextAutoValue : MonoBehaviour {
	public enum ValueOptions
	{
		Null,
		Score,
		HighScore,
		Level,
		GlobalScore,
		Debug,
	}

	public ValueOptions value;

	[Multiline]
	public string prefix = String.Empty;
	[Multiline]
	public string postfix = String.Empty;

	// Update is called once per frame
	void Update(){
		// Null and any unlisted option fall to default and leave "???".
		string text = "???";

		switch( value ) {
		case ValueOptions.Score:
			{
				// A score of zero or below shows the previous stored score instead.
				int displayed_score = Game.Score > 0 ? Game.Score : Stats.PreviousScore_unsafe;
				text = displayed_score.ToString();
				break;
			}
		case ValueOptions.HighScore:
			text = Game.NewHighScore ? "NEW HIGHSCORE!" : Stats.HighestScore.ToString();
			break;
		case ValueOptions.Level:
			text = Game.Level.ToString();
			break;
		case ValueOptions.GlobalScore:
			// Groups digits, so 1234567 becomes 1,234,567 under a culture that uses comma
			// grouping.
			text = String.Format( "{0:#,##0}", GlobalCounter.value );
			break;
		case ValueOptions.Debug:
			text = String.Empty;
			text += "Menu= " + Menu.animation + "\n";
			text += "Gameover= " + Game.gameover + "\n";
			text += "Gameover t= " + Game.gameover_timer + "\n";
			text += Game.debug_string;
			break;
		default:
			break;
		}

		text = prefix + text + postfix;

		// Writes to both text components when both are present.
		TextMesh text_legacy = GetComponent<TextMesh>();
		if( text_legacy != null ) {
			text_legacy.text = text;
		}
		
		TMPro.TextMeshPro text_new = GetComponent<TMPro.TextMeshPro>();
		if( text_new != null ) {
			text_new.text = text;
		}
	}
}
