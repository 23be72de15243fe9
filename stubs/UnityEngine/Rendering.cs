// Stand-in for the Unity engine: rendering data (textures, sprites, materials, meshes, renderers); nothing is drawn.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        private readonly Color[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public float pixelsPerUnit { get; private set; }

        private Sprite() { }

        /// <summary>
        /// The pivot argument is ignored, so the bounds here are always centred on the transform.
        /// Unity keeps the pivot and places the sprite by it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        // Unity has no such constructor: a plain material for the host to put in inspector fields.
        public Material() { }

        /// <summary>
        /// Copies only the colour, whereas Unity's copy constructor copies the shader and every
        /// property.
        /// </summary>
        public Material(Material source)
        {
            color = source.color;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public Material material;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        // The sprite's size in units times lossyScale, centred on the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Vector2 size = sprite.rect.size / sprite.pixelsPerUnit;
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, 0));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}
