/*
 * Holds lock and unlock colors for level map items and publishes them through Instance on
 * OnEnable.
 */
using UnityEngine;

public class KlevelMapItemCfg : MonoBehaviour
{
    public Color unLockColor;
    public Color lockColor;

    public static KlevelMapItemCfg Instance;
    void OnEnable()
    {
        Instance = this;
    }
}
