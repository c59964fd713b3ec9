/*
 * Shows the player's new leaderboard place next to the entry just below it, with a bottom bar for
 * sharing. Open creates KBottomWidget, hides its start button and shows the rank share. Both its
 * return button and the local return button close the two widgets together. The labels come from
 * KLeaderboard.Instance.GetMyIndex, the selected character's icon, the current game score and the
 * ranking entry at index + 1.
 */
using UnityEngine;

public class KUpdateRankingWidget : KNGUIWidget
{
    //新排名的分数
    private UILabel _newScoreNumLabel;

    //之前排名的分数
    private UILabel _oldScoreNumLabel;

    //更新排名的玩家名称
    private UILabel _newPlayerNameLabel;

    //之前玩家的名称
    private UILabel _oldPlayerNameLabel;

    //更新的玩家的头像
    private UISprite _newPlayerIcon;

    //之前的头像
    private UISprite _oldPlayerIcon;

    //新的名次
    private UILabel _newRankingLabel;

    //之前的名次
    private UILabel _oldRankingLabel;

    //按钮
    private GameObject _returnBtn;

    //底部 排行榜 new  商店 （不）choosePlayer level

    private KBottomWidget _bw;

    private int _index;


    #region 实现KNGUIWidget的接口
    public override void Open()
    {
        base.Open();
        _bw = KNGUIController.Instance.CreateWidget("KBottomWidget") as KBottomWidget;
        if (_bw)
        {
            _bw.startButton.SetActive(false);
            _bw.ShowShare(KShareWidget.shareType.rank);
            UIEventListener.Get(_bw.returnButton).onClick += ClickClose;
        }
        _index = KLeaderboard.Instance.GetMyIndex();
        // The index is zero-based and ranks are shown one-based. For index 2 the player shows as
        // 3, and the other entry, ranking[3], shows as 4.
        _newRankingLabel.text = (_index+1).ToString();
        _oldRankingLabel.text = (_index + 2).ToString();
        KShopPlayer shopPlayer = KShop.Instance.GetPlayer(KUser.selectPlayer);
        KNGUIUtils.SetIcon(ref _newPlayerIcon, KNGUIUtils.GetIconByPlayerId(shopPlayer.id), true);
        // ranking must contain an entry at _index + 1 for these lookups.
        KNGUIUtils.SetIcon(ref _oldPlayerIcon, KNGUIUtils.GetIconByPlayerId(KLeaderboard.Instance.ranking[_index + 1].avatarID), true);
        _newScoreNumLabel.text = KGameManager.Instance.gameScore.ToString();
        _oldScoreNumLabel.text = KLeaderboard.Instance.ranking[_index +1].highScore.ToString();
        _newPlayerNameLabel.text = KLeaderboard.Instance.myName;
        _oldPlayerNameLabel.text = KLeaderboard.Instance.ranking[_index+1].userName;


        UIEventListener.Get(_returnBtn).onClick += ClickClose;

    }

    public void ClickClose(GameObject button)
    {
        // _bw comes from Open, so closing through this handler removes the bottom bar together
        // with this widget.
        _bw.Close();
        Close();
    }

    public override void Close()
    {
        base.Close();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _newScoreNumLabel = GetGOById("newScoreNumLabel").GetComponent<UILabel>();
        _oldScoreNumLabel = GetGOById("oldScoreNumLabel").GetComponent<UILabel>();
        _newPlayerNameLabel = GetGOById("newPlayerNameLabel").GetComponent<UILabel>();
        _oldPlayerNameLabel = GetGOById("oldPlayerNameLabel").GetComponent<UILabel>();
        _newRankingLabel = GetGOById("newRankingNumLabel").GetComponent<UILabel>();
        _oldRankingLabel = GetGOById("oldRankingNumLabel").GetComponent<UILabel>();
        _returnBtn = transform.Find("returnBtn").gameObject;
        _newPlayerIcon = transform.Find("newRankingSprite/PlayerSprite").GetComponent<UISprite>();
        _oldPlayerIcon = transform.Find("oldRankingSprite/PlayerSprite").GetComponent<UISprite>();
    }
    #endregion
}
