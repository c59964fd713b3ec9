/*
 * In Start, applies the chosen lightmap index and tiling/offset to this object's renderer, if it
 * has one.
 */
using UnityEngine;

public class KLightmapFx : MonoBehaviour {
	public int lightmapIndex;
	/// <summary>
	/// x and y scale the lightmap UVs and z and w offset them; the default means no change.
	/// </summary>
	public Vector4 lightmapTilingOffset = new Vector4(1,1,0,0);
	
	void Start () 
	{
		if(renderer)
		{
			renderer.lightmapIndex = lightmapIndex;
			renderer.lightmapTilingOffset = lightmapTilingOffset;
		}
	}
	
	
	void Update () {
		
	}
}
