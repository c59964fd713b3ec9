/*
 * Builds a flat grid mesh in Awake and then animates it every physics step as a sine wave
 * travelling along its length. Vertices are stored row by row along the length, with widthSegments
 * vertices per row. FixedUpdate recomputes every height from the untouched base copy and assigns
 * the whole array back to the mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class MeshCreate : MonoBehaviour
{
	private MeshFilter meshFilter;
	private Mesh mesh;
	private Vector3[] baseVertices;
	
	public int widthSegments = 2;
	public int lengthSegments = 150;
	public float width = 60.0f;
	public float length = 200.0f;
	public float waveSpeed = -0.13f;
	public float waveCount = 57.6f;
	public float waveHeight = 0.3f;
	public float stagger = 0.1f;
	private int x;
	private int y;
	private int xx;
	private int yy;
	private int i;
	private float r;
	private float r2;
	public int totalPoint;
	private Vector3[] resultVertice;
	private int vIndex;
	private int wIndex;
	static Vector3[] firstLine = new Vector3[10];

	void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
		CerateMesh();
	}

	/// <summary>
	/// Both segment counts must be at least 2, because the spacing divides by segments - 1. With
	/// the defaults of 2 by 150 this gives 300 vertices, 149 quads and 894 indices, with columns 60
	/// apart and rows about 1.342 apart. Each quad becomes two triangles, (row, col)(row+1,
	/// col)(row+1, col+1) and (row, col)(row+1, col+1)(row, col+1).
	/// </summary>
	void CerateMesh()
	{
		mesh = new Mesh();
		int wGrid, lGrid;
		float uPercent = 1.0f/(widthSegments-1);
		float uvPercent = 1.0f/(lengthSegments-1);
		float widthGrid = width / (widthSegments-1);
		float lengthGrid = length / (lengthSegments-1);
		int vertSize = widthSegments * lengthSegments;
		int triIndcSize = (widthSegments-1) * (lengthSegments-1) * 2 * 3;
		int triIndex;
		Vector3[] verts = new Vector3[vertSize];
		Vector2[] uvs = new Vector2[vertSize];
		for(lGrid = 0; lGrid < lengthSegments; lGrid++)
		{
			for(wGrid = 0; wGrid < widthSegments; wGrid++)
			{
				// The vertex index is row * widthSegments + column, so row 3, column 1 with 2
				// vertices per row is index 7.
				triIndex = lGrid * widthSegments + wGrid;
				verts[triIndex] = new Vector3(wGrid*widthGrid, 0, lGrid*lengthGrid);
				uvs[triIndex] = new Vector2(wGrid*uPercent, lGrid*uvPercent);
			}
		}
		int[] indcs = new int[triIndcSize];
		triIndex = 0;
		for(lGrid = 0; lGrid < lengthSegments-1; lGrid++)
		{
			for(wGrid = 0; wGrid < widthSegments-1; wGrid++)
			{
				int vertIndc = lGrid * widthSegments + wGrid;
				indcs[triIndex++] = vertIndc;
				vertIndc = (lGrid + 1) * widthSegments + wGrid;
				indcs[triIndex++] = vertIndc;
				vertIndc = (lGrid + 1) * widthSegments + (wGrid+1);
				indcs[triIndex++] = vertIndc;

				vertIndc = lGrid * widthSegments + wGrid;
				indcs[triIndex++] = vertIndc;
				vertIndc = (lGrid + 1) * widthSegments + (wGrid+1);
				indcs[triIndex++] = vertIndc;
				vertIndc = lGrid * widthSegments + (wGrid+1);
				indcs[triIndex++] = vertIndc;
			}
		}
		mesh.vertices = baseVertices = verts;
		mesh.uv = uvs;
		mesh.triangles = indcs;
		meshFilter.mesh = mesh;
		totalPoint = vertSize;
		resultVertice = new Vector3[totalPoint];
	}

	void FixedUpdate()
	{
		r2 = 0;
		// r advances by waveSpeed each step, so the negative default moves the phase backward. r2
		// grows by waveCount at the start of each row, so row n has phase (n + 1) * waveCount, and
		// stagger then offsets the columns within a row.
		r += waveSpeed;
		vIndex = 0;
		for(i=0; i<totalPoint; i++) {
			wIndex = i % widthSegments;
			if(wIndex == 0) {
				r2 += waveCount;
			}
			resultVertice[i] = baseVertices[i];
			// Vertices 0 to 10 are also lowered by (10 - i) * 0.5, so vertex 0 drops by 5 and
			// vertex 10 by 0. With two vertices per row this covers the first six rows.
			if(i <= 10){
				resultVertice[i].y = Mathf.Sin(r + r2 + stagger * wIndex) * waveHeight -(10-i)*0.5f;
			}else{
				resultVertice[i].y = Mathf.Sin(r + r2 + stagger * wIndex) * waveHeight;
			}
		}
		mesh.vertices = resultVertice;
	}
}
