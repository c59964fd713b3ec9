/*
 * Empty MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class KDateManager : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
