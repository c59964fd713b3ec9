/*
 * Speed, lap and slow-down tuning for a roulette dialog, published through Instance each time
 * OnEnable runs.
 */
using UnityEngine;

public class KRouletteDialogCfg : MonoBehaviour
{

    public float speedMax = 3f;
    public float speedInc = 0.05f;
    public float speedDec = 0.2f;
    public float speedMin = 0.2f;
    public int minLaps = 5;
    public int lightChange = 20;
    public float slowDownRotZ = 180f;
    public float endDuration = 0.5f;

    public static KRouletteDialogCfg Instance;
    void OnEnable()
    {
        Instance = this;
    }
}
