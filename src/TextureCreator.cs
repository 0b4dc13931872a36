/*
 * Builds a Texture2D pixel by pixel. The constructor picks the format and wrap mode. The setters
 * reject out-of-range coordinates before writing. Apply uploads the pixels and hands the texture
 * to the caller, clearing the creator's reference. After Apply, width, height and the pixel
 * methods have no texture to use, and a second Apply returns null.
 */
using UnityEngine;

public class TextureCreator {
    /// <summary>
    /// Set to null by Apply.
    /// </summary>
    private Texture2D data;

    /// <summary>
    /// bpp picks the format: 8 gives Alpha8, 24 gives RGB24, 32 gives ARGB32; any other value
    /// throws. wrap picks repeat or clamp at the edges.
    /// </summary>
    public TextureCreator(int width, int height, int bpp = 32, bool mipmap = true, bool wrap = true) {
        TextureFormat format;

        switch (bpp) {
            case 8:
                format = TextureFormat.Alpha8;
                break;
            case 24:
                format = TextureFormat.RGB24;
                break;
            case 32:
                format = TextureFormat.ARGB32;
                break;
            default:
                throw new System.NotImplementedException("TextureCreator does not support a BPP of " + bpp);
        }

        data = new Texture2D(width, height, format, mipmap);
        data.wrapMode = wrap ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
    }

    public int width {
        get { return data.width; }
    }

    public int height {
        get { return data.height; }
    }

    /// <summary>
    /// The indexer goes through the bounds-checked colour setter.
    /// </summary>
    public Color this[int x, int y] {
        get { return GetPixel(x, y); }
        set { SetPixel(x, y, value); }
    }

    public Texture2D Apply() {
        Texture2D texture = data;
        if (texture != null) {
            texture.Apply();
            // Clearing the field passes ownership of the texture to the caller.
            data = null;
        }
        return texture;
    }

    public void SetPixel(int X, int Y, Color color) {
        // For width 4, x values 0 to 3 are accepted and 4 throws.
        if (X < 0 || X >= width) { throw new System.IndexOutOfRangeException(); }
        if (Y < 0 || Y >= height) { throw new System.IndexOutOfRangeException(); }
        data.SetPixel(X, Y, color);
    }

    public Color GetPixel(int X, int Y) {
        // Unlike the setters, this has no range check and leaves out-of-range coordinates to
        // Texture2D.
        return data.GetPixel(X, Y);
    }

    public void SetPixel(int X, int Y, byte RGBA) {
        // One byte fills all four channels. For example, 128 gives mid grey at about half alpha.
        SetPixel(X, Y, new Color32(RGBA, RGBA, RGBA, RGBA));
    }

    public void SetPixel(int X, int Y, float RGBA) {
        SetPixel(X, Y, new Color(RGBA, RGBA, RGBA, RGBA));
    }

    public void SetPixel(int X, int Y, Color32 color) {
        if (X < 0 || X >= width) { throw new System.IndexOutOfRangeException(); }
        if (Y < 0 || Y >= height) { throw new System.IndexOutOfRangeException(); }
        data.SetPixel(X, Y, color);
    }

    public void SetAllPixels(Color color) {
        // Makes width × height bounds-checked calls, one per pixel.
        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
            SetPixel(x, y, color);
    }

    public void SetAllPixels(byte RGBA) {
        SetAllPixels(new Color32(RGBA, RGBA, RGBA, RGBA));
    }

    public void SetAllPixels(float RGBA) {
        SetAllPixels(new Color(RGBA, RGBA, RGBA, RGBA));
    }

    public void SetAllPixels(Color32 color) {
        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
            SetPixel(x, y, color);
    }
}
