// Stand-in for UnityEngine's rendering types (the Unity engine is not here): Renderer, MeshRenderer,
// SkinnedMeshRenderer, Material, Shader, Texture, Texture2D, RenderTexture, Mesh, Projector,
// ParticleSystem, Gizmos and QualitySettings. They keep the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public bool useLightProbes;

        private Material[] mMaterials = new Material[0];

        public Material[] materials
        {
            // The stored array itself is returned, while Unity returns a copy holding instances of
            // the materials.
            get { return mMaterials; }
            set { mMaterials = value ?? new Material[0]; }
        }

        public Material material
        {
            get
            {
                if (mMaterials.Length == 0)
                {
                    mMaterials = new Material[] { new Material((Shader)null) };
                }
                return mMaterials[0];
            }
            set
            {
                if (mMaterials.Length == 0)
                {
                    mMaterials = new Material[1];
                }
                mMaterials[0] = value;
            }
        }

        public Material sharedMaterial
        {
            // Here the shared material and the material are the same object, while Unity gives
            // each renderer its own copy on first use of material.
            get { return material; }
            set { material = value; }
        }

        // Nothing is drawn, so a renderer counts as seen by a camera whenever it is enabled.
        public bool IsVisibleFrom(Camera camera)
        {
            return enabled && camera != null && gameObject.activeInHierarchy;
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public partial class Mesh : Object { }

    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        // Every shader name is known; the same name gives the same shader.
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity instead returns null for a shader name it lacks.
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }
    }

    public partial class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = -1;

        private Dictionary<string, object> mProperties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
        }

        public Color color
        {
            get
            {
                object value;
                return mProperties.TryGetValue("_Color", out value) ? (Color)value : Color.white;
            }
            set { mProperties["_Color"] = value; }
        }

        public void SetColor(string propertyName, Color color) { mProperties[propertyName] = color; }

        public void SetFloat(string propertyName, float value) { mProperties[propertyName] = value; }

        public void SetInt(string propertyName, int value) { mProperties[propertyName] = value; }

        public void SetVector(string propertyName, Vector4 value) { mProperties[propertyName] = value; }

        public void SetTexture(string propertyName, Texture value) { mProperties[propertyName] = value; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            mProperties = new Dictionary<string, object>(source.mProperties);
        }
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        private readonly Color[] mPixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            mPixels = new Color[width * height];
        }

        // Reads outside the texture clamp to its edge.
        public Color GetPixel(int x, int y)
        {
            if (mPixels.Length == 0)
            {
                return Color.clear;
            }
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return mPixels[y * width + x];
        }
    }

    public partial class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public partial class Projector : Behaviour
    {
        public float orthographicSize = 10f;
        public float aspectRatio = 1f;
    }

    public partial class ParticleSystem : Component
    {
        public float playbackSpeed = 1f;
    }

    public static partial class Gizmos
    {
        public static Color color = Color.white;

        /// <summary>
        /// Draws nothing, unlike Unity, which draws in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static partial class QualitySettings
    {
        /// <summary>
        /// A fixed list, with the last level chosen at start, while in Unity both come from the
        /// project's quality settings.
        /// </summary>
        private static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int s_level = s_names.Length - 1;

        public static string[] names
        {
            get { return (string[])s_names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return s_level;
        }

        public static void SetQualityLevel(int index)
        {
            s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
        }
    }
}
