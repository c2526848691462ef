// Stand-in for Unity (not the engine): Shader, Material, MaterialPropertyBlock and the renderers, data only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Any name gives a shader of that name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [System.NonSerialized] MaterialPropertyBlock propertyBlock;

        public Material material { get => sharedMaterial; set => sharedMaterial = value; }

        // A unit shape around the object's position, scaled by the object's scale.
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool loop;
        public bool useWorldSpace = true;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }
}
