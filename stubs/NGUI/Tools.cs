/*
 * Stand-in for NGUI's helper classes the game calls: NGUITools (AddSprite, CalculateNextDepth)
 * and NGUIText (EncodeColor). Written from the calls in src/.
 */
using System;
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Adds a child object "Sprite" to go carrying a UISprite of that atlas and name, drawn above
    /// go's other widgets.
    /// </summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        int depth = CalculateNextDepth(go);
        GameObject child = new GameObject("Sprite");
        child.layer = go.layer;
        child.transform.parent = go.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        UISprite sprite = child.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        sprite.depth = depth;
        return sprite;
    }

    /// <summary>
    /// One more than the highest depth among the widgets of go and its children; 0 when none.
    /// </summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
        {
            depth = Mathf.Max(depth, w.depth);
        }
        return depth + 1;
    }
}

public static class NGUIText
{
    /// <summary>
    /// The colour as six hex digits "RRGGBB", the form NGUI's [RRGGBB] colour tags take.
    /// </summary>
    public static string EncodeColor(Color c)
    {
        return Hex(c.r) + Hex(c.g) + Hex(c.b);
    }

    private static string Hex(float v)
    {
        int i = (int)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f);
        return i.ToString("X2");
    }
}
