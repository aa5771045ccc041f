// Stand-in for UnityEngine.UI.Image: keeps the sprite it shows.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
