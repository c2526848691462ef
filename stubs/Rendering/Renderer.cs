// Stand-in for Unity (not the engine): Shader, Material, MaterialPropertyBlock and the renderers, data only.
namespace UnityEngine
{
    public class Shader : Object
    {
        // Any name gives a shader of that name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
    }

    // Nothing is drawn, so the colours are not kept.
    public class MaterialPropertyBlock
    {
        public void SetColor(string name, Color value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        public Material material { get => sharedMaterial; set => sharedMaterial = value; }

        // A unit shape around the object's position, scaled by the object's scale.
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool loop;
        public bool useWorldSpace = true;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public int positionCount { get; set; } = 2;

        // Nothing is drawn, so the points are not kept.
        public void SetPosition(int index, Vector3 position) { }
    }
}
