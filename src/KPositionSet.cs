/*
 * Records this object's position under its name in a shared static table at start, with later
 * duplicates overwriting earlier ones, then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class KPositionSet : MonoBehaviour {

	public string name;
	public static Dictionary<string, Vector3> positonDict = new Dictionary<string, Vector3>();

	// Use this for initialization
	void Start () {
		if (name.Length > 0)
		{
			if(positonDict.ContainsKey(name)){
				positonDict[name] = transform.position;
			}
			else
			positonDict.Add(name, transform.position);
		}

		Destroy(gameObject);
	}
}
