/*
 * Moves a mesh's vertices as travelling waves. Awake runs SortMesh once, which stores the mesh's
 * vertices as baseVertices, allocates the output array and sets lengthSegments to the vertex count
 * divided by widthSegments. Each FixedUpdate advances r by waveSpeed. It then sets the y of vertex
 * i + j * lengthSegments to sin(r + (i + 1) * waveCount + j * stagger) * waveHeight, keeping that
 * vertex's x and z.
 */
using UnityEngine;


public class WaveWater : MonoBehaviour {

	public enum VSortMode {
		Y,ZX
	}

	public int widthSegments = 2;
	public int lengthSegments = 2;
	public float waveSpeed = -0.13f;
	public float waveCount = 57.6f;
	public float waveHeight = 0.3f;

	public VSortMode vSortMode;

	
	public float stagger = 0.1f;

	MeshFilter meshFilter;
	Mesh mesh;
	
	Vector3[] baseVertices;

	int xx;
	int yy;
	int i;
	int j;

	
	float r;
	float r2;

	public int totalPoint;

	Vector3[] resultVertice;
	
	
	bool isSorted = false;
	
	int vIndex;

	void Awake () {		
		SortMesh();
	}

	void SortMesh () {

		if ( isSorted ) return;
		
		
		meshFilter = GetComponentInChildren<MeshFilter> ();
		mesh = meshFilter.mesh;		
		Vector3 tVec;
		Vector2 tUv;
		Vector3 tempVec1;
		Vector3 tempVec2;
		Vector3 tempVec3;
		Vector2 tUv1;
		Vector2 tUv2;
		int id;
		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		int[] tris = mesh.triangles;
		totalPoint = mesh.vertices.Length;
		for (int index1 = totalPoint; index1-->0;){
			tempVec1 = verts[index1];
			tUv1 = uvs[index1];
			for (int index2 = index1; index2-->0;) {
				tempVec2 = verts[index2];
				tUv2 = uvs[index2];
				// In ZX mode, x is multiplied by 100000 so it outweighs z, and z only decides
				// between vertices with equal x.
				if ((vSortMode==VSortMode.Y&&tempVec1.y < tempVec2.y)|| (vSortMode==VSortMode.ZX&& tempVec1.z + tempVec1.x *100000 < tempVec2.z+ tempVec2.x*100000)) {
					tVec = tempVec2;
					tempVec2 = tempVec1;
					tempVec1 = tVec;
					tUv = tUv2;
					tUv2 = tUv1;
					tUv1 = tUv;
					verts[index1] = tempVec1;
					verts[index2] = tempVec2;
					uvs[index1] = tUv1;
					uvs[index2] = tUv2;

					for (int index3 = tris.Length;index3-- > 0;) {
						id = tris[index3];
						if (id == index1) {
							tris[index3] = index2;
						}else if (id == index2) {
							tris[index3] = index1;
						}
					}
						
				}
			}
			tempVec1.y = 0;
		}
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
		baseVertices = mesh.vertices;
		
		resultVertice = new Vector3[totalPoint];		
		// For 100 vertices and widthSegments 2, lengthSegments becomes 50, and FixedUpdate covers
		// indices 0 to 99.
		lengthSegments = totalPoint / widthSegments;
		isSorted = (totalPoint > 0);
	}

	void FixedUpdate () {
		r2 = 0;
		r += waveSpeed;
		for (i = 0; i < lengthSegments; ++i) {
			
			r2 += waveCount;
			for (j = 0; j < widthSegments; ++j) { 			
				vIndex = i + j * lengthSegments;
				resultVertice[vIndex] = baseVertices[vIndex];
				resultVertice[vIndex].y = Mathf.Sin (r  + r2 + j * stagger) * waveHeight;
				
			}			
		}
		mesh.vertices = resultVertice;
	}

}
