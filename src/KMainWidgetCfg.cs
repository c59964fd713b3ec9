/*
 * Placement, scale and transition-timing values for a main screen's player and pet models and a
 * point path, published through the static Instance in Awake.
 */
using UnityEngine;

public class KMainWidgetCfg : MonoBehaviour
{
    public static KMainWidgetCfg Instance;

    public Vector3 rot = new Vector3(0f, 180f, 0f);
    public Vector3 pScale = new Vector3(2.5f, 2.5f, 2.5f);
    public Vector3 petPos = new Vector3(3f, 0.35f, 12f);
    public Vector3 playerPos = new Vector3(0f, 0.35f, 15f);

    public Vector3 pointStartPos = new Vector3(0f, 0f, 0f);
    public Vector3 pointEndPos = new Vector3(0f, 0f, 0f);

    public float playerOffset = 15f;

    public float changeDuration = 1f;

    void Awake()
    {
        Instance = this;
    }
}
