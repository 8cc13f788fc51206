// Stand-in for Unity's Color and Gradient (UnityEngine).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1, 1, 1);

        public static Color LerpUnclamped(Color x, Color y, float t) =>
            new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);

        public override bool Equals(object o) => o is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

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

    // Colour and alpha keys along 0..1; a new gradient is opaque white.
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public Color Evaluate(float time)
        {
            var ck = (GradientColorKey[])colorKeys.Clone();
            var ak = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(ck, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(ak, (p, q) => p.time.CompareTo(q.time));
            Color c = Color.white; float alpha = 1f;
            if (ck.Length > 0)
            {
                int i = Span(ck.Length, k => ck[k].time, time, out float t);
                c = Color.LerpUnclamped(ck[i].color, ck[Math.Min(i + 1, ck.Length - 1)].color, t);
            }
            if (ak.Length > 0)
            {
                int i = Span(ak.Length, k => ak[k].time, time, out float t);
                alpha = Mathf.LerpUnclamped(ak[i].alpha, ak[Math.Min(i + 1, ak.Length - 1)].alpha, t);
            }
            c.a = alpha;
            return c;
        }

        // Index of the key at or before time, and the blend towards the next key.
        static int Span(int n, Func<int, float> at, float time, out float t)
        {
            t = 0f;
            if (time <= at(0)) return 0;
            for (int i = 0; i < n - 1; i++)
            {
                if (time > at(i + 1)) continue;
                float w = at(i + 1) - at(i);
                t = w > 0 ? (time - at(i)) / w : 1f;
                return i;
            }
            return n - 1;
        }
    }
}
