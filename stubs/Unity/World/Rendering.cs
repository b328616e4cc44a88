// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, lights, textures, sprites. Not Unity's code; written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer StubOwner;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string property, Color value) { colors[property] = value; }

        public Color GetColor(string property)
        {
            colors.TryGetValue(property, out Color c);
            return c;
        }
    }

    // sharedMaterials gives the renderer's own array (element writes stay); setting an array copies it.
    // material/materials turn the shared materials into this renderer's own copies on first use.
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField] Material[] mats = new Material[0];

        public Material[] sharedMaterials
        {
            get { return mats; }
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
            get
            {
                for (int i = 0; i < mats.Length; i++) Own(i);
                return mats;
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] StubPositions = new Vector3[2];
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get { return StubPositions.Length; }
            set { System.Array.Resize(ref StubPositions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= StubPositions.Length) positionCount = index + 1;
            StubPositions[index] = position;
        }

        public Vector3 GetPosition(int index) { return StubPositions[index]; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public byte[] StubBytes;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the bytes and takes the size from a PNG or JPEG header; other data is refused.
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                SetSize(BE(data, 16, 4), BE(data, 20, 4), data);
                return true;
            }
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int m = data[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    SetSize(BE(data, i + 7, 2), BE(data, i + 5, 2), data);
                    return true;
                }
                i += 2 + BE(data, i + 2, 2);
            }
            return false;
        }

        void SetSize(int w, int h, byte[] data)
        {
            width = w; height = h; StubBytes = data;
        }

        static int BE(byte[] d, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }
}
