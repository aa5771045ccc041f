// Stand-in for UnityEngine.ImageConversion: the static form of the Texture2D encoders.
namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex) { return tex.EncodeToPNG(); }
    }
}
