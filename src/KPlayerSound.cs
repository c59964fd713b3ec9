/*
 * Requires an AudioSource on this object; Start and Update are empty.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class KPlayerSound : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
