// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter (Unity engine): keep their values, draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        // The scene's art is not here: a renderer starts with a blank placeholder material, as scene renderers always have one.
        public Material sharedMaterial { get; set; } = new Material("Default-Material");
        private bool ownMaterial;
        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get { if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // As in Unity, a filter without a mesh gets a new empty one when its mesh is read.
        public Mesh mesh
        {
            // Returns the shared mesh itself; Unity duplicates an assigned mesh on the first read.
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
