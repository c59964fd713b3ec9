/*
 * Empty behaviour that makes Unity add an AudioSource to its game object.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class KAudioLayer : MonoBehaviour {
	void Start () {
	
	}

	void Update () {

	}
}
