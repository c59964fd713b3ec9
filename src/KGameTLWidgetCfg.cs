/*
 * Tuning values for a life bar widget, published through Instance when Awake runs.
 */
using UnityEngine;

public class KGameTLWidgetCfg : MonoBehaviour
{
    public float maxLifeSpriteLength = 550f;
    public GameObject addFont;
    public GameObject minusFont;
    public float maxLife = 1200f;
    public int HPCount = 6;

    public static KGameTLWidgetCfg Instance;

    void Awake()
    {
        Instance = this;
    }
}
