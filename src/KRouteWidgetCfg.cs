/*
 * Configuration for a route map widget: route points, prefabs, label layout, sprite names and
 * texture lookups by index. Awake publishes Instance and reads checkLimit from the long route
 * prefab, so that prefab must carry a UISlider with a foreground widget.
 */
using UnityEngine;
using System;

public class KRouteWidgetCfg : MonoBehaviour
{
    [Serializable]
    public class Point
    {
        public Vector2 pos;
        public bool isUseless;
        public bool isLong;
        public float angle;
        public string textureName;
    }

    public static KRouteWidgetCfg Instance;
    public int loopLength = 1477;
    public Point[] points;
    public GameObject shortRoutePrefab;
    public GameObject longRoutePrefab;
    public GameObject label;
    public Vector2 labelOffset = new Vector2(0, -40f);
    public int normalLabelStyle;
    public int missionPointCount = 16;
    public int unitRouteCount = 20;
    [HideInInspector]
    public float checkLimit;
    public int mapCompensation = 200;
    public int routeSpeed = 10000;

    [HideInInspector]
    public static int unlockDistance = 0;

    public string completeMission = "238";
    public string uncompleteMission = "237";
    public string lockMission = "269";
    public string normalLabelBg = "245";
    public string specialLabelBg = "246";
    public int specialLabelStyle = 1;
    public string mapBg = "247";

    public int dialogCOffset = 100;
    public int dialogUCOffset = 150;

    void Awake()
    {
        Instance = this;
        checkLimit = longRoutePrefab.GetComponent<UISlider>().foregroundWidget.width;
    }

    /// <summary>
    /// Maps indices 0 to 9 to sprite names; any other value returns an empty string.
    /// </summary>
    public string SetUnLockTexure(int value)
    {
        string textureName = string.Empty;
        switch (value)
        {
            case 0:
                textureName = "308";
                break;
            case 1:
                textureName = "309";
                break;
            case 2:
                textureName = "310";
                break;
            case 3:
                textureName = "311";
                break;
            case 4:
                textureName = "312";
                break;
            case 5:
                textureName = "313";
                break;
            case 6:
                textureName = "314";
                break;
            case 7:
                textureName = "315";
                break;
            case 8:
                textureName = "316";
                break;
            case 9:
                textureName = "238";
                break;
        }
        return textureName;
    }

    /// <summary>
    /// Maps indices 0 to 2 to sprite names; any other value returns an empty string.
    /// </summary>
    public string SetLockTexture(int value)
    {
        string textureName = string.Empty;
        switch (value)
        {
            case 0:
                textureName = "307";
                break;
            case 1:
                textureName = "317";
                break;
            case 2:
                textureName = "237";
                break;
        }
        return textureName;
    }
}
