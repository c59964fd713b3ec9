/*
 * The loading screen's source: while a scene loads, whoever loads it writes loadProgress (0 to 1)
 * and KLoadingWidget shows it as its bar and percent.
 */
using UnityEngine;

public class KLoading : MonoBehaviour
{
	public static KLoading Instance;

	public float loadProgress;

	void OnEnable()
	{
		Instance = this;
	}
}
