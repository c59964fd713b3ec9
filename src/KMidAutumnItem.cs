/*
 * Small popup whose only action is a share button that posts a fixed text through KPlatform. The
 * button is hidden when KConfig reports isMobileBase.
 */
using UnityEngine;

public class KMidAutumnItem : KNGUIWidget
{
    private GameObject _shareButton;        //分享功能按钮
    private string _shareStr;               //记录分享文字
    #region 基类方法

    public override void Open()
    {
        base.Open();
        // The button is hidden here but still receives its click handler in OpenCompleted.
        if (KConfig.Instance.isMobileBase)
        {
            _shareButton.SetActive(false);
        }
    }

    public override void OpenCompleted()
    {
        base.OpenCompleted();
        UIEventListener.Get(_shareButton).onClick += clickShare;
    }

    #endregion

    #region 自定义方法

    private void clickShare(GameObject button)
    {
        _shareStr = "《爸爸去哪儿2》送月饼啦！星爸萌宝必备游戏！关注我们就有专属月饼送哟！我已经成功开启任务啦！快来一起完成吧！";
        KPlatform.Instance.Share(KPlatform.shareType.weixin, _shareStr);
    }

    #endregion

    public override void OnEnable()
    {
        base.OnEnable();
        _shareButton = GetGOById("shareButton");

    }
}
