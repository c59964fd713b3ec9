/*
 * Two shared static floats, both starting at 0.
 */
using UnityEngine;

public class KTest : MonoBehaviour {
    public static float detMove = 0;

    public static float upAddition = 0;
}
