/*
 * Builds a mesh collider for one ring row between two radii, covering every column so raycasts can
 * find it. RowIndex tells ProcessSelectionTap which row was hit.
 */
using UnityEngine;

public class RingCollider : MonoBehaviour
{
    protected int _rowIndex;

    protected Mesh mesh;

    public int RowIndex { get { return _rowIndex; } }

    public void Configure( BlockManager manager, int rowIndex, float startHeight, float endHeight )
    {
        _rowIndex = rowIndex;
        mesh = new Mesh();
        mesh.Clear();

        // Slots 0 to NumColumns give NumColumns + 1 inner/outer vertex pairs; the last pair sits
        // at 2π and closes the ring.
        mesh.vertices = RingView.GetVerticies(manager, startHeight, endHeight, 0, manager.NumColumns);

        int triangleDivisor = manager.NumColumns;
        if (triangleDivisor < 0) triangleDivisor *= -1;
        // Two triangles per column: 8 columns need 48 indices over 18 vertices.
        int[] triangles = new int[triangleDivisor * 2 * 3];

        int vertIndex = 0;
        for (int i = 0; i < triangles.Length; i += 6)
        {
            // Each quad uses the pair at vertIndex (inner 0, outer 1) and the next slot's pair
            // (inner 2, outer 3), the same layout as RingView.UpdateMesh.
            triangles[i + 0] = vertIndex + 3;
            triangles[i + 1] = vertIndex + 1;
            triangles[i + 2] = vertIndex + 2;

            triangles[i + 3] = vertIndex + 1;
            triangles[i + 4] = vertIndex + 0;
            triangles[i + 5] = vertIndex + 2;

            vertIndex += 2;
        }

        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        transform.gameObject.AddComponent<MeshCollider>();
        transform.GetComponent<MeshCollider>().sharedMesh = mesh;
    }
}
