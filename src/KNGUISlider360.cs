/*
 * Refresh sets the foreground sprite's fill to value, read as a 0 to 1 fraction; Instance holds
 * the most recently started one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KNGUISlider360 : KNGUIPrefab
{
    public static KNGUISlider360 Instance;
    public UISprite foreground;
    public UISprite background;
    public float value;
    public override void Refresh()
    {
        base.Refresh();
        foreground.fillAmount = value;
    }
    void Update()
    {
    }

    void Start()
    {
        Instance = this;
    }
}
