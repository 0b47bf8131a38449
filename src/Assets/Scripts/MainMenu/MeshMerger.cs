/*
 * Merges child meshes into one skinned mesh on this object at start, so they draw through a single
 * renderer while each piece still follows its own transform. Each source mesh becomes one bone:
 * its vertices are copied with full weight to that bone and an identity bind pose, so skinning
 * places them where the child's transform would. The children's MeshRenderers are then turned off
 * so nothing is drawn twice.
 */
using UnityEngine;

public class MeshMerger : MonoBehaviour
{
    public MeshFilter[] meshFilters;
    public Material material;

    // Use this for initialization
    void Start()
    {
        // An empty inspector list is filled with every MeshFilter under this object, its own
        // included.
        if (meshFilters.Length == 0)
        {
            meshFilters = new MeshFilter[GetComponentsInChildren(typeof(MeshFilter)).Length];
            int y = 0;
            foreach (MeshFilter f in GetComponentsInChildren(typeof(MeshFilter)))
            {
                meshFilters[y++] = f;
            }
        }

        int totalVertices = 0;
        int totalNormals = 0;
        int totalTriangles = 0;
        int totalUVs = 0;
        foreach (MeshFilter meshFilter in meshFilters)
        {
            totalVertices = totalVertices + meshFilter.mesh.vertices.Length;
            totalNormals = totalNormals + meshFilter.mesh.normals.Length;
            totalTriangles = totalTriangles + meshFilter.mesh.triangles.Length;
            totalUVs = totalUVs + meshFilter.mesh.uv.Length;
            // With no material assigned, the first mesh's renderer material is used for the whole
            // merged mesh.
            if (material == null)
            {
                material = meshFilter.gameObject.GetComponent<Renderer>().material;
            }
        }

        Vector3[] finalVertices = new Vector3[totalVertices];
        Vector3[] finalNormals = new Vector3[totalNormals];
        Transform[] finalBones = new Transform[meshFilters.Length];
        Matrix4x4[] finalBindPoses = new Matrix4x4[meshFilters.Length];
        BoneWeight[] finalBoneWeights = new BoneWeight[totalVertices];
        int[] finalTriangles = new int[totalTriangles];
        Vector2[] finalUVs = new Vector2[totalUVs];

        int vertexOffset = 0;
        int normalOffset = 0;
        int triangleOffset = 0;
        int uvOffset = 0;
        int meshIdx = 0;

        foreach (MeshFilter meshFilter in meshFilters)
        {
            // Triangles are copied before the vertex loop advances vertexOffset, so each index is
            // shifted by the vertices already merged; after a 4-vertex first mesh, index 0 of the
            // second becomes 4.
            for (int i = 0; i < meshFilter.mesh.triangles.Length; i++)
                finalTriangles[triangleOffset++] = meshFilter.mesh.triangles[i] + vertexOffset;

            finalBones[meshIdx] = meshFilter.transform;
            finalBindPoses[meshIdx] = Matrix4x4.identity;

            for (int i = 0; i < meshFilter.mesh.vertices.Length; i++)
            {
                finalBoneWeights[vertexOffset].weight0 = 1f;
                finalBoneWeights[vertexOffset].boneIndex0 = meshIdx;
                finalVertices[vertexOffset++] = meshFilter.mesh.vertices[i];
            }
            // Normals and UVs keep their own offsets, so they stay aligned with vertices only when
            // each source mesh has one of each per vertex.
            for (int i = 0; i < meshFilter.mesh.normals.Length; i++)
            {
                finalNormals[normalOffset++] = meshFilter.mesh.normals[i];
            }
            for (int i = 0; i < meshFilter.mesh.uv.Length; i++)
            {
                finalUVs[uvOffset++] = meshFilter.mesh.uv[i];
            }

            meshIdx++;
            Component childMesh = meshFilter.gameObject.GetComponent(typeof(MeshRenderer));
            MeshRenderer meshRenderer = childMesh as MeshRenderer;
            if (meshRenderer)
            {
                meshRenderer.enabled = false;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = gameObject.name;
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = finalVertices;
        mesh.normals = finalNormals;
        mesh.boneWeights = finalBoneWeights;
        mesh.uv = finalUVs;
        mesh.triangles = finalTriangles;
        mesh.bindposes = finalBindPoses;

        Component children = gameObject.AddComponent(typeof(SkinnedMeshRenderer));
        SkinnedMeshRenderer skinnedMeshRenderer = children as SkinnedMeshRenderer;
        skinnedMeshRenderer.sharedMesh = mesh;
        skinnedMeshRenderer.bones = finalBones;
        GetComponent<Renderer>().material = material;

    }
}
