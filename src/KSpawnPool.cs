/*
 * Keeps one pool per prefab so scene objects are reused instead of being created and destroyed
 * each time. The static methods forward to the single component that Awake stores in Instance.
 * That component maps each prefab to a SpawnTable, which hands out hidden, deactivated instances
 * or instantiates new ones. Every spawned instance is also tracked in a SpawnObject that records
 * its table and whether it is in use, so despawn, despawn-all and replace can find the owning pool
 * from the instance alone. Despawning only queues an instance, and LateUpdate later moves queued
 * instances out of the active lists in one pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class KSpawnPool : MonoBehaviour {

	/// <summary>
	/// Holds the instances of one prefab in three groups: active (handed out), despawned this
	/// frame, and inactive (ready for reuse). An instance stays in the active list after Despawn
	/// until Update moves it, so activeCount still counts queued instances until the next flush.
	/// </summary>
	public sealed class SpawnTable
	{
		/// <summary>
		/// Only the initial capacity of each collection, since List and Stack grow past it;
		/// KSpawner also uses it as its per-frame spawn cap.
		/// </summary>
		public const int MaxCount = 16;
		
		GameObject				_prefab;
		List<GameObject>		_activeObjs		= new List<GameObject>(MaxCount);
		Stack<GameObject>		_despawnObjs	= new Stack<GameObject>(MaxCount);
		Stack<GameObject>		_inactiveObjs	= new Stack<GameObject>(MaxCount);
		
		public GameObject prefab
		{
			get { return _prefab; }
		}
		
		public int activeCount
		{
			get { return _activeObjs.Count; }
		}
		
		public int despawnCount
		{
			get { return _despawnObjs.Count; }
		}
		
		public int inactiveCount
		{
			get { return _inactiveObjs.Count; }
		}

		public List<GameObject> activeObjects
		{
			get { return _activeObjs; }
		}

		public SpawnTable(GameObject prefab)
		{
			_prefab = prefab;
		}
		
		GameObject CreateNewObj()
		{
			return Instantiate(_prefab) as GameObject;
		}

		GameObject CreateNewObj(Vector3 position, Quaternion rotation)
		{
			return Instantiate(_prefab, position, rotation) as GameObject;
		}

		/// <summary>
		/// Sets the parent first because the local position and rotation that follow are relative
		/// to it.
		/// </summary>
		GameObject CreateNewObj(Transform parent, Vector3 localPosition, Quaternion localRotation)
		{
			GameObject obj		= Instantiate(_prefab) as GameObject;
			obj.transform.parent		= parent;
			obj.transform.localPosition = localPosition;
			obj.transform.localRotation = localRotation;
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// Prefers instances queued this frame over flushed inactive ones, and returns null when
		/// both are empty so the caller instantiates a new one.
		/// </summary>
		GameObject AnyInactiveObj()
		{
			if (_despawnObjs.Count > 0)
			{
				GameObject queued = _despawnObjs.Pop();
				_activeObjs.Remove(queued);
				return queued;
			}
			return _inactiveObjs.Count > 0 ? _inactiveObjs.Pop() : null;
		}
		
		/// <summary>
		/// Creates only the shortfall: with count 10, 2 active and 3 inactive, it makes 5 hidden,
		/// deactivated instances. A count at or below the current total creates nothing, and
		/// instances queued for despawn are not counted.
		/// </summary>
		public void PreSpawn(int count)
		{
			int iSpawn = count - _activeObjs.Count - _inactiveObjs.Count;
            for (; iSpawn > 0; iSpawn--)
            {
                GameObject obj = CreateNewObj();
                obj.hideFlags = HideFlags.HideInHierarchy;
                obj.SetActive(false);
                _inactiveObjs.Push(obj);
            }
		}

		public GameObject Spawn(Vector3 position, Quaternion rotation)
		{
			GameObject obj	= AnyInactiveObj();
			if (obj == null)
			{
				obj	= CreateNewObj(position, rotation);
			}
			else
			{
				// The transform is set before SetActive, so a reused instance is enabled already
				// in its new place.
				obj.transform.position	= position;
				obj.transform.rotation	= rotation;
				// Clears the HideInHierarchy flag left by PreSpawn or Despawn, so the instance
				// shows in the hierarchy again.
				obj.hideFlags			= 0; // HideFlags.None;
				obj.SetActive(true);
			}
            _activeObjs.Add(obj);
			return obj;
		}
		
		public GameObject Spawn(Transform parent, Vector3 localPosition, Quaternion localRotation)
		{
			GameObject obj		= AnyInactiveObj();
			if (obj == null)
			{
				obj	= CreateNewObj(parent, localPosition, localRotation);
			}
			else
			{
				obj.transform.parent		= parent;
				obj.transform.localPosition = localPosition;
				obj.transform.localRotation = localRotation;
				obj.hideFlags				= 0; // HideFlags.None;
				obj.SetActive(true);
			}
            _activeObjs.Add(obj);
			return obj;
		}
		
		/// <summary>
		/// Returns early for null and for instances already queued or inactive, so a second despawn
		/// of the same instance does nothing. Unparenting moves the instance to the scene root, out
		/// of whatever hierarchy held it.
		/// </summary>
		public void Despawn(GameObject gameObj)
		{
			if (gameObj == null || _despawnObjs.Contains(gameObj) || _inactiveObjs.Contains(gameObj))
				return ;
			gameObj.SetActive(false);
			gameObj.transform.parent	= null;
		    gameObj.hideFlags			= HideFlags.HideInHierarchy;
			_despawnObjs.Push(gameObj);
		}

		/// <summary>
		/// Called by the pool's LateUpdate; moves every queued instance out of the active list and
		/// onto the inactive stack.
		/// </summary>
		public void Update()
		{
			while (_despawnObjs.Count > 0)
			{
				GameObject obj = _despawnObjs.Pop();
                _activeObjs.Remove(obj);
	            _inactiveObjs.Push(obj);
			}
		}
		
		public override string ToString()
		{
			// Gives the prefab name and the total across the three groups, so 3 active, 1 queued
			// and 2 inactive give the name and 6. It falls back to the base text when the prefab
			// is missing or destroyed.
			return _prefab? _prefab.name + " " + (activeCount + despawnCount + inactiveCount) : base.ToString();
		}
	}

    /// <summary>
    /// Per-instance record kept in the pool's dictionary and keyed by the instance, linking it to
    /// the table that owns it. When the same instance is spawned again, Set reuses the record.
    /// </summary>
    public sealed class SpawnObject
    {
        bool        _inUse;
        GameObject  _instance;
        SpawnTable  _spawnTable;

        public bool inUse
        {
            get { return _inUse; }
            set { _inUse = value; }
        }

        public GameObject instance
        {
            get { return _instance; }
        }

        public SpawnTable spawnTable
        {
            get { return _spawnTable; }
        }

        public SpawnObject(bool inUse, GameObject instance, SpawnTable spawnTable)
        {
            _inUse          = inUse;
            _instance       = instance;
            _spawnTable     = spawnTable;
        }

        /// <summary>
        /// Marks the record unused and queues the instance in its table; the move to inactive waits
        /// for the next flush.
        /// </summary>
        public void Despawn()
        {
            _inUse = false;
            _spawnTable.Despawn(_instance);
        }

        public void Set(bool inUse, GameObject instance, SpawnTable spawnTable)
        {
            _inUse      = inUse;
            _instance   = instance;
            _spawnTable = spawnTable;
        }
    }

    /// <summary>
    /// Inspector entry giving how many instances of prefab OnEnable pre-creates.
    /// </summary>
    [System.Serializable]
    public sealed class PreSpawnParams
    {
        public int count;
        public GameObject prefab;
    }

	public PreSpawnParams[]											preSpawnParams;
	/// <summary>
	/// Awake overwrites this unconditionally, so the component that awoke last is the one used.
	/// </summary>
	public static KSpawnPool										Instance;	// static pool instance

    /// <summary>
    /// Every table ever created, including ones swapped out by Replace, so LateUpdate keeps
    /// flushing them all.
    /// </summary>
    List<SpawnTable>                                                _allSpawnTable          = new List<SpawnTable>();
	/// <summary>
	/// Maps a prefab key to the table currently serving it; after Replace, the key's table holds a
	/// different prefab.
	/// </summary>
	Dictionary<GameObject, SpawnTable>								_spawnTables			= new Dictionary<GameObject, SpawnTable>();		// all spawn table
    /// <summary>
    /// Tables swapped out by Replace, keyed by the prefab they hold, so Revert or a later Replace
    /// can take them back without creating new instances.
    /// </summary>
    Dictionary<GameObject, SpawnTable>                              _disusedSpawnTables     = new Dictionary<GameObject, SpawnTable>();     // used to replace
    public List<SpawnTable>                                         allSpawnTable
    {
        get { return _allSpawnTable; }
    }

    /// <summary>
    /// Entries are never removed, so a record survives despawn and is reused on respawn.
    /// </summary>
    Dictionary<GameObject, SpawnObject>                             _spawnObjects           = new Dictionary<GameObject, SpawnObject>();    // all spawned object

	bool															_needUpdate;										// the pool did spawn/despawn last frame

    // public static functions

    public static SpawnTable GetTable(GameObject prefab)            { return Instance && prefab? Instance.GetOrCreateTable(prefab) : null; }

    /// <summary>
    /// Each static entry point returns null or does nothing when there is no pool component, or
    /// when the argument is null or destroyed under Unity's object truth test.
    /// </summary>
    public static GameObject Spawn(GameObject prefab)               { return Instance? Instance.DoSpawn(prefab, Vector3.zero, Quaternion.identity) : null; }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
                                                                    { return Instance? Instance.DoSpawn(prefab, position, rotation) : null; }

    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
                                                                    { return Instance? Instance.DoSpawn(prefab, parent, position, rotation) : null; }

    public static void Despawn(GameObject obj)                      { if (Instance && obj) Instance.DoDespawn(obj); }

    /// <summary>
    /// Spawns the component's GameObject and returns the same component type from the instance. It
    /// returns null when there is no pool or the instance lacks T.
    /// </summary>
    public static T Spawn<T>(T prefab) where T : Component
    {
        if (Instance && prefab)
        {
            GameObject obj  = Instance.DoSpawn(prefab.gameObject, Vector3.zero, Quaternion.identity);
            if (obj)
                return obj.GetComponent<T>();
        }
        return default(T);
    }

    public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        if (Instance && prefab)
        {
            GameObject obj = Instance.DoSpawn(prefab.gameObject, position, rotation);
            if (obj)
                return obj.GetComponent<T>();
        }
        return default(T);
    }

    public static void Despawn<T>(T obj) where T : Component                        { if (Instance && obj) Instance.DoDespawn(obj.gameObject); }

    public static void DespawnTable(SpawnTable spawnTable)          { if (Instance) Instance.DoDespawnTable(spawnTable); }

    public static void DespawnAll()                                 { if (Instance) Instance.DoDespawnAll(); }

    /// <summary>
    /// Later spawns of prefab come from otherPrefab's table until Revert.
    /// </summary>
    public static void Replace(GameObject prefab, GameObject otherPrefab)
                                                                    { if (Instance && prefab) Instance.DoReplace(prefab, otherPrefab); }

    /// <summary>
    /// Passing the prefab as its own replacement makes DoReplace find the swapped-in table, despawn
    /// its instances and take the original table back out of the disused set.
    /// </summary>
    public static void Revert(GameObject prefab)                    { if (Instance && prefab) Instance.DoReplace(prefab, prefab); }

    public int GetActiveCount(GameObject prefab)
    {
        SpawnTable table;
        return _spawnTables.TryGetValue(prefab, out table)? table.activeCount : 0;
    }

    /// <summary>
    /// Returns null for instances the pool never spawned.
    /// </summary>
    public SpawnObject GetSpawnObject(GameObject obj)
    {
        SpawnObject so;
        _spawnObjects.TryGetValue(obj, out so);
        return so;
    }

    #region private functions

	/// <summary>
	/// Creates the table on first use and registers it in both the lookup and the flush list.
	/// </summary>
	private SpawnTable GetOrCreateTable(GameObject prefab)
	{
        SpawnTable table;
		if (!_spawnTables.TryGetValue(prefab, out table))
		{
			table = new SpawnTable(prefab);
			_spawnTables[prefab] = table;
            _allSpawnTable.Add(table);
		}
		return table;
	}
	
	private void DoPreSpawn(GameObject prefab, int count)
	{
		GetOrCreateTable(prefab).PreSpawn(count);
		_needUpdate = true;
	}
	
	/// <summary>
	/// Records or refreshes the instance's SpawnObject, then flags the frame so LateUpdate flushes.
	/// </summary>
	private GameObject DoSpawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		SpawnTable table		= GetOrCreateTable(prefab);
		GameObject obj			= table.Spawn(position, rotation);
        SpawnObject so;
        if (_spawnObjects.TryGetValue(obj, out so))
        {
            so.Set(true, obj, table);
        }
        else
        {
            so = new SpawnObject(true, obj, table);
            _spawnObjects.Add(obj, so);
        }
		_needUpdate             = true;
        return obj;
	}
	
	private GameObject DoSpawn(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
	{
		SpawnTable table        = GetOrCreateTable(prefab);
		GameObject obj			= table.Spawn(parent, localPosition, localRotation);
        SpawnObject so;
        if (_spawnObjects.TryGetValue(obj, out so))
        {
            so.Set(true, obj, table);
        }
        else
        {
            so = new SpawnObject(true, obj, table);
            _spawnObjects.Add(obj, so);
        }
		_needUpdate				= true;
        return obj;
	}
	
	/// <summary>
	/// An instance with no record, or whose record has no table, is destroyed instead of pooled.
	/// </summary>
	private void DoDespawn(GameObject gameObj)
	{
        SpawnObject so;
        if (_spawnObjects.TryGetValue(gameObj, out so))
        {
            SpawnTable table    = so.spawnTable;
            if (table != null)
            {
                so.inUse        = false;
                table.Despawn(gameObj);
                _needUpdate     = true;
                return ;
            }
        }
        gameObj.transform.parent = null;
        Destroy(gameObj);
	}
	
	private void DoDespawnTable(SpawnTable spawnTable)
	{
        // Only in-use records are despawned, through SpawnObject.Despawn, which clears the flag
        // and queues the instance.
        foreach (var pair in _spawnObjects)
        {
            SpawnObject so  = pair.Value;
            if (so.spawnTable == spawnTable && so.inUse)
            {
                so.Despawn();
            }
        }
		_needUpdate         = true;
	}

    /// <summary>
    /// Queues every recorded instance whatever its in-use flag, since the table's Despawn ignores
    /// ones already queued or inactive.
    /// </summary>
    private void DoDespawnAll()
    {
        foreach (var pair in _spawnObjects)
        {
            SpawnObject so  = pair.Value;
            if (so.spawnTable != null)
            {
                so.inUse    = false;
                so.spawnTable.Despawn(pair.Key);
            }
        }
        _needUpdate         = true;
    }

	/// <summary>
	/// Swaps the table serving prefab. Replace(A, B) despawns A's instances and, unless B's table
	/// is parked, creates one pre-filled to A's activeCount + inactiveCount. With 3 active and 2
	/// inactive that is 5, because queued instances still count as active until the flush. A's
	/// table is then parked under A and key A points at B's table.
	/// </summary>
	private void DoReplace(GameObject prefab, GameObject newPrefab)
	{
        SpawnTable table;
        if (!_spawnTables.TryGetValue(prefab, out table))
        {
            Debug.LogError("Does not exist to replace: " + prefab.name + " with: " + newPrefab.name);
            return ;
        }
        // Returns early when the key already maps to a table for newPrefab, so a repeated Replace,
        // or a Revert of a prefab never replaced, does nothing.
        if (table.prefab == newPrefab)
            return;

        // despawn table
        foreach (var pair in _spawnObjects)
        {
            SpawnObject so = pair.Value;
            if (so.spawnTable == table)
            {
                so.inUse = false;
                table.Despawn(pair.Key);
            }
        }
		
        // get new pool
        SpawnTable newTable;
        // A table parked by an earlier swap is reused as it is, without pre-spawning.
        if (_disusedSpawnTables.TryGetValue(newPrefab, out newTable))
        {
            _disusedSpawnTables.Remove(newPrefab);
        }
        else
        {
            newTable = new SpawnTable(newPrefab);
            // Added to the flush list but not to _spawnTables under its own prefab, so spawning
            // newPrefab directly goes through a separate table.
            _allSpawnTable.Add(newTable);
            newTable.PreSpawn(table.activeCount + table.inactiveCount);
        }

        // replace pool
        _disusedSpawnTables[table.prefab]   = table;
        _spawnTables[prefab]                = newTable;
        _needUpdate                         = true;
	}

    #endregion

    #region unity functions

	void Awake()
    {
        Instance = this;
    }

	void OnEnable()
	{
		// PreSpawn tops up only the shortfall, so re-enabling the component does not create
		// duplicates.
		foreach (PreSpawnParams param in preSpawnParams)
		{
			DoPreSpawn(param.prefab, param.count);
		}
        _needUpdate     = true;
	}
	
	void OnDisable()
	{
	}

	/// <summary>
	/// Runs after every Update of the frame, so all instances despawned during the frame leave the
	/// active lists together. Frames without spawn or despawn activity skip the pass.
	/// </summary>
	void LateUpdate()
	{
		if (_needUpdate)
		{
            foreach (var table in _allSpawnTable)
            {
                table.Update();
            }
            _needUpdate     = false;
		}
	}

    #endregion
}
