/*
 * Places level objects along one axis as the player moves. Start turns the per-prefab position
 * lists into one array sorted on the chosen axis, and Update moves two cursors forward through it.
 * The spawning cursor instantiates entries that fall below the player's coordinate plus
 * spawningOffset. The culling cursor destroys entries that fall below the coordinate minus
 * cullingOffset. Both cursors only advance, so an entry is never created again once passed.
 */
using UnityEngine;

public class KSpawner : MonoBehaviour
{
	[System.Serializable]
	public class SpawnParams
	{
		public string			  				prefabKey;	// the key of prefab
		public Vector3[]							positions;	// all positions
		public Vector3[]							rotations;	// all rotations
	}

    public enum SortKey : int
    {
        X = 0,
        Y = 1,
        Z = 2,
    }

    public int					                cullingOffset       = 20;
    public int					                spawningOffset      = 10;
    public SortKey                              sortKey             = SortKey.Y;
	public SpawnParams[]		                spawnParamsArray;									// all spawn params grouped by prefab
	
    int                                         _cullingIndex;
    int                                         _spawningIndex;
	int											_spawnInfoLength;									// total count
	SpawnInfo[]									_spawnInfos;										// all spawn info sorted by the sort key axis

    /// <summary>
    /// Vector3's indexer reads x, y or z for the indices 0, 1 and 2.
    /// </summary>
    float GetKey(Vector3 keyParent)
    {
        return keyParent[(int)sortKey];
    }

	/// <summary>
	/// Stops at the first entry not yet behind left or not yet spawned, so culling never
	/// passes the spawning cursor.
	/// </summary>
	void UpdateCulling(float left, float right)
	{
		while (_cullingIndex < _spawnInfoLength)
		{
			SpawnInfo info = _spawnInfos[_cullingIndex];
			if (GetKey(info.position) < left && _cullingIndex < _spawningIndex)
			{
				if (info.gameObject)
					Destroy(info.gameObject);
				info.gameObject = null;
				_cullingIndex++;
			}
			else
			{
				break;
			}
		}
	}

	void UpdateSpawning(float left, float right)
	{
		// Creates at most MaxCount (16) instances per frame, so a dense stretch of entries is
		// spread over several frames.
		for (int i = 0; i < KSpawnPool.SpawnTable.MaxCount && _spawningIndex < _spawnInfoLength; i++)
		{
			SpawnInfo info = _spawnInfos[_spawningIndex];
			if (GetKey(info.position) < right && !info.gameObject)
			{
                GameObject gameObj          = Instantiate(info.gamePrefab) as GameObject;
				gameObj.transform.parent	= transform;
				gameObj.transform.localPosition = info.position;
				gameObj.transform.localRotation	= Quaternion.Euler(info.rotation);
				info.gameObject				= gameObj;
				_spawningIndex++;
			}
			else
			{
				break;
			}
		}
	}

	void Start()
	{
		if (_spawnInfos == null)
		{
			// count of total spawn
			_spawnInfoLength		= 0;
			// Sizes the array for every listed position first; it is trimmed later to the entries
			// whose prefab key resolved.
			for (int i = 0; i < spawnParamsArray.Length; i++)
			{
				_spawnInfoLength   += spawnParamsArray[i].positions.Length;
			}
			
			_spawnInfos			    = new SpawnInfo[_spawnInfoLength];
			int spawnI				= 0;
			int index				= 0;
			for (; spawnI < spawnParamsArray.Length; spawnI++)
			{
				SpawnParams spawnParams	= spawnParamsArray[spawnI];
                GameObject prefab;
                if (KGameTheme.GetPrefabByName(spawnParams.prefabKey, out prefab))
                {
                    for (int i = 0; i < spawnParams.positions.Length; i++)
                    {
                        // When rotations is missing or shorter than positions, the remaining
                        // positions get zero Euler angles.
                        _spawnInfos[index++] = new SpawnInfo{ gamePrefab = prefab, 
                                                              position = spawnParams.positions[i],
                                                              rotation = spawnParams.rotations != null && spawnParams.rotations.Length > i ? 
                                                              spawnParams.rotations[i] : Vector3.zero};
                    }
                }
			}

			// drop the slots of prefabs that were not found
			System.Array.Resize(ref _spawnInfos, index);
			_spawnInfoLength		= index;

            int k = (int)sortKey;
			System.Array.Sort(_spawnInfos, (s1, s2) => s1.position[k].CompareTo(s2.position[k]));
		}
	}

	void Update()
	{
        if (!KPlayer.Instance)
            return ;
        
		// With the default offsets, a player at 100 on the axis spawns entries below 110 and
		// destroys entries below 80.
		float                               key         = GetKey(KPlayer.Instance._transform.position);
		float								cullingDist	= key - cullingOffset;
        float                               spawningDist = key + spawningOffset;
        UpdateCulling(cullingDist, spawningDist);
        UpdateSpawning(cullingDist, spawningDist);
	}

	/// <summary>
	/// A class rather than a struct, so setting gameObject on the local variable in the update
	/// loops changes the array entry itself.
	/// </summary>
	class SpawnInfo
	{
		public GameObject					gamePrefab;
		public GameObject					gameObject;
		public Vector3						position;
		public Vector3						rotation;
	}
}
