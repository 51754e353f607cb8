// Stand-in for Unity's Physics queries, Ray, RaycastHit and the 3D colliders (UnityEngine), written
// for this project: rays are tested against every enabled collider in the scene (box, capsule, and
// mesh triangles with their uv). No simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get { return o; } set { o = value; } }
        public Vector3 direction { get { return d; } set { d = value.normalized; } }
        public Vector3 GetPoint(float distance) { return o + d * distance; }
        public override string ToString() { return "Origin: " + o + ", Dir: " + d; }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector2 textureCoord;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Ray (local space, unit direction) against the shape: distance along it, uv.
        internal virtual bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector2 uv)
        {
            t = 0; uv = Vector2.zero;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Transform tr = transform;
            // The ray is carried into the collider's local space, so a non-uniformly scaled
            // capsule is tested as a stretched shape, while Unity keeps a capsule round and scales
            // its radius by the larger of the other two axis scales.
            Vector3 o = tr.InverseTransformPoint(ray.origin), d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
            float scale = d.magnitude, t;
            Vector2 uv;
            if (scale < 1e-9f || !LocalHit(o, d / scale, out t, out uv)) return false;
            t /= scale;
            if (t > maxDistance) return false;
            hitInfo.distance = t;
            hitInfo.textureCoord = uv;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector2 uv)
        {
            uv = Vector2.zero;
            t = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = center[i] - size[i] * 0.5f, hi = center[i] + size[i] * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > t) t = t1;
                far = Mathf.Min(far, t2);
            }
            return t >= 0 && t <= far;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector2 uv)
        {
            uv = Vector2.zero;
            Vector3 axis = Vector3.zero;
            axis[direction] = Mathf.Max(0f, height * 0.5f - radius);
            Vector3 a = center - axis, ba = axis * 2f, oa = o - a;
            t = float.MaxValue;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            if (qa > 1e-9f)
            {
                float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
                float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - radius * radius * baba;
                float h = qb * qb - qa * qc;
                if (h >= 0)
                {
                    float s = (-qb - Mathf.Sqrt(h)) / qa, y = baoa + s * bard;
                    if (s >= 0 && y > 0 && y < baba) t = s;
                }
            }
            Sphere(o, d, a, ref t);
            Sphere(o, d, a + ba, ref t);
            return t < float.MaxValue;
        }

        void Sphere(Vector3 o, Vector3 d, Vector3 c, ref float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(d, oc), h = b * b - (Vector3.Dot(oc, oc) - radius * radius);
            if (h < 0) return;
            float s = -b - Mathf.Sqrt(h);
            if (s >= 0 && s < t) t = s;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector2 uv)
        {
            t = 0;
            uv = Vector2.zero;
            return sharedMesh != null && sharedMesh.Raycast(o, d, out t, out uv);
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
            }
            // Hits come back sorted nearest first in this stub, while Unity documents the order of
            // RaycastAll results as undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
        }
    }
}
