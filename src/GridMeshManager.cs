/*
 * Splits one square grid into four equal mesh quadrants and routes color reads, color writes and
 * index lookups to the right quadrant. Start sizes the quadrants from the shared Values settings
 * and lays the meshes out 2x2. Rows run along world Y and columns along world X, so meshes[1] sits
 * to the right, meshes[2] above and meshes[3] diagonally.
 */
using UnityEngine;
using SecretIO;

public class GridMeshManager : MonoBehaviour {
	public static GridMeshManager instance = null;

	public GridMesh[] meshes;

	private float meshEdgeLenght;
	private int singleMeshSize;

    /// <summary>
    /// Quadrant order is origin, shifted along X, shifted along Y, shifted along both; the routing
    /// methods depend on this order.
    /// </summary>
    private Vector2[] tileOffsets = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else {
			// Destroy(this) removes only this component and leaves the first instance in place.
			Destroy(this);
		}
	}

	void Start () {
		// Integer division: AreaSize 100 with GridSize 0.5 gives 50 cells and a 25-unit edge,
		// placing meshes at (0,0), (25,0), (0,25) and (25,25).
		singleMeshSize = Values.instance.AreaSize / 2;
		meshEdgeLenght = singleMeshSize * Values.instance.GridSize;

		for (int x = 0; x < tileOffsets.Length; x++) {
			meshes[x].CreateGridMesh(new Vector3(meshEdgeLenght * tileOffsets[x].x,
                                                 meshEdgeLenght * tileOffsets[x].y, 0), singleMeshSize, singleMeshSize, 0);
		}
	}

	public void ChangeGridColor(int rowIndex, int columnIndex, Color color, int type, float timestamp)
	{
        ChangeGridColor(rowIndex, columnIndex, (Color32)color, type, timestamp);
	}

    public void ChangeGridColor(int rowIndex, int columnIndex, Color32 color, int type, float timestamp)
    {
        // Indexes at or past singleMeshSize go to the upper or right quadrant, shifted back to
        // local indexes; with 50, row 70 and column 10 reach meshes[2] as (20,10). Negative
        // indexes match no branch, so nothing changes.
        if (rowIndex >= singleMeshSize)
        {
            if (columnIndex >= singleMeshSize)
            {
                meshes[3].ChangeGridColor(rowIndex - singleMeshSize, columnIndex - singleMeshSize, color, type, timestamp);
            }
            else if (columnIndex < singleMeshSize && columnIndex >= 0)
            {
                meshes[2].ChangeGridColor(rowIndex - singleMeshSize, columnIndex, color, type, timestamp);
            }
        }
        else if (rowIndex < singleMeshSize && rowIndex >= 0)
        {
            if (columnIndex >= singleMeshSize)
            {
                meshes[1].ChangeGridColor(rowIndex, columnIndex - singleMeshSize, color, type, timestamp);
            }
            else if (columnIndex < singleMeshSize && columnIndex >= 0)
            {
                meshes[0].ChangeGridColor(rowIndex, columnIndex, color, type, timestamp);
            }
        }
    }

	public Color GetGridColor(int rowIndex, int columnIndex)
	{
		if (rowIndex >= singleMeshSize) {
			if (columnIndex >= singleMeshSize) {
				return meshes [3].GetGridColor(rowIndex - singleMeshSize, columnIndex - singleMeshSize);
			} else if (columnIndex < singleMeshSize && columnIndex >= 0) {
				return meshes [2].GetGridColor(rowIndex - singleMeshSize, columnIndex);
			}
		} else if (rowIndex < singleMeshSize && rowIndex >= 0) {
			if (columnIndex >= singleMeshSize) {
				return meshes [1].GetGridColor(rowIndex, columnIndex - singleMeshSize);
			} else if (columnIndex < singleMeshSize && columnIndex >= 0) {
				return meshes [0].GetGridColor(rowIndex, columnIndex);
			}
		}

		// Reached only for negative indexes.
		return Color.black;
	}

	public Vector3 GetGridPosition(int rowIndex, int columnIndex)
	{
		float gridSize = Values.instance.GridSize;

        // Returns the cell center: GridSize 2, row 3, column 1 gives (3, 7, 0).
        return rowIndex * Vector3.up * gridSize +
               columnIndex * Vector3.right * gridSize + new Vector3(1, 1, 0) * gridSize / 2;
	}

	public bool GetGridIndexes(Vector3 position, out int rowIndex, out int columnIndex)
	{
		rowIndex = 0;
		columnIndex = 0;

		// The world position reaches the quadrant unchanged and only the returned local indexes
		// are shifted; the method returns true in every case.
		if (position.y >= meshEdgeLenght) {
			if (position.x >= meshEdgeLenght) {
				meshes [3].GetGridIndexes(position, out rowIndex, out columnIndex);

				rowIndex = rowIndex + singleMeshSize;
				columnIndex = columnIndex + singleMeshSize;
			} else if (position.x < meshEdgeLenght) {
				meshes [2].GetGridIndexes(position, out rowIndex, out columnIndex);

				rowIndex = rowIndex + singleMeshSize;
			}
		} else if (position.y < meshEdgeLenght) {
			if (position.x >= meshEdgeLenght) {
				meshes [1].GetGridIndexes(position, out rowIndex, out columnIndex);

				columnIndex = columnIndex + singleMeshSize;
			} else if (position.x < meshEdgeLenght) {
				meshes [0].GetGridIndexes(position, out rowIndex, out columnIndex);
			}
		}

		return true;
	}
}
