// Stand-in for UnityEngine.Mesh and BoneWeight (Unity engine): arrays kept as set, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>
        /// Any length is kept here, while Unity logs an error unless colors matches the vertex
        /// count.
        /// </summary>
        public Color[] colors { get; set; } = new Color[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];

        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }
}
