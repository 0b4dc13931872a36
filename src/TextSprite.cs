/*
 * Wraps a TextMeshPro component so that text changes record the time and notify a listener. The
 * setter acts only when the value differs, so on_TextChanged and timer_textchanged reflect real
 * changes. The Animator lookup is cached after the first access.
 */
using UnityEngine;

public class TextSprite : MonoBehaviour
{
    /// <summary>
    /// Looked up with GetComponent on every access, unlike animation.
    /// </summary>
    public TMPro.TextMeshPro textmesh { get { return gameObject.GetComponent<TMPro.TextMeshPro>(); } }
    bool animation_HasValue = false;
    Animator animation_ = null;
    public Animator animation
    {
        get
        {
            // The flag caches a missing Animator as well, so a null result is not looked up again.
            if (!animation_HasValue)
            {
                animation_ = gameObject.GetComponent<Animator>();
                animation_HasValue = true;
            }
            return animation_;
        }
    }
    public System.Action<TextSprite> on_TextChanged;
    /// <summary>
    /// NaN until the first change, which makes timer_textchanged NaN as well.
    /// </summary>
    public float time_textchanged = float.NaN;
    public string text
    {
        get { return textmesh.text; }
        set
        {
            if (textmesh.text != value)
            {
                textmesh.text = value;
                time_textchanged = Time.time;
                if (on_TextChanged != null)
                    on_TextChanged(this);
            }
        }
    }

    public Color color
    {
        get { return textmesh.color; }
        set { textmesh.color = value; }
    }

    public float timer_textchanged { get { return Time.time - time_textchanged; } }
}
