/*
 * Holds an inspector-assigned sprite array and looks sprites up by name through a static instance
 * that Awake sets.
 */
using UnityEngine;

public class UISpriteProvider : MonoBehaviour
{    
    [SerializeField]
    private Sprite[] images;
    private static UISpriteProvider _instance;

    public void Awake()
    {
        _instance = this;
    }

    public static UISpriteProvider GetInstance()
    {
        return _instance;
    }

    public Sprite GetSpriteForName(string imageName)
    {
        // The extension is stripped, so "coin.png" matches a sprite named "coin"; names that match
        // nothing get the first sprite.
        string spriteName = imageName.Split('.')[0];
        for (int spriteIndex = 0; spriteIndex < images.Length; spriteIndex++)
        {
            if (images[spriteIndex].name == (spriteName))
            {
                return images[spriteIndex];
            }
        }
        return images[0];
    }

}
