/*
 * Animates a mesh as water. Start copies the original vertices. Each FixedUpdate rebuilds every
 * vertex with its original x and z and a y of sin(r + r2 + jitter) * dis. The phase r advances by
 * add1 plus a random amount up to add4, and r2 grows by add2 at every 11th index, starting at
 * index 0.
 */
using UnityEngine;


public class WaterMesh : MonoBehaviour {

	MeshFilter _meshFilter;
	Mesh _mesh;
	public float add1 = 0.1f;
	public float add2 = 0.1f;
	public float add3 = 0.1f;
	public float add4 = 0.1f;
	public float dis = 1.0f;
	Vector3[] _vertices;
	int xx;
	int yy;
	int i;
	public float r;
	public float r2;
	public int totalPoint;

	Vector3[] vertices;
	int vIndex;

	// Use this for initialization
	void Start () {
		_meshFilter = GetComponent<MeshFilter>();
		_mesh = GetComponent<MeshFilter>().mesh;
		_vertices = _mesh.vertices;
		totalPoint = _vertices.Length;
		vertices = new Vector3[totalPoint];
	}
	
	void FixedUpdate () {
		r2 = 0;
		r += add1 + Random.Range( 0.0f , add4 );
		vIndex = 0;
		for( i = 0 ; i < totalPoint ; ++i ){
			if( i % 11 == 0 ){
				r2 += add2 ;
			}
			vertices[i] = _vertices[i];
			vertices[i].y =  Mathf.Sin( r + r2 + Random.Range( 0 , add3 ) ) * dis;
 
		}
		_mesh.vertices = vertices;
	}

}
