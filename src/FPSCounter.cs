/*
 * Empty MonoBehaviour, listed in the Add Component menu under Utilities/HUDFPS.
 */
using UnityEngine;

[AddComponentMenu("Utilities/HUDFPS")]
public class FPSCounter : MonoBehaviour{
}
