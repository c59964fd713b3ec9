/*
 * At Start, stores the first Animation found on this object or its children, replacing any value
 * set in the inspector.
 */
using UnityEngine;

public class KWing : MonoBehaviour
{
    public Animation wingAnim;

    void Start()
    {
        wingAnim = gameObject.GetComponentInChildren<Animation>();
    }
}
