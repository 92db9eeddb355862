// Stand-in of UnityEngine.Renderer, MeshRenderer, MeshFilter and Mesh: state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        // as in Unity, a renderer without a material gets its own one when asked
        public Material material { get => m_Material ?? (m_Material = new Material(new Shader { name = "Standard" })); set => m_Material = value; }
        public Material sharedMaterial { get => material; set => m_Material = value; }
        public Material[] materials { get => new[] { material }; set => m_Material = value != null && value.Length > 0 ? value[0] : null; }
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh mesh { get => m_Mesh ?? (m_Mesh = new Mesh()); set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }
}
