/*
 * Builds a flat mesh of square cells, four vertices and two triangles each, and recolors single
 * cells at run time through per-vertex colors, while GridPosition and GridCell hold each cell's
 * logical coordinates, status and owner. CreateGridMesh sizes every array and assigns the mesh, so
 * it has to run before the first LateUpdate or any per-cell call. ChangeGridColor writes a cell's
 * UVs straight to the mesh but changes only the shared colors array, either at once or through
 * coroutines that fade it, and LateUpdate uploads that array every frame. Cell (row, column) maps
 * to vertex slot (row * ColumnCount + column) * 4 throughout.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace SecretIO
{
	#region grid generation

	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class GridMesh : MonoBehaviour
	{
		private int RowCount;
		private int ColumnCount;
		private float GridSize;
		public Color32 DefaultColor;

		// Components
		private MeshFilter meshFilter;
		private Mesh mesh;

		// Generated
		private Vector3[] vertices;
		private int[] triangles;
		private Vector2[] uvs;
		private Color32[] colors;
		/// <summary>
		/// Set per vertex while a fade owns it; a new fade waits while all four vertices of its
		/// cell are still set.
		/// </summary>
		private bool[] colors_dirty;

		/// <summary>
		/// UV corners of three vertical texture strips, split at u 0.33 and 0.66; the type argument
		/// picks one strip.
		/// </summary>
		private Vector2 v2_0_1 = new Vector2(0, 1);
		private Vector2 v2_033_1 = new Vector2(0.33f, 1);

		private Vector2 v2_0_0 = new Vector2(0, 0);
		private Vector2 v2_033_0 = new Vector2(0.33f, 0);
		
		private Vector2 v2_066_1 = new Vector2(0.66f, 1);
		private Vector2 v2_066_0 = new Vector2(0.66f, 0);

		private Vector2 v2_1_1 = new Vector2(1f, 1f);
		private Vector2 v2_1_0 = new Vector2(1f, 0);
		
		public float Width
		{
			get
			{
				return ColumnCount * GridSize;
			}
		}

		public float Height
		{
			get
			{
				return RowCount * GridSize;
			}
		}

		private void Awake()
		{
			GridSize = Values.instance.GridSize;
			meshFilter = GetComponent<MeshFilter>();
		}

		/// <summary>
		/// Uploads colors every frame because the fades change the array in place; mesh exists only
		/// after CreateGridMesh.
		/// </summary>
		private void LateUpdate()
		{
			mesh.colors32 = colors;
		}

		public void CreateGridMesh(Vector3 position, int rowCount, int columnCount, int type /* gradient type */)
		{
			RowCount = rowCount;
			ColumnCount = columnCount;

			transform.position = position;

			Vector3 startPosition = Vector3.zero;
			int cellCount = RowCount * ColumnCount;
			int verticesCount = cellCount * 4;
			int trianglesCount = cellCount * 2 * 3;

			Vector3 up = transform.up * GridSize;
			Vector3 right = transform.right * GridSize;

			// Create the mesh
			mesh = new Mesh();
			vertices = new Vector3[verticesCount];
			triangles = new int[trianglesCount];
			uvs = new Vector2[verticesCount];
			colors = new Color32[verticesCount];
			colors_dirty = new bool[verticesCount];

			for (int i = 0; i < colors_dirty.Length; i++)
				colors_dirty[i] = false;

			// Fill the mesh
			for (int r = 0; r < RowCount; r++)
			{
				for (int c = 0; c < ColumnCount; c++)
				{
					// Cells run row by row: with 10 columns, row 2 column 3 is index 23, vertices
					// 92 to 95 and triangle entries 138 to 143.
					int index = r * ColumnCount + c;
					int vertexIndex = index * 4;
					int triangleIndex = index * 6;

					// set vertices
					Vector3 topLeft = startPosition + ((r + 1) * up) + (c * right);
					Vector3 topRight = startPosition + ((r + 1) * up) + ((c + 1) * right);
					Vector3 bottomLeft = startPosition + (r * up) + (c * right);
					Vector3 bottomRight = startPosition + (r * up) + ((c + 1) * right);

					// Vertex order per cell is top-left, top-right, bottom-left, bottom-right; the
					// triangles and UV assignments depend on it.
					vertices[vertexIndex] = topLeft;
					vertices[vertexIndex + 1] = topRight;
					vertices[vertexIndex + 2] = bottomLeft;
					vertices[vertexIndex + 3] = bottomRight;

					// set triangles
					triangles[triangleIndex] = vertexIndex;
					triangles[triangleIndex + 1] = vertexIndex + 1;
					triangles[triangleIndex + 2] = vertexIndex + 3;

					// With the first triangle this covers the quad; both wind clockwise seen from
					// the front, the side Unity renders.
					triangles[triangleIndex + 3] = vertexIndex;
					triangles[triangleIndex + 4] = vertexIndex + 3;
					triangles[triangleIndex + 5] = vertexIndex + 2;

					// set uvs
					if (type == 0)
					{
						// Type 0 uses the left strip, 1 the middle and 2 the right; any other type
						// leaves the cell's UVs at (0, 0).
						uvs[vertexIndex] = v2_0_1;
						uvs[vertexIndex + 1] = v2_033_1;
						uvs[vertexIndex + 2] = v2_0_0;
						uvs[vertexIndex + 3] = v2_033_0;
					}
					else if (type == 1)
					{
						uvs[vertexIndex] = v2_033_1;
						uvs[vertexIndex + 1] = v2_066_1;
						uvs[vertexIndex + 2] = v2_033_0;
						uvs[vertexIndex + 3] = v2_066_0;
					}
					else if(type == 2)
					{
						uvs[vertexIndex] = v2_066_1;
						uvs[vertexIndex + 1] = v2_1_1;
						uvs[vertexIndex + 2] = v2_066_0;
						uvs[vertexIndex + 3] = v2_1_0;
					}

					// set color
					colors[vertexIndex] = DefaultColor;
					colors[vertexIndex + 1] = DefaultColor;
					colors[vertexIndex + 2] = DefaultColor;
					colors[vertexIndex + 3] = DefaultColor;
				}
			}

			// set components
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uvs;
			mesh.colors32 = colors;
			mesh.MarkDynamic();
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			meshFilter.mesh = mesh;
		}

		#region grid utils

		public void ChangeGridColor(int rowIndex, int columnIndex, Color color, int type, float timestamp)
		{
			ChangeGridColor(rowIndex, columnIndex, (Color32)color, type, timestamp);
		}

		/// <summary>
		/// Changes the strip at once and the color instantly or by a fade; timestamp is on the
		/// Time.realtimeSinceStartup clock, the same one GridCell stamps.
		/// </summary>
		public void ChangeGridColor(int rowIndex, int columnIndex, Color32 color, int type, float timestamp)
		{
			int index = rowIndex * ColumnCount + columnIndex;
			int vertexIndex = index * 4;

			// set uvs
			if (type == 0)
			{
				uvs[vertexIndex] = v2_0_1;
				uvs[vertexIndex + 1] = v2_033_1;
				uvs[vertexIndex + 2] = v2_0_0;
				uvs[vertexIndex + 3] = v2_033_0;
			}
			else if (type == 1)
			{
				uvs[vertexIndex] = v2_033_1;
				uvs[vertexIndex + 1] = v2_066_1;
				uvs[vertexIndex + 2] = v2_033_0;
				uvs[vertexIndex + 3] = v2_066_0;
			}
			else if (type == 2)
			{
				uvs[vertexIndex] = v2_066_1;
				uvs[vertexIndex + 1] = v2_1_1;
				uvs[vertexIndex + 2] = v2_066_0;
				uvs[vertexIndex + 3] = v2_1_0;
			}
			else if (type == 3)
			{
				// Type 3 uses the same strip as type 0 but sets the color without a fade.
				uvs[vertexIndex] = v2_0_1;
				uvs[vertexIndex + 1] = v2_033_1;
				uvs[vertexIndex + 2] = v2_0_0;
				uvs[vertexIndex + 3] = v2_033_0;
			}

			mesh.uv = uvs;
			
            float timeDifference = Time.realtimeSinceStartup - timestamp;
			float coloringTime = UnityEngine.Random.Range(0.2f, 0.4f);
			float verylightColoringTime = UnityEngine.Random.Range(0.1f, 0.2f);

			// Changes older than 0.4 seconds get duration -1, so the fade loop never runs and the
			// cell takes the color after a frame; e.g. timestamp 10.0 at time 10.5 gives 0.5, so
			// no fade.
			if (timeDifference > 0.4f)
			{
				coloringTime = -1f;
				verylightColoringTime = -1f;
			}

			// set colors
			if (type == 0)
				Timing.RunCoroutine(coloring(vertexIndex, vertexIndex + 1, vertexIndex + 2, vertexIndex + 3, color, coloringTime));
			else if (type == 1)
				Timing.RunCoroutine(coloring(vertexIndex, vertexIndex + 1, vertexIndex + 2, vertexIndex + 3, color, verylightColoringTime));
			else
			{
				colors[vertexIndex] = color;
				colors[vertexIndex + 1] = color;
				colors[vertexIndex + 2] = color;
				colors[vertexIndex + 3] = color;
			}
		}

		/// <summary>
		/// Waits, then fades four vertices to color over time seconds. elapsedTime starts between
		/// -0.5 and 0 and Color32.Lerp clamps t below 0, so the start color holds for a random
		/// delay; e.g. time 0.3 starting from -0.2 holds about 0.2 seconds, then fades for 0.3.
		/// Each yield of 0f waits a frame, and the final assignment lands on the exact color before
		/// the flags clear.
		/// </summary>
		private IEnumerator<float> coloring(int i, int j, int k, int l, Color32 color, float time)
		{
			while (colors_dirty[i] && colors_dirty[j] && colors_dirty[k] && colors_dirty[l])
				yield return 0f;
			colors_dirty[i] = true;
			colors_dirty[j] = true;
			colors_dirty[k] = true;
			colors_dirty[l] = true;
			
			Color32 starting_i = colors[i], starting_j = colors[j], starting_k = colors[k], starting_l = colors[l];
			float elapsedTime = UnityEngine.Random.Range(-0.5f, 0f);

			while (elapsedTime < time)
			{
				colors[i] = Color32.Lerp(starting_i, color, (elapsedTime / time));
				colors[j] = Color32.Lerp(starting_j, color, (elapsedTime / time));
				colors[k] = Color32.Lerp(starting_k, color, (elapsedTime / time));
				colors[l] = Color32.Lerp(starting_l, color, (elapsedTime / time));

				elapsedTime += Time.deltaTime;

				yield return 0f;
			}
			yield return 0f;
			colors[i] = color;
			colors[j] = color;
			colors[k] = color;
			colors[l] = color;
			colors_dirty[i] = false;
			colors_dirty[j] = false;
			colors_dirty[k] = false;
			colors_dirty[l] = false;
			yield return 0f;
		}

		/// <summary>
		/// Single-vertex form of the fade above.
		/// </summary>
		private IEnumerator<float> coloring(int i, Color32 color, float time)
		{
			while (colors_dirty[i])
				yield return 0f;
			colors_dirty[i] = true;

			float elapsedTime = UnityEngine.Random.Range(-0.5f, 0f);
			Color32 startingcolor = colors[i];

			while (elapsedTime < time)
			{
				colors[i] = Color32.Lerp(startingcolor, color, (elapsedTime / time));

				elapsedTime += Time.deltaTime;

				yield return 0f;
			}
			yield return 0f;
			colors[i] = color;
			colors_dirty[i] = false;
			yield return 0f;
		}

		/// <summary>
		/// Reads the top-left vertex, which may be partway through a fade.
		/// </summary>
		public Color GetGridColor(int rowIndex, int columnIndex)
		{
			int index = rowIndex * ColumnCount + columnIndex;
			int vertexIndex = index * 4;
			return colors[vertexIndex];
		}

		/// <summary>
		/// Uses the x and y offset from the object's position, ignoring rotation and z. An axis out
		/// of range is clamped to the edge cell and makes the result false; e.g. with GridSize 1
		/// and 10 columns, x 3.7 gives column 3, while x -0.5 gives column 0 and false.
		/// </summary>
		public bool GetGridIndexes(Vector3 position, out int rowIndex, out int columnIndex)
		{
			float x = position.x - transform.position.x;
			float y = position.y - transform.position.y;

			bool isInside = true;

			if (x < 0)
			{
				columnIndex = 0;
				isInside = false;
			}
			else if (x >= Width)
			{
				columnIndex = ColumnCount - 1;
				isInside = false;
			}
			else
			{
				columnIndex = Mathf.FloorToInt(x / GridSize);
			}

			if (y < 0)
			{
				rowIndex = 0;
				isInside = false;
			}
			else if (y >= Height)
			{
				rowIndex = RowCount - 1;
				isInside = false;
			}
			else
			{
				rowIndex = Mathf.FloorToInt(y / GridSize);
			}

			return isInside;
		}

		/// <summary>
		/// Cell center relative to the grid origin, not in world space; e.g. GridSize 1, row 2,
		/// column 3 gives (3.5, 2.5, 0).
		/// </summary>
		public Vector3 GetGridPosition(int rowIndex, int columnIndex)
		{
			return rowIndex * Vector3.up * GridSize + columnIndex * Vector3.right * GridSize + (new Vector3(1, 1, 0) * GridSize) / 2;
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(transform.position + new Vector3(Width / 2, Height / 2, 0), new Vector3(ColumnCount * GridSize, RowCount * GridSize, 0.0001f));
			Gizmos.DrawLine(transform.position, transform.position - transform.forward);
		}

		#endregion
	}

	#endregion

	#region grid logic

	[Serializable]
	public struct GridPosition
	{
		[SerializeField]
		private int x;
		[SerializeField]
		private int y;

		public GridPosition(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X
		{
			get
			{
				return x;
			}

			set
			{
				x = value;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}

			set
			{
				y = value;
			}
		}

		public static GridPosition MaxValue
		{
			get
			{
				return new GridPosition(1000, 1000);
			}
		}

		/// <summary>
		/// Manhattan distance; e.g. (1, 2) and (4, 0) give 3 + 2 = 5.
		/// </summary>
		public static int Distance(GridPosition pos1, GridPosition pos2)
		{
			return Math.Abs(pos1.X - pos2.X) + Math.Abs(pos1.Y - pos2.Y);
		}

		public override string ToString()
		{
			return "x : " + this.x + "  -  y : " + this.y;
		}

		/// <summary>
		/// obj must be a boxed GridPosition, as the unboxing cast throws otherwise.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			GridPosition pos = (GridPosition)obj;
			return this.X == pos.X && this.Y == pos.Y;
		}

		public static GridPosition operator +(GridPosition c1, GridPosition c2)
		{
			return new GridPosition(c1.x + c2.x, c1.y + c2.y);
		}

		public static GridPosition operator -(GridPosition c1, GridPosition c2)
		{
			return new GridPosition(c1.x - c2.x, c1.y - c2.y);
		}
	}

	public class GridCell
	{
		public GridPosition position = new GridPosition(0, 0);
		/// <summary>
		/// CellStatus.Free (500) is the status for an unowned cell, and ResetCell returns to it.
		/// </summary>
		private int cellStatus = (int)SecretIO.CellStatus.Free;
		private int previousCellStatus = (int)SecretIO.CellStatus.Free;

		private int ownerId = -1;
		public List<int> statusActions = new List<int>();

		public bool isColored = false;
		public float timestamp = 0;

		public GridCell()
		{

		}

		public int PreviousCellStatus
		{
			get
			{
				return previousCellStatus;
			}
		}

		public int CellStatus
		{
			get
			{
				return cellStatus;
			}

			// Each assignment, even of the same value, stamps the time, clears isColored and keeps
			// the old status as PreviousCellStatus.
			set
			{
                timestamp = Time.realtimeSinceStartup;
				isColored = false;
				previousCellStatus = cellStatus;
				cellStatus = value;
				// Statuses from Base up to Area carry the owner in their last two digits, e.g. one
				// ending in 07 gives owner 7; Free or -1 clear the owner and other statuses keep
				// the current one.
				if (value >= (int)SecretIO.CellStatus.Base && value < (int)SecretIO.CellStatus.Area)
				{
					ownerId = value % 100;
				}
				else if (value == (int)SecretIO.CellStatus.Free || value == -1)
				{
					ownerId = -1;
				}
			}
		}

		public int OwnerId
		{
			get
			{
				return ownerId;
			}

			set
			{
				ownerId = value;
			}
		}

		/// <summary>
		/// Sets fields directly, bypassing the CellStatus setter, so timestamp returns to 0 and the
		/// previous status is Free as well.
		/// </summary>
		public void ResetCell()
		{
			cellStatus = (int)SecretIO.CellStatus.Free;
			previousCellStatus = (int)SecretIO.CellStatus.Free;
			isColored = false;
			timestamp = 0;
			ownerId = -1;
			statusActions.Clear();
			position.X = 0;
			position.Y = 0;
		}
	}

	#endregion
}
