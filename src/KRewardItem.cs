/*
 * A row of the reward list: OnEnable caches its labels, buttons and icon in public fields for
 * other code to fill, and Open routes both button clicks to the shared KRewardWidget.Instance
 * handlers, which receive the clicked button.
 */
using UnityEngine;

public class KRewardItem : KNGUIWidget {

    public UILabel contentLabel;
    public UILabel progressLabel;
    public UILabel rewardLabel;
    public GameObject getButton;
    public KNGUILabel buttonTitle;
    public GameObject goButton;
    public UISprite icon;
    public static int GetLS = 7;
    public static int GoLS = 27;

    public override void Open() {
        base.Open();
        UIEventListener.Get(getButton).onClick += KRewardWidget.Instance.ClickGet;
        UIEventListener.Get(goButton).onClick += KRewardWidget.Instance.ClickGo;
        // UIDragScrollView lets a drag that starts on either button still scroll the surrounding
        // list.
        this.getButton.AddComponent<UIDragScrollView>();
        this.goButton.AddComponent<UIDragScrollView>();
    }



    public override void OnEnable() {
        base.OnEnable();
        contentLabel = GetGOById("contentLabel").GetComponent<UILabel>();
        progressLabel = GetGOById("progressLabel").GetComponent<UILabel>();
        rewardLabel = GetGOById("rewardLabel").GetComponent<UILabel>();
        getButton = GetGOById("getButton");
        buttonTitle = GetGOById("buttonTitle").GetComponent<KNGUILabel>();
        goButton = GetGOById("goButton");
        icon = transform.Find("bg/border/icon").gameObject.GetComponent<UISprite>();
    }

}
