/*
 * Shows a countdown dial on the left side of the game screen for each collected item effect.
 * CollectItem either restarts the dial that already tracks that item type, or has AddBar clone the
 * hidden template dial and label, set the icon and reposition every dial through RefreshBar.
 * Update drains each dial by frame time and shows a whole-second countdown during its last three
 * seconds. When a dial's time runs out, Update destroys its clones, removes it from the list and
 * repositions the rest. The templates are looked up in OnEnable and must exist before Open or any
 * collection call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller ui game widgets on left of screen
/// </summary>
public class KGameLWidget : KNGUIWidget
{
    /// <summary>
    /// Assigned in Open, so it stays null until a widget of this type has been opened.
    /// </summary>
    public static KGameLWidget Instance;
    /// <summary>
    /// One live dial: type is the key CollectItem matches on, duration is the full length used as
    /// the divisor for the fill, and TS is the remaining time that Update decrements.
    /// </summary>
    public class ItemDurationBar
    {
        public KItemCollectable.CollectType type;
        public float duration;
        public KNGUISlider360 slider;
        public float TS;
        public UILabel label;
    }
    /// <summary>
    /// Hidden templates found in OnEnable; AddBar clones them for each new dial and never shows the
    /// templates themselves.
    /// </summary>
    private KNGUISlider360 _itemDurationBar;
    private UILabel _label;
    /// <summary>
    /// Holds at most one entry per item type, because CollectItem reuses a matching entry; an
    /// entry's index is also the position slot RefreshBar reads for it.
    /// </summary>
    private List<ItemDurationBar> barArr = new List<ItemDurationBar>();

    public override void Open()
    {
        base.Open();
        Instance = this;
        // This reads the template assigned in OnEnable, so OnEnable must already have run or this
        // dereferences null.
        _itemDurationBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// display item that collected on widget
    /// </summary>
    /// <param name="type">item type</param>
    /// <param name="duration">item effect duration</param>
    public void CollectItem(KItemCollectable.CollectType type, float duration)
    {
        if(this.barArr.Count == 0)
            AddBar(type, duration);
        else
        {
            for(int i = 0; i < barArr.Count; i++)
            {
                // Picking up a type that already has a dial restarts that dial at the new full
                // length instead of adding a second one; a magnet with 2 s left that is collected
                // again with 10 restarts at TS 10, duration 10.
                if(barArr[i].type == type)
                {
                    barArr[i].TS = duration;
                    barArr[i].duration = duration;
                    return;
                }
            }
            // No dial matched the type, so a new one is appended after the existing ones.
            AddBar(type, duration);
        }
    }

    private void AddBar(KItemCollectable.CollectType type, float duration)
    {
        ItemDurationBar bar = new ItemDurationBar();
        bar.type = type;
        bar.duration = duration;
        bar.TS = duration;
        // Both clones are parented to this widget; the label starts hidden and only appears once
        // Update reaches the last three seconds.
        GameObject slider = TransformUtils.Instantiate(_itemDurationBar.gameObject, this.transform);
        GameObject label = TransformUtils.Instantiate(_label.gameObject, this.transform);
        slider.SetActive(true);
        label.SetActive(false);
        bar.slider = slider.GetComponent<KNGUISlider360>();
        // Types without a case keep the template's background sprite.
        switch(type)
        {
            case KItemCollectable.CollectType.BonusStar:
                KNGUIUtils.SetIcon(ref bar.slider.background, "bounsStar", true);
                break;
            case KItemCollectable.CollectType.GiantLiquid:
                KNGUIUtils.SetIcon(ref bar.slider.background, "giantPotion", true);
                break;
            case KItemCollectable.CollectType.Magnet:
                KNGUIUtils.SetIcon(ref bar.slider.background, "magnet", true);
                break;
            case KItemCollectable.CollectType.SpeedUp:
                KNGUIUtils.SetIcon(ref bar.slider.background, "speedUp", true);
                break;
            case KItemCollectable.CollectType.StartSprint:
                KNGUIUtils.SetIcon(ref bar.slider.background, "startSprint", true);
                break;
            case KItemCollectable.CollectType.Blower:
                KNGUIUtils.SetIcon(ref bar.slider.background, "PurchasingBlower", true);
                break;
            case KItemCollectable.CollectType.miniGame2:
                KNGUIUtils.SetIcon(ref bar.slider.background, "PlaneIcon", true);
                break;
            case KItemCollectable.CollectType.SpeedupPackage:
                KNGUIUtils.SetIcon(ref bar.slider.background, "DoubleJump", true);
                break;
            case KItemCollectable.CollectType.Carrot:
                KNGUIUtils.SetIcon(ref bar.slider.background, "carrot", true);
                break;
        }
        bar.label = label.GetComponent<UILabel>();
        barArr.Add(bar);
        // Repositions every dial, so the new one lands in the slot equal to its list index.
        RefreshBar();
    }

    /// <summary>
    /// position icons and text
    /// </summary>
    private void RefreshBar()
    {
        for(int i = 0; i < barArr.Count; i++)
        {
            // Requires the current controller to be a KTestLevelUIController whose position array
            // has at least as many entries as there are dials.
            barArr[i].slider.transform.localPosition = (KNGUIController.Instance as KTestLevelUIController).itemDurationBarPosArr[i];
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        this._itemDurationBar = this.GetGOById("itemDurationBar").GetComponent<KNGUISlider360>();
        this._label = this.GetGOById("itemCountLabel").GetComponent<UILabel>();
        _label.gameObject.SetActive(false);
    }

	/// <summary>
    /// duration bars process
    /// </summary>
	void Update()
	{
        if(barArr.Count > 0)
        {
            for(int i = 0; i < barArr.Count; i++)
            {
                // The fill is remaining time over full length: with duration 10, after 4 s TS is 6
                // and the dial shows 0.6.
                barArr[i].TS -= Time.deltaTime;
                barArr[i].slider.value = barArr[i].TS / barArr[i].duration;
                barArr[i].slider.Refresh();
                if(barArr[i].TS <= 3f && barArr[i].TS > 0f)
                {
                    if(!barArr[i].label.gameObject.activeSelf)
                        barArr[i].label.gameObject.SetActive(true);
                    if(barArr[i].label.gameObject.transform.position != barArr[i].slider.gameObject.transform.position)
                        barArr[i].label.gameObject.transform.position = barArr[i].slider.gameObject.transform.position;
                    // Shows the current second rounded up by truncation plus one: TS 2.4 gives 3,
                    // and TS 0.5 gives 1.
                    barArr[i].label.text = ((int)barArr[i].TS + 1).ToString();
                }
                else if(barArr[i].TS > 3f && barArr[i].label.gameObject.activeSelf)
                    barArr[i].label.gameObject.SetActive(false);
                if(barArr[i].TS <= 0)
                {
                    if(barArr[i].label.gameObject.activeSelf)
                        barArr[i].label.gameObject.SetActive(false);
                    // Expired dial: both clones are destroyed and the entry is removed, then the
                    // remaining dials are repositioned to close the gap.
                    Destroy(barArr[i].slider.gameObject);
                    Destroy(barArr[i].label.gameObject);
                    barArr.RemoveAt(i);
                    if(barArr.Count == 0)
                        break;
                    else
                        RefreshBar();
                    if(i > 0)
                        i--;
                }
            }
        }
    }
}
