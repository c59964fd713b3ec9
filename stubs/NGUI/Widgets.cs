/*
 * Stand-in for NGUI's widgets and their holders: UIRect, UIWidget, UIBasicSprite, UISprite,
 * UILabel, UITexture, UIPanel, UIRoot, UIAnchor, UIAtlas and UISpriteData. They draw nothing;
 * they keep the values the game sets (text, sprite name, size, depth, colour, alpha ...) in
 * fields Unity serializes, so Instantiate copies them and prefab files can set them by name.
 * Written from the calls in src/.
 */
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    /// <summary>
    /// Where the pivot sits inside the widget: x from 0 (left) to 1 (right), y from 0 (bottom) to 1 (top).
    /// </summary>
    public Vector2 pivotOffset
    {
        get
        {
            switch (mPivot)
            {
                case Pivot.TopLeft: return new Vector2(0f, 1f);
                case Pivot.Top: return new Vector2(0.5f, 1f);
                case Pivot.TopRight: return new Vector2(1f, 1f);
                case Pivot.Left: return new Vector2(0f, 0.5f);
                case Pivot.Right: return new Vector2(1f, 0.5f);
                case Pivot.BottomLeft: return new Vector2(0f, 0f);
                case Pivot.Bottom: return new Vector2(0.5f, 0f);
                case Pivot.BottomRight: return new Vector2(1f, 0f);
                default: return new Vector2(0.5f, 0.5f);
            }
        }
    }

    public int width
    {
        get { return mWidth; }
        // Any value is stored here, zero or negative too, and so is any height below; NGUI's
        // UIWidget raises a width or height below the widget's minimum to that minimum.
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// Sizes the widget to its source picture; a widget without one keeps its size.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }
}

public class UIBasicSprite : UIWidget
{
    /// <summary>
    /// These enums have fewer members than NGUI's, which also has tiled, filled and advanced sprite
    /// types, vertical and radial fill directions, and horizontal, vertical and both-way flips.
    /// </summary>
    public enum Type
    {
        Simple,
        Sliced,
    }

    public enum FillDirection
    {
        Horizontal,
    }

    public enum Flip
    {
        Nothing,
    }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Horizontal;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;
    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected bool mFillCenter = true;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public FillDirection fillDirection
    {
        get { return mFillDirection; }
        set { mFillDirection = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Min(Mathf.Max(value, 0f), 1f); }
    }

    public bool invert
    {
        get { return mInvert; }
        set { mInvert = value; }
    }

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    public bool fillCenter
    {
        get { return mFillCenter; }
        set { mFillCenter = value; }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>
    /// The atlas's entry for this sprite's name, or null without an atlas.
    /// </summary>
    public UISpriteData GetAtlasSprite()
    {
        if (mAtlas == null)
        {
            return null;
        }
        return mAtlas.GetSprite(mSpriteName);
    }

    /// <summary>
    /// Unlike NGUI's UISprite, the sprite type is not checked and the position is not rounded to
    /// whole pixels first. The atlas entries here always have width and height 0, so the size never
    /// changes.
    /// </summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        if (sd != null && sd.width > 0 && sd.height > 0)
        {
            mWidth = sd.width;
            mHeight = sd.height;
        }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public override void MakePixelPerfect()
    {
        if (mTexture != null && mTexture.width > 0 && mTexture.height > 0)
        {
            mWidth = mTexture.width;
            mHeight = mTexture.height;
        }
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    /// <summary>
    /// This enum has no members, so the overflow method can only be 0. NGUI offers shrink, clamp
    /// and resize modes.
    /// </summary>
    public enum Overflow
    {
    }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] FontStyle mFontStyle;
    [SerializeField] bool mApplyGradient = false;
    [SerializeField] Color mGradientTop = new Color(1f, 1f, 1f, 1f);
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = new Color(0f, 0f, 0f, 1f);
    [SerializeField] Vector2 mEffectDistance = new Vector2(1f, 1f);
    [SerializeField] Overflow mOverflow;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] int mSpacingX = 0;
    [SerializeField] int mSpacingY = 0;
    [SerializeField] bool mEncoding = true;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public FontStyle fontStyle
    {
        get { return mFontStyle; }
        set { mFontStyle = value; }
    }

    public bool applyGradient
    {
        get { return mApplyGradient; }
        set { mApplyGradient = value; }
    }

    public Color gradientTop
    {
        get { return mGradientTop; }
        set { mGradientTop = value; }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set { mGradientBottom = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value; }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { mSpacingX = value; }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { mSpacingY = value; }
    }

    public bool supportEncoding
    {
        get { return mEncoding; }
        set { mEncoding = value; }
    }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Min(Mathf.Max(value, 0f), 1f); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// Clip area: x, y its centre, z its width, w its height.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
}

/// <summary>
/// An atlas of sprites. Pictures are absent here, so every sprite name has an entry of size 0.
/// </summary>
public class UIAtlas : MonoBehaviour
{
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        // Any non-empty name gets a new entry, even a name the atlas has no sprite for. NGUI's
        // UIAtlas returns null for such a name.
        UISpriteData sd = new UISpriteData();
        sd.name = name;
        return sd;
    }
}

public class UISpriteData
{
    public string name = "";
    public int width = 0;
    public int height = 0;

    public bool hasBorder
    {
        // This is always false here. In NGUI it is true when any of the sprite's four border
        // values is non-zero.
        get { return false; }
    }
}
