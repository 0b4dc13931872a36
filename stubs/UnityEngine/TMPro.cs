// Stand-in for TextMeshPro (TMPro) and the one UnityEngine.UI class it builds on: not the real
// engine. Text is kept as state; nothing is drawn (a visible change of text is printed instead).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Center = 514, MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        string text_;

        /// <summary>A new, non-empty text on an active object prints "[text] name: text" at the end of the frame.</summary>
        public string text { get { return text_; } set { Host.ShowText(this, value); text_ = value; } }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public float fontSize { get; set; } = 36f;

        // A text that comes into the scene (a clone, an object shown) is shown too.
        void Awake() { Host.ShowText(this, text_); }
    }
}
