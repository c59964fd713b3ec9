/*
 * Reads a mesh's vertices through an editor context-menu action, sorts them into the points list,
 * and draws them as gizmos so their order can be checked in the scene.
 */
using UnityEngine;
using System;

public class KTrackParamsMesh : MonoBehaviour {
	
	public enum SortType
	{
		XZ,
		ZX
	}
	
	public SortType sortType = SortType.XZ;
	
	public Mesh generateMesh;
	
	public Vector3[] points;
	
	/// <summary>
	/// Sorts by x then z for XZ, or by z then x for ZX, so points run along the track's main axis.
	/// </summary>
	[ContextMenu("Save")]
	void SavePoints()
	{
		var verts = generateMesh.vertices;
		if (sortType == SortType.XZ)
		{
			Array.Sort(verts,
			(p1, p2) => {
				if (p1.x != p2.x)
				{
					if (p1.x > p2.x)
						return 1;
					else
						return -1;
				}
				else
				{
					return p1.z.CompareTo(p2.z);
				}
			}
			);
			
		}
		else
		{
			Array.Sort(verts,
			(p1, p2) => {
				if (p1.z != p2.z)
				{
					if (p1.z > p2.z)
						return 1;
					else
						return -1;
				}
				else
				{
					return p1.x.CompareTo(p2.x);
				}
			}
			);
		}		
		
		points = verts;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		var theEnd = points.Length;
		for (int i = 0; i < theEnd; i++) {
			// The radius grows 0.01 per index, so point 0 is drawn at 0.1 and point 10 at 0.2,
			// which shows the order.
			Gizmos.DrawWireSphere(points[i], 0.1f + i * 0.01f);
		}
	}
}
