/*
 * Empty MonoBehaviour base that KBossBigChicken derives from.
 */
using UnityEngine;

public class KIBoss : MonoBehaviour
{
}
