// Stand-in for the Unity engine's rendering types (Renderer, Material, Shader, textures, Camera): plain holders of their values, written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps rendering state as plain values and draws nothing. Shaders are shared per name,
    /// materials keep their properties in dictionaries, and a renderer copies its shared material
    /// the first time material is read. The camera takes its pixel size and aspect from its target
    /// texture or the screen, builds an OpenGL-style projection, and maps between world, viewport
    /// and screen points through that matrix.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // Shaders are not compiled here: each name stands for one shader object.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (known)
            {
                Shader shader;
                if (!known.TryGetValue(name, out shader) || shader == null)
                {
                    // Unity returns null for a name it has no shader for, but this stub makes a
                    // shader for any non-empty name, so a misspelt name never comes back as null.
                    shader = new Shader();
                    shader.name = name;
                    known[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color v;
            return colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return offsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material m_SharedMaterial;
        private bool m_MaterialIsInstance;
        [SerializeField]
        private bool m_Enabled = true;

        protected Renderer()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = false;
            }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_SharedMaterial != null && !m_MaterialIsInstance)
                {
                    Material copy = new Material(m_SharedMaterial);
                    copy.name = m_SharedMaterial.name + " (Instance)";
                    m_SharedMaterial = copy;
                    m_MaterialIsInstance = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        protected MeshRenderer()
        {
        }
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        protected Texture()
        {
        }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private readonly TextureFormat m_Format;

        /// <summary>
        /// mipChain is ignored and no pixel memory is allocated, whereas Unity allocates mipmap
        /// levels when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            name = "";
        }

        // Nothing is drawn here, so there are no pixels to copy from the active render texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            if (destX < 0 || destY < 0 || destX + source.width > m_Width || destY + source.height > m_Height)
                Debug.LogError("Trying to read pixel out of bounds");
        }

        /// <summary>
        /// Empty in this stub, whereas Unity's Apply uploads the texture's changed pixels to the
        /// graphics card.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
            name = "";
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public void DiscardContents()
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        private Matrix4x4 m_Projection;
        private bool m_CustomProjection;

        protected Camera()
        {
        }

        // The first enabled camera tagged "MainCamera", as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera != null && camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        public int pixelWidth
        {
            get { return (int)(((targetTexture != null) ? targetTexture.width : Screen.width) * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)(((targetTexture != null) ? targetTexture.height : Screen.height) * rect.height); }
        }

        public Rect pixelRect
        {
            get
            {
                float w = (targetTexture != null) ? targetTexture.width : Screen.width;
                float h = (targetTexture != null) ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public float aspect
        {
            get
            {
                int h = pixelHeight;
                return h > 0 ? pixelWidth / (float)h : 1f;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return m_CustomProjection ? m_Projection : BuildProjection(); }
            set
            {
                m_Projection = value;
                m_CustomProjection = true;
            }
        }

        private Matrix4x4 BuildProjection()
        {
            Matrix4x4 m = new Matrix4x4();
            float f = farClipPlane;
            float n = nearClipPlane;
            if (orthographic)
            {
                m[0, 0] = 1f / (orthographicSize * aspect);
                m[1, 1] = 1f / orthographicSize;
                m[2, 2] = -2f / (f - n);
                m[2, 3] = -(f + n) / (f - n);
                m[3, 3] = 1f;
            }
            else
            {
                float cot = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                m[0, 0] = cot / aspect;
                m[1, 1] = cot;
                m[2, 2] = -(f + n) / (f - n);
                m[2, 3] = -2f * f * n / (f - n);
                m[3, 2] = -1f;
            }
            return m;
        }

        // Nothing is drawn in this build.
        public void Render()
        {
        }

        // Camera space as Unity uses it: the camera looks down its negative z axis.
        private Vector3 WorldToCamera(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x, local.y, -local.z);
        }

        // Through the projection matrix, so that a projection set by code counts as well.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = WorldToCamera(position);
            Matrix4x4 p = projectionMatrix;
            float x = p.m00 * c.x + p.m01 * c.y + p.m02 * c.z + p.m03;
            float y = p.m10 * c.x + p.m11 * c.y + p.m12 * c.z + p.m13;
            float w = p.m30 * c.x + p.m31 * c.y + p.m32 * c.z + p.m33;
            if (w == 0f)
                w = 1E-07f;
            return new Vector3(x / w * 0.5f + 0.5f, y / w * 0.5f + 0.5f, -c.z);
        }

        // The point at the given viewport position and at distance z in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 p = projectionMatrix;
            float nx = position.x * 2f - 1f;
            float ny = position.y * 2f - 1f;
            float cz = -position.z;
            // Solve the projection for the camera-space x and y at that depth.
            float a00 = p.m00 - nx * p.m30;
            float a01 = p.m01 - nx * p.m31;
            float b0 = nx * (p.m32 * cz + p.m33) - (p.m02 * cz + p.m03);
            float a10 = p.m10 - ny * p.m30;
            float a11 = p.m11 - ny * p.m31;
            float b1 = ny * (p.m32 * cz + p.m33) - (p.m12 * cz + p.m13);
            float det = a00 * a11 - a01 * a10;
            float cx = 0f;
            float cy = 0f;
            if (det != 0f)
            {
                cx = (b0 * a11 - a01 * b1) / det;
                cy = (a00 * b1 - b0 * a10) / det;
            }
            return transform.position + transform.rotation * new Vector3(cx, cy, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 further = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane + 1f));
            return new Ray(near, further - near);
        }
    }
}
