/*
 * Notice popup that shows KUser.gameNotice and clears the new-notice flag. On confirm it either
 * acts as the return button or closes and opens the main widget or the daily bonus widget.
 */
using UnityEngine;

public class KNoticeWidget : KNGUIWidget
{

    #region 隐藏对象
    private UILabel _contentLabel;
    private GameObject _confirmButton;
    #endregion

    private string _noticeString;

    #region 基类方法

    public override void Open()
    {
        base.Open();
        if (KNGUIConfigs.hasNewNoticeText)
        {
            KNGUIConfigs.hasNewNoticeText = false;
        }
        UIEventListener.Get(_confirmButton).onClick += ClickConfirm;

        _contentLabel.text = KUser.gameNotice;
    }

    #endregion

    #region 自定义方法
    private void ClickConfirm(GameObject button)
    {
        // When KIndexWidget.clickNotice is set, confirming behaves like the return button.
        if (KIndexWidget.clickNotice)
        {
            ClickReturn(button);
            return;
        }
        else 
        {
            Close();
            // If today's entry in weekStatus is true the main widget opens; otherwise the daily
            // bonus widget opens.
            if (KDailySign.Instance.weekStatus[KDailySign.Instance.currDay])
            {
                KNGUIController.Instance.CreateWidget("KMainWidget", true);
            }
            else
            {
                KNGUIController.Instance.CreateWidget("KDailyBonusWidget", false);
            }
        }
    }

    #endregion

    #region OpenEnable
    public override void OnEnable()
    {
        base.OnEnable();
        _contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        _confirmButton = GetGOById("confirmButton");
    }
    #endregion
}
