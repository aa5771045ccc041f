// Stand-in for UnityEngine's canvas types: CanvasGroup keeps the alpha the screens fade with.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
