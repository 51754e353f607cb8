// Stand-in for Unity's Material, Mesh, Renderer family, Camera, Light, Cloth, Avatar and TextMesh
// (UnityEngine), written for this project. Nothing is drawn: Camera keeps its settings and maps
// between world and screen with a plain perspective or orthographic projection over the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Shader properties by name; a blank material has _Color (white) and _MainTex (none).
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() { props["_Color"] = Color.white; props["_MainTex"] = null; name = ""; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); name = source.name; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string property) { return props.ContainsKey(property); }
        T Get<T>(string property) { object v; return props.TryGetValue(property, out v) && v is T ? (T)v : default(T); }
        public Color GetColor(string property) { return Get<Color>(property); }
        public void SetColor(string property, Color value) { props[property] = value; }
        public Texture GetTexture(string property) { return Get<Texture>(property); }
        public void SetTexture(string property, Texture value) { props[property] = value; }
        public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<string, object>(mat.props); }

        internal override Object CloneAsset()
        {
            Material c = (Material)base.CloneAsset();
            c.props = new Dictionary<string, object>(props);
            return c;
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        readonly List<string> shapes = new List<string>();

        public Mesh() { name = ""; }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        /// <summary>
        /// Indices are not checked against the vertex count here; Unity rejects triangles that
        /// point past the vertices the mesh has.
        /// </summary>
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
        public int blendShapeCount { get { return shapes.Count; } }
        /// <summary>
        /// Only the shape name is kept, so the frame weight and the delta arrays are dropped; Unity
        /// stores them as a frame of that shape.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!shapes.Contains(shapeName)) shapes.Add(shapeName);
        }

        // Nearest triangle the local-space ray crosses: distance along dir and uv there.
        internal bool Raycast(Vector3 o, Vector3 dir, out float t, out Vector2 uvAt)
        {
            t = float.MaxValue;
            uvAt = Vector2.zero;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], e1 = verts[tris[i + 1]] - a, e2 = verts[tris[i + 2]] - a;
                Vector3 p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-9f) continue;
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(dir, q) / det, d = Vector3.Dot(e2, q) / det;
                if (v < 0 || u + v > 1 || d < 0 || d >= t) continue;
                t = d;
                if (uvs.Length == verts.Length)
                    uvAt = uvs[tris[i]] * (1 - u - v) + uvs[tris[i + 1]] * u + uvs[tris[i + 2]] * v;
            }
            return t < float.MaxValue;
        }
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material() };
        bool instanced;
        public bool enabled = true;
        public int sortingOrder;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { mats = new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); instanced = false; }
        }
        // Like Unity: the first read of material(s) gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); instanced = true; }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum SkinQuality { Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
        public SkinQuality quality;
        public bool updateWhenOffscreen;
        List<float> weights = new List<float>();

        public float GetBlendShapeWeight(int index) { return index < weights.Count ? weights[index] : 0f; }
        public void SetBlendShapeWeight(int index, float value)
        {
            while (weights.Count <= index) weights.Add(0f);
            weights[index] = value;
        }
    }

    public class Light : Behaviour { }

    public class Cloth : Component
    {
        public bool enabled = true;
        public CapsuleCollider[] capsuleColliders = new CapsuleCollider[0];
    }

    public class Avatar : Object { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

    // Unity's camera looks down its local +z; screen (0,0) is bottom-left.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        /// <summary>
        /// With no camera tagged MainCamera, this falls back to the first camera found; Unity gives
        /// null then.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                foreach (Camera c in all) if (c.CompareTag("MainCamera")) return c;
                return all.Length > 0 ? all[0] : null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        /// <summary>
        /// This is read-only here and always pixel width over height; Unity's aspect can also be
        /// set by assignment.
        /// </summary>
        public float aspect { get { Rect r = pixelRect; return r.height > 0 ? r.width / r.height : 1f; } }

        // Nothing is drawn.
        public void Render() { }

        // Half width and height of the view at distance z in front of the camera.
        Vector2 Extent(float z)
        {
            float hh = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(hh * aspect, hh);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = Extent(l.z);
            Rect r = pixelRect;
            return new Vector3(r.x + (l.x / e.x + 1f) * 0.5f * r.width, r.y + (l.y / e.y + 1f) * 0.5f * r.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector2 e = Extent(position.z);
            Vector3 l = new Vector3(((position.x - r.x) / r.width * 2f - 1f) * e.x, ((position.y - r.y) / r.height * 2f - 1f) * e.y, position.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
    }
}
