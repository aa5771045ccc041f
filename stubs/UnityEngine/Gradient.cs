// Stand-in for UnityEngine.Gradient: color and alpha keys blended linearly by Evaluate (white, opaque, when it has no keys).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = colorKeys;
            if (ck != null && ck.Length > 0)
            {
                int i = 0;
                while (i < ck.Length - 1 && ck[i + 1].time < time) i++;
                if (time <= ck[0].time || i == ck.Length - 1) c = time <= ck[0].time ? ck[0].color : ck[i].color;
                else c = Color.Lerp(ck[i].color, ck[i + 1].color, Mathf.InverseLerp(ck[i].time, ck[i + 1].time, time));
            }
            GradientAlphaKey[] ak = alphaKeys;
            if (ak != null && ak.Length > 0)
            {
                int i = 0;
                while (i < ak.Length - 1 && ak[i + 1].time < time) i++;
                if (time <= ak[0].time || i == ak.Length - 1) c.a = time <= ak[0].time ? ak[0].alpha : ak[i].alpha;
                else c.a = Mathf.Lerp(ak[i].alpha, ak[i + 1].alpha, Mathf.InverseLerp(ak[i].time, ak[i + 1].time, time));
            }
            return c;
        }
    }
}
