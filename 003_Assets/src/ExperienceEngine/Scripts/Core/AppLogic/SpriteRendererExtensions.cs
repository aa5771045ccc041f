using UnityEngine;

/// <summary>
/// GetRelativeUVOffset: where the renderer's sprite lies in its texture (atlas), as UV offset and size
/// (x, y, width, height, each 0 to 1), for shaders that work in the sprite's own UV space (the flag shader).
/// </summary>
public static class SpriteRendererExtensions
{
    public static Vector4 GetRelativeUVOffset(this SpriteRenderer renderer)
    {
        Sprite sprite = renderer.sprite;
        if (sprite == null || sprite.texture == null || sprite.texture.width == 0 || sprite.texture.height == 0)
        {
            return new Vector4(0f, 0f, 1f, 1f);
        }
        Rect rect = sprite.textureRect;
        float width = sprite.texture.width;
        float height = sprite.texture.height;
        return new Vector4(rect.x / width, rect.y / height, rect.width / width, rect.height / height);
    }
}
