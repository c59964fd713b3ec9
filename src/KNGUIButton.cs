/*
 * Styles an NGUI sprite button from a shared style table according to its state, and plays that
 * state's configured tween. Changing the state re-runs Refresh. Refresh reads the style at
 * styleIndex from KNGUIUtils.Instance, swaps the sprite and the label style, sizes the sprite and
 * then the label, and starts the state's animation by name. Leaving hover returns to Normal and a
 * click sets Pressed, and Disabled blocks both.
 */
using UnityEngine;
using Holoville.HOTween;

public class KNGUIButton : KNGUIPrefab
{
    public enum State
    {
        Normal,
        Pressed,
        Disabled,
    }

    public int styleIndex;
    public UISprite sprite;    
    public KNGUILabel label;

    private State _mState;
    /// <summary>
    /// The setter refreshes only on an actual change, so assigning the current state does nothing.
    /// </summary>
    public State state
    {
        get { return _mState; }
        set
        {
            if (_mState != value)
            {
                _mState = value;
                Refresh();
            }
        }
    }

    public override void Refresh()
    {
        base.Refresh();


        if (sprite != null)
        {
            KNGUIUtils.ButtonStyle buttonStyle = KNGUIUtils.Instance.buttonSytleArr[styleIndex];
            sprite.atlas = buttonStyle.atlas;

            // Tweens on the transform are killed first because KAnimationEffect will not start a
            // new animation while any tween targets it.
            HOTween.Kill(gameObject.transform);
            switch (_mState)
            {
                case State.Normal:
                    {
                        sprite.spriteName = buttonStyle.normalSpriteName;
                        if (label != null)
                        {
                            label.styleIndex = buttonStyle.normalLabelStyle;
                        }
                        // Runs only in play mode, so refreshing in the editor changes the looks
                        // without starting tweens. Disabled starts no animation.
                        if (Application.isPlaying) KAnimationEffectConfig.Instance.StartAnimationByName(buttonStyle.normalAnim, this.gameObject.transform);
                    }
                    break;
                case State.Pressed:
                    {
                        sprite.spriteName = buttonStyle.pressedSpriteName;
                        if (label != null)
                        {
                            label.styleIndex = buttonStyle.normalLabelStyle;
                        }
                        if (Application.isPlaying) KAnimationEffectConfig.Instance.StartAnimationByName(buttonStyle.pressedAnim, this.gameObject.transform);
                    }
                    break;
                case State.Disabled:
                    {
                        sprite.spriteName = buttonStyle.disabledSpriteName;
                        if (label != null)
                        {
                            label.styleIndex = buttonStyle.disabledLabelStyle;
                        }
                    }
                    break;
            }
            sprite.flip = buttonStyle.flip;
            // The size comes either from the sprite's native pixels or from the style's width and
            // height. It must be set before the label below copies it.
            if (buttonStyle.pixelPerfect)
            {
                sprite.MakePixelPerfect();
            }
            else
            {
                sprite.width = buttonStyle.width;
                sprite.height = buttonStyle.height;
            }


            if (label != null)
            {
                label.label.width = sprite.width;
                label.label.height = sprite.height;
                label.transform.localPosition = buttonStyle.labelPosition;
            }
            else
            {
                // A missing label is only looked up here, so its size and position are applied on
                // the next Refresh.
                label = GetComponentInChildren<KNGUILabel>();
            }


            sprite.type = buttonStyle.spriteType;
            sprite.fillCenter = buttonStyle.fillCenter;
            sprite.fillDirection = buttonStyle.fillDir;
            sprite.fillAmount = buttonStyle.fillAmount;
            sprite.invert = buttonStyle.invertFill;
        }
        else
        {
            // Without a sprite nothing is styled; the component is fetched so the next Refresh can
            // style it.
            sprite = GetComponent<UISprite>();
        }
    }

    public virtual void OnEnable()
    {
        sprite = GetComponent<UISprite>();
        label = GetComponentInChildren<KNGUILabel>();
    }

    public virtual void OnHover(bool isOver)
    {
        if (!isOver)
        {
            if (state != State.Disabled)
            {
                state = State.Normal;

            }
        }
    }

    public virtual void OnClick()
    {
        if (state != State.Disabled)
        {
            state = State.Pressed;
        }
    }
}
