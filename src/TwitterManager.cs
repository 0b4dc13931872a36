/*
 * Draws one or two scores onto a background image using digit-strip textures, saves the result as
 * a PNG in the persistent data folder, and opens a tweet page with a matching message.
 * UploadScoreBrag reads Game and Stats at the moment it is called, and needs Awake to have set
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwitterManager : MonoBehaviour
{
    
    public Texture2D bg;
    public Texture2D bg_alt;


    /// <summary>
    /// Each texture is a strip of ten equal-width glyphs for the digits 0 to 9, left to right.
    /// font[i] and center[i] style and place the i-th score.
    /// </summary>
    public Texture2D[] font;

    public Vector2[] center;

    public Texture2D test;

    public static TwitterManager instance { get; private set; }
    void Awake()
    {
        instance = this;
    }

    public static void UploadScoreBrag()
    {
        List<int> scores = new List<int>(2);


        // Falls back to the previous game's score while the current score is 0. The best score is
        // added as a second entry only without a new high score, so font and center need two
        // entries.
        scores.Add(Game.Score > 0 ? Game.Score : Stats.PreviousScore_unsafe);
        if (!Game.NewHighScore)
            scores.Add(Stats.HighestScore);

        var bg = Game.NewHighScore ? instance.bg_alt :  instance.bg;
        var newtex = new Texture2D(bg.width, bg.height, TextureFormat.RGB24, false);
        newtex.SetPixels32(bg.GetPixels32());

        for (int i = 0; i < scores.Count; i++)
        {

            var digits = instance.font[i];

            var score = scores[i].ToString();
            Debug.Log(score);

            // A 400-pixel-wide strip gives 40-pixel glyphs, so score 123 spans 120 pixels,
            // starting 60 left of center.x. y is flipped because texture rows count up from the
            // bottom.
            int w = digits.width / 10;
            int h = digits.height;

            int y = bg.height - (int)instance.center[i].y - h / 2;
            int x = (int)instance.center[i].x - (w * score.Length / 2);

            foreach (var c in score)
            {
                for (int a = 0; a < w; a++)
                {
                    for (int b = 0; b < h; b++)
                    {
                        var col_digit = digits.GetPixel(a + (c - 48) * w, b);
                        var col = newtex.GetPixel(x + a, y + b);

                        // Blends the glyph over the background by the glyph's alpha, then forces
                        // the result to full opacity.
                        col = col * (1 - col_digit.a);
                        col = col + col_digit * col_digit.a;
                        col.a = 1;
                        newtex.SetPixel(x + a, y + b, col);
                    }
                }
                x += w;
            }
        }


        string text;
        if (Game.NewHighScore )
            text = "I got a new highscore of " + Stats.HighestScore + " in #LoopMania";
        else
            text = "I just scored " + Game.Score + " in #LoopMania";

        newtex.Apply();
        // Only the message text, escaped for the query string, reaches the browser. The image
        // stays in the saved file.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "scorebrag.png"), newtex.EncodeToPNG());
        Destroy(newtex);
        Application.OpenURL("https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(text));
    }
}
