// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Cameras, materials, renderers, meshes, particles, canvases: plain data; nothing is ever drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        float m_aspect = -1f;

        /// <summary>Width over height of what it renders to (the screen or its target texture) unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_aspect > 0f) return m_aspect;
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return h > 0f ? w / h : 1f;
            }
            set { m_aspect = value; }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Headless.Engine.LiveObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Has an empty body, so nothing is drawn and the target texture is left as it was, where
        /// Unity renders the camera's view.
        /// </summary>
        public void Render() { }

        /// <summary>The ray from the camera through a screen point (pixels), starting on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = position.x / pixelWidth * 2f - 1f, vy = position.y / pixelHeight * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 o = t.position + t.rotation * new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, nearClipPlane);
                return new Ray(o, t.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = t.rotation * new Vector3(vx * tan * aspect, vy * tan, 1f);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        /// <summary>A world point in viewport space: (0,0) bottom-left, (1,1) top-right, z = depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            float hx, hy;
            if (orthographic) { hx = orthographicSize * aspect; hy = orthographicSize; }
            else
            {
                float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                float z = Math.Abs(l.z) < 1E-6f ? 1E-6f : l.z;
                hx = z * tan * aspect; hy = z * tan;
            }
            return new Vector3((l.x / hx + 1f) * 0.5f, (l.y / hy + 1f) * 0.5f, l.z);
        }

    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with the given name, where Unity returns null for a name it
        /// can't find, so a null check after Find never fires here.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.m_props) m_props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        T Get<T>(string key, T fallback) { object v; return m_props.TryGetValue(key, out v) ? (T)v : fallback; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { m_props["_MainTex"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_s", Vector2.one); } set { m_props["_MainTex_ST_s"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_o", Vector2.zero); } set { m_props["_MainTex_ST_o"] = value; } }

        public void SetFloat(string name, float value) { m_props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { m_props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetVector(string name, Vector4 value) { m_props[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, new Vector4()); }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here, where Unity keeps it as the depth buffer's bit
        /// count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Hands back the stored array itself, so changing its elements changes the mesh and its
        /// bounds, where Unity's getter returns a copy that must be assigned back.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices) b.Encapsulate(v);
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        /// <summary>As the engine's: a filter without a mesh is given a new (empty) one when its mesh is asked for.</summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
        /// <summary>
        /// The mesh getter above returns this shared mesh itself when one is set, where Unity gives
        /// the filter its own copy the first time mesh is read.
        /// </summary>
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_materials = new Material[0];
        bool m_instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }

        /// <summary>This renderer's own copies of its materials (made on first use).</summary>
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    m_instanced = true;
                    for (int i = 0; i < m_materials.Length; i++)
                        if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]);
                }
                return (Material[])m_materials.Clone();
            }
            set { m_materials = value ?? new Material[0]; m_instanced = true; }
        }

        public Material material
        {
            get
            {
                if (m_materials.Length == 0) { m_materials = new[] { new Material((Shader)null) }; m_instanced = true; }
                return materials[0];
            }
            set { sharedMaterial = value; m_instanced = true; }
        }

        public Bounds bounds
        {
            get
            {
                // Reading f.mesh here gives a filter that has no mesh a new empty shared mesh as a
                // side effect.
                MeshFilter f = GetComponent<MeshFilter>();
                Bounds local = f != null && f.mesh != null ? f.mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                // Rotation is left out, because the size is the local size scaled by lossyScale,
                // where Unity's world bounds enclose the rotated box. A renderer without a
                // MeshFilter, such as a sprite, gets a zero-size box at the transform's position.
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        // A new line renderer holds two points, as the engine's does.
        Vector3[] m_positions = new Vector3[2];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, Math.Max(0, value)); } }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>Emits nothing headless, so it is never alive.</summary>
    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public bool IsAlive() { return false; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
    }

    public static class QualitySettings
    {
        static int s_level = 2;
        /// <summary>
        /// A fixed list here, where Unity takes the names from the project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Has an empty body, where Unity brings every canvas's layout and content up to date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        public float scaleFactor { get; set; } = 1f;
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
        public int targetDisplay { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component { }
}
