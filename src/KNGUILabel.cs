/*
 * Copies one entry of the shared KNGUIUtils.Instance.labelStyleArr onto the UILabel on the same
 * object, chosen by styleIndex. Assigning styleIndex reapplies the style at once, and OnEnable
 * caches the UILabel.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KNGUILabel : KNGUIPrefab
{
    public UILabel label;

    int _mStyleIndex = 0;
    public int styleIndex { 
        get
        {
            return _mStyleIndex;
        }
        set
        {
            _mStyleIndex = value;
            Refresh();
        }
    }
    public override void Refresh()
    {
        base.Refresh();
        if (label != null)
        {
            // styleIndex must be a valid index into labelStyleArr; it starts at 0.
            KNGUIUtils.LabelStyle labelStyle = KNGUIUtils.Instance.labelStyleArr[_mStyleIndex];
            label.fontSize = (int)labelStyle.fontSize;
            label.fontStyle = labelStyle.fontStyle;
            label.color = labelStyle.color;
            label.spacingX = (int)labelStyle.spacing.x;
            label.spacingY = (int)labelStyle.spacing.y;
            label.applyGradient = labelStyle.gradient;
            label.gradientTop = labelStyle.gradientColor1;
            label.gradientBottom = labelStyle.gradientColor2;
            label.effectStyle = labelStyle.effectType;
            label.effectColor = labelStyle.effectColor;
            label.effectDistance = labelStyle.effectDistance;
		}
        else
        {
            // When no label is cached yet, this call only fetches it, so the style is applied on
            // the next Refresh.
            label = GetComponent<UILabel>();
        }
    }

    public virtual void OnEnable()
    {
        label = GetComponent<UILabel>();
    }
}
