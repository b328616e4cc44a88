// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, lights, textures, sprites. Not Unity's code; written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public enum LightShadows { None, Soft }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new, distinct Shader and never null, whereas Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        internal Renderer StubOwner;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// <summary>
        /// The shader argument is ignored here, while Unity's Material keeps it as its shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { set { SetColor("_Color", value); } }

        public void SetColor(string property, Color value) { colors[property] = value; }

        public Color GetColor(string property)
        {
            colors.TryGetValue(property, out Color c);
            return c;
        }
    }

    // sharedMaterials gives a copy of the renderer's array (element writes are lost); setting an array copies it.
    // material turns the first shared material into this renderer's own copy on first use.
    public class Renderer : Component
    {
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField] Material[] mats = new Material[0];

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
            }
        }

        Material Own(int i)
        {
            if (mats[i] != null && mats[i].StubOwner != this) mats[i] = new Material(mats[i]) { StubOwner = this };
            return mats[i];
        }

        public Material material
        {
            get { return mats.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // Nothing is drawn: the calls keep their state.
    public class LineRenderer : Renderer
    {
        public Vector3[] StubPositions = new Vector3[2];
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;

        public void SetPosition(int index, Vector3 position) { StubPositions[index] = position; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Only the texture's name is kept, and rect and pivot are ignored, unlike Unity, where
        /// they set the sprite's area and origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }
}
