/*
 * Splits a square play area into equal sub-meshes and routes per-cell color reads and writes to
 * the sub-mesh that holds the cell. CreateGridMeshes must run first. It sets the sub-mesh size and
 * fills the array, indexed row then column, that the other calls use.
 */
using UnityEngine;
using SecretIO;

public class GridMeshHandler : MonoBehaviour
{
    public static GridMeshHandler instance = null;
    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    public GridMesh meshesPrefab;

    private GridMesh[][] gridMeshes;

    private int submeshSize;
    private int subMeshAxisCount;
    private float subMeshEdgeLenght;
    private int areaSize;

    public void CreateGridMeshes(int areaSize)
    {
        foreach (Transform child in transform)
            Destroy(child.gameObject);

        this.areaSize = areaSize;

        int i, j;

        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;

        submeshSize = 0;
        // Keeps the largest divisor of areaSize from 2 to 15. For 100 that is 10, giving 10 x 10
        // sub-meshes of 10 x 10 cells. With no such divisor, as with 17, the size stays 0 and the
        // else branch pauses the editor.
        for (i = 2; i < 16; i++)
        {
            if (areaSize % i == 0)
                submeshSize = i;
        }
        subMeshEdgeLenght = submeshSize * Values.instance.GridSize;
        if (submeshSize != 0)
        {
            GamePhoDebug.Log("Target : " + submeshSize);
            subMeshAxisCount = areaSize / submeshSize;

            gridMeshes = new GridMesh[subMeshAxisCount][];
            for (i = 0; i < subMeshAxisCount; i++)
            {
                gridMeshes[i] = new GridMesh[subMeshAxisCount];
                for (j = 0; j < subMeshAxisCount; j++)
                {
                    GridMesh mesh = Instantiate(meshesPrefab, position, rotation, transform);
                    mesh.CreateGridMesh(new Vector3(j * subMeshEdgeLenght, i * subMeshEdgeLenght, 0), submeshSize, submeshSize, 0);
                    gridMeshes[i][j] = mesh;
                }
            }
        }
        else
        {
            Debug.Break();
        }

    }

    public void ChangeGridColor(int rowIndex, int columnIndex, Color color, int type, float timestamp)
    {
        // The quotient picks the sub-mesh and the remainder picks the local cell. With size 10,
        // cell (23, 7) is local cell (3, 7) of sub-mesh [2][0].
        gridMeshes[rowIndex / submeshSize][columnIndex / submeshSize].ChangeGridColor(rowIndex % submeshSize, columnIndex % submeshSize, (Color32)color, type, timestamp);
    }

    public Color GetGridColor(int rowIndex, int columnIndex)
    {
        return gridMeshes[rowIndex / submeshSize][columnIndex / submeshSize].GetGridColor(rowIndex % submeshSize, columnIndex % submeshSize);
    }

    public Vector3 GetGridPosition(int rowIndex, int columnIndex)
    {
        float gridSize = Values.instance.GridSize;
        // Returns the cell center. Row 2, column 3 at GridSize 1 gives (3.5, 2.5, 0).
        return new Vector3(columnIndex * gridSize + gridSize / 2, rowIndex * gridSize + gridSize / 2, 0);
    }

    public bool GetGridIndexes(Vector3 position, out int rowIndex, out int columnIndex)
    {
        rowIndex = 0;
        columnIndex = 0;

        rowIndex = (int)(position.y / subMeshEdgeLenght);
        columnIndex = (int)(position.x / subMeshEdgeLenght);

        float y = position.y - subMeshEdgeLenght * rowIndex;
        float x = position.x - subMeshEdgeLenght * columnIndex;

        rowIndex = rowIndex * submeshSize;
        columnIndex = columnIndex * submeshSize;

        // Finds the sub-mesh first, then the offset within it. At GridSize 1 and size 10, position
        // (23.4, 7.9) gives column 20 + 3 = 23 and row 7.
        rowIndex = rowIndex + (int)(y / Values.instance.GridSize);
        columnIndex = columnIndex + (int)(x / Values.instance.GridSize);

        // Clamps both indexes into 0 to areaSize - 1, so off-area positions map to the nearest
        // edge cell. The result is always true.
        if (rowIndex < 0)
            rowIndex = 0;
        else if (rowIndex >= areaSize)
            rowIndex = areaSize - 1;
        if (columnIndex < 0)
            columnIndex = 0;
        else if (columnIndex >= areaSize)
            columnIndex = areaSize - 1;
        return true;
    }

}
