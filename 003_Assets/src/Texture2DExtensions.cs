using UnityEngine;

/// <summary>
/// DeCompress: a readable, uncompressed copy of a texture, for when encoding the texture itself fails
/// (the share image is written to a file as PNG).
/// </summary>
public static class Texture2DExtensions
{
    public static Texture2D DeCompress(this Texture2D source)
    {
        Texture2D readable = new Texture2D(source.width, source.height);
        readable.SetPixels(source.GetPixels());
        readable.Apply();
        return readable;
    }
}
