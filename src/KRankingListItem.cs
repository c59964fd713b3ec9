/*
 * One ranking row. OnEnable looks up its labels and sprites so the code that builds the list can
 * fill them through the public fields.
 */
using UnityEngine;

/// <summary>
/// 排行榜的一个真实玩家
/// </summary>
public class KRankingListItem : KNGUIWidget
{
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UILabel lineageLabel; //氏族名
    public UISprite levelIcon; //玩家等级

    public UISprite medal;
    public UISprite icon;
    public UISprite bg;

    public override void OnEnable()
    {
        base.OnEnable();
        rankLabel = GetGOById("rankLabel").GetComponent<UILabel>();
        nameLabel = GetGOById("nameLabel").GetComponent<UILabel>();
        scoreLabel = GetGOById("scoreLabel").GetComponent<UILabel>();
        lineageLabel = GetGOById("lineageLabel").GetComponent<UILabel>();
        this.medal = transform.Find("bg/medal").GetComponent<UISprite>();
        this.icon = transform.Find("bg/icon").GetComponent<UISprite>();
        // The level icon is the child named Sprite under bg.
        this.levelIcon = transform.Find("bg/Sprite").GetComponent<UISprite>();
        this.bg = transform.Find("bg").GetComponent<UISprite>();
    }
}
