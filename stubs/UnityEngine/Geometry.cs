// Stand-in for Unity's Rect, Bounds, Ray and LayerMask (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    // Axis-aligned box.
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        internal Vector3 min => center - extents;
        internal Vector3 max => center + extents;

        internal bool Intersects(Bounds o)
        {
            Vector3 a = min, b = max, c = o.min, d = o.max;
            return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
        }
        internal Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
        internal float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

        // Slab test; distance is where the ray enters the box, negative if it starts inside.
        internal bool IntersectRay(Ray ray, out float distance)
        {
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                double oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                double l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1e-12) { if (oi < l || oi > h) { distance = 0; return false; } continue; }
                double t1 = (l - oi) / di, t2 = (h - oi) / di;
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
            }
            distance = tFar >= Math.Max(tNear, 0) ? (float)tNear : 0f;
            return tFar >= Math.Max(tNear, 0);
        }
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        // Built-in layers keep Unity's numbers; any other name takes the next free layer from 8 on first use.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                int i = Array.IndexOf(names, layerName);
                if (i >= 0) return i;
                // A name that is not yet assigned takes a free layer here, unlike Unity, where
                // NameToLayer returns -1 for any name not defined in the project's layer settings.
                for (i = 8; i < 32; i++)
                    if (names[i] == null) { names[i] = layerName; return i; }
                return -1;
            }
        }
    }
}
