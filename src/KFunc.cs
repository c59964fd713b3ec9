/*
 * Base component carrying only a function name string for subclasses.
 */
using UnityEngine;

public class KFunc : MonoBehaviour {
	public string funcName;


}
