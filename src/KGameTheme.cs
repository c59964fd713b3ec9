/*
 * Preloads prefabs from three Resources folders into dictionaries keyed by prefab name and serves
 * lookups by name. The global folder loads in OnEnable, while the chapter and section folders load
 * on LoadAsset, so their paths must be set before that call. Lookups search global first, then
 * chapter, then section.
 */
using System.Collections.Generic;

using UnityEngine;


// 打开场景时用于资源预读取, 通过设置 Path 加载指定 Prefab
public class KGameTheme : MonoBehaviour
{
	public static KGameTheme Instance;

	private string _globalPath = "Prefabs/Global";
	private string _chapterPath = "Prefabs/Chapter1";
	private string _sectionPath = "Prefabs/Terrain/Chapter1";
	
	private Dictionary<string, GameObject> _globalGameObjs = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> _chapterGameObjs = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> _sectionGameObjs = new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Null, empty or unchanged values are ignored, and a new path takes effect only at the next
	/// LoadAsset.
	/// </summary>
	public string chapterPath
	{
		set
		{
			if(string.IsNullOrEmpty(value) == false && _chapterPath != value)
				_chapterPath = value;
		}
	}

	public string sectionPath
	{
		get { return _sectionPath; }
		set
		{
		if(string.IsNullOrEmpty(value) == false && _sectionPath != value)
			_sectionPath = value;		
		}
	}

	public void LoadAsset()
	{
		LoadChapter();
		LoadSection();
	}
	
	private void LoadGlobal()
	{
		if(string.IsNullOrEmpty(_globalPath))
            return;

        _globalGameObjs.Clear();
		
		// Names are the keys, so two prefabs with the same name under one folder make Add throw.
		GameObject[] gameObjs = Resources.LoadAll<GameObject>(_globalPath);
		for(int i = 0; i < gameObjs.Length; ++i)
		{
			GameObject gameObj = gameObjs[i];
            _globalGameObjs.Add(gameObj.name, gameObj);
		}
	}

	private void LoadChapter()
	{
		if(string.IsNullOrEmpty(_chapterPath))
			return;

		// Clearing first replaces the previous chapter's prefabs instead of mixing the old and new
		// sets.
		_chapterGameObjs.Clear();
		
		GameObject[] gameObjs = Resources.LoadAll<GameObject>(_chapterPath);
		for(int i = 0; i < gameObjs.Length; ++i)
		{
			GameObject gameObj = gameObjs[i];
			_chapterGameObjs.Add(gameObj.name, gameObj);
		}
	}

	private void LoadSection()
	{
		if(string.IsNullOrEmpty(_sectionPath))
            return;
		_sectionGameObjs.Clear();
		
		GameObject[] gameObjs = Resources.LoadAll<GameObject>(_sectionPath);
		for(int i = 0; i < gameObjs.Length; ++i)
		{
			GameObject gameObj = gameObjs[i];
			_sectionGameObjs.Add(gameObj.name, gameObj);
		}
	}

	/// <summary>
	/// When a name exists in more than one set, the earlier set wins. Returns null when no set has
	/// the name.
	/// </summary>
	private GameObject TryGetPrefab(string prefabKey)
	{
		GameObject prefab = null;
        if (_globalGameObjs.TryGetValue(prefabKey, out prefab))
            return prefab;

        if (_chapterGameObjs.TryGetValue(prefabKey, out prefab))
            return prefab;

        if (_sectionGameObjs.TryGetValue(prefabKey, out prefab))
            return prefab;

		return prefab;
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnEnable()
	{
		LoadGlobal();
	}

	public static GameObject GetPrefabByName(string prefabKey)
	{
		// Unity's bool test on the instance is false once the instance is destroyed, so lookups
		// then return null.
		if (Instance)
			return Instance.TryGetPrefab(prefabKey);

		return null;
	}

	public static bool GetPrefabByName(string prefabKey, out GameObject prefab)
	{
		if (Instance)
			return (prefab = Instance.TryGetPrefab(prefabKey)) != null;

		prefab = null;
		return false;
	}
}
