/*
 * Builds a ring of count sprites spaced evenly on a circle of the given radius, each turned to
 * match its angle. Each sprite gets a looping HOTween fade toward hideAlpha over hideTime, with
 * start delays staggered so the fade travels around the ring. The ring is rebuilt only when
 * prefabs is missing or its length differs from count, and base.Refresh then applies depths.
 */
using UnityEngine;

public class KNGUIIndicator : KNGUIPrefab
{
    public UIAtlas atlas;
    public string spriteName;
    public int count;
    public float radius;
    public float hideAlpha;//隐藏时的透明度
    public float hideTime;//每轮显示时间

    public override void Refresh()
    {
        if (prefabs == null || prefabs.Length != count)
        {
            if (count > 0)
            {
                KNGUIUtils.DestroyChildren(transform);
                
                // Angle step in radians; count 8 gives 45 degrees, about 0.785.
                float angle = 360 * Mathf.Deg2Rad / count;

                prefabs = new KNGUIUtils.PrefabClass[count];
                // Delay step: hideTime 1 with count 8 starts each sprite 0.125 s after the
                // previous one.
                float angleHide = hideTime / count;
                for (int i = 0; i < count; i++)
                {
                    prefabs[i] = new KNGUIUtils.PrefabClass();
                    prefabs[i].widget = NGUITools.AddSprite(gameObject, atlas, spriteName);
                    prefabs[i].widget.MakePixelPerfect();
                    Transform t = prefabs[i].widget.transform;
                    prefabs[i].depth = depth;
                    // Index 0 sits at the top (0, radius); with count 8, index 2 gives value -π/2
                    // and lands at (-radius, 0).
                    float value = -angle * i;
                    t.localPosition = new Vector3(Mathf.Sin(value), Mathf.Cos(value), 0) * radius;
                    t.Rotate(Vector3.back, value * Mathf.Rad2Deg, Space.Self);
                    float delay = angleHide * i;

                    //使用hotween实现tween配置的功能
                    Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
                    parms.Prop("alpha", hideAlpha);
                    parms.Ease(Holoville.HOTween.EaseType.EaseOutQuint);
                    parms.Loops(-1);
                    parms.Delay(delay);
                    Holoville.HOTween.HOTween.To(prefabs[i].widget, hideTime, parms);

                }
            }
        }
        base.Refresh();
    }
}
