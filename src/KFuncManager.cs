/*
 * Loads every KFunc prefab under the Resources path "Prefabs/System/Function" in Awake and
 * instantiates each one under this object. UseFunctionByName activates the first copy whose
 * funcName matches, and returns false when none does.
 */
using UnityEngine;
using System;

public class KFuncManager : MonoBehaviour
{
	public static KFuncManager Instance;
	
	KFunc[] _functionObjs;

	public bool UseFunctionByName(string funcName)
	{
		KFunc func = Array.Find(_functionObjs, delegate(KFunc f) { return f.funcName == funcName; });
		if(func)
		{
			func.gameObject.SetActive(true);
			return true;
		}
		return false;
	}
	
	void Awake() 
	{
		Instance = this;
		
		_functionObjs = Resources.LoadAll<KFunc>("Prefabs/System/Function");

		for(int indx = 0; indx < _functionObjs.Length; indx++)
		{
			// The array slot is overwritten with the scene instance, so activation acts on the
			// copy rather than the asset.
			_functionObjs[indx] = TransformUtils.Instantiate<KFunc>(_functionObjs[indx], transform);
		}
	}
}
