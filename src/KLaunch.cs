/*
 * The launch script, the one object of the launch scene. It builds the objects that each scene
 * holds: a scene is the prefab Scenes/<name>, whose children are the scene's root objects, made in
 * order with their inspector data. The launch scene's own objects (data, shop, saves, sound, UI
 * styles) are kept for the whole run; LoadLevel switches scenes at the start of the next frame,
 * destroying the objects of the last one and building the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KLaunch : MonoBehaviour
{
	public const string ScenePath = "Scenes/";
	public string firstScene = "mainScene";

	static string _pendingScene;

	void Awake()
	{
		_pendingScene = null;
		DontDestroyOnLoad(gameObject);
		foreach (GameObject go in BuildScene("launch"))
		{
			DontDestroyOnLoad(go);
		}
	}

	void Start()
	{
		LoadLevel(firstScene);
	}

	void Update()
	{
		if (_pendingScene != null)
		{
			string sceneName = _pendingScene;
			_pendingScene = null;
			Application.LoadLevel(sceneName);
			BuildScene(sceneName);
		}
	}

	public static void LoadLevel(string sceneName)
	{
		_pendingScene = sceneName;
	}

	public static IEnumerator LoadLevelAsync(string sceneName)
	{
		LoadLevel(sceneName);
		do
		{
			yield return null;
		} while (_pendingScene != null);
	}

	static List<GameObject> BuildScene(string sceneName)
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject scene = Resources.Load(ScenePath + sceneName) as GameObject;
		// copied whole, so references between the scene's objects point at the copies; each object
		// wakes as it becomes a root
		scene.SetActive(false);
		scene = Instantiate(scene) as GameObject;
		foreach (Transform child in scene.transform)
		{
			roots.Add(child.gameObject);
		}
		foreach (GameObject go in roots)
		{
			go.transform.parent = null;
		}
		Destroy(scene);
		return roots;
	}
}
