/*
 * Shows collection progress for three pets and lets the player claim a fourth once those three are
 * unlocked. Open loads shop pets 217 to 220 into pet. Every frame, Update recolours the icons and
 * writes a "0/1" or "1/1" count from each pet's itemLocked flag. ClickGet buys pet[3] only when it
 * is still locked and pets 0 to 2 are not. The first two per-pet buttons reset the scroll view,
 * and the third swaps the event widget for the egg widget.
 */
using UnityEngine;

public class KMonsterNianWidget : KNGUIWidget
{
    private GameObject _getButton;

    /// <summary>
    /// Three slots, matching the first three entries of pet; pet has a fourth slot for the reward
    /// pet.
    /// </summary>
    private GameObject[] _getButtons = new GameObject[3];
    private UILabel[] _petNameLabels = new UILabel[3];
    private UISprite[] _petIcons = new UISprite[3];
    public GameObject scrollView;

    private KShopPet[] pet = new KShopPet[4];
    #region Color
    private Color _lockColor = Color.grey;

    private Color _unlockColor = Color.white;

    private Color _unlockLabelColor = Color.green;
    #endregion

    #region 基类方法
    public override void Open()
    {
        base.Open();
        for (int i = 0; i < pet.Length; i++)
        {
            // Slot i holds shop pet 217 + i, so index 3 is pet 220, the claim reward.
            pet[i] = KShop.Instance.GetPet(217 + i);
        }

        // Only the first three pets have icons; the reward pet is not drawn here.
        for (int i = 0; i < _petIcons.Length; i++)
        {
            KNGUIUtils.SetIcon(ref _petIcons[i], pet[i].iconName);
        }
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(_getButton).onClick += ClickGet;
        UIEventListener.Get(_getButtons[0]).onClick += ClickGet1;
        UIEventListener.Get(_getButtons[1]).onClick += ClickGet2;
        UIEventListener.Get(_getButtons[2]).onClick += ClickGet3;
    }

    public override void Close()
    {
        base.Close();
        UIEventListener.Get(_getButton).onClick -= ClickGet;
        UIEventListener.Get(_getButtons[0]).onClick -= ClickGet1;
        UIEventListener.Get(_getButtons[1]).onClick -= ClickGet2;
        UIEventListener.Get(_getButtons[2]).onClick -= ClickGet3;
    }
    #endregion

    #region 自定义方法

    /// <summary>
    /// The first two buttons only scroll the list back to its start position.
    /// </summary>
    private void ClickGet1(GameObject button)
    {
        if (scrollView)
        {
            scrollView.GetComponent<UIScrollView>().ResetPosition();
        }
    }
    private void ClickGet2(GameObject button)
    {
        if (scrollView)
        {
            scrollView.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// Closes the event widget if one exists, then opens the egg widget.
    /// </summary>
    private void ClickGet3(GameObject button)
    {
        if (KEventWidget.Instance)
        {
            KEventWidget.Instance.Close();
        }
        KNGUIController.Instance.CreateWidget("KEggWidget", false);
    }

    private void ClickGet(GameObject button)
    {
        if (pet != null && pet.Length > 0)
        {
            // A locked pet[3] is not owned yet; if it is already unlocked, the already-owned
            // dialog is shown instead.
            if (pet[3].itemLocked)
            {
                if (!pet[0].itemLocked && !pet[1].itemLocked && !pet[2].itemLocked)
                {
                    // Buys one of the reward pet and shows it in an item dialog.
                    pet[3].Buy(1);
                    KNGUIController.Instance.OpenItemDialog(null, 1, pet[3].iconName, "x1", string.Empty, string.Empty, string.Empty, string.Empty);

                }
                else
                {
                    KNGUIController.Instance.OpenDialog("当前宠物未达到领取条件，请收集齐相关宠物后再次尝试", null, "知道了", false, 0);
                }
            }
            else
            {
                KNGUIController.Instance.OpenDialog("你已拥有年兽宠物，无法重复获取。", null, "知道了", false, 0);
            }
        }
    }

    #endregion

    public override void OnEnable()
    {
        base.OnEnable();
        // Controls are found by numbered ids, getButton1 to getButton3, while the claim button has
        // the separate id getButton.
        for (int i = 0; i < _getButtons.Length; i++)
        {
            _getButtons[i] = GetGOById("getButton" + (i + 1).ToString());
            _petNameLabels[i] = GetGOById("nameLabel" + (i + 1).ToString()).GetComponent<UILabel>();
            _petIcons[i] = transform.Find("bg/centerBG/icon" + (i + 1).ToString()).GetComponent<UISprite>();
        }
        _getButton = GetGOById("getButton");
    }

    private void Update()
    {
        if (Application.isPlaying && pet != null && pet.Length > 0)
        {
            for (int i = 0; i < _petNameLabels.Length; i++)
            {
                // The label colour is set only on the unlocked branch, so a locked pet keeps
                // whatever colour its label already has.
                if (pet[i].itemLocked)
                {
                    _petIcons[i].color = _lockColor;
                    _petNameLabels[i].text = pet[i].itemDisplayName + "0/1";

                }
                else
                {
                    _petIcons[i].color = _unlockColor;
                    _petNameLabels[i].color = _unlockLabelColor;
                    _petNameLabels[i].text = pet[i].itemDisplayName + "1/1";
                }

            }
        }
    }
}
