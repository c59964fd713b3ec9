/*
 * Holds a distance table and publishes it through Instance in Awake.
 */
using UnityEngine;

public class KDistanceWidgetCfg : MonoBehaviour
{

    public static KDistanceWidgetCfg Instance;
    public int[] distance;

    void Awake()
    {
        Instance = this;
    }

}
